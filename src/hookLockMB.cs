using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

public class hookLockMB : Mode {
	pinballController game;
	
	public bool modestarted = false;
	
	string player_name;
	mode_score modeScoreObject;
	string winStatusString;
	bool modeScoreBeatFlag = false;
	string modeTopName;
	long modeTopScore;
	public int modeTotalScore = 0;
	
	// used to display mode base score when hook lock is MB stacked
	public bool hookStackedMB = false;
	float MBmux = 1.0f;
	
	// flag to save count of jackpots
	public int jackpotNumberCollected = 0;
	
	// inherit from captive ball
	int startingBallMux = 1;
	
	int winMux;
	int jackpotShotTarget;
	int jackpotBaseValue = 250000;
	/// <summary>
	/// Position i in jackpotArrowIndex, jackpotValueMux, shotInUse and jackpotCount all refer to
	/// the same shot slot, so these arrays must stay the same length of 8 and in the same order.
	/// </summary>
	int[] jackpotArrowIndex = new int[] {0, 5, 8, 9, 11, 12, 2, 3};
	float[] jackpotValueMux = new float [] { 1.3f, 4f, 2 , 1, 1, 3, 1, 1.25f};
	bool[] shotInUse = new bool [8];
	int[] jackpotCount = new int [8];
	int jackpotsTotalPoints;
	int superJackpotsTotalPoints;
	
	int jackpotsCollectedPhase;
	int howManyJackpotsTotal;
	
	int jackpotsForSuperCount = 0;
	int jackpotsForSuperTarget = 3;
	bool superJackpotLit = false;
	
	// superDoor state vars
	int doorBonusBuild = 0;
	int doorTimerTicks = 0;
	int doorTimerTicktarget = 100; // one second countdown
	int doorSeconds = 0;
	int doorBonusPerSecond = 50000;
	int doorBaseValue = 300000;
	bool doorOpenForSuper = false;
	bool doorSuperGrace = false;
	
	int grinderBoostValue = 50000;
	bool grinderSuperActive;
	
	int freezerBoostValue = 100000;
	
	int staggerOnTicks = 20;
	int staggerOffTicks = 50;
	
	public hookLockMB(pinballController game) : base (game, 100, "hookLockMB", "game") {
		this.game = game;
		
		// ensure defaults are set from storage in case quickstart was used
		game.hookLockMode.storeDefaultMBvalues();
		
		//no Delay
		game.display.videoSplash("hook_MB_start", 100, 0, false, true);
		// wait for "pull" animation
		audioHelper.playSFX("hook_MB_start", -1, false, 1f, 0.5f, 1f);
		delaySystem.delay("pullstarter", Name, 0.25, delegate () {
			pullstarter();
			game.hookLockMode.blinkHookLights(game.arrowColorJackpot); 
		});
		
		// Base jackpot scales with locked balls, clamped to 1..3 so zero locks still pays the
		// 250000 base and more than three never exceeds 750000.
		int howManyLockedBalls = Mathf.Clamp(game.hookLockMode.lockedHookBalls, 1, 3);
		
		// This runs once at construction; the winMux scaling and the freezer boosts stack on top
		// of it later.
		jackpotBaseValue = jackpotBaseValue * howManyLockedBalls;
		
		hook_MB_stackCheck();
	}
	
	public void pullstarter () {
		lights.startChainsaw(10, false, new Color32());
		
		game.knockershakermode.shakeItBaby(400, 22);
		delaySystem.delay("startHookMB_stacked_PULL", Name, 0.5, delegate {
			game.knockershakermode.shakeItBaby(3500, 12);
		});
		
	}
	
	/* ==== TIMER LOGIC ==== */
	
	public override void mode_tick() {
		if (!modestarted) {return;}
		
		// count superDoor timer
		if (doorOpenForSuper) {
			// Pre-increment with == relies on doorTimerTicks being reset to 0 whenever the door
			// opens; with the default target of 100 ticks one second passes per rollover, and the
			// leatherface modifier doubles it.
			if(++doorTimerTicks == doorTimerTicktarget) {
				doorTimerTicks = 0;
				doorSeconds++;
				
				// door timeout
				if (doorSeconds == 6) {
					liteDoorSuperOff(true);
					
					audioHelper.playSFX("wrong_path", -1, false, 1f, 0.5f, 1f);
					game.display.videoSplash("door_timeout_MB", 100, 0, false, true);
					game.display.splashTextChunky("promptAAA", game.TCMoffwhite, game.TCMblack, 0f, 14, "DOOR TIMED OUT", 640, 360, 0, 0, 1999, "center", -5);
				} else {
					game.display.videoSplash("door_" + doorSeconds, 100, 0, false, true);
					// Seconds 1 to 5 show 5 down to 1 remaining, and the time bonus shown matches
					// the one paid on a scoop at that moment.
					int timeLeft = 6 - doorSeconds;
					game.display.splashTextChunky("promptSeconds", game.TCMoffwhite, game.TCMblack, 0f, 18, timeLeft.ToString(), 640, 180, 0, 0, 1999, "center", -5);
					game.display.splashTextChunky("promptAAA", game.TCMoffwhite, game.TCMblack, 0f, 14, "SHOOT THE DOOR", 640, 360, 2, 0, 1999, "center", -5);
					StringBuilder prompt = new StringBuilder("TIME BONUS: ");
					prompt.Append(game.convertScore( (6 - doorSeconds) * doorBonusPerSecond ));
					
					game.display.splashTextChunky("promptAAX", game.TCMyellow, game.TCMblack, 0f, 7, prompt.ToString(), 640, 520, 0, 0, 1999, "center", -5);
					
					StringBuilder prompt2 = new StringBuilder("DOOR VALUE: ");
					prompt2.Append(game.convertScore( doorBaseValue ));	
					if (doorBonusBuild > 0) {						
						prompt2.Append(" + ");
						prompt2.Append( game.convertScore( doorBonusBuild ) );
					}
					
					game.display.splashTextChunky("super_burst_for_countdown", game.TCMyellow, game.TCMblack, 0f, 7, prompt2.ToString(), 640, 620, 0, 0, 1999, "center", -5);
					
					// gasLights index 6-doorSeconds runs 5 down to 1 as seconds 1 to 5 pass,
					// turning one light off per second.
					pinAPI.led_disable(game.hookLockMode.gasLights[6-doorSeconds], 1);
					audioHelper.countdown(6-doorSeconds, 6);
				}
				delaySystem.delay("update_displaySLOTH", Name, 0.5, delegate () { update_display(); });
			}
		}
	}
	
