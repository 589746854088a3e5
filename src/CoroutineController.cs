// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineController // SKELETON
{
    public static dynamic Start(params object[] a) => null; // SKELETON
}
