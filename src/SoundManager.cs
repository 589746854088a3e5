// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager // SKELETON
{
    public dynamic masterVolume; // SKELETON
    public dynamic sfxMasterVolume; // SKELETON
    public dynamic sfx_channel; // SKELETON
    public dynamic sfx_channel_input_volume; // SKELETON
    public dynamic stopSFX(params object[] a) => null; // SKELETON
}
