using UnityEngine;

/// <summary>
/// Times the single-ball and multiball saves in frames at 50 per second, with a grace window at the
/// end and blink changes at the warn point.
/// </summary>
public class ballsaveMode : Mode {
  public pinballController game;

  public int balls_to_save;
  public bool multi_save; // not for publish -- single save across multi-balls
  public bool about_to_save;

  public bool mb_save_enabled;

	// give user one more second to correct flipper drain if they have it set
	public double SAVE_EJECT_TIMER = 0.1d; // play audio over this period to let them know something is about to happen.
	public bool savingBall;

	// A standard ball save has three phases as factors:
	// 1. - "Ball save time" duration has passed, if we save them any drains beyond this 
	//		are called back to the shooter lane to try again.
	// 2. - Between final ball save time and grace time, we save them but call them back
	//		as above, as well, but we alert them with the normal 'shoot again' audio prompt.
	//		A miss from here on out sends them down the drain. 11/14/2019 - Dev confirms that we DO grant extra ball
	//		during the grace -- only catch is that the extra ball doesn't get added unless/until the drain or miss occurs 
	//		during this time.
	// ADDING: New "arrow blink" logic, to warn at 2/3rds point and farther at 1/3rd point "shoot again" for 1-ball-save.

	public bool standardSaveActive;	// changed name since there is a lampshow called that
	int saveFrameCounter=0;
	int warnFrameCounter = 0; // 11/30/19 for blinking lights 
	int graceFrameCounter = 0;

  public bool multiballSaveActive;
  public int saveFrameCounterMB=0;
  int warnFrameCounterMB = 0;
	int graceFrameCounterMB = 0; //11/27/19 - standardized to all save counters using grace for at least the
	// single visit insert timer, as well as showing on all three phases of the ball save.

  public ballsaveMode(pinballController game) : base(game, 100, "ballsave", "system") {
    this.game = game;
    reset();
  }

  public bool evt_game_starting() {
    reset();
    return true;
  }
  public bool evt_ball_ending() {
    reset();
    return true;
  }

  public override void reset() {
    balls_to_save = 0;
    standardSaveActive = false;
    multi_save = false;
    about_to_save = false;
    mb_save_enabled = false;
		savingBall = false;

    multiballSaveActive = false;
    saveFrameCounterMB = 0;
    saveFrameCounter = 0;

    update_lamps();

    game.display.Text("Ball save reset");
  }

