// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class highscoreMode : Mode // SKELETON
{
    public dynamic start_highscore_mode(params object[] a) => null; // SKELETON
    public highscoreMode(pinballController game) : base(game, 0, "highscoreMode", "system") { } // SKELETON
}
