using System;

/// <summary>
/// One scheduled handler, shared by delaySystem (time counted down in ticks, 50 a second) and
/// Mode's own list (time as an absolute Time.GetTime() value). Sorted by timeInSeconds.
/// </summary>
public class Delayed : IComparable
{
    public string Name;
    public string modeName;
    public double timeInSeconds;
    public int timeInTicks;
    public Delegate Handler;
    // Null means the handler takes no arguments; otherwise it is the handler's one argument.
    public object Param;

    public Delayed(string name, double time, Delegate handler, object param, string modeName)
    {
        this.Name = name;
        this.timeInSeconds = time;
        // 1.5 s gives 75 ticks; delaySystem counts these down once per game tick.
        this.timeInTicks = (int)(time * 50d);
        this.Handler = handler;
        this.Param = param;
        this.modeName = modeName;
    }

    public int CompareTo(object obj)
    {
        return timeInSeconds.CompareTo(((Delayed)obj).timeInSeconds);
    }
}
