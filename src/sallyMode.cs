/*
 * Runs a three-stage multiball mode as a state machine keyed by sallyPhase, with sallySubPhase
 * splitting the first stage. Stage one collects locked balls: three on the hooks, one in the right
 * VUK, then a fifth caught in one of four places. A shutdown show follows, and then every ball is
 * released in timed steps. Stage two is a survive countdown in which roving yellow shots raise the
 * jackpot and hook relocks raise its multiplier; stage three turns the roving shots into jackpots,
 * and phase 10 pays a shrinking escape value at the door scoop. mode_tick drives the timers and
 * roving lights, the evt_ methods react to game events, update_display picks screens by phase, and
 * scoring runs through addModeScore, which tracks the mode record. Every exit path
 * (evt_ball_ending, evt_tilt or the escape win) finishes in endSallyMode.
 */
using UnityEngine;
using System.Text;
using Newtonsoft.Json;
using System.Linq;

public class sallyMode : Mode {

    pinballController game;

    /// <summary>
    /// Eleven arrow indices switched off together when the endgame starts and when the mode ends;
    /// besides the nine roving positions they also cover arrows 5 and 13.
    /// </summary>
    int[] shotLoc = {
        0,
        1,
        5,
        8,
        9,
        10,
        11,
        12,
        2,
        3,
        13
    };
    /// <summary>
    /// Points each build shot adds to the jackpot, indexed by roving position rather than arrow
    /// number: position 6, which is arrow 12, is worth 500,000.
    /// </summary>
    int[] rovingShotsValue = { 200000, 100000, 300000, 250000, 125000, 250000, 500000, 150000, 200000 };

    /// <summary>
    /// Nine arrow indices forming the circular track that both roving systems move along; positions
    /// wrap from 8 back to 0.
    /// </summary>
    int[] rovingBuildShots = { 0, 1, 8, 9, 10, 11, 12, 2, 3 };
    /// <summary>
    /// Start positions of the two lit build pairs; each pair covers its position and the next one,
    /// so four build shots show at once.
    /// </summary>
    int[] rovingClusters = { 1, 5 };

    /// <summary>
    /// Track position of the first jackpot slot; randomised in spawnJackpotShots and stepped back
    /// one position on every move.
    /// </summary>
    int rovingJackpotEdge = 3;
    /// <summary>
    /// Five jackpot slots: 1 is a standard jackpot, 5 a super, and 0 a collected slot that stays
    /// dark but still holds its place in the group.
    /// </summary>
    int[] rovingJackpotStructure = new int[5];
    int[] jackpotValue = new int[11];
    /// <summary>
    /// Tick count between roving moves; build hits and jackpot collections shorten it by 5 (floors
    /// of 20 and 50), and phase 3B resets it to 200.
    /// </summary>
    int rovingStart = 200;        //Start Value, Counting UP


    //mode score stuff
    string player_name;
    /// <summary>
    /// Record entry for this mode; together with modeTopName and modeTopScore it feeds the record
    /// check in addModeScore and the save in endSallyMode.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    /// <summary>
    /// Sum of all points awarded through addModeScore, shown as MODE TOTAL and saved as the new
    /// record when modeScoreBeatFlag is set.
    /// </summary>
    int modeTotalScore;

    public bool modestarted;
    public bool timerActive;
    /// <summary>
    /// Incremented in mode_tick; each time it reaches 50, the phase timers take one counting step.
    /// </summary>
    public int subTimer;          // 100ms General Countdown
    public int secondsCounter;    // Counts Seconds
    public int secondsTimerStart; // Amount of seconds the counter begins with

    public bool doorMBisLit;

    public bool dinnerMBenable;
    public bool preMBscoring;
    public int dinnerMBvalue;

    public bool countdownActive;
    public int countdownType;

    public int nextPreShotValue;
    bool jackpotsActive;
    
    /// <summary>
    /// Ticks left until the next roving move; reloaded from rovingStart each time it reaches zero.
    /// </summary>
    int rovingTimer;
    /// <summary>
    /// Jackpot multiplier built by phase 2 hook relocks, capped at 4 and applied once to
    /// sallyJackpotValue when phase 3 starts.
    /// </summary>
    int sallyJackpotMux = 1;

    /// <summary>
    /// 1 = lock balls, 2 = survive with build shots, 3 = roving jackpots, 10 = final escape shot,
    /// 15 = escape collected; mode_tick, update_display and the drain events all branch on it.
    /// </summary>
    int sallyPhase;
    /// <summary>
    /// Within phase 1: 1 = hooks and VUK, 2 = waiting for the fifth ball, 3 = balls locked and
    /// shutdown running.
    /// </summary>
    int sallySubPhase;


    public bool sally_HookLockComplete;
    public bool sally_rightVUKfull;
    public bool sally_freezerLock;

    /// <summary>
    /// Value of a standard jackpot; builds add to it in phase 2, the multiplier scales it in phase
    /// 3A, and a super pays twice it.
    /// </summary>
    int sallyJackpotValue;
    /// <summary>
    /// Running sum of jackpot awards, shown as TOTAL JACKPOTS.
    /// </summary>
    int sallyJackpotTotal;
    /// <summary>
    /// Step of the staggered release in releaseFor5Ball: 1 empties the VUK, 2 drops the hook balls,
    /// 3 frees the fifth ball.
    /// </summary>
    int releasePhase = 1;

    bool consideredWin;              //set true if you lock/enable Jackpots. Mode does not have to be complete to end or enter next mode.
    /// <summary>
    /// Status text sent with the totals on a loss; sallyStartPhase1C replaces it once all balls are
    /// locked.
    /// </summary>
    string failReason = "LOCK 3 OR MORE BALLS";
    // === specific stuff

    int sallyBallsLocked;

    /// <summary>
    /// Where the fifth ball waits, so release step 3 can free it: 1 grinder, 2 middle scoop, 3 door
    /// scoop, 4 freezer, 0 none (the chase began after a drain).
    /// </summary>
    int fifthBallWhere;
    /// <summary>
    /// Counter for the shake sequence in sallyBigShow; it starts at 1 and stops rescheduling at 4.
    /// </summary>
    int shakesLeft;

    //battle mode
    bool phase3Started1Ball;
    int hitchPromptPhase2;              //This will be a counter to call the Hitch speech
    bool finalShotReady;                //For phase 3
    bool VUKneedsToEmpty;               // cuz p2 start
   
    int speedBonusPhase1;      //getting 5 balls into play
    /// <summary>
    /// Active ball count taken at phase 3B; sendModeTotals pays 500,000 for each.
    /// </summary>
    int ballsAliveBonus;

    /// <summary>
    /// Points paid by the final door shot; startSallyEndgame recomputes it as sallyValue × 100, and
    /// mode_tick counts it down in phase 10.
    /// </summary>
    int escapeValue = 20000000;
     
    // constructor and methods
    public sallyMode(pinballController game) : base(game, 100, "sallyMode", "game") {
        // Counts this mode start and records the player label that endSallyMode uses if the mode
        // record is beaten.
        game.modesStartedThisGame++;


        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
                
        // Loads the stored top name and score for this mode so addModeScore can detect a new
        // record.
        modeScoreObject = highscoreHandler.getModeScoreObject("SALLY");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

        winStatusString = "TOTAL WINS: " + game.logicMode.sallyWins.ToString();
                   
        // 1 marks the mode as running; the first jackpot collection raises it to 2, and
        // endSallyMode sets it back to 0.
        game.logicMode.sallyActive = 1;

        // Lines above use the constructor parameter; from here on every method reads this field.
        this.game = game;
        modestarted = true;
        game.tickerSoundPFmux = 0;

        this.game.arrows[10].modeOff();

        game.showTotalsMode.resetNextLit();

        //needs to be disabled so timer doesnt start for PowderKeg
        game.combomode.endSlice(false);

        audioHelper.fadeStop();

        sallyPhase = 1;

         this.game.arrows[3].modeSet(this, game.arrowColorBlue, "blinking", 4, false, false);
         game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        doorMBisLit = false;
       
        preMBscoring = false;
        setEyeballs(true);
        game.logicMode.eyeBallsBuildSally = false;


        // The base jackpot grows by 1,000,000 per earlier win and adds the carried sallyValue:
        // with 2 wins and a sallyValue of 400,000 it starts at 4,400,000.
        sallyJackpotValue = 2000000 + (1000000 * game.logicMode.sallyWins);
        sallyJackpotValue += game.logicMode.sallyValue;

        // Combos, selection and progress are suspended for the mode and restored in endSallyMode.
        this.game.logicMode.combo_settings(false, false);
        game.logicMode.pauseSelection();
        game.logicMode.progressDisable();

        this.game.doorMode.changeDoor("closed", true);
        this.game.logicMode.grinderDisable(true);
        
        
        // The door scoop kicks balls out on its own until phase 1B opens it as a fifth-ball lock.
        game.doorMode.doorScoopAutoKick = true;
        sally_HookLockComplete = false;
        sally_rightVUKfull = false;
        this.game.hookLockMode.lockRightVUKlocked = false;
        this.game.freezerMode.disable_freezer_lock();
        
        game.bbqMode.targetUp();

        game.logicMode.setModeColor(game.arrowColorBlue, true);
        game.logicMode.apronGI(true);
        game.logicMode.apronFadeOut(2.0f);
        game.logicMode.giFade(10,50, 3, 50,true);

        lights.deadbarFadeTo(game.arrowDarkBlue, 4.0f);

        //turn off tilt
        game.tiltmode.setTiltSuppress(true);


        //start Level 1
        sallyStartPhase1A();
        
    }