	/* ==== UTILS ==== */
	
	public void hook_MB_stackCheck () {
		// clear any mode scoring messages
		game.basegamemode.changeScoreModifier(" ");
		
		// if player is in another mode, stack the MBstart - else play standalone
		if (game.logicMode.checkProgressState()) {
			applyModeModifiers();
			hook_MB_standalone_start_A();
		} else {
			game.callEvent("addTimeToModes", 0f);
			
			// The stacked start waits 3s so the current mode's display can take the added time
			// first.
			delaySystem.delay("startHookMB_stacked_start", Name, 3.0, delegate () { hook_MB_stack_start(); });
		}
	}
	
	public void applyModeModifiers() {
		jackpotShotTarget = 1;
	
		// how many wins for this player - incurs harder shots later'
		winMux = game.players[ game.getCurrentPlayer() -1 ].hookMBwins + 1; //increment because they have at least ons
		
		// check for a character select modifier
		
		switch(game.logicMode.getCharacter()) {
			case "hitchhiker" :
				game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "HITCHHIKER", 640, 540, 0, 0, 1999, "center", -5);
				game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "JACKPOTS LAST LONGER", 640, 630, 4, 0, 1999, "center", -5);
				game.basegamemode.changeScoreModifier("JACKPOTS LAST LONGER");
				// Each lit jackpot arrow must be hit jackpotShotTarget times before it clears;
				// here that becomes 1 + winMux, e.g. 3 hits with one prior win.
				jackpotShotTarget = jackpotShotTarget + winMux;
				break;
				
