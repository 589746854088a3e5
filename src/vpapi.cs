// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class vpapi // SKELETON
{
    public static dynamic game; // SKELETON
}