    //Any countings = 100ms time
    public override void mode_tick() {

        // Phase timers advance only while the mode timer is on and the game is counting; one count
        // happens per 50 qualifying ticks.
        if (timerActive && game.countSeconds && game.flipperAllowCounter) {
            subTimer += 1;
            if (subTimer == 50) {
                subTimer = 0;

                switch (sallyPhase) {
                    case 1: //In Hook-Lock Phase

                        // Every eighth count plays a random phase 1 prompt.
                        hitchPromptPhase2 += 1;
                        if (hitchPromptPhase2 > 7) {
                            hitchPromptPhase2 = 0;
                            audioHelper.speechRange("sally_p1_random_", 6);
                        }

                        // The phase 1 lock timer stops at zero; whatever remains becomes the lock
                        // speed bonus in sallyStartPhase2A.
                        if (secondsCounter > 0) {
                            secondsCounter -= 1;
                        }
                        break;

                    case 2: //Survive 60 secs Timer
                        secondsCounter -= 1;

                        // The phase ends on the count after zero, so the screen shows 0 seconds
                        // once before phase 3 starts; from 60, that is the 61st count.
                        if (secondsCounter == -1)
                        {
                            startSallyPhase3A();
                        }
                        else
                        {
                            updateSurviveTimer();
                            // tickerSoundPFmux alternates tick and tock on each count.
                            if (game.tickerSoundPFmux == 0) {
                                audioHelper.playSFX("tick");
                                game.tickerSoundPFmux = 1;
                            }else {
                                audioHelper.playSFX("tock");
                                game.tickerSoundPFmux = 0;
                            }

                            hitchPromptPhase2 += 1;
                            // Random phase 2 speech plays every sixth count, but not during the
                            // last five seconds.
                            if (hitchPromptPhase2 > 5 && secondsCounter > 5) {
                                hitchPromptPhase2 = 0;
                                audioHelper.speechRange("sally_p2_random_", 6, playQue: false);
                            }
                        }
                        break;

                        
                    case 10:  //Last Shot Phase - Countdown to Escape Value to 0
                        

                        // Drops the escape value by 100,000 per count while it is positive, so
                        // 20,000,000 takes 200 counts; once it is no longer positive, it is held
                        // at zero.
                        if (escapeValue > 0) {
                            escapeValue -= 100000;
                            updateEscapeValue();

                            if (game.tickerSoundPFmux == 0) {
                                audioHelper.playSFX("tick");
                                game.tickerSoundPFmux = 1;
                            }else {
                                audioHelper.playSFX("tock");
                                game.tickerSoundPFmux = 0;
                            }
                        }else {
                            escapeValue = 0;
                            updateEscapeValue();
                        }
                        break;

                }
            }
        }

        // Roving lights move on every tick, outside the timer gate above; in phase 3 they move
        // only after spawnJackpotShots has set jackpotsActive.
        switch (sallyPhase) {
            case 2:
                rovingTimer -= 1;
                // Example: with rovingStart at 200, the build pairs move every 200 ticks; after
                // ten build hits, rovingStart is 150 and they move faster.
                if (rovingTimer == 0) {
                    rovingTimer = rovingStart;
                    updateBuildShots();
                }
                break;
            case 3:
                if (jackpotsActive) {
                    rovingTimer -= 1;
                    if (rovingTimer == 0) {
                        rovingTimer = rovingStart;
                        updateJackpotShots();
                    }
                }
                break;
            default:
                break;
        }
        

    }


    // ------------------------------------------
    //    ** jackpot roving shots from 8 ball
    // ------------------------------------------



    public void spawnJackpotShots() {

        audioHelper.playSFX("sallyRespawn");

        // Rebuilds all five slots as standard, standard, super, standard, standard, replacing any
        // zeros left by collections.
        for (int i = 0; i < 5; i++) {

            if (i == 2) { rovingJackpotStructure[i] = 5; }
            else {
                rovingJackpotStructure[i] = 1;
            }
        }

        // Restarting the countdown makes the first move wait a full rovingStart.
        rovingTimer = rovingStart;
        // Integer Range excludes its upper bound, so the group starts at a random position from 0
        // to 8.
        rovingJackpotEdge = UnityEngine.Random.Range(0, 9);
        jackpotsActive = true;
        updateJackpotShots();

    }


    /// <summary>
    /// Lights the five jackpot slots on consecutive track positions starting at rovingJackpotEdge,
    /// then moves the edge back one for the next call. Example: edge 7 puts the slots on positions
    /// 7, 8, 0, 1, 2, which are arrows 2, 3, 0, 1, 8, with the super on arrow 0; the next call
    /// starts at position 6.
    /// </summary>
    public void updateJackpotShots() {

        int localJackpotMoveStructure = rovingJackpotEdge;

        //startup lights off
        foreach (int index in rovingBuildShots) {
            // Clears every track arrow first, so lights from the previous placement go dark.
            game.arrows[index].modeHandlerOff(true);
        }


        //ATTACH ACTION
        for (int i = 0; i < 5; i++) {

            // A collected slot (0) matches no case and stays dark, but the position still advances
            // below, so the gap travels with the group.
            var lightValue = rovingJackpotStructure[i];
            switch (lightValue) {
                case 1: //Standard Jackpot

                    // The trailing i and 0 (1 for the super) line up with collectJackpot's slot
                    // and super parameters, which the callback fills from its first two arguments.
                    game.arrows[rovingBuildShots[localJackpotMoveStructure]].modeHandler(game.arrowColorJackpot, "blinking", 2, (x, y, z) => collectJackpot(x, y), true, i, 0);
                    break;

                case 5: //Super
                    game.arrows[rovingBuildShots[localJackpotMoveStructure]].modeHandler(game.arrowColorSuper, "blinking", 2, (x, y, z) => collectJackpot(x, y), true, i, 1);
                    break;
            }


            //increase LED move
            localJackpotMoveStructure += 1;
            if (localJackpotMoveStructure > 8) {
                localJackpotMoveStructure = 0;
            }
        }


        //move whole structure
        rovingJackpotEdge -= 1;
        if (rovingJackpotEdge < 0) { rovingJackpotEdge = 8; }
    }



    /// <summary>
    /// Redraws the two build pairs and moves each start one position forward, wrapping after 8.
    /// Example: starts 1 and 5 light positions 1, 2, 5, 6, which are arrows 1, 8, 11, 12 worth
    /// 100,000, 300,000, 250,000 and 500,000; the next move lights positions 2, 3, 6, 7.
    /// </summary>
    public void updateBuildShots() {


        foreach (int index in rovingBuildShots) {
            game.arrows[index].modeHandlerOff(true);
        }

        paint2(rovingClusters[0]);
        paint2(rovingClusters[1]);

        if (++rovingClusters[0] > 8) {
            rovingClusters[0] = 0;
        }
        if (++rovingClusters[1] > 8) {
            rovingClusters[1] = 0;
        }

    }


    /// <summary>
    /// Lights position index and the next one (8 wraps to 0) as build shots, each carrying its own
    /// rovingShotsValue entry for buildSallyJackpot; index is a local copy, so the cluster start is
    /// unchanged here.
    /// </summary>
    public void paint2(int index) {
        game.arrows[rovingBuildShots[index]].modeHandler(game.arrowColorBuild, "blinking", 2, (x, y, z) => buildSallyJackpot(x), false, rovingShotsValue[index]);

        if (++index > 8) {
            index = 0;
        }
        game.arrows[rovingBuildShots[index]].modeHandler(game.arrowColorBuild, "blinking", 2, (x, y, z) => buildSallyJackpot(x), false, rovingShotsValue[index]);
    }








    /// <summary>
    /// Plays a ramp clip on the ambience channel over the music at its mix level; after howLong
    /// seconds, it fades the ambience out and brings the music back to full volume.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong) {

        var resumeMusicVolume = game.musicMixLevel;

