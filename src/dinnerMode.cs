/*
 * Runs a three-phase timed mode. In phase 1, three courses each light a shuffled set of seat
 * arrows that must all be shot before a countdown expires. Phase 2 opens the door while arrows
 * build the jackpot, and a door scoop leads through a shutdown to phase 3, a multiball where arrow
 * shots erase seven LED plate columns; a cleaned plate pays triple jackpot, and enough plates
 * light a timed super on the captive ball. mode_tick drives the countdowns and the plate
 * animation, while delayed callbacks chain the spawns and transitions. Timer expiry, multiball
 * end, tilt and ball end all finish through endDinnerMode, and every award passes through
 * addModeScore.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

	public class dinnerMode : Mode
	{
		pinballController game;
		/// <summary>
		/// Set true by the constructor and false by endDinnerMode; update_lamps and the display
		/// refresh events do nothing while it is false.
		/// </summary>
		public bool modestarted;
		string player_name;
		mode_score modeScoreObject;
		string winStatusString;
		/// <summary>
		/// Becomes true the first time the running mode total passes the stored top score, so the
		/// record popup fires only once and endDinnerMode knows to save a new top score.
		/// </summary>
		bool modeScoreBeatFlag = false;
		string modeTopName;
		long modeTopScore;
		/// <summary>
		/// Sum of the multiplied points added through addModeScore; it is shown on the status
		/// screen and saved as the new top when the record was beaten.
		/// </summary>
		int modeTotalScore;
		/// <summary>
		/// Zero-based count of completed courses; serveSeat increments it, and reaching 3 ends
		/// phase 1. It also chooses the display list entries and the ramp clip.
		/// </summary>
		public int course;
		/// <summary>
		/// serveSeat compares it against eaters to detect that every seat of the course has been
		/// served.
		/// </summary>
		public int servings;  // resets between courses
		/// <summary>
		/// Seats lit per course: 2 on the four-shot layout, or 2 plus the win count capped at 4 on
		/// the six-shot layout. Because the six-shot layout is used only after at least one win,
		/// eaters is at least 3 there, so the test eaters == 2 also tells the layouts apart
		/// throughout the class.
		/// </summary>
		public int eaters;
		/// <summary>
		/// Points per served seat, set by newSeatSort to (course + 1) million: 1,000,000 in the
		/// first course and 3,000,000 in the third, before the multiplier.
		/// </summary>
		public int nextServingValue;
		/// <summary>
		/// Frame counter shared by the course countdown (60 ticks per second) and the super
		/// countdown (50 ticks per step); newSeatSort and liteSuper reset it so the first second is
		/// a full one.
		/// </summary>
		public int subTimer;
		/// <summary>
		/// Seconds left on the course or jackpot-build timer; mode_tick ends the mode when it falls
		/// to -1, and each served seat adds extraSecondsPerShot.
		/// </summary>
		public int secondsCounter;
		/// <summary>
		/// Starting seconds for each course, restored into secondsCounter by newSeatSort and
		/// lowered by 5 after each completed course.
		/// </summary>
		public int secondsStart;
		public int secondsStartJackpotBuild;
		public bool seatsActive;
		public bool spawning;
		/// <summary>
		/// Seats still to light in the current spawn chain; spawnOne decrements it and stops
		/// rescheduling itself when it reaches zero.
		/// </summary>
		public int numberToSpawn;
		/// <summary>
		/// True only during phase 2, between the last course and the first door scoop; it makes
		/// update_lamps blink the door insert and lets evt_mode_door_scoop start the shutdown.
		/// </summary>
		public bool doorDinnerMBisLit;
		public bool dinnerMBenable;
		public int nextJackpotVideo = 1;
		/// <summary>
		/// Set in dinner_MB_start_B to five times the jackpot at that moment, for example 1,500,000
		/// giving 7,500,000; it does not follow later jackpot changes.
		/// </summary>
		public int dinnerSuperValue;
		/// <summary>
		/// Starts at 750,000 plus 250,000 per previous win and is raised by each buildJackpot;
		/// phase 3 pays it per plate shot and three times it per cleaned plate.
		/// </summary>
		public int dinnerJackpotValue;
		/// <summary>
		/// Enables the course countdown in mode_tick; spawnOne sets it once all seats are lit, and
		/// the multiball start clears it, so the timer never runs in phase 3.
		/// </summary>
		public bool timerActive;
		public int countdownType;

		/// <summary>
		/// Per-slot states for the four-shot layout: 0 never spawns, 1 waits to spawn, 5 is lit, 10
		/// is just served, and 20 is served and drawn solid. It starts as 0,1,1,0, so exactly two
		/// slots hold seats.
		/// </summary>
		public List<byte> dinnerShots4 = new List<byte>();
		/// <summary>
		/// Same state codes for the six-shot layout, starting as 0,1,1,1,1,0; with three eaters,
		/// one slot still at 1 is simply left unlit.
		/// </summary>
		public List<byte> dinnerShots6 = new List<byte>();

		/// <summary>
		/// Maps a seat index to an arrow index. The four-shot layout uses entries 1 to 4, and the
		/// six-shot layout and the jackpot builders use entries 0 to 5.
		/// </summary>
		int[] seatLoc = new int[] { 0, 1,9,11, 2,3,5,8,11,12};
		/// <summary>
		/// evt_mode_door_scoop turns off the handlers on each of these arrows before the shutdown.
		/// </summary>
		int[] jackpotSlot = new int[] { 0, 1,5,8, 9,10,11,12, 2,3};  // jackpot shots in lights.py array


		public int nextPreShotValue;
		/// <summary>
		/// Jackpot, cleaned-plate and super awards before the multiplier, reported as JACKPOTS in
		/// the mode totals.
		/// </summary>
		int dinnerJackpotTotal;
		/// <summary>
		/// 1 while courses run, 2 while the door is lit for the jackpot build, 3 during multiball;
		/// it selects the display list, the status screen, grinder scoring and which events act.
		/// </summary>
		int dinnerPhase;

		/// <summary>
		/// Score multiplier applied by addModeScore: 1.0 by default, raised by the cook or grandpa
		/// character bonus in the constructor.
		/// </summary>
		float dinnerMux = 1.0f;
		/// <summary>
		/// Alternates 0 and 1 to pick between the two serving sound clips.
		/// </summary>
		int mealServeSound;
		int jackpotBuildVideo;
		/// <summary>
		/// Seconds added per served seat: 9 minus the win count, never below 5.
		/// </summary>
		int extraSecondsPerShot;
		int firstCourse;
		/// <summary>
		/// Step counter for shakeIt; it starts at 1 and selects light shows 6, 7 and 8 before
		/// stopping at 4.
		/// </summary>
		int shakesLeft;
		/// <summary>
		/// Each served seat adds the seconds still left times speedBonusPerSecond; sendModeTotals
		/// pays the total when the mode ends.
		/// </summary>
		int speedBonusTotal;
		int speedBonusPerSecond;
		/// <summary>
		/// Set when a multiball stack starts during this mode; endDinnerMode then resets the hook
		/// lock if the mode ended in phase 3.
		/// </summary>
		bool MBstackedOnThis;
		int eatSound;

		bool plateAnimateActive;
		int plateAniTimer;
		/// <summary>
		/// Set by the first cleaned plate; modeWasWon treats it as the only win condition besides
		/// not being tilted.
		/// </summary>
		bool plateWinCondition;
		int platesTotal;
		/// <summary>
		/// Plates toward the next super, cleared by liteSuper; plateCleaned compares it against
		/// platesForSuper.
		/// </summary>
		int platesCleaned;
		/// <summary>
		/// Shown as the mode status when the mode is lost; it changes from the course message to
		/// the plate message when multiball starts.
		/// </summary>
		string failReason = "SERVE ALL COURSES";
		/// <summary>
		/// Seven lists of LED indices, one per plate column, ordered from the first LED to be
		/// erased to the last.
		/// </summary>
		List<List<byte>> plateColumn = new List<List<byte>>();
		/// <summary>
		/// Per column, the next LED index the erase animation starts from; it climbs by one per
		/// animation step.
		/// </summary>
		int[] plateColumnEraseUp = new int[7];
		/// <summary>
		/// Per column, the index of the last LED, as returned by drawPlateColumn.
		/// </summary>
		int[] plateColumnTop = new int[7];
		/// <summary>
		/// Per column: 1 means live and shootable, 2 means hit and erasing, and 3 means fully
		/// erased.
		/// </summary>
		int[] plateColumnState = new int[7];
		/// <summary>
		/// Arrow index for each of the seven plate columns, in column order.
		/// </summary>
		int[] plateColumnArrowIndex = new int[] { 0, 1, 9, 10, 11, 2, 3 };


		/// <summary>
		/// Plates needed to light the super: 3 plus the win count at the start, and one more each
		/// time a super is lit.
		/// </summary>
		int platesForSuper;
		bool superLit;
		/// <summary>
		/// Seconds left to collect a lit super: 20 minus supers already collected, never below 5.
		/// </summary>
		int superLitTimer;
		int supersCollected;

		/// <summary>
		/// Entry 0 is the fully transparent colour written over erased LEDs; entries 1 to 13 are
		/// random pinks with red 255, green 40 and blue between 100 and 174.
		/// </summary>
		Color32[] pinks = new Color32[14];

		/// <summary>
		/// Four voice clips played once per course after all seats are lit; courseIndex cycles
		/// through them and wraps after the fourth.
		/// </summary>
		List<string> courseVoice = new List<string>();
		int courseIndex;
		
		/// <summary>
		/// Sets up phase 1: it reads the stored record, silences other lighting and combos, chooses
		/// the four- or six-shot layout and timings from the win count, applies the character
		/// bonus, and schedules the first seat spawn to start after the start speech.
		/// </summary>
		public dinnerMode(pinballController game) : base(game, 100, "dinnerMode", "game")
		{
			game.modesStartedThisGame += 1;

			player_name = "PLAYER "+game.getCurrentPlayer().ToString();
			// The stored top name and score are used to detect a new record in addModeScore.
			modeScoreObject = highscoreHandler.getModeScoreObject("DINNER");
			(modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
			winStatusString = "TOTAL WINS: "+game.logicMode.dinnerWins.ToString();

			rgbMode.sendCommand("topper", "killall");
			rgbMode.sendCommand("speakers", "killall");
			

			this.game = game;
			modestarted = true;

			game.showTotalsMode.resetNextLit();
			game.combomode.endSlice(false);
			// Resets the tick/tock alternation that the super countdown reads.
			game.tickerSoundPFmux = 0;

			courseVoice.Add("youSoCrazy");
			courseVoice.Add("cant_be_helped_young_lady");
			courseVoice.Add("shut_up_bitch_hog");
			courseVoice.Add("you_can_make_em_stop");
			courseVoice.Shuffle();


			audioHelper.fadeStop();
			setEyeballs(true);
			game.logicMode.eyeBallsBuildSally = false;
			game.logicMode.killAllCombos();
			game.logicMode.combo_settings(false);
			game.logicMode.pauseSelection();
			game.logicMode.progressDisable();

			// Speed bonus value per second left: 15,000 with no wins, 45,000 after two wins.
			speedBonusPerSecond = ((game.logicMode.dinnerWins + 1) * 15000);
			// Any previous win switches to the six-shot layout. The eater count rises with wins
			// and is capped, so one win gives 3 eaters and three wins give 5, which is clamped to
			// 4.
			if (game.logicMode.dinnerWins > 0)  // SIX-WAY 
			{
				game.display.Text("Spawning eaters across 6 shots");
				dinnerShots6.Add(0);
				dinnerShots6.Add(1); dinnerShots6.Add(1); dinnerShots6.Add(1); dinnerShots6.Add(1);
				dinnerShots6.Add(0);
				eaters = 2 + game.logicMode.dinnerWins;  // get another one for replays
				if (eaters > 4)
				{
					eaters = 4;
				}
			}
			else  // FOUR-WAY
			{
				game.display.Text("Spawning eaters across 4 shots");
				dinnerShots4.Add(0);
				dinnerShots4.Add(1); dinnerShots4.Add(1);
				dinnerShots4.Add(0);
				eaters = 2;
			}
			firstCourse = 0;
			course = firstCourse;
			spawning = false;
			// Course starting time; later courses start 5 seconds lower each.
			secondsStart = game.calculateSeconds(60, game.logicMode.dinnerWins, 5, 30);
			secondsCounter = secondsStart;
			// No wins gives 9 seconds per serve; five wins gives 4, which is raised to the minimum
			// of 5.
			extraSecondsPerShot = 9 - game.logicMode.dinnerWins;
			if (extraSecondsPerShot < 5)
			{
				extraSecondsPerShot = 5;
			}
								   
			game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

			doorDinnerMBisLit = false;
			timerActive = false;

			
			// Closes the door and sets the scoop to kick automatically while courses run; phase 2
			// turns the auto-kick off and the multiball show turns it back on.
			game.doorMode.doorScoopAutoKick = true;
			game.doorMode.changeDoor("closed");

			game.logicMode.setModeColor(game.arrowLightYellow, true);
			game.logicMode.apronGI(true);
			lights.deadbarFadeTo(game.arrowVeryDarkRed);

			game.arrows[10].modeOff();

			// Phase 1 must be set before update_display runs in the delayed first video, which
			// reads it.
			dinnerPhase = 1;
			game.display.videoSplash("dinnerModeStart", 100, 0.25);
			// The cook adds 10% per win plus one to the multiplier: with no wins, f is 0.1, so
			// dinnerMux becomes 1.1 and the splash shows +10%.
			if (game.logicMode.getCharacter() == "cook")
			{
				float  f = 0.1f * (game.logicMode.dinnerWins + 1);
				dinnerMux += f;
				int x = (int)(f * 100f);
				game.display.splashTextChunky("cookBonusA", game.TCMyellow, game.TCMblack, 0, 8, "THE COOK", 640, 540, 0,3.0d);
				StringBuilder tmpStr = new StringBuilder(x.ToString());
				tmpStr.Append("%");
				game.display.splashTextChunky("cookBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +"+tmpStr.ToString(), 640, 630, 4, 3.0d);

				game.basegamemode.changeScoreModifier("COOK BONUS "+tmpStr.ToString());
			}
			else if (game.logicMode.getCharacter() == "grandpa")
			{
				// The grandpa bonus is twice the cook's, 20% with no wins, and also takes 10
				// seconds off the counter.
				float f = 0.2f * (game.logicMode.dinnerWins + 1);
				dinnerMux += f;
				int x = (int)(f * 100f);
				secondsCounter -= 10;
				game.display.splashTextChunky("grandpaBonusA", game.TCMyellow, game.TCMblack, 0, 8, "GRANDPA", 640, 540, 0,3.0d);
				StringBuilder tmpStr = new StringBuilder(x.ToString());
				tmpStr.Append("%");
				game.display.splashTextChunky("grandpaBonusB", game.TCMyellow, game.TCMblack, 0, 8, "CHARACTER BONUS: +" + tmpStr.ToString(), 640, 630,4, 3.0d);

				game.basegamemode.changeScoreModifier("GRANDPA BONUS " + tmpStr.ToString());
			}

			// After the start video, shows the mode record slice and builds the phase 1 display
			// list.
			delaySystem.delay("first_video", Name, 4.8, delegate () {
				game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
				update_display(-1);
			});

			audioHelper.playSFX("dinnerModeStart", -1, false);
			audioHelper.playMusicChannel("dinner_env_m", 1.0f, 1.0f, true);

			// speechRange returns the length of the clip it plays, so the first seat spawn waits
			// until the start speech has finished.
			float startSpeechW = audioHelper.speechRange("dinner_start_",3);
			delaySystem.delay("newSeatSortSTART", Name, startSpeechW, delegate () { newSeatSort(); });
			// Cleared again at the end of checkWinCondition.
			game.modeEndSpeechOverride = true;
			// With one previous win, 4 plates light the super and the jackpot starts at 1,000,000.
			platesForSuper = 3 + game.logicMode.dinnerWins;
			dinnerJackpotValue = 750000 + (game.logicMode.dinnerWins * 250000);

			setEyeballs(true);

			updateDinnerInfoPhase1();
		}

		/// <summary>
		/// Rebuilds the status info screen for phases 1 and 2 from the current mode total and
		/// record; evt_refresh_status_screen calls it again to keep the scores current.
		/// </summary>
		public void updateDinnerInfoPhase1()
		{
			game.statusmode.clearInfoScreens();
			game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
			game.statusmode.addInfoDetail(1, "WHITE SHOTS ADVANCE MODE", 2);
			game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
			game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
		}

		/// <summary>
		/// Phase 3 version of the status screen, with the plate prompt in place of the course
		/// prompt.
		/// </summary>
		public void updateDinnerInfoPhase2()
		{
			game.statusmode.clearInfoScreens();
			game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
			game.statusmode.addInfoDetail(1, "WHITE SHOTS CLEAN PLATE", 2);
			game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
			game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore));
		}

		

		/// <summary>
		/// Runs three independent per-tick jobs: the course countdown, the super countdown and the
		/// plate erase animation.
		/// </summary>
		public override void mode_tick()
		{
			// The countdown also pauses whenever the game stops counting seconds or the flipper
			// counter is not allowed.
			if (timerActive && game.countSeconds && game.flipperAllowCounter)
			{
				subTimer += 1;
				if (subTimer == 60)
				{
					subTimer = 0;
					secondsCounter -= 1;
					// The counter shows 0 for a full second before reaching -1; with 1 second
					// left, the next two rollovers show 0 and then end the mode through
					// checkWinCondition, which scores it as a loss unless a plate was cleaned.
					if (secondsCounter == -1)
					{
						checkWinCondition();
					}
					else
					{
						audioHelper.countdown(secondsCounter, 10);
						updateTimerText();
					}
				}
			}

			// Uses the same subTimer as the course countdown but rolls over at 50 ticks; liteSuper
			// resets it so each super starts on a fresh step.
			if (superLit)
			{
				subTimer += 1;
				if (subTimer == 50)  // -- its probably a hair faster than .997s, or maybe a whisker slower?
				{
					subTimer = 0;
					superLitTimer -= 1;
					// When the super timer runs out, the super is unlit, the display list is
					// rebuilt so its prompt disappears, and the gas lights are switched off.
					if (superLitTimer == 0)
					{
						superLit = false;
						update_display(-1);
						superLightsOff();
					}
					else
					{
						// Alternates the tick and tock sounds each second through the shared game
						// flag.
						if (game.tickerSoundPFmux == 0)
						{
							audioHelper.playSFX("tick", -1, false);
							game.tickerSoundPFmux = 1;
						}
						else 
						{
							audioHelper.playSFX("tock", -1, false);
							game.tickerSoundPFmux = 0;
						}
						game.display.update_chunky_text("timer_left", superLitTimer.ToString());
						game.display.update_chunky_text("timer_right", superLitTimer.ToString());
					}
				}
			}

			if (plateAnimateActive)
			{
				plateAniTimer += 1;
				// The plate animation advances every fourth tick, because the timer resets to 0
				// once it exceeds 3.
				if (plateAniTimer > 3)
				{
					plateAniTimer = 0;
					plateAnimate();
				}
			}

		}

		/// <summary>
		/// course is still zero-based here, so course + 1 picks ramp clip 1, 2 or 3. The music
		/// channel dips to the mix level while the ramp plays and comes back after 10 seconds, or
		/// 14 for the third ramp.
		/// </summary>
		public void nextSeatMusicRamp()
		{
			double dur = 10.0d;
			switch (course + 1)
			{
				case 1:
					audioHelper.playAmbienceChannel("dinner_ramp_1",1.0f,1.0f,false);
					break;
				case 2:
					audioHelper.playAmbienceChannel("dinner_ramp_2",1.0f,1.0f,false);
					break;
				case 3:
					audioHelper.playAmbienceChannel("dinner_ramp_3",1.0f,1.0f,false);
					dur = 14.0d;
					break;
			}
			audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1.0f);
			delaySystem.delay("resumeDinnerMusic",Name,dur,delegate () {
				audioHelper.fadeAmbienceChannelOut(1.0f);
				audioHelper.fadeMusicChannelTo(1.0f,1.0f);
			});
		}


		/// <summary>
		/// Starts a course: it clears servings, restarts the countdown from secondsStart, shuffles
		/// the seat slots and begins the spawn chain with eaters seats to light.
		/// </summary>
		public void newSeatSort()  // can be Swap State too
		{
			servings = 0;
			subTimer = 0;
			secondsCounter = secondsStart;
			dinnerShots6.Shuffle();
			dinnerShots4.Shuffle();
			seatsActive = true;
			spawning = true;
			numberToSpawn = eaters;

			// For example, the second course (course 1) pays 2,000,000 per serve before the
			// multiplier.
			nextServingValue = (course + 1) * 1000000;
			spawnOne();

			delaySystem.delay("nextSeatMusicRamp", Name, 3.0d , delegate () { nextSeatMusicRamp(); });

			rgbMode.setFade("speakers", 2, true, game.kitOrange, game.kitOff);
			rgbMode.setFade("topper", 2, true, game.kitOff, game.kitOrange);
		}

		/// <summary>
		/// Lights the first slot still in state 1 in the shuffled list, marks it 5 and arms its
		/// arrow with serveSeat, then calls itself again after a delay until numberToSpawn reaches
		/// 0. If no slot is in state 1, it does nothing.
		/// </summary>
		public void spawnOne()
		{
			if (eaters == 2)
			{
				// The loop variable counts 1 to 4 while the list index is one lower; the 1-based
				// value is passed to the arrow handler, which is why serveSeat subtracts 1 on this
				// layout.
				for (int shot = 1; shot < 5; shot++)
				{
					if (dinnerShots4[(shot-1)] == 1)
					{
						dinnerShots4[(shot - 1)] = 5;  // SPAWN AS PINK
						audioHelper.playSFX("dinner_boom", -1, false);
						// The final argument comes back as p0 when the arrow is shot, identifying
						// the seat for serveSeat.
						game.arrows[seatLoc[shot]].modeHandler(game.arrowColorModeActive, "blinking", 4, (int p0, int p1, int p2) => serveSeat(p0), false, shot);
						numberToSpawn -= 1;
						if (numberToSpawn > 0)
						{
							delaySystem.delay("showSeat", Name, 1.0d, delegate () { spawnOne(); });
						}
						else
						{
							// The last seat lit: the countdown starts now and the jackpot builders
							// appear a second later.
							spawning = false;
							timerActive = true;
							delaySystem.delay("spawnBuilders", Name, 1.0d, delegate () { spawnPhase1Builders(); });
							if (course == firstCourse)  // TO KEEP RUNNING MERRILY
							{
								game.doorMode.rearScoopTimer(1.5, true);  // door relay kicks after scoop shots to lanes if this is true
							}
							// One course voice per course, taken in the shuffled order and
							// wrapping back to the first after four.
							audioHelper.playVoice(courseVoice[courseIndex]);
							courseIndex += 1;
							if (courseIndex > 3)
							{
								courseIndex = 0;
							}
						}
						lights.deadbarFlash(game.arrowWhite, 0.5);
						break;
					}
				}
				return;
			}

			// SIX-WAY
			for (int n = 0; n < 6; n++)
			{
				if (dinnerShots6[n] == 1)
				{
					dinnerShots6[n] = 5;  // SPAWN AS PINK
					audioHelper.playSFX("dinner_boom", -1, false);
					game.arrows[seatLoc[n]].modeHandler(game.arrowColorModeActive, "blinking", 4, (int p0, int p1, int p2) => serveSeat(p0), false, n);
					numberToSpawn -= 1;
					if (numberToSpawn > 0)
					{
						delaySystem.delay("showSeat", Name, 1.25, delegate () { spawnOne(); });
					}	
					else
					{
						spawning = false; 
						timerActive = true;
						delaySystem.delay("spawnBuilders", Name, 1.25, delegate () { spawnPhase1Builders(); });
						if (course == firstCourse)
						{
							game.doorMode.rearScoopTimer(1.5, false);
						}
						audioHelper.playVoice(courseVoice[courseIndex]);

						courseIndex += 1;
						if (courseIndex > 3)
						{
							courseIndex = 0;
						}
					}
					lights.deadbarFlash(game.arrowWhite, 0.5);
					break;
				}
			}
		}

		/// <summary>
		/// Arms two blinking builder arrows during each course, worth 150,000 and 200,000; the
		/// value argument returns as p0 into buildJackpot. serveSeat removes them when the course
		/// ends.
		/// </summary>
		public void spawnPhase1Builders()
		{
			game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), false, 150000);
			game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), false, 200000);

		}

		public bool evt_mode_left_sneakback()
		{
			return true;
		}

		/// <summary>
		/// Scores a hit seat: it pays nextServingValue, adds the speed bonus (for example, 40
		/// seconds left times 15,000 is 600,000), marks the slot served and adds time. It then
		/// either completes the course or shows the single-serve splash.
		/// </summary>
		public void serveSeat(int whichSeat)
		{
			game.logicMode.apronFlash(0.5, true);
			game.logicMode.backglassFlash(0.7);
			game.arrows[seatLoc[whichSeat]].modeHandlerOff(true);
			addModeScore(nextServingValue);
			speedBonusTotal += secondsCounter * speedBonusPerSecond; 

			if (eaters == 2)
			{
				// The four-shot handler passed a 1-based shot number, hence the minus one.
				dinnerShots4[whichSeat-1] = 10;
			}
			else
			{
				dinnerShots6[whichSeat] = 10;
			}
			servings += 1;
			secondsCounter += extraSecondsPerShot;
			// Course complete when every lit seat has been served.
			if (servings == eaters)  // ALL SEATS SERVED
			{
				servings = 0;
				// Moves served slots to 20 before drawing, so the last seat served goes straight
				// to solid orange without the temporary blink the earlier seats got.
				swapDinnerStates(10, 20);
				drawDinnerArrows();
				seatsActive = false;
				game.arrows[8].modeHandlerOff(true);
				game.arrows[22].modeHandlerOff(true);
				delaySystem.delay("whoTurnedTheLightsOut", Name, 1.0d, delegate () { lightsOut(); });
				// Incremented before the test, so 3 means the third course has just been served.
				course += 1;
				audioHelper.playSFX("serving_" + mealServeSound, -1, false);
				audioHelper.playSFX("dinner_screams", -1, false);
				// Range(0, 10) returns 0 to 9, so the spin direction flag is true for 6 to 9, four
				// times in ten.
				game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
				if (course == 3) // LAST COURSE
				{
					preMBmodeStartBuildDoor();
				}
				else
				{
					// Each later course starts 5 seconds shorter; newSeatSort copies the value
					// into the counter.
					secondsStart -= 5;
					game.display.videoSplash("dinnerCourseComplete", 100, 0.0d);

					game.display.splashTextChunky("complete", game.TCMoffwhite, game.TCMred, 0, 13, "COURSE COMPLETE!", 640, 580, 0, 0.0d);
					game.display.addAnimatedText(new textAnimate(game, "complete", "chunky", 640, 580, 6, 6, "shake", "single"), "splash");

					delaySystem.delay("update_BG", Name, 2.75, delegate () { update_display(-1); });

					delaySystem.delay("nextCourseDelay", Name, 1.25, delegate () { nextCourseDelay(); });
				}
			}
			else // INDIVIDUAL KILL
			{
				game.display.videoSplash("dinnerServed", 100, 0.0d);
				audioHelper.playSFX("serving_" + mealServeSound, -1, false);
				audioHelper.playSFX("dinner_screams", -1, false);
				game.display.splashTextChunky("mealServed", game.TCMoffwhite, game.TCMred, 0, 15, "MEAL SERVED!", 640, 580, 0, 0.0d);
				game.display.addAnimatedText(new textAnimate(game, "mealServed", "chunky", 640, 580, 20, 100, "zoom", "chainStart"), "splash").setScaleTime(0.4d);
				game.display.addAnimatedText(new textAnimate(game, "mealServed", "chunky", 640, 560, 5, 5, "shake", "chainEnd"), "splash");
				drawDinnerArrows();
				game.display.splashTextChunky("timeBonus", game.TCMyellow, game.TCMblack, 0, 8, "TIME BONUS +" + extraSecondsPerShot + " SECONDS", 640, 100, 4, 0.0d);
				delaySystem.delay("update_BG_video", Name,1.0d, delegate () { update_display(-1); });
			}
			// Alternates between the two serving sounds for the next serve.
			mealServeSound += 1;
			if (mealServeSound > 1)
			{
				mealServeSound = 0;
			}
		}

		/// <summary>
		/// Waits for a course-done speech (or 4 seconds), then returns served seats to state 1 so
		/// they can spawn again, and starts the next course. course has already been incremented,
		/// so it is 1 after the first course and 2 after the second.
		/// </summary>
		public void nextCourseDelay()
		{
			float dur = 4.0f;

			if (course == 1)
			{
				dur = audioHelper.speechRange("course_one_done_",4,false,false,false);
			}
			if (course == 2)
			{
				dur = audioHelper.speechRange("course_two_done_", 4,false,false,false);
			}


			delaySystem.delay("newSeatSort", Name, dur, delegate () 
			{
				swapDinnerStates(20, 1);
				newSeatSort();
			});
		}

		/// <summary>
		/// Enters phase 2 after the third course: it shows the completion splash, restarts the
		/// timer for the jackpot build, opens the door for the scoop and arms the jackpot builders
		/// two seconds later. The countdown keeps running, so if it expires here the mode ends lost
		/// with the course fail reason.
		/// </summary>
		public void preMBmodeStartBuildDoor()
		{
			game.display.videoSplash("dinnerCourseComplete", 100, 0.0d);
			game.display.splashTextChunky("complete", game.TCMoffwhite, game.TCMred, 0, 14, "DINNER COMPLETE", 640, 610, 5, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "complete", "chunky", 640, 610, 4, 4, "shake", "single"), "splash");

			delaySystem.delay("update_BG", Name, 2.75, delegate () { update_display(-1); });

			dinnerPhase = 2;
			// 50 seconds with no wins, 40 after two wins.
			secondsStartJackpotBuild = 50 - (game.logicMode.dinnerWins * 5);
			if (secondsStart < 20)
			{
				secondsStart = 20;
			}
			secondsCounter = secondsStartJackpotBuild;
			nextPreShotValue = (31 - secondsCounter) * 75000;
			game.arrows[8].modeHandlerOff(true);
			game.arrows[22].modeHandlerOff(true);

			delaySystem.delay("dinnerMBscoopy", Name, 2.0d, delegate () { pre_MB_jackpot_build_arrows(); });
			doorDinnerMBisLit = true;
			game.doorMode.changeDoor("open");
			// Auto-kick stays off until dinner_MB_bigShow_A turns it back on.
			game.doorMode.doorScoopAutoKick = false;
			update_lamps();

			audioHelper.playMusicChannel("mb_5", 3.0f, 1.0f, true);
			audioHelper.speechRange("course_three_done_", 4,false,false,false);

			rgbMode.setFade("speakers", 50, true, game.kitOrange, game.kitWhite);
			rgbMode.setFade("topper", 50, true, game.kitWhite, game.kitOrange);
		}

		/// <summary>
		/// Empties the six-shot slot list and arms six jackpot builders on seat arrows 0 to 5 with
		/// fixed values, whichever layout the courses used.
		/// </summary>
		public void pre_MB_jackpot_build_arrows()
		{
			dinnerShots6.Clear();
			game.arrows[seatLoc[0]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 100000);
			game.arrows[seatLoc[1]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 50000);
			game.arrows[seatLoc[2]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 750000);
			game.arrows[seatLoc[3]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 150000);
			game.arrows[seatLoc[4]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 75000);
			game.arrows[seatLoc[5]].modeHandler(game.arrowColorBuild, "blinking", 2, (int p0, int p1, int p2) => buildJackpot(p0), true, 200000);

			game.lightShows.doorPrompt.play(2);
		}

		/// <summary>
		/// Adds the shot's value to the jackpot and shows the new total; for example, a base
		/// 750,000 plus the 750,000 builder gives 1,500,000. The build video alternates between two
		/// clips.
		/// </summary>
		public void buildJackpot(int value)
		{
			dinnerJackpotValue += value;
			game.display.videoSplash("dinner_jackpot_build_" + jackpotBuildVideo, 100, 0.0d);
			audioHelper.playSFX("jackpot_build_SFX", -1, false);
			delaySystem.delay("update_BG_under", Name, 0.5, delegate () { update_display(-1); });
			jackpotBuildVideo += 1;
			if (jackpotBuildVideo > 1)
			{
				jackpotBuildVideo = 0;
			}
			game.display.splashTextChunky("jackpotB A", game.TCMyellow, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 440, 0, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotB A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3d, false);
			game.display.splashTextChunky("jackpotB B", game.TCMyellow, game.TCMblack, 0, 16, game.convertScore(dinnerJackpotValue), 640, 580, 2, 0.0d); ;
		}

		/// <summary>
		/// The shutdown started by evt_mode_door_scoop ends here; only in phase 2 does it launch
		/// the multiball show.
		/// </summary>
		public bool evt_shutdown_complete()
		{ 
			if (dinnerPhase != 2)
			{
				return true;
			}
			dinner_MB_bigShow_A();
			return true;
		}

		/// <summary>
		/// Opening show for the multiball: it closes the door, stops the course countdown, runs
		/// three shakes and starts phase 3 at 4.6 seconds.
		/// </summary>
		public void dinner_MB_bigShow_A()
		{
			game.doorMode.changeDoor("closed");

			timerActive = false;

			game.arrows[10].modeOff();  // TURN OFF JACKPOTS TO DOOR
			game.display.videoSplash("dinnerMBstartX", 100, 0.0d);
			audioHelper.playSFX("chaseMBstart", -1, false);

			// shakeIt runs at 0.4, 1.9 and 3.4 seconds with shakesLeft 1, 2 and 3, so all three
			// shakes finish before the 4.6-second start.
			shakesLeft = 1;
			delaySystem.delay("gasShakeItsloth", Name, 0.4, delegate () { shakeIt(); });
			delaySystem.delay("gasShakeItY", Name, 4.6, delegate () { dinner_MB_start_B(); });

			game.doorMode.doorScoopAutoKick = true;
		}

		public void shakeIt()
		{
			game.knockershakermode.shakeItBaby(250, 25);
			game.logicMode.apronFadeOut(0.5);
			game.doorMode.leatherfaceShowTurn(50);  
			// shakesLeft 1 to 3 selects light shows 6 to 8.
			game.lightShows.gasChaseShows[shakesLeft+5].play(2,false);
			shakesLeft += 1;
			if (shakesLeft < 4)
			{
				delaySystem.delay("gasShakeItXdinner", Name, 1.5, delegate () { shakeIt(); });
			}
		}

		/// <summary>
		/// Starts phase 3: it switches the lighting layers, adds two balls with a ball save, turns
		/// on the grinder, reopens the door, clears the seat arrows and draws a full plate.
		/// dinnerPhase is set to 3 before update_display so that the multiball prompts are listed.
		/// </summary>
		public void dinner_MB_start_B()
		{
			game.logicMode.setModeColor(game.arrowYellow, false);
			lights.apronFadeBetweenCross(game.arrowYellow, game.arrowRed);
			game.logicMode.apronGI(true);

			game.logicMode.giBinaryControl(true);
			game.logicMode.update_lamps();
			game.logicMode.backglassBlink(2.0);
			setEyeballs(true);
			rgbMode.setFlash("topper", 0, 60, game.kitWhite);
			rgbMode.setFlash("speakers", 0, 60, game.kitOrange);

			pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, true);
			pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, false);
			pinAPI.swapInsertLayers = true;
			pinAPI.lightShowEnable = false;

			delaySystem.delay("topperRevert", Name, 2.0d, delegate () 
			{
				rgbMode.setFade("topper", 10, true, game.kitOrange, game.kitOff);
				rgbMode.setFade("speakers", 5, true, game.kitOrange, game.kitOff);
				game.tiltmode.setTiltSuppress(false);
			});
			delaySystem.delay("tiltRevert", Name, 3.0d, delegate () { game.tiltmode.setTiltSuppress(false); });

			game.logicMode.checkComboBarPaintButtons();

			game.knockershakermode.shake_1p5_sec();

			audioHelper.playMusicChannel("mb_5", 3.0f, 1.0f, true);
			for (int a = 0; a < 6; a++)
			{
				game.arrows[seatLoc[a]].modeOff();
			}

			for (int a = 0; a < 6; a++)
			{
				game.arrows[seatLoc[a]].modeHandlerOff(true);
			}

			dinnerPhase = 3;
			update_display(-1);
			game.logicMode.update_lamps();
			update_lamps();
			timerActive = false;

			game.logicMode.grinderEnableTicks(20);
			game.logicMode.grinderEnable(5, true, true, true, new Color32(255,255,0,255));
			game.ballsavemode.startMBsave(game.standard_MBsave_time);
			game.trough.addMultiballs(2);
			game.doorMode.rearScoopTimer(2.5, true, false);
			game.doorMode.changeDoor("open");

			nextJackpotVideo = 1;

			failReason = "WHITE SHOTS CLEAN PLATE";
			// The super value is fixed here at five times the jackpot, for example 1,000,000
			// giving 5,000,000.
			dinnerSuperValue = dinnerJackpotValue * 5;
			// fillPlate must run before drawCompletePlate, which reads the column lists and
			// colours it creates.
			fillPlate();
			drawCompletePlate();
			plateAnimateActive = true;

			game.hookLockMode.captiveBallHookAdvance(false);
			game.hookLockMode.captiveBallAdvanceSet("genericMode");

			updateDinnerInfoPhase2();
		}

		/// <summary>
		/// Rebuilds the seven LED column lists and the colour table; the longest column has 12
		/// LEDs, so drawing reaches at most colour entry 12.
		/// </summary>
		public void fillPlate()
		{
			plateColumn.Clear();
			plateColumn.Add(new List<byte> { 15, 13, 12, 9, 8, 7, 6, 5 });
			plateColumn.Add(new List<byte> { 14, 29, 30, 31, 32 });
			plateColumn.Add(new List<byte> { 28, 33, 54, 55, 57, 58, 70 });
			plateColumn.Add(new List<byte> { 59, 72, 73, 69 });
			plateColumn.Add(new List<byte> { 27, 34, 36, 53, 52, 51, 50, 49, 60, 74 });
			plateColumn.Add(new List<byte> { 17, 18, 26, 25, 35, 24, 38, 37, 40, 42, 43, 48 });
			plateColumn.Add(new List<byte> { 22, 23, 39, 41, 44, 45, 46, 47 });

			pinks[0] = new Color32(0, 0, 0, 0);
			for (int i = 1; i < 14; i++)
			{
				// Range(0, 75) returns 0 to 74, giving a blue channel of 100 to 174.
				byte h = (byte)(UnityEngine.Random.Range(0,75) + 100);
				pinks[i] = new Color32(255, 40, h, 255);
			}
		}

		/// <summary>
		/// Draws every column in fresh pink, marks it live and arms its arrow with plateShotMade,
		/// passing the column index. plateCleaned calls it again to serve a new plate.
		/// </summary>
		public void drawCompletePlate()
		{
            audioHelper.playSFX("new_meat", -1, false);

            audioHelper.playSFX("dinner_boom", -1, false);
			for (int c = 0; c < 7; c++)  // columns
			{
				plateColumnEraseUp[c] = 0;
				// The returned last index becomes the upper bound for the erase animation.
				plateColumnTop[c] = drawPlateColumn(c);
				plateColumnState[c] = 1;
				game.arrows[plateColumnArrowIndex[c]].setOverlay(false);
				game.arrows[plateColumnArrowIndex[c]].modeHandler(game.arrowColorModeActive, "blinking", 2, (int p0, int p1, int p2) => plateShotMade(p0),true, c);
				game.arrows[plateColumnArrowIndex[c]].setHandlerFlash(game.arrowColorModeActive, 0);
			}
			game.logicMode.disableInsertPaint = true;
			game.bbqMode.redrawCollectedBBQletters();
		}

		/// <summary>
		/// Colours the column's LEDs with colour entries 1 upward, keeping entry 0 for erased LEDs,
		/// and returns the last index, for example 3 for a four-LED column.
		/// </summary>
		public int drawPlateColumn(int column)
		{
			for (int i = 0; i < plateColumn[column].Count; i++)
			{
				pinAPI.led_color(plateColumn[column][i], pinks[i+1], 1);
			}
			return (plateColumn[column].Count - 1);
		}

		/// <summary>
		/// Scores one jackpot and marks the hit column and its neighbours as erasing, stopping at
		/// the edges: hitting column 0 clears columns 0 and 1, and hitting column 3 clears columns
		/// 2, 3 and 4. Their arrows are disarmed, and plateAnimate does the erasing.
		/// </summary>
		public void plateShotMade(int plateLastSliced)
		{
			rgbMode.runShow(50,false,false,true,true,true);
			
			game.logicMode.backglassBlink(0.7);
			lights.blink(game.arrowWhite, 0.5);
			game.knockershakermode.shakeItBaby(400, 15);
			game.logicMode.apronFlash(1.0, true);
			game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
			plateColumnState[plateLastSliced] = 2;
			game.arrows[plateColumnArrowIndex[plateLastSliced]].modeHandlerOff(true);
			if (plateLastSliced > 0)
			{
				plateColumnState[plateLastSliced - 1] = 2;
				game.arrows[plateColumnArrowIndex[plateLastSliced - 1]].modeHandlerOff(true);
			}
			if (plateLastSliced < 6)
			{
				plateColumnState[plateLastSliced + 1] = 2;
				game.arrows[plateColumnArrowIndex[plateLastSliced + 1]].modeHandlerOff(true);
			}

			game.toggleRot();
			game.display.videoSplash("plateA", 100, 0.0d);
			game.display.splashTextChunky("jackpotScoredA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 14, "EAT!", 640, 460, 0, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotScoredA", "chunky", 640, 460, 2, 2, "shake", "single"), "splash");
			game.display.splashTextChunky("jackpotScoredB", game.TCMoffwhite, game.TCMred, game.rotationToggle, 14, game.convertScore(dinnerJackpotValue), 640, 610, 5, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotScoredB", "chunky", 640, 610, 4, 4, "shake", "single"), "splash");
			
			// Pays the current jackpot through the multiplier while keeping the unmultiplied
			// amount for the totals screen.
			addModeScore(dinnerJackpotValue);
			dinnerJackpotTotal += dinnerJackpotValue;
			
			audioHelper.playSFX("eat_" + eatSound, -1, false);
			// Cycles through the three eat sounds, 0 to 2.
			eatSound += 1;
			if (eatSound > 2)
			{
				eatSound = 0;
			}

			game.logicMode.apronFlash(0.25, true);
			delaySystem.delay("dinner_taunt", Name, 1.5d, delegate () {  audioHelper.speechRange("dinner_taunt_", 8); });
		}

		/// <summary>
		/// Runs 2.3 seconds after the seventh column is erased: it serves a new plate, pays three
		/// times the jackpot (1,000,000 gives 3,000,000 before the multiplier), marks the mode as
		/// won and counts toward the super.
		/// </summary>
		public void plateCleaned()
		{
			rgbMode.setFlash("speakers", 1, 60, game.kitOrange);
			game.knockershakermode.shakeItBaby(600,15);
			drawCompletePlate();
			game.logicMode.backglassBlink(1.5);
			game.display.videoSplash("plateB", 100, 0.0d);
			int p = (dinnerJackpotValue * 3);
			game.display.splashTextChunky("jackpotScoredA", game.TCMmagenta, game.TCMblack, 0, 12, "PLATE CLEANED!", 640, 480, 0, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotScoredA", "chunky", 640, 480, 4, 4, "shake", "single"), "splash");
			game.display.splashTextChunky("jackpotScoredB", game.TCMmagenta, game.TCMblack, 0, 14, game.convertScore(p), 640, 610, 5, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotScoredB", "chunky", 640, 610, 6, 6, "shake", "single"), "splash");

			audioHelper.playSFX("eat_" + eatSound, -1, false);
			addModeScore(p);
			dinnerJackpotTotal += p;
			plateWinCondition = true;
			platesTotal += 1;
			platesCleaned += 1;
			if (platesCleaned == platesForSuper)
			{
				liteSuper();
			}

			delaySystem.delay("BGgotoIt", Name, 0.5, delegate () { update_display(1); });
			eatSound += 1;
			if (eatSound > 2)
			{
				eatSound = 0;
			}
		}

		/// <summary>
		/// Lights the super and raises the plates needed for the next one: with no wins, the supers
		/// need 3, then 4, then 5 plates. The super timer starts at 20 seconds minus supers
		/// collected, never below 5.
		/// </summary>
		public void liteSuper()
		{
			platesCleaned = 0;
			platesForSuper += 1;
			superLit = true;
			subTimer = 0;
			superLitTimer = 20 - supersCollected;
			if (superLitTimer < 5)
			{
				superLitTimer = 5;
			}
			superLightsOn();
		}

		/// <summary>
		/// Pulses gas lights 1 to 5 in the super colour.
		/// </summary>
		public void superLightsOn()
		{
			for (int i = 1; i < 6; i++)
			{
				pinAPI.pulseLight(game.hookLockMode.gasLights[i], game.arrowColorSuper, 1);
			}
		}

		public void superLightsFlash()
		{
			for (int i = 1; i < 6; i++)
			{
				pinAPI.blinkLight(game.hookLockMode.gasLights[i], game.arrowColorModeActive, 1, 1);
			}
		}

		/// <summary>
		/// Switches off gas lights 1 to 5 and redraws column 4 while it is still live.
		/// </summary>
		public void superLightsOff()
		{
			for (int i = 1; i < 6; i++)
			{
				pinAPI.led_disable(game.hookLockMode.gasLights[i], 1);
			}
			if (plateColumnState[4] == 1)
			{
				drawPlateColumn(4);
			}
		}


		/// <summary>
		/// One erase step per dead column. Each step writes colour 0 at eraseUp and shifts the
		/// colours above down by one, so the dark region grows upward. A four-LED column takes four
		/// steps to reach state 3, and when the seventh column reaches state 3, plateCleaned is
		/// scheduled.
		/// </summary>
		public void plateAnimate()
		{
			for (int c = 0; c < 7; c++)
			{
				if (plateColumnState[c] == 2)  // DEAD STATE
				{
					int p = 0;
					for (int i = plateColumnEraseUp[c]; i < (plateColumnTop[c] + 1); i++)
					{
						pinAPI.led_color(plateColumn[c][i], pinks[p++], 1);
					}
					plateColumnEraseUp[c] += 1;
					if (plateColumnEraseUp[c] > plateColumnTop[c])
					{
						plateColumnState[c] = 3;  // DONE ANIMATING THIS SHOT
						
						int p3 = 0;
						for (int i2 = 0; i2 < 7; i2++)
						{
							if (plateColumnState[i2] == 3)
							{
								p3 += 1;
							}
						}
						// The count is taken only when a column has just finished, so the cleanup
						// is scheduled by the step that completes the last column.
						if (p3 == 7)
						{
							delaySystem.delay("redrawMeatX", Name, 2.3, delegate () { plateCleaned(); });
						}
					}

                    // Column 2's erase redraws the BBQ letters every step.
                    if (c == 2)
                    {
                        game.bbqMode.redrawCollectedBBQletters();
                    }
					// While a super is lit, erasing columns above 2 re-pulses the super lights on
					// every step.
					if (superLit && c > 2)
					{
						superLightsOn();
					}
				}
			}

		}

		/// <summary>
		/// Collects the super only while it is lit: it pays dinnerSuperValue through the multiplier
		/// and counts it, which shortens the next super timer. It unlights the super, then flashes
		/// the gas lights and switches them off a second later.
		/// </summary>
		public bool evt_generic_captiveBall_hit()
		{
			if (!superLit)
			{
				return true;
			}
			game.knockershakermode.shake_1_sec();
			game.display.videoSplash("superDinnerEyeball",100,0.0d);
			audioHelper.playSFX("jackpot_super_SFX", -1, false);
			game.slingmode.jackpotSpeech(true,0.5);  
			game.toggleRot();
			game.display.splashTextChunky("jackpotValueA", game.TCMmagenta, game.TCMblack, game.rotationToggle, 14, "SUPER JACKPOT!", 640, 220, 2, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotValueA", "chunky", 640, 220, 10, 100, "zoom", "single"), "splash").setScaleTime(0.2d);
			game.display.splashTextChunky("jackpotValueB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(dinnerSuperValue), 640, 500, 2, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 500, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3d);
			game.display.addAnimatedText(new textAnimate(game, "jackpotValueB", "chunky", 640, 500, 8, 8, "shake", "chainEnd"), "splash");
			addModeScore(dinnerSuperValue);
			dinnerJackpotTotal += dinnerSuperValue;
			supersCollected += 1;
			superLit = false;
			delaySystem.delay("BGgotoItXXX", Name, 0.5, delegate () { update_display(-1); });
			superLightsFlash();
			delaySystem.delay("BGgotoItXXX2222", Name, 1.0, delegate () { superLightsOff(); });
			game.logicMode.giFlash(2, 255, 2, 255);
			return true;
		}

		/// <summary>
		/// Turns off the modes on seat arrows 0 to 5, one second after the last serve of a course.
		/// </summary>
		public void lightsOut()
		{
			for (int a = 0; a < 6; a++)
			{
				game.arrows[seatLoc[a]].modeOff();
			}
		}


//////////////////////////////////////////

		public void swapDinnerStates(byte fromState, byte toState)
		{
			if (eaters == 2)
			{
				for (int i = 1; i < 5; i++)
				{
					if (dinnerShots4[i - 1] == fromState)
					{
						dinnerShots4[i - 1] = toState;
					}
				}
				return;
			}

			for (int i = 0; i < 6; i++)
			{
				if (dinnerShots6[i] == fromState)
				{
					dinnerShots6[i] = toState;
				}
			}
		}

		/// <summary>
		/// Redraws seat arrows from slot states: 0 and 1 are cleared, 10 gets solid dim orange with
		/// a brief blink and is promoted to 20 so it blinks only once, and 20 stays solid. Lit
		/// seats in state 5 are left as they are.
		/// </summary>
		public void drawDinnerArrows()
		{
			if (eaters == 2)  // FOUR WAY ONLY DRAWS FOUR
			{
				for (int i = 1; i < 5; i++)
				{
					switch (dinnerShots4[i-1])
					{
						case 0:
						case 1:
							game.arrows[seatLoc[i]].modeHandlerOff(true);
							break;
						case 10:
							game.arrows[seatLoc[i]].modeHandlerOff(true);
							game.arrows[seatLoc[i]].modeSet(this, game.logicMode.dimColor(game.arrowOrange, 5), "solid", 1, false, true);
							game.arrows[seatLoc[i]].modeTemp(game.arrowColorModeActive, "blinking", 1, 25);
							dinnerShots4[i-1] = 20;
							break;
						case 20:
							game.arrows[seatLoc[i]].modeSet(this, game.logicMode.dimColor(game.arrowOrange, 5), "solid", 1, false, true);
							break;
						default:
							break;
					}
				}
				return;
			}

			for (int i = 0; i < 6; i++)  // SIX WAY ONLY DRAWS SIX
			{
				switch (dinnerShots6[i])
				{
					case 0:
					case 1:
						game.arrows[seatLoc[i]].modeHandlerOff(true);
						break;
					case 10:
						game.arrows[seatLoc[i]].modeHandlerOff(true);
						game.arrows[seatLoc[i]].modeSet(this, game.logicMode.dimColor(game.arrowOrange, 5), "solid", 1, false, true);
						game.arrows[seatLoc[i]].modeTemp(game.arrowColorModeActive, "blinking", 1, 25);
						dinnerShots6[i] = 20;
						break;
					case 20:
						game.arrows[seatLoc[i]].modeSet(this, game.logicMode.dimColor(game.arrowOrange, 5), "solid", 1, false, true);
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Acts only while the door is lit in phase 2. Clearing the flag first makes later scoops
		/// pass through; it stops light shows, pauses the hook lock, clears the jackpot arrows and
		/// starts the shutdown that evt_shutdown_complete answers.
		/// </summary>
		public bool evt_mode_door_scoop()
		{
			if (!doorDinnerMBisLit)
			{
				return true;
			}

			doorDinnerMBisLit = false;
			lightShowManager.stop_all();
			update_lamps();
			game.hookLockMode.captiveBallHookAdvance(false);
			game.hookLockMode.hookLockPause(true);
			foreach (int i in jackpotSlot)
			{
				game.arrows[i].modeHandlerOff(true);
			}
			game.logicMode.shutdown_start("dinnerShutdownWait");


			return true;
		}


		/// <summary>
		/// Blinks the left eyeball, restores its pulse after a second and pays the Sally bonus.
		/// </summary>
		public bool evt_eyeball_left()
		{
			pinAPI.blinkLight("back_left_eyeball",game.arrowColorModeActive,1,1);
			delaySystem.delay("eyeBallRevertA", Name, 1.0, delegate () { setEyeballs(true); });
			eyeballDinner("eyeballCollectLeft");
			return true;
		}

		public bool evt_eyeball_right()
		{
			pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive, 1, 1);
			delaySystem.delay("eyeBallRevertB", Name, 1.0, delegate () { setEyeballs(true); });
			eyeballDinner("eyeballCollectRight");
			return true;
		}

		/// <summary>
		/// Pays a quarter of the Sally value, doubled when the ricochet flag is set; for example,
		/// 400,000 pays 100,000, or 200,000 with the ricochet. Integer division drops any
		/// remainder. The flag is then held on for 0.75 seconds, so an eyeball hit within that
		/// window pays double.
		/// </summary>
		public void eyeballDinner(string whichVideo)
		{
			if (game.logicMode.sallyValue == 0)
			{
				return;
			}
			int s = game.logicMode.sallyValue / 4;
			game.display.videoSplash(whichVideo, 100, 0.0d);
			if (game.logicMode.sallyRicochet)
			{
				game.display.splashTextChunky("sallyValueTextRRR", game.TCMyellow, game.TCMblack, 0, 10, "2X RICOCHET BONUS", 640, 80, 2, 0.0d);
				s *= 2;
			}
			game.display.splashTextChunky("sallyValueText", game.TCMoffwhite,game.TCMblack, 0, 12, "SALLY BONUS", 640, 450, 0, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450, 0, 100, "zoom", "single"), "splash").setScaleTime(0.25d);
			game.display.splashTextChunky("sallyValueValue", game.TCMgreen, game.TCMblack, 0, 14, game.convertScore(s), 640, 600, 2, 0.0d);
			game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");
			audioHelper.playSFX("eyeCollectSFX", -1, false);
			addModeScore(s);
			game.logicMode.sallyRicochet = true;
			delaySystem.delay("sallyRicochetOFF", Name, 0.75, delegate () { game.logicMode.sallyRicochet = false; });
		}

		/// <summary>
		/// true pulses both back eyeballs green; false switches them off.
		/// </summary>
		public void setEyeballs(bool state)
		{
			if (state)
			{
				pinAPI.pulseLight("back_left_eyeball", game.TCMgreen, 1);
				pinAPI.pulseLight("back_right_eyeball", game.TCMgreen, 1);
			}
			else
			{
				pinAPI.led_disable("back_left_eyeball", 1);
				pinAPI.led_disable("back_right_eyeball", 1);
			}
		}

		public bool evt_MBstackStarted()
		{
			MBstackedOnThis = true;
			return true;
		}

		/// <summary>
		/// Scores only during multiball: a random crunch sound from 0 to 2 and 3,200 points before
		/// the multiplier for each grinder tick.
		/// </summary>
		public bool evt_grinder_tick()  
		{
			if (dinnerPhase == 3)  // MULTIBALL YUMMY TIME
			{
				int s = UnityEngine.Random.Range(0, 3);
				audioHelper.playSFX("crunch_" + s, -1, false);
				game.logicMode.apronFlash(0.2, false);
				lights.apronLeft.flash(game.arrowYellow, 0.2);
				addModeScore(3200);
			}
			return true;
		}

		/// <summary>
		/// The extra win makes the next run use the six-shot layout, more eaters, shorter timers,
		/// larger jackpots and more plates per super, as computed in the constructor.
		/// </summary>
		public void setWinState()
		{
			game.doorMode.removeModeStart("subI_dinner");
			game.logicMode.dinnerWins += 1;
			game.logicMode.checkForWizardModes();
		}

		public void setRestartState()
		{
		}

		/// <summary>
		/// Pays the speed bonus first, with a 0.3-second delay and no record popup, so the MODE
		/// TOTAL line already includes it, then queues the four totals lines.
		/// </summary>
		public void sendModeTotals(string modeStatus = "MODE COMPLETE")
		{
			addModeScore(speedBonusTotal, 0.3d, false);
			game.showTotalsMode.addModeTotal("DINNER", "SPEED BONUS", game.convertScore(speedBonusTotal), modeStatus);
			game.showTotalsMode.addModeTotal("DINNER", "PLATES CLEANED", platesCleaned.ToString(), modeStatus);
			game.showTotalsMode.addModeTotal("DINNER", "JACKPOTS", game.convertScore(dinnerJackpotTotal), modeStatus);
			game.showTotalsMode.addModeTotal("DINNER", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
		}

		/// <summary>
		/// Tears down the mode: it saves a beaten record, cancels every pending delay under this
		/// mode's name so no spawn or show callback fires afterward, restores arrows, lighting
		/// layers, combos and the hook lock, and finally queues the mode for termination.
		/// </summary>
		public void endDinnerMode()
		{
			if (modeScoreBeatFlag)
			{
				highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
			}

			game.displaylist.clearDisplayList();
			game.display.clearArrowsLCD();
			setEyeballs(false);
			game.logicMode.eyeBallsBuildSally = true;
			delaySystem.cancel_delayed_mode(Name);

			game.display.Text("----------------------------------------DINNER MODE END");


			game.logicMode.backglass(true);
			game.logicMode.apronGI(true);
			// Restores overlays and clears handlers on arrows 0 to 13; arrows 8 and 22 lie outside
			// this range and are cleared separately.
			for (int i = 0; i < 14; i++)
			{
				game.arrows[i].setOverlay(true);
				game.arrows[i].modeHandlerOff(true);
			}

			setEyeballs(false);
			game.arrows[8].modeHandlerOff(true);
			game.arrows[22].modeHandlerOff(true);

			game.logicMode.grinderDisableTicks();
			game.logicMode.grinderDisable(true);


			audioHelper.clearVoiceQueue();
			audioHelper.playVoice("youThinkParty");




			pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, true);
			pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, false);
			pinAPI.swapInsertLayers = false;
			pinAPI.lightShowEnable = true;

			game.logicMode.disableInsertPaint = false;
			game.doorMode.doorScoopAutoKick = true;
			game.logicMode.combo_settings(true);
			game.hookLockMode.hookLockPause(false);
			game.hookLockMode.captiveBallHookAdvance(true);
			game.hookLockMode.captiveBallAdvanceSet("hookLockEnable");
			// The hook lock is reset only when a multiball stack began during this mode and the
			// mode ended in phase 3.
			if ((dinnerPhase == 3) && MBstackedOnThis)
			{
				game.hookLockMode.resetHookLock(true, true);
			}

			game.logicMode.unpauseSelection();


			// The ending state and ramp music apply only when progress can be re-enabled and the
			// game is not tilted; this overwrites the LCD state set by the constructor.
			if (game.logicMode.progressEnable() && !game.tiltmode.tilted)
			{
				audioHelper.playMusicChannel("dinner_ramp_1", 0.25f, 1.0f, false);
				game.basegamemode.LCDstate = basegameMode.gameStates.ending;
			}  // THIS OVERWRITES THE GAME LCDstate
			game.logicMode.update_lamps();

			modestarted = false;
			game.addToTerminateList(Name, this);
		}


		/// <summary>
		/// A tilt always loses; otherwise the mode counts as won only once at least one plate has
		/// been cleaned, and only then is the completion check called.
		/// </summary>
		public bool modeWasWon()
		{
			if (game.tiltmode.tilted)
			{
				return false;
			}

			bool wonAMBpart = false;

			if (plateWinCondition)
			{
				wonAMBpart = true;
				game.logicMode.modeCompletedCheck(true);
			}

			return wonAMBpart;
		}

		/// <summary>
		/// Shared ending for timer expiry, multiball end and tilt: a win records it and shows
		/// totals, and a loss shows totals with the fail reason unless tilted. Both paths then end
		/// the mode.
		/// </summary>
		public void checkWinCondition()
		{
			if (modeWasWon())
			{
				setWinState();
				sendModeTotals("MODE COMPLETE");
				game.showTotalsMode.runModeTotals(false);
				endDinnerMode();
			}
			else
			{
				setRestartState();
				if (!game.tiltmode.tilted)
				{
					sendModeTotals(failReason);
					game.showTotalsMode.runModeTotals(false);
				}
				endDinnerMode();
			}
			game.modeEndSpeechOverride = false;
		}

		/// <summary>
		/// Only a multiball that this mode started in phase 3 ends the mode here.
		/// </summary>
		public bool evt_MBover()
		{
			if (dinnerPhase != 3)
			{
				return true;
			}
			checkWinCondition();
			return true;
		}

		/// <summary>
		/// Unlike checkWinCondition, this path sends totals without checking tilt and does not run
		/// the totals display.
		/// </summary>
		public bool evt_ball_ending()
		{
			if (modeWasWon())
			{
				sendModeTotals("MODE COMPLETE");
				setWinState();
			}
			else
			{
				setRestartState();
				sendModeTotals(failReason);
			}
			endDinnerMode();
			return true;
		}

		public bool evt_tilt()
		{
			checkWinCondition();
			return true;
		}

		public bool evt_player_added()
		{
			delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate () { update_display(-1); });  // JUST TO SHOW NEW TOP SCORE/TOP BALL AT END OF MODE - ONLY HAPPENS ONCE MODE ONE TIME INTO TOP
			return true;
		}
		///////////////////////////


		public void updateTimerText()
		{
			game.display.update_chunky_text("timer_left", secondsCounter.ToString());
			game.display.update_chunky_text("timer_right", secondsCounter.ToString());
		}

		/// <summary>
		/// Shows 3 minus course: course 0 gives "3 COURSES LEFT" and course 2 gives "1 COURSE
		/// LEFT".
		/// </summary>
		public void updateCoursesText()
		{
			StringBuilder tmpStr = new StringBuilder("");
			tmpStr.Append(3-course);
			if (course == 2)
			{
				tmpStr.Append(" COURSE LEFT");
			}
			else
			{
				tmpStr.Append(" COURSES LEFT");
			}
			game.display.baseTextChunky("courses_1",game.TCMoffwhite,game.TCMred,-10, 0, 8, tmpStr.ToString(),  640, 480, 0, "TCM_1");
		}

		/// <summary>
		/// While the door is lit, blinks the door insert and arrow 10; otherwise holds the insert
		/// solid. It does nothing once the mode has ended.
		/// </summary>
		public override bool update_lamps()
		{

			if (!modestarted)
			{
				return true;
			}

			if (doorDinnerMBisLit)
			{
				pinAPI.blinkLight("door_mode_square",game.arrowColorModeActive,3,1);
				game.arrows[10].modeSet(this, game.arrowColorModeActive,"blinking", 3, false, false);
			}
			else
			{
				pinAPI.led_color("door_mode_square", game.arrowColorModeActive, 1);
			}
			return true;
		}

		public bool evt_update_mode_lamps()
		{
			update_lamps();
			return true;
		}

		// ///////// ///////// ///////// ///////// ///////// ///////// 
		// ///////// DISPLAYS BELOW ///////// ///////// ///////// ///////// 
		// ///////// ///////// ///////// ///////// ///////// ///////// 

		public void drawCourseScreen()
		{
			StringBuilder shotScore = new StringBuilder("COURSE ");
			shotScore.Append(course + 1 + " SHOT VALUE: " + game.convertScore(nextServingValue));
			game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, shotScore.ToString(), 640, 80, 0, "TCM_1");
			game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 95, 480, 0, "TCM_1");
			game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 1185, 480, 0, "TCM_1");
			game.display.baseTextChunky("shot_prompt_1A", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "WHITE SHOTS SERVE FOOD", 640, 390, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "shot_prompt_1A", "chunky", 640, 390, 385, 395, "vert", "single"), "base");
			updateCoursesText();
		}

		/// <summary>
		/// Alternate phase 1 screen showing the current jackpot and the builder prompt.
		/// </summary>
		public void drawJackpotBuildScreen()
		{
			StringBuilder shotScore = new StringBuilder("JACKPOT VALUE: ");
			shotScore.Append(game.convertScore(dinnerJackpotValue));
			game.display.baseTextChunky("jackpot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, shotScore.ToString(), 640, 80, 0, "TCM_1");
			game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 95, 480, 0, "TCM_1");
			game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 1185, 480, 0, "TCM_1");
			game.display.baseTextChunky("shot_prompt_1B", game.TCMyellow, game.TCMblack, -10, 0, 7, "YELLOW ARROWS BUILD JACKPOT", 640, 392, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "shot_prompt_1B", "chunky", 640, 392, 635, 645, "hori", "single"), "base");
			updateCoursesText();
		}


		// STANDARD FOR THESE PHASES --- SEQ 1-3
		public bool dis_dinner_C1_A()
		{
			drawCourseScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_C1_B()
		{
			drawJackpotBuildScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}


		public bool dis_dinner_C2_A()
		{
			drawCourseScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_C2_B()
		{
			drawJackpotBuildScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_C3_A()
		{
			drawCourseScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_C3_B()
		{
			drawJackpotBuildScreen();
			game.basegamemode.draw_base_scores();
			return true;
		}

		// COURSE TIMES OUT - PROMPT TO ADVANCE TO DOOR JACKPOT
		public bool dis_dinner_door_A()
		{
			StringBuilder shotScore = new StringBuilder("JACKPOT VALUE: ");
			shotScore.Append(game.convertScore(dinnerJackpotValue));
			game.display.baseTextChunky("jackpot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 8, shotScore.ToString(), 640, 80, 0, "TCM_1");
			game.display.arrowLCD("whiteArrow", 640, 340, 0f, 2, 0f, 100f, "blackArrow");
			game.display.baseTextChunky("shot_prompt_door", game.TCMred, game.TCMblack, -10, 0, 8, "DOOR STARTS MULTIBALL", 640, 480, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "shot_prompt_door", "chunky", 640, 480, 470, 490, "vert", "single"), "base");
			game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 95, 480, 0, "TCM_1");
			game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 1185, 480, 0, "TCM_1");

			game.basegamemode.draw_base_scores();
			return true;
		}

		// COURSE TIMES OUT
		public bool dis_dinner_door_B()
		{
			StringBuilder shotScore = new StringBuilder("JACKPOT VALUE: ");
			shotScore.Append(game.convertScore(dinnerJackpotValue));
			game.display.baseTextChunky("jackpot_value_Y", game.TCMyellow, game.TCMblack, -10, 0, 8, shotScore.ToString(), 640, 80, 0, "TCM_1");

			game.display.baseTextChunky("shot_prompt_X", game.TCMyellow, game.TCMblack, -10, 0, 8, "YELLOW SHOWS", 640, 380, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "shot_prompt_X", "chunky", 640, 380, 635, 645, "hori", "single"), "base");
			game.display.baseTextChunky("shot_prompt_Y", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "ADVANCE JACKPOT", 640, 480, 0, "TCM_1");
			game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 95, 480, 0, "TCM_1");
			game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMblack, -10, 0, 8, secondsCounter.ToString(), 1185, 480, 0, "TCM_1");

			game.basegamemode.draw_base_scores();
			return true;
		}

		/// <summary>
		/// Multiball screen that shows the super countdown only while a super is lit.
		/// </summary>
		public bool dis_dinner_MB_prompt_A()
		{
			game.display.baseTextChunky("jackpotValue", game.TCMyellow, game.TCMblack, -10, 0, 7, "EAT JACKPOT: " + game.convertScore(dinnerJackpotValue), 640, 80, 0, "TCM_1");
			if (superLit)
			{
				game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 95, 430, 0, "TCM_1");
				game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 1185, 430, 0, "TCM_1");
			}
			game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "WHITE ARROW SHOTS", 640, 380, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
			game.display.baseTextChunky("cleanPlatePromptB", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CLEAN YOUR PLATE", 640, 480, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			game.basegamemode.draw_base_scores();
			return true;
		}

		/// <summary>
		/// While a super is lit, shows the super value and the captive ball prompt; otherwise shows
		/// the cleaned-plate value and plates still needed, for example 4 minus 1 giving "CLEAN 3
		/// MORE PLATES" and the singular form when one is left.
		/// </summary>
		public bool dis_dinner_MB_prompt_B()
		{
			if (superLit)
			{
				game.display.baseTextChunky("jackpotValue", game.TCMmagenta, game.TCMblack, -10, 0, 7, "SUPER VALUE: " + game.convertScore(dinnerSuperValue), 640, 80, 0, "TCM_1");
				game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 95, 430, 0, "TCM_1");
				game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 1185, 430, 0, "TCM_1");

				game.display.baseTextChunky("cleanPlatePromptAS", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CAPTIVE BALL", 640, 370, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
				game.display.baseTextChunky("cleanPlatePromptBS", game.TCMmagenta, game.TCMblack, -10, 0, 10, "COLLECTS SUPER", 640, 480, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			}
			else
			{
				game.display.baseTextChunky("jackpotValueAAA", game.TCMyellow, game.TCMblack, -10, 0, 7, "CLEAN PLATE VALUE: " + game.convertScore(dinnerJackpotValue * 3), 640, 80, 0, "TCM_1");
				int c = (platesForSuper - platesCleaned);
				StringBuilder tmpStr = new StringBuilder("CLEAN ");
				tmpStr.Append(c);
				if (c == 1)
				{
					tmpStr.Append(" MORE PLATE");
				}
				else
				{
					tmpStr.Append(" MORE PLATES");
				}
				game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, tmpStr.ToString(), 640, 370, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
				game.display.baseTextChunky("cleanPlatePromptB", game.TCMmagenta, game.TCMblack, -10, 0, 10, "TO LITE SUPER", 640, 480, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			}
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_MB_prompt_C()
		{
			game.display.baseTextChunky("jackpotValue", game.TCMyellow, game.TCMblack, -10, 0, 7, "EAT JACKPOT: " + game.convertScore(dinnerJackpotValue), 640, 80, 0, "TCM_1");
			if (superLit)
			{
				game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 95, 430, 0, "TCM_1");
				game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 1185, 430, 0, "TCM_1");
			}
			game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "WHITE ARROW SHOTS", 640, 380, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 630, 650, "hori", "single"), "base");
			game.display.baseTextChunky("cleanPlatePromptB", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CLEAN YOUR PLATE", 640, 480, 0, "TCM_1");
			game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			game.basegamemode.draw_base_scores();
			return true;
		}

		public bool dis_dinner_MB_prompt_D()
		{
			if (superLit)
			{
				game.display.baseTextChunky("jackpotValue", game.TCMmagenta, game.TCMblack, -10, 0, 7, "SUPER VALUE: " + game.convertScore(dinnerSuperValue), 640, 80, 0, "TCM_1");
				game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 95, 430, 0, "TCM_1");
				game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, superLitTimer.ToString(), 1185, 430, 0, "TCM_1");

				game.display.baseTextChunky("cleanPlatePromptAS", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "CAPTIVE BALL", 640, 370, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 370, 360, 380, "vert", "single"), "base");
				game.display.baseTextChunky("cleanPlatePromptBS", game.TCMmagenta, game.TCMblack, -10, 0, 10, "COLLECTS SUPER", 640, 480, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			}
			else
			{
				game.display.baseTextChunky("jackpotValueAAA", game.TCMyellow, game.TCMblack, -10, 0, 7, "CLEAN PLATE VALUE: " + game.convertScore(dinnerJackpotValue * 3), 640, 80, 0, "TCM_1");
				int c = (platesForSuper - platesCleaned);
				StringBuilder tmpStr = new StringBuilder("CLEAN ");
				tmpStr.Append(c);
				if (c == 1)
				{
					tmpStr.Append(" MORE PLATE");
				}
				else
				{
					tmpStr.Append(" MORE PLATES");
				}
				game.display.baseTextChunky("cleanPlatePromptA", game.TCMoffwhite, game.TCMblack, -10, 0, 10, tmpStr.ToString(), 640, 380, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptA", "chunky", 640, 380, 370, 390, "vert", "single"), "base");
				game.display.baseTextChunky("cleanPlatePromptB", game.TCMmagenta, game.TCMblack, -10, 0, 10, "TO LITE SUPER", 640, 480, 0, "TCM_1");
				game.display.addAnimatedText(new textAnimate(game, "cleanPlatePromptB", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
			}
			game.basegamemode.draw_base_scores();
			return true;
		}

		// ///////// ///////// ///////// ///////// ///////// ///////// 
		// ///////// DISPLAYS END - DISPLAY LIST BELOW ///////// ///////// ///////// 
		// ///////// ///////// ///////// ///////// ///////// ///////// 


		public void update_display(int listStartAt = -1)
		{
			game.displaylist.clearDisplayList();
			game.display.clearArrowsLCD();
			game.displayUpdateTimeCheck();
			switch (dinnerPhase)
			{
				case 1:
					switch (course)
					{
						case 0:
							game.displaylist.addDisplayList("dinner_C1_B");
							game.displaylist.addDisplayList("dinner_C1_A");
							game.displaylist.runDisplayList(listStartAt);
							break;
						case 1:
							game.displaylist.addDisplayList("dinner_C2_A");
							game.displaylist.addDisplayList("dinner_C2_B");
							game.displaylist.runDisplayList(listStartAt);
							break;
						case 2:
							game.displaylist.addDisplayList("dinner_C3_A");
							game.displaylist.addDisplayList("dinner_C3_B");
							game.displaylist.runDisplayList(listStartAt);
							break;
					}
					break;
				case 2:
					game.displaylist.addDisplayList("dinner_door_A");
					game.displaylist.addDisplayList("dinner_door_B");
					game.displaylist.runDisplayList(listStartAt);
					break;
				case 3:
					game.displaylist.addDisplayList("dinner_MB_prompt_A");
					game.displaylist.addDisplayList("dinner_MB_prompt_B");
					game.displaylist.addDisplayList("dinner_MB_prompt_C");
					game.displaylist.addDisplayList("dinner_MB_prompt_D");
					game.displaylist.runDisplayList(listStartAt);
					break;
				default:
					break;
			}
		}
		// ///////// ///////// ///////// ///////// ///////// ///////// 
		// ///////// DISPLAY LIST END ///////// ///////// ///////// 
		// ///////// ///////// ///////// ///////// ///////// ///////// 

		public int addModeScore(int points, double theDelay = 0d, bool canShowRecord = true)
		{
			int s = (int)(points * dinnerMux);
			modeTotalScore += s;
			if (modeTotalScore > modeTopScore)
			{
				if (!modeScoreBeatFlag)
				{
					if (canShowRecord)
					{
						game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
					}
					modeScoreBeatFlag = true;
					modeTopName = "YOU";
				}
				modeTopScore = modeTotalScore;
			}
			game.addScore(s, theDelay, false);
			return s;
		}

		/// <summary>
		/// Rebuilds the display only while the mode is running.
		/// </summary>
		public bool evt_resume_game()
		{
			if (modestarted)
			{
				update_display(-1);
			}
			return true;
		}

		public bool evt_update_all_displays()
		{
			if (modestarted)
			{
				update_display(-1);
			}
			return true;
		}

		/// <summary>
		/// Phases 1 and 2 share the course info screen; phase 3 uses the plate info screen.
		/// </summary>
		public bool evt_refresh_status_screen()  // CALLED FROM FLIPPER TIMER
		{
			switch (dinnerPhase)
			{
				case 1:
				case 2:
					updateDinnerInfoPhase1();
					break;
				case 3:
					updateDinnerInfoPhase2();
					break;
			}
			return true;
		}

		/// <summary>
		/// Adds time only outside multiball, since the course timer does not run in phase 3.
		/// </summary>
		public bool evt_addTimeToModes()
		{
			if (dinnerPhase != 3)
			{
				secondsCounter += 23;
				game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0, 8, "20 SECONDS ADDED", 640, 80, 4, 0.0d);
			}
			return true;
		}
	}
