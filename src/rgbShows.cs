// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public enum rgbShows { chainsaw_lf_slow, chainsaw_lf_fast } // SKELETON
