// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class showTotalsMode : Mode // SKELETON
{
    public dynamic addModeTotal(params object[] a) => null; // SKELETON
    public dynamic addNextLit(params object[] a) => null; // SKELETON
    public dynamic canUpdate; // SKELETON
    public dynamic endOfBallFlag; // SKELETON
    public dynamic killAllAndReset(params object[] a) => null; // SKELETON
    public dynamic modeNextSliceActive; // SKELETON
    public dynamic modestarted; // SKELETON
    public dynamic resetNextLit(params object[] a) => null; // SKELETON
    public dynamic runModeTotals(params object[] a) => null; // SKELETON
    public dynamic runNextLit(params object[] a) => null; // SKELETON
    public dynamic runNextLitAfterVideo; // SKELETON
    public dynamic showLeftFrontScoopPrompt(params object[] a) => null; // SKELETON
    public dynamic total_itemName; // SKELETON
    public showTotalsMode(pinballController game) : base(game, 0, "showTotalsMode", "system") { } // SKELETON
}
