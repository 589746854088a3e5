// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class mode_score // SKELETON
{
    public dynamic modeName; // SKELETON
}
