using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Runs the idle cycle: rotating score videos, lamp shows changed every 4 seconds, and a chase of
/// red lights.
/// </summary>
public class attractMode : Mode {
	public pinballController game;

	public bool modestarted;

	public int total_lightshows;
	public int total_videos;
	public int which_ls;
	public int which_vid;

  public bool is_custom;
  public bool last_is_custom;

	private int leftClickTimer = 0;
	private int rightClickTimer = 0;
	static public List<attact_data> video_shows = new List<attact_data>();

  private bool giToggle;

//CHASE BULBS VARIABLES//
    private int chaseState = 0;
    private int chaseTimer = 0;
    private byte chaseLight = 76;

    private int speechSkip = 1;

  public attractMode(pinballController game) : base(game, 1, "attractmode", "system") {
    this.game = game;
		which_ls = -1;
		which_vid = -1;
    is_custom = false;
    last_is_custom = false;
    modestarted = false;
  }

  /// <summary>
  /// The flipper click timers count down 15 ticks; a press on the other flipper within that window
  /// jumps to the long last-scores screen.
  /// </summary>
  public override void mode_tick() {
    if (!modestarted) return;
    if (leftClickTimer > 0) {
      leftClickTimer -= 1;
    }
    if (rightClickTimer > 0) {
      rightClickTimer -= 1;
    }
    //====CHASE LIGHTS CODE==========================================================================================
    switch (chaseState)
        {
            case 1:
                if (++chaseTimer == 10)
                {
                    chaseTimer = 0;
                    pinAPI.led_disable(chaseLight,1);
                            chaseLight -= 1;
                    if (chaseLight == 75)
                    {
						chaseState = 2;
                        pinAPI.pulseLight(76, 255, 0, 0, 2, 22);
                    }
                    else
                    {
                        pinAPI.led_color(chaseLight, 255, 0, 0, 1);
                    }
                }
                break;
            case 2:
                if (++chaseTimer == 250)
                {
                    chaseTimer = 0;
                    chaseState = 1;
                    chaseLight = 97;
                }
                break;
        }
    //====CHASE LIGHTS END===
  }

  /// <summary>
  /// Wraps in both directions over every entry except the last one, which is reached only through
  /// jumpToLongLastScores.
  /// </summary>
  public void next_vid(int dir) {
    if (!modestarted) return;
    which_vid += dir;
		// With the six shows added at start, max_shows is 4, so indexes 0 to 4 rotate.
		int max_shows = video_shows.Count - 2; // don't count the final large score shows, so it's only played at end instead of random
    if (which_vid < 0) which_vid = max_shows;
    if (which_vid > max_shows) which_vid = 0;

		if (video_shows[which_vid].method_call.Equals("attract_last_scores_short"))
		{
			if (game.AV_settings.attract_mode_dialog.value)
			{
				// The dialog replaces the short last-scores screen on the first visit, then on
				// every 55th visit after that.
				speechSkip -= 1;
				if (speechSkip < 1)
				{
					// PLAY VOICE TIMED VIDEO TO MATCH 
					speechSkip = 55;
					game.display.videoBase("attract_dialog", -1);
					audioHelper.playVoice("attract_dialog", true, true);
					game.coindropmode.update_display();

					// The dialog has a fixed 43-second slot instead of the show's own time.
					delaySystem.delay("next_attract_screen", Name, 43d, () =>
					{
						this.next_vid(1);
					});
					return;
				}
			}
		}

		// Each screen schedules the next one under the same delay name, so cancelling that name
		// stops the cycle.
		game.callEvent(video_shows[which_vid].method_call);

		delaySystem.delay("next_attract_screen", Name, video_shows[which_vid].time, () => {
      this.next_vid(1);
    });
  }

  public void jumpToLongLastScores()
  {
    if (!modestarted) return;
    delaySystem.cancel_delayed("next_attract_screen", Name);
    which_vid = video_shows.Count - 1;
    game.callEvent(video_shows[which_vid].method_call);
    delaySystem.delay("next_attract_screen", Name, video_shows[which_vid].time, () => {
      this.next_vid(1);
    });
  }

