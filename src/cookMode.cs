/*
 * Runs the cook mode of a pinball game as a three-phase state machine, driven by the per-tick
 * mode_tick and by evt_ switch and game events. Phase 0 is a timed hurry-up to the grinder with a
 * shrinking speed bonus. A grind divert starts phase 1, where a ball is added, the spinner drives
 * the grinder servo and yellow shots raise the jackpot. A grind exit starts phase 2, where
 * jackpots are lit, the spinner heats a needle gauge and the door scoop serves meat cooked to the
 * shown order. jackpotValue feeds every phase's awards, and all scoring passes through
 * addModeScore so the mode total and top-score record stay in step; checkWinCondition or
 * evt_ball_ending pick win or restart, send totals and call endTheCookMode to restore the shared
 * game state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;

using Pixelplacement;

public class cookMode : Mode {
    /// <summary>
    /// Counts the mode as started and loads the stored top name and score for THE COOK so
    /// addModeScore can detect a new record. It then pauses combos, progress and selection on the
    /// shared logic mode and marks the LCD as mode active; endTheCookMode turns combos, progress
    /// and selection back on.
    /// </summary>
    public cookMode(pinballController game) : base(game, 100, "cookMode", "game") {
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        // The record is read once here; addModeScore updates the local copies, and endTheCookMode
        // writes back only when it was beaten.
        modeScoreObject = highscoreHandler.getModeScoreObject("THE COOK");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.theCookWins;

        this.game = game;
        modestarted = true;
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false);
        audioHelper.fadeStop();
        game.logicMode.combo_settings(false, false);
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        game.logicMode.setModeColor(modeColor, true);
        game.logicMode.apronGI(true);
        pinAPI.led_color("door_mode_square", game.arrowColorModeActive, 1);

        // Build slot 0 is the spinner's left orbit, which spawnBuildArrows lights apart.
        cookShotLoc = new int[] { 0, 1, 9, 10, 11, 2, 3 };
        // Three of the six build slots are lit; spawnBuildArrows shuffles this list each time, so
        // the lit three move among the arrows in cookShotLoc[1..6].
        cookBuildShot.AddRange(new int[] { 1, 1, 1, 0, 0, 0 });
        maxJackpotShots = 2;
        // The base jackpot grows with past wins: 500,000 on a first play, 1,000,000 after one win,
        // 1,500,000 after two.
        jackpotValue = 500000 * (game.logicMode.theCookWins + 1);
        // Multiplier that addModeScore applies to every award; at 1 points pass through unchanged.
        cookMux = 1f;
        // While true, left loops add cook value; evt_mode_right_ramp_2 clears it for three
        // seconds.
        ramp2leftOrbitEnable = true;
        // 7 is "no order" until spawnNewOrder picks the first one; tempImages has an image for it.
        orderIndex = 7;
        cookPhrases.Add("FRESH MEAT!");
        cookPhrases.Add("PRIME CUT!");
        cookPhrases.Add("CHOICE BEEF!");
        // Builds loop_1 to loop_12, the twelve lights that stokeTheCoals and endTheCookMode index
        // 0 to 11.
        for (int i = 1; i < 13; i++) {
            loopLights.Add("loop_" + i);
        }
        // RAW, RARE, MEDIUM RARE, MEDIUM, MEDIUM WELL, WELL DONE, BURNT.
        tempColors = new Color32[] { game.TCMmagenta, game.TCMred, game.TCMred, game.TCMorange, game.TCMorange, game.TCMyellow, game.TCMdarkRed };
        // Indexed by orderIndex: 0 to 5 for a live order and 7 for no current order.
        tempImages = new string[] { "temp_raw", "temp_rare", "temp_medium_rare", "temp_medium", "temp_medium_well", "temp_well_done", "temp_burnt", "temp_served" };

        // The start sequence plays the splash and music now. Four seconds later it runs the first
        // music ramp, the top-score slice and the hurry-up that opens phase 0.
        game.display.videoSplash("cookModeStart", 100, 0.25, false, true);
        audioHelper.playSFX("cookModeStart");
        audioHelper.playMusicChannel("cook_env_m", 1.0f, 1.0f, true);
        delaySystem.delay("firstMusicRamp", Name, 4, delegate {
            musicRamp("cook_ramp_1", 14);
        });

        game.doorMode.rearScoopTimer(4.5, true, true, true, true);
        delaySystem.delay("first_video", Name, 4, delegate {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            startHurryUp();
        });
    }


    pinballController game;

    //mode specific
    public bool modestarted;

    /// <summary>
    /// 0 is the hurry-up to the grinder, 1 is grinding with the spinner driving the servo, 2 is
    /// cooking with orders and jackpots; most events check it before acting.
    /// </summary>
    public int cookPhase;

    /// <summary>
    /// Counts ticks so that stokeTheCoals runs on every fourth tick.
    /// </summary>
    public int fireTimer;

    public int fireState;

    //how hot the fire is for red
    public int fireMax;

    //how hot the fire is for blue (orange highlights)
    public int blueMax;

    public bool cookEnable;
    public bool delayGrindVideo;

    public bool meatReady;
    public bool cookComboEnable;
    public bool isCooking;

    //mode tracking variables
    public int meatChunksMode;
    public int meatToCookMode;
    public int meatCookedMode;
    public int meatChunksValue;
    public int meatCookedJackpots;

    /// <summary>
    /// Jackpots collected in phase 2; modeWasWon treats any value above zero as a win.
    /// </summary>
    public int cookJackpotsCount;
    public int cookJackpotsValue;
    public int meatToCookLast;

    //the mode timer uses two variables so it can be set to +1/-1 second on the fly.
    public int cookSubTimer;

    /// <summary>
    /// Counted down once per 50 ticks while above zero; reaching zero calls disableCook.
    /// </summary>
    public int cookTimer;

    public int cookLevel;

    //utility
    List<string> cookPhrases = new List<string>();

    //scoring info
    string player_name;
    mode_score modeScoreObject;
    string winStatusString;
    bool modeScoreBeatFlag;
    string modeTopName;
    long modeTopScore;
    int modeTotalScore;

    //internal game vars
    float[] cookArrowAngle = { -25, 25 };
    int[] cookShotStatus;
    int[] cookShotLoc;
    List<int> cookBuildShot = new List<int>();
    int buildShotCount;

    public bool ramp2leftOrbitEnable;

    /// <summary>
    /// Arrow index for each of the six jackpot slots. Slots come in pairs that share an arrow, so
    /// two lit slots can land on the same arrow.
    /// </summary>
    int[] cookJackpotShotLocRamp = { 0, 0, 2, 2, 3, 3 };
    int[] cookJackpotShotLocNoRamp = { 0, 0, 4, 4, 6, 6 };

    /// <summary>
    /// Six 0/1 flags, maxJackpotShots of them set, shuffled to choose which slots light.
    /// </summary>
    List<int> cookJackpotShotList = new List<int>();
    /// <summary>
    /// Lit jackpots left in the current set; reaching zero spawns a new set.
    /// </summary>
    int totalJackpots;

    int cookNextShot;
    /// <summary>
    /// Tick counter shared by the hurry-up and timerActive countdowns; 50 ticks make one second.
    /// </summary>
    int secondsTick;
    int secondsCounter;

    /// <summary>
    /// Enables the secondsCounter countdown, whose meaning depends on cookPhase.
    /// </summary>
    bool timerActive;

    /// <summary>
    /// Sum of all order payouts, shown as MEAT ORDERS in the totals.
    /// </summary>
    int meatOrderValue;
    int grindTimer;

    /// <summary>
    /// Cycles 0 to 4 so each spinner advance plays the next chop sound.
    /// </summary>
    int chopSound;

    public bool cookHurryUpEnable;
    public int cookHurryUpTimer;
    int spinnerValue;
    /// <summary>
    /// Speed bonus paid at the end. It starts at hurryUpDecPerSec times the hurry-up seconds and
    /// loses hurryUpDecPerSec each second until the grinder is reached.
    /// </summary>
    int hurryUpBonus;

    int hurryUpDecPerSec;

    /// <summary>
    /// While true, mode_tick cycles servo 5, using servoTimerCookStagger as the tick count.
    /// </summary>
    bool servoTimerCookEnable;
    int servoTimerCookStagger;

    public int whichTotal;

    public int xPos;
    public int totalState;
    public int totalTimer;

    int jackpotValue;
    int maxJackpotShots;

    /// <summary>
    /// A value of 1 shows the LAST CHANCE RESTART banner on the hurry-up screen; evt_grindDiverted
    /// turns 1 into 99.
    /// </summary>
    int lastChanceRestart;

    //Temperature Display
    float cookMux;
    /// <summary>
    /// Gauge needle angle. 0 is the bottom of the range, and rotationToF maps 180 to the top
    /// temperature.
    /// </summary>
    float needleRotation;
    float checkRotation;
    float textRotation;
    float muxRotation;

    /// <summary>
    /// Current and target x of the order slip; spawnNewOrder starts it off the right edge at 1450.
    /// </summary>
    int checkXpos;
    int checkXtarget;

    public List<string> loopLights = new List<string>();

    /// <summary>
    /// Ordered doneness from 0 to 5, matching currentTempIndex, or 7 when no order is open. A value
    /// of 7 is never matched or exceeded by any temperature index.
    /// </summary>
    int orderIndex;
    /// <summary>
    /// Next tournament order; starts at 0 and then cycles 1 to 5.
    /// </summary>
    int tourneyCook;
    Color32[] tempColors;
    string[] temps;
    string[] tempImages;
    /// <summary>
    /// Doneness band of the needle, from 0 (RAW) to 6 (BURNT), set by updateRotation.
    /// </summary>
    int currentTempIndex;
    /// <summary>
    /// Needle animation: 1 is falling, 10 is rising back to 0, and 0 is idle with jitter.
    /// </summary>
    int tempFallingState;
    /// <summary>
    /// Order slip state: 10 sliding in, 15 settling back, 20 waiting for heat, 30 waiting to spawn
    /// the next order, 35 overcooked grace period.
    /// </summary>
    int orderState;
    /// <summary>
    /// Tick countdown used by states 30 and 35.
    /// </summary>
    int orderTimer;

    /// <summary>
    /// Needle wobble in steps of 0.125, turning round once it passes ±0.5, so it swings between
    /// ±0.625.
    /// </summary>
    float jitter;
    bool jitterDir;

    /// <summary>
    /// Set when a served order starts the price strip sliding in.
    /// </summary>
    bool slide;
    int priceXpos;
    int priceXtarget;

    //cook mode stuff

    Color32 modeColor = new Color32(255, 50, 0, 255);

    /// <summary>
    /// Counts prompt cycles so the left ramp voice line plays only every shotPromptsTarget*2
    /// cycles.
    /// </summary>
    int leftRampPromptCount;
    /// <summary>
    /// Alternates between 1 and 0 so a quote plays on every other jackpot.
    /// </summary>
    int hitchComment;

    /// <summary>
    /// Rebuilds the status screen for the grinding phase; evt_refresh_status_screen picks this or
    /// the phase 2 version by cookPhase.
    /// </summary>
    public void updateCookInfoPhase1() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("COOK", winStatusString);
        game.statusmode.addInfoDetail(0, "SPINNER SPEEDS UP GRINDER", 2, 5);
        game.statusmode.addInfoDetail(1, "YELLOW ARROWS BUILD JACKPOT VALUE", 2, 5);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Same layout as the phase 1 screen, with cooking-phase instructions.
    /// </summary>
    public void updateCookInfoPhase2() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("COOK", winStatusString);
        game.statusmode.addInfoDetail(0, "SPINNER ADVANCES TEMP", 2, 5);
        game.statusmode.addInfoDetail(1, "DOOR SERVES MEAT WHEN COOKED", 2, 5);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Runs once per game tick and advances every timer and animation of the mode; the one-second
    /// counters below treat 50 ticks as a second.
    /// </summary>
    public override void mode_tick() {

        if (Input.GetKeyUp(KeyCode.N))
        {
            cookJackpotsCount = 99;
            checkWinCondition();
        }

        if (!modestarted) { return; }

        // Servo cycle: at tick 120 the grinder servo is driven to its start point, and at
        // whenToStop it is released and the count restarts at 1. evt_spinAdvanced jumps the count
        // to 119, so each spinner advance triggers the next grind step on the following tick.
        if (servoTimerCookEnable) {
            servoTimerCookStagger++;

            if (servoTimerCookStagger == 120) {
                pinAPI.setServo(5, game.logicMode.grinderMinStartPoint);
                game.lightShows.cookScrew.play(2);
                audioHelper.playSFX("grindEnd", 8);
            }

            // The servo is held longer with more past wins: until tick 140 with none, 150 after
            // two, capped at 160 from four wins. It therefore stays driven for 20 to 40 ticks.
            int whenToStop = 140 + (game.logicMode.theCookWins * 5);
            if (whenToStop > 160) { whenToStop = 160; }

            if (servoTimerCookStagger == whenToStop) {
                servoTimerCookStagger = 1;
                pinAPI.disableServo(5);
            }
        }

        //if the mode is being played, and we're not in countdown mode, and the ball isn't mb saved
        if (cookHurryUpEnable && game.countSeconds && game.flipperAllowCounter) {

            secondsTick++;

            //this is displayed every second
            if (secondsTick == 50) {
                secondsTick = 0;

                // A timer below zero means the grinder was not reached in time; checkWinCondition
                // then ends the mode, and with no jackpots yet it ends as a restart.
                cookHurryUpTimer--;

                if (cookHurryUpTimer < 0) {

                    //losegame
                    checkWinCondition();

                } else {

                    //tick audio - last 5 seconds only
                    audioHelper.countdown(cookHurryUpTimer, 5);

                    //last arrow - blink both
                    if (cookHurryUpTimer == 4) {
                        game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 1, true, false);
                        pinAPI.blinkLight("grind_lamp", game.arrowColorModeActive, 1, 1, true);
                    }

                    updateHurryUpTimerText();

                    // The bonus is a whole multiple of hurryUpDecPerSec, so it reaches exactly
                    // zero, and the else keeps it there if added time keeps the clock running.
                    // Example: no past wins and 30 seconds give 1,500,000, falling by 50,000 each
                    // second.
                    if (hurryUpBonus > 0) {
                        hurryUpBonus -= hurryUpDecPerSec;
                    } else {
                        hurryUpBonus = 0;
                    }

                    updateHurryUpText();

                }// .else

            }// .secondsTick

        }//.

        // A second countdown on secondsCounter, running only while timerActive is set; it shares
        // secondsTick with the hurry-up countdown.
        if (timerActive && game.countSeconds && game.flipperAllowCounter) {

            secondsTick++;

            //this is displayed every second
            if (secondsTick == 50) {
                secondsTick = 0;

                switch(cookPhase) {

                    //still in phase 1, so this is grinder ejecting timer
                    case (1): {

                            //only count if the spinner is advancing
                            if (!game.logicMode.grinderDiverterEnable) {
                                secondsCounter--;

                                // The counter runs one step past zero, so the eject fires one
                                // second after it reads 0; grindTimer then releases servo 5 after
                                // 100 ticks.
                                if (secondsCounter == -1) {
                                    game.logicMode.grinderEject(8);
                                    grindTimer = 100;
                                    timerActive = false;
                                }

                            }
                    }
                    break;

                    //we're in phase 2, timer is for product
                    default: {
                        // In the other phases, the counter passing zero ends the mode through
                        // checkWinCondition; otherwise both timer texts are refreshed.
                        secondsCounter--;
                        if (secondsCounter == -1) {
                                checkWinCondition();
                            } else {
                                updateTimerText();
                            } //.secondsCounter

                        }
                    break;


                }// .phase

            }// .secondsTick

        }//.

        // Every fourth tick the loop lights are redrawn and the flame decays. fireMax drops by 10
        // toward the idle level of 10 (or climbs by 1 from below it), and blueMax drops by 10 to
        // 0. Example: a loop sets 240 and 50, so blue fades out in 5 steps (20 ticks) and red is
        // back to 10 after 23 steps.
        fireTimer += 1;
        if (fireTimer == 4) {
            fireTimer = 0;
            stokeTheCoals();

            if (fireMax > 10) { fireMax -= 10; }
            if (fireMax < 10) { fireMax++; }

            if (blueMax > 0) { blueMax -= 10; }
        }

        //if the cook timer is activated
        if (cookTimer > 0) {

            cookSubTimer += 1;

            //this is displayed every second
            if (cookSubTimer == 50) {

                cookSubTimer = 0;

                cookTimer--;

                if (cookTimer == 0) {
                    //RESTART COOK MODE
                    disableCook();
                }

            }// .secondsTick

        }//.

        //grind timer
        if (grindTimer > 0) {

            grindTimer--;

            if (grindTimer == 0) {
                pinAPI.disableServo(5);
            }

        }//.

        // Order slip animation and timers, driven by orderState. Example: spawnNewOrder starts at
        // x 1450 with target 1100, so state 10 moves 10 px a tick and arrives in 35 ticks. State
        // 15 then eases back 1 px a tick to 1110 in 10 ticks and stops in state 20, where
        // evt_spinner accepts heat.
        switch(orderState) {

            case (10):
                checkXpos -= 10;

                if (checkXpos <= checkXtarget) {
                    orderState = 15;
                    checkXtarget = 1110;
                }

                updateCheckPos();
            break;

            case (15):
                checkXpos += 1;

                if (checkXpos >= checkXtarget) {
                    orderState = 20;
                    checkXpos = checkXtarget;
                }

                updateCheckPos();
            break;

            case (20):
                //wait here
            break;

            // After a serve (255 ticks) or a failure (125 ticks), the next order is spawned and
            // the needle starts falling back to zero.
            case (30):
                orderTimer -= 1;
                if (orderTimer == 0) {
                    spawnNewOrder();
                    tempFallingState = 1;
                    game.display.update_chunky_text("tempatureCook", " ");
                }


            break;

            // Overcooked grace period set by updateRotation; after 40 ticks the order fails.
            case (35):
                orderTimer -= 1;
                if (orderTimer == 0) {
                    orderFailed();
                }
            break;

        }//.

        // Needle animation. Example: falling from 60 at 1.5 a tick takes 43 ticks to pass -3,
        // reaching -4.5. Rising at 0.5 a tick then takes 9 ticks to reach 0, where the band resets
        // to RAW and the text is redrawn.
        switch(tempFallingState) {

            //falling from top of range
            case (1):

                needleRotation -= 1.5f;
                if (needleRotation < -3) {
                    tempFallingState = 10;
                }

                game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);
            break;

            //moving back to 0
            case (10):
                needleRotation += 0.5f;
                if (needleRotation >= 0) {
                    needleRotation = 0;
                    tempFallingState = 0;
                    currentTempIndex = 0;
                    updateRotation(0);
                }

                game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);
            break;

            case (0):

                //do the jitter to the needle
                if (jitterDir) {
                    jitter += 0.125f;
                    if (jitter > 0.5f) { jitterDir = false; }
                } else {
                    jitter -= 0.125f;
                    if (jitter < -0.5f) { jitterDir = true; }
                }

                game.display.update_image("tempNeedle", 0, 272, needleRotation + 3 + jitter);

            break;

        }//.

        // Price strip slide after a serve. From -360 it moves 20 px a tick and passes the -30
        // target on the 17th tick (reaching -21 after that tick's 1 px step back). It then steps
        // back 1 px a tick and stops exactly at -30. The three texts keep fixed offsets from the
        // strip.
        if (slide == true) {

            if (priceXpos < priceXtarget) { priceXpos += 20; }
            if (priceXpos > priceXtarget) {
                priceXpos -= 1;
                if (priceXpos == priceXtarget) {
                    priceXpos = priceXtarget;
                    slide = false;
                }
            }

            game.display.update_image("sale_strip", priceXpos - 60, 309, 0);
            game.display.update_base_text_pos("priceText", priceXpos + 200, 354);
            game.display.update_base_text_pos("moneySymbolPrice", (priceXpos + 134) - 3, 425);
            game.display.update_base_text_pos("moneyPrice", priceXpos + 134, 425);

        }//.slide

    }//.mode_tick

    /// <summary>
    /// Plays a one-shot ramp on the ambience channel while the looped music fades to the game's mix
    /// level. After howLong seconds it fades the ramp out and returns the music to full volume.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong) {

        audioHelper.playAmbienceChannel(rampToWhat, 1.0f, 1.0f, false);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1.0f);
        delaySystem.delay("resumeCookMusic", Name, howLong, delegate {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
        });

    }//.

    /// <summary>
    /// Starts phase 0. The seconds and speed bonus are set from past wins, and the grinder diverter
    /// is enabled. Arrow 1 and the grind lamp blink toward the shot; evt_grindDiverted ends this
    /// phase.
    /// </summary>
    public void startHurryUp() {

        //set it up here.
        cookPhase = 0;
        clearArrows();

        //go!
        secondsTick = 0;
        // calculateSeconds sets the length from past wins; mode_tick counts it down once a second.
        cookHurryUpTimer = game.calculateSeconds(30, game.logicMode.theCookWins, 2, 15);

        //displays
        hurryUpDecPerSec = 50000 * (game.logicMode.theCookWins + 1);
        // Example: with one past win and a 30-second timer, the bonus starts at 100,000 × 30 =
        // 3,000,000.
        hurryUpBonus = hurryUpDecPerSec * cookHurryUpTimer;

        // whiteZoomAgain names every repeating prompt loop in this mode, so cancelling it stops
        // whichever loop is running.
        delaySystem.delay("whiteZoomAgain", Name, 8, delegate {
            leftRampCatchPrompt();
        });

        game.logicMode.grinderDiverterEnable = true;
        game.logicMode.update_lamps();

        //arrow spawn the first shot
        game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 2, true, false);

        cookHurryUpEnable = true;

        update_display();

        //arrow spawn the first shot
        game.arrows[1].modeSet(this, game.arrowColorModeActive, "blinking", 2, true, false);
        pinAPI.blinkLight("grind_lamp", game.arrowColorModeActive, 2, 1, true);


    }//.

    /// <summary>
    /// Repeats every three seconds until cancelled. Each call plays the left ramp light show, and
    /// every shotPromptsTarget*2 calls it also plays a voice prompt. With countdown voice on, that
    /// prompt is skipped once 10 or fewer seconds remain.
    /// </summary>
    public void leftRampCatchPrompt() {

        leftRampPromptCount++;

        if (leftRampPromptCount >= game.shotPromptsTarget * 2) {

            leftRampPromptCount = 0;

            if (game.countdownVoiceEnable) {
                if (cookHurryUpTimer > 10) {
                    audioHelper.speechRange("cook_hurry_left_ramp_", 2);
                }
            } else {
                audioHelper.speechRange("cook_hurry_left_ramp_", 2);
            }


        }//. count

        game.lightShows.cookZoom[11].play(2);

        delaySystem.delay("whiteZoomAgain", Name, 3, delegate {
            leftRampCatchPrompt();
        });

    }//.

    /// <summary>
    /// Phase 1 prompt loop: plays a spinner voice line every seven seconds, skipped when countdown
    /// voice is on and secondsCounter is 10 or less. startCookingMeat cancels it through the shared
    /// whiteZoomAgain name.
    /// </summary>
    public void spinnerGrindPrompt() {

        if (game.countdownVoiceEnable) {
            if (secondsCounter > 10) {
                audioHelper.speechRange("advance_spinner_", 3);
            }
        } else {
            audioHelper.speechRange("advance_spinner_", 3);
        }

        delaySystem.delay("whiteZoomAgain", Name, 7, delegate {
            spinnerGrindPrompt();
        });

    }//.

    /// <summary>
    /// Lights build arrows on the three shuffled slots of cookBuildShot, mapped through
    /// cookShotLoc[i + 1], so slot 0 (arrow 0) is skipped here and lit separately in jackpot
    /// colour. buildShotCount is 2, so a fresh set is spawned after two of the three are collected.
    /// </summary>
    public void spawnBuildArrows() {

        cookBuildShot.Shuffle();

        for (int i = 0; i < 6; i++) {

            if (cookBuildShot[i] > 0) {
                game.arrows[cookShotLoc[i + 1]].modeHandler(game.arrowColorBuild, "blinking", 3, new AnonDelayedHandler(buildShotCollect), true);
            }

        }

        buildShotCount = 2;
        game.arrows[0].modeSet(this, game.arrowColorJackpot, "blinking", 2, false, false);

    }//.

    /// <summary>
    /// Each build shot adds 25,000 to the score and 250,000 to jackpotValue, which raises every
    /// later jackpot and order payout. The second collection of a set schedules a new set a second
    /// later.
    /// </summary>
    public void buildShotCollect() {

        //display

        audioHelper.playSFX("jackpot_build_SFX");

        addModeScore(25000);
        jackpotValue += 250000;

        game.display.videoSplash("meatZoom", 100, 0, false, true);
        game.display.splashTextChunky("cookShotAdded", game.TCMoffwhite, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 340, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("door_prompt", game.TCMyellow, game.TCMblack, 0, 18, game.convertScore(jackpotValue), 640, 510, 0, 0, 1999, "center", -5);

        audioHelper.playSFX("cookBuildJackpot");

        buildShotCount--;
        if (buildShotCount == 0) {

            delaySystem.delay("spawnBuildBBB", Name, 1, delegate {
                spawnBuildArrows();
            });

        }

        //get the jackpot

        delaySystem.delay("spawnBuildAAX", Name, 0.5, delegate {
            audioHelper.playVoice("meat_value_increased");
            update_display();
        });

    }//.

    /// <summary>
    /// Enters phase 2 from evt_grindExit. It stops the grinder prompt loop, lights jackpots, shows
    /// the first order after three seconds, pauses the hook lock and starts a multiball save. The
    /// second clearArrows call runs after cookPhase becomes 2, so it skips arrow 8.
    /// </summary>
    public void startCookingMeat() {

        //GO COOK SOME MEAT
        delaySystem.cancel_delayed("whiteZoomAgain", Name);

        game.logicMode.giFade(50, 255, -1, 255, false);

        audioHelper.playAmbienceChannel("cook_ramp_3", 0.75f, 1.0f, false);
        audioHelper.fadeMusicChannelTo(0.1f, 0.75f);
        delaySystem.delay("resumeMusicStart", Name, 11, delegate {
            audioHelper.fadeAmbienceChannelOut(1.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 1.0f);
        });

        clearArrows();
        game.arrows[10].modeOff();

        game.logicMode.update_lamps();
        game.logicMode.backglassPulse(1);

        lights.apronFadeBetweenCross(game.arrowRed, game.arrowYellow, 0.5f);
        lights.deadbarFadeBetweenCross(game.arrowRed, game.arrowOff, 1);

        cookPhase = 2;

        //GO!
        game.display.videoSplash("cook_phase2_start", 100, 0, false, true);
        game.display.splashTextChunky("cooking_Start", game.TCMred, game.TCMblack, 0, 14, "COOKING BEGINS", 640, 600, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "cooking_Start", "chunky", 640, 600, 5, 5, "shake", "single"), "splash");

        // The first order appears three seconds in; until then orderIndex stays 7, so no
        // temperature counts as over or on target.
        delaySystem.delay("spawnOrderXXX", Name, 3, delegate {
            spawnNewOrder();
        });

        clearArrows();
        spawnJackpots(false);

        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);
        game.ballsavemode.startMBsave(game.standard_MBsave_time);

        rgbMode.runShow(19, true, false, true, true);
        game.logicMode.superSpinnerMask = false;

        game.logicMode.updateLeftOrbitInserts();

        game.arrows[8].modeSet(this, game.arrowColorBuild, "blinking", 2, false, false);
        game.arrows[22].modeSet(this, game.arrowColorBuild, "blinking", 2, false, false);

        delaySystem.delay("updateUnder", Name, 1, delegate {
            update_display();
        });

        updateCookInfoPhase2();

    }//.

    /// <summary>
    /// Lights maxJackpotShots of the six jackpot slots at random. Each slot is mapped through
    /// cookJackpotShotLocRamp to arrow 0, 2 or 3, and the arrow and slot index are passed back to
    /// cookJackpotCollect. It also turns off the spinner advance that phase 1 enabled. With two
    /// picks, both can map to the same arrow; for example, slots 0 and 1 both give arrow 0.
    /// </summary>
    public void spawnJackpots(bool leftRampLit = false) {

        game.arrows[0].modeOff();
        game.logicMode.setSpinnerAdvance(false, 3);

        //spawn off arrows

        cookJackpotShotList.Clear();
        totalJackpots = maxJackpotShots;

        for (int i = 0; i < 6; i++) {

            if (i < totalJackpots) {
                cookJackpotShotList.Add(1);
            } else {
                cookJackpotShotList.Add(0);
            }
        }

        cookJackpotShotList.Shuffle();

        for (int i = 0; i < 6; i++) {

            if (cookJackpotShotList[i] > 0) {

                game.arrows[cookJackpotShotLocRamp[i]].modeHandler(game.arrowColorJackpot, "blinking", 2, new arrowHandler((arrowIdx, arrayIdx, extra) => cookJackpotCollect(arrowIdx, arrayIdx)), true, cookJackpotShotLocRamp[i], i);

            }

        }

    }//.

    /// <summary>
    /// Scores one jackpot at the current jackpotValue and counts it for the win check and the COOK
    /// JACKPOTS total. When the last lit jackpot of a set is taken, a new set spawns a second
    /// later. Example: with jackpotValue at 1,250,000 and cookMux at 1, the mode total rises by
    /// 1,250,000.
    /// </summary>
    public void cookJackpotCollect(int arrowIndex, int arrayIndex) {

        cookJackpotsCount++;

        //Turn off arrow
        game.arrows[arrowIndex].modeSet(this, game.arrowColorJackpot, "solid", 1, false, true);

        addModeScore(jackpotValue);

        cookPhrases.Shuffle();
        game.display.videoSplash("meatZoom", 100, 0, false, true);
        game.display.splashTextChunky("meatPhrase", game.TCMoffwhite, game.TCMred, 0, 12, cookPhrases[0], 640, 130, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "meatPhrase", "chunky", 640, 130, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2f, true);
        game.display.addAnimatedText(new textAnimate(game, "meatPhrase", "chunky", 640, 130, 4, 4, "shake", "chainEnd"), "splash");

        game.toggleRot();
        game.display.splashTextChunky("cookShotAdded", game.TCMoffwhite, game.TCMblack, game.rotationToggle, 14, "JACKPOT!", 640, 340, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("door_prompt", game.TCMred, game.TCMblack, game.rotationToggle, 18, game.convertScore(jackpotValue), 640, 510, 2, 0, 1999, "center", -5);

        audioHelper.playSFX("cookJackpotGet");

        game.slingmode.jackpotSpeech(false, 0.5f);

        // A quote plays on the 1st, 3rd, 5th jackpot and so on: the counter goes to 1 (quote),
        // then 2 (reset to 0).
        hitchComment++;
        switch(hitchComment) {
            case (1): {
                delaySystem.delay("tasteQuote", Name, 1.5f, delegate {
                    audioHelper.speechRange("cook_jackpot_", 7);
                });
            }
            break;

            case (2): {
                hitchComment = 0;
            }
            break;

        }//.

        game.lightShows.cookZoom[9].play(1);

        totalJackpots--;
        if (totalJackpots == 0) {
            delaySystem.delay("jackpotDone", Name, 1, delegate {
                game.display.Text("COOK - Spawning new jackpots");
                spawnJackpots(true);
            });
        }

        delaySystem.delay("spawnBuild", Name, 0.5, delegate {
            update_display();
        });

        game.logicMode.backglassBlink(1);
        rgbMode.setFlash("speakers", 1, 30, game.kitRed);
        lights.apronFlash(game.arrowWhite, 0.5f);
        delaySystem.delay("flashTopper", Name, 0.25f, delegate {
            rgbMode.setFlash("topper", 1, 30, game.kitWhite);
        });

        // Tracks the unscaled jackpot value; the score itself went through addModeScore and
        // cookMux above.
        meatCookedJackpots += jackpotValue;

    }//.

    /// <summary>
    /// Gives each of the twelve loop lights a random red in [fireMax/2, fireMax). While blueMax is
    /// above zero it also gives a random blue in [blueMax/2, blueMax). Unity's integer Random.Range
    /// excludes the upper bound and returns the minimum when both bounds are equal, so a fireMax of
    /// 0 gives red 0.
    /// </summary>
    public void stokeTheCoals() {

        for (int i = 0; i < 12; i++) {

            byte red = (byte)UnityEngine.Random.Range((fireMax / 2), fireMax);
            byte blue = 0;

            if (blueMax > 0) {
                blue = (byte)UnityEngine.Random.Range((blueMax / 2), blueMax);
            }

            pinAPI.led_color(loopLights[i], red, 0, blue, 1, true);

        }

    }//.

    /// <summary>
    /// Removes mode handlers from arrows 0 to 13, except arrow 8 once cookPhase is 2.
    /// </summary>
    public void clearArrows() {

        for (int i = 0; i < 14; i++) {
            //don't clear the lit door arrow
            if (i != 8 || cookPhase != 2) {

                game.arrows[i].modeHandlerOff();

            }

        }

    }//.

    /// <summary>
    /// Picks the next doneness and animates a new order slip in from the right. Random.Range(1, 6)
    /// gives 1 to 5, and a 1 becomes 0 (RAW) when a second roll lands on 96 to 99, a 4-in-100
    /// chance. A RAW order opens the door and lights arrow 10 at once; any other order closes the
    /// door until updateRotation reaches its band.
    /// </summary>
    public void spawnNewOrder() {

        orderIndex = UnityEngine.Random.Range(1, 6);

        //small chance of no door
        if (orderIndex == 1 && UnityEngine.Random.Range(0, 100) > 95) {
            orderIndex = 0;
        }

        //tournament only, rotates between
        if (game.tournamentMode) {
            // tourneyCook starts at 0, so the first tournament order is RAW; later orders run 1 to
            // 5 and wrap back to 1.
            orderIndex = tourneyCook;
            tourneyCook++;
            if (tourneyCook > 5) { tourneyCook = 1; }
        }

        audioHelper.speechRange("cook_starting_", 2);

        // Random tilts give the slip, temperature label and multiplier text their own angles,
        // reused by updateCheckPos and update_display.
        checkRotation = UnityEngine.Random.Range(-3f, 3f);
        textRotation = UnityEngine.Random.Range(-7f, 7f);
        muxRotation = UnityEngine.Random.Range(-4f, 4f);

        if (orderIndex == 0) {
            game.doorMode.changeDoor("open", true);
            game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 1, false, false);
        } else {
            game.doorMode.changeDoor("closed", true);
        }

        game.display.remove_image_by_name("order_check", false);
        game.display.remove_image_by_name("text_temperature", false);
        game.display.remove_flat_text_by_name("order_mux");

        // State 10 slides the slip from 1450 toward 1100 in mode_tick.
        checkXpos = 1450;
        checkXtarget = 1100;
        orderState = 10;

        // The slip shows the payout multiplier, doneness index plus one, so MEDIUM (3) reads 4X.
        int tempValue = orderIndex + 1;

        game.display.baseImage("order_check", "order_check", checkXpos, -20, -1, checkRotation, 0, 65535, 0, 0f, false, false);
        game.display.baseImage(tempImages[orderIndex], "text_temperature", checkXpos, 86, -2, textRotation, 0, 65535, 0, 0f, false, false);
        game.display.baseTextFlat("order_mux", new Color32(0, 0, 0, 128), -2, muxRotation, 6, tempValue + "X", checkXpos + 60, 215, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

    }//.

    /// <summary>
    /// Called when the overcooked grace period ends. It closes the door, shows the failure and
    /// removes the slip after 0.3 seconds. State 30 then spawns a new order after 125 ticks; no
    /// score is taken away.
    /// </summary>
    public void orderFailed() {

        game.doorMode.changeDoor("closed", true);
        game.arrows[10].modeOff();

        orderState = 30;
        orderTimer = 125;

        game.display.videoSplash("burnt", 100, 0, false, true);
        audioHelper.playSFX("burnt");

        game.display.splashTextChunky("ruined", game.TCMoffwhite, game.TCMblack, 0, 14, "ORDER FAILED", 640, 500, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "ruined", "chunky", 640, 500, 3, 3, "shake", "single"), "splash");

        delaySystem.delay("destroy_all_humans", Name, 0.3, delegate {
            game.display.remove_image_by_name("order_check", false);
            game.display.remove_image_by_name("text_temperature", false);
            game.display.remove_flat_text_by_name("order_mux");
            game.display.update_chunky_text("tempatureCook", " ");
        });

    }//.

    /// <summary>
    /// Maps a needle angle to Fahrenheit linearly, with 0 degrees at minFloatValue and 180 at
    /// maxFloatValue, clamped to that range. Example with 105 and 175: 90 degrees gives 105 + 0.5 ×
    /// 70 = 140.
    /// </summary>
    private float rotationToF(float floatValue, float minFloatValue, float maxFloatValue) {

        float maxRotation = 180;
        float normalizedValue = floatValue / maxRotation;
        return Mathf.Clamp(minFloatValue + normalizedValue * (maxFloatValue - minFloatValue), minFloatValue, maxFloatValue);

    }//.

    /// <summary>
    /// Example: 140 F gives 108 / 1.8 = 60 C.
    /// </summary>
    public float convertFahrenheitToCelsius(float fahrenheit) {
        return (fahrenheit - 32f) / 1.8f;
    }

    /// <summary>
    /// Example: 140 F gives 60 + 273.15 = 333.15 K.
    /// </summary>
    public float convertFahrenheitToKelvin(float fahrenheit) {
        return ((fahrenheit - 32f) * 5f / 9f) + 273.15f;
    }


    /// <summary>
    /// Turns the needle by howMuch and writes the temperature, in the units set by cookModeUnits (0
    /// Kelvin, 1 Celsius, else Fahrenheit), with the doneness name. It then checks the band against
    /// the order. Bands are 30 degrees wide from 15, so at 3 degrees per spinner hit RARE starts at
    /// the 5th hit and each later band takes 10 more.
    /// </summary>
    public void updateRotation(float howMuch) {

        //don't do shit if we're falling
        if (tempFallingState > 0) {
            game.display.update_chunky_text("tempatureCook", "RESETTING");
            game.display.update_chunky_color("tempatureCook", game.TCMoffwhite);
            return;
        }

        needleRotation += howMuch;

        game.display.update_image("tempNeedle", 0, 272, needleRotation + 3);

        float tempValue = rotationToF(needleRotation, 105, 175);

        StringBuilder sb = new StringBuilder();

        switch (game.cookModeUnits) {
            case 0:
                sb.Append(convertFahrenheitToKelvin(tempValue).ToString("0.00"));
                sb.Append(" K  ");
                break;
            case 1:
                sb.Append(convertFahrenheitToCelsius(tempValue).ToString("0.00"));
                sb.Append(" C  ");
                break;
            default:
                sb.Append(tempValue.ToString("0.00"));
                sb.Append(" F  ");
                break;
        }

        if (needleRotation < 15) {
            currentTempIndex = 0;
            sb.Append("RAW");
        } else if (needleRotation < 45) {
            currentTempIndex = 1;
            sb.Append("RARE");
        } else if (needleRotation < 75) {
            currentTempIndex = 2;
            sb.Append("MEDIUM RARE");
        } else if (needleRotation < 105) {
            currentTempIndex = 3;
            sb.Append("MEDIUM");
        } else if (needleRotation < 135) {
            currentTempIndex = 4;
            sb.Append("MEDIUM WELL");
        } else if (needleRotation < 165) {
            currentTempIndex = 5;
            sb.Append("WELL DONE");
        } else {
            currentTempIndex = 6;
            sb.Append("BURNT");
        }

        game.display.update_chunky_text("tempatureCook", sb.ToString());
        game.display.update_chunky_color("tempatureCook", tempColors[currentTempIndex]);

        //overcooked
        if (currentTempIndex > orderIndex && orderState != 30) {
            orderState = 35;
            orderTimer = 40;
        }

        // Reaching the ordered band opens the door and lights arrow 10 so the scoop can serve it.
        if (currentTempIndex == orderIndex) {
            game.doorMode.changeDoor("open", true);
            game.arrows[10].modeSet(this, game.arrowColorSuper, "blinking", 1, false, false);
        }
        
    }//.

    /// <summary>
    /// Serves the order when the needle is in the ordered band during phase 2. The payout is
    /// jackpotValue times (orderIndex + 1), and 1.20 times the inflation rate is added to
    /// cashMoney. orderIndex then becomes 7, so a repeat scoop does nothing until the next order.
    /// Example: jackpotValue 1,000,000 with a MEDIUM RARE order (2) pays 3,000,000.
    /// </summary>
    public bool evt_mode_door_scoop() {

        if (!modestarted) { return true; }

        //id we're cooking and this is the right meat
        if (cookPhase == 2 && currentTempIndex == orderIndex) {

            int tempDoneness = orderIndex + 1;

            int meatVal = jackpotValue * tempDoneness;

            game.display.videoSplash("eatingMeat", 100, 0, false, true);

            delaySystem.delay("cha-ching!", Name, 1, delegate {
                audioHelper.playSFX("sellSouvenir");
            });

            audioHelper.playSFX("jackpot_super_SFX");

            game.slingmode.jackpotSpeech(true);

            double tempMoney = 1.20 * game.logicMode.inflationRate;

            // The price strip starts off screen at -360; once slide is set, mode_tick moves it to
            // -30.
            priceXpos = -360;
            priceXtarget = -30;

            game.display.splashImage("sale_strip", priceXpos - 50, 339, -2, 0, 0, 65535, 0);

            game.display.splashTextFlat("priceText", game.TCMblack, 0, 6, "BBQ", priceXpos + 180, 384, 0, 0, 1999, "center");
            game.display.splashTextFlat("moneySymbolPrice", game.TCMblack, 0, 7, "$", (priceXpos + 134) - 3, 455, 0, 0, 1999, "right");
            game.display.splashTextFlat("moneyPrice", game.TCMblack, 0, 9, tempMoney.ToString("0.00"), priceXpos + 134, 455, 0, 0, 1999, "left");
            slide = true;

            StringBuilder sb = new StringBuilder("DONENESS ");
            sb.Append(tempDoneness.ToString());
            sb.Append(" X ");
            sb.Append(game.convertScore(jackpotValue));

            game.display.splashTextChunky("meatMux", game.TCMred, game.TCMblack, 0, 8, sb.ToString(), 640, 80, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("meat_served", game.TCMmagenta, game.TCMblack, 0, 11, "MEAT SERVED", 640, 400, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "meat_served", "chunky", 640, 400, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2, true);
            game.display.splashTextChunky("meatValue", game.TCMoffwhite, game.TCMblack, 0, 18, game.convertScore(meatVal), 640, 575, 2, 0, 1999, "center", -5);
            game.display.addAnimatedText(new textAnimate(game, "meatValue", "chunky", 640, 575, 4, 4, "shake", "single"), "splash");

            addModeScore(meatVal);
            meatOrderValue += meatVal;

            // The second argument is true for rolls of 6 to 9, a 4-in-10 chance.
            game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));

            delaySystem.delay("destroy_all_humansX", Name, 0.3, delegate {
                game.display.remove_image_by_name("order_check", false);
                game.display.remove_image_by_name("text_temperature", false);
                game.display.remove_flat_text_by_name("order_mux");
                game.display.update_chunky_text("tempatureCook", " ");
            });

            // State 30 with 255 ticks waits before spawning the next order and dropping the
            // needle.
            orderState = 30;
            orderTimer = 255;

            game.logicMode.cashMoney += tempMoney;

            game.arrows[10].modeOff();
            game.doorMode.changeDoor("closed", true);

            orderIndex = 7;

        }

        return true;
    }//.

    public bool evt_mode_front_scoop_eject() {

        game.lightShows.cookEject.play(1);

        return true;
    }//.

    /// <summary>
    /// In phase 2 each spinner hit adds 3 degrees of heat, but only while the needle is not
    /// resetting and the slip has settled in state 20. In overcooked or pending states, spins do
    /// nothing.
    /// </summary>
    public bool evt_spinner() {

        if (cookPhase == 2 && tempFallingState == 0 && orderState == 20 ) {

            audioHelper.playSFX("sizzle");

            game.logicMode.giFlash(1, 255, 0.75f, 255, false);

            updateRotation(3f);

            lights.apronLeft.flash(game.arrowWhite, 0.3);

        }
        return true;

    }//.


    /// <summary>
    /// Phase 1 reward for each spinner advance: 250,000 × (past wins + 1) before cookMux, plus the
    /// next chop sound. A count below 120 is set to 119 so mode_tick drives the servo on the next
    /// tick; counts already past 120 finish their held stretch.
    /// </summary>
    public bool evt_spinAdvanced() {

        if (cookPhase != 1) { return true; }

        pinAPI.blinkLight("super_spinner", game.arrowColorModeActive, 1, 1, true);

        delaySystem.delay("super_spinner_red", Name, 1, delegate {
            pinAPI.blinkLight("super_spinner", game.arrowColorJackpot, 2, 1, true);
        });

        audioHelper.playSFX("chop_" + chopSound.ToString());
        chopSound++;
        if (chopSound > 4) { chopSound = 0; }

        addModeScore(250000 * (game.logicMode.theCookWins + 1));

        game.lightShows.cookZoom[7].play(2);
        game.logicMode.apronFlash(0.5f);

        //override staggered servo hold
        if (servoTimerCookStagger < 120) { servoTimerCookStagger = 119; }

        return true;
    }//.

    /// <summary>
    /// Only in phase 0 does the grind divert move the mode to phase 1. It stops the hurry-up clock,
    /// which freezes hurryUpBonus, and adds a ball with a ball save. It then starts the servo cycle
    /// and spinner advance and schedules the first build arrows and the spinner prompt loop.
    /// </summary>
    public bool evt_grindDiverted() {

        if (cookPhase != 0) { return true; }

        delaySystem.cancel_delayed("whiteZoomAgain", Name);

        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        game.trough.addMultiballs(1);

        rgbMode.setFade("speakers", 20, true, game.arrowColorJackpot, game.arrowOrange);
        rgbMode.setFade("topper", 20, true, game.arrowOrange, game.arrowColorJackpot);

        // The last-chance banner value is replaced once the grinder is reached.
        if (lastChanceRestart == 1) { lastChanceRestart = 99; }

        cookPhase = 1;
        game.logicMode.superSpinnerMask = true;

        pinAPI.blinkLight("super_spinner", game.arrowColorJackpot, 2, 1, true);

        cookHurryUpEnable = false;
        game.arrows[1].modeOff();
        pinAPI.led_disable("grind_lamp", 1, true);
        game.logicMode.grinderDiverterEnable = false;

        servoTimerCookEnable = true;
        servoTimerCookStagger = 1;

        game.logicMode.isGrinding = true;

        update_display();
        clearArrows();

        lights.apronFadeBetweenCross(game.arrowRed, game.arrowOrange, 2);
        lights.deadbarFadeBetweenCross(game.arrowYellow, game.arrowRed, 2);

        delaySystem.delay("spawnBuild", Name, 1, delegate {
            spawnBuildArrows();
        });

        delaySystem.delay("whiteZoomAgain", Name, 3, delegate {
            spinnerGrindPrompt();
        });

        game.logicMode.setSpinnerAdvance(true, 3);
        game.logicMode.spinnerSoundEnable = false;

        game.logicMode.giFade(25, 255, -1, 255, false);

        updateCookInfoPhase1();

        return true;
    }//.

    /// <summary>
    /// In phase 1 the grind exit stops the servo cycle, releases servo 5 and starts phase 2; in
    /// other phases it is ignored.
    /// </summary>
    public bool evt_grindExit() {

        //MAKE SURE WE HAVE THE RIGHT CHUNKS
        if (cookPhase == 1) {

            game.display.Text("GRIND EXIT COOK MODE: GOTO PHASE 2");

            audioHelper.playSFX("grindExit", 8);

            servoTimerCookEnable = false;
            servoTimerCookStagger = 0;
            pinAPI.disableServo(5);

            game.logicMode.isGrinding = false;

            startCookingMeat();

        }

        return true;
    }//.

    /// <summary>
    /// If the BBQ completion video is playing, the boost screen is shown after 2.75 seconds;
    /// otherwise it is shown at once.
    /// </summary>
    public bool evt_BBQ_complete() {

        if (game.bbqMode.BBQcompleteVideo) {
            delaySystem.delay("resumeMusicStart", Name, 2.75f, delegate {
                showBBQBoost();
            });
        } else {
            showBBQBoost();
        }

        return true;
    }//.

    /// <summary>
    /// Raises jackpotValue by 500,000 for an in-order BBQ, clearing that flag so the bonus pays
    /// once, or by 250,000 otherwise.
    /// </summary>
    public void showBBQBoost() {

        game.display.videoSplash("meatZoom", 100, 0, false, true);
        game.display.splashTextChunky("BBQ_A", game.TCMmagenta, game.TCMblack, 0, 12, "BBQ COMPLETE", 640, 120, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("BBQ_B", game.TCMoffwhite, game.TCMblack, 0, 12, "NEW JACKPOT VALUE", 640, 310, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "BBQ_B", "chunky", 640, 310, 2, 2, "shake", "single"), "splash");
        game.display.splashTextChunky("BBQ_C", game.TCMred, game.TCMblack, 0, 16, game.convertScore(jackpotValue), 640, 450, 4, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "BBQ_C", "chunky", 640, 450, 4, 4, "shake", "single"), "splash");
        if (game.bbqMode.BBQcompleteInOrder) {
            jackpotValue += 500000;
            game.display.splashTextChunky("BBQ_D", game.TCMyellow, game.TCMblack, 0, 7, "IN-ORDER BONUS", 640, 640, 4, 0, 1999, "center", -5);
            game.bbqMode.BBQcompleteInOrder = false;
        } else {
            jackpotValue += 250000;
        }
    }//.

    /// <summary>
    /// Left loops count only while ramp2leftOrbitEnable is set, which evt_mode_right_ramp_2 clears
    /// for three seconds.
    /// </summary>
    public bool evt_mode_left_loop() {

        if (!ramp2leftOrbitEnable) { return true; }

        loopCookValueAdvance("newCookValueLeft");

        return true;
    }//.

    public bool evt_mode_right_loop() {

        loopCookValueAdvance("newCookValueRight");

        return true;
    }//.

    /// <summary>
    /// Suppresses left loop awards for three seconds after this ramp.
    /// </summary>
    public bool evt_mode_right_ramp_2() {

        ramp2leftOrbitEnable = false;
        
        delaySystem.delay("ramp2leftOrbitEnable", Name, 3, delegate {
            ramp2leftOrbitEnable = true;
        });

        return true;
    }//.

    /// <summary>
    /// Only in phase 2 does a loop flare the loop lights (fireMax 240, blueMax 50, then decayed by
    /// mode_tick). It also adds 250,000 to jackpotValue and 75,000 to the score.
    /// </summary>
    public void loopCookValueAdvance(string whichVideo) {

        if (cookPhase != 2) { return; }

        //right loop flame
        fireMax = 240;
        blueMax = 50;

        //increase jackpot value
        jackpotValue += 250000;

        audioHelper.playSFX("burnShotFlame");

        game.display.videoSplash(whichVideo, 100, 0, false, true);
        game.display.splashTextChunky("moreValue", game.TCMoffwhite, game.TCMred, 0, 16, game.convertScore(jackpotValue), 640, 470, 2, 0.3, 1999, "center", -5);

        //update
        delaySystem.delay("updateUnder", Name, 0.5, delegate {
            update_display();
        });

        addModeScore(75000);

    }//.

    public void disableCook() {

    }//.

    public bool evt_delayGrindVideoOn() {
        delayGrindVideo = true;

        return true;
    }//.

    public bool evt_delayGrindVideoOff() {
        delayGrindVideo = false;

        return true;
    }//.

    /// <summary>
    /// Records a win on the shared logic mode. It increments theCookWins, which later plays use for
    /// jackpot, spinner and bonus values, disables the mode start, resets progress, then checks for
    /// wizard modes.
    /// </summary>
    public void setWinState() {

        game.logicMode.theCookWins++;
        game.logicMode.theCookEnable = false;
        game.logicMode.theCookProgress = 0;

        game.logicMode.theCookMeats += meatChunksMode;

        game.doorMode.removeModeStart("subE_cook");
        game.logicMode.checkForWizardModes();

    }//.

    /// <summary>
    /// Used on every end that is not a win, including tilt.
    /// </summary>
    public void setRestartState() {

        game.logicMode.theCookEnable = true;
        game.logicMode.theCookProgress = 99;
    }//.

    /// <summary>
    /// Pays the speed bonus with a 0.3-second delay and no record splash, then queues the four
    /// total lines. Because addModeScore runs first, MODE TOTAL and any new record already include
    /// the bonus; this must run before endTheCookMode, which saves the record.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE") {

        addModeScore(hurryUpBonus, 0.3, false);

        game.showTotalsMode.addModeTotal("THE COOK", "MEAT ORDERS", game.convertScore(meatOrderValue), modeStatus);
        game.showTotalsMode.addModeTotal("THE COOK", "COOK JACKPOTS", game.convertScore(meatCookedJackpots), modeStatus);
        game.showTotalsMode.addModeTotal("THE COOK", "SPEED BONUS", game.convertScore(hurryUpBonus), modeStatus);

        game.showTotalsMode.addModeTotal("THE COOK", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);

    }//.

    /// <summary>
    /// Restores what the mode changed on the shared game: spinner advance, combos, progress,
    /// selection, hook lock, grinder, lights, arrows 0 to 22 and loop lights. It cancels this
    /// mode's delays, saves a beaten top score, clears modestarted and queues the mode for removal.
    /// The LCD state goes to ending unless the game is tilted.
    /// </summary>
    public bool endTheCookMode() {

        delaySystem.cancel_delayed("whiteZoomAgain", Name);

        if (modeScoreBeatFlag) { highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore); }

        game.logicMode.setSpinnerAdvance(false, 3);
        game.logicMode.spinnerSoundEnable = true;
        game.logicMode.backglass(true);
        game.logicMode.giBinaryControl(true);
        pinAPI.led_disable("door_mode_square", 1, true);
        pinAPI.led_disable("door_kill_square", 1, true);

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        delaySystem.cancel_delayed_mode(Name);

        game.hookLockMode.captiveBallHookAdvance(true);
        game.hookLockMode.hookLockPause(false);

        audioHelper.fadeAmbienceChannelOut(1.0f);
        audioHelper.playMusicChannel("cook_ramp_2", 0.25f, 1.0f, false);

        for (int i = 0; i < 23; i++) {
            game.arrows[i].modeHandlerOff();
        }

        for (int i = 0; i < 12; i++) {
            pinAPI.led_disable(loopLights[i], 1, true);
        }

        game.logicMode.grinderDisable(true);

        game.logicMode.combo_settings(true, true);

        if (!game.tiltmode.tilted) { game.basegamemode.LCDstate = basegameMode.gameStates.ending; }
        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.basegamemode.setModeJustCompleted("THE COOK");

        game.logicMode.update_lamps();

        modestarted = false;

        game.addToTerminateList(Name, this);

        return true;
    }//.

    /// <summary>
    /// A tilt is never a win; otherwise any collected jackpot wins, and the win also lights
    /// follow-on modes in the next-lit totals. Because of these side effects, each end path calls
    /// it once.
    /// </summary>
    public bool modeWasWon() {

        if (game.tiltmode.tilted) {
            return false;
        }

        bool wonMode = false;

        //won if you got any value out of the mode. The longer you taunt the grinder, the more time you give grind to eject.
        if (cookJackpotsCount > 0) {
            wonMode = true;

            if (game.logicMode.hitchhikerWins > 0) {
                if (game.doorMode.addModeStart("subS_kirk")) {
                    game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
                }
            }

            if (game.logicMode.leatherfaceWins > 0) {
                if (game.doorMode.addModeStart("subI_dinner")) {
                    game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
                }
            }

            if (!game.logicMode.hitchhikerEnable) {
                game.logicMode.hitchhikerEnable = true;
                game.showTotalsMode.addNextLit("HITCHHIKER", "hitch_thumb", "hitchhikerModeReady");
            }

            game.logicMode.modeCompletedCheck(true);

        }//.

        return wonMode;
    }//.

    /// <summary>
    /// Ends the mode from a timer, drain or tilt. A win records itself before sending and showing
    /// totals. A loss sets restart state and shows COOK MORE MEAT totals unless tilted; a tilted
    /// loss shows no totals and pays no speed bonus.
    /// </summary>
    public void checkWinCondition() {

        //if you won
        if (modeWasWon()) {
            setWinState();
            sendModeTotals();
            game.showTotalsMode.runModeTotals(false);
            endTheCookMode();
            return;
        }

        //or if you tilted
        setRestartState();
        if (!game.tiltmode.tilted) {
            sendModeTotals("COOK MORE MEAT");
            game.showTotalsMode.runModeTotals(false);
        }
        endTheCookMode();

    }//.

    /// <summary>
    /// Same win-or-restart choice as checkWinCondition at ball end, but totals are only queued
    /// here, not run.
    /// </summary>
    public bool evt_ball_ending() {

        //endgame, you didn't complete anything
        if (modeWasWon()) {
            sendModeTotals();
            setWinState();
        } else {
            setRestartState();
            sendModeTotals("COOK MORE MEAT");
        }

        endTheCookMode();
        return true;
    }//.

    /// <summary>
    /// Every phase ends through checkWinCondition; phase 1 empties the grinder first.
    /// </summary>
    public bool evt_MBover() {

        switch (cookPhase) {
            case (1):
                //dump the grinder so we're restarting in the correct state
                game.logicMode.dumpGrinder(true);
                //go on to death
                checkWinCondition();
            break;
            default:
                checkWinCondition();
            break;
        }

        return true;
    }//.

    /// <summary>
    /// A tilt ends through checkWinCondition, whose tilt checks skip the win and the totals.
    /// </summary>
    public bool evt_tilt() {
        checkWinCondition();
        return true;
    }//.

    public bool evt_player_added() {

        delaySystem.delay("switchVideoPlayerAdd", Name, .75f, delegate {
            update_display();
        });

        return true;
    }//.

    public void updateTimerText() {

        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());

    }

    public void updateHurryUpTimerText() {

        game.display.update_chunky_text("timer_left", cookHurryUpTimer.ToString());
        game.display.update_chunky_text("timer_right", cookHurryUpTimer.ToString());

    }

    public void updateHurryUpText() {
        StringBuilder sb = new StringBuilder("BONUS: ");
        sb.Append(game.convertScore(hurryUpBonus));
        game.display.update_chunky_text("hurry_up_bonus", sb.ToString());
    }

    /// <summary>
    /// Moves the slip, its temperature label and its multiplier text together, each keeping the
    /// tilt chosen by spawnNewOrder.
    /// </summary>
    public void updateCheckPos() {
        game.display.update_image("order_check", checkXpos, 20, checkRotation);
        game.display.update_image("text_temperature", checkXpos, 135, textRotation);
        game.display.update_base_text_pos("order_mux", checkXpos + 60, 215);
    }

    /// <summary>
    /// One of the two grinding-phase screens: arrows on both sides, the current jackpotValue and a
    /// scrolling yellow-shot prompt.
    /// </summary>
    public bool dis_build_cook_A() {

        game.display.arrowLCD("yellowArrow", 200, 320, 6, 0, 2, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1080, 320, -6, 0, 2, 100, "blackArrow");

        game.display.baseTextChunky("jackpot_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, "JACKPOT BASE VALUE", 640, 70, 0, "TCM_1", "center");
        game.display.baseTextChunky("jackpot_B1", game.TCMyellow, game.TCMblack, -10, 0, 7, game.convertScore(jackpotValue), 640, 140, 0, "TCM_1", "center");

        game.display.baseTextChunky("m1_promptA1", game.TCMyellow, game.TCMred, -10, 0, 8, "YELLOW SHOTS BUILD JACKPOT", 640, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "m1_promptA1", "chunky", 640, 460, 630, 650, "hori", "single"), "base");

        updateTimerText();

        game.basegamemode.draw_base_scores();

        return true;
    }//.


    /// <summary>
    /// The other grinding-phase screen: one arrow, the jackpotValue and a shaking spinner prompt.
    /// </summary>
    public bool dis_build_cook_B() {

        game.display.arrowLCD("whiteArrow", 115, 420, 6, 0, 2, 100, "blackArrow");

        game.display.baseTextChunky("jackpot_A2", game.TCMyellow, game.TCMblack, -10, 0, 7, "JACKPOT BASE VALUE", 640, 70, 0, "TCM_1", "center");
        game.display.baseTextChunky("jackpot_B2", game.TCMyellow, game.TCMblack, -10, 0, 7, game.convertScore(jackpotValue), 640, 140, 0, "TCM_1", "center");
        game.display.baseTextChunky("m1_promptA2", game.TCMoffwhite, game.TCMblack, -10, 0, 9, "SPINNER GRINDS FASTER", 680, 460, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "m1_promptA2", "chunky", 680, 460, 4, 4, "shake", "single"), "base");

        updateTimerText();

        game.basegamemode.draw_base_scores();

        return true;
    }//.

    /// <summary>
    /// Clears and redraws the whole LCD for the current cookPhase. Phase 0 shows the hurry-up timer
    /// and bonus, phase 1 hands drawing to a display list of build_cook_A and build_cook_B, and
    /// phase 2 draws the gauge and order slip.
    /// </summary>
    public void update_display() {

        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        game.displayUpdateTimeCheck();

        switch (cookPhase) {

            case 0:

                game.display.videoBase("cook_hurry_up_BG", -1);

                game.display.baseTextChunky("hurry_up_bonus", game.TCMyellow, game.TCMred, -10, 0, 8, " ", 640, 100, 0, "TCM_1", "center");
                updateHurryUpText();

                game.display.arrowLCD("whiteArrow", 125, 430, 5, 2, 0, 100, "blackArrow");
                game.display.baseTextChunky("lock_prompt", game.TCMoffwhite, game.TCMred, -10, 0, 12, "SHOOT LEFT RAMP", 680, 450, 0, "TCM_1", "center");
                game.display.addAnimatedText(new textAnimate(game, "lock_prompt", "chunky", 680, 450, 5, 5, "shake", "single"), "base");

                if (lastChanceRestart == 1) {
                    game.display.baseTextChunky("last_chance", game.TCMoffwhite, game.TCMred, -10, 0, 8, "LAST CHANCE RESTART!", 750, 250, 0, "TCM_1", "center");
                    game.display.addAnimatedText(new textAnimate(game, "last_chance", "chunky", 640, 250, 6, 6, "shake", "single"), "base");
                }

                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0, 8, cookHurryUpTimer.ToString(), 95, 100, 0, "TCM_1", "center");
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0, 8, cookHurryUpTimer.ToString(), 1185, 100, 0, "TCM_1", "center");

                game.basegamemode.draw_base_scores();

            break;

            case 1:

                //we're in the grinding stage
                game.displaylist.addDisplayList("build_cook_A", false, true);
                game.displaylist.addDisplayList("build_cook_B", false, true);
                game.displaylist.runDisplayList(-1);

            break;

            case 2:

                game.display.videoBase("cook_spinner_prompt_BG", -1);

                game.display.baseTextChunky("jackpot_A1", game.TCMyellow, game.TCMblack, -10, 0, 7, "JACKPOT BASE VALUE", 640, 70, 0, "TCM_1", "center");
                game.display.baseTextChunky("jackpot_B1", game.TCMyellow, game.TCMblack, -10, 0, 7, game.convertScore(jackpotValue), 640, 140, 0, "TCM_1", "center");

                game.display.baseImage("tempTop", "tempTop", 0, 272, -3, 0, 0, 65535, 0);
                game.display.baseImage("tempNeedle", "tempNeedle", 0, 272, -2, needleRotation + 3, 0, 65535, 0);
                game.display.baseImage("tempBottom", "tempBottom", 0, 272, -1,0, 0,65535, 0);

                game.display.arrowLCD("whiteArrow", 320, 255, 6, 0, 2, 100, "blackArrow");
                game.display.baseTextChunky("spinner_A1", game.TCMoffwhite, game.TCMblack, -10, 0, 8, "SPINNER HEATS MEAT", 640, 400, 5, "TCM_1", "center");
                game.display.addAnimatedText(new textAnimate(game, "spinner_A1", "chunky", 640, 400, 4, 4, "shake", "single"), "base");
                // The temperature text is created empty and filled by updateRotation(0), which
                // redraws the needle without moving it and reruns the order checks.
                game.display.baseTextChunky("tempatureCook", tempColors[currentTempIndex], game.TCMblack, -10, 0, 8, " ", 640, 485, 0, "TCM_1", "center");
                updateRotation(0);

                int tempValue = orderIndex + 1;

                game.display.baseImage("order_check", "order_check", checkXpos, 20, -1, checkRotation, 0, 65535, 0, 0f, false, false);
                game.display.baseImage(tempImages[orderIndex], "text_temperature", checkXpos, 120, -2, textRotation, 0, 65535, 0, 0f, false, false);
                game.display.baseTextFlat("order_mux", new Color32(0, 0, 0, 128), -2, muxRotation, 6, tempValue + "X", checkXpos + 60, 215, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

                game.basegamemode.draw_base_scores();

                break;

        }//phase

    }

    /// <summary>
    /// Scales points by cookMux, truncating to int, and adds them to the mode total and the game
    /// score. The first time the total passes the stored top, it shows the record splash (unless
    /// canShowRecord is false) and renames the top to YOU; from then on modeTopScore follows the
    /// total. Returns the scaled points.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true) {

        int scoreToAdd = (int)(points * cookMux);

        modeTotalScore += scoreToAdd;

        if (modeTotalScore > modeTopScore) {


            if (!modeScoreBeatFlag) {
                if (canShowRecord) { game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore); }

                modeScoreBeatFlag = true;

                modeTopName = "YOU";
            }

            modeTopScore = modeTotalScore;
        }

        game.addScore(scoreToAdd, theDelay, false);

        return scoreToAdd;
    }

    /// <summary>
    /// On resume, a running servo cycle restarts its count at 1 and releases servo 5, and the LCD
    /// is redrawn.
    /// </summary>
    public bool evt_resume_game() {

        if (modestarted) {
            //restore the servo positions in case they haven't yet dropped
            if (servoTimerCookEnable) {
                servoTimerCookStagger = 1;
                pinAPI.disableServo(5);
            }

            update_display();
        }

        return true;
    }//.

    public bool evt_update_all_displays() {

        if (modestarted) {
            update_display();
        }

        return true;
    }//.

    /// <summary>
    /// Phase 0 has no status screen of its own, so nothing is rebuilt then.
    /// </summary>
    public bool evt_refresh_status_screen() {

        switch(cookPhase) {
            case (1): {
                    updateCookInfoPhase1();
            }
            break;
            case (2): {
                updateCookInfoPhase2();
            }
            break;
        }

        return true;

    }//.

    /// <summary>
    /// Adds 15 seconds only during the hurry-up. hurryUpBonus is not raised, so it still runs out
    /// at its original pace.
    /// </summary>
    public bool evt_addTimeToModes() {

        if (cookHurryUpEnable) {
            cookHurryUpTimer += 15;
            game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0, 8, "15 SECONDS ADDED", 640, 80, 4, 0, 1999, "center", -5);
        }

        return true;
    }//.
}
