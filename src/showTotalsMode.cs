using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mode totals screen and the "next lit" announcements (game.showTotalsMode).
/// A mode that ends queues its lines with addModeTotal and calls runModeTotals: the lines come up
/// one by one over the "mode_total" splash, grouped under their mode's title, then the screen
/// holds and goes. Lines added while they are still coming up are shown too (canUpdate). At the
/// end of a ball the screen then raises ball_ended; otherwise the next lit announcements follow.
/// addNextLit queues an announcement in the current player's next-mode lists; runNextLit shows the
/// first of them as a slice with its thumb, title, second line and voice, and the rest after it.
/// </summary>
public class showTotalsMode : Mode
{
	public pinballController game;

	public List<string> total_modeName = new List<string>();
	public List<string> total_itemName = new List<string>();
	public List<string> total_value = new List<string>();
	public List<string> total_status = new List<string>();
	public bool modestarted;
	// True while the lines are still coming up, so new lines can join the running screen.
	public bool canUpdate;
	public bool endOfBallFlag;
	// Set while an announcement waits for the splash video to end; vplayer then calls runNextLit.
	public bool runNextLitAfterVideo;
	public bool modeNextSliceActive;

	private int linesShown;
	private int row;
	private string pageMode;
	private bool raiseBallEnded;
	private bool waitingForSlice;
	private double lineTime = 0.5d;
	private double holdTime = 2d;

	public showTotalsMode(pinballController game) : base(game, 100, "showTotalsMode", "system")
	{
		this.game = game;
	}

	public void addModeTotal(string mode, string item, string value, string status = " ")
	{
		total_modeName.Add(mode);
		total_itemName.Add(item);
		total_value.Add(value);
		total_status.Add(status);
	}

	public void runModeTotals(bool endOfBall = false)
	{
		if (endOfBall)
		{
			endOfBallFlag = true;
		}
		// A running screen shows the new lines itself.
		if (modestarted)
		{
			return;
		}
		if (total_itemName.Count == 0)
		{
			if (endOfBallFlag)
			{
				endOfBallFlag = false;
				game.callEvent("ball_ended");
			}
			return;
		}
		modestarted = true;
		canUpdate = true;
		linesShown = 0;
		pageMode = null;
		game.display.videoSplash("mode_total", 100, 0d, true, true);
		showNextLine();
	}

	private void showNextLine()
	{
		if (linesShown < total_itemName.Count)
		{
			if (total_modeName[linesShown] != pageMode)
			{
				newPage(linesShown);
			}
			game.display.splashTextFlat("total_item_" + row, game.TCMblack, 0f, 7f, total_itemName[linesShown], 240, 280 + row * 90, 0, 0d, 1999d, "left");
			game.display.splashTextFlat("total_value_" + row, game.TCMblack, 0f, 7f, total_value[linesShown], 1040, 280 + row * 90, 0, 0d, 1999d, "right");
			linesShown++;
			row++;
			delaySystem.delay("totalsLine", Name, lineTime, new AnonDelayedHandler(showNextLine));
			return;
		}
		// From here new lines no longer fit; a ball end from now on is eobMode's to raise.
		canUpdate = false;
		raiseBallEnded = endOfBallFlag;
		delaySystem.delay("totalsEnd", Name, holdTime, new AnonDelayedHandler(endModeTotals));
	}

	private void newPage(int line)
	{
		for (int i = 0; i < row; i++)
		{
			game.display.remove_text_by_name("total_item_" + i);
			game.display.remove_text_by_name("total_value_" + i);
		}
		row = 0;
		pageMode = total_modeName[line];
		game.display.splashTextChunky("total_title", game.TCMoffwhite, game.TCMblack, 0f, 12f, pageMode, 640, 112, 0, 0d, 1999d, "center", -5);
		game.display.splashTextFlat("total_status", game.TCMblack, 0f, 7f, total_status[line], 640, 200);
	}

	private void endModeTotals()
	{
		// Lines queued after the screen stopped taking them stay for a screen of their own.
		total_modeName.RemoveRange(0, linesShown);
		total_itemName.RemoveRange(0, linesShown);
		total_value.RemoveRange(0, linesShown);
		total_status.RemoveRange(0, linesShown);
		modestarted = false;
		canUpdate = false;
		endOfBallFlag = false;
		if (game.display.video_splash_get_current_name() == "mode_total")
		{
			game.display.stopSplashVideo();
		}
		if (raiseBallEnded)
		{
			raiseBallEnded = false;
			game.callEvent("ball_ended");
		}
		else if (total_itemName.Count > 0)
		{
			runModeTotals(false);
		}
		else
		{
			// A mode that ended (LCDstate ending) hands the screen back to the base game now.
			if (game.basegamemode.LCDstate == basegameMode.gameStates.ending)
			{
				game.basegamemode.LCDstate = basegameMode.gameStates.standard;
				game.basegamemode.evt_update_display();
			}
			runNextLit();
		}
	}

