// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class Time // SKELETON
{
    public static double GetTime() => 0; // SKELETON
}
