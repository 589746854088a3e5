/*
 * Runs a staged pinball mode tracked by chasePhase: 0 waits for the front scoop eject, 1 is the
 * timed chase, 2 is the timed tie-up stage, 3 is a timed multiball and 4 is the final multiball.
 * Switch events reach the evt_ methods and the arrows' shot handlers. Those move the mode forward,
 * while mode_tick counts down the stage timers and rotates the lit jackpot shots. Every award goes
 * through addModeScore, which keeps the mode total and the record check in step. update_display
 * queues the dis_ prompt screens for the current phase, and the mode always finishes in
 * endGasChaseMode, reached from checkWinCondition or evt_ball_ending.
 */
using UnityEngine;

public class gasChaseMode : Mode
{
	//mode vars
	pinballController game = null;
	//
	//mode storage
	bool 	modestarted = false;
	/// <summary>
	/// Built in the constructor as "PLAYER " plus the current player number; used to store a new
	/// mode record and to label the top-score line.
	/// </summary>
	string 	player_name = null;
	//
	//first instance items
	mode_score  modeScoreObject;
	/// <summary>
	/// Fixed at construction from the win count, so the info screens show the wins as they stood
	/// when the mode started.
	/// </summary>
	private string 	winStatusString;
	/// <summary>
	/// Set the first time modeTotalScore passes the stored top score; endGasChaseMode writes a new
	/// mode record only when it is set.
	/// </summary>
	bool 		modeScoreBeatFlag=false;
	/// <summary>
	/// Loaded from the mode records in the constructor; once the record is beaten, addModeScore
	/// changes it to "YOU" so the info screen's top line follows the player.
	/// </summary>
	string      modeTopName=null;
    /// <summary>
    /// After the record is beaten this tracks modeTotalScore, so the top line never shows a value
    /// below the running total.
    /// </summary>
    long        modeTopScore=0;
	/// <summary>
	/// Sum of all awards after the character multiplier; the player's game score gets the unscaled
	/// points instead.
	/// </summary>
	int 		modeTotalScore=0;
	//
	//mode vars
	int phaseBonus = 0;
	/// <summary>
	/// Amount taken off phaseBonus each counted second. Both stages set phaseBonus to a whole
	/// multiple of it, so the countdown lands exactly on zero and never goes negative.
	/// </summary>
	int phaseBonusDecPerSec = 0;
	/// <summary>
	/// Name of the bonus text element last drawn by drawTimer; updateTimerText rewrites that
	/// element every second.
	/// </summary>
	string phase_name_global = null;
	//
	int[] LCDArrowLocX = 
	{
		140, 340, 540, 740, 940, 1140
	};
	/// <summary>
	/// LCDArrowLocX, LCDArrowLocY and tiedUpAngle give the screen position and tilt of the blue
	/// arrow for each tie-up slot 0..5; the stage-2 prompt adds 25 to Y when it draws them.
	/// </summary>
	int[] LCDArrowLocY = 
	{
		280, 250, 230, 230, 250, 280
	};
	/// <summary>
	/// Arrows cleared before every chase path change: the two left and two right shots plus the two
	/// center shots lit by movePath.
	/// </summary>
	int[] erasePathShots = 
	{
		0, 1, 9, 11, 2, 3 //WHITE SHOTS clear + CENTER shots
	};
	float[] tiedUpAngle=
	{
		15f, 10f, 5f, -5f, -10f, -15f
	};
	/// <summary>
	/// Maps a tie-up slot 0..5 to its arrow number; for example slot 4 is arrow 2.
	/// </summary>
	int[] tiedUpShots = 
	{
		0, 1, 9, 11, 2, 3 //BLUE shots 
	};
	/// <summary>
	/// Per tie-up slot: 0 is unlit, 1 is lit and waiting to be tied, 10 is already tied.
	/// chasePhase2StartC resets it.
	/// </summary>
	int[] tiedUpState = 
	{
		0, 0, 0, 0, 0, 0
	};
	/// <summary>
	/// Order in which slots are lit. Only the first tieUpsNeeded entries are used, so with 4
	/// needed, slots 1, 2, 3 and 4 light arrows 1, 9, 11 and 2.
	/// </summary>
	int[] tieUpSpawns = 
	{
		1, 2, 3, 4, 0, 5
	};
	/// <summary>
	/// The default is replaced in the constructor by 6 minus modSpeedBooster, and one fewer for the
	/// cook.
	/// </summary>
	int tieUpsNeeded = 6;
	//
	int secondsTick = 0;
	/// <summary>
	/// secondsStart and secondsCounter are shared by stages 1 and 2. Shots add time (+7 for a chase
	/// shot, +8 for a tie-up), and whatever remains when a stage is finished feeds chaseBonus or
	/// tieUpBonus.
	/// </summary>
	int secondsStart = 0;
	int secondsCounter = 0;
	//
	int secondsCounterMB = 0;	
	//
	int chasePhase = 0;
	/// <summary>
	/// 1 means the door is open and a door scoop hit advances the stage; 99 is set once that has
	/// happened. update_display also uses 1 to pick the door prompts.
	/// </summary>
	int doorModeState=0;
	/// <summary>
	/// 0 when the left pair is lit, 1 when the right pair is lit; movePath reads it to light the
	/// opposite side next.
	/// </summary>
	int whichPath = 0;
	/// <summary>
	/// Counts shakeIt calls from 1; the chain stops once it reaches 4, giving three shakes.
	/// </summary>
	int shakesLeft = 0;
	//
	int chaseProgress = 0;
	/// <summary>
	/// chaseProgress counts chase shots made; reaching chaseTarget ends the chase.
	/// </summary>
	int chaseTarget = 0;
	//
	int tiedShotsMade = 0;
	//
	int jackpotTimerStart = 0;
	/// <summary>
	/// jackpotTimer counts down one per mode_tick. jackpotWhich is 0 while the rotation is off and
	/// 1..4 for the set of jackpot shots that is lit.
	/// </summary>
	int jackpotTimer = 0;
	int jackpotWhich = 0;
	int jackpotValue = 0;
	int jackpotsCollected = 0;
	/// <summary>
	/// Added to every jackpot during the multiball; each drain during the multiball ball save takes
	/// 50000 off it.
	/// </summary>
	int jackpotBonus = 0;
	/// <summary>
	/// Cycles through 1..4 to pick the frenzy jackpot video.
	/// </summary>
	int frenzyJPclip = 1;
	int jackpotBonusDecBy = 50000;
	/// <summary>
	/// Multiplies each stage's base build value: 50000, 30000, 70000 and 60000, so 150000, 90000,
	/// 210000 and 180000.
	/// </summary>
	int jackpotBuildScaler = 3;
	/// <summary>
	/// The build value currently lit, kept so the prompt screens can show it.
	/// </summary>
	int nextJackpotBoost=0;
	//
	int chaseBonus = 0;
	/// <summary>
	/// tieUpBonus, like chaseBonus, is only paid out in sendModeTotals. jackpotTotal sums the
	/// jackpots for the totals screen.
	/// </summary>
	int tieUpBonus = 0;
	int jackpotTotal = 0;
	
	/// <summary>
	/// Replaced as each stage begins; sendModeTotals shows it as the status line when the mode is
	/// lost.
	/// </summary>
	string failReason = "WHITE SHOTS CHASE VICTIM";
	//
	bool timerActive = false;
	//
	bool MBstackedOnThis = false;
    //
	float thisCharMux = 1.0f;