	/// <summary>
	/// Queues "title IS LIT" with its thumb and voice clip.
	/// </summary>
	public void addNextLit(string title, string thumb, string voice)
	{
		addNextLit(title, "IS LIT", thumb, voice, 0);
	}

	/// <summary>
	/// voiceRange above 0 plays one of voice1..voiceN (audioHelper.speechRange), 0 the clip itself.
	/// </summary>
	public void addNextLit(string title, string line2, string thumb, string voice, int voiceRange)
	{
		Player player = game.players[game.getCurrentPlayer() - 1];
		player.nextModeName.Add(title);
		player.nextModeTextSize.Add(title.Length > 12 ? 9 : 12);
		player.nextModeText.Add(line2);
		player.nextModeImage.Add(thumb);
		player.nextLitVideo.Add(" ");
		player.nextLitVoice.Add(voice);
		player.nextLitVoiceRange.Add(voiceRange);
	}

	public void runNextLit()
	{
		Player player = game.players[game.getCurrentPlayer() - 1];
		if (player.nextModeName.Count == 0)
		{
			modeNextSliceActive = false;
			return;
		}
		// The slice would be hidden behind a splash.
		if (game.display.isSplashPlaying())
		{
			runNextLitAfterVideo = true;
			return;
		}
		// A combo slice is showing; evt_sliceEnded comes back here.
		if (!game.combomode.startSlice(100))
		{
			waitingForSlice = true;
			return;
		}
		modeNextSliceActive = true;
		game.display.sliceImage("lower_slice", 640, 520, 0);
		game.display.sliceImage(player.nextModeImage[0], 200, 560, -1);
		game.display.sliceText(700, 585, 0f, -1, player.nextModeTextSize[0], "next_lit_title", "center", game.TCMblack, player.nextModeName[0], "TCM_1", 0, 65535, false, false, false, 0);
		game.display.sliceText(700, 650, 0f, -1, 7, "next_lit_text", "center", game.TCMblack, player.nextModeText[0], "TCM_1", 0, 65535, true, false, false, 4);
		if (player.nextLitVoiceRange[0] > 0)
		{
			audioHelper.speechRange(player.nextLitVoice[0], player.nextLitVoiceRange[0]);
		}
		else
		{
			audioHelper.playVoice(player.nextLitVoice[0]);
		}
		player.nextModeName.RemoveAt(0);
		player.nextModeTextSize.RemoveAt(0);
		player.nextModeText.RemoveAt(0);
		player.nextModeImage.RemoveAt(0);
		player.nextLitVideo.RemoveAt(0);
		player.nextLitVoice.RemoveAt(0);
		player.nextLitVoiceRange.RemoveAt(0);
	}

	/// <summary>
	/// The slice of an announcement, or the combo slice one waited for, has gone: show the next.
	/// </summary>
	public bool evt_sliceEnded()
	{
		if (modeNextSliceActive || waitingForSlice)
		{
			waitingForSlice = false;
			runNextLit();
		}
		return true;
	}

	/// <summary>
	/// A mode starts: an announcement on screen or waiting goes; the queue stays for later.
	/// </summary>
	public void resetNextLit()
	{
		if (modeNextSliceActive)
		{
			game.combomode.endSlice(true);
		}
		modeNextSliceActive = false;
		runNextLitAfterVideo = false;
		waitingForSlice = false;
	}

	/// <summary>
	/// Tells the player what the left front scoop now gives, in a slice.
	/// </summary>
	public void showLeftFrontScoopPrompt(string feature)
	{
		if (game.combomode.startSlice(50))
		{
			game.display.sliceImage("lower_slice", 640, 520, 0);
			game.display.sliceText(640, 585, 0f, -1, 7, "scoop_prompt_A", "center", game.TCMblack, "LEFT SCOOP", "TCM_1", 0, 65535, false, false, false, 0);
			game.display.sliceText(640, 650, 0f, -1, 9, "scoop_prompt_B", "center", game.TCMblack, feature, "TCM_1", 0, 65535, false, false, false, 0);
		}
		else
		{
			// A prompt already showing takes the new feature; another slice is left alone.
			game.display.vp.update_text_slice("scoop_prompt_B", feature);
		}
	}

	/// <summary>
	/// The game is over: the screen and its queue go, and nothing waits any more.
	/// </summary>
	public void killAllAndReset()
	{
		delaySystem.cancel_delayed_mode(Name);
		total_modeName.Clear();
		total_itemName.Clear();
		total_value.Clear();
		total_status.Clear();
		modestarted = false;
		canUpdate = false;
		endOfBallFlag = false;
		raiseBallEnded = false;
		modeNextSliceActive = false;
		runNextLitAfterVideo = false;
		waitingForSlice = false;
	}
}
