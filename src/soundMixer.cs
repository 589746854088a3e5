// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class soundMixer // SKELETON
{
    public static dynamic soundChannels; // SKELETON
}
