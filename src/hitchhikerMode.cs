/*
 * Runs a three-stage hitchhiker mode: catch a roving car, advance a van ride, then play a jackpot
 * multiball. The constructor sets up the table and schedules startCarCatch. From then on,
 * mode_tick moves the cars and runs the countdown according to hitchPhase (0 cue-in, 1 car catch,
 * 10 ride advance, 15 waiting for shutdown, 20 multiball). Arrow handlers call back into the
 * catch, advance and jackpot methods, and device events end the ride phase through shutdown and
 * evt_shutdown_complete. Clock expiry, multiball end, tilt and ball end all go through modeWasWon
 * and finish in endHitchhikerMode, which restores the table.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using System.Text;

public class hitchhikerMode : Mode {
	pinballController game;
	public bool modestarted;
	public bool leatherfaceHomed;

	/// <summary>
	/// Per-slot ride state, in the same slot order as shotLoc: 0 unlit, 10 advance target, 11
	/// already advanced this round, 20 final lock target. It starts as five 0s then five 10s, and
	/// that order is what the first drawRideArrows shows, because shuffling only happens after an
	/// advance.
	/// </summary>
	public List<byte> vanAdvanceShots = new List<byte> ();
	/// <summary>
	/// Maps a slot index 0-9 to an index in game.arrows; carShots, vanAdvanceShots and jackpotShots
	/// all use this slot order. Slot 0 is arrow 0 and slot 9 is arrow 3, the two arrows moveShots
	/// also uses for jackpot builds.
	/// </summary>
	int[] shotLoc = new int[] { 0, 1, 5, 8, 9, 10, 11, 12, 2, 3 };
	/// <summary>
	/// 0 cue-in, 1 car catch, 10 ride advance, 15 shutdown pending, 20 multiball; mode_tick, the
	/// event guards and update_display all switch on it.
	/// </summary>
	public int hitchPhase;
	public int numberOfCars;
	/// <summary>
	/// First slot of the current run of cars; moveShots moves it by three each time and wraps
	/// values above 8 back to 1.
	/// </summary>
	int carSlot;
	/// <summary>
	/// 1 marks a slot that currently holds a car in phase 1; hitchCheckCatchRide reads it.
	/// </summary>
	int[] carShots = new int[10];
	/// <summary>
	/// Ticks since the cars last moved, compared against rovingTarget in mode_tick.
	/// </summary>
	public int rovingTimer;
	public int rovingTarget;
	public bool timerActive;
	/// <summary>
	/// Ticks counted toward the next second; every 50 ticks secondsCounter drops by one.
	/// </summary>
	public int secondsTimer;
	public int secondsTarget;
	public int secondsCounter;
	public int promptTimer;

	/// <summary>
	/// Base jackpot value. It grows through phase-1 builds, the leftover ride clock at multiball
	/// start, and each jackpot scored; the award is this value times (wins + 1).
	/// </summary>
	int hitch_JackpotValue = 500000;
	/// <summary>
	/// Per-slot multiball state: 0 unlit, 1 jackpot, 10 super jackpot.
	/// </summary>
	public List<byte> jackpotShots = new List<byte> ();

	/// <summary>
	/// Number of ride advances so far; when it reaches carProgressGoal - 1, nextAdvanceArrowSet
	/// spawns the final lock shots.
	/// </summary>
	public int carProgress;
	public int carProgressGoal;
	int[] rovingShots = new int[5];

	string player_name;
	mode_score modeScoreObject;
	string winStatusString;
	bool modeScoreBeatFlag = false;
	string modeTopName;
	long modeTopScore;
	int modeTotalScore;

	/// <summary>
	/// Seconds left on the clock, added when a ride is caught and again when multiball starts;
	/// sendModeTotals pays it out.
	/// </summary>
	int speedSecondsBonus;
	/// <summary>
	/// Sum of unmultiplied jackpot awards; modeWasWon counts any value above zero as a win.
	/// </summary>
	int jackpotsTotal;

	int hitchBuildToggle;
	int rideAdvanceVideo = 1;
	int rideAdvanceVideoMax = 4;
	/// <summary>
	/// Value of the next ride advance, set in startRideMode and doubled after each advance.
	/// </summary>
	int rideAdvanceValue;

	/// <summary>
	/// Stays false until the music delay fires; until then a car hit plays the miss sounds instead
	/// of starting the ride.
	/// </summary>
	bool carCatchEnable = false;

	/// <summary>
	/// Multiplier applied to every award in addModeScore; it stays 1.0 unless the chosen character
	/// is hitchhiker.
	/// </summary>
	float hitchMux = 1.0f;
	int shakesLeft;
	/// <summary>
	/// Slot whose device holds the ball after the final shot. The value 99 matches no case in
	/// ejectSoftLocks, so only the shared restore steps run.
	/// </summary>
	int softEjectWhere = 99;

	/*******************************************************************************************
   * MODE SET UP AND SHUTDOWN
   *******************************************************************************************/
	public hitchhikerMode (pinballController game) : base (game, 100, "hitchhikerMode", "game") {
		// Reads the stored mode record so addModeScore can tell when the player passes it.
		game.modesStartedThisGame++;
		player_name = "PLAYER " + game.getCurrentPlayer ();
		modeScoreObject = highscoreHandler.getModeScoreObject ("HITCHHIKER");
		(modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode (modeScoreObject);
		winStatusString = "TOTAL WINS: " + game.logicMode.hitchhikerWins;

		this.game = game;
		modestarted = false;

		// Ten slot states: five unlit, then five advance targets.
		vanAdvanceShots.Add (0);
		vanAdvanceShots.Add (0);
		vanAdvanceShots.Add (0);
		vanAdvanceShots.Add (0);
		vanAdvanceShots.Add (0);
		vanAdvanceShots.Add (10);
		vanAdvanceShots.Add (10);
		vanAdvanceShots.Add (10);
		vanAdvanceShots.Add (10);
		vanAdvanceShots.Add (10);
		game.showTotalsMode.resetNextLit ();
		game.combomode.endSlice (false);
		audioHelper.fadeStop ();
		// Clock length in seconds, scaled by previous hitchhiker wins through calculateSeconds.
		secondsTarget = game.calculateSeconds (40, game.logicMode.hitchhikerWins, 5, 20);
		// Cars move every rovingTarget ticks: 500 with no wins, 20 fewer per win, never below 300.
		// For example, 3 wins gives 440, and from ten wins on it stays at 300.
		rovingTarget = 500 - this.game.logicMode.hitchhikerWins * 20;
		if (rovingTarget < 300) {
			rovingTarget = 300;
		}

		modeTotalScore = 0;
		// Grinder, progress and selection stay disabled for the whole mode; endHitchhikerMode
		// re-enables progress and selection.
		this.game.logicMode.grinderDisable (true);
		game.logicMode.progressDisable ();
		game.logicMode.pauseSelection ();
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

		this.game.logicMode.update_lamps ();
		update_lamps ();
		game.logicMode.setModeColor (game.arrowColorLightBlue);
		game.logicMode.apronGI (true);

		this.game.doorMode.changeDoor ("open", true);

		game.display.videoSplash ("hitch_start_B", 100, 0.25, false, true);
		audioHelper.playSFX ("hitch_start_C");

		//MODE X BONUS
		if (game.logicMode.getCharacter () == "hitchhiker") {
			// Character bonus grows with wins. With 0 wins, oddsLevel is 0.3, so hitchMux is 1.3
			// and the text reads +30%; with 1 win it is 1.6 and +60%. The cast to int truncates.
			float oddsLevel = 0.3f * (game.logicMode.hitchhikerWins + 1);
			hitchMux = 1.0f + oddsLevel;
			int fairOdds = (int)(oddsLevel * 100);
			game.display.splashTextChunky ("hitchBonusA", game.TCMyellow, game.TCMblack, 0, 8, "HITCHHIKER", 640, 540, 0, 3, 1999, "center");
			StringBuilder TEXTHITCHBONUS = new StringBuilder (fairOdds.ToString ());
			TEXTHITCHBONUS.Append ("%");
			game.display.splashTextChunky ("hitchBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + TEXTHITCHBONUS, 640, 630, 4, 3, 1999, "center");
			game.basegamemode.changeScoreModifier ("HITCHHIKER BONUS " + TEXTHITCHBONUS);
		}

		// The 9 passed here matches the 9 delay before startCarCatch below.
		this.game.doorMode.rearScoopTimer (9f, true, true, true, true);
		game.doorMode.doorScoopAutoKick = true;

		delaySystem.delay(
			"first_video", Name, 10,
			delegate {
				game.combomode.showTopModeScoreSlice (modeScoreObject.modeName, modeTopName, modeTopScore);
				update_display ();
			}
		);
		// Music starts and car catching is enabled at 6, before startCarCatch at 9 and the record
		// slice at 10.
		delaySystem.delay(
			"hitchMusic", Name, 6,
			delegate {
				audioHelper.playMusicChannel ("hitch_env_m");
				carCatchEnable = true;
			}
		);

		// mode_tick has no case for phase 0, so neither the clock nor the cars run until
		// startCarCatch switches to phase 1.
		hitchPhase = 0; //cueing in
		pinAPI.led_color ("door_mode_square", game.arrowColorModeActive, 1);

		//default phase values set here cause first phase is hand off mode
		carProgress = 0;
		// With 0 wins the goal is 4: three arrow advances, then the final lock shot.
		carProgressGoal = 4 + game.logicMode.hitchhikerWins;

		rgbMode.setFade ("topper", 10, true, game.kitOff, game.kitWhite);
		rgbMode.setAll ("speakers", game.kitOff);

		// This delay moves the mode from cue-in to the car-catch phase.
		delaySystem.delay (
			"kickoutRearRightVUK2", Name, 9,
			delegate {
				startCarCatch (0);
			}
        );
		updateHitchInfoPhase1 ();
	}

	/// <summary>
	/// Called once per tick. The car phase moves cars and runs the clock, the ride phase only runs
	/// the clock, and phases 15 and 20 do nothing here. That freezes the countdown during shutdown
	/// and leaves multiball to end through events.
	/// </summary>
	public override void mode_tick () {
		//THESE ARE CALLED ONCE A TICK
		switch (hitchPhase) {
			case 1:
				rovingTimer++;
				// The pass sound leads each move by 50 ticks; with rovingTarget 500, the sound
				// plays at 450 and the cars move at 500.
				if (rovingTimer == rovingTarget - 50) {
					carPassSound ();
				}
				if (rovingTimer == rovingTarget) {
					// moveShots sets rovingTimer back to 0, which starts the next cycle.
					moveShots ();
					game.logicMode.backglassFlash ();
				}
				//hitching timer
				if (timerActive && game.countSeconds && game.flipperAllowCounter) {
					secondsTimer++;
					if (secondsTimer == 50) {
						secondsTimer = 0;
						secondsCounter--;
						// The test is against -1 rather than 0, so the display shows 0 for a full
						// second before the mode is judged.
						if (secondsCounter == -1) {
							checkWinCondition ();
						} else {
							audioHelper.countdown (secondsCounter, 10);
							updateTimerText ();
						}
					}
				}
				break;
			// Same countdown as phase 1, but with no car movement.
			case 10:
				//hitching timer
				if (timerActive && game.countSeconds && game.flipperAllowCounter) {
					secondsTimer++;
					if (secondsTimer == 50) {
						secondsTimer = 0;
						secondsCounter--;
						if (secondsCounter == -1) {
							checkWinCondition ();
						} else {
							audioHelper.countdown (secondsCounter, 10);
							updateTimerText ();
						}
					}
				}
				break;
			case 20:
				break;
		}

		// Releasing the N key forces a win: jackpotsTotal above zero passes modeWasWon.
		if (Input.GetKeyUp (KeyCode.N)) {
			jackpotsTotal = 99;
			checkWinCondition ();
		}
	}

	/*******************************************************************************************
   * MODE SPECIFIC OTHER METHODS
   *******************************************************************************************/
	public void updateHitchInfoPhase1 () {
		game.statusmode.clearInfoScreens ();
		game.statusmode.addInfoScreen ("HITCHHIKER", winStatusString);
		game.statusmode.addInfoDetail (1, "WHITE SHOTS ADVANCE MODE", 2);
		game.statusmode.addInfoDetail (3, "MODE SCORE:", game.convertScore (modeTotalScore));
		game.statusmode.addInfoDetail (4, "TOP: " + game.parseCurrentPlayer (player_name, modeTopName), game.convertScore (modeTopScore));
	}

	/// <summary>
	/// Status screen for multiball, used in phase 20.
	/// </summary>
	public void updateHitchInfoPhase2 () {
		game.statusmode.clearInfoScreens ();
		game.statusmode.addInfoScreen ("HITCHHIKER", winStatusString);
		game.statusmode.addInfoDetail (0, "RED: SCORE JACKPOTS", 1);
		game.statusmode.addInfoDetail (1, "MAGENTA: SCORE SUPERS", 1);
		game.statusmode.addInfoDetail (3, "MODE SCORE:", game.convertScore (modeTotalScore));
		game.statusmode.addInfoDetail (4, "TOP: " + game.parseCurrentPlayer (player_name, modeTopName), game.convertScore (modeTopScore));
	}

	public void carPassSound () {
		// Range(0,10) gives 0-9, so values 0-5 (60%) choose left-to-right and 6-9 choose
		// right-to-left; the light show matches the sound direction.
		int lrCounter = Random.Range (0, 10);
		StringBuilder passSound = new StringBuilder ();
		if (lrCounter < 6) {
			passSound.Append ("passLtR_");
			game.lightShows.passLtR.play (2, false);
			
		} else {
			passSound.Append ("passRtL_");
			game.lightShows.passRtL.play (2, false);

		}
		// The speaker show starts at 0.5 and the speakers are switched off at 1.7.
		delaySystem.delay (
			"speakerPass", Name, 0.5,
			delegate {
				rgbMode.runShow (48, false, true, true, true, true);
			}
        );
		delaySystem.delay (
			"speakerPassOff", Name, 1.7,
			delegate {
				rgbMode.setAll ("speakers", game.kitOff);
			}
		);
		// The integer overload returns 0-3, so the sound name ends in one of four car numbers.
		int carNumber = Random.Range (0, 4);
		if (carNumber > 3) {
			carNumber = 3;
		}
		passSound.Append (carNumber);
		audioHelper.playSFX (passSound.ToString ());
		// When countdown voice is on, no pickup prompt is queued in the last ten seconds.
		if (game.countdownVoiceEnable && secondsCounter < 11) {
			return;
		}
		delaySystem.delay (
			"pickup_prompt", Name, 1.5,
			delegate {
			audioHelper.speechRange ("find_ride_", 8);
			}
		);
	}

	/// <summary>
	/// Clears every car and redraws the run further along. For example, carSlot 3 becomes 6 and,
	/// with 4 cars, lights slots 6,7,8,9 (arrows 11,12,2,3); the next call moves carSlot to 9,
	/// which is above 8, so it wraps to 1 and lights slots 1-4.
	/// </summary>
	public void moveShots () {
		rovingTimer = 0;
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
			carShots[a] = 0;
		}

		// Arrows 0 and 3 (slots 0 and 9) get jackpot-build handlers on every move, registered
		// before the car handlers.
		game.arrows[0].modeHandler (
			game.arrowColorBuild, "blinking", 2,
			delegate (int shot, int unused1, int unused2) {
				hitchJackpotBuild ();
			}
		);
		game.arrows[3].modeHandler (
			game.arrowColorBuild, "blinking", 2,
			delegate (int shot, int unused1, int unused2) {
				hitchJackpotBuild ();
			}
		);

		// Together with the increment below, the run moves three slots per move.
		carSlot = carSlot + 2;

		//now reset and draw the car jackpots: 
		carSlot++;
		if (carSlot > 8) {
			carSlot = 1;
		}
		int ballCode = carSlot;
		for (int a = 0; a < numberOfCars; a++) {
			carShots[ballCode] = 1;
			// The slot index ballCode is registered with the handler and comes back as shot, which
			// indexes carShots.
			game.arrows[shotLoc[ballCode]].modeHandler (game.arrowColorModeActive, "blinking", 4, (int shot, int unused1, int unused2) => {
				hitchCheckCatchRide (shot);
			}, false, ballCode, 0, 0
			);
			ballCode++;
			// The car run wraps from slot 9 to slot 0, unlike carSlot, which wraps to 1.
			if (ballCode > 9) {
				ballCode = 0;
			}

		}
	}

	/// <summary>
	/// Resets the partial-second tick count as well, so the new count gets a full first second.
	/// </summary>
	public void resetTimer (int howManySeconds) {
		secondsTimer = 0;
		secondsCounter = howManySeconds;
	}

	/// <summary>
	/// Plays an ambience track over the music at mix level, then fades the ambience out and the
	/// music back to full after howLong.
	/// </summary>
	public void musicRamp (string rampToWhat, double howLong) {
		audioHelper.playAmbienceChannel (rampToWhat);
		audioHelper.fadeMusicChannelTo (game.musicMixLevel, 1);
		delaySystem.delay (
			"resumeGrandpaMusic", Name, howLong,
			delegate {
				audioHelper.fadeAmbienceChannelOut (1);
				audioHelper.fadeMusicChannelTo (1f, 1);
			}
		);
	}

	/*******************************************************************************************
   * GAMEPLAY FUNCITONS
   *******************************************************************************************/
	public void hitchCheckCatchRide (int whichShot) {
		if (hitchPhase != 1) { return; }
		if (carShots[whichShot] == 1 && carCatchEnable) {
			startRideMode ();
			return;
		}
		audioHelper.playSFX ("wrong_path");
		audioHelper.speechRange ("ride_miss_", 5);
	}

	/// <summary>
	/// A slot already advanced (11) gives a flat 15100 before hitchMux. An advance target (10)
	/// moves the ride on. States 0 and 20 give nothing, because final shots are finished by the
	/// device events below.
	/// </summary>
	public void hitchCheckAdvanceRide (int whichShot) {
		if (hitchPhase != 10) { return; }
		switch (vanAdvanceShots[whichShot]) {
			case 11:
				addModeScore (15100); //same as an arrow hit
				break;
			case 10:
				advanceVanShot (whichShot);
				break;
		}
	}

	/// <summary>
	/// This handler and the three after it end the ride phase when their slot (1 grinder, 2 middle
	/// scoop, 5 door scoop, 9 rear VUK) was set to 20 by nextAdvanceArrowSet. Before that, those
	/// slots hold 0, 10 or 11 and the event is ignored. softEjectWhere records which device keeps
	/// the ball.
	/// </summary>
	public bool evt_grindDiverted () {
		if (hitchPhase != 10) { return true; }
		if (vanAdvanceShots[1] == 20) {
			game.display.Text ("HITCH: Soft lock arrow index 1");

			softEjectWhere = 1;
			shutdown ();
		}
		return true;
	}

	public bool evt_left_middle_scoop_on_VUK () {
		if (hitchPhase != 10) { return true; }
		if (vanAdvanceShots[2] == 20) {
			game.display.Text ("HITCH: Soft lock MIDDLE SCOOP");
			// The target was lowered for the final shots and is raised again before shutdown.
			game.bbqMode.targetUp ();
			softEjectWhere = 2;
			shutdown ();
		}
		return true;
	}

	public bool evt_mode_door_scoop () {
		if (hitchPhase != 10) { return true; }
		if (vanAdvanceShots[5] == 20) {
			game.display.Text ("HITCH: Soft lock DOOR SCOOP");
			softEjectWhere = 5;
			shutdown ();
		}
		return true;
	}

	public bool evt_rightVUKfull () {
		if (hitchPhase != 10) { return true; }
		if (vanAdvanceShots[9] == 20) {
			
			game.display.Text ("HITCH: Soft lock REAR VUK");

			softEjectWhere = 9;
			shutdown ();
		}
		return true;
	}

	/// <summary>
	/// Releases the held ball from whichever device softEjectWhere names. It then undoes the lock
	/// settings nextAdvanceArrowSet applied, re-enables the grinder and clears tilt suppression a
	/// second later. Slots 3 and 4 release nothing.
	/// </summary>
	public void ejectSoftLocks () {
		switch (softEjectWhere) {
			case 1:
				game.logicMode.dumpGrinder (false);
				break;
			case 2:
				game.logicMode.eject_scoop_middle ();
				break;
			case 3:
				break;
			case 4:
				break;
			case 5:
				game.doorMode.rearScoopTimer (.1f, true, false, false, false);
				break;
			case 9:
				game.hookLockMode.kickVUKforHookLock ();
				break;
		}
		game.logicMode.dropLock = false;
		game.bbqMode.targetUpSuppress = false;
		game.doorMode.doorScoopAutoKick = true;
		game.logicMode.grinderDiverterEnable = false;
		game.logicMode.back_right_VUK_disable = false;
		game.hookLockMode.lockRightVUKlocked = false;
		game.hookLockMode.disableVUKlock ();
		game.logicMode.grinderEnableTicks (20);
		game.logicMode.grinderEnable (5, true, true, true, new Color32 (255, 255, 0, 255), true);
		delaySystem.delay (
			"tiltRevert", Name, 1, delegate {
				game.tiltmode.setTiltSuppress (false);
			}
		);
	}

	public void advanceVanShot (int whichShot) {
		// Marking the slot 11 makes a repeat hit score 15100 until nextAdvanceArrowSet swaps it
		// back to 10.
		vanAdvanceShots[whichShot] = 11;
		rgbMode.setFlash ("speakers", 1, 30, game.kitWhite);
		game.logicMode.apronFlash (1);

		// All arrows stay off during the 1.1 gap before the next set, so no second advance can
		// register.
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
		}
		game.arrows[shotLoc[whichShot]].modeTemp (255, 255, 255, "blinking", 1, 20);
		

		// carProgress counts toward carProgressGoal; nextAdvanceArrowSet compares it with the
		// goal.
		carProgress++;
		
		//every once in while do the mode specific scoop video, else do the character video.
		if (Random.Range (0, 10) > 7) {
			hitchBuildToggle++;
			if (hitchBuildToggle > 1) {
				hitchBuildToggle = 0;
			}
			game.display.videoSplash ("hitchhiker_build_" + hitchBuildToggle, 100, 0, false, true);
			audioHelper.playVoice ("hitchhiker_build_" + hitchBuildToggle);
		} else {
			StringBuilder video = new StringBuilder ("hitchRideAdvance");
			video.Append (rideAdvanceVideo);
			game.display.videoSplash (video.ToString (), 100, 0, false, true);
			rideAdvanceVideo++;
			if (rideAdvanceVideo > rideAdvanceVideoMax) {
				rideAdvanceVideo = 1;
			}
		}
		// Pays the current value before doubling it: with 270000, this advance pays 270000 (times
		// hitchMux) and the next one shows 540000.
		addModeScore (rideAdvanceValue, 0.3);
		StringBuilder progressString = new StringBuilder ("RIDE ADVANCE " + carProgress + "/" + carProgressGoal);
		game.display.splashTextChunky ("ride", game.TCMoffwhite, game.TCMblack, 0, 15, progressString.ToString (), 620, 400, 0, 0, 1999, "center");

		game.display.addAnimatedText (new textAnimate (game, "ride", "chunky", 620, 400, 660, 400, "move", "single"), "splash").setMoveSpeed (.26f);
		game.display.splashTextChunky ("ridevalue", game.TCMyellow, game.TCMblack, 0, 18, game.convertScore (rideAdvanceValue), 640, 570, 2, 0, 1999, "center");
		game.display.addAnimatedText (new textAnimate (game, "ridevalue", "chunky", 640, 570, 5, 100, "zoom", "single"), "splash").setScaleTime (0.4, false);

		audioHelper.playSFX ("car_advance");
		delaySystem.delay (
			"vanMoveVoiceDelay", Name, 1,
			delegate {
			audioHelper.speechRange ("ride_random_", 9);
			}
		);

		audioHelper.playAmbienceChannel ("hitch_ramp_1", 0.75f, 0.5f, false);
		audioHelper.fadeMusicChannelTo (0.5f, 0.75f);

		delaySystem.delay (
			"resumeMusic", Name, 3,
			delegate {
				audioHelper.fadeAmbienceChannelOut (2);
				audioHelper.fadeMusicChannelTo (1f, 2);
			}
		);

		rideAdvanceValue *= 2;
		delaySystem.delay (
			"newValueShow", Name, 0.50f,
			delegate {
				update_display ();
			}
		);

		// The next arrow set waits 1.1, after the hit flash and the value text.
		delaySystem.delay (
			"nextAdvanceArrowSet", Name, 1.1f,
			delegate {
				nextAdvanceArrowSet ();
			}
		);
	}

	/// <summary>
	/// Swapping 11 back to 10 keeps five advance targets for the next round. For example, with goal
	/// 4, the third advance makes carProgress 3, which equals goal - 1. All slots are then cleared,
	/// only slots 1, 2, 5 and 9 stay lit as final targets, and the table is set to hold a ball at
	/// those devices.
	/// </summary>
	public void nextAdvanceArrowSet () {
		swapShotStates (11, 10);

		if (carProgress == carProgressGoal - 1) {
			for (int a = 0; a < 10; a++) {
				vanAdvanceShots[a] = 0;
			}
			game.display.Text ("HITCH FINAL 4 SPAWN");
			vanAdvanceShots[1] = 20;
			vanAdvanceShots[2] = 20;
			vanAdvanceShots[5] = 20;
			vanAdvanceShots[9] = 20;
			// These settings hold the ball in the grinder, the VUK, the door scoop or behind the
			// lowered target; ejectSoftLocks and endHitchhikerMode reverse them.
			game.hookLockMode.hookLockPause (true);
			game.hookLockMode.captiveBallHookAdvance (false);
			game.doorMode.doorScoopAutoKick = false;
			game.logicMode.grinderDiverterEnable = true;
			game.hookLockMode.enableVUKlock ();
			game.bbqMode.targetDown ();
			game.bbqMode.targetUpSuppress = true;
			game.logicMode.dropLock = true;
			drawFinalRideArrows ();
			return;
		}
		// The shuffle moves the five targets among the ten slots before they are drawn.
		ListExtensions.Shuffle (vanAdvanceShots);
		drawRideArrows ();
	}

	/// <summary>
	/// Rewrites every slot in fromState to toState; other states are left as they are.
	/// </summary>
	public void swapShotStates (byte fromState, byte toState) {
		for (int a = 0; a < 10; a++) {
			if (vanAdvanceShots[a] == fromState) {
				vanAdvanceShots[a] = toState;
			}
		}
	}

	/// <summary>
	/// Turns each slot's arrow off, then draws it from its state. States 10 and 20 route hits to
	/// hitchCheckAdvanceRide with the slot index; state 11 is drawn solid with no handler; state 0
	/// stays off.
	/// </summary>
	public void drawRideArrows () {
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
			switch (vanAdvanceShots[a]) {
				case 10:
					game.arrows[shotLoc[a]].modeHandler (game.arrowColorModeActive, "pulsing", 1, (int shot, int unused1, int unused2) => {
						hitchCheckAdvanceRide (shot);
					}, false, a, 0, 0
					);
					break;
				case 11:
					game.arrows[shotLoc[a]].modeSet (this, game.arrowColorModeActive, "solid", 1, false, true);
					break;
				case 20:
					game.arrows[shotLoc[a]].modeHandler (game.arrowColorModeActive, "blinking", 1, (int shot, int unused1, int unused2) => {
						hitchCheckAdvanceRide (shot);
					}, false, a, 0, 0
					);
					break;
			}
		}
	}

	/// <summary>
	/// Uses modeSet with no handlers, so arrow hits on the final targets do nothing here; only the
	/// device events above finish the ride.
	/// </summary>
	public void drawFinalRideArrows () {
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
			switch (vanAdvanceShots[a]) {
				case 10:
					game.arrows[shotLoc[a]].modeSet (this, game.arrowColorModeActive, "pulsing", 1, false, false);
					break;
				case 11:
					game.arrows[shotLoc[a]].modeSet (this, game.arrowColorModeActive, "solid", 1, false, false);
					break;
				case 20:
					game.arrows[shotLoc[a]].modeSet (this, game.arrowColorModeActive, "blinking", 1, false, false);
					break;
			}
		}
	}


	/// <summary>
	/// Sets the number of cars to 4 minus wins, at least 1. carShots is filled here, but setting
	/// rovingTimer to rovingTarget - 1 makes the next tick call moveShots, which clears the cars
	/// and redraws them from carSlot. For example, Random gives 2, ballCode uses 2 and carSlot
	/// becomes 3, and moveShots then lights from slot 6.
	/// </summary>
	public void startCarCatch (int type) {
		hitchPhase = 1;

		//set up number of cars to catch
		numberOfCars = 4 - game.logicMode.hitchhikerWins;
		if (numberOfCars < 1) {
			numberOfCars = 1;
		}
		for (int a = 0; a < 10; a++) {
			carShots[a] = 0;
		}

		// The integer overload returns 0-4.
		carSlot = Random.Range (0, 5); //set up some gaps
		int ballCode = carSlot++;
		for (int a = 0; a < numberOfCars; a++) {
			carShots[ballCode] = 1;
			ballCode += 1;
			if (ballCode > 9) {
				ballCode = 0;
			}
		}
		rovingTimer = rovingTarget - 1;
		resetTimer (secondsTarget);
		timerActive = true;
		update_display ();
	} //STARTS THE APPROACH PHASE

	/// <summary>
	/// Banks the seconds left into speedSecondsBonus and sets the advance value from them. It then
	/// restarts the clock at one and a half times secondsTarget. Arrows appear after 2, the display
	/// refreshes at 4.5 and the clock resumes at 5.
	/// </summary>
	public void startRideMode () {
		delaySystem.cancel_delayed ("nextCarSound", Name);
		audioHelper.playSFX ("horn");
		timerActive = false;

		speedSecondsBonus += secondsCounter;
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
		}
		hitchPhase = 10;

		// Used only for the splash text; the multiball jackpot comes from hitch_JackpotValue.
		int jackpotTempTotal = 250000 + 250000 * game.logicMode.hitchhikerWins;
		//Toggle the music
		musicRamp ("hitch_ramp_4", 10);


		game.display.videoSplash ("hitchRideHitched", 100, 0, false, true);
		game.display.splashTextChunky ("hitchRideHitched", game.TCMoffwhite, game.TCMblack, 0f, 12, "RIDE HITCHED!", 640, 100, 0, 0, 1999, "center");
		game.display.splashTextChunky ("splashJackpot", game.TCMoffwhite, game.TCMblack, 0, 14, game.convertScore (jackpotTempTotal), 640, 250, 4, 0, 1999, "center");
		game.display.addAnimatedText (new textAnimate (game, "splashJackpot", "chunky", 640, 250, 4, 4, "shake", "single"), "base");

		// 150000 plus 10000 per second left: 12 seconds left gives 270000.
		rideAdvanceValue = 150000 + (secondsCounter * 10000);
		StringBuilder RAV = new StringBuilder ("RIDE ADVANCE VALUE: ");
		RAV.Append (game.convertScore (rideAdvanceValue));
		game.display.splashTextChunky ("RIDE ADVANCE VALUEX", game.TCMyellow, game.TCMblack, 0f, 8, RAV.ToString (), 640, 430, 0, 0, 1999, "center");
		audioHelper.speechRange ("pickup_", 7, false, true, true);

		StringBuilder SECONDSTEXT = new StringBuilder ("SPEED BONUS NOW: ");
		SECONDSTEXT.Append (speedSecondsBonus);
		if (speedSecondsBonus == 1) {
			SECONDSTEXT.Append (" SECOND");
		} else {
			SECONDSTEXT.Append (" SECONDS");
		}
		game.display.splashTextChunky ("timebonus1", game.TCMyellow, game.TCMblack, 0f, 7, SECONDSTEXT.ToString (), 640, 523, 0, 0, 1999, "center");

		delaySystem.delay (
						"startRideA", Name, 4.5,
						delegate {

							update_display ();
							audioHelper.playSFX ("picked_up_dracula");
			}
			);

		delaySystem.delay (
			"startRideB", Name, 5,
			delegate {
				game.lightShows.roadLines_slow.play (2, true);
				timerActive = true;
			}
		);
		delaySystem.delay (
			"startRideArrows", Name, 2,
			delegate {
				drawRideArrows ();
			}
		);
		// Integer division: a target of 25 gives 25 + 12 = 37 seconds.
		resetTimer (secondsTarget + (secondsTarget / 2));

		game.doorMode.doorScoopAutoKick = true;
		promptTimer = 5;
		rgbMode.setFade ("topper", 20, true, game.kitOff, game.kitWhite);
		rgbMode.runShow (49, true, false, true, true, true);
	}

	/// <summary>
	/// Phase 15 lets evt_shutdown_complete start the multiball show, and it stops mode_tick from
	/// counting. Pending delays of this mode, such as the next arrow set, are cancelled first.
	/// </summary>
	public void shutdown () {
		hitchPhase = 15;
		delaySystem.cancel_delayed_mode (Name);
		game.logicMode.shutdown_start ("hitchShutdown");
	}

	public bool evt_leatherface_homed () {
		return true;
	}

	/// <summary>
	/// Responds only after this mode's own shutdown call, so shutdowns started elsewhere are
	/// ignored.
	/// </summary>
	public bool evt_shutdown_complete () {
		if (hitchPhase != 15) {
			return true;
		}
		hitchMBpreShow ();
		return true;
	}

	/// <summary>
	/// Timeline: the first shake at 0.4, two more 1.5 apart (1.9 and 3.4), then startHitchMultiball
	/// at 4.6.
	/// </summary>
	public void hitchMBpreShow () {
		timerActive = false;
		game.display.videoSplash ("hitchMBstartNew", 100, 0, false, true);
		audioHelper.playSFX ("hitchMBstartNew");
		shakesLeft = 1;
		delaySystem.delay (
			"hitchShakeIt", Name, 0.4,
			delegate {
				shakeIt ();
			}
		);
		delaySystem.delay (
			"hitchShakeItY", Name, 4.6,
			delegate {
				startHitchMultiball ();
			}
		);
	}

	/// <summary>
	/// shakesLeft runs 1, 2, 3, playing gas-chase shows 6, 7 and 8; rescheduling stops once it
	/// reaches 4.
	/// </summary>
	public void shakeIt () {
		game.knockershakermode.shakeItBaby (250, 25);
		game.lightShows.gasChaseShows[shakesLeft + 5].play (2, false);
		game.doorMode.leatherfaceShowTurn (50);
		shakesLeft++;
		if (shakesLeft < 4) {
			delaySystem.delay (
				"hitchShakeItX", Name, 1.5,
				delegate {
					shakeIt ();
				}
			);
		}
	}

	public void startHitchMultiball () {
		game.logicMode.backglassBlink ();
		game.logicMode.setModeColor (game.arrowLightRed);
		game.logicMode.apronGI (true);
		lights.apronFadeBetweenCross (game.arrowRed, game.arrowYellow, 1);
		lights.deadbarFadeBetweenCross (game.arrowYellow, game.arrowWhite, 2);
		game.logicMode.giBinaryControl (true);
		game.logicMode.drawComboBar (false, 0);
		

		rgbMode.setFlash ("topper", 0, 60, game.kitWhite);
		rgbMode.setFlash ("speakers", 0, 60, game.kitRed);
		delaySystem.delay (
			"cabColorResumeXXX", Name, 2,
			delegate {
				hitchMBStockCabColor ();
				game.logicMode.backglassPulse (0.7f);
			}
		);

		game.knockershakermode.shake_1p5_sec ();

		timerActive = false;
		// secondsCounter still holds the ride clock frozen during shutdown, so those seconds are
		// banked a second time and also raise the jackpot below.
		speedSecondsBonus += secondsCounter;
		audioHelper.playMusicChannel ("mb_2", 2f);
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeOff ();
		}

		// A 1-in-100 draw shows a shortened word instead of MULTIBALL.
		if (UnityEngine.Random.Range (0, 100) == 90) {
			game.display.splashTextChunky ("MULTIBALLGO", game.TCMred, game.TCMblack, 0, 16, "MULTIBA", 640, 130, 2, 0, 1999, "center");
		} else {
			game.display.splashTextChunky ("MULTIBALLGO", game.TCMred, game.TCMblack, 0, 16, "MULTIBALL", 640, 130, 2, 0, 1999, "center");
		}
		game.display.addAnimatedText (new textAnimate (game, "MULTIBALLGO", "chunky", 640, 130, 10, 10, "shake", "single"), "splash");
		// The starting jackpot adds the seconds left on the ride clock to the base and any build
		// from phase 1.
		hitch_JackpotValue += secondsCounter * 10000;
		StringBuilder SECONDSTEXT = new StringBuilder ("SPEED BONUS NOW: ");
		SECONDSTEXT.Append (speedSecondsBonus);
		if (speedSecondsBonus == 1) {
			SECONDSTEXT.Append (" SECOND");
		} else {
			SECONDSTEXT.Append (" SECONDS");
		}
		game.display.splashTextChunky ("timebonus1", game.TCMyellow, game.TCMblack, 0f, 7, SECONDSTEXT.ToString (), 640, 600, 0, 0, 1999, "center");

		// Slot 0 holds the super and slots 1 to superJacks + 1 hold jackpots. For example,
		// progress 0 gives superJacks 6, so slots 1-7 are jackpots and 8 of 10 slots are lit.
		// Progress 99 falls to the floor of 3, which gives 4 jackpots plus the super.
		jackpotShots.Clear ();
		jackpotShots.Add (10);
		for (int a = 0; a < 9; a++) {
			jackpotShots.Add (0);
		}
		int superJacks = 6 - game.logicMode.hitchhikerProgress;
		if (superJacks < 3) {
			superJacks = 3;
		}
		for (int a = 0; a < superJacks + 1; a++) {
			jackpotShots[a + 1] = 1;
		}

		delaySystem.delay (

			"hitchSMBstart3", Name, 1,
			delegate {
				update_display ();
				game.lightShows.roadLines_fast.play (2, true);
				spawnHitchJackpots ();
			}
		);
		// Starts the multiball save and adds one ball.
		game.ballsavemode.startMBsave (game.standard_MBsave_time);
		game.trough.addMultiballs (1);
		rovingTimer = rovingTarget - 1;
		rovingShots[0] = 0;
		rovingShots[1] = 2;
		rovingShots[2] = 4;
		rovingShots[3] = 6;

		numberOfCars = 4;
		// From here, mode_tick does nothing and the mode ends through evt_MBover, tilt or ball
		// end.
		hitchPhase = 20;
		// The held ball is released one second in, after the added ball has been requested.
		delaySystem.delay (
			"ejectSoftLocks", Name, 1,
			delegate {
				ejectSoftLocks ();
			}
		);

		delaySystem.delay (
			"voiceItHitch", Name, 2.5,
			delegate {
				audioHelper.speechRange ("hitch_MB_start_", 4);
			}
		);
		// Switches the status screen to the jackpot instructions.
		updateHitchInfoPhase2 ();
	}

	public void hitchMBStockCabColor () {
		rgbMode.setFade ("topper", 20, true, game.kitYellow, game.kitWhite);
		rgbMode.setFade ("speakers", 40, true, game.kitOff, game.kitRed);
	}


	/// <summary>
	/// Shuffles on every call, so the lit jackpots move after each hit while the count of each
	/// state stays the same.
	/// </summary>
	public void spawnHitchJackpots () {

		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
		}

		ListExtensions.Shuffle (jackpotShots);
		for (int a = 0; a < 10; a++) {
			switch (jackpotShots[a]) {
				case 1:
					game.arrows[shotLoc[a]].modeHandler (
						game.arrowColorJackpot, "blinking", 2,
						delegate (int shot, int unused1, int unused2) {
							hitchJackpot (shot, false);
						}, false, a, 0, 0
					);
					break;
				//SPAWN SUPER
				case 10:
					game.arrows[shotLoc[a]].modeHandler (
						game.arrowColorSuper, "blinking", 2,
						delegate (int shot, int unused1, int unused2) {
							hitchJackpot (shot, true);
						}, false, a, 0, 0
					);
					break;
			}
		}
	}

	/// <summary>
	/// Phase-1 build on arrows 0 and 3: each hit adds 150000 × (wins + 1), so 150000 with 0 wins.
	/// </summary>
	public void hitchJackpotBuild () {
		hitch_JackpotValue += 150000 * (game.logicMode.hitchhikerWins + 1);
		game.display.videoSplash ("hitchBuild", 100, 0, false, true);
		audioHelper.playSFX ("jackpot_build_SFX");
		lights.deadbarFlash (game.arrowYellow, 1);
		game.display.splashTextChunky ("NewJackpotAX", game.TCMoffwhite, game.TCMblack, -0, 12, "NEW JACKPOT VALUE", 640, 420, 0, 0, 1999, "center");
		game.display.splashTextChunky ("NewJackpotBX", game.TCMyellow, game.TCMblack, 0, 15, game.convertScore (hitch_JackpotValue), 640, 570, 2, 0, 1999, "center");
	}

	/// <summary>
	/// The award is the base times (wins + 1), tripled for a super. The base then grows by 100000 ×
	/// (wins + 1), or three times that for a super. For example, with 0 wins and a base of 620000,
	/// a jackpot pays 620000 and the base becomes 720000; a super at that point pays 2160000 and
	/// the base becomes 1020000.
	/// </summary>
	public void hitchJackpot (int whichShot, bool isSuper) {

		// All arrows go off until the respawn a second later, so one shot cannot be hit twice.
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeOff ();
		}
		//flash the target
		game.arrows[shotLoc[whichShot]].modeTemp (255, 255, 255, "blinking", 1, 30);
		StringBuilder video = new StringBuilder ("hitchJackpot");
		video.Append (game.logicMode.violence);
		// The video name depends on the violence setting.
		game.display.videoSplash (video.ToString (), 100, 0.0, false, true);
		int jackpotValue = hitch_JackpotValue * (game.logicMode.hitchhikerWins + 1);
		game.toggleRot ();
		if (isSuper) {
			jackpotValue *= 3;
			hitch_JackpotValue += (100000 * (game.logicMode.hitchhikerWins + 1)) * 3;
			game.display.splashTextChunky ("jackpotText", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, "SUPER JACKPOT", 640, 225, 0, 0, 1999, "center");
			game.display.addAnimatedText (new textAnimate (game, "jackpotText", "chunky", 640, 225, 20, 100, "zoom", "single"), "splash").setScaleTime (.2, true);
			game.display.splashTextChunky ("jackpotvalue", game.TCMmagenta, game.TCMblack, game.rotationToggle, 24, game.convertScore (jackpotValue), 640, 495, 2, 0, 1999, "center");
			game.display.addAnimatedText (new textAnimate (game, "jackpotvalue", "chunky", 640, 495, 1, 100, "zoom", "chainStart"), "splash").setScaleTime (.3, true);
			game.display.addAnimatedText (new textAnimate (game, "jackpotvalue", "chunky", 640, 495, 6, 6, "shake", "chainEnd"), "splash");
			audioHelper.playSFX ("jackpot_super_SFX");
			rgbMode.setFlash ("topper", 1, 45, game.kitWhite);
			rgbMode.setFlash ("speakers", 0, 30, game.kitMagenta);
			lights.blink (game.arrowMagenta, 2, game.arrowYellow);
			game.slingmode.jackpotSpeech (true, 1);
		} else {
			hitch_JackpotValue += (100000 * (game.logicMode.hitchhikerWins + 1));
			game.display.splashTextChunky ("jackpotText", game.TCMoffwhite, game.TCMred, game.rotationToggle, 18, "JACKPOT", 640, 225, 0, 0, 1999, "center");
			game.display.addAnimatedText (new textAnimate (game, "jackpotText", "chunky", 640, 225, 20, 100, "zoom", "single"), "splash").setScaleTime (.2, true);
			game.display.splashTextChunky ("jackpotvalue", game.TCMred, game.TCMblack, game.rotationToggle, 24, game.convertScore (jackpotValue), 640, 495, 2, 0, 1999, "center");
			game.display.addAnimatedText (new textAnimate (game, "jackpotvalue", "chunky", 640, 495, 1, 100, "zoom", "chainStart"), "splash").setScaleTime (.3, true);
			game.display.addAnimatedText (new textAnimate (game, "jackpotvalue", "chunky", 640, 495, 3, 3, "shake", "chainEnd"), "splash");
			audioHelper.playSFX ("jackpot_SFX");
			lights.blink (game.arrowWhite, 1, game.arrowRed);
			rgbMode.setFlash ("topper", 1, 45, game.kitRed);
			rgbMode.setFlash ("speakers", 0, 30, game.kitRed);
			delaySystem.delay (
				"hitchJackpot", Name, 1f,
				delegate {
					audioHelper.speechRange ("hitch_jackpot_", 9);
				}
			);
		}
		game.logicMode.backglassBlink ();
		audioHelper.playAmbienceChannel ("hitch_ramp_2", 0.75f, 1f, false); 
		audioHelper.fadeMusicChannelTo (0.5f, 0.75f);
		delaySystem.delay (
			"resumeMusicMB", Name, 2,
			delegate {
				audioHelper.fadeAmbienceChannelOut (1);
				audioHelper.fadeMusicChannelTo (1f, 1);
			}
		);

		delaySystem.delay (
			"drawNextJP", Name, 1,
			delegate {
				spawnHitchJackpots ();
			}
		);
		game.lightShows.snapShot.play (2);

		delaySystem.delay (
			"updateUnder", Name, 0.5,
			delegate {
				update_display ();
			}
		);
		// jackpotsTotal keeps the award without hitchMux, while addModeScore adds the multiplied
		// value to the score.
		jackpotsTotal += jackpotValue;
		addModeScore (jackpotValue);
	} //END JACKPOT

	/// <summary>
	/// Updates the timer text items that phase2text and the flag displays create.
	/// </summary>
	public void updateTimerText () {
		game.display.update_chunky_text ("timer_left", secondsCounter.ToString ());
		game.display.update_chunky_text ("timer_right", secondsCounter.ToString ());
	}
	/*******************************************************************************************
   * LOGIC DISPATHCERS / WIN OR NOT
   ******************************************************************************************/
	public bool evt_grinder_tick () {
		if (hitchPhase == 20) {
			int tempSound = Random.Range (0, 3);
			audioHelper.playSFX ("crunch_" + tempSound);
			game.logicMode.apronFlash (0.2, false);
			lights.apronLeft.flash (game.arrowYellow, 0.2);
			addModeScore (3200);
		}
		return true;
	}

	/// <summary>
	/// The added win makes later runs harder: fewer cars, faster roving, a longer ride goal. It
	/// also raises every value scaled by wins + 1.
	/// </summary>
	public void setWinState () {
		game.logicMode.hitchhikerWins++;
		game.logicMode.hitchhikerEnable = false;
		game.logicMode.hitchhikerProgress = 0;
		game.doorMode.removeModeStart ("subB_hitch");
		game.logicMode.checkForWizardModes ();
	}

	/// <summary>
	/// Keeps the mode available again and sets progress to 99; in the next multiball that puts
	/// superJacks at its floor of 3.
	/// </summary>
	public void setRestartState () {
		game.logicMode.hitchhikerEnable = true;
		game.logicMode.hitchhikerProgress = 99;
	}

	/// <summary>
	/// Sends totals with a failure reason only for phases 1, 10 and 20; phases 0 and 15 send none.
	/// </summary>
	public void whyYouFailed () {
		switch (hitchPhase) {
			case 1:
				sendModeTotals ("FLAG DOWN RIDE");
				break;
			case 10:
				sendModeTotals ("ADVANCE WHITE RIDE SHOTS");
				break;
			case 20:
				sendModeTotals ("GET MORE JACKPOTS");
				break;
		}
	}
	/// <summary>
	/// Speed bonus is banked seconds × 10000 × (wins + 1): 20 seconds with 0 wins gives 200000
	/// before hitchMux. It is added without the record splash.
	/// </summary>
	public void sendModeTotals (string modeStatus = "MODE COMPLETE") {
		int hitchSpeedBonus = speedSecondsBonus * (10000 * (game.logicMode.hitchhikerWins + 1));
		addModeScore (hitchSpeedBonus, 0.3, false);
		game.showTotalsMode.addModeTotal ("HITCHHIKER", "SPEED BONUS", game.convertScore (hitchSpeedBonus), modeStatus);
		game.showTotalsMode.addModeTotal ("HITCHHIKER", "JACKPOTS", game.convertScore (jackpotsTotal), modeStatus);
		game.showTotalsMode.addModeTotal ("HITCHHIKER", "MODE TOTAL", game.convertScore (modeTotalScore), modeStatus);
	}
	/// <summary>
	/// Returns false whenever the game is tilted. Otherwise, any jackpot scored counts as a win and
	/// lights The Cook if it is not already enabled. Kirk is added only when The Cook has been won
	/// and the door accepts the start.
	/// </summary>
	public bool modeWasWon () {
		if (game.tiltmode.tilted) {
			return false;
		}
		bool modeWon = false;
		if (jackpotsTotal > 0) {
			modeWon = true;
			if (!game.logicMode.theCookEnable) {
				game.logicMode.theCookEnable = true;
				game.showTotalsMode.addNextLit ("THE COOK", "cook_thumb", "theCookModeReady");
			}
			if (game.logicMode.theCookWins > 0 && game.doorMode.addModeStart ("subS_kirk")) {
				game.showTotalsMode.addNextLit ("KIRK", "kirk_thumb", "kirkModeStartPrompt");
			}
			game.logicMode.modeCompletedCheck (true);
		}
		return modeWon;
	}

	public void endHitchhikerMode () {
		if (modeScoreBeatFlag) {
			// Saves the record only if addModeScore passed the stored top score during this run.
			highscoreHandler.setModeNewTopScore (modeScoreObject, game.getCurrentPlayerIndex (), player_name, modeTotalScore);
		}
		//Abort winning throws
		game.logicMode.dropLock = false;
		game.bbqMode.targetUpSuppress = false;
		game.doorMode.doorScoopAutoKick = true;
		game.logicMode.back_right_VUK_disable = false;
		game.hookLockMode.lockRightVUKlocked = false;
		game.hookLockMode.disableVUKlock ();
		game.hookLockMode.captiveBallHookAdvance (true);
		game.hookLockMode.hookLockPause (false);
		game.logicMode.backglass (true);
		pinAPI.led_disable ("door_mode_square", 1, true);
		pinAPI.led_disable ("door_kill_square", 1, true);
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeHandlerOff ();
		}

		game.displaylist.clearDisplayList ();
		game.display.clearArrowsLCD ();
		modestarted = false;
		game.logicMode.grinderDisableTicks ();
		// A grinder already in use is dumped rather than just disabled.
		if (!game.logicMode.isGrinding) {
			game.logicMode.grinderDisable (true);
		} else {
			game.logicMode.dumpGrinder (true);
		}
		// Cancels every pending delay of this mode, so no delayed handler runs after it ends.
		delaySystem.cancel_delayed_mode (Name);
		delaySystem.cancel_delayed_mode ("music");
		lightShowManager.stop_all ();
		audioHelper.fadeAmbienceChannelOut (1);
		audioHelper.playMusicChannel ("hitch_ramp_3", 0.25f, 1f, false);

		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeOff ();
		}
		game.logicMode.combo_settings (true, true);
		// After a tilt, the LCD state is left alone.
		if (!game.tiltmode.tilted) {
			game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		}
		game.logicMode.update_lamps ();
		game.logicMode.unpauseSelection ();
		game.logicMode.progressEnable ();
		game.basegamemode.setModeJustCompleted ("HITCHHIKER");

		modestarted = false;
		// Adds this mode to the game's terminate list.
		game.addToTerminateList (Name, this);
	}

	/// <summary>
	/// Used on clock expiry, multiball end, tilt and the debug key. A win sends totals, records the
	/// win and shows totals. A loss restores the mode's availability and shows failure totals
	/// unless tilted. Both paths end the mode.
	/// </summary>
	public void checkWinCondition () {
		//this runs on timer expiration or on MB end.
		if (modeWasWon ()) {
			sendModeTotals ("MODE COMPLETE");
			setWinState ();
			game.showTotalsMode.runModeTotals (false);
			endHitchhikerMode ();
			return;
		} else {
			setRestartState ();
			if (!game.tiltmode.tilted) {
				whyYouFailed ();
				game.showTotalsMode.runModeTotals (false);
			}
			endHitchhikerMode ();
			return;
		}
	}

	/// <summary>
	/// Runs only in phase 20, because the multiball framework can raise this at other times.
	/// </summary>
	public bool evt_MBover () {
		//can be called by multiball framework directly so need block
		if (hitchPhase != 20) {
			return true;
		}
		for (int a = 0; a < 10; a++) {
			game.arrows[shotLoc[a]].modeOff ();
		}
		checkWinCondition ();
		return true;
	}
	/// <summary>
	/// Same win or lose decision as checkWinCondition, but it plays end speech and does not call
	/// runModeTotals. The failure reason is sent even after a tilt.
	/// </summary>
	public bool evt_ball_ending () {
		if (modeWasWon ()) {
			audioHelper.speechRange ("hitch_end_win_", 4);
			sendModeTotals ("MODE COMPLETE");
			setWinState ();
		} else {
			setRestartState ();
			audioHelper.speechRange ("hitch_fail_", 4);
			whyYouFailed ();
		}

		endHitchhikerMode ();
		return true;
	}

	/// <summary>
	/// modeWasWon returns false when tilted, so a tilt always takes the restart path without
	/// failure totals.
	/// </summary>
	public bool evt_tilt () {
		checkWinCondition ();
		return true;
	}

	/// <summary>
	/// Redraws after 0.75.
	/// </summary>
	public bool evt_player_added () {
		delaySystem.delay (
			"switchVideoPlayerAdd", Name, 0.75,
			delegate {
				update_display ();
			}
		);
		return true;
	}
	/*******************************************************************************************
    * VIDEO DISPLAY DISPATCHERS
    *******************************************************************************************/

	public void phase2text () {
		StringBuilder BUILDHITCHSCORE = new StringBuilder ("NEXT ADVANCE SHOT: ");
		BUILDHITCHSCORE.Append (game.convertScore (rideAdvanceValue));

		game.display.baseTextChunky ("nextAdvance", game.TCMyellow, game.TCMblack, -5, 0, 7, BUILDHITCHSCORE.ToString (), 640, 80, 0, "TCM_1", "center");
		game.display.baseTextChunky ("yellowBGB", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS", 640, 380, 4, "TCM_1", "center");
		game.display.addAnimatedText (new textAnimate (game, "yellowBGB", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
		game.display.baseTextChunky ("advance_ride", game.TCMyellow, game.TCMblack, -10, 0, 8, "ADVANCE VAN RIDE " + carProgress + "/" + carProgressGoal, 640, 480, 0, "TCM_1", "center");

		game.display.baseTextChunky ("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 110, 480, 0, "TCM_1", "center");
		game.display.baseTextChunky ("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 1170, 480, 0, "TCM_1", "center");
	}
	/// <summary>
	/// Car-phase screen showing the current jackpot, the white-arrow prompt and both timers.
	/// </summary>
	public bool dis_hitchFlag_A () {
		StringBuilder JACKPOT2 = new StringBuilder ("CURRENT JACKPOT: ");
		JACKPOT2.Append (game.convertScore (hitch_JackpotValue));
		game.display.baseTextChunky ("MBpromptBBB", game.TCMyellow, game.TCMblack, -10, 0, 7, JACKPOT2.ToString (), 640, 80, 0, "TCM_1", "center");
		game.display.arrowLCD ("whiteArrow", 210, 340, 10, 5, 0, 100, "blackArrow");
		game.display.arrowLCD ("whiteArrow", 1070, 340, -10, 5, 0, 100, "blackArrow");
		game.display.baseTextChunky ("prompt0", game.TCMoffwhite, game.TCMblack, -5, 0, 10, "WHITE ARROWS", 640, 365, 5, "TCM_1", "center");
		game.display.baseTextChunky ("prompt1", game.TCMoffwhite, game.TCMblack, -5, 0, 10, "FLAG DOWN RIDE", 640, 470, 0, "TCM_1", "center");
		game.display.addAnimatedText (new textAnimate (game, "prompt1", "chunky", 640, 470, 630, 650, "hori", "single"), "base");
		game.display.baseTextChunky ("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 110, 80, 0, "TCM_1", "center");
		game.display.baseTextChunky ("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 1170, 80, 0, "TCM_1", "center");
		game.basegamemode.draw_base_scores ();
		return true;

	}
	/// <summary>
	/// Alternate car-phase screen showing the jackpot build prompt for the yellow shots.
	/// </summary>
	public bool dis_hitchFlag_B () {
		StringBuilder JACKPOT1 = new StringBuilder ("CURRENT JACKPOT: ");
		JACKPOT1.Append (game.convertScore (hitch_JackpotValue));
		game.display.baseTextChunky ("MBpromptAAA", game.TCMyellow, game.TCMblack, -10, 0, 7, JACKPOT1.ToString (), 640, 80, 0, "TCM_1", "center");
		game.display.arrowLCD ("yellowArrow", 150, 340, 10, 2, 0, 100, "blackArrow");
		game.display.arrowLCD ("yellowArrow", 1130, 340, -10, 2, 0, 100, "blackArrow");
		game.display.baseTextChunky ("gasChasePhase1", game.TCMyellow, game.TCMblack, -10, 0, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText (new textAnimate (game, "gasChasePhase1", "chunky", 640, 480, 620, 660, "hori", "single"), "base");
		game.display.baseTextChunky ("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 110, 80, 0, "TCM_1", "center");
		game.display.baseTextChunky ("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 10, secondsCounter.ToString (), 1170, 80, 0, "TCM_1", "center");
		game.basegamemode.draw_base_scores ();
		return true;

	}

	/// <summary>
	/// Both ride-phase screens draw the same content.
	/// </summary>
	public bool dis_hitchRideA () {
		phase2text ();
		game.basegamemode.draw_base_scores ();
		return true;

	}

	public bool dis_hitchRideB () {
		phase2text ();
		game.basegamemode.draw_base_scores ();
		return true;

	}

	/// <summary>
	/// Multiball screen showing the next base jackpot and the red-shot prompt.
	/// </summary>
	public bool dis_hitchMB_A () {
		StringBuilder PUTSCORESUPERTEXT = new StringBuilder ("NEXT JACKPOT: ");
		PUTSCORESUPERTEXT.Append (game.convertScore (hitch_JackpotValue));
		game.display.baseTextChunky ("jackpot_valueA", game.TCMyellow, game.TCMblack, -5, 0, 8, PUTSCORESUPERTEXT.ToString (), 640, 80, 0, "TCM_1", "center");

		game.display.baseTextChunky ("redjackpotA", game.TCMred, game.TCMblack, -10, 0, 10, "RED SHOTS FOR JACKPOTS", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText (new textAnimate (game, "redjackpotA", "chunky", 640, 480, 620, 660, "hori", "single"), "base");

		game.basegamemode.draw_base_scores ();
		return true;

	}

	/// <summary>
	/// Second multiball screen with the magenta super prompt.
	/// </summary>
	public bool dis_hitchMB_B () {

		StringBuilder PUTSCORESUPERTEXT2 = new StringBuilder ("NEXT JACKPOT: ");
		PUTSCORESUPERTEXT2.Append (game.convertScore (hitch_JackpotValue));
		game.display.baseTextChunky ("jackpot_valueB", game.TCMoffwhite, game.TCMblack, -5, 0, 8, PUTSCORESUPERTEXT2.ToString (), 640, 80, 0, "TCM_1", "center");
		game.display.baseTextChunky ("magenta_prompt", game.TCMmagenta, game.TCMblack, -10, 0, 10, "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText (new textAnimate (game, "magenta_prompt", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
		game.basegamemode.draw_base_scores ();
		return true;

	}

	/// <summary>
	/// Clears the screen and queues two alternating screens for the phase; the queued names match
	/// the dis_ methods above. Phases 0 and 15 are only cleared.
	/// </summary>
	public void update_display () {
		game.displayUpdateTimeCheck ();
		game.displaylist.clearDisplayList ();
		game.display.clearArrowsLCD ();
		switch (hitchPhase) {
			case 1:
				game.displaylist.addDisplayList ("hitchFlag_A", false, true);
				game.displaylist.addDisplayList ("hitchFlag_B", false, true);
				game.displaylist.runDisplayList ();
				break;
			case 10:
				game.displaylist.addDisplayList ("hitchRideA", false, true);

				game.displaylist.addDisplayList ("hitchRideB", false, true);
				game.displaylist.runDisplayList ();
				break;
			case 20:
				game.displaylist.addDisplayList ("hitchMB_A", false, true);

				game.displaylist.addDisplayList ("hitchMB_B", false, true);
				game.displaylist.runDisplayList ();
				break;
		}
	}

	/// <summary>
	/// Scales the points by hitchMux and tracks the mode record. For example, 15100 at 1.3 adds
	/// 19630. The first time the total passes the stored top score, it shows the record splash
	/// (unless canShowRecord is false) and relabels the top as YOU. After that, the top follows the
	/// total.
	/// </summary>
	public int addModeScore (int points, double theDelay = 0, bool canShowRecord = true) {
		int adjustedPoints = (int)((float)points * hitchMux);
		modeTotalScore += adjustedPoints;
		if (modeTotalScore > modeTopScore) {
			if (!modeScoreBeatFlag) {
				if (canShowRecord) {
					game.logicMode.scoreModeBeat (modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
				}
				modeScoreBeatFlag = true;
				modeTopName = "YOU";
			}
			modeTopScore = modeTotalScore;
		}
		game.addScore (adjustedPoints, theDelay, false);
		return adjustedPoints;
	}

	/// <summary>
	/// Redraws only while modestarted is set.
	/// </summary>
	public bool evt_resume_game () {
		if (modestarted) {
			update_display ();
		}
		return true;
	}



	/*******************************************************************************************
   * DIRECT MODE REQUESTS  ------
   ******************************************************************************************/
	public bool evt_update_all_displays () {
		if (modestarted) {
			update_display ();
		}
		return true;
	}

	/// <summary>
	/// Phase 10 reuses the phase-1 status screen; other phases leave it unchanged.
	/// </summary>
	public bool evt_refresh_status_screen () {
		switch (hitchPhase) {
			case 1:
				updateHitchInfoPhase1 ();
				break;
			case 10:
				updateHitchInfoPhase1 ();
				break;
			case 20:
				updateHitchInfoPhase2 ();
				break;
		}
		return true;
	}

	/// <summary>
	/// Adds 20 seconds only while a clock is running (phases 1 and 10); the timer text changes at
	/// the next second tick.
	/// </summary>
	public bool evt_addTimeToModes () {
		if (hitchPhase == 1 || hitchPhase == 10) {
			secondsCounter += 20;
			game.display.splashTextChunky ("timerBonus", game.TCMyellow, game.TCMblack, 0f, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center");
		}
		return true;
	}
}
