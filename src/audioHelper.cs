// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class audioHelper // SKELETON
{
    public static void init(pinballController game) { } // SKELETON
    public static void setVolume(params object[] a) { } // SKELETON
    public static dynamic LoadAudio_ogg(params object[] a) => null; // SKELETON
    public static dynamic clearFades(params object[] a) => null; // SKELETON
    public static dynamic clearVoiceQueue(params object[] a) => null; // SKELETON
    public static dynamic countdown(params object[] a) => null; // SKELETON
    public static dynamic countdownVoiceSelect(params object[] a) => null; // SKELETON
    public static dynamic fadeAmbienceChannelOut(params object[] a) => null; // SKELETON
    public static dynamic fadeMusicChannelOut(params object[] a) => null; // SKELETON
    public static dynamic fadeMusicChannelTo(params object[] a) => null; // SKELETON
    public static dynamic fadeSFXChannelTo(params object[] a) => null; // SKELETON
    public static dynamic fadeStop(params object[] a) => null; // SKELETON
    public static dynamic panSFXChannelSet(params object[] a) => null; // SKELETON
    public static dynamic playAmbienceChannel(params object[] a) => null; // SKELETON
    public static dynamic playVoice(params object[] a) => null; // SKELETON
    public static dynamic playVoice_noduck(params object[] a) => null; // SKELETON
    public static dynamic stopAllSFX(params object[] a) => null; // SKELETON
    public static dynamic stopAmbience(params object[] a) => null; // SKELETON
    public static dynamic stopMusic(params object[] a) => null; // SKELETON
    public static dynamic stopSFX(params object[] a) => null; // SKELETON
    public static dynamic stopVoice(params object[] a) => null; // SKELETON
    public static dynamic suppressNextSFX; // SKELETON
    public static void playSFX(string clip, int channel = -1, bool loop = false, float volume = 1f, float pan = 0.5f, float pitch = 1f) { } // SKELETON
    public static void playMusicChannel(string clip, float fade = 0, float volume = 1f, bool looping = true) { } // SKELETON
    public static float speechRange(string prefix, int numOfSamples = 1, bool playQue = true, bool interrupt = false, bool nowait = false) => 0; // SKELETON
    public static void speechWhich(string prefix, int which, bool cut = false) { } // SKELETON
}
