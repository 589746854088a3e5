// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class appendImage : MonoBehaviour // SKELETON
{
    public dynamic imageWhichLayer; // SKELETON
    public dynamic setAlpha(params object[] a) => null; // SKELETON
    public dynamic setBlink(params object[] a) => null; // SKELETON
    public dynamic spawn_X(params object[] a) => null; // SKELETON
}