  public void next_ls() {
    if (!modestarted) return;
		// which_ls is -1 only before the first show has started.
		if (which_ls > -1) lightShowManager.stop_all(); // kill prior ls before starting new one
    which_ls += 1;
    // Cycles through lamp shows 0 to 5, so corwin must hold at least six entries.
    if (which_ls >= 6) which_ls = 0;

		// Alternates between a GI fade and a steady full brightness on each show change.
		giToggle = !giToggle;
		pinAPI.enablePWM();
		game.logicMode.apronFlash(1, true);

		if(giToggle)
		{
			game.logicMode.giFade(5, 255, 10.0, 255, false);

		} else {
			game.logicMode.giSetBrightness(255);

		}
		game.lightShows.corwin[which_ls].play(2, true);

    delaySystem.delay("next_ls", Name, 4, () => {
      this.next_ls();
    });
  }

  /// <summary>
  /// Returns true without starting anything until the machine is ready.
  /// </summary>
  public bool evt_start_attract() {
		if (!game.machine_ready)
		{
			return true;
		}
    last_is_custom = false; // we will determine this per-show
		if(game.machinemode.restarted_during_match) {
			game.display.Text("________________________Skipping ATTRACT MODE after Match Abort, pressing START");
			game.machinemode.sw_startButton_active();
			// Attract is skipped only when the press began a game; a refused press still gets attract.
			if (game.machinemode.gameActive) return true;
		}
		game.display.Text("________________________Starting ATTRACT MODE (base)");
		game.basegamemode.LCDstate = basegameMode.gameStates.attract;
    modestarted = true;

    // The list is rebuilt on every start, and its order matters: the short last-scores screen is
    // the dialog slot, and the last entry is kept out of the rotation.
    video_shows.Clear();
    speechSkip = 1; // start at 1 to show dialog jumped to first

    video_shows.Add(new attact_data("attract_fangclub", 12d)); // fang club
		video_shows.Add(new attact_data("attract_grand_champion", 8d)); // grand champion show
		video_shows.Add(new attact_data("attract_top5_scores", 14d)); // top 5 high scores video player
    video_shows.Add(new attact_data("attract_mode_top_scores", 15d)); // Grand champion leaderboard
		video_shows.Add(new attact_data("attract_last_scores_short", 13d)); // last scores short
		video_shows.Add(new attact_data("attract_last_scores_long", 25d)); // last scores long

		// After a game the long last-scores screen is shown first.
		if (game.gameJustEnded) // we can't be zero'd if game just finished
		{
			which_ls = 0;
			jumpToLongLastScores();
			game.gameJustEnded = false;
		}
		else				// we are solidly zero'd already out of game start
		{
			which_ls = 0;
			which_vid = 0;
			next_vid(0);
		}

		chaseLight = 76;
		chaseState = 1;
		game.logicMode.apronGI(true);
		lights.apronOn(game.arrowWhite, new Color32(0,0,0,0));
		game.logicMode.backglass(true);
		game.logicMode.giBinaryControl(true);


		lights.updateUserBrightnessBackstrip(game.deadbarBrightnessAttract);
		lights.deadbarFadeBetweenCross(game.arrowColorRed, game.arrowColorBlue, 5);

		next_ls();

    return true;
  }

  public bool sw_leftFlipper_active() {
    if (modestarted) {
			if (rightClickTimer > 0)
			{
				rightClickTimer = 0;
				jumpToLongLastScores();
			}
			else
			{
				leftClickTimer = 15;
				next_vid(-1);
			}
    }
    return true;
  }

  public bool sw_rightFlipper_active() {		
    if (modestarted) {
			if(leftClickTimer > 0) {
				leftClickTimer = 0;
				jumpToLongLastScores();
			} else {
				rightClickTimer = 15;
      	next_vid(1);
			}
    }
    return true;
  }

  public bool sw_backButton_active() {
    if (modestarted) {
			if (!game.freeplay)
			{
				// Removing any credits on back out when coinage is on
				game.coindropmode.serviceCredit();
			}
    }
    return true;
  }

  public bool evt_game_started() {
    attractModeEnd();
    return true;
  }

  public bool evt_menusystem_started() {
		if (modestarted)
		{
      // slam-tilt case -- stop attract when in game goes to menu.
			attractModeEnd();
		}
    return true;
  }

  /// <summary>
  /// Both delays are cancelled before the LEDs are cleared, so a pending callback cannot relight
  /// them.
  /// </summary>
  public void attractModeEnd() {
    delaySystem.cancel_delayed("next_attract_screen", Name);
		delaySystem.cancel_delayed("next_ls", Name);
		pinAPI.set_all_leds(0,0,0,true);
    pinAPI.set_all_leds(0,0,0);
		lightShowManager.stop_all();
		modestarted = false;
  }
}
