/*
 * Keeps one shared static list of named, timed callbacks, where each entry's key is the name
 * followed directly by the mode name. delay adds an entry or, if the key already exists,
 * overwrites that entry in place. dispatch_delays must be called once per tick: it counts each
 * entry down, runs the handlers that have expired and then drops them. Seconds convert to ticks at
 * 50 per second. The force, cancel and mode-cancel calls remove entries by key or by mode name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


// This is the delay system.


// Param can be null, then the handler is called without parameters.

public static class delaySystem
{
    public static List<Delayed> delays = new List<Delayed>();

    public static void reset()
    {
        if(delays != null)
        {
            delays.Clear();
        }
    }

    /// <summary>
    /// Runs every handler stored under the combined key at once, then removes them, whatever time
    /// they had left.
    /// </summary>
    public static void force_delay(string name, string modeName)
    {
        System.Text.StringBuilder newname = new System.Text.StringBuilder(name); // StringBuilder >=.NET2
        newname.Append(modeName);
        // Loops over a copy, so a handler that calls delay or cancel can change the list without
        // breaking this loop.
        Delayed[] items_copy = new Delayed[delays.Count()];
        delays.CopyTo(items_copy);
        foreach (Delayed item in items_copy)
        {
            if (item.Name == newname.ToString())
            {
                if (item.Param != null)
                {
                    item.Handler.DynamicInvoke(item.Param);
                    item.Param = null;
                }
                else
                {
                    item.Handler.DynamicInvoke();
                }
            }
        }
        delays = delays.Where(x => x.Name != newname.ToString()).ToList();
    }

    // Get the time remaining for an object, before its delay executes.
    public static double getRemainingTime(string name, string modeName)
    {
        System.Text.StringBuilder newname = new System.Text.StringBuilder(name); // StringBuilder >=.NET2
        newname.Append(modeName);

        double timeInSeconds = 0;
        foreach (Delayed item in delays)
        {
            if (item.Name == newname.ToString())
            {
                 // Converts ticks back to seconds at 50 per tick, for example 75 ticks gives 1.5
                 // seconds; 0 is returned when no entry matches.
                 timeInSeconds = item.timeInTicks / 50d;
                    break;
            }
        }
 
        return timeInSeconds;
    }

    public static Delayed delay(string Name, string modeName, double Delay, AnonDelayedHandler Handler) => delay(Name, modeName, Delay, (System.Delegate)Handler);

    /// <summary>
    /// Delay 0.5 gives 25 ticks; since firing waits for the count to drop below zero, the handler
    /// runs on the 26th dispatch.
    /// </summary>
    public static Delayed delay(string Name, string modeName, double Delay, System.Delegate Handler, object Param = null)
    {
        System.Text.StringBuilder newname = new System.Text.StringBuilder(Name); // StringBuilder >=.NET2
        newname.Append(modeName);
        foreach (Delayed item in delays)
        {
            if (item.Name == newname.ToString())
            {
                item.modeName = modeName;
                item.timeInSeconds = Delay;
                item.timeInTicks = (int)(Delay * 50d);
                item.Handler = Handler;
                item.Param = Param;
                return item;
            }
        }
        Delayed added = new Delayed(newname.ToString(), Delay, Handler, Param, modeName);
        delays.Add(added);
        return added;
    }

    public static void dispatch_delays()
    {
        if (delays == null || delays.Count == 0)
        {
            return;
        }
        Delayed[] items_copy = new Delayed[delays.Count()];
        delays.CopyTo(items_copy);

        foreach (Delayed item in items_copy)
        {
            // The countdown is checked against -1 rather than 0, so a delay of 0 still fires on
            // the next dispatch.
            item.timeInTicks--;
            if (item.timeInTicks < 0)
            {
                if (item.Param != null)
                {
                    item.Handler.DynamicInvoke(item.Param);
                }
                else
                {
                    item.Handler.DynamicInvoke();
                }
            }
        }
        // A handler that re-registers its own key during the loop resets that same item to a
        // non-negative count, so the item survives this filter.
        delays = delays.Where(x => x.timeInTicks > -1).ToList();
    }

    public static void cancel_delayed(string name, string modeName)
    {
        System.Text.StringBuilder newname = new System.Text.StringBuilder(name); // StringBuilder >=.NET2
        newname.Append(modeName);
        delays = delays.Where(x => x.Name != newname.ToString()).ToList();
    }

    /// <summary>
    /// Compares the bare modeName field, not the combined key, so every delay of that mode goes at
    /// once.
    /// </summary>
    public static void cancel_delayed_mode(string killModeName)
    {
        delays.RemoveAll(x => x.modeName == killModeName);
    }

    public static void cancel_all_delays()
    {
        // Every entry contains its own name, so this loop removes all entries; reset then clears
        // whatever list remains.
        Delayed[] items_copy = new Delayed[delays.Count()];
        delays.CopyTo(items_copy);
        foreach (Delayed item in items_copy)
        {
            string currentName = item.Name;
            delays = delays.Where(x => !x.Name.Contains(currentName)).ToList();
        }

        // Finally, call a reset.
        reset();
    }
}
