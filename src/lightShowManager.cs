using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Linq.Expressions;
using System.Net.NetworkInformation;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The last show in the list is the one that ticks; the earlier ones wait behind it.
/// </summary>
public static class lightShowManager
{

	public static List<LightShow> shows = new List<LightShow>();

	public static Boolean isShowRunning = false;

	public static int totalShows = 0;
	public static int currentShow = 0;



	public static void play_show(LightShow show, byte mask)
	{
		// The show is reset every time, even when it is added behind a repeating one.
		show.reset();

		//if there are no shows in the list just start with this show
		if(!isShowRunning)
		{
			shows.Clear();
			shows.Add(show);

			isShowRunning = true;
		}
		else
		{
			// Only a repeating current show lets new shows queue behind it; any other show is
			// cleared.
			if(shows[currentShow].repeat)
			{
				//if the current show is set to repeat resume the last show
				//and add this new one after it
				shows[shows.Count()-1].resume();
				shows.Add(show);
			}else{
				//otherwise this one cancels the rest
				shows.Clear();
				shows.Add(show);

				isShowRunning = true;
			}
		}
		
	}



	public static void stop_all()
	{
		// This loop relies on stop() removing the show from the list, or it never ends.
		while(shows.Count > 0)
		{
			shows[0].stop();
		}

		isShowRunning = false;
	}

	public static void stop_show(LightShow show){
		//nothing to do if there are no shows in the list
		if(shows.Count() == 0)
		{
			return;
		}

		//remove the show
		shows.RemoveAll(s => s == show);

		//no show left running
		if (shows.Count == 0){
			isShowRunning = false;
		}
		
	}

	public static void tick_()
	{
		if(shows == null || shows.Count == 0) {
			return;
		}
		//run the tick function on the last show
		shows[shows.Count() - 1].theTick();

		return;
	}
}
