// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class pinAPI // SKELETON
{
    public static dynamic RGBsystem; // SKELETON
    public static dynamic RGBsystemCOM; // SKELETON
    public static dynamic audioFilesToLoad; // SKELETON
    public static dynamic audioLoadProgress; // SKELETON
    public static dynamic blinkLight(params object[] a) => null; // SKELETON
    public static dynamic blinkLightSend(params object[] a) => null; // SKELETON
    public static dynamic disableCoil(params object[] a) => null; // SKELETON
    public static dynamic disablePWM(params object[] a) => null; // SKELETON
    public static dynamic disableServo(params object[] a) => null; // SKELETON
    public static dynamic disable_48Vcoil(params object[] a) => null; // SKELETON
    public static dynamic disable_flippers(params object[] a) => null; // SKELETON
    public static dynamic disconnect(params object[] a) => null; // SKELETON
    public static dynamic enablePWM(params object[] a) => null; // SKELETON
    public static dynamic enable_48Vcoil(params object[] a) => null; // SKELETON
    public static dynamic game; // SKELETON
    public static dynamic getIOSystemName(params object[] a) => null; // SKELETON
    public static dynamic getLastGameSwitchEdges(params object[] a) => null; // SKELETON
    public static dynamic getSwitchCount(params object[] a) => null; // SKELETON
    public static dynamic led_color_send(params object[] a) => null; // SKELETON
    public static dynamic led_disable(params object[] a) => null; // SKELETON
    public static dynamic lightShowEnable; // SKELETON
    public static dynamic pulseLight(params object[] a) => null; // SKELETON
    public static dynamic resetSwitchCounters(params object[] a) => null; // SKELETON
    public static dynamic setCountStatus(params object[] a) => null; // SKELETON
    public static dynamic setGI(params object[] a) => null; // SKELETON
    public static dynamic setRGBbanks(params object[] a) => null; // SKELETON
    public static dynamic setServo(params object[] a) => null; // SKELETON
    public static dynamic set_all_leds(params object[] a) => null; // SKELETON
    public static dynamic swapInsertLayers; // SKELETON
    public static dynamic systemWhichArray; // SKELETON
    public static void led_color(params object[] a) { } public static void led_color(object led, Color32 c, int x, bool immediate) { } // SKELETON
}
