// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class coil // SKELETON
{
    public coil(params object[] a) { } // SKELETON
    public coil() { } // SKELETON
    public dynamic configureCoil(params object[] a) => null; // SKELETON
    public dynamic configureCoilHold(params object[] a) => null; // SKELETON
    public dynamic disable(params object[] a) => null; // SKELETON
    public dynamic disableCoilHold(params object[] a) => null; // SKELETON
    public dynamic index; // SKELETON
    public dynamic mainPulse; // SKELETON
    public dynamic manualPWM(params object[] a) => null; // SKELETON
    public dynamic pulse(params object[] a) => null; // SKELETON
    public dynamic pulseAndHoldIndef(params object[] a) => null; // SKELETON
    public dynamic showInSettings; // SKELETON
}
