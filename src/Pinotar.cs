// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pinotar // SKELETON
{
    public static dynamic attachFlipperButton(params object[] a) => null; // SKELETON
    public static dynamic colorConvert(params object[] a) => null; // SKELETON
    public static dynamic flipper_enable(params object[] a) => null; // SKELETON
    public static dynamic setCoilFlipperType(params object[] a) => null; // SKELETON
    public static dynamic setUpEOSswitch(params object[] a) => null; // SKELETON
    public static dynamic set_coil_hold_pwm(params object[] a) => null; // SKELETON
    public static dynamic set_coil_pulse_time(params object[] a) => null; // SKELETON
}
