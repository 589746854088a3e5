/*
 * Runs a two-phase timed pinball mode. In phase 1 the player chains combos on nine arrows before a
 * per-second countdown runs out; each combo resets the clock and adds progress until findTarget is
 * reached, and then phase 2 begins. In phase 2, nine yellow shots build a freezer jackpot value
 * and light the freezer lock. Each locked ball pays that jackpot, and after jerryWins+2 jackpots
 * jerryKilled ends the mode. A timer expiry, the door scoop after a release, tilt or ball end all
 * go through checkWinCondition or evt_ball_ending to endJerryMode, and the mode counts as won when
 * at least one freezer jackpot was made.
 */
using System;
using System.Text;

public class jerryMode : Mode {

	/// <summary>
	/// Starts the mode right away. It pauses hook lock, progress and selection, clears arrows 0 to
	/// 13 and closes the door, then runs jerryPhase1Start, all before the constructor returns.
	/// </summary>
	public jerryMode(pinballController game) : base(game, 100, "jerryMode", "game") {
		game.modesStartedThisGame++;
		player_name = "PLAYER " + Convert.ToString(game.getCurrentPlayer());
		modeScoreObject = highscoreHandler.getModeScoreObject("JERRY");
		(modeTopName,modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
		winStatusString = "TOTAL WINS: " + game.logicMode.jerryWins;
		// jerryActive is 1 while the mode runs with no jackpot yet, becomes 2 after the first
		// freezer jackpot, and is set to 0 in endJerryMode.
		game.logicMode.jerryActive = 1;
		this.game = game;
		modestarted = true;
		game.logicMode.combo_settings(false,true);
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		audioHelper.fadeStop();
		game.logicMode.killAllCombos();
		modeTotalScore = 0;
		game.hookLockMode.hookLockPause(true);
		game.logicMode.progressDisable();
		game.logicMode.pauseSelection();
		for (int i = 0; i < 14; ++i) {
			this.game.arrows[i].modeOff();
		}
		this.game.doorMode.changeDoor("close", true);
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		this.game.logicMode.update_lamps();
		update_lamps();
		// deadDecPerSec is computed by integer division before it is stored as a float; for
		// example, a 30-second start gives 200/30 = 6 per counted second.
		secondsStart = game.calculateSeconds(45,game.logicMode.jerryWins,5,30);
		deadDecPerSec = 200/secondsStart;
		UnityEngine.Color32 col = new UnityEngine.Color32(200,200,0,0);
		game.logicMode.setModeColor(col,true);
		game.logicMode.apronGI(true);
		// The deadbar starts at this colour, and mode_tick later dims it from deadLevel 255 by
		// deadDecPerSec each second.
		lights.deadbarFadeTo(col,2);
		jerryPhase1Start();
		// The four voice lines are shuffled once here; jerrySpeaks walks through them and
		// reshuffles after the fourth.
		jerryDialog.Add("jerry_random_0");
		jerryDialog.Add("jerry_random_1");
		jerryDialog.Add("jerry_random_2");
		jerryDialog.Add("jerry_random_3");
		jerryDialogIndex = 0;
		jerryDialog.Shuffle();
	}

	/// <summary>
	/// Rebuilds the status screen for phase 1 with the current mode total and the record holder,
	/// where parseCurrentPlayer receives this player's label and the top name.
	/// </summary>
	public void updateJerryInfoPhase1() {
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(0, "CHAIN TEAL COMBOS", 2);
		game.statusmode.addInfoDetail(1, "TO LOCATE HOUSE", 2);
		game.statusmode.addInfoDetail(3, "MODE SCORE:",game.convertScore(modeTotalScore));
		game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name,modeTopName), game.convertScore(modeTopScore));
	}

	/// <summary>
	/// Same layout as the phase 1 screen, but with the phase 2 freezer instructions.
	/// </summary>
	public void updateJerryInfoPhase2() {
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(0, "YELLOW SHOTS BUILD", 2);
		game.statusmode.addInfoDetail(1, "FREEZER VALUE", 2);
		game.statusmode.addInfoDetail(2, "SHOOT FREEZER WHEN LIT", 2);
		game.statusmode.addInfoDetail(3, "MODE SCORE:",game.convertScore(modeTotalScore));
		game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name,modeTopName), game.convertScore(modeTopScore));
	}


	/// <summary>
	/// Fifty ticks make one counted second, and ticks count only while timerActive,
	/// game.countSeconds and flipperAllowCounter are all true. The mode ends when secondsCounter
	/// falls to -1, so a 30-second start shows 29 down to 0 and ends one second after 0 is shown.
	/// </summary>
	public override void mode_tick() {
		if (timerActive && game.countSeconds && game.flipperAllowCounter) {
			secondsTick++;
			if (secondsTick == 50) {
				secondsTick = 0;
				secondsCounter--;
				if (secondsCounter == -1) {
					checkWinCondition();
				} else {
					audioHelper.countdown(secondsCounter,10);
					updateTimerText();
					// deadLevel is clamped at 0 before the byte cast so the colour never wraps;
					// with 6 per second over 30 seconds it falls from 255 to 75.
					deadLevel -= deadDecPerSec;
					if (deadLevel < 0) {
						deadLevel = 0;
					}
					// Putting the same level in red and green gives a yellow that dims as time
					// runs down.
					lights.deadbarOn(new UnityEngine.Color32((byte)deadLevel,(byte)deadLevel,0,0));
					lights.apronOn(new UnityEngine.Color32((byte)deadLevel,(byte)deadLevel,0,0));
				}
			}
		}
	}

	/// <summary>
	/// Plays a ramp on the ambience channel, drops music to the mix level, and after howLong
	/// seconds fades the ambience out and brings music back to full.
	/// </summary>
	public void musicRamp(string rampToWhat, double howLong) {
		audioHelper.playAmbienceChannel(rampToWhat);
		audioHelper.fadeMusicChannelTo(game.musicMixLevel,1);
		delaySystem.delay("resumeJerryMusic", this.Name, howLong, () => {
			audioHelper.fadeAmbienceChannelOut(1);
			audioHelper.fadeMusicChannelTo(1,1);
		});
	}

	/// <summary>
	/// Resets phase 1 state. The timer stays off until the 6.75-second splash delay sets
	/// timerActive and draws the display.
	/// </summary>
	public void jerryPhase1Start() {
		doWhat = "START";
		game.combomode.comboSFX = false;
		jerryPhase = 1;
		timerActive = false;
		rgbMode.setFade("topper",3,true,game.kitOff,game.kitRed);
		rgbMode.setFade("speakers",3,false,game.kitOff,game.kitRed);
		game.display.videoSplash("jerryStart",100,0.25);
		audioHelper.playSFX("jerryModeStart");
		// Leatherface bonus: mux is 0.1 per leatherfaceWins plus one. With 2 wins, mux is 0.3,
		// leatherMux is 1.3 and the text shows 30%. addModeScore applies leatherMux to every
		// award.
		if (game.logicMode.getCharacter() == "leatherface") {
			float mux = (0.1f*((float)game.logicMode.leatherfaceWins+1));
			leatherMux = 1+mux;
			int muxInt = (int)(mux*100);
			game.display.splashTextChunky("LFBonusA",
				game.TCMyellow,
				game.TCMblack,
				0,8,"LEATHERFACE",
				640,540,0,3,1999,"center");
			StringBuilder sb = new StringBuilder(muxInt.ToString());
			sb.Append("%");
			game.display.splashTextChunky("LFBonusB",
				game.TCMyellow,
				game.TCMblack,
				0,8,"CHARACTER BONUS: + "+sb.ToString(),
				640,630,4,3,1999,"center");
			game.basegamemode.changeScoreModifier("LEATHERFACE BONUS "+sb.ToString());
		}
		delaySystem.delay("startSplashWait",this.Name,6.75,() => {
			game.combomode.showTopModeScoreSlice(modeScoreObject.modeName,modeTopName,modeTopScore);
			update_display();
			timerActive = true;
			rgbMode.runShow(36,true,false,true,true);
			rgbMode.setFade("topper",5,true,game.kitRed,game.kitYellow);
		});
		game.doorMode.rearScoopTimer(7,true,true,true,true);
		game.doorMode.changeDoor("closed", true);
		// Combos needed are jerryWins+3 minus any speed booster, so 0 wins with one booster needs
		// 2. lightDecPer is integer division; 100/3 gives 33.
		findTarget = game.logicMode.jerryWins+3-game.logicMode.modSpeedBooster;
		lightDecPer = 100/findTarget;
		lightTemp = 100;
		secondsTick = 0;
		secondsCounter = secondsStart;
		lightComboArrows(true);
		update_lamps();
		audioHelper.playMusicChannel("jerry_env_m",1f,1f,true);
		delaySystem.delay("jerryRamp1", this.Name, 6, () => {
			musicRamp("jerry_ramp_1", 14);
		});
		// Sets the combo window to 1.5 times the base window plus any modifier, truncated to an
		// int.
		int comboWin = (int)((game.comboSingleTimerStart+game.logicMode.modComboWindow)*1.5);
		game.logicMode.setComboTimerDefault(comboWin);
		game.logicMode.backglassPercentage(lightTemp);
	}

	/// <summary>
	/// Switches to phase 2. It darkens the combo arrows and stops and resets the timer.
	/// startTimerFlag lets evt_splashVideoEnded restart the clock once the house-found video ends,
	/// and the build shots appear after 3 seconds.
	/// </summary>
	public void jerryPhase2Start() {
		game.combomode.comboSFX = true;
		jerryPhase = 2;
		lightComboArrows(false);
		game.doorMode.changeDoor("close", true);
		game.logicMode.combo_settings(false,false);
		game.display.videoSplash("jerryHouseFound",100);
		game.display.splashTextChunky("jerryHouseFound",
			game.TCMoffwhite,
			game.TCMblack,
			0,20,"HOUSE FOUND",
			640,500,0,0,1999,"center");
		game.display.addAnimatedText(new textAnimate(game,"jerryHouseFound", "chunky",640,500,5,5, "shake", "single"), "splash");
		audioHelper.speechRange("jerry_home_",4);
		timerActive = false;
		secondsCounter = secondsStart;
		startTimerFlag = true;
		delaySystem.delay("startSplashWait2",this.Name,4,() => {
			update_display();
		});
		delaySystem.delay("startSplashWait3",this.Name,3,() => {
			spawnFreezerBuildShots();
		});
		delaySystem.delay("jerryRamp1", this.Name, 4, () => {
			musicRamp("jerry_ramp_2", 16);
		});
		// From here, a failed mode reports that freezer jackpots were needed instead of more
		// combos.
		failReason = "MAKE FREEZER JACKPOTS";
		game.logicMode.backglassPulse(1);
		game.logicMode.setModeColor(game.arrowDarkYellow);
		game.logicMode.apronGI(true);
		lights.apronFadeTo(game.arrowLightYellow,2);
		lights.deadbarFadeTo(game.arrowDarkYellow,3);
		resumeMBcabLights();
	}

	/// <summary>
	/// Arms all nine build arrows, each with its paired value from valueBuildValue. The callback
	/// passes only the value to freezerBuildShotMade, and the count is reset to 9 so that method
	/// can detect when the full set is collected.
	/// </summary>
	public void spawnFreezerBuildShots() {
		for (int i = 0; i < 9; ++i) {
			game.arrows[valueBuildShots[i]].modeHandler(game.arrowColorBuild,"blinking",4,(theValue, p1, p2) => freezerBuildShotMade(theValue),true,valueBuildValue[i]);
			game.arrows[valueBuildShots[i]].showSplat = true;
		}
		valueBuildShotCount = 9;
		pinAPI.pulseLight("door_kill_square",game.arrowColorJackpot,1,true);
	}

	/// <summary>
	/// Each build shot adds 10 seconds and raises jerryJackpotValue. The video suffix cycles 1, 2,
	/// 3, then back to 1.
	/// </summary>
	public void freezerBuildShotMade(int theValue) {
		secondsCounter += 10;
		StringBuilder sb = new StringBuilder("jerry_hunt_");
		sb.Append(jerryBuildVideo);
		jerryBuildVideo++;
		if (jerryBuildVideo > 3) {
			jerryBuildVideo = 1;
		}
		valueBuildShotCount -= 1;
		// The last of the nine pays theValue times (pamWins+2), so 250000 with pamWins 0 adds
		// 500000. The set is then respawned after 1 second.
		if (valueBuildShotCount < 1) {
			jerryJackpotValue += (theValue*(game.logicMode.pamWins+2));
			game.display.videoSplash("jerry_freezer",100);
			game.display.splashTextChunky("comboValue0",
				game.TCMoffwhite,
				game.TCMblack,
				0,10,"ALL COLLECTED BONUS!",
				640,100,2,0,1999,"center");
			game.display.splashTextChunky("comboValue1",
				game.TCMlightBlue,
				game.TCMblack,
				0,10,"NEW FREEZER VALUE",
				640,360,0,0,1999,"center");
			game.display.addAnimatedText(new textAnimate(game,"comboValue1", "chunky",640,360,4,4, "shake", "single"), "splash");
			game.display.splashTextChunky("comboValue2",
				game.TCMlightBlue,
				game.TCMblack,
				0,20,game.convertScore(jerryJackpotValue),
				640,550,2,0,1999,"center");
			delaySystem.delay("respawnBuilders", Name, 1, () => {
				spawnFreezerBuildShots();
			});
			game.doorMode.leatherfaceSpin(2,(UnityEngine.Random.Range(0,10)>5));
		} else {
			jerryJackpotValue += theValue;
			game.display.videoSplash(sb.ToString(),100);
			game.display.splashTextChunky("comboValue1",
				game.TCMlightBlue,
				game.TCMblack,
				0,10,"NEW FREEZER VALUE",
				640,360,0,0,1999,"center");
			game.display.addAnimatedText(new textAnimate(game,"comboValue1", "chunky",640,360,4,4, "shake", "single"), "splash");
			game.display.splashTextChunky("comboValue2",
				game.TCMlightBlue,
				game.TCMblack,
				0,20,game.convertScore(jerryJackpotValue),
				640,550,2,0,1999,"center");
			game.doorMode.leatherfaceSpin(1,(UnityEngine.Random.Range(0,10)>5));
		}
		audioHelper.playSFX("jackpot_build_SFX");
		delaySystem.delay("buildMadeDelayedA", this.Name, 0.5, () => {
			update_display(1);
		});
		// Jerry speaks on the 1st, 3rd, 5th and later odd build shots, because case 2 resets the
		// toggle without speaking.
		jerryToggle++;
		switch (jerryToggle) {
		case 1:
			delaySystem.delay("buildMadeDelayedB", this.Name, 1, () => {
				jerrySpeaks();
			});
		break;
		case 2:
			jerryToggle = 0;
		break;
		}
		// Every build shot lights the freezer lock, so a jackpot can be taken after any single
		// build shot.
		game.freezerMode.enable_freezer_lock(game.arrowColorBlue);
		rgbMode.setFlash("speakers",2,30,game.kitYellow);
		lights.flashDelay(game.arrowLightYellow,1);
	}

	/// <summary>
	/// Plays the next shuffled voice line and reshuffles once all four have played.
	/// </summary>
	public void jerrySpeaks() {
		audioHelper.playVoice(jerryDialog[jerryDialogIndex]);
		jerryDialogIndex++;
		if (jerryDialogIndex > 3) {
			jerryDialogIndex = 0;
			jerryDialog.Shuffle();
		}
	}

	/// <summary>
	/// Acts only in phase 1. When the ready event follows a made combo, comboJustMade suppresses
	/// the fanfare and is cleared. The combo arrows go dark until evt_combo_timeout relights them.
	/// </summary>
	public bool evt_combo_ready() {
		if (jerryPhase != 1) {
			return true;
		}
		if (comboJustMade) {
			comboJustMade = false;
		} else {
			lights.apronFlash(game.arrowWhite,1);
			rgbMode.setFlash("speakers",3,15,game.kitRed);
			game.display.videoSplash("jerry_combo_ready",100);
			audioHelper.playSFX("jerry_combo_ready");
			game.display.splashTextChunky("comboReady",
				game.TCMoffwhite,
				game.TCMblack,
				0,14,"COMBO READY",
				640,580,4,0,1999,"center");
		}
		lightComboArrows(false);
		doWhat = "CHAIN";
		return true;
	}

	/// <summary>
	/// Acts only in phase 1. The time bonus is seconds left times 5200 times (pamWins+1); for
	/// example, 20 seconds with pamWins 0 gives 104000. The clock then returns to full.
	/// </summary>
	public bool evt_combo_made() {
		if (jerryPhase != 1) {
			return true;
		}
		comboJustMade = true;
		int bonus = secondsCounter*(5200*(game.logicMode.pamWins+1));
		searchBonus += bonus;
		secondsCounter = secondsStart;
		rgbMode.setFlash("speakers",2,30,game.kitWhite);
		lights.deadbarFlash(game.arrowWhite,1.5);
		// The award uses comboValue before it is raised, so the first combo pays 100000 and the
		// next pays 100000 times (jerryWins+1) more.
		int scoredValue = comboValue;
		findProgress++;
		// The combo that reaches findTarget starts phase 2 but is still scored below, and
		// lightTemp is not reduced for it.
		if (findProgress == findTarget) {
			jerryPhase2Start();
		} else {
			// kirkDir alternates 0 and 1 to choose between two video and sound names.
			StringBuilder sb = new StringBuilder("jerryKIRK_");
			sb.Append(kirkDir);
			kirkDir++;
			if (kirkDir > 1) {
				kirkDir = 0;
			}
			game.display.videoSplash(sb.ToString(),100);
			audioHelper.playSFX(sb.ToString());
			game.display.splashTextChunky("comboValue1",
				game.TCMoffwhite,
				game.TCMblack,
				0,12,"COMBO ADVANCE",
				640,200,0,0,1999,"center");
			game.display.splashTextChunky("comboValue2",
				game.TCMred,
				game.TCMblack,
				0,20,game.convertScore(comboValue),
				640,360,2,0,1999,"center");
			game.display.addAnimatedText(new textAnimate(game,"comboValue2", "chunky",640,450,10,100, "zoom", "single"), "splash").setScaleTime(0.2);
			StringBuilder sb2 = new StringBuilder("SHOT TIME BONUS: ");
			sb2.Append(game.convertScore(bonus));
			game.display.splashTextChunky("comboValue3",
				game.TCMyellow,
				game.TCMblack,
				0,8,sb2.ToString(),
				640,550,0,0,1999,"center");
			comboValue += (100000*(game.logicMode.jerryWins+1));
			delaySystem.delay("pathWaitX", this.Name, 0.5, () => {
				update_display(3);
			});
			// The backglass percentage drops by lightDecPer per combo and is clamped at 0.
			lightTemp -= lightDecPer;
			if (lightTemp < 0) {
				lightTemp = 0;
			}
			game.logicMode.backglassPercentage(lightTemp);
			game.logicMode.apronFlash(1.0d,true);
		}
		// The time bonus is scored now, and searchBonus also gathers it for sendModeTotals.
		addModeScore(scoredValue+bonus,0.3);
		doWhat = "CHAIN";
		return true;
	}

	/// <summary>
	/// Acts only in phase 1. It relights the combo arrows, clears comboJustMade and sets the prompt
	/// back to START. The timeout text and display refresh happen only when videoSplash reports the
	/// video played.
	/// </summary>
	public bool evt_combo_timeout() {
		if (jerryPhase != 1) {
			return true;
		}
		comboJustMade = false;
		lightComboArrows(true);
		audioHelper.playSFX("jerry_timeout");
		if (game.display.videoSplash("jerry_ComboTimeout",80)) {
			game.display.splashTextChunky("comboValue1",
			game.TCMoffwhite,
			game.TCMblack,
			0,12,"COMBO TIMEOUT",
			640,500,0,0,1999,"center");
			delaySystem.delay("pathWaitXTwitter", Name, 0.5, () => {
				update_display(1);
			});
		}
		doWhat = "START";
		return true;
	}

	/// <summary>
	/// Outside the escape window, the ball is kicked after 1 second if auto-kick is off. The window
	/// opens only in phase 2 after releaseJackpotBall arms doorJerryEscape.
	/// </summary>
	public bool evt_mode_door_scoop() {
		if (jerryPhase != 2 || !doorJerryEscape) {
			if (!game.doorMode.doorScoopAutoKick) {
				delaySystem.delay("backupshit", this.Name, 1, () => {
					game.doorMode.rearScoopTimer(0.5,true,false,false,false);
				});
			}
			return true;
		}
		// Disarms the escape flag first so repeated scoop events cannot schedule a second ending.
		// The mode then ends 3.5 seconds later through checkWinCondition.
		doorJerryEscape = false;
		game.display.videoSplash("jerryEscaped",100);
		game.display.splashTextChunky("jerrybolee",
			game.TCMyellow,
			game.TCMblack,
			0,12,"JERRY ESCAPED!",
			640,600,4,0,1999,"center");
		game.display.addAnimatedText(new textAnimate(game,"jerrybolee", "chunky",640,600,5,5, "shake", "single"), "splash");
		audioHelper.playSFX("wrong_path");
		game.doorMode.doorScoopAutoKick = true;
		lights.fadeTo(game.arrowVeryDarkYellow,2);
		delaySystem.delay("endModeEscape",Name,3.5,() => {
			game.doorMode.rearScoopTimer(0.1,true,false,false,false);
			checkWinCondition();
		});
		return true;
	}

	/// <summary>
	/// Final award: 2000000 times (jerryWins+1), plus 1000000 per super chainsaw level when that
	/// level is above zero. After 3 seconds the ball is released and checkWinCondition ends the
	/// mode.
	/// </summary>
	public void jerryKilled() {
		game.display.videoSplash("jerryKilled",100);
		audioHelper.playSFX("jerryKilled");
		int baseScore = 2000000*(game.logicMode.jerryWins+1);
		game.display.splashTextChunky("freezerJP1",
			game.TCMyellow,
			game.TCMblack,
			3,12,"JERRY KILLED!",
			640,360,0,0.5,1999,"center");
		game.display.splashTextChunky("freezerJP2",
			game.TCMoffwhite,
			game.TCMblack,
			3,20,game.convertScore(baseScore),
			640,550,2,0.5,1999,"center");
		game.display.addAnimatedText(new textAnimate(game,"freezerJP2", "chunky",640,450,10,100, "zoom", "single"), "splash").setScaleTime(0.2);
		addModeScore(baseScore,0.3);
		int chainsaw = game.logicMode.modSuperChainsaw*1000000;
		if (chainsaw > 0) {
			StringBuilder sb = new StringBuilder("SUPER CHAINSAW BONUS: ");
			sb.Append(game.convertScore(chainsaw));
			game.display.splashTextChunky("chainsawValue",
				game.TCMyellow,
				game.TCMblack,
				0,7,sb.ToString(),
				640,620,4,0,1999,"center");
			addModeScore(chainsaw,0.3);
		}
		rgbMode.setFlash("topper",0,30,game.kitWhite);
		rgbMode.setFlash("speakers",0,30,game.kitWhite);
		game.logicMode.backglassBlink(2);
		game.logicMode.apronFlash(2,false);
		lights.blink(game.arrowWhite,2,game.arrowYellow);
		delaySystem.delay("releaseAndEndIt",Name,3,() => {
			releaseJackpotBall();
			checkWinCondition();
		});
		game.doorMode.leatherfaceSpin(2,(UnityEngine.Random.Range(0,10)>5));
	}

	/// <summary>
	/// The jackpot is jerryJackpotValue times (jerryWins+1). The timer stops and resets, and it
	/// restarts through startTimerFlag when the splash video ends.
	/// </summary>
	public bool evt_freezeBallLocked() {
		int baseScore = (jerryJackpotValue*(game.logicMode.jerryWins+1));
		game.display.videoSplash("jerryFreezerJackpot",100);
		game.display.splashTextChunky("freezerJP1",
			game.TCMoffwhite,
			game.TCMblack,
			0,12,"FREEZER JACKPOT!",
			640,350,0,0,1999,"center");
		game.display.addAnimatedText(new textAnimate(game,"freezerJP1", "chunky",640,350,4,4, "shake", "single"), "splash");
		game.display.splashTextChunky("freezerJP2",
			game.TCMlightBlue,
			game.TCMblack,
			0,18,game.convertScore(baseScore),
			640,560,2,0,1999,"center");
		game.display.addAnimatedText(new textAnimate(game,"freezerJP2", "chunky",640,450,10,100, "zoom", "single"), "splash").setScaleTime(0.2);
		audioHelper.playSFX("freezerShotX");
		addModeScore(baseScore,0.3);
		lights.blink(game.arrowLightBlue,1,game.arrowWhite);
		delaySystem.delay("freezerLocked",Name,0.5,() => {
			update_display(2);
		});
		timerActive = false;
		secondsCounter = secondsStart;
		startTimerFlag = true;
		jerryJackpotsTotal += baseScore;
		jerryPamJackpots++;
		if (game.logicMode.jerryActive == 1) {
			game.logicMode.jerryActive = 2;
			game.logicMode.update_lamps();
		}
		// Needs jerryWins+2 jackpots to trigger the kill, so 2 on the first play. Until then, the
		// ball is released after 3 seconds so play continues.
		if (jerryPamJackpots == (game.logicMode.jerryWins+2)) {
			delaySystem.delay("killAfterJackpot", Name, 3, () => {
				jerryKilled();
			});
		} else {
			rgbMode.setFade("topper",8,true,game.kitWhite,game.kitBlue);
			rgbMode.runShow(37,false,true,true,true);
			game.logicMode.backglassBlink(0.7d);
			game.lightShows.freezeShatter.play();
			audioHelper.playSFX("freezeShatter");
			delaySystem.delay("letBallGoletItgooooo",Name,3,() => {
				releaseJackpotBall();
				resumeMBcabLights();
			});
			game.doorMode.leatherfaceSpin(1,(UnityEngine.Random.Range(0,10)>5));
		}
		return true;
	}

	public void resumeMBcabLights() {
		rgbMode.setFade("topper",10,true,game.kitWhite,game.kitYellow);
		rgbMode.setFade("speakers",10,true,game.kitYellow,game.kitWhite);
	}

	/// <summary>
	/// Frees the locked ball, turns off the lock, opens the door and arms doorJerryEscape. From
	/// then, a door scoop in phase 2 ends the mode.
	/// </summary>
	public void releaseJackpotBall() {
		game.freezerMode.releaseFrozenBall();
		game.freezerMode.disable_freezer_lock();
		game.doorMode.changeDoor("open", true);
		game.doorMode.doorScoopAutoKick = false;
		doorJerryEscape = true;
	}

	/// <summary>
	/// Lights or clears the arrows listed in comboArrowIndex. Lighting goes through modeSet with
	/// this mode as owner.
	/// </summary>
	public void lightComboArrows(bool onOff) {
		for (int i = 0; i < 9; ++i) {
			if (onOff) {
				game.arrows[comboArrowIndex[i]].modeSet(this, game.arrowColorModeActive, "pulsing", 1,false);
			} else {
				game.arrows[comboArrowIndex[i]].modeOff();
			}
		}
	}

	/// <summary>
	/// Restarts the clock only when startTimerFlag was set. A secondsTick of -25 gives 75 ticks,
	/// one and a half counted seconds, before the first decrement.
	/// </summary>
	public bool evt_splashVideoEnded() {
		if (startTimerFlag) {
			startTimerFlag = false;
			timerActive = true;
			secondsTick = -25;
		}
		return true;
	}

	/// <summary>
	/// Records the win by removing the mode start, counting the win and checking for wizard modes.
	/// </summary>
	public void setWinState() {
		game.display.Text("------------------------------JERRY MODE WIN!");
		game.doorMode.removeModeStart("subU_jerry");
		game.logicMode.jerryWins++;
		game.logicMode.checkForWizardModes();
	}

	public void setRestartState() {

	}

	/// <summary>
	/// Pays searchBonus without the record banner and queues three total lines under the given
	/// status. The FREEZER JACKPOTS line shows the jackpot count formatted through convertScore.
	/// </summary>
	public void sendModeTotals(string modeStatus = "MODE COMPLETE") {
		addModeScore(searchBonus,0.3,false);
		game.showTotalsMode.addModeTotal("JERRY","SEARCH BONUS",game.convertScore(searchBonus),modeStatus);
		game.showTotalsMode.addModeTotal("JERRY","FREEZER JACKPOTS",game.convertScore(jerryPamJackpots),modeStatus);
		game.showTotalsMode.addModeTotal("JERRY","MODE TOTAL",game.convertScore(modeTotalScore),modeStatus);
	}

	/// <summary>
	/// Saves a new mode record only if addModeScore set modeScoreBeatFlag. It cancels every pending
	/// delay under this mode's name so no queued callback runs after the end, and it queues the
	/// mode for termination last.
	/// </summary>
	public void endJerryMode() {
		if (modeScoreBeatFlag) {
			highscoreHandler.setModeNewTopScore(modeScoreObject,game.getCurrentPlayerIndex(),player_name,modeTotalScore);
		}
		game.logicMode.jerryActive = 0;
		game.combomode.comboSFX = true;
		delaySystem.cancel_delayed_mode(this.Name);
		game.logicMode.backglass(true);
		game.displaylist.clearDisplayList();
		game.display.clearArrowsLCD();
		audioHelper.playMusicChannel("jerry_ramp_4",0.25f);
		game.display.Text("----------------------------------------JERRY MODE END");
		pinAPI.led_disable("door_mode_square",1,true);
		pinAPI.led_disable("door_kill_square",1,true);
		for (int i = 0; i < 23; ++i) {
			game.arrows[i].modeHandlerOff(true);
		}
		game.doorMode.doorScoopAutoKick = true;
		// When tilted, LCDstate is not set to ending.
		if (!game.tiltmode.tilted) {
			game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		}
		game.freezerMode.disable_freezer_lock();
		game.hookLockMode.hookLockPause(false);
		game.logicMode.unpauseSelection();
		game.logicMode.progressEnable();
		modestarted = false;
		game.addToTerminateList(this.Name,this);
	}

	/// <summary>
	/// A tilt always loses; otherwise, one freezer jackpot is enough to win.
	/// </summary>
	public bool modeWasWon() {
		if (game.tiltmode.tilted) {
			return false;
		}
		bool win = false;
		if (jerryPamJackpots > 0) {
			win = true;
			game.logicMode.modeCompletedCheck(true);
		}
		return win;
	}

	/// <summary>
	/// On a loss, the totals are queued and shown only when the game is not tilted; either path
	/// ends the mode.
	/// </summary>
	public void checkWinCondition() {
		if (modeWasWon()) {
			setWinState();
			sendModeTotals("MODE COMPLETE");
			game.showTotalsMode.runModeTotals();
			endJerryMode();
		} else {
			setRestartState();
			if (!game.tiltmode.tilted) {
				sendModeTotals(failReason);
				game.showTotalsMode.runModeTotals();
			}
			endJerryMode();
		}
	}

	/// <summary>
	/// Ends the mode at ball end. Totals are queued here but runModeTotals is not called.
	/// </summary>
	public bool evt_ball_ending() {
		if (modeWasWon()) {
			sendModeTotals("MODE COMPLETE");
			setWinState();
		} else {
			setRestartState();
			sendModeTotals(failReason);
		}
		endJerryMode();
		return true;
	}

	/// <summary>
	/// Since modeWasWon returns false when tilted, a tilt ends the mode without a totals screen.
	/// </summary>
	public bool evt_tilt() {
		checkWinCondition();
		return true;
	}

	public bool evt_player_added() {
		delaySystem.delay("switchVideoPlayerAdd", this.Name, 0.75, () => {
			update_display();
		});
		return true;
	}

	/// <summary>
	/// Draws "PROGRESS found/target" at the prompt3 slot.
	/// </summary>
	public void drawProgress() {
		StringBuilder sb2 = new StringBuilder("PROGRESS ");
		sb2.Append(findProgress);
		sb2.Append("/");
		sb2.Append(findTarget);
		game.display.baseTextChunky("prompt3",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,10,
			sb2.ToString(),
			640,475,0,
			"TCM_1","center",0);
	}

	/// <summary>
	/// Updates the two timer texts that drawTimer and drawTimerJackpot create under these keys.
	/// </summary>
	public void updateTimerText() {
		game.display.update_chunky_text("timer_left", secondsCounter.ToString());
		game.display.update_chunky_text("timer_right", secondsCounter.ToString());
	}

	/// <summary>
	/// Sets the door mode square to red, then runs the logic mode's lamp update.
	/// </summary>
	public override bool update_lamps() {
		pinAPI.led_color("door_mode_square", 255, 0, 0, 1, true);
		game.logicMode.update_lamps();
		return true;
	}

	/// <summary>
	/// Matches the jerryPrompt1_A entry that update_display adds. The A and C pages include the
	/// combo prompt; B and D show only the timer and scores.
	/// </summary>
	public bool dis_jerryPrompt1_A() {
		drawTimer();
		drawComboPrompt();
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerryPrompt1_B() {
		drawTimer();
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerryPrompt1_C() {
		drawTimer();
		drawComboPrompt();
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerryPrompt1_D() {
		drawTimer();
		game.basegamemode.draw_base_scores();
		return true;
	}

	/// <summary>
	/// Matches the leatherface_wait_1 entry of the phase 2 display list.
	/// </summary>
	public bool dis_leatherface_wait_1() {
		drawTimerJackpot();
		game.display.baseTextChunky("wait_1_A",
			game.TCMyellow,
			game.TCMblack,
			-10,0,12,
			"YELLOW SHOTS",
			640,370,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_A", "chunky",640,370,630,650, "hori", "single"), "base");
		game.display.baseTextChunky("wait_1_B",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,9,
			"BUILD FREEZER VALUE",
			640,480,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_B", "chunky",640,480,3,3, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerry_hunt_1() {
		drawTimerJackpot();
		game.display.baseTextChunky("wait_1_A",
			game.TCMyellow,
			game.TCMblack,
			-10,0,12,
			"YELLOW SHOTS",
			640,370,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_A", "chunky",640,370,630,650, "hori", "single"), "base");
		game.display.baseTextChunky("wait_1_B",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,9,
			"BUILD FREEZER VALUE",
			640,480,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_B", "chunky",640,480,3,3, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	/// <summary>
	/// Shows FREEZER JACKPOT READY with an arrow while the freezer lock is lit, and otherwise shows
	/// the build instructions.
	/// </summary>
	public bool dis_leatherface_wait_2() {
		drawTimerJackpot();
		if (game.freezerMode.isFreezerLockLit()) {
			game.display.baseTextChunky("wait_2_A",
				game.TCMlightBlue,
				game.TCMblack,
				-10,0,9,
				"FREEZER JACKPOT",
				640,350,0,
				"TCM_1","center",0);
			game.display.addAnimatedText(new textAnimate(game,"wait_2_A", "chunky",640,350,3,3, "shake", "single"), "base");
			game.display.baseTextChunky("wait_2_B",
				game.TCMoffwhite,
				game.TCMblack,
				-10,0,13,
				"READY",
				640,460,4,
				"TCM_1","center",0);
			game.display.arrowLCD("blueArrow",1080,430,-50,4,0,100,"blackArrow");
		} else {
			game.display.baseTextChunky("wait_2_A",
				game.TCMyellow,
				game.TCMblack,
				-10,0,12,
				"YELLOW SHOTS",
				640,370,0,
				"TCM_1","center",0);
			game.display.addAnimatedText(new textAnimate(game,"wait_2_A", "chunky",640,370,630,650, "hori", "single"), "base");
			game.display.baseTextChunky("wait_2_B",
				game.TCMoffwhite,
				game.TCMblack,
				-10,0,9,
				"BUILD FREEZER VALUE",
				640,480,0,
				"TCM_1","center",0);
			game.display.addAnimatedText(new textAnimate(game,"wait_2_B", "chunky",640,480,3,3, "shake", "single"), "base");
		}
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerry_hunt_2() {
		drawTimerJackpot();
		game.display.baseTextChunky("wait_1_A",
			game.TCMyellow,
			game.TCMblack,
			-10,0,12,
			"YELLOW SHOTS",
			640,370,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_A", "chunky",640,370,630,650, "hori", "single"), "base");
		game.display.baseTextChunky("wait_1_B",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,9,
			"BUILD FREEZER VALUE",
			640,480,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_1_B", "chunky",640,480,3,3, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	/// <summary>
	/// This page and dis_jerry_hunt_3 are listed only after the first freezer jackpot, when the
	/// door ends the mode.
	/// </summary>
	public bool dis_leatherface_wait_3() {
		drawTimerJackpot();
		game.display.baseTextChunky("wait_3_A",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,10,
			"AVOID THE DOOR",
			640,370,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_3_A", "chunky",640,370,360,380, "vert", "single"), "base");
		game.display.baseTextChunky("wait_3_B",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,10,
			"OR MODE ENDS",
			640,480,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_3_B", "chunky",640,480,4,4, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	public bool dis_jerry_hunt_3() {
		drawTimerJackpot();
		game.display.baseTextChunky("wait_3_A",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,10,
			"AVOID THE DOOR",
			640,370,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_3_A", "chunky",640,370,360,380, "vert", "single"), "base");
		game.display.baseTextChunky("wait_3_B",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,10,
			"OR MODE ENDS",
			640,480,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"wait_3_B", "chunky",640,480,4,4, "shake", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}

	/// <summary>
	/// Phase 1 header: the next combo value at top centre, a speed boost note when active, and the
	/// seconds left on both sides.
	/// </summary>
	public void drawTimer() {
		StringBuilder sb3 = new StringBuilder("NEXT COMBO: ");
		sb3.Append(game.convertScore(comboValue));
		game.display.baseTextChunky("nextCombo_D",
			game.TCMyellow,
			game.TCMblack,
			-10,0,7,sb3.ToString(),
			640,80,0,
			"TCM_1","center",0);
		if (game.logicMode.modSpeedBooster > 0) {
			game.display.baseTextChunky("JERRY_speed_boost",
				game.TCMyellow,
				game.TCMblack,
				-10,0,5,"SPEED BOOST ACTIVE",
				640,140,4,
				"TCM_1","center",0);
		}
		game.display.baseTextChunky("timer_left",
			game.TCMoffwhite,
			game.TCMred,
			-10,0,8,
			secondsCounter.ToString(),
			85,80,0,
			"TCM_1","center",0);
		game.display.baseTextChunky("timer_right",
			game.TCMoffwhite,
			game.TCMred,
			-10,0,8,
			secondsCounter.ToString(),
			1195,80,0,
			"TCM_1","center",0);
		updateTimerText();
	}

	/// <summary>
	/// Phase 2 header. Its jackpot figure uses jerryJackpotValue times (pamWins+1).
	/// </summary>
	public void drawTimerJackpot() {
		int baseScore = (jerryJackpotValue*(game.logicMode.pamWins+1));
		StringBuilder sb = new StringBuilder("NEXT JACKPOT: ");
		sb.Append(game.convertScore(baseScore));
		game.display.baseTextChunky("nextCombo_D",
			game.TCMyellow,
			game.TCMblack,
			-10,0,8,sb.ToString(),
			640,100,0,
			"TCM_1","center",0);
		game.display.baseTextChunky("timer_left",
			game.TCMoffwhite,
			game.TCMred,
			-10,0,8,
			secondsCounter.ToString(),
			85,100,0,
			"TCM_1","center",0);
		game.display.baseTextChunky("timer_right",
			game.TCMoffwhite,
			game.TCMred,
			-10,0,8,
			secondsCounter.ToString(),
			1195,100,0,
			"TCM_1","center",0);
		updateTimerText();
	}

	/// <summary>
	/// doWhat is START before a combo is underway and CHAIN after a ready or made combo.
	/// </summary>
	public void drawComboPrompt() {
		game.display.baseTextChunky("prompt1",
			game.TCMoffwhite,
			game.TCMblack,
			-10,0,8,
			doWhat + " COMBOS TO FIND HOUSE",
			640,395,0,
			"TCM_1","center",0);
		game.display.addAnimatedText(new textAnimate(game,"prompt1", "chunky",640,395,630,650, "hori", "single"), "base");
		StringBuilder sb2 = new StringBuilder("COMBO PROGRESS ");
		sb2.Append(findProgress);
		sb2.Append("/");
		sb2.Append(findTarget);
		game.display.baseTextChunky("prompt2",
			game.TCMyellow,
			game.TCMblack,
			-10,0,8,
			sb2.ToString(),
			640,490,0,
			"TCM_1","center",0);
	}

	/// <summary>
	/// Rebuilds the display list for the current phase. listStartAt is passed to runDisplayList,
	/// and callers give 1, 2 or 3 to open on a chosen page.
	/// </summary>
	public void update_display(int listStartAt = -1) {
		game.displayUpdateTimeCheck();
		game.displaylist.clearDisplayList();
		game.display.clearArrowsLCD();
		switch (jerryPhase) {
		case 1:
			game.displaylist.addDisplayList("jerryPrompt1_A");
			game.displaylist.addDisplayList("jerryPrompt1_B");
			game.displaylist.addDisplayList("jerryPrompt1_C");
			game.displaylist.addDisplayList("jerryPrompt1_D");
			game.displaylist.runDisplayList(listStartAt);
		break;
		case 2:
			game.displaylist.addDisplayList("leatherface_wait_1");
			game.displaylist.addDisplayList("jerry_hunt_1");
			game.displaylist.addDisplayList("leatherface_wait_2");
			game.displaylist.addDisplayList("jerry_hunt_2");
			// Phase 2 has four pages until a jackpot is made, then six.
			if (jerryPamJackpots > 0) {
				game.displaylist.addDisplayList("leatherface_wait_3");
				game.displaylist.addDisplayList("jerry_hunt_3");
			}
			game.displaylist.runDisplayList(listStartAt);
		break;
		}
	}

	/// <summary>
	/// Scales points by leatherMux and truncates, so 100000 with 1.3 becomes 130000. The first time
	/// the total passes the record, it shows the banner unless canShowRecord is false. The record
	/// then tracks the total under the name YOU, and the scaled amount is returned.
	/// </summary>
	public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true) {
		int modeScore = (int)(points*leatherMux);
		modeTotalScore += modeScore;
		if (modeTotalScore > modeTopScore) {
			if (!modeScoreBeatFlag) {
				if (canShowRecord) {
					game.logicMode.scoreModeBeat(modeScoreObject.modeName,modeTotalScore,modeTopName,modeTopScore);
				}
				modeScoreBeatFlag = true;
				modeTopName = "YOU";
			}
			modeTopScore = modeTotalScore;
		}
		game.addScore(modeScore,theDelay);
		return modeScore;
	}

	/// <summary>
	/// Redraws only while the mode is running, since endJerryMode clears modestarted.
	/// </summary>
	public bool evt_resume_game() {
		if (modestarted) {
			update_display();
		}
		return true;
	}

	public bool evt_update_all_displays() {
		if (modestarted) {
			update_display();
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the status screen for the current phase; any other phase value leaves it unchanged.
	/// </summary>
	public bool evt_refresh_status_screen() {
		switch (jerryPhase) {
		case 1:
			updateJerryInfoPhase1();
		break;
		case 2:
			updateJerryInfoPhase2();
		break;
		}
		return true;
	}

	pinballController game;
	string player_name;
	mode_score modeScoreObject;
	string winStatusString;
	/// <summary>
	/// Set once the mode total first beats the stored record; endJerryMode uses it to save the new
	/// record.
	/// </summary>
	bool modeScoreBeatFlag = false;
	string modeTopName;
	long modeTopScore;
	int modeTotalScore;
	public bool modestarted;
	int secondsTick;
	int secondsStart;
	int secondsCounter;
	bool timerActive;
	public int jerryPhase;
	/// <summary>
	/// Arrow slots lit for combos in phase 1; the list matches valueBuildShots.
	/// </summary>
	int[] comboArrowIndex = new int[9] {0,1,5,8,9,11,12,2,3};
	int findTarget;
	int findProgress;
	int lightTemp;
	int lightDecPer;
	int kirkDir = 0;
	/// <summary>
	/// Build values paired by position with valueBuildShots.
	/// </summary>
	int[] valueBuildValue = new int[9] {250000,100000,150000,200000,350000,350000,200000,150000,250000};
	int[] valueBuildShots = new int[9] {0,1,5,8,9,11,12,2,3};
	int searchBonus = 0;
	int valueBuildShotCount;
	/// <summary>
	/// Starts at 100000 and grows with each build shot; it is never reset within the mode.
	/// </summary>
	int jerryJackpotValue = 100000;
	int jerryPamJackpots;
	int jerryJackpotsTotal;
	int jerryBuildVideo = 1;
	int comboValue = 100000;
	bool comboJustMade = false;
	/// <summary>
	/// Score multiplier for mode awards. It stays 1 unless the Leatherface bonus applies.
	/// </summary>
	float leatherMux = 1;
	bool startTimerFlag = false;
	/// <summary>
	/// Armed by releaseJackpotBall and cleared by the first qualifying door scoop.
	/// </summary>
	bool doorJerryEscape = false;
	string failReason = "CHAIN MORE COMBOS";
	string doWhat = " ";
	int jerryDialogIndex;
	System.Collections.Generic.List<string> jerryDialog = new System.Collections.Generic.List<string>();
	int jerryToggle = 0;
	float deadDecPerSec;
	/// <summary>
	/// Deadbar and apron brightness, from 255 down to a floor of 0.
	/// </summary>
	float deadLevel = 255;
}
