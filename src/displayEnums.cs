// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class displayEnums // SKELETON
{
    public static dynamic lineItems; // SKELETON
    public static dynamic lineThickness; // SKELETON
}
