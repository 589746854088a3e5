// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class menuBurnIn : Mode // SKELETON
{
    public menuBurnIn(pinballController game, string name) : base(game, 0, name, "system") { } // SKELETON
}
