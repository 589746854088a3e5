using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The rotating screens of a mode (game.displaylist). A mode's update_display() clears the list,
/// adds its pages and runs it. Page X plays base video X and then calls the owning mode's
/// public bool dis_X(), which draws the page's text and arrows on the new base layer. With two or
/// more pages, each page stays for its base video's length from when its layer is on screen, then
/// the next one follows; a splash that holds the base video holds the page, and its end gives the
/// page its full time again.
/// </summary>
public class displayList : Mode
{
	public pinballController game;

	private List<string> pages = new List<string>();
	private List<bool> pagePlaysVideo = new List<bool>();
	private int currentPage = -1;
	private bool running;
	private bool counting;
	// Seconds a page stays while its base video's length is not known.
	private double defaultPageTime = 5d;

	public displayList(pinballController game) : base(game, 1, "displayList", "system")
	{
		this.game = game;
	}

	/// <summary>
	/// playVideo false leaves the base video to the page's dis_ method. The second argument is
	/// accepted for the callers that pass it; no caller shows what it changes.
	/// </summary>
	public void addDisplayList(string page, bool flag = true, bool playVideo = true)
	{
		pages.Add(page);
		pagePlaysVideo.Add(playVideo);
	}

	/// <summary>
	/// startAt picks the first page shown (0-based); -1, or a page the list does not have, starts
	/// at the first.
	/// </summary>
	public void runDisplayList(int startAt = -1)
	{
		if (pages.Count == 0)
		{
			return;
		}
		running = true;
		showPage(startAt >= 0 && startAt < pages.Count ? startAt : 0);
	}

	public void clearDisplayList()
	{
		pages.Clear();
		pagePlaysVideo.Clear();
		running = false;
		counting = false;
		currentPage = -1;
		delaySystem.cancel_delayed("nextPage", Name);
	}

	/// <summary>
	/// vplayer: the page's base layer is now on screen, so its time starts.
	/// </summary>
	public void startFrameCounter()
	{
		counting = running;
		resetTimer();
	}

	/// <summary>
	/// vplayer: a splash ended and the base video plays again, so the page gets its full time.
	/// </summary>
	public void resetTimer()
	{
		if (!counting || pages.Count < 2)
		{
			return;
		}
		double length = game.display.vp.get_video_base_length();
		delaySystem.delay("nextPage", Name, length > 0d ? length : defaultPageTime, new AnonDelayedHandler(nextPage));
	}

	private void nextPage()
	{
		// A splash holds the base video and the page with it; its end restarts the time.
		if (game.display.vp.getBasePauseState())
		{
			return;
		}
		showPage((currentPage + 1) % pages.Count);
	}

	private void showPage(int index)
	{
		currentPage = index;
		string page = pages[index];
		delaySystem.cancel_delayed("nextPage", Name);
		if (pagePlaysVideo[index])
		{
			// The time starts when the new base layer is on screen (startFrameCounter).
			counting = false;
			game.display.videoBase(page);
		}
		else
		{
			// No new base layer may come, so the page is timed from now; a videoBase in its dis_
			// method starts the time again once that layer is on screen.
			counting = true;
			resetTimer();
		}
		if (!drawPage(page))
		{
			// A mode whose constructor runs its update_display (bonusBallMode, ...) is not in the
			// mode list until add_mode: its page is drawn once it is, at the delays' dispatch.
			delaySystem.delay("drawPage", Name, 0d, delegate ()
			{
				if (currentPage == index && pages[index] == page && !drawPage(page))
				{
					Debug.Log("displayList: no mode has dis_" + page);
				}
			});
		}
	}

	private bool drawPage(string page)
	{
		foreach (Mode mode in game.modes)
		{
			MethodInfo method = mode.GetType().GetMethod("dis_" + page, BindingFlags.Public | BindingFlags.Instance);
			if (method != null)
			{
				method.Invoke(mode, null);
				return true;
			}
		}
		return false;
	}
}
