// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class appendTextX : MonoBehaviour // SKELETON
{
    public dynamic append_text_spawn(params object[] a) => null; // SKELETON
    public dynamic blink_speed; // SKELETON
    public dynamic isBlinking; // SKELETON
    public dynamic isPermanent; // SKELETON
    public dynamic setPosition(params object[] a) => null; // SKELETON
    public dynamic set_color(params object[] a) => null; // SKELETON
    public dynamic temp_blink(params object[] a) => null; // SKELETON
    public dynamic textOn(params object[] a) => null; // SKELETON
    public dynamic update_(params object[] a) => null; // SKELETON
    public dynamic update_blink(params object[] a) => null; // SKELETON
    public dynamic update_scale(params object[] a) => null; // SKELETON
    public dynamic update_textAndSize(params object[] a) => null; // SKELETON
}
