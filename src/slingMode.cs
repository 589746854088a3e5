// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class slingMode : Mode // SKELETON
{
    public dynamic anySwitchSuppress; // SKELETON
    public dynamic disable(params object[] a) => null; // SKELETON
    public dynamic jackpotSpeech(params object[] a) => null; // SKELETON
    public dynamic killSoundFemale(params object[] a) => null; // SKELETON
    public dynamic killSoundMale(params object[] a) => null; // SKELETON
    public slingMode(pinballController game) : base(game, 0, "slingMode", "system") { } // SKELETON
}
