// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class updateprocess : MonoBehaviour // SKELETON
{
    public dynamic start_update(params object[] a) => null; // SKELETON
}
