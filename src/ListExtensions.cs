// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions // SKELETON
{
    public static void Shuffle<T>(this IList<T> list) { } // SKELETON
    public static T PopAt<T>(this List<T> list, int index) { T r = list[index]; list.RemoveAt(index); return r; } // SKELETON
}
