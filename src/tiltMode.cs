// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class tiltMode : Mode // SKELETON
{
    public dynamic diverterMask; // SKELETON
    public dynamic getTiltSuppressStatus(params object[] a) => null; // SKELETON
    public dynamic tiltWarningCount; // SKELETON
    public dynamic tilted; // SKELETON
    public tiltMode(pinballController game) : base(game, 0, "tiltMode", "system") { } // SKELETON
    public void setTiltSuppress(bool suppress) { } // SKELETON
}
