// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class statusMode : Mode // SKELETON
{
    public dynamic addInfoDetail(params object[] a) => null; // SKELETON
    public dynamic addInfoScreen(params object[] a) => null; // SKELETON
    public dynamic clearInfoScreens(params object[] a) => null; // SKELETON
    public statusMode(pinballController game) : base(game, 0, "statusMode", "system") { } // SKELETON
}
