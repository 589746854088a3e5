// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class messageTCP // SKELETON
{
    public static dynamic disconnectTCP(params object[] a) => null; // SKELETON
    public static dynamic sendTCP(params object[] a) => null; // SKELETON
}
