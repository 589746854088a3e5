// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LampBoardPositions { Apron_Block_Red, Apron_Block_Blue } // SKELETON
