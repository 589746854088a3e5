// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class Constants // SKELETON
{
    public static dynamic debug_level; // SKELETON
}
