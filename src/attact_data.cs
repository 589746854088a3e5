// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class attact_data // SKELETON
{
    public attact_data(params object[] a) { } // SKELETON
    public attact_data() { } // SKELETON
    public double time; // SKELETON
    public string method_call; // SKELETON
}
