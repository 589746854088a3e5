// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class coindropMode : Mode // SKELETON
{
    public dynamic clearInfoSplashes(params object[] a) => null; // SKELETON
    public dynamic credits; // SKELETON
    public dynamic enable_coin_display(params object[] a) => null; // SKELETON
    public dynamic freeplay; // SKELETON
    public dynamic init_game(params object[] a) => null; // SKELETON
    public dynamic noMoneyNoStartBuddy(params object[] a) => null; // SKELETON
    public dynamic pulseCount; // SKELETON
    public dynamic serviceCredit(params object[] a) => null; // SKELETON
    public dynamic showCredits(params object[] a) => null; // SKELETON
    public dynamic startLightOff(params object[] a) => null; // SKELETON
    public dynamic startLightUpdate(params object[] a) => null; // SKELETON
    public dynamic update_display(params object[] a) => null; // SKELETON
    public coindropMode(pinballController game) : base(game, 0, "coindropMode", "system") { } // SKELETON
}
