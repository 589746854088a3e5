// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class LightConfig // SKELETON
{
    public static dynamic getLightLabel(params object[] a) => null; // SKELETON
    public static dynamic inserts_in_RGB_lampshow; // SKELETON
}
