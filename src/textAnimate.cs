// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class textAnimate // SKELETON
{
    public textAnimate(params object[] a) { } // SKELETON
    public textAnimate() { } // SKELETON
    public dynamic active; // SKELETON
    public dynamic chain; // SKELETON
    public dynamic textTick(params object[] a) => null; // SKELETON
}