  public override void mode_tick() {
    // only check timed saves if a game is actually running.
    // also, do not decrement if machine is paused due to tilt, etc.
		if (!game.gameStarted) return;
    // Counters run down toward zero: warn triggers the slow blink, reaching the grace value sets
    // the solid or off lamp, and 0 ends the save.
    if (saveFrameCounterMB > 0) {
      saveFrameCounterMB -= 1;
      if (saveFrameCounterMB == warnFrameCounterMB) {
				pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 2, 1);
      }
			if (saveFrameCounterMB == graceFrameCounterMB)
			{
				update_lamps(); // remove the blinking lights to fixed +1 indicator 11/30/2019
			}
      if (saveFrameCounterMB == 0) {
        update_lamps();
        multiballSaveActive = false;
      }
    }
    if (saveFrameCounter > 0) {
      saveFrameCounter -= 1;
			if (saveFrameCounter == warnFrameCounter) {
				pinAPI.blinkLight("save_light", game.arrowSaveTimer, 2, 1);
			}
			  if (saveFrameCounter == graceFrameCounter) 
        {
          update_lamps(); // don't hide the normal insert light --> IF (visit_balls_saved > 0) //but do update to solid up to plus '1' for shoot again, if applicable 11/30/2019
				}
      if (saveFrameCounter == 0) {
        disable_save();
      }
    }
  }

  // STANDARD BALL SAVELOGIC START
  public bool start_standard_save(double time, bool riskyTime=false) {
    if (game.tiltmode.tilted) return false;

    game.display.Text("________________________Adding "+time+" secs to standard ball save time");
    // For example, 9 s gives 450 frames, warn at 150; a grace of 2 s gives 100 frames, so the
    // totals are 550 and warn 250.
    time = time * 50; // convert seconds to frames
    saveFrameCounter = (int)time;
    warnFrameCounter = saveFrameCounter / 3; //2/3 points
    // The cast applies before the multiply, so a fractional lightGapGrace loses its fraction. For
    // example, 2.9 gives 100 frames.
    graceFrameCounter = (int)game.lightGapGrace * 50;
    saveFrameCounter += graceFrameCounter; // include grace as part of save engine
		warnFrameCounter += graceFrameCounter; // look active between normal save time and grace
    pinAPI.blinkLight("save_light", game.arrowSaveTimer, 4, 1);
    standardSaveActive = true;

    return true;
  }

	// MULTIBALL BALL SAVE LOGIC START
	// Ball save logic 11/9/19 - Id 3 states for ball save
	// (1) SOLID BALL SAVE/HANDLING -- if saved but eject doesn't occur
	// (2) BLINK BALL SAVE/HANDLING -- if saved but eject doesn't occur
	// (3) SOLID EXTRA BALL ARROW -- only for non-mb save
	// Namely steps 1 and 2 are the same, but (1) is solid arrows to indicate saved, and (2) blinks
	public void startMBsave(double time_to_save = 20) {
		pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 4,1);
    // GIVE SOME EXTRA TIME TO SAVE IF THEY ARE JUST PLAYING TO SEE MODE --> CHANGING OPTION TO A MINIMUM TIME.
    if(game.logicMode.modBallSaver > 0) {
      // modBallSaver adds 5 seconds per level, and a one-shot flag adds 10 seconds once and is
      // then cleared.
      time_to_save += (game.logicMode.modBallSaver * 5);
    }
    // getCurrentPlayer is 1-based here.
    if(game.players[game.getCurrentPlayer()-1].modBallSaverOneShot) {
      game.players[game.getCurrentPlayer()-1].modBallSaverOneShot = false;
      time_to_save += 10;
    }
    time_to_save = time_to_save * 50; // convert seconds to frames
    saveFrameCounterMB = (int)time_to_save;
    warnFrameCounterMB = saveFrameCounterMB / 3; //2/3 mark
		graceFrameCounterMB = (int)game.lightGapGrace * 50;

		saveFrameCounterMB += graceFrameCounterMB; // include grace as part of save engine
		warnFrameCounterMB += graceFrameCounterMB; // look active between normal save time and grace
    multiballSaveActive = true;
  }

  public void disableMBsave() {
    multiballSaveActive = false;
    saveFrameCounterMB = 0;
    update_lamps();
  }

	public bool riskyBallSaveTime(double time, bool overrideRiskyEnable = false, bool onlyIfOneBall = false) // 11/10/19 - added override
	{
		if (game.machinemode.bonusBallActive)
		{
			return false;
		}
		if((!overrideRiskyEnable) && (!game.riskyBallSaveEnabled))
		{
			// Returning true without saving counts as handled, so the ball is not sent back to the
			// shooter.
			return true; // False will send them back to shooter. True says 'fake success' -- risk of plunger means no save for you!
		}

		if (onlyIfOneBall == true)
		{
			if (game.trough.activeBalls > 1 || game.trough.multiballActive)
			{
				return false;
			}
		}

		// Time only raises the running counter, and it is not added to the grace frames. If the
		// current counter is already higher, the call returns false.
		if(multiballSaveActive) // a risky time is when they are close to end of save or when a nonmb save wants to add more time AND we are in MB, so we should add to existing insert time, not overwrite MB 
		{
			// otherwise they made a multiball to living on the edge of file, and we still want +time
			int test_save_to_frameCounter = (int)(time*50);
			if(saveFrameCounterMB < test_save_to_frameCounter) {
				
				game.display.Text("________________________DANGER BALL: Changing existing MB save timer: "+time);
				saveFrameCounterMB = (int)(time * 50);
				updateMBsaveInsert();
			}
      else {
        return false;
      }
			return (true);
		}
		else if(standardSaveActive) // a risky time is when they are close to end of save or when a nonmb save wants to add more time
		{
			int test_save_to_frameCounter = (int)(time * 50);
			if(saveFrameCounter < test_save_to_frameCounter) {
				game.display.Text("________________________DANGER BALL: Changing existing standard ball save to: "+time);
				// Set rather than added, and only reached when the new value is larger.
				saveFrameCounter = (int)(time * 50); // KEEP THIS AS AND SET, ONLY TO INCREASE.
				updateStandardBallSaveInsert();
			}
      else {
        return false;
      }
			return (true);
		}
		game.display.Text("________________________DANGER BALL: Adding standard ball save secs: "+time);
		// With no active save, this starts a fresh standard save that includes grace.
		start_standard_save(time, true);

		return true;
	}
	public void addBallSaveTimeMB(double time) {
		time = time * 50; // convert seconds to frames
		saveFrameCounterMB += (int)time;
		updateMBsaveInsert();
	}
	public void addBallSaveTimeStandard(double time, bool resetInsteadOfAdd=false) {
		time = time * 50; // convert seconds to frames
		if(resetInsteadOfAdd) {
			saveFrameCounter = (int)time;
		}
		else {
			saveFrameCounter += (int)time;
		}
		updateStandardBallSaveInsert();
	}

	public bool isStandardBallSaveActive() {
		return standardSaveActive;
	}

  public void disable_save() {
    saveFrameCounter = 0;
		standardSaveActive = false;

		game.display.Text("SAVE DISABLED");
    update_lamps();
  }

  public void disable_multiball_save() {
    saveFrameCounterMB = 0;
    multiballSaveActive = false;

    game.display.Text("MULTIBALL DISABLED");
    update_lamps();
  }
	public void updateStandardBallSaveInsert() {
		// Fast blink above the warn point, slow blink below it.
		if (saveFrameCounter > warnFrameCounter) {
			pinAPI.blinkLight("save_light", game.arrowSaveTimer, 4, 1);
		}
		else // steady for grace AND on the way down
		{
			pinAPI.blinkLight("save_light", game.arrowSaveTimer, 2, 1);
		}
	}

  public void updateMBsaveInsert()
  {
		if (saveFrameCounterMB > warnFrameCounterMB) {
			pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 4, 1); // fast fade after 2/3rd mark
    }
		else if (saveFrameCounterMB > graceFrameCounterMB) {
			pinAPI.blinkLight("save_light", game.arrowMBsaveTimer, 2, 1); // slow fade from 2/3rd mark to halfway mark
    }
		else // steady for grace	
		{
			if (game.players[game.getCurrentPlayer() - 1].extra_balls > 0)
			{
				// Only once the grace time starts, should +1 go solid.
				pinAPI.led_color("save_light", game.arrowColorModeActive, 1);
			}
			else
			{
				// Stop blinking and turn off.
				pinAPI.led_disable("save_light", 1);
			}
		}
  }

  /// <summary>
  /// Lamp priority is multiball save first, then the standard save while above grace, then the
  /// solid extra-ball indicator or off.
  /// </summary>
  public override bool update_lamps() {
		if (!game.gameStarted)
		{
			// if no game is in play/start, arrows are transient white or black/off and should never be any other color.
			// We are NOT in a ball save if game not running.  no need to setup.
			pinAPI.led_disable("save_light", 1);
			return true;
		}
    if(multiballSaveActive) {
      updateMBsaveInsert();
    }
		else if (saveFrameCounter > graceFrameCounter)// in regular ball save, blink down until 1/2 is hit, then flash plus-1 as shoot-again
      updateStandardBallSaveInsert();
    else {
      int pnum = game.getCurrentPlayer() - 1;
      // Bounds check, because this can run before a current player exists.
      if (pnum >= 0 && pnum < game.players.Count && game.players[pnum] != null)
      {
        if (game.players[pnum].extra_balls > 0) {
          pinAPI.led_color("save_light", game.arrowColorModeActive, 1);
        }
        else {
          pinAPI.led_disable("save_light", 1);
        } // we have not started a regular ball save yet, so we have no info to convey.
      }
    }
    return true;
  }
}
