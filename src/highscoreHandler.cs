// SKELETON: replaced by the real class
using System;
using System.Collections.Generic;
using UnityEngine;

public class highscoreHandler // SKELETON
{
    public static void load() { } // SKELETON
    public static dynamic getModeScoreCount(params object[] a) => null; // SKELETON
    public static dynamic getModeScoreObject(params object[] a) => null; // SKELETON
    public static dynamic last_scores; // SKELETON
    public static dynamic setModeNewTopScore(params object[] a) => null; // SKELETON
    public static (string, long) getRecordsFromMode(params object[] a) => default; // SKELETON
    public static (string, long) getScore(params object[] a) => default; // SKELETON
    public static (string, string, long) getModeNamePlayerAndScore(params object[] a) => default; // SKELETON
}