        audioHelper.playAmbienceChannel(rampToWhat, 1f, 1f);
        audioHelper.fadeMusicChannelTo(resumeMusicVolume, 1f);
        delaySystem.delay("resumeSallyMusic", Name, howLong, delegate () {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
        });
    }
    




    /// <summary>
    /// Hit handler for a build shot, where value is the amount that arrow carried. It adds the
    /// value to the jackpot, pays 75,000 mode points and shortens rovingStart by 5 down to 20, so
    /// the build pairs speed up with each hit.
    /// </summary>
    public void buildSallyJackpot(int value) {

        
        game.logicMode.apronFlash(0.5f, true);

        sallyJackpotValue += value;

        game.display.videoSplash("sallyBuildJackpot", vidIndex:100);
        audioHelper.playSFX("jackpot_build_SFX");

        game.logicMode.backglassFlash(0.5f);



        game.display.splashTextChunky("jackpotS_A", game.TCMyellow, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 440, 0);
        game.display.addAnimatedText(new textAnimate(game, "jackpotS_A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3f,false);


        game.display.splashTextChunky("jackpotS_B", game.TCMyellow, game.TCMblack, 0, 16, game.convertScore(sallyJackpotValue), 640, 580, 2);

        addModeScore(75000, 0.3f);

        if (rovingStart > 20) {
            rovingStart -= 5;
        }

    }





    /// <summary>
    /// Runs on every phase 2 hook relock and raises the multiplier one step, up to 4; a fourth or
    /// later relock still pays 75,000 and speeds up the roving shots, but adds no multiplier.
    /// </summary>
    public void buildJackpotMux() {
        if (sallyJackpotMux <4) {
            sallyJackpotMux+=1;
        }
        
        game.logicMode.apronFlash(0.25f, true);

        game.display.videoSplash("sallyMuxBuild", vidIndex: 100);
        audioHelper.playSFX("jackpot_build_SFX");

        game.display.splashTextChunky("jackpotS_A", game.TCMyellow, game.TCMblack, 0, 12, "JACKPOT MULTIPLIER", 640, 440, 0);
        game.display.addAnimatedText(new textAnimate(game, "jackpotS_A", "chunky", 640, 480, 0, 100, "zoom", "single"), "splash").setScaleTime(0.3f, false);

        game.logicMode.backglassBlink(1.5f);

        game.display.splashTextChunky("jackpotS_B", game.TCMyellow, game.TCMblack, 0, 16, "NOW: " + sallyJackpotMux.ToString() +"X", 640, 580, 2);

        addModeScore(75000, 0.3f);

        if (rovingStart > 20) {
            rovingStart -= 5;
        }

        // Redraws shortly afterwards so the phase 2 screens show the new multiplier.
        delaySystem.delay("updateUnderX", Name, 0.5, delegate () {
            update_display();
        });
    }

    /// <summary>
    /// Only shows the lost-ball splash and sound; ball accounting is left to the callers.
    /// </summary>
    public void loseABall() {

        game.display.videoSplash("sallyBallLost",vidIndex:90);
        audioHelper.playSFX("wrong_path");

        game.display.splashTextChunky("lostballX", game.TCMyellow, game.TCMblack, 0, 18, "BALL LOST!", 640, 580, 0);
        game.display.addAnimatedText(new textAnimate(game, "lostballX", "chunky", 640, 580, 5, 5, "shake", "single"), "splash");
    }

    /// <summary>
    /// Hit handler for a jackpot slot. It marks the mode as won, zeroes the slot so later moves
    /// leave it dark, and pays sallyJackpotValue, or twice that for the super. Example: with the
    /// value at 7,200,000, a super pays 14,400,000.
    /// </summary>
    public void collectJackpot(int whichSlot, int isSuper ){

        // Only the first collection changes sallyActive from 1 to 2 and refreshes the lamps.
        if (game.logicMode.sallyActive == 1) {
            game.logicMode.sallyActive = 2;
            game.logicMode.update_lamps();
        }

        consideredWin = true;
        rovingJackpotStructure[whichSlot] = 0;



        if (isSuper == 1) {
            game.display.videoSplash("sallySuperJackpot", vidIndex:100);
            audioHelper.playSFX("sallySuperJackpot");
            audioHelper.playSFX("jackpot_super_SFX");

            var superJackpotValue = sallyJackpotValue * 2;

            game.toggleRot();
            game.display.splashTextChunky("jackpotA", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, "SUPER", 640, 140, 0);
            game.display.splashTextChunky("jackpotB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, "JACKPOT!", 640, 300, 0);
            game.display.splashTextChunky("jackpotC", game.TCMmagenta, game.TCMblack, game.rotationToggle, 18, game.convertScore(superJackpotValue), 640, 530, 2);
            game.display.addAnimatedText(new textAnimate(game, "jackpotC", "chunky", 640, 530, 10, 10, "shake", "single"), "splash");

            addModeScore(superJackpotValue, 0.3f);
            sallyJackpotTotal += superJackpotValue;

            game.logicMode.giFlash(2, 255, 2.5f, 255, true);
            game.logicMode.backglassBlink(2.0f);

        }else {
            game.display.videoSplash("sallyJackpot", vidIndex:100);
            audioHelper.playSFX("sallyJackpot");
            audioHelper.playSFX("jackpot_SFX");


            game.toggleRot();
            game.display.splashTextChunky("jackpotA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, "JACKPOT!", 640, 420, 0);
            game.display.splashTextChunky("jackpotB", game.TCMred, game.TCMblack, game.rotationToggle, 15, game.convertScore(sallyJackpotValue), 640, 580, 2);
            addModeScore(sallyJackpotValue, 0.3f);
            sallyJackpotTotal += sallyJackpotValue;

            game.logicMode.giFlash(2, 255, 1.0f, 255);
            game.logicMode.backglassBlink(1.0f);

        }

        //spawn another shot if absent.
        int rovingActives = 0;

        // Counts the uncollected slots. Once all five are taken, a round that began with one ball
        // goes to the escape shot; otherwise a fresh set spawns 2 seconds later.
        for (int i = 0; i < 5; i++) {
            if (rovingJackpotStructure[i] != 0) { rovingActives++; }
        }

        if (rovingActives == 0) {

            if (phase3Started1Ball) {
                startSallyEndgame();
                // Cleared so that the endgame starts from here at most once.
                phase3Started1Ball = false;
            }else {
                delaySystem.delay("newJackpots", Name, 2, () => spawnJackpotShots());
            }
            
        }

        // Each collection speeds roving by 5 ticks, but not below 50.
        if (rovingStart > 50) {
            rovingStart -= 5;
        }

        
    }








    /// <summary>
    /// Phase 1 hook lock that leaves the hooks short of full: counts the lock without serving a new
    /// ball.
    /// </summary>
    public bool evt_sallyPhase1HookLocked() {


        checkSallyLocks(false);
        // The video name carries the new lock count.
        game.display.videoSplash("sallyHammer" + sallyBallsLocked, vidIndex: 100);
        audioHelper.playSFX("sallyHookLocked");

        game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY HOOK " + sallyBallsLocked, 640, 125, 4);

        delaySystem.delay("resumeSallyBG_1", Name, 0.5, () => update_display());

        // The byte argument is 4 minus the lock count, so it shrinks as locks rise.
        rgbMode.setFlash("speakers", (byte)(4 - sallyBallsLocked), 30, game.kitGreen);
        game.logicMode.apronFadeOut(1.0f);
        game.logicMode.backglassFadeOut(0.5f, 255, 20f);
        return true;
    }

    /// <summary>
    /// Third hook lock: counts it and serves a replacement ball, stops further hook locking, and
    /// arms the right VUK as the fourth lock.
    /// </summary>
    public bool evt_sallyPhase1HookLockFull() {

        checkSallyLocks(true);

        // Marks the hooks as complete, which sallyStartPhase1A also does when three balls were
        // already hooked.
        sally_HookLockComplete = true;
        game.hookLockMode.disableHookLock(false);
        game.hookLockMode.captiveBallAdvanceSet("sally");
        game.hookLockMode.enableVUKlock();
        game.display.videoSplash("sallyHammer3", vidIndex: 100);
        audioHelper.playSFX("sallyHookLocked");

        game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY HOOK 3", 640, 125, 4);

        rgbMode.setFlash("speakers", 1, 30, game.kitGreen);

        game.logicMode.apronFadeOut(1.0f);
        game.logicMode.backglassFadeOut(0.7f, 255, 20f);

        delaySystem.delay("resumeSallyBG_1", Name, 0.5, () => update_display());

        return true;
    }

    /// <summary>
    /// Fourth lock: halts ball search while balls sit locked (endSallyMode turns it back on),
    /// records the VUK ball with the trough, counts it with a replacement ball, and flags that the
    /// VUK must be emptied when phase 2 releases balls.
    /// </summary>
    public bool evt_rightVUKfull() {
        game.ballsearch.disableSearch();

        checkSallyLocks(true);

        game.display.Text("_________________-Right VUK Ball Locked Sally");

        game.arrows[3].modeOff(); //VUK blink off


        //Do Locks
        game.trough.physicalBallLocked("SALLY VUK LOCKED");
        sally_rightVUKfull = true;

        rgbMode.setFlash("speakers", 1, 30, game.kitGreen);

        VUKneedsToEmpty = true;

        game.logicMode.apronFadeOut(1.0f);
        game.logicMode.backglassFadeOut(1.0f, 255, 20f);

        sallyStartPhase1B();
        return true;
    }

    /// <summary>
    /// The four fifth-ball handlers act only while sallyWaitFor5thBall is set; each records where
    /// the ball waits and ends phase 1 through sallyStartPhase1C.
    /// </summary>
    public bool evt_grindDiverted() {

        if (game.sallyWaitFor5thBall) {
            game.trough.physicalBallLocked("SALLY GRINDER LOCKED");
            fifthBallWhere = 1;
            sallyStartPhase1C();
        }

        return true;
    }

    /// <summary>
    /// The middle scoop counts only while dropLock is on; phase 1B sets it and release step 3
    /// clears it.
    /// </summary>
    public bool evt_left_middle_scoop_on_VUK() {

        if (game.sallyWaitFor5thBall && game.logicMode.dropLock) {
            game.trough.physicalBallLocked("SALLY SCOOP LOCKED");
            fifthBallWhere = 2;
            game.bbqMode.targetUp();
            sallyStartPhase1C();
        }
        return true;
    }

    /// <summary>
    /// While the fifth ball is awaited, this returns early. In phase 10 with the final shot armed,
    /// the scoop instead starts the escape win.
    /// </summary>
    public bool evt_mode_door_scoop() {

        if (game.sallyWaitFor5thBall) {
            game.trough.physicalBallLocked("SALLY DOOR LOCKED");
            fifthBallWhere = 3;
            sallyStartPhase1C();
            return true;
        }


        if (sallyPhase == 10 && finalShotReady) { wizardModeEndA(); }

        return true;
    }

    /// <summary>
    /// Unlike the other three handlers, this one records nothing with the trough, and release step
    /// 3 frees this ball without lockedToActive.
    /// </summary>
    public bool evt_freezeBallLocked() {

        if (game.sallyWaitFor5thBall) {
            fifthBallWhere = 4;
            sallyStartPhase1C();
        }

        return true;
    }


    /// <summary>
    /// Counts one more locked ball and plays the matching lock speech. With addBall, it raises the
    /// target and asks the trough for one replacement; when the count reaches 4, that replacement
    /// is flagged softBall, which startSallyPhase2Locks clears.
    /// </summary>
    public void checkSallyLocks(bool addBall = true) {
        sallyBallsLocked += 1;

        game.display.Text("Sally ball locked, count now: " + sallyBallsLocked);

        if (sallyBallsLocked > 0)
            audioHelper.speechWhich("sally_locked_", sallyBallsLocked, cut: true);

        if (addBall) {
            game.bbqMode.targetUp();
            if (sallyBallsLocked == 4) {
                game.trough.softBall = true;
            }
            game.trough.replaceLockedBalls(1,true);
        }

    }




    //------------------ Level 1 - 5 BALL ---------------
    public void sallyStartPhase1A() {

        // Counting starts from balls already on the hooks, so a player with 3 hooked goes straight
        // to the VUK lock.
        game.display.Text("Balls already locked in hooks:" + game.hookLockMode.lockedHookBalls);
        sallyBallsLocked = game.hookLockMode.lockedHookBalls;

        if (game.hookLockMode.lockedHookBalls == 3) {
            sally_HookLockComplete = true;
            game.hookLockMode.enableVUKlock();
        }else {
            game.hookLockMode.setHookLockType("sally1", Color.clear, 4, true);
        }
        game.hookLockMode.captiveBallHookAdvance(false);
        game.hookLockMode.captiveBallAdvanceSet("sally");

        game.display.videoSplash("sallyStart5balls", vidIndex: 100, vidDelay: 0.25f);

        delaySystem.delay("firstSpeech", Name, 1.5, delegate ()
        {
            audioHelper.speechRange("sally_start_", 4);
        });

        // After the intro video, shows the mode record slice, draws the lock prompt and says how
        // many hook locks are still needed.
        delaySystem.delay("first_video", Name, 6f, delegate () {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
            startingSpeech();          
        });

        update_lamps();

        sallySubPhase = 1;
        game.doorMode.rearScoopTimer(5.5f, true, true, true, true);

        //Start Music
        audioHelper.playMusicChannel("sally_env_m", 1f, 1f, looping: true);        //Start ambience loop
        delaySystem.delay("firstMusicRamp",Name, 5, delegate ()
        {
            //Sound ramp over 12 secs
            musicRamp("sally_ramp_1", 12);
        });


        // GORGEOUS COLORZ
        rgbMode.setFade("topper", 2, true, game.kitBlue, game.kitOff);
        rgbMode.setFade("speakers", 2, true, game.kitOff, game.kitBlue);

        game.tickerSoundPFmux = 0;
        // Drains are suppressed in phase 1 and routed through evt_ball_drained_suppressed.
        game.basegamemode.drainSuppress = true;

        // The lock timer shrinks by 20 per win, with a floor of 60: 0 wins gives 120, 2 wins 80,
        // and 3 or more 60.
        secondsCounter = 120 - (game.logicMode.sallyWins * 20);
        if (secondsCounter < 60) { secondsCounter = 60; }
        timerActive = true;

        game.logicMode.backglassFadeOut(5.0f, 0, 20f);
    }


    /// <summary>
    /// Paints gas lights 1 to 5 in the progress colour; index 0 is left alone.
    /// </summary>
    public bool evt_draw_captive_lights() {

        for (int i = 1; i < 6; i++) {
            pinAPI.led_color(game.hookLockMode.gasLights[i], game.arrowColorProgress1, 1,true);
        }
        return true;
    }

    /// <summary>
    /// Names how many hook locks remain; with 3 already hooked, nothing plays because the VUK is
    /// next.
    /// </summary>
    public void startingSpeech() {

        switch (game.hookLockMode.lockedHookBalls) {

            case 0:
                audioHelper.playVoice("shoot_orbit_need_3");
                break;
            case 1:
                audioHelper.playVoice("shoot_orbit_need_2");
                break;
            case 2:
                audioHelper.playVoice("shoot_orbit_need_1");
                break;

        }
    }


    







    //------------------ Level 1 - SHOT 1 ---------------
    public void sallyStartPhase1B() {

        game.display.videoSplash("sallyHammer3", vidIndex:100);
        game.display.splashTextChunky("sallyHooks", game.TCMyellow, game.TCMblack, 0, 14, "SALLY LOCK 4", 640, 125, 4);
        audioHelper.playSFX("sallyHookLocked");




        // Opens every fifth-ball target at once: the grinder diverter, arrows 1, 5 and 10, the
        // freezer, the door with auto kick off, and the middle scoop through dropLock. Whichever
        // catches a ball first ends phase 1.
        game.logicMode.grinderDiverterEnable = true;
        game.arrows[1].modeSet(this, game.arrowColorBlue, "blinking", 4, false, false);
        game.arrows[5].modeSet(this, game.arrowColorBlue, "blinking", 4, false, false);
        game.arrows[10].modeSet(this, game.arrowColorBlue, "blinking", 4, false, false);
        game.freezerMode.enable_freezer_lock(game.arrowColorBlue);
        game.doorMode.changeDoor("open", true);
        game.doorMode.doorScoopAutoKick = false;
        game.sallyWaitFor5thBall = true;
        game.logicMode.dropLock = true;
        game.basegamemode.drainSuppress = true;


        game.bbqMode.targetUp();


        sallySubPhase = 2;

        musicRamp("sally_ramp_1", 12);

        update_display();

    }



    // ----------- CLONE OF ABOVE WHEN BALL 5 LOCKED
    public void sallyStartPhase1C(bool ball5locked = true) {
       
        // ball5locked is false when the chase starts from a drain with 3 balls hooked; then no
        // lock is counted and fifthBallWhere stays 0. Drains stop being suppressed from here on.
        game.basegamemode.drainSuppress = false;
        game.arrows[1].modeOff();
        game.arrows[5].modeOff();
        game.arrows[10].modeOff();
        game.freezerMode.disable_freezer_lock();

        game.display.videoSplash("sallyHammer3", vidIndex: 100);
        audioHelper.playSFX("sallyHookLocked");

        if (ball5locked) {
            game.display.splashTextChunky("sallyHooks5", game.TCMyellow, game.TCMblack, 0, 14, "SALLY LOCK 5", 640, 125, 4);
            checkSallyLocks(false);
        }else {
            game.display.splashTextChunky("sallyHooks5", game.TCMyellow, game.TCMblack, 0, 14, "BEGIN CHASE PHASE", 640, 125, 4);
        }


        // Closes every fifth-ball path, since each handler checks this flag before calling back in
        // here.
        game.sallyWaitFor5thBall = false;
        game.logicMode.grinderDiverterEnable = false;

        sallySubPhase = 3;

        game.logicMode.apronFadeOut(1.0f);
        game.logicMode.backglassFlash(1.0f);

        // shutdown runs 2.5 s later; its completion event leads on to sallyBigShow because
        // sallySubPhase is now 3.
        delaySystem.delay("sallyShutdown", Name, 2.5f, () => shutdown());

        rgbMode.setFlash("speakers", 1, 30, game.kitGreen);
        failReason = "KEEP MULTIBALLS ACTIVE";
    }




    ////---------------- SYSTEM STUFF -------------------
    public void shutdown() {

        // Keeps the right VUK from kicking until release step 1 turns it back on, and drops every
        // pending delay of this mode before the shutdown sequence starts.
        game.logicMode.back_right_VUK_disable = true;
        delaySystem.cancel_delayed_mode(Name);

        // shakerIgnore stays set until release step 3.
        game.hookLockMode.shakerIgnore = true;
        game.logicMode.shutdown_start("sallyLockBallsPrompt3");
    }



    /// <summary>
    /// Reacts only to the shutdown started in phase 1C; any other shutdown completion passes
    /// through.
    /// </summary>
    public bool evt_shutdown_complete() {
        if (sallyPhase == 1) {

            if (sallySubPhase == 3) {
                sallyBigShow();
            }
        }
        return true;
    }



    //------------------ Level 1 - big showr ---------------
    public void sallyBigShow() {

        game.doorMode.changeDoor("closed", true);

        game.display.videoSplash("sallyEscapeBigShow", vidIndex: 100);
        audioHelper.playSFX("sallyEscapeBigShow");

        // Shakes fire at 0.4, 1.9 and 3.4 s (shakesLeft 1 to 3, playing chase shows 6 to 8), and
        // phase 2 starts at 4.6 s.
        shakesLeft = 1;
        delaySystem.delay("gasShakeItsloth", Name, 0.4f, delegate ()
        {
            shakeIt();
        });

        delaySystem.delay("gasShakeItY", Name, 4.6f, delegate ()
        {
            sallyStartPhase2A();
        });

    }


    /// <summary>
    /// One shake step; it reschedules itself every 1.5 s while shakesLeft stays under 4.
    /// </summary>
    public void shakeIt() {

        game.knockershakermode.shakeItBaby(250,25);
        game.lightShows.gasChaseShows[shakesLeft + 5].play(2);

        game.doorMode.leatherfaceShowTurn(50);

        shakesLeft += 1;
        if (shakesLeft < 4) {
            delaySystem.delay("gasShakeItXsally", Name, 1.5f, delegate ()
            {
                shakeIt();
            });
        }




    }




    /// <summary>
    /// From phase 2 on, each grinder tick pays 3,200 and plays one of three crunch sounds, since
    /// Range(0, 3) returns 0, 1 or 2.
    /// </summary>
    public bool evt_grinder_tick() {
        if (sallyPhase > 1) {

            int crunchVal = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("crunch_" + crunchVal);

            game.logicMode.apronFlash(0.2f);
            lights.apronLeft.flash(game.arrowYellow, 0.2);
            addModeScore(3200);
        }
        return true;
    }






    //------------------ Level 2 - survive the stuff! ---------------
    public void sallyStartPhase2A() {

        // Seconds left on the lock timer become the speed bonus; if the timer ran out, the bonus
        // stays 0.
        if (secondsCounter > 0) {
            speedBonusPhase1 = secondsCounter;
        }
        // The timer stays off until startSallyPhase2Locks, so the 60-second survive count waits
        // for the release to finish.
        timerActive = false;
        subTimer = 0;

        //cab stuff

        rgbMode.setFlash("topper", 0, 60, game.kitWhite);
        rgbMode.setFlash("speakers", 0, 60, game.kitWhite);
        delaySystem.delay("cabColorResumeYYY", Name, 2, () => sallyMBStockCabColor());


        game.logicMode.checkComboBarPaintButtons();


        game.logicMode.giFlash(2, 255, 2.5f, 255,true);
        game.logicMode.backglass(true);

        game.logicMode.backglassBlink(2.0f);

        game.logicMode.setModeColor(game.arrowWhite, true);

        delaySystem.delay("cabColorResumeXXXAAA", Name, 2.2f, delegate ()
        {
            game.logicMode.apronGI(true); //fade in                                                                        
            game.logicMode.giFade(5, 255, -1, 255);

            
        });


        game.knockershakermode.shake_1p5_sec();
        // Tilt suppression set in the constructor ends 3 s into phase 2.
        delaySystem.delay("tiltRevert", Name, 3f, delegate ()
        {
            game.tiltmode.setTiltSuppress(false);
        });

        lightShowManager.stop_all();

        sallyPhase = 2;

        sallySubPhase = 0;

        game.display.Text("................................SALLY PHASE 2 START");

        game.doorMode.changeDoor("close", true);

        game.freezerMode.disable_freezer_lock();
        for (int i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff(true);
        }

        pinAPI.led_disable("door_mode_square", 1, true);

        pinAPI.led_color("door_mode_square", 0, 0, 255, 1, true);
        

        audioHelper.playMusicChannel("sally_ramp_2", 1f, 1f, looping: true);

        update_display();

        delaySystem.delay("thekingsspeech", Name, 2.0f, delegate ()
        {
            audioHelper.playVoice("sally_escaped_sawyer_pursued");
        });
        // The release begins 2 s in with a 10 s ball save, and releaseFor5Ball then walks its
        // steps by delay.
        delaySystem.delay("release next", Name, 2, () => {
            game.ballsavemode.startMBsave(10); 
            releaseFor5Ball();
            update_lamps();
        });

        delaySystem.delay("sallyRunsStart", Name, 5f, delegate ()
        {
            audioHelper.playMusicChannel("mb_6", 2f, 1f, looping: true);
        });

        secondsCounter = 60;    //separate countdown cuz to see stuff
        // Starts the build-pair countdown; mode_tick moves the pairs from now on, even during the
        // release.
        rovingTimer = rovingStart;
    
    }








    public void sallyMBStockCabColor() {
        rgbMode.setFade("topper", 40, true, game.kitGreen, game.kitYellow);
        rgbMode.setFade("speakers", 40, true, game.kitYellow, game.kitGreen);

    }



    /// <summary>
    /// Three-step release driven by releasePhase, where each step schedules the next, so balls come
    /// out staggered rather than together.
    /// </summary>
    public void releaseFor5Ball() {
        game.display.Text("Sally Phase 2 ball release #" + releasePhase);
       

        switch (releasePhase) {
            case 1:
                game.hookLockMode.disableVUKlock();
                game.logicMode.back_right_VUK_disable = false;
                
                // A ball in the VUK is kicked and returned to active play, and the step then waits
                // for sw_VUK_good_active to advance it; with an empty VUK, it moves to step 2
                // after 0.2 s.
                if (VUKneedsToEmpty) {
                    sally_rightVUKfull = false;
                    game.hookLockMode.kickVUKforHookLock();
                    game.trough.lockedToActive(1,"SALLY");
                    game.hookLockMode.lockRightVUKlocked = false;
                }else {
                    releasePhase = 2;
                    delaySystem.delay("phazer2", Name, 0.2f, delegate ()
                    {
                        releaseFor5Ball();
                    });
                }
                break;

            case 2:

                game.trough.multiballActive = true;
                game.ballsavemode.startMBsave(game.standard_MBsave_time);
                game.hookLockMode.dumpBallsSally(true);
                releasePhase = 3;

                delaySystem.delay("release next", Name, 1, () => releaseFor5Ball());
                break;

            case 3:

                // Frees the fifth ball from wherever it was caught; fifthBallWhere 0 matches no
                // case, so no fifth ball is released.
                switch (fifthBallWhere) {
                    case 1:
                        game.logicMode.dumpGrinder(false);
                        game.trough.lockedToActive(1, "SALLY GRINDER");
                        break;
                    case 2:
                        game.logicMode.eject_scoop_middle();
                        game.trough.lockedToActive(1, "SALLY SCOOP");
                        break;
                    case 3:
                        game.doorMode.rearScoopTimer(0.1f, true, true, false,false);
                        game.trough.lockedToActive(1, "SALLY DOOR");
                        break;
                    case 4:
                        game.freezerMode.releaseFrozenBall();
                        break;
                }
                game.logicMode.grinderEnableTicks(20);

                game.logicMode.grinderEnable(0,true,true,true, new Color32(255, 255, 0, 255), true);

                game.hookLockMode.shakerIgnore = false;

                pinAPI.led_color("door_mode_square", 0, 0, 255, 1, true);


                game.doorMode.doorScoopAutoKick = true;
                game.logicMode.dropLock = false;

                audioHelper.speechRange("sally_p2_start_", 5);

                delaySystem.delay("lightHookLocksPhase2", Name, 2f, delegate ()
                {
                    startSallyPhase2Locks();
                });

                break;
        }

    }


    /// <summary>
    /// Acts once per VUK emptying: clears the flag and, if the release is still waiting at step 1,
    /// continues to step 2 a second later.
    /// </summary>
    public bool sw_VUK_good_active() {
        if (VUKneedsToEmpty) {
            VUKneedsToEmpty = false;

            if (releasePhase == 1) {
                releasePhase = 2;
                delaySystem.delay("release next", Name, 1, () => releaseFor5Ball());
            }
        }
        
        return true;
    }

    /// <summary>
    /// Clears the softBall flag set by the fourth lock, starts the 60-second survive count, and
    /// reopens the hook locks so relocks build the multiplier.
    /// </summary>
    public void startSallyPhase2Locks() {
        game.trough.softBall = false;
        timerActive = true;
        game.hookLockMode.setHookLockType("sally2", Color.clear, 4, true);
        game.hookLockMode.enableHookLock(game.arrowColorBlue, 2, true,true);
        game.hookLockMode.moveIndexer(1, false);

        game.hookLockMode.captiveBallAdvanceSet("sally");
        game.arrows[3].modeSet(this, game.arrowColorBlue, "blinking", 2, false, false);


        game.trough.MBoverAutomatic = false;      //disallow last ball carrying mode on
        game.display.Text("................................SALLY PHASE 2 ---- JACKPOT BUILD & LOCKS ENABLED");

        update_display();
    }







    //------------------ Level 3 - FINAL BATTLE ---------------
    public void startSallyPhase3A() {

        //Turn off roving shots
        game.display.Text("..............................................SALLY PHASE 3 FINAL BATTLE START");

        foreach (int index in rovingBuildShots)
        {
            game.arrows[index].modeHandlerOff(true);
        }

        sallyPhase = 3;
        game.trough.multiballActive = false;
        if (game.trough.activeBalls == 1 && game.hookLockMode.lockedHookBalls == 0) {
            game.trough.multiballActive = false;
        }
        

        game.trough.MBoverAutomatic = true;      //reallow last ball carrying mode on

        game.hookLockMode.hookLockPause(true);

        game.display.videoSplash("sallyFinaleBattleStart",vidIndex:100);
        audioHelper.playSFX("sallyFinaleBattleStart");

        game.logicMode.setModeColor(game.arrowColorJackpot, true);

        game.logicMode.apronGI(true);

        // The ball bonus counts active and hooked balls at 2,500,000 each: 3 active and 2 hooked
        // give 12,500,000 under "5 BALLS BONUS".
        int ballBonusCount = game.trough.activeBalls + game.hookLockMode.lockedHookBalls;

        
        var ballerText = new StringBuilder(ballBonusCount.ToString());
        if (ballBonusCount == 1) {
            ballerText.Append(" BALL BONUS: ");
        } else {
            ballerText.Append(" BALLS BONUS: ");
        }

        ballBonusCount *= 2500000;
        ballerText.Append(game.convertScore(ballBonusCount));

        game.display.splashTextChunky("ballerText", game.TCMoffwhite, game.TCMblack, 0, 8, ballerText.ToString(), 640, 100, 0);

        addModeScore(ballBonusCount);

        //Jackpot Value Title
        //Value                 1.2M
        //Jackpot Multi Value   x3
        //Math                  720,000 x4

        game.display.splashTextChunky("jackpotText", game.TCMoffwhite, game.TCMblack, 0, 8, "JACKPOT VALUE:", 640, 360, 0);

        var sallyMathString = new StringBuilder(game.convertScore(sallyJackpotValue));
        sallyMathString.Append(" X ");
        sallyMathString.Append(sallyJackpotMux);

        game.display.splashTextChunky("sallyMath", game.TCMyellow, game.TCMblack, 0, 10, sallyMathString.ToString(), 640, 450, 0);


        // The multiplier is applied once here: 2,400,000 at 3X becomes 7,200,000 for every later
        // jackpot.
        sallyJackpotValue *= sallyJackpotMux;

        game.display.splashTextChunky("sallyValueValue", game.TCMoffwhite, game.TCMblack, 0, 16, game.convertScore(sallyJackpotValue), 640, 600, 4);
        game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");


        audioHelper.playMusicChannel("sally_ramp_3", 1f, 1f, looping: true);

        delaySystem.delay("sallyRunsStart", Name, 10.9f, delegate ()
        {
            update_display();
            audioHelper.playMusicChannel("mb_6", 1f, 1f, looping: true);
        });

        

        delaySystem.delay("phase3startAXE", Name, 1.3f, () => audioHelper.speechRange("hitch_dies_", 4));
        delaySystem.delay("phase3startA", Name, 2, () => update_display());
        // Phase 3B runs 6 s later, after the intro splash, before the hooks dump.
        delaySystem.delay("phase3startB", Name, 6, () => startSallyPhase3B());
        rgbMode.setFade("topper", 64, true, game.kitRed, game.kitOff);
        rgbMode.setFade("speakers", 64, true, game.kitOff, game.kitRed);
    }

    /// <summary>
    /// Empties any hook balls before turning hook locking off, then sets up multiball only when
    /// more than one ball is active.
    /// </summary>
    public void startSallyPhase3B() {
        if (game.hookLockMode.lockedHookBalls > 0) {
            game.hookLockMode.dumpBallsSally(false);
            delaySystem.delay("hooksOFf", Name, 1.5f, delegate ()
            {
                game.hookLockMode.disableHookLock(true);
            });
        }else {
            game.hookLockMode.disableHookLock(true);
        }
       

        game.display.Text("Sally Phase 3: Active Balls: " + game.trough.activeBalls);

        if (game.trough.activeBalls > 1) {
            game.logicMode.grinderEnableTicks(20);
            game.logicMode.grinderEnable(0, true, true, true, new Color32(255, 255, 0, 255), true);
            game.display.Text("phase3Started1Ball = false");
            game.trough.multiballActive = true;
            game.ballsavemode.startMBsave(6);
            phase3Started1Ball = false;
            
        } else{
            game.display.Text("phase3Started1Ball = true");
            // With a single ball, clearing the first set of jackpots leads straight to the escape
            // shot.
            phase3Started1Ball = true;
        }

        ballsAliveBonus = game.trough.activeBalls;
        game.logicMode.backglassPulse(0.7f);
        delaySystem.delay("phase3startC", Name, 2f, delegate () {
            spawnJackpotShots();
        });

        // Resets the roving speed that phase 2 build hits shortened.
        rovingStart = 200;
    }


    /// <summary>
    /// Reached when the last jackpot set is cleared in a one-ball round, or when multiball ends in
    /// phase 3. Setting subTimer to -50 makes the first escape-value drop wait 100 ticks rather
    /// than 50.
    /// </summary>
    public void startSallyEndgame() {

        game.logicMode.grinderDisableTicks();
        game.logicMode.grinderDisable(true);

        game.logicMode.backglassPulse(0.3f);

        //turn off all the secret shorts
        for (int i = 0; i < 11; i++) {
            game.arrows[shotLoc[i]].modeHandlerOff(true);
        }


        //Start From Below so we can see everything
        subTimer = -50;

        game.display.videoSplash("sallyFinalPhaseStart",vidIndex:100);
        
        game.display.splashTextChunky("finalShotPrompt", game.TCMoffwhite, game.TCMblack, 0, 8, "ESCAPE VALUE:", 640, 360, 0);

        var escapeText = new StringBuilder("SALLY ");
        escapeText.Append(game.convertScore(game.logicMode.sallyValue));
        escapeText.Append(" X 100");
        // The escape value is sallyValue × 100, so 250,000 gives 25,000,000.
        escapeValue = (game.logicMode.sallyValue) * 100;

        game.display.splashTextChunky("finalShotValue", game.TCMyellow, game.TCMblack, 0, 10, escapeText.ToString(), 640, 450, 0);
        game.display.splashTextChunky("finalShotValueMath", game.TCMoffwhite, game.TCMblack, 0, 16, game.convertScore(escapeValue), 640, 600, 4);
        game.display.addAnimatedText(new textAnimate(game, "finalShotValueMath", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

        // The door opens with auto kick off, so the scoop holds the ball for evt_mode_door_scoop.
        game.doorMode.doorScoopAutoKick = false;
        game.doorMode.changeDoor("open", true);
        pinAPI.blinkLight("door_arrow", 255, 255, 255, 1, 1, true);

        pinAPI.blinkLight("door_mode_square", 255, 255, 255, 1, 1, true);

        audioHelper.playMusicChannel("mb_5", 1f, 1f, looping: true);

        sallyPhase = 10;

        game.tickerSoundPFmux = 0;

        finalShotReady = true;

        delaySystem.delay("finalBackground!", Name, 1.0f, delegate ()
        {
            update_display();
        });

    }








    //-----------------------------------------------------------
    //---------------- DRANING AND BALL GAME MACHINE STUFF ------
    //-----------------------------------------------------------
    public bool evt_ball_drained_suppressed() {
        // While drains are suppressed in phase 1, fewer than 3 hooked balls lets the drain proceed
        // normally, and exactly 3 starts the chase with what is locked; any other count does
        // nothing.
        game.display.Text("Sally DRAIN SUPPRESS: " + game.hookLockMode.lockedHookBalls + " hooked");
        switch (game.hookLockMode.lockedHookBalls) {
            case 0:
            case 1:
            case 2:
                game.callEvent("ball_drained");
                break;
            case 3:
                fifthBallWhere = 0;

                sallyStartPhase1C(false);
                break;
        }
        
        return true;
    }

    /// <summary>
    /// Phase 1 applies the same hooked-ball rule as evt_ball_drained_suppressed; phase 3 only shows
    /// the lost ball and redraws; other phases do nothing here.
    /// </summary>
    public bool evt_MBdecrement() {

        switch (sallyPhase) {

            case 1:
                switch (game.hookLockMode.lockedHookBalls) {
                    case 0:
                    case 1:
                    case 2:
                        game.callEvent("ball_drained");
                        break;
                    case 3:
                        fifthBallWhere = 0;
                        sallyStartPhase1C(false);
                        break;

                }

                break;

            case 3:

                loseABall();
                delaySystem.delay("updateUnder", Name, 0.25, delegate ()
                {
                    update_display();
                });
                break;

        }
            

        return true;
    }



    /// <summary>
    /// In phase 3, the end of multiball moves on to the escape shot; phase 1 follows the same
    /// hooked-ball rule.
    /// </summary>
    public bool evt_MBover() {

        switch (sallyPhase)
        {

            case 1:

                switch (game.hookLockMode.lockedHookBalls) {
                    case 0:
                    case 1:
                    case 2:
                        game.callEvent("ball_drained");
                        break;
                    case 3:
                        fifthBallWhere = 0;
                        sallyStartPhase1C(false);
                        break;

                }

                break;

            case 3:
                game.display.Text("Sally Phase 3 - Start Endgame");
                startSallyEndgame();
                break;


        }


            
        

        return true;
    }



    /// <summary>
    /// Handles a lost ball by active count, without checking sallyPhase. With none active, it
    /// drains if nothing is hooked and otherwise starts phase 3; with one left, it shuts the
    /// grinder and hook locks so the last ball cannot be captured.
    /// </summary>
    public bool evt_MBdecrementManual() {
        game.display.Text("Sally Phase 2 - MB Decrement Manual " + game.trough.activeBalls + " balls left " + game.hookLockMode.lockedHookBalls + " balls on hooks");


        switch (game.trough.activeBalls) {
            case 0:
                if (game.hookLockMode.lockedHookBalls == 0) {
                    game.display.Text("Sally Phase 2 - MB Decrement all balls lost - drain");
                    game.trough.down_the_drain();

                } else {
                    game.display.Text("Sally Phase 2 - MB Decrement - some balls on hooks, Phase 3");
                    startSallyPhase3A();
                }

                break;

            case 1:
                game.display.Text("Sally Phase 2 - MB Over - Hooks DISABLED");

                game.logicMode.grinderDisableTicks();
                game.logicMode.grinderDisable(true);
                game.hookLockMode.disableHookLock(false);

                loseABall();
                break;

            default:
                game.display.Text("Sally Phase 2 - MB Decrement");
                loseABall();
                break;


        }

        return true;

    }




    /// <summary>
    /// Phase 2 relock: with no balls left in play it jumps to phase 3, with one it stops further
    /// locks, and otherwise it keeps them lit. Every relock builds the multiplier.
    /// </summary>
    public bool evt_sallyPhase2HookLocked() {

        switch (game.trough.activeBalls) {
            case 0:
                startSallyPhase3A();
                game.display.Text("......SALLY P2 HOOKED: Last active ball hooked, goto Phase 3");
                break;
            case 1:
                game.hookLockMode.disableHookLock(false);
                game.display.Text("......SALLY P2 HOOKED: 1 active ball left, disabling hook locks");
                break;
            default:
                game.hookLockMode.enableHookLock(game.arrowColorBlue, 2,true,true);
                game.display.Text("......SALLY P2 HOOKED: > 1 active ball left, hook locks enabled");
                break;
        }

        buildJackpotMux();
        audioHelper.playVoice("sally_relocked_" + game.hookLockMode.lockedHookBalls);


        return true;
    }



    /// <summary>
    /// All three hooks are relocked, so locking stops; if that took the last active ball, phase 3
    /// starts.
    /// </summary>
    public bool evt_sallyPhase2HookLockFull() {

        game.hookLockMode.disableHookLock(false);

        buildJackpotMux();
        audioHelper.playVoice("sally_relocked_3");

        if (game.trough.activeBalls == 0) {
            startSallyPhase3A();
            game.display.Text("......SALLY P2 HOOKED LAST: Last active ball hooked, goto Phase 3");
        }else {
            game.display.Text("......SALLY P2 HOOKED LAST: > 1 active ball left, disabling hook locks");
        }
            
        return true;
    }






    /// <summary>
    /// Blinks the eyeball, returns both eyeballs to pulsing after 1 s, and pays the Sally bonus.
    /// </summary>
    public bool evt_eyeball_left() {
        pinAPI.blinkLight("back_left_eyeball", game.arrowColorModeActive, 1, 1, true);
        delaySystem.delay("eyeBallRevertA", Name, 1, delegate ()
        {
            setEyeballs(true);
        });

        eyeballWizard("eyeballCollectLeft");
        return true;
    }

    public bool evt_eyeball_right() {

        pinAPI.blinkLight("back_right_eyeball", game.arrowColorModeActive, 1, 1, true);
        delaySystem.delay("eyeBallRevertB", Name, 1, delegate ()
        {
            setEyeballs(true);
        });

        eyeballWizard("eyeballCollectRight");
        return true;
    }


    /// <summary>
    /// Pays half of sallyValue by integer division, doubled when another eyeball was collected
    /// within the last 0.75 s. Example: a sallyValue of 900,000 pays 450,000, or 900,000 as a
    /// ricochet. Nothing happens while sallyValue is 0.
    /// </summary>
    public void eyeballWizard(string whichVideo) {


        if (game.logicMode.sallyValue == 0) { return; }

        int eyeValue = (game.logicMode.sallyValue / 2);

        game.display.videoSplash(whichVideo, vidIndex:100);

        if (game.logicMode.sallyRicochet) {
            game.display.splashTextChunky("sallyValueTextCCC", game.TCMyellow, game.TCMblack, 0, 10, "2X RICOCHET BONUS", 640, 80, 2);
			eyeValue *= 2;
        }
        game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0, 12, "SALLY BONUS", 640, 450, 0);
        game.display.addAnimatedText(new textAnimate(game, "sallyValueText", "chunky", 640, 450, 0, 100, "zoom", "single"), "splash").setScaleTime(0.25f, true);

        game.display.splashTextChunky("sallyValueValue", game.TCMgreen, game.TCMblack, 0, 14, game.convertScore(eyeValue), 640, 600, 2);
        game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");
		
		audioHelper.playSFX("eyeCollectSFX");

		addModeScore(eyeValue, 0.3f);


		// Opens the 0.75 s ricochet window for the next eyeball.
		game.logicMode.sallyRicochet = true;
		delaySystem.delay("sallyRicochetOFF", Name, 0.75, () => game.logicMode.sallyRicochet = false);
	}




    /// <summary>
    /// true pulses both eyeballs green; false turns them off.
    /// </summary>
    public void setEyeballs(bool state) {
        if (state) {
            pinAPI.pulseLight("back_left_eyeball", game.TCMgreen, 1);
            pinAPI.pulseLight("back_right_eyeball", game.TCMgreen, 1);
            return;
        }
        pinAPI.led_disable("back_left_eyeball", 1, true);
        pinAPI.led_disable("back_right_eyeball", 1, true);
    }





    // WIZ

    public void setWinState() {
        // Each win raises later jackpot bases, shortens the lock timer and may unlock wizard
        // modes.
        game.doorMode.removeModeStart("subY_sally");
        game.logicMode.sallyWins++;
        game.logicMode.checkForWizardModes();
    }

    public void setRestartState() {
        return;
    }








    public void sendModeTotals(string modeStatus = "MODE COMPLETE") {

        // Converts the stored counts to points in place: 30 seconds left pays 2,250,000 and 3
        // balls alive pays 1,500,000. Both go through addModeScore before MODE TOTAL is read, so
        // the total includes them.
        speedBonusPhase1 *= 75000;
        addModeScore(speedBonusPhase1);

        ballsAliveBonus *= 500000;
        addModeScore(ballsAliveBonus);



        game.showTotalsMode.addModeTotal("SALLY", "LOCK SPEED BONUS", game.convertScore(speedBonusPhase1), modeStatus);
        game.showTotalsMode.addModeTotal("SALLY", "BALLS ALIVE BONUS", game.convertScore(ballsAliveBonus), modeStatus);
        game.showTotalsMode.addModeTotal("SALLY", "TOTAL JACKPOTS", game.convertScore(sallyJackpotTotal), modeStatus);
        game.showTotalsMode.addModeTotal("SALLY", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);

    }


    public bool endSallyMode() {


        // Saves the record only if addModeScore passed the old top score.
        if (modeScoreBeatFlag) {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name,  modeTotalScore);
        }

        game.ballsearch.enableSearch();


        game.logicMode.sallyActive = 0;

        game.trough.MBoverAutomatic = true;  //major fix to make sure automatic MB shut off if mode cancelled
        game.trough.multiballActive = false;
        game.basegamemode.drainSuppress = false;

        pinAPI.led_disable("door_mode_square", 1, true);


        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        game.logicMode.backglass(true);

        // Cancels every pending delay of this mode so no timed step runs after it ends.
        delaySystem.cancel_delayed_mode(Name);

        UnityEngine.Debug.Log("----------------------------------------SALLY MODE END");

        for (int i = 0; i < 11; i++) {
            game.arrows[shotLoc[i]].modeHandlerOff(true);
        }

        game.logicMode.combo_settings(true, true);
        setEyeballs(false);
        game.logicMode.eyeBallsBuildSally = true;

        game.logicMode.dropLock = false;

        game.logicMode.grinderDisableTicks();
        // A ball sitting on the grinder is dumped; otherwise the grinder is simply disabled.
        if (game.logicMode.isGrinding) {
            game.display.Text("Ball on grinder, dumping...");
            game.logicMode.dumpGrinder(true);
        } else {
            game.logicMode.grinderDisable(true);
        }

        audioHelper.fadeAmbienceChannelOut();
        audioHelper.playMusicChannel("sally_ramp_4", 0.25f, 1f);

        game.basegamemode.LCDstate = basegameMode.gameStates.ending;

        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.resetHookLock(true,true);
        game.hookLockMode.hookLockPause(false);

        game.logicMode.unpauseSelection();

        game.logicMode.progressEnable();

        game.doorMode.doorScoopAutoKick = true;

        modestarted = false;

        game.addToTerminateList(Name, this);

        return true;
    }





    //Test if it was won - fill in what you need
    public bool modeWasWon() {
        // The mode counts as won once any jackpot was collected or the escape shot was made; the
        // true case also reports completion to logicMode, so calling this has a side effect.
        bool check = false;


        if (consideredWin){


            check = true;
            game.logicMode.modeCompletedCheck(true);
        }
        return check;
    }


    //  mode ending and reseting state happens here - cancel indicates a fake end of mode from cancel_modes() called b/c next mode fired
    public bool evt_ball_ending()
    {
        game.display.Text("SALLY - evt_ball_ending() called");

        if (modeWasWon())
        {
            sendModeTotals();
            setWinState();

        }
        else
        {
            setRestartState();
            sendModeTotals(failReason);
        }

        endSallyMode();
        return true;
    }

    //  This event triggers only when tilt occurs - which is not the same as ball ending!
    public bool evt_tilt()
    {
        // A tilt ends the mode without sending totals or booking a win.
        setRestartState();
        endSallyMode();
        return true;
    }




    // *******************************************  WIZARD MODE END STUFF
    public void wizardModeEndA() {

        // Phase 15 stops the escape countdown in mode_tick, so the value paid matches the one
        // shown.
        sallyPhase = 15;

        game.display.videoSplash("theEndA", vidIndex:100);


        audioHelper.playSFX("theEnd");

        game.knockershakermode.knockerCounts(1, -1, 0.8f);

        addModeScore(escapeValue); //no delay cuz restored in next method

        game.display.splashTextChunky("escapeA", game.TCMyellow, game.TCMblack, 0, 12, "SALLY ESCAPED!", 640, 360, 0);
        game.display.addAnimatedText(new textAnimate(game, "escapeA", "chunky", 640, 360, 4, 4, "shake", "single"), "splash");


        game.display.splashTextChunky("escapeB", game.TCMyellow, game.TCMblack, 0, 16, game.convertScore(escapeValue), 640, 520, 5);



        // Two end videos run for 5.5 s and 5.8 s before the win is booked in sallyModeWinResume.
        delaySystem.delay("wizardModeEndB", Name, 5.5f, delegate () {
            wizardModeEndB();
        });

    }


    public void wizardModeEndB() {

        game.display.videoSplash("theEndB", vidIndex: 100);
        delaySystem.delay("sallyWon!XXX", Name, 5.8f, delegate () {
            sallyModeWinResume();
        });

    }


    public void sallyModeWinResume() {
        game.display.Text("SALLY - sallyModeWinResume() called");

        game.doorMode.rearScoopTimer(5.5f, true, true, true, true);
        
        consideredWin = true;
        // Called for its completion report, since consideredWin is already true.
        modeWasWon();
        setWinState();
        sendModeTotals();
        game.showTotalsMode.runModeTotals();
       
        endSallyMode();

    }



    public void credits() {
    }







    public bool evt_player_added() {


        delaySystem.delay("switchVideoPlayerAdd", Name, 0.75f, () => update_display());
        
        return true;
    }






    public override bool update_lamps() {

        // Colours the door square red before handing the remaining lamps to logicMode.
        pinAPI.led_color("door_mode_square", 255, 0, 0, 1, true);

        game.logicMode.update_lamps();
        return true;
    }




    /// <summary>
    /// Rewrites the blank line that drawTimerJackpot creates, using the singular only at exactly 1
    /// second.
    /// </summary>
    public void updateSurviveTimer() {

        var surviveText = new StringBuilder("SURVIVE FOR ");
        surviveText.Append(secondsCounter);
        surviveText.Append(" MORE ");
        if (secondsCounter == 1) {
            surviveText.Append("SECOND");
        }else {
            surviveText.Append("SECONDS");
        }
        
        game.display.update_chunky_text("jackpot_P2_A2", surviveText.ToString());
    }

    /// <summary>
    /// Rewrites the blank text made by dis_lastShot_A or _B, showing the jackpot multiplier beside
    /// the value.
    /// </summary>
    public void updateEscapeValue() {

        var escapeText = new StringBuilder("ESCAPE VALUE: ");
        escapeText.Append(game.convertScore(escapeValue));
        escapeText.Append(" X ");
        escapeText.Append(sallyJackpotMux);
        game.display.update_chunky_text("escapeValue", escapeText.ToString());
    }



    public void drawTimerJackpot() {
        var jackpottext = new StringBuilder("FINAL JACKPOT VALUE: ");        
        jackpottext.Append(game.convertScore(sallyJackpotValue));

        // The X suffix appears only once a relock has raised the multiplier above 1.
        if (sallyJackpotMux > 1) {
            game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpottext.ToString() + " X " + sallyJackpotMux, 640, 80, screenName: "TCM_1", style: "center");
        }
        else {
            game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpottext.ToString(), 640, 80, screenName: "TCM_1", style: "center");
        }

        // Blank line that updateSurviveTimer fills on each count.
        game.display.baseTextChunky("jackpot_P2_A2", game.TCMoffwhite, game.TCMblack, -10, 0, 8, " ", 640, 160, screenName: "TCM_1", style: "center");

        game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_A2", "chunky", 640, 160, 2, 2, "shake", "single"), "base");

    }

    public void drawJackpotFinale() {
        
        var jackpottext = new StringBuilder("FINAL JACKPOT VALUE: ");
        jackpottext.Append(game.convertScore(sallyJackpotValue));
        
        game.display.baseTextChunky("jackpot_P2_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, jackpottext.ToString(), 640, 80, screenName: "TCM_1", style: "center");

    }



    public bool dis_sallyChase_P2_A() {

        drawTimerJackpot();
        updateSurviveTimer();

        game.display.baseTextChunky("jackpot_P2_B2", game.TCMyellow, game.TCMblack, -10, 0, 8, "YELLOW SHOTS", 640, 390, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game,"jackpot_P2_B2", "chunky",640,390,630,650,"hori","single"),"base");

        game.display.baseTextChunky("jackpot_P2_B3", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "BUILD JACKPOT VALUE", 640, 480, screenName: "TCM_1", style: "center");

        game.basegamemode.draw_base_scores();

        return true;
    }

    public bool dis_sallyChase_P2_B() {

        drawTimerJackpot();
        updateSurviveTimer();

        // Below 4X it prompts for more relocks; at the cap it announces that the maximum is ready.
        if (sallyJackpotMux < 4) { 
            game.display.arrowLCD("blueArrow", 1166, 373, -20, 4);
            game.display.baseTextChunky("jackpot_P2_B2", game.TCMred, game.TCMblack, -10, 0, 8, "NEW HOOK LOCKS", 640, 390, screenName: "TCM_1", style: "center");
            game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B2", "chunky", 640, 390, 3, 3, "shake", "single"), "base");

            game.display.baseTextChunky("jackpot_P2_B3", game.TCMred, game.TCMblack, -10, 0, 8, "BUILD JACKPOT MULTIPLIER", 640, 480, screenName: "TCM_1", style: "center");
            game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B3", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
        }
        else {
            game.display.baseTextChunky("jackpot_P2_B3", game.TCMred, game.TCMblack, -10, 0, 10, "MAX MULTIPLIER READY!", 640, 480, 5, screenName: "TCM_1", style: "center");
            game.display.addAnimatedText(new textAnimate(game, "jackpot_P2_B3", "chunky", 640, 480, 4, 4, "shake", "single"), "base");
        }

        game.basegamemode.draw_base_scores();
        return true;
    }





    public bool dis_sallyFinale_A() {

        drawJackpotFinale();
        
        game.display.baseTextChunky("battlePrompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "ROVING SHOTS", 640, 380, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "battlePrompt1", "chunky", 640, 380, 630, 650, "hori", "single"), "base");

        game.display.baseTextChunky("battlePrompt2", game.TCMred, game.TCMblack, -10, 0, 10, "COLLECT JACKPOTS", 640, 480, 5, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "battlePrompt2", "chunky", 640, 480, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_sallyFinale_B() {

        drawJackpotFinale();

        game.display.baseTextChunky("battlePrompt1", game.TCMred, game.TCMblack, -10, 0, 10, "ROVING SHOTS", 640, 380, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "battlePrompt1", "chunky", 640, 380, 630, 650, "hori", "single"), "base");

        game.display.baseTextChunky("battlePrompt2", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "COLLECT JACKPOTS", 640, 480, 5, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "battlePrompt2", "chunky", 640, 480, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }




    public bool dis_lastShot_A() {

        game.display.baseTextChunky("escapeValue", game.TCMyellow, game.TCMblack, -10, 0, 8, " ", 640, 80, screenName: "TCM_1", style: "center");
        updateEscapeValue();

        game.display.arrowLCD("whiteArrow", 640, 315, 0, 2);

        game.display.baseTextChunky("escapePrompt1", game.TCMoffwhite, game.TCMblack, -10, 0, 10, "MAKE FINAL ESCAPE!", 640, 470, 5, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "escapePrompt1", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }


    public bool dis_lastShot_B() {

        game.display.baseTextChunky("escapeValue", game.TCMyellow, game.TCMblack, -10, 0, 8, " ", 640, 80, screenName: "TCM_1", style: "center");
        updateEscapeValue();

        game.display.arrowLCD("whiteArrow", 640, 315, 0, 2);

        game.display.baseTextChunky("escapePrompt2", game.TCMred, game.TCMblack, -10, 0, 10, "HURRY UP!", 640, 470, 5, screenName: "TCM_1", style: "center");
        game.display.addAnimatedText(new textAnimate(game, "escapePrompt2", "chunky", 640, 470, 4, 4, "shake", "single"), "base");

        game.basegamemode.draw_base_scores();
        return true;
    }








    /// <summary>
    /// Rebuilds the screen for the current phase from scratch; phase 1 subphase 3 draws only the
    /// base scores, and phase 15 draws nothing from this mode.
    /// </summary>
    public void update_display() {
        game.displayUpdateTimeCheck();

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        switch (sallyPhase)
        {

            case 1:

                switch (sallySubPhase) {

                    case 1: //5 BALL LOCK

                        game.display.videoBase("sallyLockBallsPrompt1");

                        game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 7, "BASE JACKPOT VALUE: " + game.convertScore(sallyJackpotValue), 640, 80, screenName: "TCM_1", style: "center");

                        var lockbuildlines = new StringBuilder("");

                        // Lock prompts cover counts 0 to 3; at 4 or more the line is blank.
                        switch (sallyBallsLocked)
                        {


                            case 0:
                                lockbuildlines.Append("LOCK 3 BALLS ON HOOKS");
                                break;

                            case 1:
                                lockbuildlines.Append("LOCK 2 MORE BALLS ON HOOKS");
                                break;

                            case 2:
                                lockbuildlines.Append("LOCK 1 MORE BALL ON HOOKS");
                                break;

                            case 3:
                                lockbuildlines.Append("LOCK 1 BALL IN VUK");
                                break;


                        }

                        game.display.baseTextChunky("prompt1", game.TCMoffwhite, game.TCMred, -10, 0, 9, lockbuildlines.ToString(), 640, 475, 0, screenName: "TCM_1", style: "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt1", "chunky", 640, 475, 4, 4, "shake", "single"), "base");



                        game.display.arrowLCD("blueArrow", 1180, 325, -14, 2); //blue arrow points


                        break;

                    case 2: //Draw           

                        game.display.videoBase("sallyLockBallsPrompt2");
                        game.display.baseTextChunky("shot_value_X", game.TCMyellow, game.TCMblack, -10, 0, 7, "BASE JACKPOT VALUE: " + game.convertScore(sallyJackpotValue), 640, 80, screenName: "TCM_1", style: "center");

                        game.display.baseTextChunky("prompt5", game.TCMlightBlue, game.TCMblack, -10, 0, 9, "LOCK BALL ANY BLUE SHOT", 640, 475, 0, screenName: "TCM_1", style: "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt5", "chunky", 640, 475, 4, 4, "shake", "single"), "base");

                        break;
                }

                game.basegamemode.draw_base_scores();
                break;

            case 2:

                // Queues the two phase 2 screens drawn by dis_sallyChase_P2_A and _B.
                game.displaylist.addDisplayList("sallyChase_P2_A",false, true);
                game.displaylist.addDisplayList("sallyChase_P2_B",false, true);
                game.displaylist.runDisplayList(-1);
                break;


            case 3:

                game.displaylist.addDisplayList("sallyFinale_A",false, true);
                game.displaylist.addDisplayList("sallyFinale_B", false, true);

                game.displaylist.runDisplayList(-1);
                break;


            case 10:

                game.displaylist.addDisplayList("lastShot_A", false, true);
                game.displaylist.addDisplayList("lastShot_B", false, true);
                game.displaylist.runDisplayList(-1);
                break;
        }

    }


    //---------------------------------
    // -- MODE SCORING AND BESTS
    //---------------------------------

    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        // The first time the running total passes the stored top, the record splash shows once (if
        // canShowRecord) and the top name becomes YOU; after that the top simply follows the
        // total. Example: with a top of 10,000,000 and a total of 9,900,000, an award of 200,000
        // triggers the splash, and later awards only raise the top.
        modeTotalScore += points;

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

        game.addScore(points, theDelay);
        return points;

    }





    /// <summary>
    /// Redraws only while modestarted is set, which endSallyMode clears.
    /// </summary>
    public bool evt_resume_game() {
        if (modestarted) {
            update_display();
        }
        return true;
    }

    public bool evt_update_all_displays() {
        if (modestarted) { update_display(); }
        return true;
    }

    public bool evt_refresh_status_screen() {

        return true;
    }




}
