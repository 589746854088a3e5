using System.Diagnostics;

/// <summary>
/// The game's clock in seconds since start, for Mode's absolute-time delays. Being global, it
/// hides UnityEngine.Time in every file of the game.
/// </summary>
public static class Time
{
    static Stopwatch clock = Stopwatch.StartNew();

    public static double GetTime()
    {
        return clock.Elapsed.TotalSeconds;
    }
}