	//constructor
	public gasChaseMode(pinballController game) : base(game, 100, "modeProgressMode", "game")
	{
		//plumb it in to the main controller
		game.modesStartedThisGame++;
		//
		player_name = "PLAYER "+game.getCurrentPlayer();
		//
		modeScoreObject =  highscoreHandler.getModeScoreObject("NIGHT CHASE");
		{
			// The record lookup returns a pair: Item1 is the top name and Item2 the top score.
			var result = highscoreHandler.getRecordsFromMode(modeScoreObject);
			modeTopName = result.Item1;
			modeTopScore = result.Item2;
		}
		winStatusString = "TOTAL WINS: " + game.logicMode.gasChaseWins;
		//		
		//start showmodder
		rgbMode.sendCommand("topper", "killall");
		rgbMode.sendCommand("speakers", "killall");
		//
		this.game = game;
		modestarted = true;
		//        
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		audioHelper.fadeStop();
		//
		this.game.logicMode.combo_settings(false,false);
		setEyeballs(true);
		game.logicMode.eyeBallsBuildSally = false;
		//
		//mode vars
		modeTotalScore = 0;
		//
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		//
		//clear progress
		game.logicMode.progressDisable();
		// Progress and selection are paused for the whole mode; endGasChaseMode unpauses selection
		// and tries progressEnable.
		game.logicMode.pauseSelection();
		//
		//close the door, dude
		this.game.doorMode.changeDoor("closed", true);			
		//
		game.logicMode.update_lamps();
		game.logicMode.setModeColor(game.arrowVeryDarkBlue, true);
		game.logicMode.apronGI(true);
		lights.apronFadeBetweenCross(game.arrowVeryDarkBlue,game.arrowOff, 2);
		//
		this.game.display.videoSplash("gasChaseModeStart", 100, 0.25f, false, true);
		audioHelper.playSFX("gasChaseModeStart", -1, false, 1.0f, 0.5f, 1.0f);
		//
		secondsTick = 49;
		secondsStart = game.calculateSeconds(60, game.logicMode.gasChaseWins, 5, 30);
		secondsCounter = secondsStart;
		//
		phaseBonusDecPerSec = 50000*(game.logicMode.gasChaseWins+1);
		// The bonus starts as one decrement per starting second; if calculateSeconds gave 60 with
		// no wins, this is 50000 × 60 = 3,000,000.
		phaseBonus = phaseBonusDecPerSec*secondsStart;
		// The base jackpot grows by 500000 per previous win and by each build shot afterwards.
		jackpotValue = 500000*(game.logicMode.gasChaseWins+1);
		//
		chasePhase = 0;
		// chasePhase stays 0 until the front scoop eject; this delayed call only shows the
		// top-score slice and draws the first prompts.
		delaySystem.delay("first_night_video", Name, 4.8f, () =>
		{
			game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
			update_display();
		});
		//
		chaseTarget = 3 + this.game.logicMode.gasChaseWins - game.logicMode.modSpeedBooster;
		chaseProgress = 0;
		//
		jackpotTimerStart = 150-(10*game.logicMode.gasChaseWins);
		// Ticks between jackpot moves. With no wins it is 150, and it falls by 10 per win down to
		// 70; nine wins would give 60, which is raised to 70.
		if (jackpotTimerStart < 70)
		{
			jackpotTimerStart = 70;
		}
		//
		tieUpsNeeded = 6-game.logicMode.modSpeedBooster;
		//
		if (game.logicMode.getCharacter() == "cook")
		{
			// The cook needs one fewer tie-up and scales mode score by 0.10 per step of
			// theCookWins plus one; with theCookWins at 0 that is 1.1, shown as "+10%".
			tieUpsNeeded--;
			float cookMux = 0.10f*(game.logicMode.theCookWins+1);
			thisCharMux = 1.0f+cookMux;
			int cookValue = (int)(cookMux*100f);
			game.display.splashTextChunky("cookBonusA", game.TCMyellow, game.TCMblack, 0.00f, 8, "THE COOK", 640, 540, 0, 3f, 1999f, "center");
			System.Text.StringBuilder newText = new System.Text.StringBuilder(""+cookValue);
			newText.Append("%");
			game.display.splashTextChunky("cookBonusB", game.TCMyellow, game.TCMblack, 0.00f, 8, "CHARACTER BONUS: +"+newText, 640, 630, 4, 3f, 1999f, "center");
			game.basegamemode.changeScoreModifier("COOK BONUS "+newText);
		}
		if (game.logicMode.getCharacter() == "leatherface")
		{
			// Same layout for leatherface at 0.20 per step, still counted from theCookWins; at 0
			// that gives 1.2 and "+20%". No tie-up is removed here.
			float cookMux = 0.20f*(game.logicMode.theCookWins+1);
			thisCharMux = 1.0f+cookMux;
			int cookValue = (int)(cookMux*100f);
			game.display.splashTextChunky("lfBonusA", game.TCMyellow, game.TCMblack, 0.00f, 8, "LEATHERFACE", 640, 540, 0, 3f, 1999f, "center");
			System.Text.StringBuilder newText = new System.Text.StringBuilder(""+cookValue);
			newText.Append("%");
			game.display.splashTextChunky("lfBonusB", game.TCMyellow, game.TCMblack, 0.00f, 8, "CHARACTER BONUS: +"+newText, 640, 630, 4, 3f, 1999f, "center");
			game.basegamemode.changeScoreModifier("LEATHERFACE BONUS "+newText);
		}
		//
		audioHelper.speechRange("gasNight_start_", 4, false,false,false);
		audioHelper.playMusicChannel("gasNight_env_m", 1.0f, 1.0f, true);
        // First ambience ramp, 4 seconds in.
        delaySystem.delay("firstMusicRamp", Name, 4f, () => {
        	musicRamp("gasNight_ramp_1", 15f);
        });
		// The door shot stays off until a stage opens the door.
		game.arrows[10].modeHandlerOff(true);
		//
		rgbMode.runShow(24, true, false, true, true, true);
		game.logicMode.backglassPercentage(80f);
	}
	/// <summary>
	/// Rebuilds the status screen for the chase stage. The Phase2 and Phase3 versions differ only
	/// in the line-1 prompt, and evt_refresh_status_screen picks one by chasePhase.
	/// </summary>
	public void updateNightChaseInfoPhase1()
	{
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(1, "WHITE SHOTS CHASE VICTIM", 2, 0);
		game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
		game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
	}
	public void updateNightChaseInfoPhase2()
	{
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(1, "BLUE SHOTS TIE SALLY", 2, 0);
		game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
		game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
	}
	public void updateNightChaseInfoPhase3()
	{
		game.statusmode.clearInfoScreens();
		game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
		game.statusmode.addInfoDetail(1, "COLLECT JACKPOTS", 2, 0);
		game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
		game.statusmode.addInfoDetail(4, "TOP: "+game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
	}
	/// <summary>
	/// Two independent timers run here. The seconds countdown runs only while timerActive is set.
	/// The jackpot rotation runs on every tick once jackpotWhich is nonzero.
	/// </summary>
	public override void mode_tick()
	{
		if(timerActive)
		{
			// Seconds count only while both controller flags allow it, so the stage timers hold
			// whenever the controller suspends counting.
			if(game.countSeconds && game.flipperAllowCounter)
			{
				secondsTick += 1;
				// 50 counted ticks make one second.
				if (secondsTick == 50)
				{
					secondsTick = 0;
					switch(chasePhase)
					{
						case 1:
						// Stages 1 and 2 share secondsCounter. The counter goes to -1 before the
						// mode ends, so "0" stays on screen for a full second. Jackpots are only
						// lit from chasePhase3StartD on, so running out of time here ends the mode
						// through the restart path of checkWinCondition.
						case 2:
							secondsCounter--;
							if(secondsCounter < 0)
							{
								checkWinCondition();
							}
							else
							{
								audioHelper.countdown(secondsCounter, 10, true);
								// Once the bonus reaches zero the else branch just keeps it at
								// zero, even when shots have added seconds beyond the starting
								// count.
								if (phaseBonus > 0)
								{
									phaseBonus -= phaseBonusDecPerSec;
								}
								else
								{
									phaseBonus = 0;
								}
								updateTimerText();
							}
						break;
						case 3:
							// Stage 3 counts its own multiball timer. At expiry startFinalMBphase
							// clears timerActive, so it runs once, and stage 4 has no countdown.
							secondsCounterMB--;
							//
							if(secondsCounterMB < 0)
							{
								startFinalMBphase();
							}
							else
							{
								audioHelper.countdown(secondsCounterMB, 10, true);
								updateMBtext1();
							}
						break;
					}			
				}
			}
		}

		// Runs every tick, whether or not timerActive is set or seconds are counting.
		if(jackpotWhich > 0)
		{			
			jackpotTimer--;
			if(jackpotTimer == 0)
			{
				// The normal period is set first; jackpotMove then lengthens it when the door
				// super comes up.
				jackpotTimer = jackpotTimerStart;
				jackpotWhich++;
				if(jackpotWhich > 4)
				{
					jackpotWhich = 1;
				}
				
				jackpotMove();

			}
			//
			//attempt
			if (jackpotTimer == 10)
			{
				// Ten ticks before a move, a warning show plays. Phase 3 and phase 4 use different
				// shows. When jackpotWhich is 3, the next step is the door super, which is why the
				// door speech plays then.
				if (chasePhase == 3)
				{
					//MB
					switch(jackpotWhich)
					{
						case 1:
							game.lightShows.jackpotChange1A.play(2, false);
						break;
						case 2:
							game.lightShows.jackpotChange1A.play(2, false);
						break;
						case 3:
							game.lightShows.jackpotChange1B.play(2, false);
							audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
						break;
						case 4:
							game.lightShows.jackpotChange1A.play(2, false);
						break;
					}
				}
				else
				{
					//proto
					switch(jackpotWhich)
					{
						case 1:
							game.lightShows.jackpotChange2A.play(2, false);
						break;
						case 2:
							game.lightShows.jackpotChange2A.play(2, false);
						break;
						case 3:
							game.lightShows.jackpotChange2B.play(2, false);
							audioHelper.speechRange("shoot_the_door_", 3, false, false, false);
						break;
						case 4:
							game.lightShows.jackpotChange2A.play(2, false);
						break;
					}
				}
			}
		}
	}
	public void musicRamp(string rampToWhat, double howLong)
	{
		// Plays the ramp track on the ambience channel and lowers music to the mix level. After
		// howLong seconds the ambience fades out and music returns to full.
		audioHelper.playAmbienceChannel(rampToWhat, 1.0f, 1.0f, false);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1f);
        //
        delaySystem.delay("resumeGrandpaMusic", Name, howLong, () => {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1f, 1f);
        });
	}
	public void setupLeftPath()
	{
		// The chase path cycles left pair, center pair, right pair, center pair, and so on. A side
		// stays lit for 5 seconds and the center for 1 second before the opposite side comes up.
		whichPath = 0;
		//
		for(int i = 0; i < 6; i++)
		{
			// Clears all six path arrows so that only the pair lit below can score.
			game.arrows[erasePathShots[i]].modeHandlerOff(true);
		}
		//
		game.arrows[0].modeHandler(255, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
		{
			// On the left, arrow 0 is worth 250000 and arrow 1 is worth 200000; both pass side
			// true to pathTaken.
			pathTaken(250000, true);
		}));
		game.arrows[1].modeHandler(255, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
		{
			pathTaken(200000, true);
		}));
		//
		game.lightShows.gasChaseShows[0].play(2, true);
		// If no shot is made in 5 seconds, movePath takes over; pathTaken cancels this delay when
		// a shot lands.
		delaySystem.delay("switch_path", Name, 5f, () =>
		{
			movePath();
		});
	}
	//
	public void setupRightPath()
	{
		// Mirror of setupLeftPath: arrow 2 pays 200000 and arrow 3 pays 250000, with side false.
		whichPath = 1;
		//
		for(int i = 0; i < 6; i++)
		{
			game.arrows[erasePathShots[i]].modeHandlerOff(true);
		}
		//	
		game.arrows[2].modeHandler(255, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
		{
			pathTaken(200000, false);
		}));
		game.arrows[3].modeHandler(255, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
		{
			pathTaken(250000, false);
		}));
		//
		game.lightShows.gasChaseShows[2].play(2, true);
		delaySystem.delay("switch_path", Name, 5f, () =>
		{
			movePath();
		});
	}
	
	public void movePath()
	{
		// Center shots 9 and 11 are worth 500000 and take the superDuper lighting.
		for(int i = 0; i < 6; i++)
		{
			game.arrows[erasePathShots[i]].modeHandlerOff(true);
		}	
		game.arrows[9].modeHandler(128, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
								   {
			pathTaken(500000, true, true);
								   }));
		game.arrows[11].modeHandler(128, 255, 255, "blinking", 2, new AnonDelayedHandler(() =>
									{
			pathTaken(500000, true, true);
									}));
		//
		if(whichPath == 1)
		{
			game.lightShows.gasChaseShows[3].play(2, true);
			//
			delaySystem.delay("switch_path", Name, 1f, () =>
			{
				setupLeftPath();
			});
		}
		else
		{
			game.lightShows.gasChaseShows[1].play(2, true);
			//
			delaySystem.delay("switch_path", Name, 1f, () =>
			{
				setupRightPath();
			});
		}
	}
	public void pathTaken(int value, bool side, bool superDuper = false)
	{
		// All chase shots end here. The pending "switch_path" change is cancelled and the arrows
		// are cleared, so a second shot cannot score before the path is rebuilt.
		game.lightShows.gasChaseShows[4].play(2, false);	
		//
		delaySystem.cancel_delayed("switch_path", Name);
		for(int i = 0; i < 6; i++)
		{
			game.arrows[erasePathShots[i]].modeHandlerOff(true);
		}
		//
		rgbMode.runShow(25, false, true, true, true, true);
		//
		if (superDuper)
		{
			lights.deadbarBlink(game.arrowBlue, 1.0f);
		}
		else
		{
			lights.startChainsaw(3, side, game.arrowBlue); 
		}
		game.logicMode.apronFlash(1.0f, true);
		//
		delaySystem.delay("whitedown", Name, 2f, () =>
		{
			rgbMode.runShow(24, true, false, true, true, true);
		});
		//
		chaseProgress++;
		// The shot that reaches chaseTarget pays double; a center shot then gives 1,000,000.
		if(chaseProgress == chaseTarget)
		{			
			//worth something
			game.display.videoSplash("gasChasePhase1_makeShotLast", 100, 0.0f, false, true);
			audioHelper.playSFX("phase1lastShotMade", -1, false, 1.0f, 0.5f, 1.0f);
			game.display.splashTextChunky("victimSlowed", game.TCMoffwhite, game.TCMblack, 0.00f, 12, "VICTIM CHASED", 640, 120, 0, 0f, 1999f, "center");
			game.display.addAnimatedText(new textAnimate(game, "victimSlowed", "chunky", 640, 120, 3, 3, "shake", "single"), "splash");
			game.display.splashTextChunky("victimSlowedValue", game.TCMyellow, game.TCMblack, 0.00f, 16, game.convertScore(value*2), 640, 600, 2, 0f, 1999f, "center");
			//add the score
			addModeScore(value*2);
			//
			chasePhase2StartA();
			game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range (0, 10) > 5));
			// Returning here skips the smaller spin and the delayed refresh below;
			// chasePhase2StartA schedules its own refresh.
			return;
		}
		else
		{
			//shot made but lower value
			game.display.videoSplash("gasChasePhase1_makeShot", 100, 0.0f, false, true);
			// A shot short of the target pays its face value, adds 7 seconds, and restarts the
			// path cycle at the center after 1 second.
			audioHelper.playSFX("phase1shotMade", -1, false, 1.0f, 0.5f, 1.0f);
			game.display.splashTextChunky("victimSlowed", game.TCMoffwhite, game.TCMblack, 0.00f, 12, "VICTIM SLOWED", 640, 120, 0, 0f, 1999f, "center");
			game.display.addAnimatedText(new textAnimate(game, "victimSlowed", "chunky", 640, 120, 3, 3, "shake", "single"), "splash");
			game.display.splashTextChunky("victimSlowedValue", game.TCMyellow, game.TCMblack, 0.00f, 16, game.convertScore(value), 640, 600, 2, 0f, 1999f, "center");
			//add the score
			addModeScore(value);
			//
			secondsCounter += 7;
			//
			delaySystem.delay("switch_path", Name, 1f, () =>
			{
				movePath();
			});
		}
		// Random.Range(0, 10) gives 0..9, so the spin direction flag is true for 6..9, four times
		// in ten.
		game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range (0, 10) > 5));
		//
		delaySystem.delay("update_under_splash", Name, 0.5f, () =>
		{
			update_display();
		});
	}
	//


	public void tiedUpShotCheck(int whichShot)
	{
		// Example: with one previous win a tie-up is worth 250000 × 2 = 500000.
		int tieUpBonusValue = 250000*(game.logicMode.gasChaseWins+1);
		// A slot in state 0 falls through both cases and gives nothing, but the count checks below
		// still run.
		switch(tiedUpState[whichShot])
		{
			// First hit on a lit slot: it counts toward the tie-ups, adds 8 seconds, and the slot
			// moves to state 10.
			case 1:
				//awarding for bound ball
				tiedShotsMade++;
				//
				secondsCounter += 8;
				rgbMode.setFlash("topper", 0, 40, game.kitWhite);
				rgbMode.setFlash("speakers", 0, 40, game.kitWhite);
				//
				System.Text.StringBuilder newText = new System.Text.StringBuilder("sally_tie_");
				newText.Append(""+tiedShotsMade);
				game.display.videoSplash(newText.ToString(), 100, 0.0f, false, true);
				audioHelper.playSFX("tieUpSound", -1, false, 1.0f, 0.5f, 1.0f);
				audioHelper.speechRange("tieup_", 5, false,false,false);
				//
				game.toggleRot();
				//
				game.display.splashTextChunky("tieupvalueX", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12, "TIE-UP", 640, 200, 0, 0f, 1999f, "center");
				game.display.addAnimatedText(new textAnimate(game, "tieupvalueX", "chunky", 640, 200, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2f, true);
				game.display.splashTextChunky("tieupvalueA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 20, game.convertScore(tieUpBonusValue), 640, 380, 2, 0f, 1999f, "center");
				game.display.addAnimatedText(new textAnimate(game, "tieupvalueA", "chunky", 640, 380, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
                game.display.addAnimatedText(new textAnimate(game, "tieupvalueA", "chunky", 640, 380, 2, 2, "shake", "chainEnd"), "splash");



				//
				delaySystem.delay("tieup_BG", Name, 0.25f, () =>
				{
					update_display();
				});
				// The award added here is the shown tieUpBonusValue, before the character
				// multiplier.
				addModeScore(tieUpBonusValue);
				//
				tiedUpState[whichShot] = 10;
			break;
			// Hitting an already tied slot pays a sixth of the tie-up value after integer
			// division; 250000 / 6 gives 41666.
			case 10:
				//know better, dude
				audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f, 1.0f);
				addModeScore(tieUpBonusValue/6);
			break;
		}
		//
		if(tiedShotsMade == 1)
		{
			// These lines depend only on the count, so hitting a tied slot while the count is 1 or
			// 3 plays the line again.
			audioHelper.playVoice("night_gas_no_need_to_do_that", false,false);
		}
		if(tiedShotsMade == 3)
		{
			audioHelper.playVoice("night_gas_what_are_you_doing", false,false);
		}
		//
		//check if all tiedup
		if (tiedShotsMade >= tieUpsNeeded)
		{
			// Reaching tieUpsNeeded ends the tie-ups and opens the door for the multiball start.
			chasePhase3StartA();
			
		}
		else
		{
			// Shows how many tie-ups remain, for example "2 MORE TO GO" with 4 needed and 2 made.
			System.Text.StringBuilder newText = new System.Text.StringBuilder();
			newText.Append(tieUpsNeeded-tiedShotsMade);
			newText.Append(" MORE TO GO");
			lights.flashDelay(game.arrowBlue, 1.0f);
			game.display.splashTextChunky("tieProgressX", game.TCMyellow, game.TCMblack, 0.00f, 10, newText.ToString(), 640, 620, 4, 0f, 1999f, "center");
		}
	}
	//
	public void jackpotBuildScreen(int theValue)
	{
		// theValue is the build value set up on the build shots for the current stage, scaled by
		// wins plus one. A stage-1 loop worth 150000 with one previous win adds 300000 to
		// jackpotValue.
		game.display.videoSplash("chaseJackpotBuild", 100, 0.0f, false, true);
		audioHelper.playSFX("jackpot_build_SFX", -1, false, 1.0f, 0.5f, 1.0f);
		rgbMode.setFlash("speakers", 0, 30, game.kitYellow);
		//
		jackpotValue += theValue*(game.logicMode.gasChaseWins+1);
		//
		game.display.splashTextChunky("jackpotB A", game.TCMyellow, game.TCMblack, 0.00f, 10, "NEW JACKPOT VALUE", 640, 460, 0, 0f, 1999f, "center");
		game.display.addAnimatedText(new textAnimate(game, "jackpotB A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3f, false);
		game.display.splashTextChunky("jackpotB B", game.TCMyellow, game.TCMblack, 0.00f, 16, game.convertScore(jackpotValue), 640, 600, 2, 0f, 1999f, "center");
		
		// Refreshes the prompts after the splash so that the new boost and jackpot are drawn.
		delaySystem.delay("update_under_splashBUILD", Name, 0.5f, () =>
		{
			update_display();
		});
	}
	//
	//
	//chasePhase
	public void chasePhase1Start()
	{
		// Entered only from evt_mode_front_scoop_eject while chasePhase is 0. It starts the
		// countdown that the constructor set up.
		chasePhase = 1;
		timerActive = true;
		//
		whichPath = 0;
		// Random.Range(0, 9) gives 0..8, so the right side starts three times in nine.
		if (UnityEngine.Random.Range (0,9) > 5)
		{
			whichPath = 1;
			setupRightPath();
		}
		else
		{
			setupLeftPath();
		}
		//
		game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, 
								   (whichVideo, whatever1, whatever2) =>
		{
			// The loop shots 8 and 22 build the jackpot through the whole chase stage.
			jackpotBuildScreen(whichVideo);
		}, false, 50000*jackpotBuildScaler);
		//
		game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 50000*jackpotBuildScaler);
		//
		nextJackpotBoost = 50000*jackpotBuildScaler;
		//
		updateNightChaseInfoPhase1();
	}
	//
	//
	public void chasePhase2StartA() //make shot victim slowed
	{
		// Chase bonus is 25000 per remaining second per win plus one; 20 seconds with no wins
		// gives 500,000, paid in sendModeTotals. chasePhase stays 1 and the timer keeps running
		// until the door scoop is hit.
		chaseBonus = secondsCounter*(25000*(game.logicMode.gasChaseWins+1));
		//
		lightShowManager.stop_all();
		//
		doorModeState = 1;
		delaySystem.delay("chasePhase2StartA_BG", Name, 1f, () =>
		{
			update_display();
		});
		//
		game.doorMode.changeDoor("open", true);
		//
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		game.arrows[22].modeHandlerOff(true);
		// Every other arrow is cleared, so the door and the two build shots below are the only
		// live targets.
		game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 4, false, false);
		//
		game.arrows[1].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 30000*jackpotBuildScaler);
		//
		game.arrows[2].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 30000*jackpotBuildScaler);
		//
		nextJackpotBoost = 30000*jackpotBuildScaler;
		//
		game.doorMode.doorScoopAutoKick = false;
		musicRamp("gasNight_ramp_1", 15f);
		// The reason shown if time runs out before the door is hit.
		failReason = "DOOR ENTERS GAS STATION";
	}
	//
	public void chasePhase2StartB() //hit door, start phase2
	{
		//
		timerActive = false;
		// The timer stops while the stage change plays; chasePhase2StartC restarts it with a new
		// count.
		delaySystem.delay("closeDoorTimed", Name, 3.1f, () =>
		{
			closeDoorTimed();
		});
		//
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		// The door shot is released and doorModeState leaves 1, so further door scoop hits just
		// eject.
		game.arrows[10].modeOff();
		//
		doorModeState = 99;		
		//
		game.logicMode.setModeColor(game.arrowLightYellow, false);
		//
		lights.apronFadeTo(game.arrowLightYellow, 0.5f);
		lights.deadbarFadeTo(game.arrowWhite, 0.7f);
		game.logicMode.apronGI(true);
		//
		game.display.videoSplash("gasChasePhase2Start", 100, 0.0f, false, true);
		//
		if(phaseBonus > 0)
		{
			// Pays whatever phase bonus remained when the door was hit.
			addModeScore(phaseBonus);
			//
			game.display.splashTextChunky("phaseBonus", game.TCMoffwhite, game.TCMblack, 0.00f, 10, "PHASE BONUS", 640, 470, 0, 0f, 1999f, "center");
			game.display.splashTextChunky("bonusValue", game.TCMoffwhite, game.TCMblack, 0.00f, 14, game.convertScore(phaseBonus), 640, 590, 2, 0f, 1999f, "center");
		}
		//
		game.doorMode.doorScoopAutoKick = true;
		//
		delaySystem.delay("chasePhase2StartC", Name, 5.5f, () =>
		{
			// The tie-up stage starts after the 5.5-second intro.
			chasePhase2StartC();
		});
		//
		audioHelper.speechRange("gasNight_enter_", 4, false,false,false);
		audioHelper.playVoice("cooperate!", false,false);
		//
		delaySystem.delay("secondMusicRamp", Name, 5f, () => {
		musicRamp("gasNight_ramp_2", 13f);
		});
		//
		updateNightChaseInfoPhase2();
		//
		game.logicMode.backglassPercentage(40f);
	}
	public void chasePhase2StartC()
	{
		// The second stage gets its own starting time, with a larger base and a larger last
		// argument than stage 1.
		chasePhase = 2;
		//
		secondsStart = game.calculateSeconds(80, game.logicMode.gasChaseWins, 5, 40);
		secondsCounter = secondsStart;
		//
		phaseBonus  = secondsCounter*(100000*(game.logicMode.gasChaseWins+1));
		phaseBonusDecPerSec = phaseBonus/secondsCounter;
		//draw it
		update_display();
		//
		game.doorMode.rearScoopTimer(0.25f, true, true, true, true);
		timerActive = true;
		//
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		//
		tiedShotsMade = 0;
		// Old tie-up state is cleared before the slots for this stage are lit.
		for(int i = 0; i < 6; i++)
		{
			tiedUpState[i] = 0;
		}
		for(int i = 0; i < tieUpsNeeded; i++)
		{
			tiedUpState[tieUpSpawns[i]] = 1;
			// The callback forwards its first parameter to tiedUpShotCheck, which reads it as a
			// slot index into tiedUpState. It must therefore be the spawn slot 0..5 given as the
			// last argument, not the arrow number.
			game.arrows[tiedUpShots[tieUpSpawns[i]]].modeHandler(game.arrowColorBlue, "blinking", 4, (whichVideo, whatever1, whatever2) =>
			{
				tiedUpShotCheck(whichVideo);
			}, true, tieUpSpawns[i]);
		}
		//
		game.arrows[8].modeHandler(game.arrowColorBuild, "blinking", 2, 
								   (whichVideo, whatever1, whatever2) =>
		{
			jackpotBuildScreen(whichVideo);
		}, false, 70000*jackpotBuildScaler);
		//
		game.arrows[22].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 70000*jackpotBuildScaler);
		//
		nextJackpotBoost = 70000*jackpotBuildScaler;
		// The reason shown if time runs out before all tie-ups are made.
		failReason = "MAKE TIE-UP SHOTS";
		//
		rgbMode.runShow(19, true, false, true, true, false);	
	}
	//chasePhase3
	public void chasePhase3StartA() //make shot victim slowed
	{
		// Tie-up bonus is 30000 per remaining second per win plus one, paid in sendModeTotals.
		// chasePhase stays 2 here, which the door scoop and shutdown handlers both rely on.
		tieUpBonus = secondsCounter*(30000*(game.logicMode.gasChaseWins+1));
		//
		doorModeState = 1;
		delaySystem.delay("chasePhase3StartA_BG", Name, 1f, () =>
		{
			update_display();
		});
		//
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		game.arrows[22].modeHandlerOff(true);
		game.arrows[10].modeSet(this, game.arrowColorModeActive, "blinking", 4, false, false);
		//
		game.doorMode.changeDoor("open", true);
		game.doorMode.doorScoopAutoKick = false;
		//
		game.lightShows.doorPrompt.play(2, true);
		//
		//
		game.arrows[1].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 60000*jackpotBuildScaler);
		//
		game.arrows[2].modeHandler(game.arrowColorBuild, "blinking", 2, 
									(whichVideo, whatever1, whatever2) =>
		{
				jackpotBuildScreen(whichVideo);
		}, false, 60000*jackpotBuildScaler);
		//
		nextJackpotBoost = 60000*jackpotBuildScaler;
		//
		audioHelper.playVoice("costOfElectricity", false,false);
		musicRamp("gasNight_ramp_3", 18.0f);

		//
		rgbMode.setFade("topper", 30, true, game.kitBlue, game.kitYellow);
		rgbMode.setFade("speaker", 30, true, game.kitYellow, game.kitBlue);
	}	
	//
	public void chasePhase3StartB1() //start multiball
	{
		// The ball is held by the door scoop handler; from here the steps run closed door, phase
		// bonus, shutdown, then the multiball show.
		game.doorMode.changeDoor("closed", true);
		//
		lightShowManager.stop_all();
		game.hookLockMode.hookLockPause(true);
		game.hookLockMode.captiveBallHookAdvance(false);

		lights.deadbarFadeTo(game.arrowOff, 4f);
		game.logicMode.apronFadeOut(3);

		//
		timerActive = false;
		//
		game.arrows[10].modeOff();
		// Leaving doorModeState 1 stops later door scoop hits from starting this again.
		doorModeState = 99;
		//
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		//
		game.display.videoSplash("gasChasePhase3Start", 100, 0.0f, false, true);
		delaySystem.delay("gasNight_capture", Name, 1f, () =>
		{
			audioHelper.speechRange("gasNight_capture_", 4,  false,true,true);
		});

		//
		if(phaseBonus > 0)
		{
			// Pays what remained of the tie-up stage's phase bonus.
			addModeScore(phaseBonus);
			//
			game.display.splashTextChunky("phaseBonus", game.TCMoffwhite, game.TCMblack, 0.00f, 10, "PHASE BONUS", 640, 470, 0, 0f, 1999f, "center");
			game.display.splashTextChunky("bonusValue", game.TCMoffwhite, game.TCMblack, 0.00f, 14, game.convertScore(phaseBonus), 640, 590, 2, 0f, 1999f, "center");
		}
		//
		game.doorMode.doorScoopAutoKick = true;	
		//
		delaySystem.delay("chasePhase3StartB2", Name, 4.5f, () =>
		{
			// shutdown asks the logic mode to run its shutdown sequence. evt_shutdown_complete
			// starts the multiball only while chasePhase is still 2.
			shutdown();
		});
		//
		failReason = "MAKE JACKPOTS";
	}
	//Shutdown Controls
	public bool evt_shutdown_complete()
	{
		// Shutdowns finishing in any other phase are ignored, so the multiball show starts only
		// through the tie-up path.
		if (chasePhase == 2)
		{
			chaseBigShowA();
		}
		return true;
	}
	public void shutdown()
	{
		game.logicMode.shutdown_start(null);
	}
	//
	//
	public void chaseBigShowA() //shutdown_finished
	{
		//destroy the door open chance
		game.doorMode.changeDoor("closed", true);
		//
		timerActive = false;
		//
		game.arrows[10].modeOff();
		doorModeState = 99;
		//
        game.display.videoSplash("chaseMBstart", 100, 0.0f, false, true);
		audioHelper.playSFX("chaseMBstart", -1, false, 1.0f, 0.5f, 1.0f);
		//
		secondsCounterMB = 50-(game.logicMode.gasChaseWins*5);
		if (secondsCounterMB < 20)
		{
			secondsCounterMB = 20;
		}
		//
		jackpotBonus = 500000+(game.logicMode.gasChaseWins*100000);
		//
		shakesLeft = 1;
		// Three shakes run 1.5 seconds apart at about 0.4, 1.9 and 3.4 seconds. The balls are
		// added at 4.6 seconds, and phase 3 starts at 6 seconds.
		delaySystem.delay("gasShakeIt", Name, 0.4f, () =>
		{
			shakeIt();
		});
		//
		delaySystem.delay("gasShakeItY", Name, 4.6f, () =>
		{
			chasePhase3StartC();
		});
		//
		delaySystem.delay("chasePhase3StartC", Name, 6f, () =>
		{
			chasePhase3StartD();
		});
		//
		failReason = "KEEP BALLS ACTIVE";
	}
	public void chasePhase3StartC()
	{
		// Sets up lights and the ball save, then adds two balls; chasePhase is still 2 until
		// chasePhase3StartD runs.
		game.logicMode.backglass(true);
		game.logicMode.backglassBlink(2f);
		//
		game.logicMode.setModeColor(game.arrowLightBlue, false);
		//
		lights.apronFadeBetweenCross(game.arrowRed, game.arrowWhite, 2);
		game.logicMode.apronGI(true);
		game.logicMode.giBinaryControl(true);
		game.logicMode.update_lamps();
		lights.deadbarFadeBetweenCross(game.arrowRed, game.arrowWhite, 1);

		//
		lights.blink(game.arrowWhite, 2f, game.arrowYellow);
		rgbMode.setFlash("topper", 0, 60, game.kitBlue);
		rgbMode.setFlash("speakers", 0, 60, game.kitBlue);
		game.lightShows.chaseMBstart.play(2, false);
		delaySystem.delay("topperRevertXXX", Name, 2f, () =>
		{
			rgbMode.setFade("topper", 25, true, game.kitWhite, game.kitBlue);
			rgbMode.setFade("speakers", 25, true, game.kitBlue, game.kitWhite);
		});
		//
		game.logicMode.checkComboBarPaintButtons();
		//
		game.trough.suppressMBsavePrompt = true;
		game.knockershakermode.shake_1p5_sec();
		delaySystem.delay("tiltRevert", Name, 3f, () =>
		{
			game.tiltmode.setTiltSuppress(false);
		});
		//
		int startBallTimer = 200;
		// The multiball ball save gets 200 in the ball save mode's own units.
		game.ballsavemode.startMBsave((float)startBallTimer);
		game.trough.addMultiballs(2);
		//
		game.logicMode.update_lamps();
	}
	public void chasePhase3StartD()
	{
		// From here the seconds tick counts secondsCounterMB, and evt_grinder_tick starts paying.
		chasePhase = 3;
		//
		delaySystem.delay("gasNight_return", Name, 2f, () =>
		{
			audioHelper.speechRange("gasNight_return_", 4, false,false,false);
		});
		//
		setEyeballs(true);
		audioHelper.playMusicChannel("mb_3", 1.0f, 1.0f, true);
		//
		timerActive = true;
		update_display();
		game.doorMode.rearScoopTimer(0.25f, true, true, true, true);

		game.doorMode.doorScoopAutoKick = true;
		// The first jackpot set stays lit twice as long: 300 ticks with no wins.
		jackpotTimer = jackpotTimerStart*2;
		jackpotWhich = 1;
		jackpotMove();
        //
        game.logicMode.grinderEnableTicks(20);
        game.logicMode.grinderEnable(5, true, true, true, new Color32(255,255,0,255), true);
		//
		updateNightChaseInfoPhase3();
	}
	
	//
	//Final multiball
	public void startFinalMBphase()
	{
		// Entered once when the multiball timer expires. It sets chasePhase 4, which doubles every
		// jackpot multiplier and lets evt_MBover end the mode.
		game.ballsavemode.saveFrameCounterMB = 1;
		game.logicMode.update_lamps();
		game.logicMode.setModeColor(game.arrowVeryDarkRed, false);
		lights.apronFadeBetweenCross(game.arrowRed, game.arrowVeryDarkRed, 0.5f);
		lights.deadbarFadeBetweenCross(game.arrowVeryDarkRed, game.arrowRed, 0.5f);
		//
		game.trough.suppressMBsavePrompt = false;
		timerActive = false;
		//
		chasePhase = 4;
		//
		jackpotTimerStart = 100-(10*game.logicMode.gasChaseWins);
		if (jackpotTimerStart < 50)
		{
			jackpotTimerStart = 50;
		}
		jackpotTimer = jackpotTimerStart;
		//
		game.display.videoSplash("eternalMBover", 100, 0.0f, false, true);
		audioHelper.playSFX("eternalMBover", -1, false, 1.0f, 0.5f, 1.0f);
		game.toggleRot();
		game.display.splashTextChunky("ETover1", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12, "ETERNAL MULTIBALL", 580, 150, 0, 0f, 1999f, "center");
		//
		game.display.addAnimatedText(new textAnimate(game, "ETover1", "chunky", 580, 150, 3, 3, "shake", "single"), "splash");
		//
		game.display.splashTextChunky("ETover2", game.TCMoffwhite, game.TCMred, game.rotationToggle, 20, "OVER", 580, 340, 4, 0f, 1999f, "center");
		game.display.addAnimatedText(new textAnimate(game, "ETover2", "chunky", 580, 340, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "ETover2", "chunky", 580, 340, 4, 4, "shake", "chainEnd"), "splash");
        delaySystem.delay("eternalChampeons", Name, 0.5f, () =>
		{
			update_display();
		});
	}
	//
	//
	//leftovers
	public void shakeIt()
	{
		// Each call plays the next show in gasChaseShows starting at index 6, so the three calls
		// play 6, 7 and 8.
		game.knockershakermode.shakeItBaby(250, 25);
		game.lightShows.gasChaseShows[shakesLeft+5].play(2, false);
		game.doorMode.leatherfaceShowTurn(50);
		shakesLeft++;
		// shakesLeft has already been incremented, so calls made with 1, 2 and 3 schedule another
		// call, and the call made with 3 ends the chain at 4.
		if(shakesLeft < 4)
		{
			delaySystem.delay("gasShakeItX", Name, 1.5f, () =>
			{
				shakeIt();
			});
		}
	}
	public void closeDoorTimed()
	{
		game.doorMode.changeDoor("closed", true);
	}
	//
	//jackpots
	public void jackpotMove()
	{
		// Only one jackpot set is lit at a time; all main arrows are cleared first.
		for(int i = 0; i < 14; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		//
		if (chasePhase == 3)
		{
			audioHelper.playSFX("jackpotChangeA", -1, false, 1.0f, 0.5f, 1.0f);
		}
		else
		{
			audioHelper.playSFX("jackpotChangeB", -1, false, 1.0f, 0.5f, 1.0f);
		}
		// Sets and base multipliers: 1 lights arrows 0 and 3 at 3×, 2 lights arrows 1 and 2 at 1×,
		// 3 lights the center 9 and 11 at 2×, 4 lights the door super at 4×.
		switch(jackpotWhich)
		{
			case 1: //up
				// Leaving the super step closes the door that step 4 opened.
				game.doorMode.changeDoor("closed", true);
				game.arrows[0].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(3.0f);
				}, false);
				game.arrows[0].showSplat = true;
				game.arrows[3].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(3.0f);
				}, false);
				game.arrows[3].showSplat = true;
				break;
			case 2: // down
				game.arrows[1].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(1.0f);
				}, false);
				game.arrows[1].showSplat = true;
				game.arrows[2].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(1.0f);
				}, false);
				game.arrows[2].showSplat = true;
				break;
			case 3: // center
				game.arrows[9].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(2.0f);
				}, false);
				game.arrows[9].showSplat = true;
				game.arrows[11].modeHandler(game.arrowColorJackpot, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(2.0f);
				}, false);
				game.arrows[11].showSplat = true;
				break;
			case 4: //super
				game.doorMode.changeDoor("open", true);
				game.arrows[10].modeHandler(game.arrowColorSuper, "blinking", 4, (whichVideo, whatever1, whatever2) =>
				{
					jackpotCollect(4.0f, true);
				}, false);
				// The super stays lit for one and a half periods, for example 225 ticks when the
				// period is 150.
				jackpotTimer = jackpotTimerStart+(jackpotTimerStart/2);
				break;
		}
	}
	//
	public void jackpotCollect(float shotMux, bool isSuper = false)
	{
		// Any collected jackpot makes modeWasWon true, so collecting one is what wins the mode.
		jackpotsCollected++;
		
		game.toggleRot();
		// The counter advances before use, so the first frenzy video is clip 2.
		frenzyJPclip++;
		if(frenzyJPclip > 4)
		{
			frenzyJPclip = 1;
		}
		//
		if (chasePhase == 4)
		{
			// Phase 4 doubles the multiplier, so the door super becomes 8×.
			shotMux *= 2;
		}
		int jpValue = jackpotValue+jackpotBonus;
		// Example: jackpotValue 500000 plus jackpotBonus 500000 on a center shot gives 1,000,000 ×
		// 2 = 2,000,000, or 4,000,000 in phase 4.
		jpValue *= (int)shotMux;
		//
		if(isSuper)
		{
			lights.blink(game.arrowMagenta, 2f, game.arrowMagenta);
            game.display.videoSplash("frenzy_super_jackpot", 100, 0.0f, false, true);
			game.display.splashTextChunky("jackpotT", game.arrowColorSuper, game.TCMblack, game.rotationToggle, 12, "SUPER "+shotMux+"X JACKPOT", 640, 230, 0, 0f, 1999f, "center");
			game.display.addAnimatedText(new textAnimate(game, "jackpotT", "chunky", 640, 230, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2f, true);
			isSuper = true;
			game.lightShows.jackpotSuperGet.play(2, false);
			game.knockershakermode.shake_1_sec();
			rgbMode.setFlash("topper", 0, 40, game.kitMagenta);
			rgbMode.setFlash("speakers", 0, 40, game.kitMagenta);
			audioHelper.playSFX("jackpot_super_SFX", -1, false, 1.0f, 0.5f, 1.0f);
			game.slingmode.jackpotSpeech(true, 0.5f);
			game.logicMode.backglassBlink(2f);

		}
		else
		{
			lights.blink(game.arrowRed, 1f, game.arrowLightMagenta);
            //
            game.display.videoSplash("frenzy_jackpot_"+frenzyJPclip, 100, 0.0f, false, true);
			//
			game.display.splashTextChunky("jackpotT", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12, "FRENZY "+shotMux+"X JACKPOT", 640, 230, 0, 0f, 1999f, "center");
			game.display.addAnimatedText(new textAnimate(game, "jackpotT", "chunky", 640, 230, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2f, true);
			rgbMode.setFlash("topper", 0, 40, game.kitRed);
			rgbMode.setFlash("speakers", 0, 40, game.kitRed);
			audioHelper.playSFX("jackpot_SFX", -1, false, 1.0f, 0.5f, 1.0f);
			game.slingmode.jackpotSpeech(false, 0.5f);
			game.logicMode.backglassBlink(1f);
		}
		//
		game.display.splashTextChunky("jpValue", game.TCMoffwhite, game.TCMred, game.rotationToggle, 18, game.convertScore(jpValue), 640, 420, 2, 0f, 1999f, "center");
		game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 420, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 420, 4, 4, "shake", "chainEnd"), "splash");
        // The bonus line is shown only while jackpotBonus is above zero.
        if(jackpotBonus > 0)
		{
			System.Text.StringBuilder newText = new System.Text.StringBuilder("+ JACKPOT BONUS: ");
			newText.Append(game.convertScore(jackpotBonus));
			game.display.splashTextChunky("bonusValueXXX", game.TCMyellow, game.TCMblack, 0.00f, 6, newText.ToString(), 640, 620, 0, 0f, 1999f, "center");
		}
		//
		addModeScore(jpValue);
		// Tracks the full multiplied jackpot values for the totals screen.
		jackpotTotal += jpValue;
		//
		delaySystem.delay("changeJackpotShotsB", Name, 0.5f, () =>
		{
			update_display();
		});
		//
		game.doorMode.leatherfaceSpin(2, (UnityEngine.Random.Range (0, 10) > 5));
		//
		//
		delaySystem.delay("update_under_splashMB", Name, 0.5f, () =>
		{
			update_display();
		});
	}
	//

	
	//events
	public bool evt_mode_front_scoop_eject()
	{
		// The front scoop eject starts the chase only from phase 0; later ejects are ignored.
		if (chasePhase == 0)
		{
			chasePhase1Start();
		}
		return true;
	}
	public bool evt_mode_door_scoop()
	{
		// The door scoop advances the mode only in phases 1 and 2 and only while doorModeState is
		// 1. Every other hit ejects the ball after 0.75 seconds.
		switch(chasePhase)
		{
			case 1:
				if(doorModeState == 1)
				{
				    audioHelper.playSFX("gasNightDoor", -1, false, 1.0f, 0.5f, 1.0f);
					chasePhase2StartB();
				}
				else
				{
					delaySystem.delay("eject_door_scoopyXXA", Name, 0.75f, () =>
					{
						game.doorMode.rearScoopTimer(0.10f, true, false, false, false);
					});
				}
			break;
			case 2:
				if(doorModeState == 1)
				{
					audioHelper.playSFX("gasNightDoor", -1, false, 1.0f, 0.5f, 1.0f);
					chasePhase3StartB1();
				}
				else
				{
					delaySystem.delay("eject_door_scoopyXXA", Name, 0.75f, () =>
					{
						game.doorMode.rearScoopTimer(0.10f, true, false, false, false);
					});
				}
			break;
			case 4:
				delaySystem.delay("eject_door_scoopyXXA", Name, 0.75f, () =>
				{
					game.doorMode.rearScoopTimer(0.10f, true, false, false, false);
				});
			break;
			default:
				delaySystem.delay("eject_door_scoopyXXA", Name, 0.75f, () =>
				{
					game.doorMode.rearScoopTimer(0.10f, true, false, false, false);
				});
			break;
		}
		return true;
	}
	public bool evt_doorKnocked()
	{
		// Reacts only in chasePhase 3, and only for doorModeState 100.
		switch(chasePhase)
		{
			case 3:
				switch(doorModeState)
				{
					case 100:	
						game.display.videoBase("lookWhatBrother", -1);
						//
						audioHelper.playSFX("lookWhatBrother", -1, false, 1.0f, 0.5f, 1.0f);
					break;
					case 110:
					break;
				}
			break;
		}
		return true;
	}
	//
	//
	public bool evt_eyeball_left() 
	{
		// Blinks the hit eye, then restores both eyes' pulse after 1 second.
		pinAPI.blinkLight("back_left_eyeball", game.arrowColorModeActive, 1, 1);
		delaySystem.delay("eyeBallRevertA", Name, 1f, () =>
		{
			setEyeballs(true);
		});
		eyeballNightChase("eyeballCollectLeft");
		return true;
	}
	public bool evt_eyeball_right()
	{
		pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive, 1, 1);
		delaySystem.delay("eyeBallRevertB", Name, 1f, () =>
		{
			setEyeballs(true);
		});
		eyeballNightChase("eyeballCollectRight");
		return true;
	}
	public void eyeballNightChase(string whichVideo)
	{
		// Eyeball hits pay nothing while sallyValue is 0.
		if(game.logicMode.sallyValue == 0)
		{
			return;
		}
		//
		int eyeballValue = game.logicMode.sallyValue/4;
		// Pays a quarter of sallyValue, doubled during the ricochet window; a sallyValue of 400000
		// gives 100000, or 200000 on a quick second hit.
		game.display.videoSplash(whichVideo, 100, 0.0f, false, true);
		//
		if (game.logicMode.sallyRicochet)
		{
			game.display.splashTextChunky("sallyValueTextAAA", game.TCMyellow, game.TCMblack, 0.00f, 10, "2X RICOCHET BONUS", 640, 80, 2, 0f, 1999f, "center");
			eyeballValue *= 2;
		}
		//
		game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0.00f, 12, "SALLY BONUS", 640, 450, 0, 0f, 1999f, "center");
		game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450, 0, 100, "zoom", "single"), "splash").setScaleTime(0.25f, true);
		game.display.splashTextChunky("sallyValueValue", game.TCMgreen, game.TCMblack, 0.00f, 14, game.convertScore(eyeballValue), 640, 600, 2, 0f, 1999f, "center");
		game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");
		//
		audioHelper.playSFX("eyeCollectSFX", -1, false, 1.0f, 0.5f, 1.0f);
		addModeScore(eyeballValue);
		//
		game.logicMode.sallyRicochet = true;
		delaySystem.delay("sallyRicochetOFF", Name, 0.75f, () =>
		{
			game.logicMode.sallyRicochet = false;
		});
	}
	/// <summary>
	/// true pulses both eyes green and false disables them; endGasChaseMode turns them off.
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
	//
	public bool evt_MBstackStarted()
	{
		// Marks that a multiball was stacked on this mode; endGasChaseMode uses it to reset the
		// hook lock.
		MBstackedOnThis = true;
		return true;
	}
    public bool evt_grinder_tick()
    {
        // Grinder ticks pay 3200 each only in the multiball phases 3 and 4.
        if (chasePhase > 2)
        {
            int grindChoose = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + grindChoose, -1, false, 1.0f, 0.5f, 1.0f);
            game.logicMode.apronFlash(0.2f, false);
			lights.apronLeft.flash(game.arrowYellow, 0.2f);
			addModeScore(3200);
        }
        return true;
    }
    public void setWinState()
    {
        // Counts the win, disables this mode and clears its progress before checking for wizard
        // modes.
        game.logicMode.gasChaseWins++;
        game.logicMode.gasChaseEnable = false;
        game.logicMode.gasChaseProgress = 0;
        game.logicMode.checkForWizardModes();
        //
        switch (game.players[game.getCurrentPlayer() - 1].leftRampLitWas)
        {
            // Restores whichever left-ramp feature was lit before this mode, then clears the saved
            // value so it is restored only once.
            case "gasStationEnable":
                game.logicMode.gasStationEnable = true;
                break;
            case "grandpaEnable":
                game.logicMode.grandpaEnable = true;
                break;
        }
        game.players[game.getCurrentPlayer() - 1].leftRampLitWas = "";
    }
    public void setRestartState()
    {
        // After a loss the mode stays enabled, with progress set to 2.
        game.logicMode.gasChaseEnable = true;
        game.logicMode.gasChaseProgress = 2;
    }
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        // The chase and tie-up bonuses are paid only here, 0.3 seconds later and without the
        // record splash, though the record flag can still be set.
        addModeScore(chaseBonus+tieUpBonus, 0.3f, false);
		//
		game.showTotalsMode.addModeTotal("NIGHT CHASE", "CHASE BONUS", game.convertScore(chaseBonus), modeStatus);
		game.showTotalsMode.addModeTotal("NIGHT CHASE", "TIE UP BONUS", game.convertScore(tieUpBonus), modeStatus);
		game.showTotalsMode.addModeTotal("NIGHT CHASE", "JACKPOTS", game.convertScore(jackpotTotal), modeStatus);
		game.showTotalsMode.addModeTotal("NIGHT CHASE", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }
    public bool endGasChaseMode(bool resetDisplay)
    {
        // The record is written only when this play beat it; the total saved is the
        // multiplier-scaled mode total.
        if (modeScoreBeatFlag)
        {
            //mode high score now recorded in database
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
		//
		game.logicMode.backglass(true);
        //
		delaySystem.cancel_delayed_mode(Name);
		// Cancels every delay scheduled under this mode's name, which stops any pending path,
		// shake, phase or refresh call, along with the "music" group.
		delaySystem.cancel_delayed_mode("music");
		//
		setEyeballs(false);
		game.logicMode.eyeBallsBuildSally = true;
		//
		game.logicMode.apronGI(true);
		lightShowManager.stop_all();
		// Clears arrows 0 through 22, which covers the loop shot 22 as well as the main shots.
		for(int i = 0; i < 23; i++)
		{
			game.arrows[i].modeHandlerOff(true);
		}
		//
		game.logicMode.grinderDisableTicks();
        // A ball still on the grinder is dumped; otherwise the grinder is simply disabled.
        if (game.logicMode.isGrinding)
        {
            game.display.Text("Ball on grinder, dumping...");
            game.logicMode.dumpGrinder(true);
        }
        else
        {
            game.logicMode.grinderDisable(true);
        }
		//
		game.doorMode.doorScoopAutoKick = true;
		game.hookLockMode.captiveBallHookAdvance(true);
		game.hookLockMode.hookLockPause(false);

		// The hook lock is reset only when a multiball was stacked on this mode after the tie-up
		// stage.
		if (chasePhase > 2 && MBstackedOnThis)
        {
			game.hookLockMode.resetHookLock(true, true);
        }
		
		game.logicMode.unpauseSelection();
		//
		if(game.logicMode.progressEnable() && !game.tiltmode.tilted)
		{
			// The closing music and ending LCD state play only if progress could be re-enabled and
			// the game is not tilted.
			audioHelper.playMusicChannel("gasNight_ramp_4", 0.25f, 1.0f, false);
			game.basegamemode.LCDstate = basegameMode.gameStates.ending;
		}
		//
		game.basegamemode.setModeJustCompleted("NIGHT CHASE");
		game.logicMode.update_lamps();
		// Clearing this flag makes the refresh events stop redrawing this mode's prompts.
		modestarted = false;
        //
        game.addToTerminateList(Name, this);
        return true;
    }
    public bool modeWasWon()
    {
        // A tilt always counts as a loss.
        if (game.tiltmode.tilted)
        {
            return false;
        }
        bool modeWasWon = false;
        // One collected jackpot is enough to win, and it also reports the completion to the logic
        // mode.
        if (jackpotsCollected > 0)
        {
            modeWasWon = true;
            game.logicMode.modeCompletedCheck(true);
        }
        return modeWasWon;
    }
    public void checkWinCondition()
    {
        // Ends the mode with the totals screen. On a loss under tilt the totals are skipped
        // entirely, though the restart state is still set.
        if (modeWasWon() == true)
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endGasChaseMode(false);
        }
        else
        {
            setRestartState();
            //now quit.
            if (game.tiltmode.tilted == false)
            {
                // A loss shows the failReason of the stage the player was in.
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
            endGasChaseMode(false);
        }
    }
    //
    public bool evt_ball_ending()
    {
        //used to remove ball
        if (modeWasWon() == true)
        {
            // At ball end the totals are queued but not run here, and the mode always ends
            // afterwards.
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState();
            sendModeTotals(failReason);
        }
        endGasChaseMode(false);
        return true;
    }
	//
	public bool evt_MBover()
	{
		// Draining to the end of multiball only ends the mode in phase 4; earlier multiball ends
		// are ignored.
		if (chasePhase != 4)
		{
			return true;
		}
		//
		checkWinCondition();
		return true;
	}
	public bool evt_MBdecrementDuringMBsave()
	{
		if(game.display.videoSplash("gasBallDecrement", 80, 0.0f, false, true)) //only allowed once
		{
			audioHelper.playSFX("gasBallDecrement", -1, false, 1.0f, 0.5f, 1.0f);
			//
			game.display.splashTextChunky("mutantX1", game.TCMred, game.TCMblack, 0.00f, 10, "JACKPOT BONUS", 640, 470, 0, 0f, 1999f, "center");
			game.display.splashTextChunky("mutantX2", game.TCMred, game.TCMblack, 0.00f, 10, "LOWERS BY "+game.convertScore(jackpotBonusDecBy), 640, 590, 0, 0f, 1999f, "center");
			game.display.addAnimatedText(new textAnimate(game, "mutantX2", "chunky", 640, 590, 4, 4, "shake", "single"), "splash");
		}
		audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f, 1.0f);
		// Each drain takes 50000 off. The bonus starts as a multiple of 50000, so it reaches
		// exactly 0 and stays there; 500000 lasts ten drains.
		if(jackpotBonus > 0)
		{
			jackpotBonus -= 50000;
			
			updateMBtext1(); //just thru this up here
		}
		return true;
	}
	public bool evt_tilt()
    {
        // A tilt goes through checkWinCondition, which treats it as a loss.
        checkWinCondition();
        return true;
    }    
	public bool evt_player_added()
	{
		delaySystem.delay("switchVideoPlayerAdd", Name, 0.75f, () =>
		{
			update_display();
		});
		return true;
	}
	//
	public void updateTimerText()
	{
		// Rewrites the bonus and both timer texts in place, without rebuilding the screen; the
		// tick calls it every second.
		System.Text.StringBuilder newText = new System.Text.StringBuilder("PHASE "+chasePhase+" BONUS: ");
		newText.Append(game.convertScore(phaseBonus));
		game.display.update_chunky_text(phase_name_global, newText.ToString());
		game.display.update_chunky_text("timer_left", ""+secondsCounter);
		game.display.update_chunky_text("timer_right", ""+secondsCounter);
	}
	public void updateMBtext1()
	{
		System.Text.StringBuilder newText1 = new System.Text.StringBuilder("JACKPOT BONUS: ");
		newText1.Append(game.convertScore(jackpotBonus));
		game.display.update_chunky_text("jackpotBonusText", newText1.ToString());
		//
		System.Text.StringBuilder newText2 = new System.Text.StringBuilder("FOR ");
		newText2.Append(""+secondsCounterMB);
		// "FOR 1 SECOND" is singular, and every other count, including 0, is plural.
		if (secondsCounterMB == 1)
		{
			newText2.Append(" SECOND");
		}
		else
		{
			newText2.Append(" SECONDS");
		}
		game.display.update_chunky_text("MBpromptB", newText2.ToString());
	}

	//
	//displays
	public bool dis_gasChasePhase1_promptA()
	{
		// First chase prompt: the phase bonus and timer line, "WHITE SHOTS", and the chase
		// progress, such as "CHASE VICTIM 1/3".
		drawTimer(true, "phase1A");
		//
		game.display.baseTextChunky("gasChasePhase1A", game.TCMoffwhite, game.TCMblack, -10, 0.00f, 10, "WHITE SHOTS", 640, 350, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1A", "chunky", 640, 350, 630, 650, "hori", "single"), "base");
		//
		System.Text.StringBuilder newText2 = new System.Text.StringBuilder("CHASE VICTIM ");
		newText2.Append(chaseProgress);
		newText2.Append("/");
		newText2.Append(chaseTarget);
		//
		game.display.baseTextChunky("gasChasePhase2A", game.arrowColorBlue, game.TCMblack, -10, 0.00f, 10, newText2.ToString(), 640, 460, 0, "TCM_1", "center");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase1_promptB()
	{
		drawTimer(true, "phase1B");
		//
		game.display.arrowLCD("yellowArrow", 100, 400, 10.0f, 2, 0.0f, 100.0f, "blackArrow");	
		game.display.arrowLCD("yellowArrow", 1180, 400, -10.0f, 2, 0.0f, 100.0f, "blackArrow");	
		//
		System.Text.StringBuilder newText1 = new System.Text.StringBuilder("NEXT JACKPOT BOOST: ");
		newText1.Append(game.convertScore(nextJackpotBoost));
		game.display.baseTextChunky("gasChasePhaseXB", game.TCMyellow, game.TCMblack, -10, 0.00f, 6, newText1.ToString(), 640, 360, 0, "TCM_1", "center");
		
		
		game.display.baseTextChunky("gasChasePhase1B", game.TCMyellow, game.TCMblack, -10, 0.00f, 8, "LOOP BUILDS JACKPOT", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1B", "chunky", 640, 460, 620, 660, "hori", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase1_promptA_D()
	{
		// Door prompt for the chase stage, shown while doorModeState is 1; the timer is drawn
		// without the speed-boost line.
		drawTimer(false, "phase1AD");
		//
		game.display.arrowLCD("whiteArrow", 640, 320, 0, 2, 0.0f, 100.0f, "blackArrow");
		//
		game.display.baseTextChunky("gasChasePhase1", game.TCMoffwhite, game.TCMblack, -10, 0.00f, 8, "DOOR ENTERS GAS STATION", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460, 455, 465, "vert", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase1_promptB_D()
	{
		drawTimer(false, "phase1BD");
		//
		game.display.arrowLCD("yellowArrow", 150, 320, 10.0f, 2, 0.0f, 100.0f, "blackArrow");
		game.display.arrowLCD("yellowArrow", 1130, 320, -10.0f, 2, 0.0f, 100.0f, "blackArrow");
		//
		game.display.baseTextChunky("gasChasePhase1", game.TCMyellow, game.TCMblack, -10, 0.00f, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460, 620, 660, "hori", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase2_promptA()
	{
		drawTimer(true,"phase2A");
		for(int i = 0; i < 6; i++)
		{
			// Draws a blue arrow only for slots still lit (state 1), so the arrows disappear as
			// tie-ups are made.
			if(tiedUpState[i] == 1)
			{
				game.display.arrowLCD("blueArrow", LCDArrowLocX[i], LCDArrowLocY[i]+25, tiedUpAngle[i], 2, 0.0f, 100.0f, "blackArrow");
			}
		}
		//
		game.display.baseTextChunky("gasChasePhase1A", game.arrowColorBlue, game.TCMblack, -10, 0.00f, 8, "BLUE SHOTS", 640, 400, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1A", "chunky", 640, 400, 630, 650, "hori", "single"), "base");
		//
		game.display.baseTextChunky("gasChasePhase2A", game.arrowColorModeActive, game.TCMblack, -10, 0.00f, 8, "TIE UP SALLY", 640, 485, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase2A", "chunky", 640, 485, 3, 3, "shake", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase2_promptB()
	{
		drawTimer(true,"phase2B");
		//
		game.display.arrowLCD("yellowArrow", 100, 400, 45.0f, 2, 0.0f, 100.0f, "blackArrow");	
		game.display.arrowLCD("yellowArrow", 1180, 400, -45.0f, 2, 0.0f, 100.0f, "blackArrow");	
		//
		System.Text.StringBuilder newText1 = new System.Text.StringBuilder("NEXT JACKPOT BOOST: ");
		newText1.Append(game.convertScore(nextJackpotBoost));
		game.display.baseTextChunky("gasChasePhaseXB", game.TCMyellow, game.TCMblack, -10, 0.00f, 6, newText1.ToString(), 640, 360, 0, "TCM_1", "center");
		//
		
		
		game.display.baseTextChunky("gasChasePhase1B", game.TCMyellow, game.TCMblack, -10, 0.00f, 8, "LOOP BUILDS JACKPOT", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1B", "chunky", 640, 460, 620, 660, "hori", "single"), "base");
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase2_promptA_D()
	{
		drawTimer(false, "phase2AD");
		//
		game.display.arrowLCD("whiteArrow", 640, 300, 0, 2, 0.0f, 100.0f, "blackArrow");
		//
		game.display.baseTextChunky("gasChasePhase1", game.TCMoffwhite, game.TCMblack, -10, 0.00f, 8, "DOOR STARTS MULTIBALL", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460, 455, 465, "vert", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public bool dis_gasChasePhase2_promptB_D()
	{
		drawTimer(false, "phase2BD");
		//
		game.display.arrowLCD("yellowArrow", 150, 320, 10.0f, 2, 0.0f, 100.0f, "blackArrow");
		game.display.arrowLCD("yellowArrow", 1130, 320, -10.0f, 2, 0.0f, 100.0f, "blackArrow");
		//
		game.display.baseTextChunky("gasChasePhase1", game.TCMyellow, game.TCMblack, -10, 0.00f, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 460, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "gasChasePhase1", "chunky", 640, 460, 620, 660, "hori", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	//
	
	//
	public bool dis_gasChase_MB_prompt_A()
	{
		//
		game.display.baseTextChunky("jackpotBonusText", game.TCMyellow, game.TCMblack, -10, 0.00f, 6, " ", 640, 80, 0, "TCM_1", "center");
		//
		game.display.baseTextChunky("MBpromptA", game.TCMoffwhite, game.TCMblack, -10, 0.00f, 8, "ETERNAL MULTIBALL", 640, 380, 0, "TCM_1", "center");
		// The bonus and seconds lines start blank; updateMBtext1 fills them and then rewrites them
		// every second.
		game.display.addAnimatedText(new textAnimate(game, "MBpromptA", "chunky", 640, 380, 635, 645, "hori", "single"), "base");
		//
		game.display.baseTextChunky("MBpromptB", game.TCMoffwhite, game.TCMblack, -10, 0.00f, 9, " ", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "MBpromptB", "chunky", 640, 480, 3, 3, "shake", "single"), "base");
		//
		updateMBtext1();
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	//
	public bool dis_gasChase_MB_prompt_B()
	{
		//
		game.display.baseTextChunky("jackpotBonusText", game.TCMyellow, game.TCMblack, -10, 0.00f, 6, " ", 640, 80, 0, "TCM_1", "center");
		//
		game.display.baseTextChunky("MBpromptX", game.TCMred, game.TCMblack, -10, 0.00f, 9, "RED SCORES JACKPOTS", 640, 380, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "MBpromptX", "chunky", 640, 380, 3, 3, "shake", "single"), "base");
		//
		game.display.baseTextChunky("MBpromptY", game.TCMmagenta, game.TCMblack, -10, 0.00f, 9, "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
		game.display.addAnimatedText(new textAnimate(game, "MBpromptY", "chunky", 640, 480, 3, 3, "shake", "single"), "base");
		//
		updateMBtext1();
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	//
	public bool dis_gasChase_MB_prompt_C()
	{
		//
		game.display.baseTextChunky("MBpromptXXX", game.TCMyellow, game.TCMblack, -10, 0.00f, 7, "DOUBLE JACKPOTS ACTIVE", 640, 80, 4, "TCM_1", "center");
		// The final multiball prompts have no timer, since stage 4 has no countdown.
		game.display.addAnimatedText(new textAnimate(game, "MBpromptXXX", "chunky", 640, 80, 630, 650, "hori", "single"), "base");
		//
		game.display.baseTextChunky("MBpromptFinalX", game.TCMred, game.TCMblack, -10, 0.00f, 10, "RED SCORES JACKPOTS", 640, 480, 0, "TCM_1", "center");
		//
		game.display.addAnimatedText(new textAnimate(game, "MBpromptFinalX", "chunky", 640, 480, 5, 5, "shake", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	//
	public bool dis_gasChase_MB_prompt_D()
	{
		//
		game.display.baseTextChunky("MBpromptYYY", game.TCMyellow, game.TCMblack, -10, 0.00f, 7, "DOUBLE JACKPOTS ACTIVE", 640, 80, 4, "TCM_1", "center");
		//
		game.display.addAnimatedText(new textAnimate(game, "MBpromptYYY", "chunky", 640, 80, 630, 650, "hori", "single"), "base");
		//
		game.display.baseTextChunky("MBpromptFinalY", game.TCMmagenta, game.TCMblack, -10, 0.00f, 10, "MAGENTA SCORES SUPER", 640, 480, 0, "TCM_1", "center");
		//
		game.display.addAnimatedText(new textAnimate(game, "MBpromptFinalY", "chunky", 640, 480, 5, 5, "shake", "single"), "base");
		//
		game.basegamemode.draw_base_scores();
		return true;
	}
	public void drawTimer(bool drawBoost = false, string phase_name = "next_phase_bonus")
	{
		System.Text.StringBuilder newText = new System.Text.StringBuilder("PHASE "+chasePhase+" BONUS: ");
		newText.Append(game.convertScore(phaseBonus));
		game.display.baseTextChunky(phase_name, game.TCMyellow, game.TCMblack, -10, 0.00f, 6, newText.ToString(), 640, 80, 0, "TCM_1", "center");
		// Remembers which element holds the bonus text so that updateTimerText can update the one
		// drawn for the current screen.
		phase_name_global = phase_name;
		//
		//
		if(game.logicMode.modSpeedBooster > 0 & drawBoost)
		{
			// The speed-boost notice appears only on the non-door prompts while a speed booster is
			// active.
			game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0.00f, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center");
		}
		//
		game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0.00f, 8, ""+secondsCounter, 85, 80, 0, "TCM_1", "center");
		game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0.00f, 8, ""+secondsCounter, 1195, 80, 0, "TCM_1", "center");
		updateTimerText();
	}
	//
	public void update_display()
	{
		// Clears the screen and queues two prompt screens for the current phase. Phase 0 shares
		// the chase prompts, and doorModeState 1 picks the door versions.
		game.display.clearArrowsLCD();
		game.displaylist.clearDisplayList();
		game.displayUpdateTimeCheck();	

		switch(chasePhase)
		{
			case 0:
			case 1:
				if(doorModeState == 1)
				{
					game.displaylist.addDisplayList("gasChasePhase1_promptA_D", false, true);
					game.displaylist.addDisplayList("gasChasePhase1_promptB_D", false, true);
				}
				else
				{
					game.displaylist.addDisplayList("gasChasePhase1_promptA", false, true);
					game.displaylist.addDisplayList("gasChasePhase1_promptB", false, true);
					//
				}
				game.displaylist.runDisplayList();
			break;
			case 2:
				if(doorModeState == 1)
				{
					game.displaylist.addDisplayList("gasChasePhase2_promptA_D", false, true);
					game.displaylist.addDisplayList("gasChasePhase2_promptB_D", false, true);
				}
				else
				{
					game.displaylist.addDisplayList("gasChasePhase2_promptA", false, true);
					game.displaylist.addDisplayList("gasChasePhase2_promptB", false, true);
					//
				}
				game.displaylist.runDisplayList();
			break;
			case 3:
					game.displaylist.addDisplayList("gasChase_MB_prompt_A", false, true);
					game.displaylist.addDisplayList("gasChase_MB_prompt_B", false, true);
					game.displaylist.runDisplayList();
			break;
			case 4:
				game.displaylist.addDisplayList("gasChase_MB_prompt_C", false, true);
				game.displaylist.addDisplayList("gasChase_MB_prompt_D", false, true);
				game.displaylist.runDisplayList();
			break;
		}
	}
    public int addModeScore(int points, double theDelay=0.0, bool canShowRecord=true)
    {
        // Example: with a 1.2 multiplier, 250000 adds 300000 to modeTotalScore.
        int realPoints = (int)(points * thisCharMux);
        modeTotalScore += realPoints;
		//
		if (modeTotalScore > modeTopScore)
		{
			// The record splash and the name change to "YOU" happen once; later awards only raise
			// modeTopScore.
			if (modeScoreBeatFlag == false)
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
        // The player's game score gets points as passed, and the return value is also the unscaled
        // amount; thisCharMux affects only modeTotalScore.
        game.addScore(points, theDelay, false);
        return points;
    }
    //
    public bool evt_resume_game()
    {
        // Redraws only while the mode is running.
        if (modestarted)
        {
			update_display();
        }
        return true;
    }
    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }
    public bool evt_refresh_status_screen()
    {
        //
		switch (chasePhase)
		{
			// Phases 0 and 1 share the chase screen, and phases 3 and 4 share the jackpot screen.
			case 0:
			case 1:
				updateNightChaseInfoPhase1();
				break;
			case 2:
				updateNightChaseInfoPhase2();
				break;
			case 3:
			case 4:
				updateNightChaseInfoPhase3();
				break;
		}
        
        return true;
    }
	public bool evt_addTimeToModes()
	{
		// Phase 3 is excluded because its countdown is secondsCounterMB, not secondsCounter.
		if (chasePhase != 3)
		{
			secondsCounter += 23;
            game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0.00f, 8, "20 SECONDS ADDED", 640, 80, 4, 0f, 1999f, "center");
		}
		return true;
	}
    //
}