			case "grandpa" :
				game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "GRANDPA", 640, 540, 0, 0, 1999, "center", -5);
				game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "HARDER SHOTS - MULTIBALL SCORING +30%", 640, 630, 4, 0, 1999, "center", -5);
				game.basegamemode.changeScoreModifier("MULTIBALL SCORING +30% ");
				// Swaps shot slot 1 onto arrow 7 while its 4x multiplier stays, so this modifier
				// changes which arrow carries the largest jackpot.
				jackpotArrowIndex[1] = 7; // 300k jackpot becomes super jackpot
				MBmux = 1.3f;
				break;
				
			case "cook" :
				game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "THE COOK", 640, 540, 0, 0, 1999, "center", -5);
				game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "LONGER GRINDER TIME", 640, 630, 4, 0, 1999, "center", -5);
				game.basegamemode.changeScoreModifier("LONGER GRINDER TIME");
				staggerOnTicks = 15;
				staggerOffTicks = 70;
				break;

			case "leatherface" :
				game.display.splashTextChunky("MBBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "LEATHERFACE", 640, 540, 0, 0, 1999, "center", -5);
				game.display.splashTextChunky("MBBonusB", game.TCMyellow, game.TCMblack, 0f, 7, "SUPER DOOR OPEN LONGER", 640, 630, 4, 0, 1999, "center", -5);
				game.basegamemode.changeScoreModifier("SUPER DOOR OPEN LONGER");
				// Doubling the tick target makes each displayed second last twice as long; the
				// six-second count and the bonus per second are unchanged.
				doorTimerTicktarget = doorTimerTicktarget * 2;
				break;
		}
	}
	
	public void hook_MB_stack_start() {
		game.display.Text("Stacking Hook Lock MB on current mode");
		
		//sets indexer back to 0 / locks paint blockers
		game.hookLockMode.moveIndexer(0);
		modestarted = true;
		
		// set the lock indexer to show no locks needed
		game.hookLockMode.hookLockEnable = false;
		
		// Locked balls are released before lockedHookBalls is reset below; swapping the order
		// would release none.
		game.trough.lockedToActive(game.hookLockMode.lockedHookBalls, "HOOK MB STACKED");
		game.trough.multiballActive = true;
		
		//load the balls - start multiball - start dmd
		game.ballsavemode.startMBsave(game.standard_MBsave_time);
		addDeltaBalls();
		
		game.countSeconds = true;
		
		game.hookLockMode.lastLockedBallNumber = 0;
		game.hookLockMode.lockedHookBalls = 0;
		game.hookLockMode.isHookLockFull = false;
		
		game.trough.debugBallEvent("HOOK RELEASE MB STACKED");

		delaySystem.delay("resetLocks", Name,  1.0, delegate () {
			game.hookLockMode.hookLockPaused = false;
			game.hookLockMode.hookLockEnable = false;
			game.hookLockMode.lockLoading = 0;
			game.hookLockMode.moveIndexer(1);
			game.hookLockMode.clearHookLights123();
		});
		
		delaySystem.delay("resetLocksB", Name,  3.0, delegate () {
			game.hookLockMode.clearHookLights123();
		});
		
		game.callEvent("MBstackStarted");
		
		hookStackedMB = true;
	}
	
	// when a new ball enters the game mode 
	public bool evt_standalone_upgrade () {
		hook_MB_standalone_upgrade();
		return true;
	}
	
	/* ==== main begin == */
	
	public void hook_MB_standalone_start_A () {
		game.modesStartedThisGame++;
		game.game_audits.total_hook_multiballs_started.which++;
		
		player_name = "PLAYER " + game.getCurrentPlayer ().ToString();
		modeScoreObject = highscoreHandler.getModeScoreObject("HOOK MULTIBALL");
		(modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

		winStatusString = "TOTAL WINS: " + game.players[ game.getCurrentPlayer() -1 ].hookMBwins;

		game.display.Text("Starting STANDALONE Hook Lock MB");
		game.logicMode.giFlash(2, 255,  -1f, 255, false);
		
		modestarted = true;
		hookStackedMB = false;
		
		game.hookLockMode.captiveBallAdvanceSet("hookMBactive");
		game.hookLockMode.captiveBallHookAdvance( false );
		liteDoorSuperOff(false);
		
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		
		audioHelper.fadeStop();
		audioHelper.playMusicChannel("mb_3", 1.0f, 1f, true);
		
		
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		
		
		game.logicMode.pauseSelection();
		game.logicMode.progressDisable();
		game.logicMode.update_lamps();
		
		
		game.arrows[10].modeHandlerOff(true);
		
		// wait for "pull" animation
		delaySystem.delay("hook_MB_standalone_start_B", Name,  3.4, delegate () { hook_MB_standalone_start_B(); });
	}
	
	
	public void hook_MB_standalone_start_B () {
		game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
		update_display();

		
		// rot door
		game.doorMode.leatherfaceSpin(3, (Random.Range(0, 10) > 5 ) );
		
		game.logicMode.backglassPulse(1f);
		
		game.hookLockMode.hookLockEnable = false;
		//sets the indexer to desired switch adjusting LEDs and paint locks
		game.hookLockMode.moveIndexer( 0 );
		game.hookLockMode.lastLockedBallNumber = 0;
		
		game.trough.debugBallEvent("HOOK RELEASE MB");

		// another kick_out to restore leftOrbitSuppress false to after skillshot release
		// shoould not be a problem.. leftOrbit suppress will not be clear unless globel_sw_fire is called
		game.logicMode.leftOrbitSuppress = true;
		delaySystem.delay("leftOrbitSuppress_MB_0", Name, 4.0, delegate () {
			game.logicMode.leftOrbitSuppress = false;
			game.hookLockMode.clearHookLights123();
		});
		

		game.trough.lockedToActive(game.hookLockMode.lockedHookBalls, "HOOK MB");
		game.trough.multiballActive = true;

		//load the balls - start multiball - start dmd
		game.ballsavemode.startMBsave(game.standard_MBsave_time);
		addDeltaBalls();
		
		game.hookLockMode.lastLockedBallNumber = 0;
		
		game.hookLockMode.lockedHookBalls = 0;
		game.hookLockMode.isHookLockFull = false;
		
		game.countSeconds = true;

		delaySystem.delay("resetLocksA", Name,  5.0, delegate () {
			game.hookLockMode.ignoreHookSwitches = false;
		});
		
		delaySystem.delay("resetLocksB", Name,  1.0, delegate () {
			game.hookLockMode.hookLockPaused = true;
			game.hookLockMode.hookLockEnable = false;
			game.hookLockMode.lockLoading = 0;
			game.hookLockMode.moveIndexer(4);
			game.hookLockMode.clearHookLights123();
		});

		// existing mode pauses grinder - turn it back alive non-stacking
		game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
	
		game.doorMode.changeDoor("closed", true);
		pinAPI.led_disable("door_kill_square", 1);
		doorOpenForSuper = false;
		game.logicMode.giFade(5, 255,  -1f, 255, false);
		
		
		lights.apronFadeBetweenCross(game.arrowRed, game.arrowYellow, 2f);
		
		game.freezerMode.freezerSetPassThru(freezerMode.states.jackpotBuild);
		
		// take jackpot base value and mux it
		jackpotBaseValue = jackpotBaseValue * winMux;
		
		for (int i=0; i< 8; i++) {
			shotInUse[i] = false;
		}
		
		// Each prior win removes one lit jackpot per wave, floored at three: winMux 1 gives 5,
		// winMux 3 or more gives 3.
		howManyJackpotsTotal = 6 - winMux;
		if (howManyJackpotsTotal < 3) {
			howManyJackpotsTotal = 3;
		}
		
		delaySystem.delay("resetLocksC", Name,  3.0, delegate () {
			spawnNewJackpots();
		});
	}
	
	public void hook_MB_standalone_upgrade () {
		game.display.Text("Starting STANDALONE UPGRADE Hook Lock MB");
		game.modesStartedThisGame++;
		
		player_name = "PLAYER " + game.getCurrentPlayer ().ToString();
		modeScoreObject = highscoreHandler.getModeScoreObject("HOOK MULTIBALL");
		(modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

		winStatusString = "TOTAL WINS: " + game.players[ game.getCurrentPlayer() -1 ].hookMBwins;
		
		applyModeModifiers();
		
		hookStackedMB = false;
		
		//reset ball save
		game.ballsavemode.startMBsave(game.standard_MBsave_time);
		game.hookLockMode.captiveBallAdvanceSet("hookMBactive");
		game.hookLockMode.captiveBallHookAdvance( false );
		liteDoorSuperOff(false);
		
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		
		audioHelper.playMusicChannel("mb_3", 1.0f, 1f, true);
		
		game.logicMode.pauseSelection();
		game.logicMode.update_lamps();
		
		game.arrows[10].modeHandlerOff(true);
		
		// winMux count is based on the times won not including current win
		winMux = game.players[ game.getCurrentPlayer() -1 ].hookMBwins + 1; //increment because they have at least ons
		
		delaySystem.delay("update_displayUPGRADE", Name, 0.5, delegate () { update_display(); });
		
		game.countSeconds = true;
		// clear the only upper lightning flasher that might have been lit
		game.hookLockMode.clearHookLights123();
		game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
		game.doorMode.changeDoor("closed", true);
		pinAPI.led_disable("door_kill_square", 1);
		doorOpenForSuper = false;
		
		game.hookLockMode.hookLockPaused = true;
		game.hookLockMode.hookLockEnable = false;
		//sets the indexer to desired switch adjusting LEDs and paint locks
		game.hookLockMode.lockLoading = 0;
		game.hookLockMode.moveIndexer(4);

		game.logicMode.giFade(5, 255,  -1f, 255, false);
		game.freezerMode.freezerSetPassThru(freezerMode.states.jackpotBuild);
		
		// take jackpot base value and mux it
		jackpotBaseValue = jackpotBaseValue * winMux;
		
		for (int i=0; i< 8; i++) {
			shotInUse[i] = false;
		}
		
		howManyJackpotsTotal = 6 - winMux;
		if (howManyJackpotsTotal < 3) {
			howManyJackpotsTotal = 3;
		}
		spawnNewJackpots();
	}
	
	public void addDeltaBalls () {
		// in the event that the mode released ONLY the number needed to start this mb we dont need to add any extra
		if (game.hookLockMode.quickStartAddBallDelta > 0) {
			game.trough.addMultiballs(game.hookLockMode.quickStartAddBallDelta);
			game.hookLockMode.quickStartAddBallDelta = 0;
		}
	}
	
	public void spawnNewJackpots () {
		// randomly decides each jackpots chance of being spawned.
		
		jackpotsCollectedPhase = 0;
		// Resetting the super progress here means each wave needs its own jackpotsForSuperTarget
		// clears to light a super.
		jackpotsForSuperCount = 0;

		
		// now make a list of spot in use, but clear it and add then not in used to a list
		List<int> shots = new List<int>();
		for (int i=0; i< 8; i++) {
			if (!shotInUse[i]) {
				shots.Add(i);
				game.arrows[ jackpotArrowIndex[i]].modeHandlerOff(true);
			}
			// Hit counts are cleared for every slot, including ones still in use, so a surviving
			// super keeps no partial count.
			jackpotCount[i] = 0;
		}
		
		// instead of determining each chance - shuffle list with proper number of jackpots and build file
		int shotsCount = shots.Count;
		int jpSet = howManyJackpotsTotal;
		
		// built a boolean list of outcomes
		List<bool> willGet = new List<bool>();
		
		// build up list of jackpot chances in a shuffled list
		for (int i=0; i<shotsCount; i++) {
			if (jpSet > 0) {
				willGet.Add(true);
				jpSet -= 1;
			} else {
				willGet.Add(false);
			}
		}
		
		// shuffle it baby
		willGet.Shuffle();
		
		// cycle the shot shuffle list - if the bool chance represents a jackpot 
		for (int i=0; i<shotsCount; i++) {
			if (willGet[i]) {
				//cache the shot number
				int shotCache = shots[i];
				shotInUse[ shotCache ] = true;
				
				//arrow input selected is a lucky one, method to accept a ding and close it
				game.arrows[ jackpotArrowIndex[ shotCache ] ].modeHandler(game.arrowColorJackpot, "blinking", 2, delegate (int p, int q, int r) { collectJackpot(p); } , false, shotCache);
			}
		}
	}

	
	public void collectJackpot (int which) {
		// 250k x mux[n] - an array of values for the eight shots
		int jackValue = (int)(jackpotBaseValue * jackpotValueMux[ which ]);
		
		game.logicMode.giFlash(1, 255,  1.0f, -1, false);		
		if (!hookStackedMB) {
			game.logicMode.backglassBlink(1);
		}
		addModeScore(jackValue);
		jackpotNumberCollected++;
		
		game.display.videoSplash("bucketIncrease", 100, 0, false, true);
		audioHelper.playSFX("jackpot_SFX", -1, false, 1f, 0.5f, 1f);
		game.slingmode.jackpotSpeech(false);

		lights.blink (game.arrowRed, 1);

		// attempt to make things toggle between left and bottom
		game.toggleRot();
		
		game.display.splashTextChunky("jackpot", game.TCMoffwhite, game.TCMred, game.rotationToggle, 16, "JACKPOT", 640, 220, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText( new textAnimate(game, "jackpot", "chunky", 640, 220, 5, 100, "zoom", "single") , "splash").setScaleTime(0.2,true);
		
		
		game.display.splashTextChunky("jpValue", game.TCMred, game.TCMblack, game.rotationToggle, 20, game.convertScore(jackValue), 640, 420, 2, 0, 1999, "center", -5);

		// add a jackpot counter for this shot
		jackpotCount[which]++;
		
		
		// if ( jackpotCount[] is at target..
		if (jackpotCount[which] == jackpotShotTarget) {
			// turn off arrow
			game.arrows[ jackpotArrowIndex[which] ].modeHandlerOff(true);
			
			// count against the flag to indicate its clear
			shotInUse[which] = false;
			
			// deduct from the one target till done math
			jackpotsCollectedPhase++;
			
			// While a super is lit, cleared shots do not count toward the next super.
			if (!superJackpotLit) {	
				jackpotsForSuperCount++;
				if (jackpotsForSuperCount >= jackpotsForSuperTarget) {
					jackpotsForSuperCount = 0;
					game.display.splashTextChunky("jpSuper", game.TCMmagenta, game.TCMblack, 0, 10, "SUPER JACKPOT LIT", 640, 640, 2, 0, 1999, "center", -5);
				game.display.addAnimatedText( new textAnimate(game, "jpSuper", "chunky", 640, 640, 4, 4, "shake", "single") , "splash");

					// spawn a super jackpot into one arrow
					delaySystem.delay("jpSuperSpawn", Name, 1.25, delegate () {
						spawnRandomSuperJackpot();
					});
				} else {
					int toGo = jackpotsForSuperTarget - jackpotsForSuperCount;
					game.display.splashTextChunky("jpSuper", game.TCMyellow, game.TCMblack, 0, 10, "" + toGo + " MORE LITES SUPER", 640, 640, 0, 0, 1999, "center", -5);
				}
			} else {
				game.display.splashTextChunky("jpSuper", game.TCMred, game.TCMblack, 0, 10, "CLEAR ALL JACKPOTS", 640, 640, 0, 0, 1999, "center", -5);
			}
			
			game.display.Text("Jackpots cleared: " + jackpotsCollectedPhase.ToString() + "/" + howManyJackpotsTotal);
			
			// Only a wave fully cleared respawns; the 1.75s delay lets the jackpot splash finish
			// first.
			if ( jackpotsCollectedPhase == howManyJackpotsTotal) {
				// in the time between spawns - see if jackpots have been collected
				game.display.Text("SPAWNING NEW HOOK MB JACKPOTS...");
				delaySystem.delay("jpJackpotRespawn", Name, 1.75, delegate () {
					spawnNewJackpots();
				});
			}
			
			
			
		} else {
			// show how many to go
			int toGo = jackpotShotTarget - jackpotCount[which];
			StringBuilder prompt = new StringBuilder("GET ");
			prompt.Append(toGo.ToString());
			prompt.Append(" MORE THIS ARROW");
			game.display.splashTextChunky("jpLeft", game.TCMyellow, game.TCMblack, 0, 8, prompt.ToString(), 640, 640, 0, 0, 1999, "center", -5);
			game.display.addAnimatedText( new textAnimate(game, "jpLeft", "chunky", 640, 640, 3, 3, "shake", "single") , "splash");
		}
		
		delaySystem.delay("updateBG_stuffBUDCAT", Name, 0.5, delegate () { update_display(); } );
	}
	

	public void spawnRandomSuperJackpot () {
		
		superJackpotLit = true;
		// use the shots in use boolean 
		// create a list of open shots and select random one then spawn 5x jackpot
		// make a list of open shots
		
		List<int> shots = new List<int>();
		for (int i=0; i< 8; i++) {
			if (!shotInUse[i]) {
				shots.Add(i);
			}
		}
		
		// randomize winner
		shots.Shuffle();
		// Assumes at least one free slot; an empty list would throw here.
		int whichShot = shots[0];
		
		// compute the super jackpot value
		int jackValue = (int)(jackpotBaseValue * jackpotValueMux[ whichShot ]);
		// Super is five times the normal jackpot for the chosen slot, e.g. slot 1 at base 250000
		// gives 250000 * 4 * 5 = 5000000.
		jackValue = jackValue * 5;
		
		// mark as used to stop it from spawning elsewhere..
		shotInUse[whichShot] = true;
		// The trailing 1 is passed back as whichSuper so collectArrowSuper can tell the arrow
		// super from the grinder path.
		game.arrows[ jackpotArrowIndex[ whichShot ] ].modeHandler(game.arrowColorSuper, "blinking", 1, delegate (int p, int q, int r) { collectArrowSuper(p, q, r); } , true, whichShot, jackValue, 1);
		
		game.display.Text("Super jackpot spawns on slot: " + whichShot.ToString() + " for " + jackValue.ToString() + " points");
		
		delaySystem.delay("updateBG_stuffXYZ", Name, 0.5, delegate () { update_display(); } );
	}
	
	public void collectArrowSuper (int which, int value, int whichSuper = 0) {
		// Only the arrow super clears its lit flag and slot; other callers are treated as a
		// grinder super and dump the grinder.
		if (whichSuper == 1) {
			superJackpotLit = false;
			shotInUse[which] = false;
		} else {
			grinderSuperActive = true;
			if (game.logicMode.isGrinding) {
				game.logicMode.dumpGrinder(true);
			}
		}

		game.display.videoSplash("grinderSuperMB", 100, 0, false, true);
		audioHelper.playSFX("jackpot_super_SFX", -1, false, 1f, 0.5f, 1f);
		game.slingmode.jackpotSpeech(true);
		
		if (!hookStackedMB) {
			game.logicMode.backglassBlink(2);
		}
		
		game.toggleRot();
		lights.blink (game.arrowMagenta, 2);
		
		game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText( new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single") , "splash").setScaleTime(0.2,true);
		game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(value), 640, 470, 2, 0, 1999, "center", -5);
		
		addModeScore(value);
		superJackpotsTotalPoints += value;
		jackpotNumberCollected++;
		
		// clear all the jackpots and super
		for (int i=0; i< 8; i++) {
			game.arrows[ jackpotArrowIndex[i] ].modeHandlerOff(true);
			shotInUse[i] = false;
			
		}
		
		delaySystem.delay("updateBG_stuffABC", Name, 1.5, delegate () { 
			spawnNewJackpots();
			update_display();} );
		
	}
	
	
	public void collectGrinderSuper (int value) {
		grinderSuperActive = true;
		if (game.logicMode.isGrinding) {
			game.logicMode.dumpGrinder(true);
		}
		
		game.display.videoSplash("grinderSuperMB", 100, 0, false, true);
		audioHelper.playSFX("jackpot_super_SFX", -1, false, 1f, 0.5f, 1f);
		game.slingmode.jackpotSpeech(true);
		
		game.toggleRot();
		lights.blink (game.arrowGreen, 2);
				
		game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
		game.display.addAnimatedText( new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single") , "splash").setScaleTime(0.2,true);
		game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(value), 640, 470, 2, 0, 1999, "center", -5);
		
		addModeScore(value);
		superJackpotsTotalPoints += value;
		jackpotNumberCollected++;
		
		delaySystem.delay("updateBG_stuffABC", Name, 0.5, delegate () { update_display(); } );
	}
	

	public bool evt_freezePassThroughHookMB () {
		// score each hit of freezer top lane and build this mb jackpot base value
		addModeScore(75000);
		// Freezer hits raise the base permanently for the rest of this mode, lifting every later
		// jackpot and super.
		jackpotBaseValue = jackpotBaseValue + freezerBoostValue;
		
		// put up a banner
		game.display.videoSplash("right_orbit_MB_prompt", 100, 0, false, true);
		audioHelper.playSFX("jackpot_build_SFX", -1, false, 1f, 0.5f, 1f);
		
		
		game.display.splashTextChunky("jackpotA", game.TCMoffwhite, game.TCMred, 0f, 10, "NEW JACKPOT BASE VALUE", 640, 260, 0, 0, 1999, "center", -5);
		game.display.splashTextChunky("jpValueB", game.TCMred, game.TCMblack, 0f, 15, game.convertScore(jackpotBaseValue), 640, 460, 2, 0, 1999, "center", -5);
		
		game.display.addAnimatedText( new textAnimate(game, "jpValueB", "chunky", 640, 460, 2, 2, "shake", "single") , "splash");
		
		if (!hookStackedMB) {
			game.logicMode.backglassFlash(0.5);
		}
		
		return true;
	}
	
	
	
	public bool evt_grindDiverted() {
		// Stacked runs skip the grinder, captive and door features; those paths are standalone
		// only.
		if (hookStackedMB || !modestarted) { return true;}
		
		
		// Each divert adds the current jackpot base, so boosts grow with freezer builds; the arrow
		// then pays 100000 above that.
		grinderBoostValue += jackpotBaseValue;
		
		game.display.videoSplash("grinderDivertedMB", 100, 0, false, true);
		StringBuilder prompt = new StringBuilder("GRINDER BOOST: ");
		prompt.Append(game.convertScore( grinderBoostValue ));
		game.display.splashTextChunky("promptDEAD", game.TCMyellow, game.TCMblack, 0f, 8, prompt.ToString(), 640, 80, 0, 0, 1999, "center", -5);
		game.display.splashTextChunky("promptBEEF", game.TCMgreen, game.TCMblack, 0f, 14, "GRINDER LOCKED", 640, 580, 4, 0, 1999, "center", -5);
		game.display.addAnimatedText( new textAnimate(game, "promptBEEF", "chunky", 640, 580, 4, 4, "shake", "single") , "splash");

		if (!hookStackedMB) {
			game.logicMode.backglassBlink(1);
		}
		
		game.arrows[1].modeHandler(game.arrowColorSuper, "blinking", 1, delegate (int p, int q, int r) { collectGrinderSuper(p); } , true, 100000 + grinderBoostValue);
		
		grinderSuperActive = false;
		
		delaySystem.delay("updateBG_stuff", Name, 0.5, delegate () { update_display(); } );
		return true;
	}
	
	
	public bool evt_grindExit () {
		// always turn off the grinder lock arrow
		if (hookStackedMB || !modestarted) { return true;}

		game.arrows[1].modeHandlerOff(true);		
		
		if (!grinderSuperActive) {
			// else force update the background to specific mode
			delaySystem.delay("updateBG_stuff", Name, 0.5, delegate () { update_display(); } );
		}
		
		grinderSuperActive = false;
		
		// Re-arms the grinder only while more than one ball is active.
		if (modestarted && game.trough.activeBalls > 1) {
			game.logicMode.grinderEnableStagger(5, staggerOnTicks, staggerOffTicks, true, game.arrowColorLock);
			
			delaySystem.delay("updateBG_stuffABCXYZ", Name, 0.5, delegate () { update_display(); } );
		}
		
		return true;
	}
	
	public bool evt_hookMBcaptiveHit() {
		if (hookStackedMB || !modestarted) { return true;}
		
		if (!doorOpenForSuper) {
			liteDoorSuper();
			game.logicMode.backglassBlink(0.7);
		} else {
			game.logicMode.backglassFlash(0.5);
			// increase the value of the super capture
			doorBonusBuild = doorBonusBuild + 100000;
			StringBuilder prompt = new StringBuilder("DOOR VALUE: ");
			prompt.Append(game.convertScore( doorBaseValue ));
			prompt.Append(" + ");
			prompt.Append(game.convertScore( doorBonusBuild ));
			game.display.update_chunky_text("super_burst_for_countdown", prompt.ToString());
			
			audioHelper.playSFX("superDoorBuild", -1, false, 1f, 0.5f, 1f);
			superGasFlash(1);
			delaySystem.delay("superGasFlashM", Name, 1.0, delegate () {
				superGasFlash(2);
			});
		}
		
		return true;
	}
	
	
	/* super jackpot door mechanic codes */
	
	public void liteDoorSuper () {
		game.doorMode.changeDoor("open", true);
		pinAPI.blinkLight("door_kill_square", game.arrowColorJackpot, 2, 1);
		game.arrows[10].modeSet(this, game.arrowColorJackpot, "blinking", 1, false, false);

		audioHelper.playSFX("superDoorOpen", -1, false, 1f, 0.5f, 1f);
		doorSeconds = 0;
		doorTimerTicks = 0;
		doorOpenForSuper = true;
		superGasFlash(2);
		
		audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
	}
	
	public void liteDoorSuperOff(bool gracePeriod = false) {
		if (gracePeriod && doorOpenForSuper) {
			// this will give 1 second extra to collet it without resetting the value if its total
			doorSuperGrace = true;
			// During the grace second the door is closed but evt_mode_door_scoop still pays
			// because doorSuperGrace is true; the build is only cleared when the second ends, so a
			// late shot keeps it.
			delaySystem.delay("gracePeriodDoorSuper", Name, 1.0, delegate () {
				doorSuperGrace = false;
				doorBonusBuild = 0;
			});
		} else {
			doorBonusBuild = 0;
		}
		doorOpenForSuper = false;
		// -1 is the closed-door marker; a later superGasFlash then computes min_bulb as 7, which
		// the loop never reaches, so all five gas lights are used.
		doorSeconds = -1;
		
		game.doorMode.changeDoor("closed", true);
		pinAPI.led_disable("door_kill_square", 1);
		game.arrows[10].modeOff();
		for (int i = 1; i < 6; i++) {
			pinAPI.pulseLight(game.hookLockMode.gasLights[ i ], game.arrowColorJackpot, 1);
		}
		game.arrows[10].modeOff();
	}
	
	public void superGasFlash (int type) {
		// override timer to clip what was supposed to be led off then burst again - time is the remainder lights
		int min_bulb = 6 - doorSeconds;
		
		for (int i= 1; i<6; i++) {
			if (i == min_bulb) {
				break;
			}
			
			switch(type) {
				case 1 :
					pinAPI.blinkLight(game.hookLockMode.gasLights[i], game.arrowColorModeActive, 1, 1);
					break;
					
				case 2 :
					pinAPI.pulseLight(game.hookLockMode.gasLights[ i ], game.arrowColorModeActive, 1);
					break;
			}
		}
	}
	
	/* door success generated a jackpot for door opening calc amount and add */
	public bool evt_mode_door_scoop() {
		if (hookStackedMB || !modestarted) { return true;}
		
		// if door is open for super as lets award it
		if (doorOpenForSuper || doorSuperGrace) {
			doorOpenForSuper = false;
			
			jackpotNumberCollected++;
			
			delaySystem.cancel_delayed("superGasFlashM", Name);
			
			// Door payout is base plus remaining seconds times the per-second bonus plus captive
			// build. First open at second 2 with one captive hit: 300000 + 4 * 50000 + 100000 =
			// 600000. The grace path enters with doorSeconds at -1, so remaining counts as 7
			// seconds before the value is doubled.
			int doorJackpotValue = doorBaseValue + ( (6-doorSeconds) * doorBonusPerSecond) + doorBonusBuild;
			doorBonusBuild = 0;
			
			// increment base value of door for next time.. 
			doorBaseValue = doorBaseValue + 50000;
			
			// increment time seconds
			doorBonusPerSecond = doorBonusPerSecond + 5000;
			
			game.display.videoSplash("doorReleased", 100, 0, false, true);
			audioHelper.playSFX("jackpot_super_SFX", -1, false, 1f, 0.5f, 1f);
			game.slingmode.jackpotSpeech(false);
			
			game.toggleRot();
			
			if (!hookStackedMB) {
				game.logicMode.backglassBlink(2);
			}
			
			game.display.splashTextChunky("jackpot", game.TCMmagenta, game.TCMblack, game.rotationToggle, 16, "DOOR JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
			game.display.addAnimatedText( new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single") , "splash").setScaleTime(0.2,true);
			game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(doorJackpotValue), 640, 470, 2, 0, 1999, "center", -5);
				
			if (doorSuperGrace) {
				game.display.splashTextChunky("promptDEADBEEF", game.TCMoffwhite, game.TCMblack, 0f, 8, "NICK OF TIME BONUS!", 640, 80, 2, 0, 1999, "center", -5);
				// The doubling happens after the value splash has already shown the undoubled
				// amount; only the scored and totalled value is doubled.
				doorJackpotValue = doorJackpotValue * 2;
				doorSuperGrace = false;
			}
			
			// Called without a grace period so doorBonusBuild is cleared right away; it must run
			// after the doorSuperGrace check above, since it does not touch that flag.
			liteDoorSuperOff();
			
			addModeScore(doorJackpotValue);
			jackpotsTotalPoints += doorJackpotValue;
			
			game.doorMode.leatherfaceSpin(2, (Random.Range(0, 10) > 5 ) );
			
			delaySystem.delay("update_displayBIRD", Name, 0.5, delegate () {
				update_display();
			});
		}
		
		return true;
	}
	
	public void sendModeTotals (string modeStatus = "MODE COMPLETE") {
		game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "JACKPOTS", game.convertScore( jackpotsTotalPoints ), modeStatus);
		game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "SUPER JACKPOTS", game.convertScore(superJackpotsTotalPoints), modeStatus);
		game.showTotalsMode.addModeTotal("HOOK MULTIBALL", "MODE TOTAL", game.convertScore( modeTotalScore ), modeStatus);
	}
	
	// how to exit..
	public void endHookMBmode () {
		// top scores control
		if (modeScoreBeatFlag) {
			highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
		}
		
		// restore the SFZ slot to default
		game.freezerMode.freezerSetPassThru(freezerMode.states.pam);
		
		game.logicMode.giBinaryControl (true);
		if (!hookStackedMB) {
			game.logicMode.backglass(true);
		}
		game.hookLockMode.captiveBallHookAdvance( true );
		
		game.freezerMode.targetAltControl(false);
		audioHelper.fadeAmbienceChannelOut(1.0f);
		
		game.logicMode.apronGI(true);
		
		// Cancels every pending delay of this mode, so late door or respawn callbacks cannot run
		// after teardown.
		delaySystem.cancel_delayed_mode(Name);
		delaySystem.cancel_delayed_mode("music");
		
		// ensure that modes cleanly exit leaving things how they were
		game.hookLockMode.suppressLockPaint = false;

		// remove special display elements
		lightShowManager.stop_all();
		
		audioHelper.playMusicChannel("woods_ramp_3", 0.25f, 1f, false);
		
		game.freezerMode.disable_freezer_lock();
		
		
		// leatherface door deal
		pinAPI.led_disable("door_kill_square", 1);
		
		game.hookLockMode.storeDefaultMBvalues();
		game.hookLockMode.nextLock = 1;
		game.hookLockMode.resetHookLock(true, true);
		game.hookLockMode.scheduleHookLockCheck();
		
		game.display.clearArrowsLCD();
		
		game.displaylist.clearDisplayList();

		// clear arrows and settings
		for (int i = 0; i < 23; i++) {
			game.arrows[i].modeHandlerOff(true);
		}
		
		game.hookLockMode.clearHookLights123();

		// just in case
		lightShowManager.stop_all();

		game.logicMode.combo_settings(true, true); // rotling arrow state after mode restore
		
		// tell the door 
		game.doorMode.doorScoopAutoKick = true;

		if (!game.logicMode.isGrinding) {
			game.logicMode.grinderDisable(true);
		} else {
			game.logicMode.dumpGrinder(true);
		}

		if (!game.tiltmode.tilted) {
			game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		}
		
		// turn in progrssion arrows back on
		game.logicMode.defaultComboTimers();
		
		game.logicMode.unpauseSelection();
		game.logicMode.progressEnable();
		game.hookLockMode.update_lamps();
		game.logicMode.update_lamps();
		
		// Cleared before termination so tick and event handlers exit early if still called.
		modestarted = false;
		
		game.addToTerminateList(Name, this);
	}
	
	public bool modeWasWon () {
		if (game.tiltmode.tilted) {
			return false;
		}
		
		// Any single jackpot, super or door counts as a win.
		if (jackpotNumberCollected > 0) {			
			game.game_audits.total_hook_multiballs_completed.which++;
			
			game.logicMode.modeCompletedCheck(false);
			
			// store your win
			game.players[ game.getCurrentPlayer() - 1 ].hookMBwins++;
			
			// increment the player progress data object
			game.players[ game.getCurrentPlayer() - 1 ].hookLockSpotPlayer = game.players[ game.getCurrentPlayer() - 1 ].hookLockSpotPlayer - 1;
			if ( game.players[ game.getCurrentPlayer() - 1 ].hookLockSpotPlayer < 0 ) {
				game.players[ game.getCurrentPlayer() - 1 ].hookLockSpotPlayer = 0;
			}
			return true;
		} else {
			return false;
		}
	}
	
	
	public void checkWinCondition () {
		// mode complete AND bg is up vs. still playing
		if (modeWasWon()) {
			sendModeTotals("MODE COMPLETE");
			game.showTotalsMode.runModeTotals(false);
			
			endHookMBmode();
			return;
		}
		
		// mode did not win - just end
		if (!game.tiltmode.tilted) {
			sendModeTotals("MODE COMPLETE");
			game.showTotalsMode.runModeTotals(false);
		}
		endHookMBmode();
	}

	public bool evt_MBdecrement () {
		return true;
	}
	
	public bool evt_MBover () {
		// A stacked run ends silently: no totals, win count or record, only the lock reset.
		if (hookStackedMB) {
			// tell the lock its no longer using MB
			game.hookLockMode.resetHookLock(true, true);
			
			// kill this mode silently
			modestarted = false;	
			game.addToTerminateList(Name, this);
		} else {	
			checkWinCondition();
		}
		return true;
	}
	
	public bool evt_tilt () {
		// Tilting ends the mode unless it is a stacked run that has already stopped.
		if (!hookStackedMB || modestarted) {
			checkWinCondition();
		}
		return true;
	}
	
	public void makePromptMessage(string message, Color32 color, int size, bool animate = false, int blinkTime = 0) {
		game.display.killAnimatedTextBase();
		
		game.display.remove_text_by_name("MBpromptBarText", true);
		
		// four lines - last line is 177 - blank lines add 45 per line
		game.display.baseTextFlat("MBpromptBarText", color, -5, 0f, size, message, 640, 177, blinkTime, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
		
		if (animate) {
			game.display.addAnimatedText( new textAnimate(game, "MBpromptBarText", "flat", 640, 177, 630, 650, "hori", "single"), "base");
		}
	}
	
	public void drawLockArrow () {
		if (game.freezerMode.isFreezerLockLit()) {
			game.display.arrowLCD("greenArrow", 1213, 207, -23, 4, 0, 50, "blackArrow");
			game.display.baseTextChunky("HOOK_LOCKLIT", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, "LOCK LIT", 1120, 300, 0, "TCM_1", "center", 0f);
		}
	}
	
	public void update_display () {
		// A stacked run leaves the display to the mode it is stacked on.
		if (hookStackedMB) { return;}
		game.displayUpdateTimeCheck();

		// 1 set our side standard things..
		game.display.clearArrowsLCD();

		// install the base video
		game.display.videoBase("hook_MB_paper");

		// left lower arrow
		if (game.logicMode.isGrinding) {
			game.display.arrowLCD("magentaArrow", 67, 295, 16, 4, 0, 50, "blackArrow");
			game.display.baseTextChunky("GRINDER", game.TCMmagenta, game.TCMblack, -10, 0f, 5, "SUPER", 170, 370, 4, "TCM_1", "center", 0f);
			game.display.baseTextChunky("GRINDER_LANELIT", game.TCMmagenta, game.TCMblack, -10, 0f, 5, "JACKPOT LIT", 170, 420, 4, "TCM_1", "center", 0f);
		} else {
			game.display.arrowLCD("greenArrow", 67, 295, 16, 4, 0, 50, "blackArrow");
			game.display.baseTextChunky("GRINDER", game.TCMoffwhite, game.TCMblack, -10, 0f, 5, "GRINDER", 160, 370, 0, "TCM_1", "center", 0f);
			game.display.baseTextChunky("GRINDER_LANELIT", game.TCMoffwhite, game.TCMblack, -10, 0f, 5, "LANE LIT", 160, 420, 0, "TCM_1", "center", 0f);
		}
		

		
		// gloabal collect shit
		
		game.display.baseTextChunky("collectshit", game.TCMred, game.TCMblack, -10, 0f, 9, "COLLECT RED JACKPOTS", 640, 75, 0, "TCM_1", "center", 0f);
		game.display.addAnimatedText( new textAnimate(game, "collectshit", "chunky", 640, 75, 3, 3, "shake", "single") , "base");
		
		StringBuilder prompt = new StringBuilder("BASE VALUE: ");
		prompt.Append(jackpotBaseValue.ToString());
		game.display.baseTextChunky("jackpotValue", game.TCMyellow, game.TCMblack, -10, 0f, 6, prompt.ToString(), 640, 160, 0, "TCM_1", "center", 0f);
		game.display.addAnimatedText( new textAnimate(game, "jackpotValue", "chunky", 635, 160, 645, 160, "hori", "single") , "base");
		
		if (!superJackpotLit) {
			int toGo = jackpotsForSuperTarget - jackpotsForSuperCount;
			game.display.baseTextChunky("superProgress", game.TCMyellow, game.TCMblack, -10, 0f, 7, "" + toGo + " MORE LITES SUPER", 640, 257, 0, "TCM_1", "center", 0f);
		} else {
			game.display.baseTextChunky("superProgress", game.TCMmagenta, game.TCMblack, -10, 0f, 9, "SUPER IS LIT", 640, 257, 4, "TCM_1", "center", 0f);
			game.display.addAnimatedText( new textAnimate(game, "superProgress", "chunky", 630, 257, 4, 4, "shake", "single") , "base");
		}
		
		int center = 640;
		
		if (!doorOpenForSuper) {
			game.display.baseTextChunky("doorPrompt1", game.TCMoffwhite, game.TCMblack, -10, 0f, 6, "CAPTIVE BALL", center, 415, 0, "TCM_1", "center", 0f);
			game.display.baseTextChunky("doorPrompt2", game.TCMoffwhite, game.TCMblack, -10, 0f, 8, "OPENS DOOR", center, 490, 0, "TCM_1", "center", 0f);
			
			game.display.baseImage("silverBall", center + 220, 383, -5, 0, 0, 65535, 6);
			game.display.baseImage("blackBall", center + 220, 383, -4, 0, 0, 65535);
		}
		
		game.display.arrowLCD("yellowArrow", 1200, 421, -63, 4, 0, 50, "blackArrow");
		game.display.baseTextChunky("FREEZER", game.TCMlightBlue, game.TCMblack, -10, 0f, 5, "FREEZER", 1040, 450, 0, "TCM_1", "center", 0f);
		game.display.baseTextChunky("FREEZER_LOCKLIT", game.TCMyellow, game.TCMblack, -10, 0f, 5, "BUILDS VALUE", 1040, 500, 0, "TCM_1", "center", 0f);
		
		
		game.basegamemode.draw_base_scores();
	}
	
	public int addModeScore(int points, double theDelay = 0) {
		// MBmux applies to every score added through here, so all totals already include the
		// modifier.
		int pointsCalc = (int)(points * MBmux);
		
		modeTotalScore += pointsCalc;
		
		// Only a standalone run can set or beat the mode record; modeTopScore is raised with the
		// total so later calls compare against the new best, and the banner fires once per run
		// because of modeScoreBeatFlag.
		if (!hookStackedMB && modeTotalScore > modeTopScore) {
			//(top_name, top_score, who_name, who_score)
			if (!modeScoreBeatFlag) {				
				game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
				modeScoreBeatFlag = true;
				modeTopName = "YOU";
			}
			modeTopScore = modeTotalScore;
		}
		
		game.addScore (pointsCalc, theDelay, false);
		return pointsCalc;
	}
	
	
	/* EVENT RESPONSES */

	public bool evt_resume_game () {
		//check to see if this game mode is running vs pseudo mode
		if (modestarted && !hookStackedMB) {
			update_display();
		}
		return true;
	}
	
	public bool evt_update_all_displays() {
		if (modestarted && !hookStackedMB) {
			update_display();
		}
		return true;
	}
}
