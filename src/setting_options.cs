// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class setting_options // SKELETON
{
    public setting_options(params object[] a) { } // SKELETON
    public setting_options() { } // SKELETON
    public dynamic _getValue(params object[] a) => null; // SKELETON
    public dynamic display_string; // SKELETON
    public dynamic increments; // SKELETON
    public dynamic value; // SKELETON
    public dynamic value_type; // SKELETON
    public void inc(bool adjusting = false) { } // SKELETON
    public void dec(bool adjusting = false) { } // SKELETON
}
