// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class displayList : Mode // SKELETON
{
    public dynamic addDisplayList(params object[] a) => null; // SKELETON
    public dynamic clearDisplayList(params object[] a) => null; // SKELETON
    public dynamic resetTimer(params object[] a) => null; // SKELETON
    public dynamic runDisplayList(params object[] a) => null; // SKELETON
    public dynamic startFrameCounter(params object[] a) => null; // SKELETON
    public displayList(pinballController game) : base(game, 0, "displayList", "system") { } // SKELETON
}
