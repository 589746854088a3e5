// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class Delayed // SKELETON
{
    public Delayed(params object[] a) { } // SKELETON
    public Delayed() { } // SKELETON
    public dynamic Handler; // SKELETON
    public dynamic Name; // SKELETON
    public dynamic Param; // SKELETON
    public dynamic modeName; // SKELETON
    public dynamic timeInSeconds; // SKELETON
    public dynamic timeInTicks; // SKELETON
}
