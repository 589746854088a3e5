using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public abstract class Mode
{
	public bool destroyOnMenuEntry;
	public int Priority { get; set; }
	public string Name { get; set; }
	public pinballController Game { get; set; }
	public string Modetype { get; set; }
	public List<Delayed> _delayed = new List<Delayed>();
	public bool modeActive = true;
	public Player player;

	public setting_options resetSettings = new setting_options(new object[2] { 0, 100}, 50, 1, "REVERT TO DEFAULTS", " ");

	/*	Inputs:
	* game - a reference to the game instance
	* priority - this decides what order the modes will be processed in.  The higher the number
	*               the higher the priority.
	* name - name of the mode instance
	*/

	public Mode(pinballController game, int priority, string name, string modeType)
	{
		this.Game = game;
		this.Priority = priority;
		this.Name = name;
		this.Modetype = modeType;
	}

	/*	Called when the mode is started.  By default, nothing happens here, but it can
	* be handy for a mode to perform some actions when it starts, and this is the method to override.
	*/
	public virtual void mode_started()
	{

	}

	/*	Called when the mode is stopped.  By default, nothing happens here, but it can
	* be handy for a mode to perform some actions when stopped, and this is the method to override.
	*/
	public virtual void mode_stopped()
	{

	}


	public virtual void reset()
	{

	}

	public virtual bool update_lamps()
	{
		return true;
	}

	public virtual void balls_missing()
	{

	}


	/*	The display loop.  By default, nothing is drawn.
    */
	public virtual bool loop_display()
	{
		return true;
	}


	/*  Runs the delayed handlers with the given name right away and removes them.
	*/
	public virtual void force_delay_remove(String name)
	{
		// A handler run here must not Add to _delayed, since that changes the list being
		// enumerated. Reassigning the field, as the cancel methods do, is fine.
		foreach (Delayed item in _delayed)
		{
			{
				if (item.Name == name)
				{
					if (item.Param != null)
					{
						// Param is cleared after the call so the handler is never invoked twice
						// with the same argument.
						item.Handler.DynamicInvoke(item.Param);
						item.Param = null;
					}
					else
					{
                        item.Handler.DynamicInvoke();
                    }
				}
			}
		}
		// The list is filtered only after the loop, because removing items from a List while a
		// foreach runs over it throws.
		_delayed = _delayed.Where(x => x.Name != name).ToList();
	}

	/*
	 * Schedules a named handler to run after the given delay.  An existing delay with
	 * the same name is updated instead.
	 */
	public virtual void delay_remove(String Name, double Delay, Delegate Handler, object Param = null, String modeName = "base_mode")
	{
		foreach (var item in _delayed)
		{
			// Names are unique keys: rescheduling an existing name moves its due time to now plus
			// Delay and replaces its handler and Param.
			if (item.Name == Name)
			{
				item.modeName = modeName;
				item.timeInSeconds = Time.GetTime() + Delay;
				item.Handler = Handler;
				item.Param = Param;
				return;
			}
		}
		cancel_delayed_remove(Name);

		Delayed d = new Delayed(Name, (Time.GetTime() + Delay), Handler, Param, modeName);

		_delayed.Add(d);
		_delayed.Sort();


	}


	/*	Used to cancel a delay.
	*/
	public virtual void cancel_delayed_remove(String Name)
	{
		try
		{
			_delayed = _delayed.Where(x => x.Name != Name).ToList();
		}
		catch (Exception ex)
		{

		}


	}

	/*	Used to cancel all delays in a mode, useful when the mode ends.
	*/
	public virtual void cancel_all_delays_remove()
	{

		
		_delayed = new List<Delayed>();

	}

	/*	Dispatches delayed removals
	*/
	public virtual void dispatch_delayed_remove(double t)
	{
		if (_delayed == null) return;
		if (_delayed.Count == 0) return;

		// Due entries are removed from the list after the loop. A handler that Adds a delay during this
		// loop modifies the list being enumerated.
		foreach (Delayed d in _delayed)
		{
			if (d.timeInSeconds <= t)
			{
                // A null Param means the handler takes no arguments. Otherwise Param is its single
                // argument.
                if (d.Param != null)
                {
					d.Handler.DynamicInvoke(d.Param);
                }
                else
                {
                    d.Handler.DynamicInvoke();
                }
			}
		}
		_delayed = _delayed.Where(x => x.timeInSeconds > t).ToList();
	}


	/*	Called every frame while the mode is active.  By default, nothing happens here.
	*/
	public virtual void mode_tick()
	{

	}

	public virtual void simActionButton()
	{

	}


	/*	Orders modes by descending priority.
	*/

	public int CompareTo(object obj)
	{
		if (obj is Mode)
		{
			Mode item = (Mode)obj;
			// The operands are reversed, so a higher Priority sorts first. For example, priority 5
			// comes before priority 2.
			return item.Priority.CompareTo(this.Priority);
		}
		else
		{
			// Anything that is not a Mode sorts after this mode.
			return -1;
		}
	}

    

}
