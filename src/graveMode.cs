/*
 * Runs a timed two-phase grave-robbing mode on a pinball table. The constructor sets scores,
 * music, lamps and delayed callbacks. After the intro, startPickAGrave enters phase 1, where the
 * twelve shot handlers feed shotLogicCheck and a lit grave shot moves play to phase 2 through
 * graveSelected. In phase 2, repeated shots on that grave run progressDig until digComplete or
 * superWinGrave. mode_tick drives the selection countdown, the cop's movement (copLogic) and the
 * apron flashing, all reading the shared phase, currentGrave, copLocation and dig counters. Every
 * exit path (timer expiry, bust, final grave, tilt, ball end) goes through modeWasWon and
 * endGraveMode.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;
 
public class graveMode : Mode 
{

    pinballController game;
    public bool modestarted;

    /// <summary>
    /// Graves that can be dug this mode, indexed by shot number 0-11; seven entries are true.
    /// </summary>
    bool[] validGravesIndex = {true,true,false,false,false,false,true,true,true,false,true,true};
    /// <summary>
    /// True while a grave can still be selected. It is seeded from validGravesIndex in the
    /// constructor and cleared when the grave is picked, so each grave is dug at most once.
    /// </summary>
    bool[] dugUp = new bool[12];
    /// <summary>
    /// 0 during the intro, 1 while choosing a grave, 2 while digging the chosen grave.
    /// </summary>
    public int graveModePhase;
    public int currentGrave;
    public int digProgress;
    public int digTarget;
    int digsStarted;
    public int digsCompletedCount;

    public int shotTickTimer;
    public int shotCounter;
    
    /// <summary>
    /// Base dig value per shot index, multiplied by graveWins+1 in getDigValue. Entries are zero
    /// exactly where validGravesIndex is false, and startPickAGrave lights only nonzero entries.
    /// </summary>
    int[] dangerPlier = {150000,100000,0,0,0,0,300000,75000,300000,0,125000,150000};

    public bool copSpawned;
	/// <summary>
	/// 99 matches no shot index, so shotLogicCheck cannot stun a cop that has not spawned yet.
	/// </summary>
	public int copLocation = 99;
    public int copDir;
	public int copMoveTimer;
	public int copTimerMax;
	public int copColorTimer;
    public int copColor;

    float hitchMux = 1f; 
    
    int shotTotal;
    bool busted;
    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    int modeTotalScore;
    int secondsTick;
    int secondsStart;
    int secondsCounter;
    bool timerActive;
    

    StringBuilder whatText = new StringBuilder();
    int whichCorpse;
    List<string> corpseVideo = new List<string>();

    int whichGraveVideo;
    
    int copTextIndex;
    int copTextTimer;
    Color32[] copTextColor = new Color32[]{ new Color32(255,0,0,255), new Color32(0,0,255,255) };

    int gravesCompleted;
    int gravesNeeded;
    string failReason = "YELLOW SHOTS SELECT GRAVE";

    bool copApronActive;
    float copApronBright = 0.2f;
    int copApronTimerSpeed = 30;
    int copApronTimer = 50;
    bool copApronColor;

    /// <summary>
    /// Maps a shot/grave index (0-11) to its index in game.arrows. Every arrow lookup in this mode
    /// goes through it.
    /// </summary>
    byte[] graveLoc = {0,1,4,5,6,8,9,10,11,12,2,3};
                       
    public graveMode(pinballController game) : base(game,100,"graveMode","game") 
    {

        // Mode record and win count are loaded up front so the info screen and the record
        // comparison in addModeScore have values from the start.
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        modeScoreObject = highscoreHandler.getModeScoreObject("GRAVE ROBBING");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.graveWins;

        this.game = game;
        modestarted = true;
        
        this.game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        graveModePhase = 0;

        copSpawned = false;
        copColor = 0;

        audioHelper.fadeStop();
        this.game.logicMode.combo_settings(false,false);
        
        modeTotalScore = 0;
        
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        this.game.logicMode.update_lamps();
        update_lamps();

        game.display.videoSplash("graveModeStart",100,0.25f,false,true);
        audioHelper.playSFX("graveStart",-1,false,1f,0.5f,1f);

        // Hitchhiker bonus grows with previous wins, e.g. graveWins 0 gives hitchPlier 0.3, shown
        // as "+30%" and hitchMux 1.3; graveWins 2 gives 0.9 and "+90%".
        if(game.logicMode.getCharacter() == "hitchhiker")
        {
            float hitchPlier = (0.3f * ((float)game.logicMode.graveWins+1f));
            hitchMux = 1f + hitchPlier;
            int hitchPlierInt = (int) (hitchPlier*100f);
            game.display.splashTextChunky("graveBonusA",game.TCMyellow,game.TCMblack,0f,8,"HITCHHIKER",640,540,0,3,1999,"center",-5);
            StringBuilder modtext = new StringBuilder(hitchPlierInt.ToString());
            modtext.Append("%");
            game.display.splashTextChunky("graveBonusB",game.TCMyellow,game.TCMblack,0f,8,("CHARACTER BONUS: +" + modtext),640,630,4,3,1999,"center",-5);
            game.basegamemode.changeScoreModifier("HITCHHIKER BONUS " + modtext);
        }

        // The intro splash plays first. Phase 1 starts at 2.8s with firstTime true, so the display
        // is not drawn there; the first_video delay draws it at 3.8s.
        delaySystem.delay("riseFromYourGwave",Name,2.8f, delegate{ startPickAGrave(true);} );

        delaySystem.delay("first_video",Name,3.8f, delegate
        {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName,modeTopName,modeTopScore);
            update_display();
        });        
        game.doorMode.rearScoopTimer(4.7f,true,true,true,true);
        
        busted = false;
        // Shots needed per grave, e.g. graveWins 1 with modSpeedBooster 1 gives 2 shots.
        digTarget = game.logicMode.graveWins + 2 - game.logicMode.modSpeedBooster;

        audioHelper.playMusicChannel("grave_env_m",1f,1f,true);
        audioHelper.speechRange("grave_start_",3);

        corpseVideo.Add("grave_complete_0");
        corpseVideo.Add("grave_complete_1");
        corpseVideo.Add("grave_complete_2");
        corpseVideo.Add("grave_complete_3");
        corpseVideo.Add("grave_complete_4");
        corpseVideo.Add("grave_complete_5");

        whichCorpse = 0;
        // The six corpse videos are shuffled and then played in order by whichCorpse; digComplete
        // reshuffles after all six have been used.
        corpseVideo.Shuffle();

        // One more grave than previous wins is needed for the graveyard finish, e.g. 2 graves on
        // the first play.
        gravesNeeded = game.logicMode.graveWins + 2;
        gravesCompleted = 0;

        for (int i = 0; i < 12; i++) 
        {
            if(validGravesIndex[i])
            {
                dugUp[i] = true;
            }
        }

        game.logicMode.backglassFadeOut(6f,0,10f);
        lights.deadbarFadeTo(game.arrowDarkYellow,4f);
        // Unity's integer Random.Range excludes its upper bound, so this picks 0 or 1.
        // graveSelected flips it before each use.
        whichGraveVideo = Random.Range(0,2);
        game.logicMode.apronFadeOut(2f);
    }

    public void updateGraveInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString); 
        game.statusmode.addInfoDetail(1,"YELLOW SHOTS SELECT GRAVE",2,0);
        game.statusmode.addInfoDetail(3,"MODE SCORE:",game.convertScore(modeTotalScore),0,0);
        game.statusmode.addInfoDetail(4,"TOP: " + game.parseCurrentPlayer(player_name,modeTopName),game.convertScore(modeTopScore),0,0);
    }

    
    /// <summary>
    /// Called every tick. It does nothing once modestarted is false, which stops the timer and cop
    /// after endGraveMode.
    /// </summary>
    public override void mode_tick()
    {
        if(!modestarted)
        {
            return;
        }
        
        // The countdown runs only while timerActive (phase 1) and both game flags allow counting.
        // Every 50 ticks one second is taken off, and going below zero ends the mode through
        // checkWinCondition.
        if (timerActive && game.countSeconds && game.flipperAllowCounter)
        {
            if (++secondsTick == 50)
            {
                secondsTick = 0;
                if (--secondsCounter < 0)
                {
                    checkWinCondition();
                }
                else
                {
                    updateTimerText();
                }
            }
        }
       
        // shotCounter drains by one every 50 ticks and stops at zero. resetTimer refills it after
        // each selection or dig.
        if(++shotTickTimer == 50)
        {
            shotTickTimer = 0;
            if(shotCounter>0)
            {
                shotCounter--;
            }
        }

        if(copSpawned)
        {
            copLogic();

            // In phase 1 the "COP LIGHTS" text alternates red and blue, switching every 16 ticks.
            if(graveModePhase == 1)
            {
                if(++copTextTimer>15)
                {
                    copTextTimer = 0;
                    if(++copTextIndex>1) copTextIndex = 0;
                    game.display.update_chunky_color("copWarningB",copTextColor[copTextIndex]);
                }
            }            
        }

        if(copApronActive)
        {
            copApron();
        }
    }
    
    /// <summary>
    /// Counts copApronTimer down each tick. At zero it reloads from copApronTimerSpeed and swaps
    /// the red and blue apron LEDs. Brightness comes from copApronBright, which copLogic derives
    /// from the cop's distance.
    /// </summary>
    public void copApron()
    {
        if(--copApronTimer==0)
        {
            copApronTimer = copApronTimerSpeed;
            copApronColor = !copApronColor;
            Color32 red = new Color32((byte)(255*copApronBright),0,0,255);
            Color32 blue = new Color32(0,0,(byte)(255*copApronBright),255);

            switch (copApronColor)
            {
                case true:
                    pinAPI.led_color((byte)LampBoardPositions.Apron_Block_Red, red ,1);
                    pinAPI.led_color((byte)LampBoardPositions.Apron_Block_Blue, blue ,1);
                    break;
                default:                
                    pinAPI.led_color((byte)LampBoardPositions.Apron_Block_Blue, red ,1);
                    pinAPI.led_color((byte)LampBoardPositions.Apron_Block_Red, blue ,1);
                    break;
            }
        }

    }

    /// <summary>
    /// Advances the cop once per tick. The color countdown redraws the cop's arrow every 20 ticks,
    /// alternating red and blue blinking. The move countdown fires every copTimerMax ticks. Setting
    /// copColorTimer to 1 after a move makes the next tick paint the cop's new arrow at once.
    /// </summary>
    public void copLogic()
    {        

        if(--copColorTimer==0)
        {
            copColorTimer = 20;
            if(copColor == 1)
            {
                game.arrows[graveLoc[copLocation]].modeSet(this, new Color32(255,0,0,255), "blinking", 2);
                copColor = 2;
            }
            else
            {
                game.arrows[graveLoc[copLocation]].modeSet(this, new Color32(0,0,255,255), "blinking", 2);
                copColor = 1;
            }            
        }

        if(--copMoveTimer<1)
        {
            copMoveTimer = copTimerMax;
            copColorTimer = 1;
            
            switch (graveModePhase)
            {
                case 1:

                    // Before the patrol step, the arrow the cop is leaving gets back its phase-1
                    // look: pulsing if that grave can still be selected, off otherwise.
                    if(dangerPlier[copLocation]>0 && dugUp[copLocation]) 
                    {
                        game.arrows[graveLoc[copLocation]].modeSet(this, game.arrowColorBuild, "pulsing", 1);
                    }
                    else
                    {
                        game.arrows[graveLoc[copLocation]].modeOff();
                    }

                    // The phase-1 patrol bounces across 0-11, e.g. at 1 moving down it steps to 0
                    // and turns up; at 10 moving up it steps to 11 and turns down.
                    if(copDir == 0)
                    {
                        if(--copLocation < 1) 
                        {
                            copLocation = 0;
                            copDir = 1;
                        }
                    }
                    else if(++copLocation > 10)
                    {
                        copLocation = 11;
                        copDir = 0;
                    }
                    break;

                // In phase 2 the cop moves one step toward currentGrave. The two ifs cannot both
                // move it, because after a step down copLocation is still at least currentGrave.
                // moveStep is the distance before the step.
                default:

                    game.arrows[graveLoc[copLocation]].modeOff();
                    int moveStep = 0;

                    if(currentGrave < copLocation)
                    {
                        moveStep = copLocation - currentGrave;
                        copLocation--;
                        copDir = 0;
                    }
                        
                    if(currentGrave > copLocation)
                    {
                        moveStep = currentGrave - copLocation;
                        copLocation++;
                        copDir = 1;
                    }

                    if(graveModePhase == 2)
                    {
                        // The cop landing on the grave being dug ends the dig. busted stops
                        // progressDig from counting further shots.
                        if(copLocation == currentGrave)
                        {
                            busted = true;
                            youreBusted();
                            return;
                        }
                        else
                        {
                            // The "NEXT DIG" text is refreshed because the dig value rises as the
                            // cop gets closer.
                            game.display.update_chunky_text("graveSelectB","NEXT DIG: " + game.convertScore(getDigValue(digProgress+1)));
                            audioHelper.playSFX("cop_move",-1,false,1f,0.5f,1f);
                        }
                    }

                    // The apron brightens as the cop nears, e.g. distance 11 gives 0, distance 1
                    // gives (1-1/11)*0.5 ≈ 0.45.
                    float newBlinkclamp = 1f - ((float) moveStep / 11f);
                    newBlinkclamp = Mathf.Clamp01(newBlinkclamp);
                    copApronBright = newBlinkclamp * 0.5f; 

                    game.lightShows.copArrows[copLocation].play(2,true);

                break;
            }         
        } 
    }

    /// <summary>
    /// Returns play to grave selection, both at the start and after each finished dig. It lights
    /// every remaining grave with a nonzero base value and restarts the countdown.
    /// </summary>
    public void startPickAGrave(bool firstTime)
    {
        lightShowManager.stop_all();
        lights.deadbarFadeTo(game.arrowOff,2f);
        failReason = "YELLOW SHOTS SELECT GRAVE";

        graveModePhase = 1;

        for (int i = 0; i < 12; i++)
        {
             if(dangerPlier[i]>0 && dugUp[i]) 
             {
                 game.arrows[graveLoc[i]].modeSet(this, game.arrowColorBuild, "pulsing", 1);
             }
        }

        if(!firstTime)
        {
            update_display();
        }
        
        // 99 marks "no grave chosen" and matches no shot. digProgress restarts at zero for the
        // next grave.
        currentGrave = 99;
        digProgress = 0;
        secondsCounter = game.calculateSeconds(45,game.logicMode.graveWins,3,15);
        // Starting at -50 makes the first second take 100 ticks, so the number shown holds for an
        // extra second.
        secondsTick = -50;
        timerActive = true;
    }

   
    /// <summary>
    /// All twelve shot handlers route here with their grave index. A shot on the cop's location
    /// always stuns the cop instead, in any phase.
    /// </summary>
    public void shotLogicCheck(int whichGraveShot)
    {
        if(copLocation == whichGraveShot)
        {
            stunCop();
        }
        else
        {
            switch (graveModePhase)
            {
                case 1:
                    // A grave is selected only if it is still diggable; it is then marked used.
                    // Any other shot in phase 1 scores a consolation, e.g. 50,000 at graveWins 1.
                    if(dugUp[whichGraveShot])
                    {
                        currentGrave = whichGraveShot;
                        graveSelected(whichGraveShot);
                        dugUp[whichGraveShot] = false;
                    }
                    else
                    {
                        addModeScore(25000 * (game.logicMode.graveWins+1));
                    }
                    break;
                
                // Only the chosen grave advances the dig. Phase 0 ignores all shots except the cop
                // check.
                case 2:
                    if(currentGrave == whichGraveShot)
                    {
                        progressDig(whichGraveShot);
                    }
                    break;
            }
        }                            
    }

    public void stunCop()
    {
        game.display.videoSplash("cop_slowed",100,0f,false,true);
        audioHelper.playSFX("cop_slowed",-1,false,1f,0.5f,1f);
        addModeScore(75000);
        game.display.splashTextChunky("copWarningAZZ1",game.TCMred,game.TCMblack,0f,20,"COP STUNNED",640,360,5,0,1999,"center",-5);
        game.display.splashTextChunky("copWarningAZZ2",game.TCMwhite,game.TCMblack,0f,8,"MORE TIME TO DIG",640,540,0,0f,1999,"center",-5);

        delaySystem.delay("cop_away_PUSH",Name,1f, delegate
        {
          audioHelper.playSFX("cop_got_away_1",-1,false,1f,0.5f,1f);
        });

        // Stunning pushes the cop's next move out by half a cycle, e.g. from 300 to 450 ticks.
        copMoveTimer = (int)(copTimerMax*1.5f);
    }
    
    /// <summary>
    /// Enters phase 2. Callers must set currentGrave first, because the arrow, the cop spawn side
    /// and later dig values all read it.
    /// </summary>
    public void graveSelected(int whichGraveShot)
    {
        
        // The cop moves faster with more previous wins, 300 ticks at 0 wins down to a floor of 100
        // from 8 wins on.
        copTimerMax = 300 - (game.logicMode.graveWins * 25);
        if(copTimerMax<100) copTimerMax = 100;
        copMoveTimer = copTimerMax;
        copColorTimer = 1;

        failReason = "AVOID POLICE";

        digsStarted++;
        int points = 250000 * (game.logicMode.graveWins+1);
        addModeScore(points);
        // The selection countdown pauses while digging; startPickAGrave restarts it.
        timerActive = false;
        graveModePhase = 2;

        foreach(var i in graveLoc)
        {
            game.arrows[i].modeOff();
        }
        // Blink count shrinks as digging advances, e.g. digTarget 3 at progress 0 gives 5. A zero
        // result is raised to 1.
        byte blinkmax = (byte)(digTarget + 2 - digProgress);
        if(blinkmax<1) blinkmax = 1;
        lights.deadbarFlash(game.arrowYellow,1f);
        game.arrows[graveLoc[currentGrave]].modeSet(this, game.arrowColorBuild, "blinking", blinkmax);
         
        if(++whichGraveVideo>1) whichGraveVideo = 0;


        // The cop spawns only on the first selection, at the far end from the chosen grave: graves
        // below 7 put it at 11 heading down, others at 0 heading up. It then stays spawned across
        // later selections.
        if(!copSpawned)
        {
            if(currentGrave < 7)
            {
                copLocation = 11;
                copDir = 0;
            }
            else
            {
                copLocation = 0;
                copDir = 1;
            }    
            
            copApronActive = true;
            copSpawned = true;      
            copColorTimer = 1;      
            copColor = 1;      
        }

        game.display.videoSplash("grave_found_" + whichGraveVideo,100,0f,false,true);
        audioHelper.playSFX("grave_selected",-1,false,1f,0.5f,1f);


        game.display.splashTextChunky("selectA",game.TCMyellow,game.TCMred,0f,12,"GRAVE SELECTED",640,100,0,0,1999,"center",-5);
        game.display.splashTextChunky("selectB",game.TCMwhite,game.TCMred,0f,10,game.convertScore(points),640,230,4,0,1999,"center",-5);
        game.display.splashTextChunky("selectZ",game.TCMyellow,game.TCMred,0f,10,getProgressText(),640,640,0,0,1999,"center",-5);

        delaySystem.delay("updateUnder",Name,0.5f, delegate
        {
          update_display();
        });

        resetTimer();

        
        audioHelper.playAmbienceChannel("grave_ramp_1",0.75f);
        audioHelper.fadeMusicChannelTo(0.1f,0.75f);

        delaySystem.delay("resumeMusicMB",Name,2f, delegate
        {
          audioHelper.fadeAmbienceChannelOut(1f);
          audioHelper.fadeMusicChannelTo(1f,1f);
          lights.deadbarFadeBetweenCross(game.arrowDarkYellow,game.arrowOff,2f);
        });
        
        audioHelper.speechRange("grave_selected_",4);

        // Delays registered under Name are dropped by cancel_delayed_mode in endGraveMode and
        // evt_ball_ending.
        delaySystem.delay("copy_start",Name,6f, delegate
        {
            copVoice("cop_start_");
        });
    }

    /// <summary>
    /// The Unity integer Random.Range upper bound is exclusive, so topRange+1 picks a clip suffix
    /// from 0 to topRange inclusive.
    /// </summary>
    public void copVoice(string which, int topRange = 3)
    {
            int rev = Random.Range(0,topRange+1);
            audioHelper.playSFX(which + rev,-1,false,1f,0.5f,1f);
    }
    
    public void resetTimer()
    {
        shotTickTimer = 0;

        // The refill shrinks by 3 per previous win; any result under 10 becomes 0, e.g. 2 wins
        // gives 14, 4 wins gives 0.
        shotCounter = 20 - (game.logicMode.graveWins * 3);
        if(shotCounter < 10) shotCounter = 0;

    }

    public string getProgressText()
    {
        
        // The singular wording is used whenever one shot or fewer remain.
        int totalLeft = digTarget - digProgress;
        StringBuilder sb = new StringBuilder(totalLeft.ToString());
        sb.Append(totalLeft>1?" MORE SHOTS TO EXHUME":" MORE SHOT TO EXHUME");
        return sb.ToString();

    }

    public void progressDig(int whichLoc)
    {
        // After a bust, shots on the grave no longer count while the bust sequence plays out.
        if(busted) return;
            
        digProgress++;
        updateGraveProgress();

        switch (digProgress) 
        {
            case 1: game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 3); break;
            case 2: game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 2); break;
            default: game.arrows[graveLoc[whichLoc]].modeSet(this, game.arrowColorBuild, "blinking", 1); break;
        }


        // The last required shot hands off to digComplete. Any earlier shot scores the current dig
        // value, resets the cop's move countdown, and reblinks the arrow, e.g. digTarget 3 at
        // progress 1 gives 4 blinks.
        if(digProgress == digTarget)
        {
            digComplete(whichLoc);       
        }
        else
        {
            copMoveTimer = copTimerMax;
            int plier = getDigValue(digProgress);
            addModeScore(plier);
            
            lights.deadbarBlink(game.arrowWhite,1f);
            
            game.display.videoSplash("dig_progress_" + whichGraveVideo,100,0f,false,true);
            audioHelper.playSFX("graveDig",-1,false,1f,0.5f,1f);
            game.display.splashTextChunky("theValue",game.TCMwhite,game.TCMred,0f,15,game.convertScore(plier),640,590,4,0,1999,"center",-5);

            byte blinkmax = (byte)(digTarget + 2 - digProgress);
            if(blinkmax<1) blinkmax = 1;
            game.arrows[graveLoc[currentGrave]].modeSet(this, game.arrowColorBuild, "blinking", blinkmax);

            delaySystem.delay("updateUnder",Name,0.5f, delegate
            {
            update_display();
            });
        }

        resetTimer();

        
        audioHelper.fadeMusicChannelTo(0.1f,0.75f);

        delaySystem.delay("resumeMusicMB",Name,2f, delegate
        {
          audioHelper.fadeAmbienceChannelOut(1f);
          audioHelper.fadeMusicChannelTo(1f,1f);
        });

    }

    /// <summary>
    /// Returns the grave's base value times graveWins+1, plus 275,000 less 25,000 per step between
    /// cop and grave. For example, grave 6 at 0 wins with the cop 4 away gives 300,000 + 175,000 =
    /// 475,000; a cop 11 away adds nothing.
    /// </summary>
    public int getDigValue(int tempProgress)
    {
        int plier = dangerPlier[currentGrave] * (game.logicMode.graveWins+1);
        int copScale = 275000;
        
        int steps = 0;

        if(copLocation > currentGrave)
        {
            steps = copLocation - currentGrave;
        }
        else
        {
            steps = currentGrave - copLocation;
        }
        
        copScale -= steps * 25000;

        return plier + copScale;
    }

    public void digComplete(int whichGraveShot)
    {
        // The grave that brings gravesCompleted to gravesNeeded triggers the graveyard finish.
        // Earlier graves score their dig value and return to selection after 2.5 seconds.
        gravesCompleted++;
        if(gravesCompleted == gravesNeeded)
        {
            superWinGrave(whichGraveShot);
        }
        else
        {
            game.display.videoSplash(corpseVideo[whichCorpse],100,0f,false,true);
            audioHelper.playSFX("flashWhine",-1,false,1f,0.5f,1f);
            int plier = getDigValue(digProgress);
            game.display.splashTextChunky("theValueA",game.TCMyellow,game.TCMred,0f,15,"DIG COMPLETE",640,130,0,0,1999,"center",-5);
            game.display.splashTextChunky("theValueB",game.TCMyellow,game.TCMred,0f,15,game.convertScore(plier),640,590,4,0,1999,"center",-5);

            addModeScore(plier);

            // After all six corpse videos have been shown, the list is reshuffled and the cycle
            // starts again.
            if(++whichCorpse>5) 
            {
                whichCorpse = 0;
                corpseVideo.Shuffle();
            }

            // Only non-final graves are counted here. modeWasWon compares this count with
            // graveWins.
            digsCompletedCount++;

            // Each finished grave speeds the cop by 15 ticks while its interval is above 100.
            if(copTimerMax>100) copTimerMax-=15;
            game.arrows[graveLoc[whichGraveShot]].modeSet(this, game.arrowColorModeActive, "solid", 1);
            game.logicMode.backglassFadeOut(1.5f,255,10f);

            delaySystem.delay("whoTurnedtheLightsOut",Name,1.5f, delegate
            {
                game.arrows[graveLoc[currentGrave]].modeOff();
            });
            lightShowManager.stop_all();


            audioHelper.playAmbienceChannel("grave_ramp_3",0.75f);
            // A special voice line plays if the cop was on a neighboring index when the dig
            // finished.
            if(copLocation == (currentGrave-1) || copLocation == currentGrave+1 )
            {
                audioHelper.playVoice("almost_got_caught");
            }

            audioHelper.speechRange("grave_success_",4);
            delaySystem.delay("delay_shot_light",Name,2.5f, delegate
            {
                startPickAGrave(false);
            });

            delaySystem.delay("updateUnder",Name,0.5f, delegate
            {
                update_display();
            });
        }
    }
    
    /// <summary>
    /// copSpawned false stops copLogic. The apron keeps flashing, now every 10 ticks, starting on
    /// the next tick. checkWinCondition runs after 3 seconds.
    /// </summary>
    public void youreBusted()
    {
            copSpawned = false;
            copApronTimerSpeed = 10;
            copApronTimer = 1;

            game.display.videoSplash("grave_busted",100,0f,false,true);
            audioHelper.playSFX("grave_busted",-1,false,1f,0.5f,1f);
            game.display.splashTextChunky("theProgressBusted", game.TCMoffwhite, game.TCMred,0f, 24, "BUSTED", 640, 360, 0, 0, 1999, "center", -5);
            delaySystem.delay("cop_arrest",Name,1.7f, delegate
            {
              copVoice("cop_arrest_");
            });
            delaySystem.delay("busted",Name,3f, delegate
            {
              checkWinCondition();
            });
            // This delay is registered under a different owner than Name, so
            // cancel_delayed_mode(Name) in endGraveMode does not target it and the line can play
            // after the mode ends.
            delaySystem.delay("busted2","live_past_mode",6f, delegate
            {
                audioHelper.playVoice("told_stay_away_from_graveyard");
            });
    }

    public void superWinGrave(int whichShot)
    {
        copSpawned = false;
        game.arrows[graveLoc[currentGrave]].modeSet(this, game.arrowColorModeActive, "solid", 1);
        delaySystem.delay("whoTurnedtheLightsOut",Name,1.5f, delegate
        {
            game.arrows[graveLoc[currentGrave]].modeOff();
        });
        lightShowManager.stop_all();
        
        // Bonus is 1,000,000 times graveWins+1 plus the dig value, tripled on shot 7. For example,
        // at 0 wins, grave 7 with the cop 3 away: 1,000,000 + 75,000 + 200,000 = 1,275,000,
        // tripled to 3,825,000.
        int bonus = 1000000 * (game.logicMode.graveWins+1);
        bonus+= getDigValue(digProgress);

        if(whichShot == 7) bonus *= 3;
        
        addModeScore(bonus);
        game.display.videoSplash("grave_complete_last",100,0f,false,true);
        audioHelper.playSFX("flashWhineLast",-1,false,1f,0.5f,1f);
        game.display.splashTextChunky("digprogressX",game.TCMoffwhite,game.TCMblack,0f,12,"GRAVEYARD COMPLETE",640,250,0,0,1999,"center",-5);
        
        
        game.logicMode.backglassBlink(1.5f);
        
        delaySystem.delay("cop_end",Name,1f, delegate
        {
          copVoice("cop_got_away_",2);
        });

        if(whichShot == 7)
        {
                game.display.splashTextChunky("theProgressY",game.TCMred,game.TCMblack,0f,16,game.convertScore(bonus),640,450,4,0,1999,"center",-5);
                game.display.splashTextChunky("theProgressZ",game.TCMred,game.TCMblack,0f,8,"MASOLEUM ENDING BONUS",640,600,0,0,1999,"center",-5);
        }
        else
        {
                game.display.splashTextChunky("theProgressY",game.TCMred,game.TCMblack,0f,16,game.convertScore(bonus),640,450,4,0,1999,"center",-5);
        }

        delaySystem.delay("modeComplete",Name,3.5f, delegate
        {
            checkWinCondition();
        });
        
    }

////////////////////////Mode Shots//////////////////////////////////////////////////////////


    public bool evt_mode_left_orbit()
    {
        // Shot handlers pass fixed grave indices 0-11. These indices key validGravesIndex,
        // dangerPlier and graveLoc alike, and each handler reports the event as handled.
        shotLogicCheck(0);
        return true;
    }

    public bool evt_mode_left_ramp_2()
    {
        shotLogicCheck(1);
        return true;
    }

    public bool evt_BBQ_Q_hit()
    {
        shotLogicCheck(2);
        return true;
    }

    public bool evt_BBQ_B2_hit()
    {
        shotLogicCheck(3);
        return true;
    }

    public bool evt_BBQ_B1_hit()
    {
        shotLogicCheck(4);
        return true;
    }

    public bool evt_mode_left_loop()
    {
        shotLogicCheck(5);
        return true;
    }

    public bool evt_mode_left_ramp_1()
    {
        shotLogicCheck(6);
        return true;
    }

    public bool evt_mode_door_scoop()
    {
        shotLogicCheck(7);
        return true;
    }

    public bool evt_mode_right_ramp_1()
    {
        shotLogicCheck(8);
        return true;
    }

    public bool evt_mode_right_loop()
    {
        shotLogicCheck(9);
        return true;
    }

    public bool evt_mode_right_ramp_2()
    {
        shotLogicCheck(10);
        return true;
    }

    public bool evt_mode_right_orbit()
    {        
        shotLogicCheck(11);
        return true;
    }

    /////////////////////////////////////////////
    
    
    public void updateGraveProgress()
    {
        // Shows progress as a fraction, e.g. "2/4".
        StringBuilder sb = new StringBuilder(digProgress.ToString());
        sb.Append("/");
        sb.Append(digTarget.ToString());

        game.display.update_chunky_text("graveSelectC",sb.ToString());
    }

    /// <summary>
    /// Counts the win, which raises the difficulty scaling (dig target, cop speed, score
    /// multipliers) for the next play, and removes the mode from the door's start list.
    /// </summary>
    public void setWinState()
    {
         game.logicMode.graveWins++;
         game.logicMode.graveEnable = false;
         game.logicMode.graveProgress = 0;
         game.doorMode.removeModeStart("subA_grave");
         game.logicMode.checkForWizardModes();
    }

    /// <summary>
    /// Keeps the mode available to start again after a loss.
    /// </summary>
    public void setRestartState()
    {
         game.logicMode.graveEnable = true;
         game.logicMode.graveProgress = 99;
         
    }

    /// <summary>
    /// End bonuses are added to the mode score before the MODE TOTAL line is built, so that line
    /// includes them. For example, 20 seconds left, 2 graves exhumed and 3 digs started add 100,000
    /// + 200,000 + 75,000.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        int selectPoints = (secondsCounter * 5000);
        addModeScore(selectPoints);

        int completedPoints = (digsCompletedCount * 100000);
        addModeScore(completedPoints);

        int startPoints = (digsStarted * 25000);
        addModeScore(startPoints);


        game.showTotalsMode.addModeTotal("GRAVE ROBBING","DIGS STARTED",game.convertScore(startPoints),modeStatus);
        game.showTotalsMode.addModeTotal("GRAVE ROBBING","GRAVES EXHUMED",game.convertScore(completedPoints),modeStatus);
        game.showTotalsMode.addModeTotal("GRAVE ROBBING","TIME BONUS",game.convertScore(selectPoints),modeStatus);
        game.showTotalsMode.addModeTotal("GRAVE ROBBING","MODE TOTAL",game.convertScore(modeTotalScore),modeStatus);
    }

    /// <summary>
    /// Stores a new mode record if one was set, cancels this mode's delays, restores combos,
    /// selection, progress and lamps, clears the twelve grave arrows, and queues the mode for
    /// removal.
    /// </summary>
    public bool endGraveMode(bool resetDisplay)
    {
        if(modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }

        delaySystem.cancel_delayed_mode(Name);
        
        Debug.Log("----------------------------------------GRAVE MODE END");
        audioHelper.fadeAmbienceChannelOut(1f);
        audioHelper.playMusicChannel("grave_ramp_4",0.25f,1f,false);
        game.logicMode.backglass(true);
        lightShowManager.stop_all();

        modestarted = false;
        copColor = 0;
        copApronActive = false;
        game.logicMode.combo_settings(true,true);

        // The LCD end state is skipped while tilted.
        if(!game.tiltmode.tilted) game.basegamemode.LCDstate = basegameMode.gameStates.ending;

        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.logicMode.update_lamps();
        foreach(var i in graveLoc) 
        {
            game.arrows[i].setRGB(0,0,0);
            game.arrows[i].modeOff();
        }
        
        modestarted = false;
        game.addToTerminateList(Name,this);

        return true;
    }
    /// <summary>
    /// A tilt always counts as a loss. Otherwise the mode is won once more graves were finished
    /// than previous wins, e.g. one finished grave on the first play. The first win also lights
    /// Woods Chase.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted) return false;

        bool result = false;
        if(digsCompletedCount>game.logicMode.graveWins)
        {
            result = true;
            game.basegamemode.setModeJustCompleted("GRAVE ROB");

            if(!game.logicMode.woodsChaseEnable)
            {
                game.logicMode.woodsChaseEnable = true;
                game.showTotalsMode.addNextLit("WOODS CHASE","woods_thumb","woodschaseModeReady");
            }

            game.logicMode.modeCompletedCheck(true);
        }
        return result;
    }

    /// <summary>
    /// Shared end path for timer expiry, bust, graveyard finish and tilt. Totals are shown on
    /// screen only when the player is not tilted.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {          
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endGraveMode(false);
        }
        else
        {
            setRestartState();

            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
                       
            endGraveMode(false);
        }         
    }

    /// <summary>
    /// Delays are cancelled first so a pending bust or finish cannot call checkWinCondition after
    /// the ball has ended. Totals are queued here without runModeTotals.
    /// </summary>
    public bool evt_ball_ending()
    {
        delaySystem.cancel_delayed_mode(Name);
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
        endGraveMode(false);
        return true;
    }

    public bool evt_tilt()
    {
        checkWinCondition();
        return true;    
    }

    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd",Name,0.75f, delegate
        {
          update_display();
        });

        return true;
    }

    public override bool update_lamps()
    {
        return true;
    }

    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left",secondsCounter.ToString());
        game.display.update_chunky_text("timer_right",secondsCounter.ToString());
    }

    /// <summary>
    /// Redraws the base layer for the current phase. Phase 0 draws only the base scores. In phase 2
    /// the next-dig value reads currentGrave, so it is only drawn after a grave is chosen.
    /// </summary>
    public bool update_display()
    {
        game.displayUpdateTimeCheck();

        switch (graveModePhase)
        {
            case 1:
                game.display.videoBase("grave_select");
                game.display.baseTextChunky("graveSelectA1",game.TCMyellow,game.TCMred,-10,0,9,"YELLOW SHOTS",640,80,0);   
                game.display.baseTextChunky("graveSelectB1",game.TCMwhite,game.TCMred,-10,0,12,"SELECT A GRAVE",640,190,0);   
                game.display.baseTextChunky("timer_left",game.TCMoffwhite,game.TCMred,-10,0,8,secondsCounter.ToString(),95,190,0);   
                game.display.baseTextChunky("timer_right",game.TCMoffwhite,game.TCMred,-10,0,8,secondsCounter.ToString(),1185,190,0);   
                
                game.display.baseTextChunky("graveSelectC1",game.TCMyellow,game.TCMred,-10,0,7,"GRAVES LEFT: "+(gravesNeeded-gravesCompleted),640,290,0);   

                if(copSpawned)
                {
                    // "copWarningB" is the text whose color mode_tick alternates.
                    game.display.baseTextChunky("copWarningA",game.TCMwhite,game.TCMblack,-10,0,8,"STAY AWAY FROM",720,487,0,"TCM_1","right");   
                    game.display.baseTextChunky("copWarningB",game.TCMwhite,game.TCMblack,-10,0,8,"COP LIGHTS",760,487,0,"TCM_1","left");                
                }
                else
                {
                    game.display.baseTextChunky("copWarningZ",game.TCMwhite,game.TCMblack,-10,0,7,"COP APPEARS AFTER SELECTION",640,487,0);                
                }                

                break;

            case 2:
                game.display.videoBase("grave_danger");
                if(game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("LF_speed_boost",game.TCMyellow,game.TCMblack,-10,0,5,"SPEED BOOST ACTIVE",640,53,4);
                }
                game.display.baseTextChunky("graveSelectA2",game.TCMyellow,game.TCMred,-10,0,9,"YELLOW SHOT DIGS",640,210,4); 
                game.display.addAnimatedText(new textAnimate(game,"graveSelectA","chunky",640,214,205,215,"vert","single"),"base");
                game.display.baseTextChunky("graveSelectB2",game.TCMoffwhite,game.TCMred,-10,0,9,"NEXT DIG: " + game.convertScore(getDigValue(digProgress+1)),640,306,0); 
                game.display.baseTextChunky("graveSelectZ2",game.TCMyellow,game.TCMred,-10,0,9,getProgressText(),640,482,0);   
                game.display.addAnimatedText(new textAnimate(game,"graveSelectZ","chunky",640,482,3,3,"shake","single"),"base");

                break; 
            
        }
        game.basegamemode.draw_base_scores();

        return true; 
    }

    /// <summary>
    /// Adds to both the mode total and the game score. The first time the total passes the stored
    /// top, the record is announced (unless canShowRecord is false) and the top name becomes "YOU";
    /// after that the top follows the total silently.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        
        modeTotalScore+=points;

        if(modeTotalScore > modeTopScore)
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

        game.addScore(points,theDelay);

        return points;
    }
    
    public bool evt_resume_game()
    {
        if(modestarted)
        {
            update_display();
        }
        
        return true;
    }

    public bool evt_addTimeToModes()
    {
        // Extends the phase-1 countdown by 23 seconds; while digging, the timer is paused, so the
        // added time waits for the next selection.
        secondsCounter+=23;
        game.display.splashTextChunky("timerBonus",game.TCMyellow,game.TCMblack,0f,8,"20 SECONDS ADDED",640,80,4,0,1999,"center",-5);
        return true;
    }
    
}
