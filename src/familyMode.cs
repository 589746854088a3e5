/*
 * Runs a timed two-phase pinball mode: the player searches for a victim hidden under one of four
 * colored arrows, then shoots a kill target to claim it, and this repeats until enough kills are
 * made or the timer runs out. The constructor plays a scripted intro through named delays and
 * opens the first search at 14 seconds. From there, startPhase1Search and spawnHidingSpots hide
 * the victim, searchSpot reacts to arrow hits and calls startPhase2Chase, and freezer switch
 * events lead to gotKill or theyEscaped, each of which schedules the next search. familyPhase
 * gates the event handlers, and secondsCounter is shared by both phases and counted down in
 * mode_tick. Within this class the mode ends through checkWinCondition or evt_ball_ending, which
 * save or clear per-player progress in modeWasWon before endFamilyMode tears everything down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;
using System.Linq;

public class familyMode : Mode {
    private pinballController game;

    public bool modestarted;

	/// <summary>
	/// Phase of the mode: 0 during the intro, 1 while searching, 2 during the chase and 99 in the
	/// short gap after a kill or escape; the event handlers and update_display branch on it.
	/// </summary>
	public int familyPhase;
    /// <summary>
    /// Multiplier applied to every award in addModeScore; at 1 it leaves awards unchanged.
    /// </summary>
    private int familyMux = 1;

    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    /// <summary>
    /// Best recorded score for this mode; once the player passes it, addModeScore keeps raising it
    /// to the running total so the status screen shows the live record.
    /// </summary>
    long modeTopScore;
    int modeTotalScore;
    
    bool timerActive;
    /// <summary>
    /// Ticks counted toward the next second in mode_tick; each 50 ticks lowers secondsCounter by
    /// one, and every time bonus resets it to 0 so the added time starts on a full second.
    /// </summary>
    int secondsTick;
    /// <summary>
    /// Seconds remaining; a search refills it from timerSeconds but the chase keeps whatever is
    /// left, and dropping below zero ends the mode.
    /// </summary>
    int secondsCounter;
    int killCount;
    /// <summary>
    /// Flips between 0 and 1 on each escape, which alternates between two escape videos.
    /// </summary>
    int escapes;
    /// <summary>
    /// Default only; the constructor replaces it with the settings value or with the player's saved
    /// target.
    /// </summary>
    int killsNeededToWin = 4;

    int colorTimer;
    int colorWhich;

    /// <summary>
    /// Arrow numbers of the four hiding shots; a position in this array is the color index shared
    /// by arrowColors, hideShotStatus and the saved player progress, so arrow 1 uses arrowColors[0]
    /// and arrow 2 uses arrowColors[3].
    /// </summary>
    int[] hideShotArrows = {1,9,11,2};
    /// <summary>
    /// Color index of the arrow last found by searchSpot, set back to 99 whenever spots are
    /// respawned.
    /// </summary>
    int hideShotArrowClear = 99;
    Color32[] arrowColors = {new Color32(255,0,0,255),new Color32(255,100,0,255), new Color32(255,255,0,255), new Color32(150,0,255,255)};

    int hideSpot;
    int previewSpot;
    /// <summary>
    /// Color index (0 to 3) of the arrow hiding the current victim, chosen in spawnHidingSpots;
    /// leatherfaceHint, evt_doorKnocked and gotKill index arrays with it.
    /// </summary>
    int hideArrowIndex = 99;
    /// <summary>
    /// True for each color index whose victim is already killed; those arrows are left out of the
    /// next spawn and skipped by the color and preview cycling.
    /// </summary>
    bool[] hideShotStatus = new bool[4];
    /// <summary>
    /// Arrow numbers still in play for the current search, in hideShotArrows order; a hit arrow's
    /// position in this list is what searchSpot receives as index.
    /// </summary>
    List<int> spawnList = new List<int>();
    /// <summary>
    /// Release bonus banked by escapes: each escape adds the current base kill value, and the next
    /// kill pays it and clears it.
    /// </summary>
    int nextChaseEscapeBoost;

    string failReason = "WHITE SHOTS FIND VICTIMS";

    int timerSeconds = 40;

    int killTotal;
    int spinnerBonusTotal;
    int escapeBonusTotal;
    bool rumbleSpinner;
    int spinnerBonus;
    bool hintOneShot;
    /// <summary>
    /// Delay before the Leatherface hint: 1.0 at the start of a search and 0.2 after a door knock.
    /// </summary>
    double hintOneShotGap = 1.0;

    int playerIndex;

    int victimKillBaseValue = 1500000;
    int spinnerValue = 20820;

    bool gottaDoOneShot;

    bool modeContinued;

    /// <summary>
    /// Seconds that character modifiers add to the 4-second hint display.
    /// </summary>
    double extraHintTime;

	public familyMode(pinballController game) : base(game,100,"familyMode", "game") {
        this.game = game;
        this.game.modesStartedThisGame++;

        player_name = "PLAYER "+game.getCurrentPlayer().ToString();
        modeScoreObject = highscoreHandler.getModeScoreObject("THE FAMILY");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: "+game.logicMode.familyWins.ToString();

		modestarted = true;

		//mode needed flags for this mode
		this.game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        modeTotalScore = 0;
        audioHelper.fadeStop();

        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();

		game.logicMode.disableInsertPaint = true;

        // Takes the configured target, but a continued attempt overrides it below with the
        // player's saved target.
        killsNeededToWin = game.gameplay_settings.familyModeKillsNeeded.value;

        // Player numbers are 1-based here, so player 1 reads players[0].
        playerIndex = game.getCurrentPlayer()-1;
        // A failed earlier attempt saved this player's kill count, target and killed colors in
        // modeWasWon; restoring them lets the mode pick up where it stopped.
        if(game.players[playerIndex].killCountContinuedPlayer)
        {
            modeContinued = true;
            killCount = game.players[playerIndex].killCountPlayer;
            killsNeededToWin = game.players[playerIndex].killCountNeededPlayer;

            for(int i=0;i<4;i++)
            {
                hideShotStatus[i] = game.players[playerIndex].hideShotArrowsPlayer[i];
            }
        }

        game.display.videoSplash("familyModeStart",100,0.0,false,true);
        audioHelper.playSFX("familyModeStart",-1,false,1.0f,0.5f);

        audioHelper.playVoice("familyModeStart",true,true);

        // Base search length; each non-escape search then takes 5 seconds off it before copying it
        // into the counter.
        timerSeconds = game.calculateSeconds(50,game.logicMode.familyWins,5,30);

        // Modifiers run at 11 seconds, before the first search at 14 seconds, so grandpa's extra
        // time and the kill value changes are already in place when the first timer is set.
        delaySystem.delay("mods",Name,11.0,()=>applyModifiers());
	
        lightShowManager.stop_all();
        game.lightShows.familyStart.play(2);

        delaySystem.delay("lightsOutFamily",Name,0.7,()=>{pinAPI.led_disable(0,LightConfig.inserts_in_RGB_lampshow,true);});
        game.logicMode.setModeColor(game.arrowLightMagenta,true);

        game.logicMode.apronGI(true);
        game.logicMode.apronFadeOut(2.0);

        lights.deadbarFadeTo(game.arrowOff,2.2);
        game.logicMode.giFade(5,128,2.0);
		game.doorMode.rearScoopTimer(14.5,true,true,true,true);
        // Half a second before the first search, Leatherface spins and the inserts blink once as a
        // cue.
        delaySystem.delay("firstHideSpawnA",Name,13.5,()=>
        {
            game.doorMode.leatherfaceSpin(1,true);
            game.knockershakermode.shake_1_sec();
            pinAPI.blinkLight(0,game.arrowColorModeActive,1,LightConfig.inserts_in_RGB_lampshow,true);
        });
        // Restores full GI, clears the intro inserts and opens the first search; its 2.0 holds the
        // timer for two seconds.
        delaySystem.delay("firstHideSpawnB",Name,14.0,()=>
        {
            game.logicMode.giFade(5,255,-1.0,255,false);
            pinAPI.led_disable(0,LightConfig.inserts_in_RGB_lampshow,true);
            startPhase1Search(2.0);
        });
        // Intro turn sequence: Leatherface starts at -30 and is turned by 40 five times between
        // 6.7 and 11.5 seconds, and each step previews the next uncleared hiding lane.
        game.doorMode.leatherfaceShowTurnStart(-30);
        int chunks = 40;
        delaySystem.delay("turn1",Name,6.7,()=>
        {
            game.doorMode.leatherfaceShowTurn(chunks);
            findNextPreview();
        });
        delaySystem.delay("turn2",Name,8.2,()=>
        {
            game.doorMode.leatherfaceShowTurn(chunks);
            findNextPreview();
        });
        delaySystem.delay("turn3",Name,9.8,()=>
        {
            game.doorMode.leatherfaceShowTurn(chunks);
            findNextPreview();
        });
        delaySystem.delay("turn4",Name,10.8,()=>
        {
            game.doorMode.leatherfaceShowTurn(chunks);
            findNextPreview();
        });
        delaySystem.delay("turn5",Name,11.5,()=>
        {
            game.doorMode.leatherfaceShowTurn(chunks);
            findNextPreview();
        });

        game.doorMode.changeDoor("closed", true);
        audioHelper.fadeMusicChannelOut(2.0f);
        // familyPhase is still 0 here, so the status screen shows the chase lines until the first
        // search begins.
        updateFamilyInfoPhase();
    }
  
	public override void mode_tick() {
		if(timerActive)
		{
			// Time only runs while the game allows counting and flipper play; each 50 ticks of
			// that count as one second, so 40 becomes 39 after 50 ticks.
			if(game.countSeconds && game.flipperAllowCounter)
			{
				secondsTick++;
				if(secondsTick == 50)
				{
					secondsTick=0;
					secondsCounter--;
					// The counter has to reach -1 before time runs out, so a displayed 0 still
					// lasts a full second.
					if(secondsCounter<0)
					{
                        audioHelper.speechRange("familyTimeout_",1,false,false,false);
						// Running out of time always ends the mode through checkWinCondition,
						// which decides win or loss by kill count alone.
						checkWinCondition();
					}
					else
					{
						updateTimerText();
					}
				}
			}
		}
        // During a search the "UNDER COLORED ARROWS" line changes color every 26 ticks, cycling
        // through the colors that are still uncleared.
        if(familyPhase == 1)
        {
            colorTimer++;
            if(colorTimer > 25)
            {
                colorTimer = 0;
                game.display.update_chunky_color("text_1A",findNextColor());
            }
        }
	}

    /// <summary>
    /// Advances colorWhich to the next color index whose victim is not yet killed, wrapping from 3
    /// to 0, and returns that color. It tries at most five indices and returns arrowColors[0] if
    /// all four are killed. Example: with colorWhich at 0 and colors 1 and 3 killed, it skips 1 and
    /// returns arrowColors[2].
    /// </summary>
    public Color32 findNextColor()
    {
        Color32 foundColor = arrowColors[0];
        int ultraSkip = 4;
        do
        {
            colorWhich++;
            if(colorWhich>3)
            {
                colorWhich=0;
            }

            if(!hideShotStatus[colorWhich])
            {
                foundColor = arrowColors[colorWhich];
                break;
            }
            ultraSkip--;
        }while(ultraSkip>=0);
        
        return foundColor;
    }

    /// <summary>
    /// Does the same wrapping scan over previewSpot; for the first uncleared lane it plays that
    /// lane's light show and flashes its deadbar, and if all are cleared nothing plays.
    /// </summary>
    public void findNextPreview()
    {
        int ultraSkip = 4;
        do
        {
            previewSpot++;
            if(previewSpot>3)
            {
                previewSpot=0;
            }
            if(!hideShotStatus[previewSpot])
            {
                game.lightShows.laneShow[previewSpot].play(2);
                lights.deadbars[previewSpot].flash(game.arrowDarkYellow,0.5);
                break;
            }
            ultraSkip--;
        }while(ultraSkip>=0);

        
    }

    /// <summary>
    /// Adjusts values for the selected character, then stacks the super chainsaw and speed booster
    /// effects. Example: the cook with modSuperChainsaw at 2 gives 1,500,000 + 500,000 + 1,000,000
    /// = 3,000,000 as the base kill value.
    /// </summary>
    public void applyModifiers()
    {
        switch(game.logicMode.getCharacter())
        {
            case "cook":
            game.display.splashTextChunky("MBBonusA",game.TCMyellow,game.TCMblack,0,8,"THE COOK",640,540,0,0,1999);
            game.display.splashTextChunky("MBBonusB",game.TCMyellow,game.TCMblack,0,7,"HIGHER KILL VALUE",640,630,4,0,1999);
            game.basegamemode.changeScoreModifier("HIGHER KILL VALUE");
            victimKillBaseValue += 500000;
            break;
            case "leatherface":
            game.display.splashTextChunky("MBBonusA",game.TCMyellow,game.TCMblack,0,8,"LEATHERFACE",640,540,0,0,1999);
            // Skipped on a continued attempt, because killsNeededToWin then comes from the target
            // saved after the earlier attempt's modifiers were applied.
            if(!modeContinued)
            {
                // With a target of 3 or more, Leatherface raises the kill value and lengthens the
                // hint by 4 seconds; with 2 or fewer it lowers the target by one instead.
                if(killsNeededToWin > 2)
                {
                    game.display.splashTextChunky("MBBonusB",game.TCMyellow,game.TCMblack,0,7,"HIGHER KILL VALUE",640,630,4,0,1999);
                    game.basegamemode.changeScoreModifier("HIGHER KILL VALUE");
                    victimKillBaseValue += 500000;
                    extraHintTime+= 4.0;
                }
                else
                {
                    game.display.splashTextChunky("MBBonusB",game.TCMyellow,game.TCMblack,0,8,"FEWER KILLS TO WIN",640,630,4,0,1999);
                    game.basegamemode.changeScoreModifier("FEWER KILLS TO WIN");
                    killsNeededToWin--;
                }
            }
            break;
            case "hitchhiker":
            game.display.splashTextChunky("MBBonusA",game.TCMyellow,game.TCMblack,0,8,"HITCHHIKER",640,540,0,0,1999);
            game.display.splashTextChunky("MBBonusB",game.TCMyellow,game.TCMblack,0,8,"HIGHER SPINNER BONUS",640,630,4,0,1999);
            game.basegamemode.changeScoreModifier("HIGHER SPINNER BONUS");
            spinnerValue *= 2;
            extraHintTime+= 3.0;
            break;
            case "grandpa":
            game.display.splashTextChunky("MBBonusA",game.TCMyellow,game.TCMblack,0,8,"GRANDPA",640,540,0,0,1999);
            game.display.splashTextChunky("MBBonusB",game.TCMyellow,game.TCMblack,0,8,"MORE TIME TO KILL",640,630,4,0,1999);
            game.basegamemode.changeScoreModifier("MORE TIME TO KILL");
            // Takes effect because the first search, three seconds later, copies timerSeconds into
            // the counter.
            timerSeconds+=15;
            victimKillBaseValue -= 200000;
            break;
        }

        int cSaw = game.logicMode.modSuperChainsaw * 500000;
        if(cSaw > 0)
        {
            game.display.splashTextChunky("chainsawValueA",game.TCMyellow,game.TCMblack,0,7,"SUPER CHAINSAW BOOST: "+game.convertScore(cSaw),640,80,0,0,1999);
            victimKillBaseValue += cSaw;
        }
        // Only runs on a fresh attempt, where killCount is still 0, so any target above 1 drops by
        // one: 4 becomes 3, while 1 stays 1. The splash is shown either way.
        if(!modeContinued && game.logicMode.modSpeedBooster>0)
        {
            if(killCount < killsNeededToWin-1)
            {
                killsNeededToWin--;
            }
            
            game.display.splashTextChunky("boostValueB",game.TCMyellow,game.TCMblack,0,7,"SPEED BOOST = NEED FEWER KILLS",640,160,0,0,1999);
        }
    }

    /// <summary>
    /// Rebuilds the status screen. In phase 1 it shows victims left (a target of 4 with 1 kill
    /// shows 3); in every other phase it shows the kill-target line and the pending release bonus.
    /// </summary>
    public void updateFamilyInfoPhase()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName,winStatusString);
        game.statusmode.addInfoDetail(0,"BASE KILL VALUE",game.convertScore(victimKillBaseValue));
        if(familyPhase == 1)
        {
            int victimsLeft = killsNeededToWin - killCount;
            game.statusmode.addInfoDetail(1,"COLORED SHOT FINDS VICTIMS",2);
            game.statusmode.addInfoDetail(2,"VICTIMS LEFT:",victimsLeft.ToString());
        }
        else
        {
            game.statusmode.addInfoDetail(1,"HIT RIGHT KILL TARGET",2);
            game.statusmode.addInfoDetail(2,"RELEASE BONUS",game.convertScore(nextChaseEscapeBoost));
        }
        game.statusmode.addInfoDetail(3,"MODE SCORE:",game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4,"TOP: "+game.parseCurrentPlayer(player_name,modeTopName),game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Begins a search. Unless wasEscape is set, timerSeconds shrinks by 5 permanently, so kills
    /// shorten later searches: 40 gives 35 for the first search and 30 after the first kill.
    /// phaseRestart chooses the between-rounds music and light restart instead of the intro wipe.
    /// </summary>
    public void startPhase1Search(double startTimerAfter, bool wasEscape = false, bool phaseRestart=false)
    {
        pinAPI.led_color("door_kill_square", game.arrowColorModeActive, 1, true);
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1, true);

        familyPhase = 1;
        // Clears the hint state so the first Leatherface spin of this search can schedule a hint
        // after one second.
        hintOneShot = false;
        hintOneShotGap = 1.0;

        game.logicMode.spinnerSoundEnable = true;

        // failReason is the status text passed to the totals if the mode ends unwon.
        if(killCount > 0)
        {
            failReason = "GET "+killsNeededToWin+" TOTAL KILLS TO WIN";
        }
        else
        {
            failReason = "COLORED SHOTS FIND VICTIMS";
        }
        
        rgbMode.setFade("speakers", 5, true, game.arrowBlack, game.arrowYellow);
        rgbMode.setFade("topper", 5, true, game.arrowYellow, game.arrowBlack);

        spawnHidingSpots();
        lightShowManager.stop_all();            

        if(!wasEscape)
        {
            timerSeconds-=5;
        }
        if(phaseRestart)
        {
            game.logicMode.setModeColor(game.arrowLightMagenta,true);

            game.logicMode.apronFadeOut(2.0);
            game.logicMode.giFade(5, 255, -1.0, 255,false);

            audioHelper.playMusicChannel("family_search",1.0f, 1.0f, true);

            delaySystem.delay("lsPlay1",Name,0.5,()=>game.lightShows.familySearch.play(2,true));
        }
        else
        {
            audioHelper.playMusicChannel("family_search",0.0f, 1.0f, true);
            game.lightShows.familyWipe.play(2);
            delaySystem.delay("lsPlay2",Name,1.3,()=>game.lightShows.familySearch.play(2,true));
        }
        // Stops the timer, refills the counter from timerSeconds, so time left over from the last
        // round is dropped, and restarts it after startTimerAfter seconds through the named delay.
        timerActive = false;
        secondsCounter = timerSeconds;
        secondsTick=0;

        delaySystem.delay("timerGap",Name,startTimerAfter,()=>{timerActive=true; game.hookLockMode.update_lamps();});
        update_display();
    }

    /// <summary>
    /// Turns off all four hiding arrows, rebuilds spawnList from the uncleared colors, picks one at
    /// random as the hiding place and arms each remaining arrow with a callback to searchSpot.
    /// </summary>
    public void spawnHidingSpots()
    {
        hideShotArrowClear = 99;
        foreach(int i in hideShotArrows)
        {
            game.arrows[i].modeHandlerOff(true);
        }
        spawnList.Clear();
        for(int i=0;i<4;i++)
        {
            if(!hideShotStatus[i])
            {                
                spawnList.Add(hideShotArrows[i]);
            }
        }
        // The integer Range excludes its upper bound, so hideSpot is a position in spawnList; with
        // colors 0 and 2 cleared, spawnList is {9,2} and hideSpot is 0 or 1.
        hideSpot = UnityEngine.Random.Range(0, spawnList.Count);

        int indexToUse;
        Color32 tempColor = new Color32(255,0,0,0);
        int tempColorIndex = 0;
        // The switch maps each arrow number back to its color index; the ramp arrows 1 and 2 also
        // blink their lane inserts.
        for(int i=0;i<spawnList.Count;i++)
        {
            int isHideSpot = 0;
            indexToUse = spawnList[i];
            switch(indexToUse)
            {
                case 1:
                tempColor = arrowColors[0];
                leftRampLaneBlink();
                tempColorIndex = 0;
                break;
                case 9:
                tempColor = arrowColors[1];
                tempColorIndex = 1;
                break;
                case 11:
                tempColor = arrowColors[2];
                tempColorIndex = 2;
                break;
                case 2:
                tempColor = arrowColors[3];
                rightRampLaneBlink();
                tempColorIndex = 3;
                break;
            }

            if(hideSpot == i)
            {
                isHideSpot = 1;

                hideArrowIndex = tempColorIndex;
            }

            // The trailing values are the list position, a 1/0 hidden flag and the color index, in
            // the same order as searchSpot's index, hasVictim and arrowIndex parameters.
            game.arrows[spawnList[i]].modeHandler(tempColor, "blinking",2,(spot,victim,colorIndex)=>searchSpot(spot,victim,colorIndex),true,i,isHideSpot,tempColorIndex); 
        }
        // Arrow 7 is an instant find: its callback ignores its arguments and calls searchSpot with
        // instaFind, which claims the victim at hideArrowIndex.
        game.arrows[7].modeHandler(game.arrowColorSuper, "blinking",1,(spot,victim,colorIndex)=>searchSpot(99,99,99,true),true,0,0,0);
    }
    
    public void leftRampLaneBlink()
    {
        pinAPI.blinkLight("grind_lamp", game.arrowColorJackpot, 2, 1, true);
        pinAPI.blinkLight("gas_station", game.arrowColorJackpot, 2, 1, true);
        pinAPI.blinkLight("grandpa", game.arrowColorJackpot, 2, 1, true);
    }

    /// <summary>
    /// With fastBlinkFirst, the three left-lane inserts blink fast for a second before going dark;
    /// otherwise they go dark at once.
    /// </summary>
    public void leftRampLaneOff(bool fastBlinkFirst = false)
    {
        if(fastBlinkFirst)
        {
            pinAPI.blinkLight("grind_lamp", game.arrowColorModeActive, 1, 1, true);
            pinAPI.blinkLight("gas_station", game.arrowColorModeActive, 1, 1, true);
            pinAPI.blinkLight("grandpa", game.arrowColorModeActive, 1, 1, true);
            delaySystem.delay("leftLandOff",Name,1.0,()=>
            {
                pinAPI.led_disable("grind_lamp", 1, true);
                pinAPI.led_disable("gas_station", 1, true);
                pinAPI.led_disable("grandpa", 1, true);
            });
        }
        else
        {
            pinAPI.led_disable("grind_lamp", 1, true);
            pinAPI.led_disable("gas_station", 1, true);
            pinAPI.led_disable("grandpa", 1, true);
        }
    }


    public void rightRampLaneBlink()
    {
        pinAPI.blinkLight("right_ramp_2_leatherface", new Color32(150,0,255,0), 2, 1, true);
        pinAPI.blinkLight("the_family", new Color32(150,0,255,0), 2, 1, true);
        // The extra ball insert is left alone while an extra ball is lit for the current player.
        if(game.players[game.getCurrentPlayerIndex()].extra_ball_lit == 0)
        {
            pinAPI.blinkLight("extra_ball", new Color32(150,0,255,0), 2, 1, true);
        }
    }
    /// <summary>
    /// Same pattern as leftRampLaneOff for the right-lane inserts, with the dark step in
    /// rightRampLaneOffActual.
    /// </summary>
    public void rightRampLaneOff(bool fastBlinkFirst = false)
    {
        if(fastBlinkFirst)
        {
            pinAPI.blinkLight("right_ramp_2_leatherface", game.arrowColorModeActive, 1, 1, true);
            pinAPI.blinkLight("the_family", game.arrowColorModeActive, 1, 1, true);
            if(game.players[game.getCurrentPlayerIndex()].extra_ball_lit == 0)
            {
                pinAPI.blinkLight("extra_ball", game.arrowColorModeActive, 1, 1, true);
            }
            delaySystem.delay("leftLandOff",Name,1.0,()=>rightRampLaneOffActual());
        }
        else{
            rightRampLaneOffActual();
        }
    }

    public void rightRampLaneOffActual()
    {
        pinAPI.led_disable("right_ramp_2_leatherface", 1, true);
        pinAPI.led_disable("the_family", 1, true);
        if(game.players[game.getCurrentPlayerIndex()].extra_ball_lit == 0)
        {
            pinAPI.led_disable("extra_ball", 1, true);
        }        
    }

    /// <summary>
    /// In a search, only the first spin completion schedules a hint, hintOneShotGap seconds later;
    /// later spins schedule nothing until evt_doorKnocked or a new search clears hintOneShot. In
    /// the chase it starts the sentry sweep, and in other phases it stops the sentry.
    /// </summary>
    public bool evt_leatherface_spin_done()
    {
        switch(familyPhase)
        {
            case 1:
            if(!hintOneShot)
            {
                hintOneShot = true;
                delaySystem.delay("LFhint", Name, hintOneShotGap, ()=>leatherfaceHint());
            }
            break;
            case 2:
            leatherfaceHunt();
            break;
            default:
            game.doorMode.leatherfaceSentryStop();
            break;
        }
        return true;
    }

    public void leatherfaceHint()
    {
        // One angle per color index, so hideArrowIndex 2 turns Leatherface to 120.
        int[] angles = {270,240,120,90};
        game.doorMode.leatherfaceSetAngle(angles[hideArrowIndex]);
        pinAPI.blinkLight("door_kill_square", arrowColors[hideArrowIndex], 2, 1, true);
        // The hint lasts 4 seconds plus extraHintTime (8 for the Leatherface bonus), then
        // Leatherface spins on and the door square dims.
        delaySystem.delay("LFhintOff",Name,4.0+extraHintTime,()=>
        {
            game.doorMode.leatherfaceSpin(1,false);

            pinAPI.pulseLight("door_kill_square", new Color32(50,50,50,0), 1, true);
        });
    }

    /// <summary>
    /// In a search, a door knock replays the hidden lane's show, cancels pending hint steps and
    /// spins Leatherface with the gap set to 0.2, so the next spin completion brings the hint back
    /// almost at once. In the chase it stops the sweep and spins.
    /// </summary>
    public bool evt_doorKnocked()
    {
        switch(familyPhase)
        {
            case 1:
            pinAPI.led_color("door_kill_square", game.arrowColorModeActive, 1, true);
            audioHelper.playSFX("spawnProduct",-1,false,1.0f,0.5f);
            game.lightShows.laneShow[hideArrowIndex].play(2);
            delaySystem.cancel_delayed("LFhint",Name);
            delaySystem.cancel_delayed("LFhintOff",Name);
            hintOneShot = false;
            hintOneShotGap = 0.2;
            game.doorMode.leatherfaceSpin(1,true);
            break;
            case 2:
            game.doorMode.leatherfaceSentryStop();
            game.doorMode.leatherfaceSpin(1,false);
            break;
        }
        return true;
    }

    /// <summary>
    /// Queues four sentry angles, sweeping from 220 to 140 and back through 180, then starts the
    /// sweep with 25.
    /// </summary>
    public void leatherfaceHunt()
    {
        game.doorMode.leatherfaceSentryAddPos(220);
        game.doorMode.leatherfaceSentryAddPos(180);
        game.doorMode.leatherfaceSentryAddPos(140);
        game.doorMode.leatherfaceSentryAddPos(180);
        game.doorMode.leatherfaceSentryStart(25);
    }

    /// <summary>
    /// Handles three outcomes: an instant find from arrow 7, a hit on an empty arrow, and a hit on
    /// the hidden arrow. Only the first and last start the chase.
    /// </summary>
    public void searchSpot(int index, int hasVictim, int arrowIndex, bool instaFind = false)
    {
        bool goodHit = false;
        if(instaFind)
        {
            for(int i=0;i<spawnList.Count;i++)
            {
                game.arrows[spawnList[i]].modeHandlerOff(true);
            }
            leftRampLaneOff();
            rightRampLaneOff();
            goodHit = true;
        }
        else if(hasVictim == 0)
        {
            game.display.videoSplash("familyNothing",100,0.0,false,true);
            audioHelper.playSFX("familyNothing",-1,false,1.0f,0.5f);
            game.toggleRot();
            game.display.splashTextChunky("noVictim",game.TCMyellow,game.TCMblack,game.rotationToggle,10,"NO VICTIM HERE",640,580,0,0,1999);
            // A hit on an empty arrow gives 10 more seconds and resets the tick; only that arrow's
            // ramp lane inserts are turned off here.
            secondsCounter+=10;
            secondsTick=0;
            if(arrowIndex == 0)
            {
                leftRampLaneOff(true);
            }
            if(arrowIndex == 3)
            {
                rightRampLaneOff(true);
            }
        }
        else
        {
            game.arrows[7].modeHandlerOff(true);
            if(arrowIndex == 0)
            {
                leftRampLaneOff(true);
            }
            if(arrowIndex == 3)
            {
                rightRampLaneOff(true);
            }            
            // Turns off every other hiding arrow and its ramp lane inserts; the hit arrow's own
            // handler is not turned off in this method.
            for(int i=0;i<spawnList.Count;i++)
            {
                if(i!=index)
                {
                    game.arrows[spawnList[i]].modeHandlerOff(true);
                    if(spawnList[i] == 1)
                    {
                        leftRampLaneOff();
                    }
                    if(spawnList[i] == 2)
                    {
                        rightRampLaneOff();                        
                    }
                }
            }
            goodHit = true;
        }

        if(goodHit)
        {
            delaySystem.cancel_delayed("LFhint",Name);
            delaySystem.cancel_delayed("LFhintOff",Name);
            game.doorMode.leatherfaceSentryStop();
            game.doorMode.leatherfaceSpin(1,true);
            // With instaFind, arrowIndex is 99, so 99 is stored; gotKill takes the killed color
            // from hideArrowIndex, not from this value.
            hideShotArrowClear = arrowIndex;
            rgbMode.setFlash("topper", 1, 40, game.kitYellow);
            rgbMode.setFlash("speakers", 1, 30, game.kitWhite);
            lights.deadbarBlink(game.arrowYellow,1.0);
            game.knockershakermode.shakeItBaby(250,25);
            game.logicMode.apronFlash(0.3);
            startPhase2Chase();
        }
        else
        {
            // Only a miss reaches here, and the voice line plays at most once per mode start.
            if(!gottaDoOneShot)
            {
                gottaDoOneShot = true;
                audioHelper.playVoice("gotta_do_cook",false,false);
            }
        }
    }


     /// <summary>
     /// Spins count only in the chase, and each adds spinnerValue times (kills so far + 2). The
     /// first chase pays 20,820 × 2 = 41,640 per spin and the third pays 20,820 × 4 = 83,280, both
     /// doubled for the hitchhiker. The rumble and arrow 0 blink repeat at most every 4 seconds
     /// through rumbleSpinner.
     /// </summary>
     public bool evt_spinner()
	{
        if(familyPhase == 2)
        {
            audioHelper.playSFX("familySpinner",-1,false,1.0f,0.5f);
            spinnerBonus += spinnerValue * (killCount+2);
            game.display.update_chunky_text("spinner_bonus", "SPINNER KILL BONUS: "+game.convertScore(spinnerBonus));
            if(!rumbleSpinner)
            {
                game.knockershakermode.shakeItBaby(250,20);
                game.arrows[0].modeTemp(game.arrowColorModeActive, "blinking", 1,100);
                rumbleSpinner = true;
                delaySystem.delay("rumble5",Name,4.0,()=>{rumbleSpinner = false;});
            }
            lights.apronLeft.flash(game.arrowYellow,0.3);
        }
        return true;
    }
     /// <summary>
     /// Adds 7 seconds in any phase, even while the timer is paused; resetting the tick makes the
     /// new value last a full second.
     /// </summary>
     public bool sw_back_left_standup_active()
        {
            secondsCounter+=7;
            secondsTick=0;
            updateTimerText();
            return true;
        }
         public bool sw_back_right_standup_active()
        {
            secondsCounter+=7;
            secondsTick=0;
            updateTimerText();
            return true;
        }

         /// <summary>
         /// Adds 5 seconds in any phase, with the same tick reset as the standups.
         /// </summary>
         public bool sw_captive_ball_rollover_active()
        {
            //give small boost
            secondsCounter+=5;
            secondsTick=0;
            updateTimerText();
            return true;
        }

    /// <summary>
    /// Enters the chase. The timer pauses for 4 seconds and then resumes from the remaining counter
    /// without a refill, arrow 0 blinks as the kill arrow, and the display redraw waits 0.5
    /// seconds.
    /// </summary>
    public void startPhase2Chase()
    {
        pinAPI.led_disable("door_kill_square", 1, true);
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1, true);
        familyPhase = 2;
        game.logicMode.spinnerSoundEnable = false;

        game.logicMode.setModeColor(game.arrowColorJackpot,true);

        lights.apronFadeBetweenCross(game.arrowRed,game.arrowVeryDarkRed,0.5);

        game.logicMode.apronGI(true);
        game.logicMode.giBinaryControl(true);

        game.display.videoSplash("familyFound",100,0.0,false,true);
        audioHelper.playSFX("familyFound",-1,false,1.0f,0.5f);
        delaySystem.delay("caughtVoice",Name,1.5,()=>
        {
            audioHelper.speechRange("familyCaught_",5,false,false,false);
        });

        game.toggleRot();
        game.display.splashTextChunky("victimFAM",game.TCMyellow,game.TCMblack,game.rotationToggle,18,"VICTIM FOUND",640,560,0,0,1999);
        game.display.addAnimatedText(new textAnimate(game,"victimFAM","chunky",640,560,4,4,"shake","single"),"splash");

        lightShowManager.stop_all();
        game.lightShows.familyFound.play(2);

        delaySystem.delay("phase2LSA",Name,1.0,()=>
        {
            rgbMode.setFade("speakers", 20, true, game.arrowColorJackpot, game.arrowYellow);
            rgbMode.setFade("topper", 20, true, game.arrowYellow, game.arrowColorJackpot);
        });
        delaySystem.delay("phase2LSB",Name,2.2,()=>
            {
                game.lightShows.familyToArrow.play(2,true);
            });
        if(killCount > 0)
        {
            failReason = "GET "+killsNeededToWin+" KILLS TO WIN";
        }
        else
        {
            failReason = "HIT KILL TARGET";
        }
        

        // Places the freezer targets under this mode's control for evt_anyFreezerSwitch and
        // evt_targetAltModePaint; gotKill and endFamilyMode release them.
        game.freezerMode.targetAltControl(true);

        timerActive = false;
		secondsTick=0;
        game.arrows[0].modeSet(this,game.arrowColorBuild,"blinking",2,false,false);
        audioHelper.playMusicChannel("family_chase",0f,1.0f,true);
		delaySystem.delay("timerGap2",Name,4.0,()=>{timerActive=true;});

        updateUnder(0.5);
    }
	/// <summary>
	/// Outside the chase, freezer hits are ignored. A lastSwitch of 2 is a kill, 3 is an escape and
	/// other values do nothing; it is cleared afterwards so no later event acts on the old value.
	/// </summary>
	public bool evt_anyFreezerSwitch()
	{
		if(familyPhase!=2)
		{
			return true;
		}

		switch(game.freezerMode.lastSwitch)
		{
			case 2:
			gotKill();
			break;
			case 3:
			theyEscaped();
			break;
		}		
		game.freezerMode.lastSwitch = 0;
		return true;
	}      

    public bool evt_targetAltModePaint()
    {
        if(familyPhase == 2)
        {
            pinAPI.led_disable("right_target_3", 1, true);
            pinAPI.blinkLight("right_target_2",game.arrowColorJackpot,1,1,true);
            pinAPI.blinkLight("right_target_1",game.arrowColorBlue,2,1,true);
        }
        return true;
    }

    /// <summary>
    /// Awards base value + spinner bonus + release bonus; e.g. 1,500,000 + 83,280 + 0 = 1,583,280.
    /// The KILLED splash shows only base + spinner, and a pending release bonus appears on its own
    /// lines.
    /// </summary>
    public void gotKill()
    {
        game.freezerMode.targetAltControl(false);
        
        game.arrows[0].modeOff();
        game.logicMode.apronFlash(1.0);
        game.knockershakermode.shake_1_sec();
        killCount++;
        lightShowManager.stop_all();
        game.lightShows.familyKill.play(2);

        game.logicMode.backglassBlink(1.0);

        game.display.videoSplash("familyKill"+killCount,100,0.0,false,true);
        audioHelper.playSFX("familyKill"+killCount,-1,false,1.0f,0.5f);
        delaySystem.delay("killVoice",Name,1.0,()=>
        {
            audioHelper.speechRange("familyKill_",6,false,false,false);
        });

        game.toggleRot();

        float rot = game.rotationToggle;
        int baseHeight = 360;

        if(nextChaseEscapeBoost > 0)
        {
            game.display.splashTextChunky("baseValueC",game.TCMyellow,game.TCMblack,rot,9,"RELEASE BONUS",640,465,0,0,1999);
            game.display.splashTextChunky("baseValueD",game.TCMyellow,game.TCMblack,rot,14,game.convertScore(nextChaseEscapeBoost),640,580,4,0,1999);                        
            // When the release bonus is on screen, the KILLED lines move up 165 pixels to make
            // room.
            baseHeight-=165;
        }
        game.display.splashTextChunky("baseValueA",game.TCMred,game.TCMblack,rot,12,"KILLED",640,baseHeight-80,0,0,1999);
        game.display.splashTextChunky("baseValueB",game.TCMred,game.TCMblack,rot,20,game.convertScore(victimKillBaseValue+spinnerBonus),640,baseHeight+80,4,0,1999);

        // Marks the color cleared, so its arrow is not respawned and saved progress includes it.
        hideShotStatus[hideArrowIndex] = true;

        killTotal+=victimKillBaseValue;
        spinnerBonusTotal+=spinnerBonus;
        escapeBonusTotal+=nextChaseEscapeBoost;

        addModeScore(victimKillBaseValue+spinnerBonus+nextChaseEscapeBoost, 0, true);

        // Phase 99 leaves freezer, spinner and spin events inert until the next search or the win
        // check.
        familyPhase = 99;
        game.doorMode.leatherfaceSentryStop();
        game.doorMode.leatherfaceSpin(2,false);
        lights.blink(game.arrowRed,1.5);

        // On the final kill the win check runs after 3 seconds; otherwise the next search starts
        // after 2.2 seconds as a restart.
        if(killCount>=killsNeededToWin)
        {
            //wait a few seconds before ending
            delaySystem.delay("checkWinCondition",Name,3.0,()=>checkWinCondition());
        }
        else
        {
            delaySystem.delay("nextHideSpawnS",Name,2.2,()=>
            {
                startPhase1Search(2.0,false,true);
            });
        }
        // These run before the scheduled delays fire, so every kill raises the base by 350,000 and
        // starts the next round with no spinner or release bonus.
        victimKillBaseValue+=350000;
        spinnerBonus = 0;
        nextChaseEscapeBoost = 0;
    }

    /// <summary>
    /// Stops the timer and banks the current base value as a release bonus; two escapes at
    /// 1,500,000 bank 3,000,000 for the next kill. The next search starts after 2.1 seconds with
    /// wasEscape, so the search length is not shortened, and the hiding place is picked again from
    /// the same uncleared colors.
    /// </summary>
    public void theyEscaped()
    {

        timerActive = false;        

        game.arrows[0].modeOff();
        game.doorMode.leatherfaceSentryStop();
        game.doorMode.leatherfaceSpin(1,true);

        if (escapes == 0)
        {
            escapes = 1;
            game.display.videoSplash("familyTimeout",100,0.0,false,true);
            audioHelper.playSFX("familyTimeout",-1,false,1.0f,0.5f);
        }
        else
        {
            escapes = 0;
            game.display.videoSplash("familyEscape",100,0.0,false,true);
            audioHelper.playSFX("familyEscape",-1,false,1.0f,0.5f);
        }

        delaySystem.delay("escapeVoice",Name,1.0,()=>
        {
            audioHelper.speechRange("familyRelease_",9,false,false,false);
        });

		familyPhase = 99;

        game.display.splashTextChunky("boost_mobileA",game.TCMwhite,game.TCMblack,0,16,"RELEASED!",640,150,0,0,1999);
        game.display.addAnimatedText(new textAnimate(game,"boost_mobileA","chunky",640,150,5,5,"shake","single"),"splash");

        nextChaseEscapeBoost += victimKillBaseValue;
        game.display.splashTextChunky("boost_mobileY",game.TCMyellow,game.TCMblack,0,8,"NEXT HURRY-UP BOOST",640,490,0,0,1999);       
        game.display.splashTextChunky("boost_mobileZ",game.TCMyellow,game.TCMblack,0,10,game.convertScore(nextChaseEscapeBoost),640,600,4,0,1999);
        lightShowManager.stop_all();
        game.lightShows.familyEscape.play(2);

        game.logicMode.backglassFadeOut(1.0,0,0.0f);
        lights.apronFadeTo(game.arrowOff,1.0);
        lights.deadbarFadeTo(game.arrowOff,1.2);

        delaySystem.delay("nextHideSpawnF",Name,2.1,()=>
        {
            startPhase1Search(2.0,true,true);
            game.logicMode.backglass(true);
        });
    }

    /// <summary>
    /// Records a win, disables the mode's start and clears its progress before checking for wizard
    /// modes.
    /// </summary>
    public void setWinState()
	{
		game.logicMode.familyWins++;
		game.logicMode.familyEnable = false;
        game.logicMode.familyProgress = 0;
		game.doorMode.removeModeStart("subF_family");
		game.logicMode.checkForWizardModes();
	}
	/// <summary>
	/// Re-enables the mode with its progress set to 99 after a loss.
	/// </summary>
	public void setRestartState()
	{
		game.logicMode.familyEnable = true;
        game.logicMode.familyProgress = 99;
	}

    /// <summary>
    /// Queues four total rows, all labeled with the same status text.
    /// </summary>
    public void sendModeTotals(string modeStatus)
    {
        game.showTotalsMode.addModeTotal("THE FAMILY","KILL TOTAL",game.convertScore(killTotal),modeStatus);  
        game.showTotalsMode.addModeTotal("THE FAMILY","RELEASE BONUS",game.convertScore(escapeBonusTotal),modeStatus);
        game.showTotalsMode.addModeTotal("THE FAMILY","SPINNER BONUS",game.convertScore(spinnerBonusTotal),modeStatus);

        game.showTotalsMode.addModeTotal("THE FAMILY","MODE TOTAL",game.convertScore(modeTotalScore),modeStatus);
    }

	/// <summary>
	/// Tears down lights, arrows, freezer control and the sentry. Any new top score is saved only
	/// if it was beaten, and the ending music and LCD state apply only when progress is enabled and
	/// the game is not tilted. Finally the mode marks itself stopped and queues itself for
	/// termination.
	/// </summary>
	public bool endFamilyMode()
	{
		pinAPI.led_disable("door_kill_square", 1, true);
        pinAPI.led_disable("door_mode_square", 1, true);
        
        delaySystem.cancel_delayed("LFhint",Name);
        delaySystem.cancel_delayed("LFhintOff",Name);

        game.doorMode.leatherfaceSentryStop();

		game.logicMode.backglass(true);

        game.logicMode.apronGI(true);

		game.arrows[0].modeOff();

        foreach(int i in hideShotArrows)
        {
            game.arrows[i].modeHandlerOff(true);
        }

        game.logicMode.spinnerSoundEnable = true;

		game.freezerMode.targetAltControl(false);

        game.arrows[7].modeHandlerOff(true);
		lightShowManager.stop_all();
        if(modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject,game.getCurrentPlayerIndex(),player_name,modeTotalScore);
        }

        game.logicMode.actionCashInEnable=true;
        game.logicMode.checkComboBarPaintButtons();
		game.logicMode.grinderDisable(true);
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        // Drops every delay still pending for this mode, so no scheduled search, hint or win check
        // fires after the end.
        delaySystem.cancel_delayed_mode(Name);

        game.arrows[10].modeHandlerOff(true);
        pinAPI.led_disable("door_kill_square", 1, true);
        game.doorMode.doorScoopAutoKick = true;
        
        game.logicMode.unpauseSelection();

        if(game.logicMode.progressEnable() && !game.tiltmode.tilted)
        {
            audioHelper.fadeAmbienceChannelOut(1.0f);
		    audioHelper.playMusicChannel("leatherface_ramp_2",0.25f,1f,false);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }

        game.logicMode.disableInsertPaint = false;
        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name,this);
		return true;
	}

    /// <summary>
    /// Has side effects as well as a result. On a tilt it returns false and leaves the saved
    /// progress untouched. A win clears the player's saved progress and lights Leatherface if
    /// needed; a loss saves the kill count, target and cleared colors, which the constructor
    /// restores on the next start.
    /// </summary>
    public bool modeWasWon()
	{
		if(game.tiltmode.tilted)
		{
			return false;
		}
		else
		{
			bool result = false;
			if(killCount>=killsNeededToWin)
			{
				result = true;

				game.basegamemode.setModeJustCompleted("THE FAMILY");
				if(!game.logicMode.leatherfaceEnable)
				{
					game.logicMode.leatherfaceEnable = true;
                    game.showTotalsMode.addNextLit("LEATHERFACE","leatherface_thumb","leatherfaceModeReady");
				}

                game.players[playerIndex].killCountPlayer = 0;
                game.players[playerIndex].killCountContinuedPlayer = false;
                game.players[playerIndex].killCountNeededPlayer = 0;
                for(int i=0;i<4;i++)
                {
                    game.players[playerIndex].hideShotArrowsPlayer[i] = false;
                }
                game.logicMode.modeCompletedCheck(true);
			}
            else
            {
                game.players[playerIndex].killCountContinuedPlayer = true;
                game.players[playerIndex].killCountPlayer = killCount;
                game.players[playerIndex].killCountNeededPlayer = killsNeededToWin;
                for(int i=0;i<4;i++)
                {
                    game.players[playerIndex].hideShotArrowsPlayer[i] = hideShotStatus[i];
                }                
            }

            return result;
		}
	}

    /// <summary>
    /// Called on timeout, on tilt and after the final kill. It always ends the mode, and on a loss
    /// it shows totals only when not tilted.
    /// </summary>
    public void checkWinCondition()
	{
		if(modeWasWon())
		{
			setWinState();
			sendModeTotals("MODE COMPLETE");
			game.showTotalsMode.runModeTotals(false);
			endFamilyMode();
		}
		else 
		{
			setRestartState();
			if(!game.tiltmode.tilted)
			{
				sendModeTotals(failReason);
				game.showTotalsMode.runModeTotals(false);
			}
			endFamilyMode();
		}
	}


	/// <summary>
	/// Queues the totals without running the totals display, and on a win it sets the win state
	/// after the totals are queued.
	/// </summary>
	public bool evt_ball_ending()
	{
		if(modeWasWon())
		{
			sendModeTotals("MODE COMPLETE");
			setWinState();
		}
		else 
		{
			setRestartState();
			sendModeTotals(failReason);
		}
		endFamilyMode();

		return true;
	}

	public bool evt_tilt()
	{
		checkWinCondition();
		return true;
	}

    /// <summary>
    /// Updates both corner timers; in the chase only timer_left is drawn.
    /// </summary>
    public void updateTimerText()
    {

        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    public bool dis_family_phase_1_A()
    {
        game.display.baseTextChunky("base_value",game.TCMyellow,game.TCMblack,-10,0.0f,6,"BASE KILL VALUE NOW: "+game.convertScore(victimKillBaseValue),640,375);

        game.display.baseTextChunky("timer_left",game.TCMoffwhite,game.TCMred,-10,0.0f,8,secondsCounter.ToString(),100,80);
        game.display.baseTextChunky("timer_right",game.TCMoffwhite,game.TCMred,-10,0.0f,8,secondsCounter.ToString(),1180,80);        
        
        game.display.baseTextChunky("text_0A",game.TCMwhite,game.TCMblack,-10,0.0f,9,"SEARCH FOR VICTIMS",640,80);
        game.display.addAnimatedText(new textAnimate(game,"text_0A","chunky",640,80,4,4,"shake","single"),"base");

        // The text color comes from findNextColor, which also advances colorWhich, so the cycling
        // in mode_tick continues from there.
        game.display.baseTextChunky("text_1A",findNextColor(),game.TCMblack,-10,0.0f,10,"UNDER COLORED ARROWS",620,190);
        game.display.addAnimatedText(new textAnimate(game,"text_1A","chunky",620,190,620,660,"hori","single"),"base");
        game.display.baseTextChunky("progress_A",game.TCMyellow,game.TCMblack,-10,0.0f,12,"KILLS: "+killCount+"/"+killsNeededToWin,640,465);
        
        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_family_phase_1_B()
    {
        game.display.baseTextChunky("base_value",game.TCMyellow,game.TCMblack,-10,0.0f,6,"BASE KILL VALUE: "+game.convertScore(victimKillBaseValue),640,375);

        game.display.baseTextChunky("timer_left",game.TCMoffwhite,game.TCMred,-10,0.0f,8,secondsCounter.ToString(),100,80);
        game.display.baseTextChunky("timer_right",game.TCMoffwhite,game.TCMred,-10,0.0f,8,secondsCounter.ToString(),1180,80);        

        game.display.baseTextChunky("text_0B",game.TCMred,game.TCMblack,-10,0.0f,9,"HIT KILL ARROW",640,80);
        game.display.baseTextChunky("text_1B",game.TCMred,game.TCMblack,-10,0.0f,10,"AFTER VICTIM FOUND",620,190);
        game.display.addAnimatedText(new textAnimate(game,"text_1B","chunky",620,190,620,660,"hori","single"),"base");        

        game.display.baseTextChunky("progress_B",game.TCMyellow,game.TCMblack,-10,0.0f,12,"KILLS: "+killCount+"/"+killsNeededToWin,640,465);

        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_family_phase_2_A()
    {
        // Both chase pages redraw the spinner bonus and the timer at the same place, so they stay
        // visible whichever page is showing.
        game.display.baseTextChunky("spinner_bonus",game.TCMyellow,game.TCMblack,-10,0.0f,7,"SPINNER KILL BONUS: "+game.convertScore(spinnerBonus),640,80);
        game.display.baseTextChunky("timer_text",game.TCMwhite,game.TCMblack,-10,0.0f,7,"CHASE TIMER",247,168);
        game.display.addAnimatedText(new textAnimate(game,"timer_text","chunky",247,168,2,2,"shake","single"),"base");
        
        game.display.baseTextChunky("timer_left",game.TCMoffwhite,game.TCMred,-10,0.0f,20,secondsCounter.ToString(),247,298);

        game.display.baseTextChunky("shoot_arrow_A",game.TCMred,game.TCMblack,-10,0.0f,11,"SHOOT KILL ARROW",510,465);
        game.display.addAnimatedText(new textAnimate(game,"shoot_arrow_A","chunky",510,465,510,575,"hori","single"),"base");

        game.display.arrowLCD("redArrow",1140,465,-90,4,0,100.0f,"blackArrow");

        game.basegamemode.draw_base_scores();
        return true;
    }
    public bool dis_family_phase_2_B()
    {
        game.display.baseTextChunky("spinner_bonus",game.TCMyellow,game.TCMblack,-10,0.0f,7,"SPINNER KILL BONUS: "+game.convertScore(spinnerBonus),640,80);


        game.display.baseTextChunky("timer_text",game.TCMwhite,game.TCMblack,-10,0.0f,7,"CHASE TIMER",247,168);
        game.display.addAnimatedText(new textAnimate(game,"timer_text","chunky",247,168,2,2,"shake","single"),"base");

        game.display.baseTextChunky("timer_left",game.TCMoffwhite,game.TCMred,-10,0.0f,20,secondsCounter.ToString(),247,298);
        
        game.display.baseTextChunky("shoot_arrow_B",game.TCMlightBlue,game.TCMblack,-10,0.0f,9,"RELEASE BUILDS BONUS",468,465);
        game.display.addAnimatedText(new textAnimate(game,"shoot_arrow_B","chunky",510,465,510,609,"hori","single"),"base");


        game.display.arrowLCD("redArrow",1140,465,-90,4,0,100.0f,"blackArrow");

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Redraws after a delay; the fixed delay name means the call is scheduled under the same name
    /// each time.
    /// </summary>
    public void updateUnder(double time = 0.5)
    {
        delaySystem.delay("famiconUpdateUnder",Name,time,()=>
        {
            update_display();
        });
    }

    /// <summary>
    /// Resets the color cycling, then clears and queues the two pages for the current phase; in
    /// phases 0 and 99 the display list is left empty.
    /// </summary>
    public void update_display()
	{
        colorTimer=0;
        colorWhich = 0;
        game.displayUpdateTimeCheck();

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        switch(familyPhase)
		{
			case 1:
            game.displaylist.addDisplayList("family_phase_1_A",false);
            game.displaylist.addDisplayList("family_phase_1_B",false);
			game.displaylist.runDisplayList();
			break;
			case 2:
            game.displaylist.addDisplayList("family_phase_2_A",false);
            game.displaylist.addDisplayList("family_phase_2_B",false);
			game.displaylist.runDisplayList();
			break;
		}            
	}

    /// <summary>
    /// Example: with a top of 5,000,000 and a total of 4,000,000, a 1,583,280 kill brings the total
    /// to 5,583,280. On this first pass of the record it is announced (if canShowRecord is set),
    /// modeTopName becomes "YOU", and from then on the top follows the total. Returns the points
    /// after familyMux.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
		int bPoints = points*familyMux;
        modeTotalScore+=bPoints;

        if(modeTotalScore>modeTopScore)
        {
            if(!modeScoreBeatFlag)
            {
                if(canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName,modeTotalScore,modeTopName,modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
            modeTopScore = modeTotalScore;
        }

        game.addScore(bPoints,theDelay,false);
        return bPoints;
    }

	/// <summary>
	/// Redraws only while the mode is running.
	/// </summary>
	public bool evt_resume_game()
    {
        if(modestarted)
            update_display();  
        return true; 
    }

    public bool evt_update_all_displays()
    {
        if(modestarted)
        {
            update_display();            
        }
        return true; 
    }

	public bool evt_refresh_status_screen()
	{
        updateFamilyInfoPhase();		
		return true;
	}

    /// <summary>
    /// Adds 23 to the counter in any phase and resets the tick.
    /// </summary>
    public bool evt_addTimeToModes()
    {
        secondsCounter+=23;
        secondsTick=0;
        game.display.splashTextChunky("timerBonus",game.TCMyellow,game.TCMblack,0,8,"20 SECONDS ADDED",640,80,4,0,1999);
        return true;
    }
}
