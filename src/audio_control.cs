// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class audio_control // SKELETON
{
    public audio_control(params object[] a) { } // SKELETON
    public audio_control() { } // SKELETON
}
