using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The modes' way to sound: SFX on the mixer's channels, music and ambience from
/// audioMusicFiles.clips, and voice lines through a queue. init creates the mixer (SoundManager)
/// and starts the loaders: SFX and voice from the cabinet's sound folder, music through
/// audioMusicFiles. pinAPI.audioLoadProgress reaches pinAPI.audioFilesToLoad once all are in.
/// </summary>
public static class audioHelper
{
    public static pinballController game;
    public static SoundManager soundManager;
    public static Dictionary<string, AudioClip> sfxClips = new Dictionary<string, AudioClip>();
    public static Dictionary<string, AudioClip> voiceClips = new Dictionary<string, AudioClip>();

    // Files still to load, shown on the boot screen.
    public static int sfx_count;
    public static int voice_count;

    // The next playSFX is skipped (the double-tap sound keeps the button's other sound off).
    public static bool suppressNextSFX;

    // Whose voice counts the seconds down: "narrator" or "hitchhiker".
    public static string countdownVoice = "narrator";

    public const int typeMusic = 0;
    public const int typeSFX = 1;
    public const int typeVoice = 2;

    public static void init(pinballController gameIt)
    {
        game = gameIt;
        GameObject mixer = new GameObject("SoundManager");
        Object.DontDestroyOnLoad(mixer);
        soundManager = mixer.AddComponent<SoundManager>();

        string path;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            path = "/game/code/assets/sound/";
        }
        else
        {
            path = "C:/GameEngine_Pinball_TCM/assets/sound/";
        }
        // A machine built again in the same run counts its own loads only.
        pinAPI.audioFilesToLoad = 0;
        pinAPI.audioLoadProgress = 0;
        load(path + "sfx", typeSFX);
        load(path + "voice", typeVoice);
        // load_all_music adds 1 to audioLoadProgress once all of its folders are loaded.
        pinAPI.audioFilesToLoad += 1;
        audioMusicFiles.load_all_music(game);
    }

    /// <summary>
    /// Loads every .ogg under folder, one file a frame, and adds the count to the pending total.
    /// </summary>
    static void load(string folder, int type)
    {
        string[] fileNames = Directory.GetFiles(folder, "*.ogg", SearchOption.AllDirectories);
        if (type == typeSFX)
        {
            sfx_count = fileNames.Length;
        }
        else
        {
            voice_count = fileNames.Length;
        }
        showCount(type);
        Debug.Log("------------------------------| " + folder + " files: " + fileNames.Length);
        pinAPI.audioFilesToLoad += fileNames.Length;
        foreach (string fileName in fileNames)
        {
            CoroutineController.Start(audioMusicFiles.co_load(Path.GetFileNameWithoutExtension(fileName), fileName, type));
        }
    }

    static void showCount(int type)
    {
        if (type == typeSFX)
        {
            game.display.update_text("sfx_count", sfx_count.ToString());
        }
        else if (type == typeVoice)
        {
            game.display.update_text("voice_count", voice_count.ToString());
        }
    }

    /// <summary>
    /// Loads the .ogg at path as key into the store of its type (0 music, 1 SFX, 2 voice) and
    /// counts it as loaded, whether or not the load succeeded.
    /// </summary>
    public static void LoadAudio_ogg(string key, string path, int type)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogError("Failed to load audio clip: " + path);
        }
        else
        {
            clip.name = key;
            if (type == typeMusic)
            {
                audioMusicFiles.clips[key] = clip;
            }
            else if (type == typeSFX)
            {
                sfxClips[key] = clip;
            }
            else
            {
                voiceClips[key] = clip;
            }
        }
        if (type == typeSFX)
        {
            sfx_count -= 1;
        }
        else if (type == typeVoice)
        {
            voice_count -= 1;
        }
        showCount(type);
        pinAPI.audioLoadProgress += 1;
    }

    public static void setVolume(int volume)
    {
        soundManager.setVolume(volume);
    }

    static AudioClip find(Dictionary<string, AudioClip> store, string name, string kind)
    {
        AudioClip clip;
        if (store.TryGetValue(name, out clip))
        {
            return clip;
        }
        Debug.Log("audioHelper: no " + kind + " clip " + name);
        return null;
    }

    static AudioClip musicClip(string name)
    {
        if (audioMusicFiles.music_exists(name))
        {
            return (AudioClip)audioMusicFiles.clips[name];
        }
        Debug.Log("audioHelper: no music clip " + name);
        return null;
    }

    // ---------------------------------------------------------------- SFX

    /// <summary>
    /// channel -1 takes the next free pool channel; pan runs 0 (left) to 1 (right), 0.5 centre.
    /// </summary>
    public static void playSFX(string clip, int channel = -1, bool loop = false, float volume = 1f, float pan = 0.5f, float pitch = 1f)
    {
        if (suppressNextSFX)
        {
            suppressNextSFX = false;
            return;
        }
        AudioClip sfx = find(sfxClips, clip, "sfx");
        if (sfx != null)
        {
            soundManager.playSFX(sfx, channel, loop, volume, pan, pitch);
        }
    }

    public static void stopSFX(int channel)
    {
        soundManager.stopSFX(channel);
    }

    public static void stopAllSFX()
    {
        soundManager.stopAllSFX();
    }

    /// <summary>
    /// Fades the channel to volume (0-1) over seconds; a fade down stops the channel at its end.
    /// </summary>
    public static void fadeSFXChannelTo(int channel, float volume, float seconds)
    {
        soundManager.fadeSFXChannelTo(channel, volume, seconds);
    }

    public static void clearFades()
    {
        soundManager.fades.Clear();
    }

    /// <summary>
    /// pan: -1 left to 1 right.
    /// </summary>
    public static void panSFXChannelSet(int channel, float pan)
    {
        soundManager.sfx_channel[channel].panStereo = pan;
    }

    // ---------------------------------------------------------------- music and ambience

    /// <summary>
    /// Starts clip on the music channel; with fade above 0 it rises from silence to volume over
    /// fade seconds.
    /// </summary>
    public static void playMusicChannel(string clip, float fade = 0f, float volume = 1f, bool looping = false)
    {
        AudioClip track = musicClip(clip);
        if (track != null)
        {
            soundManager.music.play(track, fade, volume, looping);
            soundManager.applyLevels();
        }
    }

    /// <summary>
    /// The music's level (0-1) moves to level over seconds: the modes duck it to
    /// game.musicMixLevel under their ramps and bring it back to 1.
    /// </summary>
    public static void fadeMusicChannelTo(float level, float seconds)
    {
        soundManager.music.fadeTo(level, seconds, false);
    }

    public static void fadeMusicChannelOut(float seconds = 1f)
    {
        soundManager.music.fadeTo(0f, seconds, true);
    }

    public static void stopMusic(float fade = 0f)
    {
        if (fade > 0)
        {
            fadeMusicChannelOut(fade);
        }
        else
        {
            soundManager.music.stop();
        }
    }

    public static void playAmbienceChannel(string clip, float fade = 0f, float volume = 1f, bool looping = false)
    {
        AudioClip track = musicClip(clip);
        if (track != null)
        {
            soundManager.ambience.play(track, fade, volume, looping);
            soundManager.applyLevels();
        }
    }

    public static void fadeAmbienceChannelOut(float seconds = 1f)
    {
        soundManager.ambience.fadeTo(0f, seconds, true);
    }

    public static void stopAmbience(float fade = 0f)
    {
        if (fade > 0)
        {
            fadeAmbienceChannelOut(fade);
        }
        else
        {
            soundManager.ambience.stop();
        }
    }

    /// <summary>
    /// Cancels the music and ambience fades under way; each stays at the level it has reached.
    /// </summary>
    public static void fadeStop()
    {
        soundManager.music.fading = false;
        soundManager.ambience.fading = false;
    }

    // ---------------------------------------------------------------- voice

    /// <summary>
    /// Queues clip behind the voice lines waiting (nowait: ahead of them); interrupt cuts the
    /// line now playing and drops the queue. The music lowers while it plays.
    /// </summary>
    public static void playVoice(string clip, bool interrupt = false, bool nowait = false)
    {
        voice(clip, interrupt, nowait, true);
    }

    public static void playVoice_noduck(string clip, bool interrupt = false, bool nowait = false)
    {
        voice(clip, interrupt, nowait, false);
    }

    static float voice(string clip, bool interrupt, bool nowait, bool duck)
    {
        AudioClip line = find(voiceClips, clip, "voice");
        if (line == null)
        {
            return 0f;
        }
        soundManager.playVoice(line, interrupt, nowait, duck);
        return line.length;
    }

    /// <summary>
    /// Plays one of prefix1 to prefixN, picked at random, and returns its length in seconds (the
    /// modes time what follows by it). Without playQue the line does not wait in the queue: it is
    /// dropped when another line is playing, unless it interrupts.
    /// </summary>
    public static float speechRange(string prefix, int numOfSamples = 1, bool playQue = true, bool interrupt = false, bool nowait = false)
    {
        AudioClip line = find(voiceClips, prefix + Random.Range(1, numOfSamples + 1), "voice");
        if (line == null)
        {
            return 0f;
        }
        if (playQue || interrupt || !soundManager.voiceBusy)
        {
            soundManager.playVoice(line, interrupt, nowait, true);
        }
        return line.length;
    }

    /// <summary>
    /// Plays prefix + which; cut interrupts the voice.
    /// </summary>
    public static float speechWhich(string prefix, int which, bool cut = false)
    {
        return voice(prefix + which, cut, cut, true);
    }

    public static void stopVoice()
    {
        soundManager.stopVoice();
    }

    public static void clearVoiceQueue()
    {
        soundManager.clearVoiceQueue();
    }

    // ---------------------------------------------------------------- countdown

    /// <summary>
    /// Called once a second with the seconds left. In the last window seconds it ticks; with
    /// COUNTDOWN VOICE on the voice says the seconds from COUNTDOWN FROM down; with speakerClock
    /// and COUNTDOWN SPEAKER CLOCK on the cabinet speakers show the seconds in the window.
    /// </summary>
    public static void countdown(int secondsLeft, int window, bool speakerClock = false)
    {
        if (secondsLeft >= 0 && secondsLeft <= window)
        {
            playSFX(secondsLeft % 2 == 0 ? "tick" : "tock");
        }
        if (game.countdownVoiceEnable && secondsLeft > 0
            && secondsLeft <= System.Convert.ToInt32((object)game.gameplay_settings.countdownVoiceFrom.value))
        {
            playVoice(countdownVoice + "_count_" + secondsLeft, true, true);
        }
        if (speakerClock && System.Convert.ToBoolean((object)game.gameplay_settings.speakerClock.value))
        {
            if (secondsLeft > 0 && secondsLeft <= window)
            {
                rgbMode.speakerClock((byte)secondsLeft, game.kitRed);
            }
            else if (secondsLeft <= 0)
            {
                rgbMode.speakerClockKill();
            }
        }
    }

    public static void countdownVoiceSelect(string set)
    {
        countdownVoice = set;
    }
}
