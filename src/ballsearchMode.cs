/*
 * Runs automatic ball searching. While a game is active, the per-tick loop counts seconds with no
 * switch activity, and when the count reaches the configured start point it asks the ball-search
 * helper to run the next of up to three phases. Any ordinary switch hit restarts that countdown. A
 * hit during a search, unless masked, stops the search so the running phase can finish. If all
 * three phases fail, a chase ball is added when the trough holds one, and the cycle restarts.
 * Outside a game the same tick counter paces attract-mode searches and tracks whether missing
 * balls have come back.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class ballsearchMode : Mode {
  public pinballController game;

  public bool searchready;
  public bool searchStarted;
  public bool quicksearchstarted;
  public bool searchEnabled;

  public bool returnBalls;

  string ballMissingImage = "null";

  /// <summary>
  /// Ticks within the current second; 50 ticks count as one second in both the game and non-game
  /// paths.
  /// </summary>
  int tickCounter = 0;

  /// <summary>
  /// Whole seconds without switch activity. It is compared for equality with
  /// standardBallSearchStartAfter, so a phase starts only on the tick the count lands exactly on
  /// that value.
  /// </summary>
  int secondsCounter;

  /// <summary>
  /// Switches ignored while a search runs: the trough, and mechanisms that can read false for a
  /// moment after returning home.
  /// </summary>
  public List<string> switchMaskStandard = new List<string>();
  /// <summary>
  /// Switches reported stuck through addSwitchMask; the list is cleared whenever the search is
  /// enabled or disabled.
  /// </summary>
  List<string> switchMaskCurrent = new List<string>();

  /// <summary>
  /// Counts in-game search phases 1 to 3; reaching 4 means every phase failed.
  /// </summary>
  int searchPhase = 0;

  public bool EOBwaitForStuck = false;

  public bool flipperHeld = false;
  public bool disable48VafterFind = true;

  public bool disableSearchDuringCoilTest = false;
  public bool devMode = false;

  public ballsearchMode(pinballController game) : base(game, 9999, "ballsearchmode", "system") {
    this.game = game;
    searchready = false;
    searchStarted = false;
    quicksearchstarted = false;
    searchEnabled = false;

    switchMaskStandard.Add("troughjam");
    switchMaskStandard.Add("trough1");
    switchMaskStandard.Add("trough2");
    switchMaskStandard.Add("trough3");
    switchMaskStandard.Add("trough4");
    switchMaskStandard.Add("trough5");
    switchMaskStandard.Add("trough6");
    switchMaskStandard.Add("trough7");
		// 1/26/20 - Some things leave sensor in False state for a little bit after they are returned,
		// and JDs can cause unintentional search.
    switchMaskStandard.Add("diverter_down");
    switchMaskStandard.Add("drop_target");
		switchMaskStandard.Add("leatherface_home");
		switchMaskStandard.Add("grinder_loaded");
  }

  public override void mode_tick() {
		if (!game.hardware_connected)
		{
			// Nothing to setup 
			return;
		}
    bool searchGate = false;
    if (game.getSwitchState("leftFlipper") == 1) {
      searchGate = true;
    }
    if (game.getSwitchState("rightFlipper") == 1) {
      searchGate = true;
    }
    // Holding either flipper pauses the in-game countdown, and the result is published for other
    // code.
    flipperHeld = searchGate;

    if(game.machinemode.gameActive) {
      if(devMode) {
        return;
      }
      if(searchEnabled == true && searchGate == false) {
        tickCounter += 1;
        if(tickCounter == 50) {
          tickCounter = 0;

          secondsCounter += 1;
          // secondsCounter keeps climbing past the start value, so only one phase begins per timer
          // reset; the next phase needs resetTimer to rewind the count.
          if (secondsCounter == game.standardBallSearchStartAfter && !searchStarted)
          {
            searchPhase += 1;
            // Three phases ran without finding the ball. A chase ball is added only if the trough
            // has one to give, then the phase and timer restart with search still enabled.
            if (searchPhase > 3)
            {
							// BALL SEARCH EXHAUSTED!
							if (game.trough.countTroughBalls() > 0)
							{
								game.display.Text("Adding chase ball");
								game.trough.addChaseBall();
							}
							else
							{
								game.display.Text("Chase Ball FAIL MODE");
								// Don't add a chase ball and turn off ballsearch
							}
							searchPhase = 0;
              reset_search(true, 0);
            }
            else
            {
              game.myballsearch.startGameModeSearch(searchPhase);
              searchStarted = true;
            }
          }
        }
      }
    }
    else { // non game code
      if(returnBalls) {
        // Balls count as returned once the trough is full, or one short when a game may start with
        // a ball missing; e.g. with 4 balls total and that option on, 3 in the trough clears the
        // flag.
        if(game.trough.countTroughBalls() == game.num_balls_total) {
          returnBalls = false;
        }
        else if(game.allowGameStartWith1BallMissing == true && game.trough.countTroughBalls() == game.num_balls_total-1) {
          returnBalls = false;
        }
      }
      // Attract searches pause during coil tests and while the boot search runs.
      if(!disableSearchDuringCoilTest && !game.myballsearch.bootSearchActive) {
        tickCounter += 1;
        if(tickCounter == 50) {
          // The helper's return value becomes the counter's new start, so it sets how many ticks
          // (50 minus that value) remain before the next call.
          tickCounter = game.myballsearch.attractModeSearch();
        }
      }
    }
  }

  public void sw_any(int sw, string name, int state) {
    // don't allow setting search switches on known feeds that would be false positive search hits:
    if(name.Contains("Flipper") || name.Contains("eos") || name.Contains("diverter_down") || name.Contains("Button")) {
      return;
    }
    if(searchStarted) {
      if (switchMaskStandard.Contains(name)) { // TROUGH OR KNOWN STUCK DEV BALLS
        return;
      }
      if (switchMaskCurrent.Contains(name)) { // SWITCH KNOWN TO BE STUCK
        return;
      }
      game.display.Text("Ball search switch hit: "+name);
      if(game.displaySwitchBallFound == true) {
        drawSwitchFound(name);
      }
      // if we get a switch, allow the phase to finish
      Debug.Log("Ball search switch found, allowing phase to finish...");
      // Clearing searchStarted stops later hits from counting as finds; the flag tells the helper
      // to let its current phase finish.
      searchStarted = false;
      game.myballsearch.switchFoundFlag = true;
      return;
    }
    // Outside a search, any counted switch during a game shows the ball is moving, so the
    // countdown and phase count restart.
    if(game.machinemode.gameActive) {
      resetTimer();
      searchPhase = 0;
    }
  }

  public void externalManualSearchStart() {
    // Ignored when search is disabled or already running; it always starts phase 1 and leaves
    // searchPhase unchanged.
    if (!searchEnabled) return;
    if (searchStarted) return;
    game.myballsearch.startGameModeSearch(1);
    searchStarted = true;
  }

  public void addSwitchMask(string name) {
    switchMaskCurrent.Add(name);
  }

  public void clearSwitchMask() {
    switchMaskCurrent.Clear();
  }

  // because of gap timing of when balls go in stuck or shoot out, this is how we elect to
  // search on absolute timing against EveryTick(), not delay system.
  public void resetTimer(int gapTilNext = 0) {
    tickCounter = 0;
    if (gapTilNext > 0)
    {
			// With a gap, the counter starts gap seconds short of the start value, so the search
			// begins gap seconds later; e.g. start value 10 and gap 3 give 7, and a search after
			// three more seconds.
			int stagger = game.standardBallSearchStartAfter;
			secondsCounter = stagger - gapTilNext;
		}
    else
    {
      secondsCounter = 0;
    }
  }

  public void enableSearch() {
    searchEnabled = true;
    tickCounter = 0;
    secondsCounter = 0;
    searchPhase = 0;
    searchStarted = false;
    quicksearchstarted = false;
    switchMaskCurrent.Clear();
    EOBwaitForStuck = false;
    // Also drops this mode's pending delays, such as removal of the on-screen found or
    // missing-balls notices.
    delaySystem.cancel_delayed_mode(Name);
  }

  public void disableSearch() {
    searchEnabled = false;
    tickCounter = 0;
    secondsCounter = 0;
    searchPhase = 0;
    searchStarted = false;
    quicksearchstarted = false;
    switchMaskCurrent.Clear();
    EOBwaitForStuck = false;
    delaySystem.cancel_delayed_mode(Name);
  }

  public void reset_search(bool reenable, int gapTilNext)
  {
    // Unlike enableSearch, this keeps searchPhase and the stuck-switch mask.
    searchEnabled = reenable;
    searchStarted = false;
    resetTimer(gapTilNext);
  }

  public void drawSwitchFound(string whichSwitch) {
    game.coindropmode.clearInfoSplashes();
    game.display.baseTextChunkyCredits("volume_level", 12, "BALL SEARCH FOUND\n" + whichSwitch, 640, 340);
    game.display.baseImage("info_slice", "volume_info_slice", 640, 340, -50, 0f, 0, 65535, 0, 0f, true, true, 100f);
    // The found notice stays on screen for two seconds.
    delaySystem.delay("remove_search_info", Name, 2, () => {
      game.coindropmode.clearInfoSplashes();
    });
  }

  /// <summary>
  /// Marks the trough as able to drain and arms the search from a zeroed timer and phase.
  /// </summary>
  public bool ball_first_launch() // happens after launch eos is NC
  {
    game.trough.canDrain = true;
    game.trough.debugBallEvent("LAUNCHED");
    enableSearch();
    resetTimer();
    searchPhase = 0;
    searchready = true;
    searchStarted = false;

    return true;
  }

  public bool evt_game_ended() {
		cancelAllSearches();

		searchready = false;
		searchStarted = false;
    return true;
  }

	public void cancelAllSearches()
	{
		// Kills it in -flight
		game.myballsearch.endGameSearch("cancel", 0); // also kills its own delay system
		searchStarted = false;
	}

  public bool evt_game_starting() {
		game.display.destroy_image(ballMissingImage);
		cancelAllSearches();
		return true;
  }

  public bool evt_ball_starting() {
    // we need to get rid of anything left over from prior ball 
		// do not call search_enable as this resets secondsCounter before first ball search is setup 
		cancelAllSearches();
		return true;
  }

  public bool evt_ball_ended() {
		cancelAllSearches();
    return true;
  }

  public void turn_off_coils_ballsearch() {
    if(disable48VafterFind) {
      pinAPI.disable_48Vcoil();
    }
  }

  public override void reset() {
  }

  public bool evt_game_started() {
    // get rid of this now that we have reconciled the ball counts
    game.display.remove_text_by_name("missing_balls_text");
		delaySystem.cancel_delayed("kill_coils", Name);
    return true;
  }

  public override void balls_missing() {
    clearMissingInfo();
    StringBuilder ostr = new StringBuilder ("");
    int font_size = 10;
    // Picks one message: a searching notice while the boot search runs, otherwise an install count
    // unless balls are already being returned; e.g. ballsMissing of 2 gives INSTALL 2 BALLS in the
    // larger font.
    if(game.myballsearch.bootSearchActive) {
      ostr.Append("SEARCHING FOR BALLS");
    }
    else if(!returnBalls) {
      font_size = 12;
      ostr.Append("INSTALL ");
      ostr.Append(game.ballsMissing.ToString() + " BALL");
      if(game.ballsMissing > 1) ostr.Append("S");
    }
    else {
      ostr.Append("PLEASE WAIT FOR BALLS");
    }
    game.display.baseTextChunkyCredits("balls_missing_text", font_size, ostr.ToString(), 640, 340, 0);
    game.display.baseImage("info_slice", "balls_missing_info_slice", 640, 340, -50, 0f, 0, 65535, 0, 0f, true, true, 100f);
    // Both the text and its panel are removed after two seconds through clearMissingInfo.
    delaySystem.delay("remove_missing_info", Name, 2, () => {
      clearMissingInfo();
    });
  }

  public void clearMissingInfo() {
    game.display.remove_chunky_text_by_name("balls_missing_text");
    game.display.remove_image_by_name("balls_missing_info_slice");
  }
}
