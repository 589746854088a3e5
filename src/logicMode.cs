  /*
   * Runs the general base-game logic: switch handlers for every main shot, a per-tick update, and
   * the lamp, apron, backglass and GI effects. Per-player state lives in Player records.
   * evt_player_added seeds a new record, evt_ball_started copies the current player's record into
   * this object's fields, and evt_ball_ended writes the fields back, so a field added on one side
   * must be added on the other. Switch handlers arm counters (orbit and loop timers, the combo
   * timer, scoop and VUK windows, grinder eject and speed values) that mode_tick advances and acts
   * on when they run out. Shot timings are checked against averages loaded from SwitchConfig logs
   * at game start and refreshed through timerAccess after each measured trip.
   */
  using UnityEngine;
using System;
using System.Collections.Generic;
using System.Dynamic;

/// <summary>
/// LogicMode which just performs logic which does not come under any other mode
/// </summary>
public class logicMode : Mode
{
    /// <summary>
    /// Controller passed to the constructor; every hardware, display, score and player call goes
    /// through it.
    /// </summary>
    pinballController game;

    //GENERIC GAME TIMER
    public bool timerActive = false;

    public int secondsTimer = 0; //tracking timer
    public int secondsCounter = 0; //the final result

    //ORBIT TIMERS AND COMBOS
    public bool leftOrbitSuppress = false;
    /// <summary>
    /// Single-ball suppress flags. A forward orbit shot sets the opposite side's flag for 2
    /// seconds, so the ball rolling on through the far switch is not scored as a second shot. A
    /// detected reverse pass clears it early.
    /// </summary>
    public bool rightOrbitSuppress = false;
    /// <summary>
    /// Ticks since this orbit switch was hit as a forward shot. mode_tick stops it at 299, and
    /// handlers set it to 299 to disarm it, so 299 means "no trip in progress". The opposite switch
    /// treats any value below average + 15 as the ball finishing the same orbit.
    /// </summary>
    public int leftOrbitTimer = 0;//used to measure how long it takes to get between here and right orbit
    public int rightOrbitTimer = 0;
    public int upRightFlipperTimer;
    public int upRightComboMultiplier;
    public int upRightComboTimeout;
    public int upLeftFlipperTimer;
    public int upLeftComboMultiplier;
    public int upLeftComboTimeout;
    public int comboTimerLowLeftFlipper;
    public int lowLeftComboMultiplier;
    public int lowLeftComboTimeout;
    public int lowRightFlipperTimer;
    public int lowRightComboMultiplier;
    public int lowRightComboTimeout;
    /// <summary>
    /// orbitAverage, orbitTimerCount and orbitIterations feed orbitDeltas, which keeps a running
    /// mean of the deltas passed to it.
    /// </summary>
    public long orbitAverage;
    public long orbitTimerCount = 0; // tracks total seconds
    public long orbitIterations = 0;//used as a divisor for above
    public bool suppressActionCashIn = false;

    //LOOP TIMERS
    public bool leftLoopSuppress = false;
    /// <summary>
    /// Loop suppress flags work like the orbit ones. left_loop_mask also sets leftLoopSuppress for
    /// a given time, and the next left loop hit consumes it.
    /// </summary>
    public bool rightLoopSuppress = false;
    public int leftLoopTimer = 0;//used to measure how long it takes to get between here and right orbit
    public int rightLoopTimer = 0;
    //ramp timers and default timings
    public int leftRampInlaneFails = 0;//how many times the left ramp has failed to go to the inlane
    /// <summary>
    /// Trip-time averages in ticks. evt_game_started loads them from the SwitchConfig timing logs,
    /// and timerAccess refreshes them each time a trip is measured. Each check adds slack to its
    /// average: +50 for the grinder diversion, +20 for the left inlane, +15 for orbits, loops and
    /// the right ramp 2 to left loop trip.
    /// </summary>
    public int leftRampToDiverterAverage;
    public int leftRampToInlaneAverage;
    public int leftOrbitAverage;
    public int leftLoopAverage;
    public int rightLoopAverage;
    public int rightOrbitAverage;
    public int rightRamp2ToLeftLoopAverage;
    public int rightRamp1ToInlaneAverage;
    //ramp timers and tick counts
    public int rightRamp2ToLeftLoopTimer;
    /// <summary>
    /// Set to 0 by right ramp 1 and counted up in mode_tick. The freezer bump fires when it equals
    /// pamPopsAt, and rightRamp1inlaneCheck turns the elapsed ticks into the new average.
    /// </summary>
    public int rightRamp1ToInlaneTimer;
    /// <summary>
    /// The left ramp timers pair a bool (is a trip being timed) with a tick counter. mode_tick
    /// increments the counter only while the bool is true.
    /// </summary>
    public bool leftRampToDivertedTimer;
    public int leftRampToDivertedTicks;
    public bool leftRampToInlaneTimer;
    public int leftRampToInlaneTicks;
    public long rampGrindReps;
    public long rampGrindTotal;
    //vuk calibration
    //NOTE switches 0 and 4 are reject chutes
    public int[] vukToLockAverage = new int[4];//average time it takes from left or middle scoops to each lock

    public long loopAverage;
    public long loopTimerCount = 0; // tracks total seconds
    public long loopIterations = 0;//used as a divisor for above
    /// <summary>
    /// Tick at which freezerBump fires after a right ramp 1 hit. rightRamp1inlaneCheck recomputes
    /// it as half the ramp-to-rollover average plus 10, so an average of 60 ticks gives 40.
    /// </summary>
    public int pamPopsAt = 30;

    //COMBO SHOTS ANDINSERT
    private const int comboInsertArrow = 21;
    public bool actionColorEnable = false;
    public int comboTimerStart;
    /// <summary>
    /// Combo chain countdown in ticks. comboSecondThird and comboFirstThird are the values at which
    /// mode_tick slows the insert blink. When it reaches 0 the chain counter resets.
    /// </summary>
    public int comboTimer;
    public int comboFirstThird;
    public int comboSecondThird;
    /// <summary>
    /// Consecutive combos in the current chain. combo_check and combo_deadend_check cap it at 8,
    /// and it multiplies the combo's base value.
    /// </summary>
    public int comboChainCounter;
    public int comboValue;
    public int comboCount;
    public int comboLastValue;
    public int comboLastBaseValue;
    public int comboChaseTarget;
    public int comboChainStartedAt = -1;
    public bool victimIsMale; // just the chainsaw guy!
    //combo buttons
    public int comboBlink1;
    public int comboBlink2;
    public bool comboVideoEnable;
    public bool comboLightEnable;
    public bool comboSplashEnable;
    public bool deadendCombosEnabled = true;
    private bool comboTimerSFX = true; // don't play sound over and over
    public int whichComboArrowLast;

    //MODE PROGRESSION VARIABLES
    public bool theCookEnable;
    /// <summary>
    /// Every progress field follows one pattern. Shots count 0, 1, 2. The completing shot sets 99,
    /// which means queued with the door mode or started. Gas station, gas chase and grandpa instead
    /// park at 90 until the ball is diverted into the grinder.
    /// </summary>
    public int theCookProgress;//0,1,2,3(on!),99(success)
    public int theCookWins;
    public int theCookMeats;
    public bool hitchhikerEnable;
    public int hitchhikerProgress;
    public int hitchhikerWins;
    public bool gasStationEnable;
    public int gasStationProgress;
    public int gasStationWins;
    /// <summary>
    /// Mirror of the player's gasStationMoney, loaded at ball start and saved at ball end.
    /// </summary>
    public double cashMoney;
    public bool gasPaused;
    public bool gasChaseEnable;
    public int gasChaseProgress;
    public int gasChaseWins;
    public bool grandpaEnable;
    public int grandpaProgress;
    public int grandpaWins;
    public bool leatherfaceEnable;
    public int leatherfaceProgress;
    public int leatherfaceWins;
    public int leatherfaceKills;
    public bool familyEnable;
    public int familyProgress;
    public int familyWins;
    public int familyKills;
    public bool graveEnable;
    public int graveProgress;
    public int graveWins;
    public bool woodsChaseEnable;
    public int woodsChaseProgress;
    public int woodsChaseWins;
    public int modeProgressBonusValuePerShot = 75000;

    //VICTIMS
    public int victimsInHouse;

    //FRENZY DUMMY MODE
    public bool doorFrenzyAdvanceEnableBall;
    /// <summary>
    /// Door frenzy fields are copied from the Player at ball start and back at ball end.
    /// doorFrenzyProgress reaching doorFrenzyProgressTarget - 1 readies the frenzy, and 99 marks it
    /// queued.
    /// </summary>
    public int doorFrenzyProgressTarget;
    public int doorFrenzyProgress;
    public int doorFrenzyWinMux;
    public int doorFrenzyWins;
    public int doorFrenzyMultipler;
    public bool doorFrenzyTimeout;
    public int BBQcount;

    //PAM PROGRESS
    public bool pamProgressEnable;
    public int pamProgress;
    public int pamWins;

    //TOTALLY BASIC WIZARDS!
    public int kirkActive;
    public int jerryActive;
    public int franklinActive;
    public int sallyActive;
    public int pamActive;

    //WIZARD WINS
    public int dinnerWins;
    public int kirkWins;
    public int jerryWins;
    public int franklinWins;
    public int sallyWins;
    public int theFamilyWins;
    public bool sallyRicochet;
    public int sallyValue;
    public bool eyeBallsBuildSally;

    //STORE ITEMS
    public int modComboWindow;
    public int modClockTimer;
    public int modSuperChainsaw;
    public int modBallSaver;
    public int modSpeedBooster;

    //DOUBLTE TAP!
    public int rightDoubleTapTimer;
    public bool nextShotScores = false;
    public int nextShotScoresTimer = 0;
    public bool nextShotCountdownBackup;

    //NEXT SHOT SCORES
    public int tickTimer;

    //SCOOP SELECTION
    public bool scoopSelectionPaused = false;
    public int whichCharacter = 0;
    /// <summary>
    /// Store state: 0 not lit, 1 lit and waiting at the front scoop, 99 entered this time
    /// (updateFrontScoopInserts then shows it solid).
    /// </summary>
    public int storeIsLit = 0;
    public bool characterSelectLit = false;
    public bool characterSelectActive = false;// if true, don't allow it to be made active again while in character select mode
    public bool storeLastMode = false;

    //VIDEO MODE
    private bool videoModeCanBeStarted = false;
    /// <summary>
    /// Number of mystery collections at the front scoop that starts video mode. It comes from the
    /// AV settings at game start.
    /// </summary>
    int scoopsToStartVideoMode;
    public bool mysteryModeActive = false;//just for coin drop mode
    public bool videoModeActive = false;

    //SCOOP COMBOS
    public bool dropChainActive;
    /// <summary>
    /// Scoop combo state. dropHurryUp and dropLoopHurryUp are short windows opened by middle scoop
    /// ejects and by reverse loops. The values grow with each chained collection, and
    /// resetScoopComboValues restores them.
    /// </summary>
    public int dropHurryUpCount;
    public bool dropHurryUp;
    public int dropHurryUpValue;
    public bool dropLoopHurryUp;
    public int dropLoopHurryUpValue;
    public int dropLoopHurryUpCount;
    public bool suppressNextMidScoopLightshow;
    public bool vukAllowTest;
    public bool playfieldModifierShotLit;
    public string violence;

    //GRINDER
    public bool grinderExitToScoop = false;//if true shooting the grinder ejects to scoop with lightshow
    /// <summary>
    /// False during mode play and at ball start. progressEnable sets it true and progressDisable
    /// clears it. Shot handlers advance mode progress only while it is true, and the inserts dim
    /// while it is false.
    /// </summary>
    public bool modeProgress = false;// keep paint to a minimum and keep modes from starting during base game
    public bool lockLanes = false;
    public bool back_right_VUK_disable = false;//used when lane change diverts to upper lane
    public bool orbitToVUK = false;//this is for individual scenarios where the VUK should be lit by the orbit rollover
    public bool dropLock = false;
    public Color32 grinderColor;
    public Color32 grinderColorDefault = new Color32(255, 0, 0, 00);
    public bool grinderDiverterEnable = false;// if this is not enabled then don't trigger the diverter for that shot
    public bool grinderDiverterCoilActive = false; // to avoid trying to pulse it more than once in a row
    public bool ballInGrinder = false;
    public bool grinderAdvanceEnable = false;
    public bool grinderAdvanceActive = false;
    public int grinderAdvanceTicks;
    public int grinderAdvanceTarget;
    /// <summary>
    /// Grinder motor values sent to servo 5. grinderEnable sets the run value to
    /// grinderMinStartPoint minus the requested speed. A fade raises the value toward
    /// grinderStopPoint and disables the servo once it gets there.
    /// </summary>
    private int grinderDefaultSpeed = 120;
    public int grinderCurrentSpeed = 120;
    public int grinderTargetSpeed = 120;
    public int grinderStopPoint = 90;
    public int grinderMinStartPoint = 100;
    public bool autoGrindEnable = false; //turns true when diverted in, and kicks the grinder when it hits the start button
    public bool isGrinding = false; //isGrinding is a dumb name, better to use it as "ball in grinder state".
    public bool autoGrindRestart = false;
    /// <summary>
    /// Seconds ballDivertedAction waits before starting the grinder. Zero starts it immediately.
    /// </summary>
    public double grinderStartDelay = 0;
    public bool grinderDumping = false;// set to true to start the motor without waiting for a ball
    public bool grinderStagger = false;//when true the grinder staggers on and off
    public int grinderStaggerTargetOn;
    public int grinderStaggerTargetOff;
    public int grinderStaggerTicks = 0;
    public bool grinderSFXenable; //when true triggers grindingBurst and grinding_long while the grinder does what it does
    public bool grinderRamp = false; //true ramps up the speed more gently than the standard super fast start
    /// <summary>
    /// Current value of an in-progress gentle start. 0 means no ramp is running. grinderOn starts
    /// it at grinderMinStartPoint, and mode_tick steps it down by 4 per tick to grinderTargetSpeed.
    /// </summary>
    int grinderRampSpeed = 0;
    public bool grinderFade = false;
    /// <summary>
    /// Starts at 90 and is moved to the stop point by grinderOff, so no fade runs until grinderOff
    /// with grinderFade set loads the current speed here. mode_tick then raises it by 1 per tick.
    /// </summary>
    int grinderFadeSpeed = 90;
    /// <summary>
    /// Speed that leftRampExit passes to grinderEnable when divertNextRamp has been called.
    /// </summary>
    public int grinderNextSpeed = 20;//when scoop diverter is hit it divers into the grinder with this speed
    public bool grinderDivertNextRamp = false;
    public bool grinderCatchOnly = true;
    public bool grinderEjecting = false;
    /// <summary>
    /// Signed eject countdown. Positive ticks run the motor forward and negative ticks run it in
    /// reverse, and mode_tick moves the value toward 0 from either side.
    /// </summary>
    public int grinderEjectTimer;
    public bool disableGrinderAfterDump = false;

    //GRINDER LIGHTS
    public List<string> featureAtScoop = new List<string>(); //list of all items in the special scoop outside game (character select, mystery, modifier)

    //SUPER SPINNER
    public int superSpinnerMux;
    public bool superSpinner = false;
    public bool superSpinnerMask = false;
    public bool spinnerAdvance = false;
    /// <summary>
    /// Clicks that must be exceeded before a normal spinner advance. With 3, every fourth counted
    /// click raises spinAdvanced.
    /// </summary>
    public int spinnerTarget = 3;//how many clicks before it advances
    public bool spinnerSoundEnable = true;
    private float spinnerVolume;
    private bool spinnerSpinning = false;
    public int spinnerCount;
    public int spinnerAdvanceCount;
    /// <summary>
    /// Eight spinner sound names, spinner_0 to spinner_7. They are played in order through
    /// spinnerSFXindex and reshuffled after each full pass.
    /// </summary>
    List<string> spinnerSound = new List<string>();
    int spinnerSFXindex = 0;

    //FRONT PANEL BUTTONS and LEFT FLIPPER ASSISTED EJECTS
    public bool grinderBall = false;
    public bool leftFlipperHeld = false;
    public bool middleLeftScoopEject = false;//this means that the scoop ejects the ball without leaving the ball out of reach and without having to pulse it.
    public bool ballInLeftMiddleScoop = false;
    public bool ballMiddleScoopOptoEntry = false;
    public int meterMux = 0;
    /// <summary>
    /// Index of the last filled killer meter slot. -1 means empty and 17 means full, and 18 slots
    /// map to LEDs 76 to 93.
    /// </summary>
    public int comboBarPointer;
    /// <summary>
    /// Meter colours are chosen by slot / 6, so slots 0–5, 6–11 and 12–17 use entries 0, 1 and 2
    /// (set in the constructor). Entry 3 is never assigned here.
    /// </summary>
    Color32[] comboBarColors = new Color32[4];
    /// <summary>
    /// Cash-in multiplier for each meter tier. meterMux (0 to 4) indexes it, and evt_player_added
    /// sets the defaults to 1 through 5.
    /// </summary>
    public int[] meterMuxLevel = new int[5];
    /// <summary>
    /// Button and text colour for each meter tier, indexed by meterMux. Tier 0 is black.
    /// </summary>
    public Color32[] meterColors = new Color32[] { new Color32(0, 0, 0, 0), new Color32(255, 0, 0, 255), new Color32(255, 255, 0, 255), new Color32(255, 255, 255, 255), new Color32(255, 0, 255, 255) };

    //COMBO METER AND KILLER ARROWS
    public int[] killerCombosValue = new int[18];
    public int killerCombosTotal;
    /// <summary>
    /// Drives the meter light show. combo_check sets it to 40, mode_tick counts it down to 10 and
    /// redraws, then holds it at 9 while the new slot's light slides down from the top.
    /// </summary>
    private int killerLightShowTimer = 0;
    private int killerSlideXpos = 0;
    /// <summary>
    /// characterMuxes and names are both indexed by whichCharacter. Index 0 holds -1 and the
    /// literal string "null".
    /// </summary>
    public float[] characterMuxes = new float[] { -1, 1f, 3, 2, 4f };
    public string[] names = new string[] { "null", "leatherface", "hitchhiker", "cook", "grandpa" };

    //BASE GAME MODE ZERO MUSIC
    string mode0_music_track;

    //STORE INVENTORY
    public bool disableInsertPaint = false;
    public bool ballEnteredGrinder = false;
    public bool frontScoopHold = false;
    public int frontScoopTimerCheck = 0;
    /// <summary>
    /// Debounce for the front scoop. The active switch starts a counter and the inactive switch
    /// clears it. front_scoop_action runs only after 15 ticks of continuous closure.
    /// </summary>
    bool frontScoopTimerActive;
    int frontScoopRampUpTimer;

    //ACTION SHOT
    public bool actionCashInEnable = false;

    //GI EFFECTS
    public string giState = "off";
    public int giEffectLevel;
    public int giLevel = 255;
    public int giFlashTimer = 0;
    public int giFlashTimerOff = 0;
    public int giFlashTimerOn = 0;
    public bool giFlashWithApron = false;
    public int giDuration = 0;
    public int giDoneLevel = 255;
    public int giFlashSpeed = 1;
    public bool giFadeDir = false;
    public int giFadeSpeed = 1;
    public bool giFadeOneShot = false;

    //APRON AND BACKGLASS FLASHES
    public int apronFlashValue = 255;
    public int apronFlashTarget;
    public bool apronFlashActive;
    public int flashDecPerTick;
    private int apronSafetyTicks;
    /// <summary>
    /// Backglass (GI channel 31) state. Flash, blink and pulse share this block, and mode_tick
    /// serves only one of them per tick, in that order of precedence.
    /// </summary>
    public float backglassFlashValue = 255;
    public float backglassFlashTarget;
    public bool backglassFlashActive = false;
    public float backglassFlashDecPerTick;
    public Color32 apronTint = new Color32(255, 255, 255, 0);
    public int backglassBlinkTicks;
    public int backglassBlinkCount;
    public bool backglassPulseActive;
    public bool backglassPulseDir;
    public float backglassPulseTickPer;
    public float backglassFadeTop;
    public float backglassPulseTemp;

    //SCORE MODE BEAT TIMER
    private int scoreBeatTimer;

    //OTHER SPECIFIC
    public int chainMux = 1;
    public double inflationRate = 1;

    
    /// <summary>
    /// Copies three arrow colours into comboBarColors for the three meter sections and builds the
    /// eight spinner sound names. The list is shuffled after each name is added.
    /// </summary>
    public logicMode(pinballController game) : base(game, 100, "logicMode", "game")
	{
        this.game = game;
        comboBarColors[0] = game.arrowColorJackpot;
        comboBarColors[1] = game.arrowColorBuild;
        comboBarColors[2] = game.arrowColorModeActive;

        for (int x = 0; x < 8; x++)
        {
            spinnerSound.Add("spinner_" + x);
            spinnerSound.Shuffle();
        }
    }

    public override void mode_tick()
	{
        //BASE GAME GENERIC ORBIT AND LOOP RETURN MEASUREMENTS AND TIMERS
        if (leftOrbitTimer < 299) leftOrbitTimer++;
        if (rightOrbitTimer < 299) rightOrbitTimer++;
        if (leftLoopTimer < 299) leftLoopTimer++;
        if (rightLoopTimer < 299) rightLoopTimer++;

        // Timing a left ramp shot toward the grinder. If the ball has not reached the grinder
        // after average + 50 ticks (average 60 gives up at tick 111), any grinder mode parked at
        // 90 is put back to 2 so the shot must be made again.
        if (leftRampToDivertedTimer == true)
        {
            leftRampToDivertedTicks++;

            if (grinderDiverterEnable)// if the shot is reading the grinder diverter
            {
                if (leftRampToDivertedTicks > (leftRampToDiverterAverage + 50))
                {
                    leftRampToDivertedTimer = false;
                    leftRampToDivertedTicks = 0;
                    grinderDiverterEnable = true;
                    if (modeProgress)
                    {
                        if (gasStationProgress == 90) { gasStationEnable = true; gasStationProgress = 2; }
                        if (gasChaseProgress == 90) { gasChaseEnable = true; gasChaseProgress = 2; }
                        if (grandpaProgress == 90) { grandpaEnable = true; grandpaProgress = 2; }
                        update_lamps();
                    }
                }
                // sw_grinder_loaded_active sets ballEnteredGrinder. The measured ticks go into the
                // log so the average tracks the real trip, and ballDivertedAction then starts the
                // grinder and any waiting mode.
                if (ballEnteredGrinder)
                {
                    leftRampToDiverterAverage = timerAccess("left_ramp-divert_grinder", leftRampToDivertedTicks);
                    leftRampToDivertedTimer = false;
                    leftRampToDivertedTicks = 0;
                    grinderDiverterEnable = false;
                    ballDivertedAction();
                }
            }
        }

        // Timing left ramp to left inlane. leftRamp2inlaneCheck ends a successful trip. A timeout
        // at average + 20 ticks counts a failure, and the error is logged once, on exactly the
        // fifth failure of the game.
        if (leftRampToInlaneTimer == true)
        {
            leftRampToInlaneTicks++;
            if (leftRampToInlaneTicks > (leftRampToInlaneAverage + 20))
            {
                game.display.Text("Ramp-Inlane timed out");
                leftRampInlaneFails++;//counts how often this timer fails and trips - if it gets to 5 tells the player we can't count on this
                if (leftRampInlaneFails == 5)
                {
                    game.errorLogger("Check left inlane switch or adjust habitrail drop", false);
                }
                leftRampToInlaneTimer = false;
                leftRampToInlaneTicks = 0;
            }
        }
        // Runs after each right ramp 1 hit. At pamPopsAt ticks the freezer door is bumped for the
        // animation. rightRamp1inlaneCheck sets the timer back to 299 when the ball reaches the
        // rollover.
        if (rightRamp1ToInlaneTimer < 299)
        {
            rightRamp1ToInlaneTimer++;
            if (rightRamp1ToInlaneTimer == pamPopsAt) { freezerBump(); }// this is for PAM amination if it fails to get to 2
        }
        if (rightRamp2ToLeftLoopTimer < 299) rightRamp2ToLeftLoopTimer++;

        //COMBO CHAIN/TIMEOUT HANDLER
        if (comboTimer > 0)
        {
            comboTimer--;
            if (comboTimer == comboFirstThird) { game.arrows[comboInsertArrow].modeSet(this, game.arrowColorCombo, "blinking", 2, false, false); }
            if (comboTimer == comboSecondThird) { game.combomode.windmillBlink(1); game.arrows[comboInsertArrow].modeSet(this, game.arrowColorCombo, "blinking", 1, false, false); }
            if (comboTimer == 0)
            {
                comboChainCounter = 0;
                comboOff();
            }
        }

        // A ball sensed in the grinder that was not accepted as a diversion is dumped. dumpGrinder
        // sets grinderDumping, so the dump starts once rather than on every tick.
        if (game.getSwitchState("grinder_loaded") == 1 && ballEnteredGrinder == false && grinderDumping == false)
        {
            game.logicMode.dumpGrinder(false);
        }

        // While grinding with tick advances enabled, grinder_tick is raised each time the counter
        // passes grinderAdvanceTarget. A target of 10 raises it every 11 ticks.
        if (grinderAdvanceActive)
        {
            grinderAdvanceTicks++;
            if (grinderAdvanceTicks > grinderAdvanceTarget)
            {
                grinderAdvanceTicks = 0;
                game.callEvent("grinder_tick", 0);
            }
        }

        //GRINDER LOGIC FOR STAGGER
        if (grinderStagger == true && isGrinding == true)
        {
            grinderStaggerTicks++;
            if (grinderStaggerTicks == grinderStaggerTargetOn)
            {
                pinAPI.disableServo(5);
            }
            if (grinderStaggerTicks > grinderStaggerTargetOff)
            {
                grinderStaggerTicks = 0;
                pinAPI.setServo(5, grinderCurrentSpeed);
                if (grinderSFXenable) audioHelper.playSFX("grindingBurst", 7, false, 1f, 0.5f, 1f);
            }
        }
        //ramp the grinder logic
        if (grinderRampSpeed > 0)
        {
            grinderRampSpeed = grinderRampSpeed - 4;
            if (grinderRampSpeed <= grinderTargetSpeed)
            {
                grinderRampSpeed = 0;
                grinderCurrentSpeed = grinderTargetSpeed;
                pinAPI.setServo(5, grinderCurrentSpeed);
            }
            else
            {
                pinAPI.setServo(5, grinderRampSpeed);
            }
        }
        //fade the grinder logic
        if (grinderFadeSpeed < grinderStopPoint)
        {
            grinderFadeSpeed++;
            if (grinderFadeSpeed >= grinderStopPoint)
            {
                pinAPI.disableServo(5);
            }
            else
            {
                pinAPI.setServo(5, grinderFadeSpeed);
            }
        }

        // Eject cycle started by grinderEject. If a forward run ends with the ball still loaded,
        // the motor reverses for 2 seconds and then runs forward 8 seconds again. This repeats
        // until the loaded switch opens or the exit switch clears grinderEjecting.
        if (grinderEjecting == true)
        {
            if (grinderEjectTimer > 0)
            {
                grinderEjectTimer--;
                if (grinderEjectTimer == 0)
                {
                    
                    game.display.Text("Grinder eject times up");
                    if (game.getSwitchState("grinder_loaded") == 1)
                    {
                        game.display.Text("Ball not ejected - trying again");
                        grinderEject(-2);
                    }
                    else
                    {
                        grinderEjecting = false;
                        grinderEjectTimer = 0;
                        pinAPI.disableServo(5);
                    }                    
                }
            }
            if (grinderEjectTimer < 0)
            {
                grinderEjectTimer++;
                if (grinderEjectTimer == 0)
                {
                    game.display.Text("Reverse over, going forward");
                    grinderEject(8);
                }
            }
        }

        //KILLER COMBO METER LIGHT SHOW
        if (killerLightShowTimer > 0)
        {
            if (killerLightShowTimer > 10)
            {
                killerLightShowTimer--; //0
                if (killerLightShowTimer == 10)
                {
                    for (byte x = 0; x < 18; x++)
                    {
                        if (killerCombosValue[x] > 0 && x != comboBarPointer)
                        {
                            pinAPI.led_color((byte)(76 + x), comboBarColors[x / 6], (byte)1, true);
                        }
                        else
                        {
                            pinAPI.led_disable((byte)(76 + x), (byte)1, true);
                            pinAPI.led_disable((byte)(76 + x), (byte)1, false);
                        }
                    }
                    killerSlideXpos = 17;
                    killerLightShowTimer = 9; //9
                }
            }

            if (killerLightShowTimer == 9)
            {
                if (killerSlideXpos < 17)
                {
                    // Clears the LED just above the slide position, so only one moving light
                    // shows.
                    pinAPI.led_disable((byte)(killerSlideXpos + 77), (byte)1, true);
                    pinAPI.led_disable((byte)(killerSlideXpos + 77), (byte)1, false);
                }
                pinAPI.led_color((byte)(killerSlideXpos + 76), comboBarColors[comboBarPointer / 6], (byte)1, true);
                if (killerSlideXpos == comboBarPointer)
                {
                    killerLightShowTimer = 0;
                    drawComboBar(false, 0);
                    showComboBarSplash(false, 80, true);
                }
                else
                {
                    killerSlideXpos--;
                }
            }
        }

        // Counts down the right select double-tap window.
        if (rightDoubleTapTimer > 0) --rightDoubleTapTimer;

        //skin tone flashes
        if (apronFlashActive == true)
        {
            if (flashDecPerTick <= 0) flashDecPerTick = 1;
            apronFlashValue -= flashDecPerTick;
            if (apronFlashValue <= apronFlashTarget)
            {
                apronFlashValue = apronFlashTarget;
                apronFlashActive = false;
                apronSafetyTicks = 0;
            }
            else if (++apronSafetyTicks > 250) //failsafe so a flash can never hang
            {
                apronFlashValue = apronFlashTarget;
                apronFlashActive = false;
                apronSafetyTicks = 0;
            }
            pinAPI.setGI(24, (byte)apronFlashValue);
        }

        //backglass flashes
        if (backglassFlashActive == true)
        {
            if (backglassFlashDecPerTick <= 0) backglassFlashDecPerTick = 1;
            backglassFlashValue -= backglassFlashDecPerTick;
            if (backglassFlashValue <= backglassFlashTarget)
            {
                backglassFlashActive = false;
                backglassFlashValue = backglassFlashTarget;
            }
            pinAPI.setGI(31, (byte)backglassFlashValue);
        }

        //now continue with backglass blink effects
        else if (backglassBlinkTicks > 0)
        {
            backglassBlinkTicks--;
            if (backglassBlinkTicks == 0)
            {
                if (backglassPulseActive == false) backglass(true);
            }
            else
            {
                backglassBlinkCount++;
                if (backglassBlinkCount == game.backglassBlinkOff)
                {
                    pinAPI.setGI(31, 0);
                }
                if (backglassBlinkCount == game.backglassBlinkOn)
                {
                    backglassBlinkCount = 0;
                    pinAPI.setGI(31, game.backglassBlinkToPWM);
                }
            }
        }
        else if (backglassPulseActive == true)
        {
            if (backglassPulseDir == true)
            {
                backglassPulseTemp = backglassPulseTemp + backglassPulseTickPer;
                if (backglassPulseTemp > backglassFadeTop)
                {
                    backglassPulseTemp = backglassFadeTop;
                    backglassPulseDir = false;
                }
            }
            else
            {
                backglassPulseTemp = backglassPulseTemp - backglassPulseTickPer;
                if (backglassPulseTemp < 0)
                {
                    backglassPulseTemp = 0;
                    backglassPulseDir = true;
                }
            }
            pinAPI.setGI(31, (byte)backglassPulseTemp);
        }

        //SCORE MODE BEAT TIMER
        if (scoreBeatTimer > 0)
        {
            scoreBeatTimer--;
            if (scoreBeatTimer == 0)
            {
                scoreModeBeatOff();
            }
        }

        //FRONT SCOOP ARBITRATION FAIL
        if (frontScoopTimerCheck > 0)
        {
            frontScoopTimerCheck--;
            if (frontScoopTimerCheck == 0)
            {
                if (game.getSwitchState("left_front_scoop") == 1) // if the ball's still in it, pulse it again
                {
                    game.display.Text("SCAN EJECT: left_front_scoop didn't clear, re-pulsing");
                    coilControl.coils["left_front_scoop"].pulse(-1);
                    frontScoopTimerCheck = 25;
                }
            }
        }

        //REAR VUK PULSE WINDOW - prevent multi points while held in place
        if (rearVUKpulseWindow > 0)
        {
            rearVUKpulseWindow--;
            if (rearVUKpulseWindow == 0)
            {
                game.display.Text("VUK window expired");

                // Check for stuck ball and RE-TRIGGER entry
                if (game.getSwitchState("back_right_VUK") == 1)
                {
                    sw_back_right_VUK_active();
                }
            }
        }

        //LEFT MIDDLE SCOOP PULSE WINDOW - prevent points while ball is recovering
        if (middleVUKpulseWindow > 0)
        {
            middleVUKpulseWindow--;
            if (middleVUKpulseWindow == 0)
            {
                checkMiddleScoopAfterEject();
            }
        }

        // The front scoop must read closed for 15 consecutive ticks. The skill-shot mode then
        // decides whether the normal scoop action runs.
        if (frontScoopTimerActive)
        {
            frontScoopRampUpTimer++;
            if (frontScoopRampUpTimer == 15)
            {
                frontScoopTimerActive = false;
                frontScoopRampUpTimer = 0;
                if (game.bbqMode.front_scoop_action_skillshot())
                {
                    front_scoop_action();
                }
            }
        }

        // GI animation and the light helper advance once per tick after all timers.
        giLogic();
        lights.update();
	} // ends logicMode.mode_tick();


    //BASE GAME MUSIC
    public void setMode0music(string whatMusic, double whenInFuture = 0f)
    {
        mode0_music_track = whatMusic;
        if(whenInFuture == 0)
        {
            audioHelper.playMusicChannel(mode0_music_track, 1f, 1f, true);
        }
        else
        {
            delaySystem.delay("resumeMode0Music", Name, whenInFuture, delegate () { audioHelper.playMusicChannel(mode0_music_track, 1f, 1f, true); });
        }
        
    }

    /// <summary>
    /// Once per game: reads video mode settings, resets game counters, loads grinder calibration
    /// (default run speed is grinderMinStartPoint - 20), and disarms every trip timer at 299 so the
    /// first hit cannot count as a reverse pass. It then loads all shot timing averages from the
    /// switch logs.
    /// </summary>
    public bool evt_game_started()
    {
        //VIDEO MODE SETTINGS
        videoModeCanBeStarted = game.AV_settings.video_mode_enable.value;
        scoopsToStartVideoMode = game.AV_settings.video_mode_count.value;

        game.secondsPerGame = 0; //resets total seconds

        //GAME COUNTER SHOTS
        game.modesStartedThisGame = 0;
        game.modesCompletedThisGame = 0;
        game.logicMode.disableInsertPaint = false;

        //GRINDER VARIABLES
        grinderColor = grinderColorDefault;
        // Grinder servo limits come from stored calibration, so the speed maths in grinderEnable
        // and the fade end point follow the machine's setup.
        grinderStopPoint = game.grinderStoppedStored;
        grinderMinStartPoint = game.grinderMoveMinStored;
        grinderDefaultSpeed = (grinderMinStartPoint - 20);
        grinderCurrentSpeed = grinderDefaultSpeed;

        //orbit
        orbitAverage = 70;
        orbitTimerCount = 0;
        orbitIterations = 0;
        leftRampInlaneFails = 0;
        leftOrbitTimer = 299;
        rightOrbitTimer = 299;
        loopAverage = 70;
        loopTimerCount = 0;
        loopIterations = 0;
        leftLoopTimer = 299;
        rightLoopTimer = 299;
        rightRamp2ToLeftLoopTimer = 299;
        rightRamp1ToInlaneTimer = 299;

        //combo shots - timers and resets
        comboChainCounter = 0; //reduntant since it's default, but we can always drop back to 0 and start the chain again
        comboValue = 100000;
        grinderEjectTimer = 0;

        //COMBO TIMEOUTS
        upRightComboTimeout = 290;
        upLeftComboTimeout = 220;
        lowRightComboTimeout = 290;
        lowLeftComboTimeout = 290;
        comboTimerLowLeftFlipper = 0;
        lowRightFlipperTimer = 0;
        upRightFlipperTimer = 0;
        upLeftFlipperTimer = 0;

        //PROGRESS MODE LIGHTS
        graveEnable = true;
        graveProgress = 0;
        grinderDiverterEnable = false;

        //SCOOP SELECTION DEFAULTS
        characterSelectLit = false;
        whichCharacter = 0;
        comboChaseTarget = 3;
        comboLightEnable = true;
        gasStationEnable = true;
        gasStationProgress = 0;
        gasStationWins = 0;
        // A flipper held at game start forces which half of each mode pair is lit for the next
        // player added. The right flipper is checked second, so with both held modeToggler ends
        // true.
        if (game.getSwitchState("leftFlipper") == 1)
        {
            game.forceModeLit = true;
            game.modeToggler = false;
        }
        if (game.getSwitchState("rightFlipper") == 1)
        {
            game.forceModeLit = true;
            game.modeToggler = true;
        }
        if (game.adult_mode) { violence = "GORY"; } else { violence = "WUSSY"; }

        dropLock = false;

        //RGB KIT
        rgbMode.setAll("buttons", game.TCMblack);//this is in case the player starts mode 0 with lights and buttons off and they then ext coin

        //LOAD THE SWITCH CONFIG FILE AND PULL THE TIMING LOGS!
        game.display.Text("LOADING SWITCH TIMING LOGS...");
        // Each SwitchConfig log is read once here. Later measured trips go through timerAccess,
        // which adds to the same log.
        timing_log_structure refer = SwitchConfig.getReference("left_ramp-divert_grinder");
        leftRampToDiverterAverage = refer.getAverage();
        game.display.Text("left_ramp-divert_grinder " + leftRampToDiverterAverage + " ms average");
        refer = SwitchConfig.getReference("left_ramp-left_inlane");
        leftRampToInlaneAverage = refer.getAverage();
        game.display.Text("left_ramp-left_inlane " + leftRampToInlaneAverage + " ms edge");
        refer = SwitchConfig.getReference("orbit_left-right");
        leftOrbitAverage = refer.getAverage();
        game.display.Text("orbit_left-right " + leftOrbitAverage + " ms edge");
        refer = SwitchConfig.getReference("orbit_right-left");
        rightOrbitAverage = refer.getAverage();
        game.display.Text("orbit_right-left " + rightOrbitAverage + " ms edge");
        refer = SwitchConfig.getReference("loop_left-right");
        leftLoopAverage = refer.getAverage();
        game.display.Text("loop_left-right " + leftLoopAverage + " ms edge");
        refer = SwitchConfig.getReference("loop_right-left");
        rightLoopAverage = refer.getAverage();
        game.display.Text("loop_right-left " + rightLoopAverage + " ms edge");
        refer = SwitchConfig.getReference("right_ramp2-leftOrbit");
        rightRamp2ToLeftLoopAverage = refer.getAverage();
        game.display.Text("right_ramp2-leftOrbit " + rightRamp2ToLeftLoopAverage + " ms edge");
        refer = SwitchConfig.getReference("right_ramp1-rollover");
        rightRamp1ToInlaneAverage = refer.getAverage();
        game.display.Text("right_ramp1-rollover " + rightRamp1ToInlaneAverage + " ms average");
        refer = SwitchConfig.getReference("vuk-lock_1");
        vukToLockAverage[1] = refer.getAverage();
        game.display.Text("vuk-lock_1 " + vukToLockAverage[1] + " ms edge");
        refer = SwitchConfig.getReference("vuk-lock_2");
        vukToLockAverage[2] = refer.getAverage();
        game.display.Text("vuk-lock_2 " + vukToLockAverage[2] + " ms edge");
        refer = SwitchConfig.getReference("vuk-lock_3");
        vukToLockAverage[3] = refer.getAverage();
        game.display.Text("vuk-lock_3 " + vukToLockAverage[3] + " ms edge");

        return true;
    } //ends evt_game_started()

    //NEW PLAYER INITAILIZAION
    public bool evt_player_added()
    {
        int activeIndex = game.players.Count - 1;
        Player current = game.players[activeIndex];

        //GENERIC AND SCOOP MULTIBALL STATE
        current.hurryUpMuxTargetForBonusBall = game.gameplay_settings.comboCountToEnableBonusBall.value;

        //PLAYFIELD MULTIPLIIER
        current.playfieldModifierTimeStarted = game.gameplay_settings.pfMuxTimerMinimum.value;

        //PLAYFIELD MUX IN GENERAL MODES
        game.players[activeIndex].playfieldModifierLit = false;

        //SALLY BONUS
        game.players[activeIndex].sallyValue = 50000;//set how often eyeballs light, and how big they are

        //PAM BONUS ON KNIGHT MODE
        game.players[activeIndex].skillShotBaseValue = 200000;

        //DAMSEL MODE BONUS VALUES
        game.players[activeIndex].skillShotSuperBaseValue = 500000;

        //MULTIBALL BONUS VALUES
        game.players[activeIndex].baseMBvalue = 100000;

        //HOOK LOCK AMOUNT FOR MULTIBALL
        game.players[activeIndex].nextHookLockValue = 125000;
        // Hook lock progress starts at the machine's spotted value, so a spotted setting gives new
        // players a head start.
        game.players[activeIndex].hookLockSpotPlayer = game.hookLockSpotted;
        game.players[activeIndex].hookLockProgress = game.hookLockSpotted;

        //DARK NIGHT BONUS MUX
        game.players[activeIndex].extra_balls_counter = 0;

        //EXTRA BALLS
        game.players[activeIndex].extra_balls = 0;
        game.players[activeIndex].extra_ball_lit = 0;

        //HOLD BONUS
        game.players[activeIndex].holdBonusMultiplier = false;
        game.players[activeIndex].heldMultiplier = 0;
        game.players[activeIndex].holdMultiplierCount = game.howManyLoopCombosToHoldMultiplier;

        //DUMMY FRENZY BONUS VALUES
        game.players[activeIndex].doorFrenzyBaseValue = 25000;
        game.players[activeIndex].doorFrenzyAdvanceEnablePlayer = true;
        game.players[activeIndex].doorFrenzyProgress = 0;
        game.players[activeIndex].doorFrenzyProgressTarget = 3;
        game.players[activeIndex].doorFrenzyWins = 0;
        game.players[activeIndex].doorFrenzyMultipler = 1;
        game.players[activeIndex].doorState = 0;
        game.players[activeIndex].BBQcount = 0;

        //PLAYER CHARACTER SELECT
        game.players[activeIndex].characterSelectLit = true;
        game.players[activeIndex].whichCharacter = 0;
        game.players[activeIndex].storeIsLit = 0;

        //STORE ITEMS
        game.players[activeIndex].modComboWindow = 0;
        game.players[activeIndex].modClockTimer = 0;
        game.players[activeIndex].modSuperChainsaw = 0;
        game.players[activeIndex].modBallSaver = 0;
        game.players[activeIndex].modSpeedBooster = 0;

        //MODE PROGRESS SHOT HANDLERS
        if (game.forceModeLit)
        {
            // Forced pairing: modeToggler false enables hitchhiker, gas station, leatherface and
            // grave, and true enables the other four. The flag is cleared, so only the next player
            // added is forced.
            game.players[activeIndex].hitchhikerEnable = game.modeToggler ? false : true; game.players[activeIndex].theCookEnable = game.modeToggler ? true : false;
            game.players[activeIndex].gasStationEnable = game.modeToggler ? false : true; game.players[activeIndex].grandpaEnable = game.modeToggler ? true : false;
            game.players[activeIndex].leatherfaceEnable = game.modeToggler ? false : true; game.players[activeIndex].familyEnable = game.modeToggler ? true : false;
            game.players[activeIndex].graveEnable = game.modeToggler ? false : true; game.players[activeIndex].woodsChaseEnable = game.modeToggler ? true : false;
            
            game.forceModeLit = false;
        }
        else
        {
            // Random.Range with integer bounds excludes the upper bound, so each call is 0 or 1
            // and exactly one mode of each pair is enabled.
            bool HitchCookRandom = UnityEngine.Random.Range(0, 2) == 1;
            game.players[activeIndex].hitchhikerEnable = HitchCookRandom;
            game.players[activeIndex].theCookEnable = !HitchCookRandom;

            bool GasStationGrandpaRandom = UnityEngine.Random.Range(0, 2) == 1;
            game.players[activeIndex].gasStationEnable = GasStationGrandpaRandom;
            game.players[activeIndex].grandpaEnable = !GasStationGrandpaRandom;

            bool LeatherFamilyRandom = UnityEngine.Random.Range(0, 2) == 1;
            game.players[activeIndex].leatherfaceEnable = LeatherFamilyRandom;
            game.players[activeIndex].familyEnable = !LeatherFamilyRandom;

            bool GraveChaseRandom = UnityEngine.Random.Range(0, 2) == 1;
            game.players[activeIndex].graveEnable = GraveChaseRandom;
            game.players[activeIndex].woodsChaseEnable = !GraveChaseRandom;

        }

        // Starting progress for each mode is the lane-spot setting, so a setting of 2 leaves that
        // mode one shot from ready.
        game.players[activeIndex].hitchhikerProgress = game.gameplay_settings.laneSpotHitch.value;
        game.players[activeIndex].hitchhikerWins = 0;
        game.players[activeIndex].leatherfaceKills = 0;
        game.players[activeIndex].theCookProgress = game.gameplay_settings.laneSpotCook.value;
        game.players[activeIndex].theCookWins = 0;
        game.players[activeIndex].theCookMeats = 0;
        game.players[activeIndex].gasStationProgress = game.gameplay_settings.laneSpotGas.value;
        game.players[activeIndex].gasStationWins = 0;
        game.players[activeIndex].gasStationMoney = 0f;
        game.players[activeIndex].gasPaused = false;
        game.players[activeIndex].grandpaProgress = game.gameplay_settings.laneSpotGrandpa.value;
        game.players[activeIndex].grandpaWins = 0;
        game.players[activeIndex].grandpaGotSuck = false;
        game.players[activeIndex].grandpaStartingBloodLevel = 18;
        game.players[activeIndex].gasChaseEnable = false;//no need to update lamps since this is a force disable
        game.players[activeIndex].gasChaseProgress = 0;
        game.players[activeIndex].gasChaseWins = 0;
        game.players[activeIndex].leatherfaceProgress = game.gameplay_settings.laneSpotLF.value;
        game.players[activeIndex].leatherfaceWins = 0;
        game.players[activeIndex].familyProgress = game.gameplay_settings.laneSpotFamily.value;
        game.players[activeIndex].familyWins = 0;
        game.players[activeIndex].graveProgress = game.gameplay_settings.laneSpotGrave.value;
        game.players[activeIndex].graveWins = 0;
        game.players[activeIndex].woodsChaseProgress = game.gameplay_settings.laneSpotWoods.value;
        game.players[activeIndex].woodsChaseWins = 0;

        //VICTIMS
        game.players[activeIndex].victimsInHouse = 0;

        //DARK NIGHT
        game.players[activeIndex].pamEnable = true;
        game.players[activeIndex].pamProgress = 0;
        game.players[activeIndex].pamWins = 0;
        game.players[activeIndex].dinnerWins = 0;

        //TOTALLY BASIC WIZARDS!
        game.players[activeIndex].kirkWins = 0;
        game.players[activeIndex].jerryWins = 0;
        game.players[activeIndex].franklinWins = 0;

        game.players[activeIndex].sallyWins = 0;
        game.players[activeIndex].theFamilyWins = 0;

        //EXTRA BALL COUNTERS
        game.players[activeIndex].extra_balls = 0;
        game.players[activeIndex].extra_ball_lit = 0;

        //KILLER COMBOS
        for (int x = 0; x < 18; x++)
        {
            game.players[activeIndex].killerCombosValue[x] = 0;
        }
        // -1 marks the meter empty, matching resetComboMeter.
        game.players[activeIndex].comboMeterPointer = -1;

        game.players[activeIndex].meterMuxLevel[0] = 1;
        game.players[activeIndex].meterMuxLevel[1] = 2;
        game.players[activeIndex].meterMuxLevel[2] = 3;
        game.players[activeIndex].meterMuxLevel[3] = 4;
        game.players[activeIndex].meterMuxLevel[4] = 5;

        victimIsMale = true;


        return true;
    }

    //BALL START
    public bool evt_ball_started()
    {
        // Player numbers are 1-based, so the record index is one less. The player field is used by
        // later handlers such as front_scoop_action and franklinStory.
        player = game.players[game.getCurrentPlayer() - 1];
        game.doorMode.ballStartedCalledFromLogicMode();
        game.doorMode.doorScoopAutoKick = true;
        game.rolloverMode.ball_started_direct_call();
        game.playfieldMultiplier = 1;
        game.doorMode.leatherfaceStartCalibrate();
        dropLoopHurryUpCount = 0;
        game.countSeconds = true;
        spinnerSoundEnable = true;
        back_right_VUK_disable = false;
        chainMux = 1;

        int idx = game.getCurrentPlayer() - 1;
        // A held bonus multiplier is used only once: it is loaded here and the hold flag is
        // cleared, so it carries over one ball unless it is held again.
        if (game.players[idx].holdBonusMultiplier)
        {
            game.bonusMultiplier = game.players[idx].heldMultiplier;
            game.players[idx].holdBonusMultiplier = false;
        }
        else
        {
            game.bonusMultiplier = 0;
        }

        //PLAYFIELD MULTIPLIER
        game.playfieldMultiplierTimerStart = game.players[idx].playfieldModifierTimeStarted;
        playfieldModifierShotLit = game.players[idx].playfieldModifierLit;

        //SALLY MASTER VALUE LOAD
        eyeBallsBuildSally = true;
        sallyValue = game.players[idx].sallyValue;

        //DOOR FRENZY VARIABLES
        doorFrenzyProgressTarget = game.players[idx].doorFrenzyProgressTarget;
        doorFrenzyProgress = game.players[idx].doorFrenzyProgress;
        doorFrenzyWinMux = game.players[idx].doorFrenzyWinMux;
        doorFrenzyWins = game.players[idx].doorFrenzyWins;
        doorFrenzyMultipler = game.players[idx].doorFrenzyMultipler;
        game.doorMode.doorState = game.players[idx].doorState;
        doorFrenzyTimeout = false;
        BBQcount = game.players[idx].BBQcount;

        //STORE ITEMS
        characterSelectLit = true;
        whichCharacter = game.players[idx].whichCharacter;
        storeIsLit = game.players[idx].storeIsLit;
        modComboWindow = game.players[idx].modComboWindow;
        modClockTimer = game.players[idx].modClockTimer;
        modBallSaver = game.players[idx].modBallSaver;
        modSuperChainsaw = game.players[idx].modSuperChainsaw;
        modSpeedBooster = game.players[idx].modSpeedBooster;

        //PROGRESS VARIABLE CHECK
        grandpaEnable = game.players[idx].grandpaEnable; //boolean
        grandpaProgress = game.players[idx].grandpaProgress;
        grandpaWins = game.players[idx].grandpaWins;
        theCookEnable = game.players[idx].theCookEnable; //boolean
        theCookProgress = game.players[idx].theCookProgress;
        theCookWins = game.players[idx].theCookWins;
        theCookMeats = game.players[idx].theCookMeats;
        leatherfaceEnable = game.players[idx].leatherfaceEnable; //boolean
        leatherfaceProgress = game.players[idx].leatherfaceProgress;
        leatherfaceWins = game.players[idx].leatherfaceWins;
        leatherfaceKills = game.players[idx].leatherfaceKills;
        familyEnable = game.players[idx].familyEnable; //boolean
        familyProgress = game.players[idx].familyProgress;
        familyWins = game.players[idx].familyWins;
        graveEnable = game.players[idx].graveEnable; //boolean
        graveProgress = game.players[idx].graveProgress;
        graveWins = game.players[idx].graveWins;
        woodsChaseEnable = game.players[idx].woodsChaseEnable; //boolean
        woodsChaseProgress = game.players[idx].woodsChaseProgress;
        woodsChaseWins = game.players[idx].woodsChaseWins;

        //VICTIMS
        victimsInHouse = game.players[idx].victimsInHouse;

        hitchhikerEnable = game.players[idx].hitchhikerEnable; //boolean
        hitchhikerProgress = game.players[idx].hitchhikerProgress;
        hitchhikerWins = game.players[idx].hitchhikerWins;
        gasChaseEnable = game.players[idx].gasChaseEnable; //boolean
        gasChaseProgress = game.players[idx].gasChaseProgress;
        gasChaseWins = game.players[idx].gasChaseWins;
        gasStationEnable = game.players[idx].gasStationEnable; //boolean
        gasStationProgress = game.players[idx].gasStationProgress;
        gasStationWins = game.players[idx].gasStationWins;
        cashMoney = game.players[idx].gasStationMoney;
        gasPaused = game.players[idx].gasPaused;

        dinnerWins = game.players[idx].dinnerWins;

        pamProgressEnable = game.players[idx].pamEnable; //boolean
        pamProgress = game.players[idx].pamProgress;
        pamWins = game.players[idx].pamWins;

        //WIZARD WINS
        kirkWins = game.players[idx].kirkWins;
        jerryWins = game.players[idx].jerryWins;
        franklinWins = game.players[idx].franklinWins;

        sallyWins = game.players[idx].sallyWins;
        theFamilyWins = game.players[idx].theFamilyWins;

        // Mode progress stays off at ball start until progressEnable turns it on.
        modeProgress = false;

        //CHARACTER SELECTION STATE FROM PREVIOUS BALL
        audioHelper.countdownVoiceSelect("narrator");
        grinderExitToScoop = false;
        scoopSelectionPaused = false;

        // Combo splashes and lights are turned on, and the combo timer is rebuilt from the setting
        // plus the store window bought so far.
        combo_settings(true, true);
        setComboTimerDefault();

        game.hookLockMode.captiveBallHookAdvance(true);

        leftOrbitSuppress = false;
        rightOrbitSuppress = false;

        // A grinder mode saved at progress 2 re-arms the grinder before progress resumes, so the
        // diversion shot works at once.
        checkGrinderEnable(); //do this before resuming mode progress so it can auto add the grinder

        // Start mode 0 music on ball start
        audioHelper.playMusicChannel("zero_0", 0.25f, 1f, true);

        //KILLER COMBO METER AND ARROWS,  will need to move this if you want score per mode to work
        killerCombosTotal = 0;//total of meter and arrows set here
        // The meter total is rebuilt from the saved slots, so it always equals their sum at ball
        // start.
        for (int x = 0; x < 18; x++)
        {
            killerCombosValue[x] = game.players[idx].killerCombosValue[x];
            killerCombosTotal += killerCombosValue[x];
        }
        comboBarPointer = game.players[idx].comboMeterPointer; //?? this is sloppy really
        actionColorEnable = true; // action button glows


        // Works out the meter tier from the restored pointer and lights the buttons before the
        // multiplier levels are copied.
        meterMux = checkComboBarPaintButtons();
        for (int x = 0; x < 5; x++)
        {
            meterMuxLevel[x] = game.players[idx].meterMuxLevel[x];
        }

        actionCashInEnable = true;

        rgbKitMode0();
        resetScoopComboValues();
        dropHurryUpCount = 0;//used to count min target for loop combo

        //IF YOU ADD THE STORE TO THE BALL LIST HERE
        featureAtScoop.Clear();
        //you're going to look in the characterSelectMode for the masked scoop animation
        if (storeIsLit == 1) { addScoopFeature("STORE"); }
        if (game.rolloverMode.mysteryLit) { addScoopFeature("MYSTERY"); }
        if (characterSelectLit == true) { addScoopFeature("CHARACTER"); }

        update_lamps();
        game.coindropmode.startLightUpdate();

        return true;
    } //ends BALL START

    /// <summary>
    /// Door mode takes precedence: if it can start, frenzy advancing is off for this ball.
    /// Otherwise the player's saved frenzy permission applies.
    /// </summary>
    public void checkDoorAndFrenzyMode()
    {
        if (!game.doorMode.doorModeStartCheck(true))//check door mode read and startup if ready
        {
            doorFrenzyAdvanceEnableBall = player.doorFrenzyAdvanceEnablePlayer;
            game.display.Text("BALL START: DOOR FRENZY: " + doorFrenzyAdvanceEnableBall.ToString());
        }
        else
        {
            game.display.Text("BALL START: DOOR FRENZY DISABLED");//if door mode read and started, bypass frenzy mode
            doorFrenzyAdvanceEnableBall = false;
        }
    }

    //BALL ENDING
    public bool evt_ball_ending()
    {
        //PAINT!
        if (nextShotScores) { stopNextShotScores(); }
        delaySystem.cancel_delayed(Name, "scoreModeBeatOff");
        actionCashInEnable = false;
        backglass(true);
        apronGI(false);
        giBinaryControl(false);

        //SET MODE ZERO MUSIC
        if (modeProgress) // if they are in a mode go back to the default or back to the unlit mode track
        {
            game.display.Text("________________________Mode 0 MUSIC FADE");
            audioHelper.playMusicChannel("base_ramp_4", 1f, 1f, true);
        }
        return true;
    }

    /// <summary>
    /// Saves every per-ball field into the current player's record, mirroring evt_ball_started
    /// field by field, and clears the meter, super spinner and grinder arming for the next player.
    /// </summary>
    public bool evt_ball_ended()
    {
        //SAVE STATS
        int idx = game.getCurrentPlayer() - 1;

        //MULTIPLIER HOLD
        if (game.players[idx].holdBonusMultiplier)
        {
            game.players[idx].heldMultiplier = game.bonusMultiplier;
        }
        else
        {
            game.players[idx].heldMultiplier = 0;
        }

        //PLAYFIELD VALUE
        game.players[idx].playfieldModifierTimeStarted = game.playfieldMultiplierTimerStart;
        game.players[idx].playfieldModifierLit = playfieldModifierShotLit;
        game.bonusMultiplier = 0;

        //SALLY VALUE
        game.players[idx].sallyValue = sallyValue;

        //VARIABLES
        game.players[idx].doorFrenzyProgressTarget = doorFrenzyProgressTarget;
        game.players[idx].doorFrenzyAdvanceEnablePlayer = doorFrenzyAdvanceEnableBall;
        game.players[idx].doorFrenzyProgress = doorFrenzyProgress;
        game.players[idx].doorFrenzyWinMux = doorFrenzyWinMux;
        game.players[idx].doorFrenzyWins = doorFrenzyWins;
        game.players[idx].doorFrenzyMultipler = doorFrenzyMultipler;
        game.players[idx].doorState = game.doorMode.doorState;
        game.players[idx].BBQcount = BBQcount;

        //STORE ITEMS
        game.players[idx].modComboWindow = modComboWindow;
        game.players[idx].modClockTimer = modClockTimer;
        game.players[idx].modBallSaver = modBallSaver;
        game.players[idx].modSuperChainsaw = modSuperChainsaw;
        game.players[idx].modSpeedBooster = modSpeedBooster;

        //PROGRESS VARIABLES
        game.players[idx].characterSelectLit = characterSelectLit;
        game.players[idx].whichCharacter = whichCharacter;
        game.players[idx].storeIsLit = storeIsLit;
        game.players[idx].grandpaEnable = grandpaEnable;
        game.players[idx].grandpaProgress = grandpaProgress;
        game.players[idx].grandpaWins = grandpaWins;
        game.players[idx].theCookEnable = theCookEnable;
        game.players[idx].theCookProgress = theCookProgress;
        game.players[idx].theCookWins = theCookWins;
        game.players[idx].theCookMeats = theCookMeats;
        game.players[idx].leatherfaceEnable = leatherfaceEnable;
        game.players[idx].leatherfaceProgress = leatherfaceProgress;
        game.players[idx].leatherfaceWins = leatherfaceWins;
        game.players[idx].leatherfaceKills = leatherfaceKills;
        game.players[idx].familyEnable = familyEnable;
        game.players[idx].familyProgress = familyProgress;
        game.players[idx].familyWins = familyWins;
        game.players[idx].graveEnable = graveEnable;
        game.players[idx].graveProgress = graveProgress;
        game.players[idx].graveWins = graveWins;
        game.players[idx].woodsChaseEnable = woodsChaseEnable;
        game.players[idx].woodsChaseProgress = woodsChaseProgress;
        game.players[idx].woodsChaseWins = woodsChaseWins;

        //VICTIMS
        game.players[idx].victimsInHouse = victimsInHouse;

        game.players[idx].hitchhikerEnable = hitchhikerEnable;
        game.players[idx].hitchhikerProgress = hitchhikerProgress;
        game.players[idx].hitchhikerWins = hitchhikerWins;
        game.players[idx].gasChaseEnable = gasChaseEnable;
        game.players[idx].gasChaseProgress = gasChaseProgress;
        game.players[idx].gasChaseWins = gasChaseWins;
        game.players[idx].gasStationEnable = gasStationEnable;
        game.players[idx].gasStationProgress = gasStationProgress;
        game.players[idx].gasStationWins = gasStationWins;
        game.players[idx].gasStationMoney = cashMoney;
        
        game.players[idx].gasPaused = gasPaused;

        game.players[idx].dinnerWins = dinnerWins;

        //DINNER WIZARD
        game.players[idx].pamEnable = pamProgressEnable;
        game.players[idx].pamProgress = pamProgress;
        game.players[idx].pamWins = pamWins;

        //TOTALLY TIGHT KNIGHTS
        game.players[idx].kirkWins = kirkWins;
        game.players[idx].jerryWins = jerryWins;
        game.players[idx].franklinWins = franklinWins;

        game.players[idx].sallyWins = sallyWins;
        game.players[idx].theFamilyWins = theFamilyWins;

        //shutdown hot spinners
        superSpinner = false;

        //KILLER COMBO METER AND ARROWS
        killerCombosTotal = 0;
        game.arrows[22].rainbowOff();
        game.arrows[22].franklinOff();
        // Slot values are copied to the player and then cleared here, so the next player's meter
        // starts only from their own saved slots.
        for (int x = 0; x < 18; x++)
        {
            game.players[idx].killerCombosValue[x] = killerCombosValue[x];
            killerCombosValue[x] = 0;
        }
        game.players[idx].comboMeterPointer = comboBarPointer;
        for (int x = 0; x < 5; x++)
        {
            game.players[idx].meterMuxLevel[x] = meterMuxLevel[x];
        }

        grinderDisable(false);


        return true; //HIT AND LEAVE!
    } //ends evt_ball_ended()

    /// <summary>
    /// Restarts scoop and loop combo values for the ball, scaled by ball number: ball 2 gives
    /// 250,000 and 500,000.
    /// </summary>
    public void resetScoopComboValues()
    {
        dropChainActive = false;
        chainMux = 1;
        dropHurryUpValue = 125000 * game.getCurrentBall();
        dropLoopHurryUpValue = 250000 * game.getCurrentBall();
        dropLoopHurryUpCount = 0;

    }

    /// <summary>
    /// Puts the feature at the front so it is offered next. A feature already listed is not added
    /// again, and the method returns false.
    /// </summary>
    public bool addScoopFeature(string theFeature)
    {
        if (!featureAtScoop.Contains(theFeature))
        {
            featureAtScoop.Insert(0, theFeature);
            return true;
        }
        else return false;
    }

    //BASE GAMES
    public bool evt_bases_loaded()
    {
        if (game.killOverlayAfterBallStarted == true) //this will either be on or off
        {
            game.display.Text("KILL OVERLAY");
            game.killOverlayAfterBallStarted = false;
            game.display.stopSplashVideo();
        }
        return true;
    }


    //this is a helper to fail to modeCompleted()
    public void modeCompletedCheck(bool canAwardExtraBall = true)
    {
        //COUNTER SHOTS
        game.modesCompletedThisGame++;
        game.players[game.getCurrentPlayer() - 1].modesCompleted++;


        //DARK TOWER EXTRA BALL STUFF
        if (canAwardExtraBall)
        {
            game.players[game.getCurrentPlayer() - 1].extra_balls_counter++;
            if (game.players[game.getCurrentPlayer() - 1].extra_balls_counter == game.modesToLightExtraBall)
            {
                game.players[game.getCurrentPlayer() - 1].extra_balls_counter = 0;
                game.machinemode.lightExtraBall(false);
                var thankYou = new System.Text.StringBuilder("EB_is_lit_");
                if (UnityEngine.Random.Range(0, 1) == 0) thankYou.Append("H_");
                game.showTotalsMode.addNextLit("EXTRA BALL", "IS LIT", "EB_thumb", thankYou.ToString(), 5);
            }
        }

        //INFINITE DUMMY RESET
        if (!game.players[game.getCurrentPlayerIndex()].doorFrenzyAdvanceEnablePlayer)
        {
            game.players[game.getCurrentPlayerIndex()].doorFrenzyAdvanceEnablePlayer = true;
            doorFrenzyAdvanceEnableBall = game.players[game.getCurrentPlayerIndex()].doorFrenzyAdvanceEnablePlayer;
        }
    }

    //access the timers in the Switch Config file
    public int timerAccess(string whichTimer, int lastTicks)
    {
        timing_log_structure refer = SwitchConfig.getReference(whichTimer);
        refer.addRep(lastTicks);
        return refer.getAverage();
    }

    //STORE INVENTORY UPDATER
    public void updateStoreItems()
    {int idx = game.getCurrentPlayer() - 1;
        game.players[idx].modComboWindow = modComboWindow;
        game.players[idx].modClockTimer = modClockTimer;
        game.players[idx].modSuperChainsaw = modSuperChainsaw;
        game.players[idx].modBallSaver = modBallSaver;
        game.players[idx].modSpeedBooster = modSpeedBooster;
    }

    //CHARACTER SELECT HANDLING
    public string getCharacter()
    {
        return names[whichCharacter];
    }

    public float getCharacterMux()
    {
        return characterMuxes[whichCharacter];
    }

    /// <summary>
    /// Order matters: a ball already grinding or already accepted is ignored, a ball arriving while
    /// the diverter is not armed is dumped, and only an armed diversion sets ballEnteredGrinder for
    /// mode_tick to finish.
    /// </summary>
    public bool sw_grinder_loaded_active()
    {
        if (ballInGrinder) { return true; }//if the ball has already triggered the automatic grinder this will suppress
        
        if(isGrinding) { return true; } //if the ball is loaded when grinder is actively grindings, also suppress

        //check if grinder diverter enabled
        if (!grinderDiverterEnable)
        {
            game.logicMode.dumpGrinder(false);
            return true;
        }

        //if previous conditions didn't suppress grinder, ball can enter grinding now
        ballEnteredGrinder = true;
        game.display.Text("Ball entered grinder");
        return true;
    }

    /// <summary>
    /// The ball leaving the loaded switch ends any eject cycle and stops the motor.
    /// </summary>
    public bool sw_grinder_loaded_inactive()
    {
        ballEnteredGrinder = false;
        if (grinderEjecting)
        {
            grinderEjecting = false;
            grinderEjectTimer = 0;
            pinAPI.disableServo(5);
        }
        return true;
    }

    // Left Plunger Scoop Handling
    public bool sw_left_front_scoop_active()
    {
        frontScoopTimerActive = true;
        frontScoopRampUpTimer = 0;
        return true;
    }

    public bool sw_left_front_scoop_inactive()
    {
        frontScoopTimerActive = false;
        frontScoopRampUpTimer = 0;
        return true;
    }

    /// <summary>
    /// Resolves a ball in the front scoop. The checks run in this order: the out-of-play gates,
    /// hold and re-pulse suppression, tilt eject, grinder-exit eject, a dead-end combo check, then
    /// the first listed feature. With nothing to start it scores 10,200 and ejects with a 1-second
    /// warning.
    /// </summary>
    public void front_scoop_action()
    {
        if(!game.gameStarted || !game.trough.canDrain || game.bbqMode.skillShotActive) { return; }
        // A pending re-pulse check (frontScoopTimerCheck above 0) means this same ball was just
        // ejected, so the entry is ignored.
        if (frontScoopHold || frontScoopTimerCheck > 0) return; // Suppress front scoop - if another call came in active while holding scoop closed

        if (game.tiltmode.tilted == true)
        {
            delaySystem.delay("eject_scoop_warning_delayTILT", Name, 1.0f, delegate ()
            {
                coilControl.coils["left_front_scoop"].pulse(-1);//still eject the ball, but don't do anything else and have it drain.
            });
            return;
        }
        else if (grinderExitToScoop == true)
        {
            debugFrontScoop("GRINDER>FRONT SCOOP, EJECTING");
            grinderExitToScoop = false;
            eject_front_scoop_warning(1.5f);
            return;
        }

        combo_deadend_check(); //after grinder it's here so it doesn't paint a combo

        // Only the feature at index 0 can start. It is removed from the list before its mode is
        // added, and the method returns without ejecting because the new mode takes over the ball.
        if (scoopSelectionPaused == false)
        {
            if (storeIsLit == 1 && featureAtScoop[0] == "STORE")
            {
                featureAtScoop.RemoveAt(0);
                debugFrontScoop("ENTER STORE");
                game.add_mode(new storeMode(game), false);
                storeIsLit = 99;
                return;
            }
            if (characterSelectLit != false && featureAtScoop[0] == "CHARACTER")
            {
                featureAtScoop.RemoveAt(0);
                debugFrontScoop("CHARACTER SELECT");
                game.add_mode(new characterSelectMode(game), false);
                characterSelectLit = false;
                characterSelectActive = true;
                return;
            }

            // Mystery collections count toward video mode only while it is enabled and not yet
            // started for the player. Video mode starts exactly on the configured count, and every
            // other visit gives a mystery award.
            if (game.rolloverMode.mysteryLit == true && featureAtScoop[0] == "MYSTERY")
            {
                featureAtScoop.RemoveAt(0);
                game.rolloverMode.mysteryLit = false;
                if (videoModeCanBeStarted)
                {
                    if (player.videoModeStarted == false)// needs a bool to toggle
                    {
                        player.videoModeEntryCount++;
                        if (player.videoModeEntryCount == scoopsToStartVideoMode)
                        {
                            debugFrontScoop("MYSTERY STARTING VIDEO MODE");
                            player.videoModeStarted = true;
                            game.add_mode(new videoMode(game, false), false);
                            return;
                        }
                        else
                        {
                            vectorToMysteryAward();// so basically add the mystery award mode
                            return;
                        }
                    }
                    else
                    {
                        vectorToMysteryAward(); return;
                    }
                }
                else
                {
                    vectorToMysteryAward(); return;
                }
            }
        }
        game.addScore(10200);
        eject_front_scoop_warning(1.0f); // default 1.0f seconds
    }

    /// <summary>
    /// Adds the mystery award mode and clears the lit flag, so the insert and list stay in step
    /// with the award already in progress.
    /// </summary>
    public void vectorToMysteryAward()
    {
        debugFrontScoop("MYSTERY MEAT RANDOM AWARD");
        game.add_mode(new mystery(game), false);
        mysteryModeActive = true;
        game.rolloverMode.mysteryLit = false;
    }

    /// <summary>
    /// Everything is timed backward from the eject. With the default 1.0 s the lights blink at 0.1
    /// s, the warning sound plays at 0.3 s, the lights change colour at 0.5 s and the coil fires at
    /// 1.0 s. With 1.5 s these move to 0.6, 0.8, 1.0 and 1.5 s.
    /// </summary>
    public void eject_front_scoop_warning(double ejectDelay = 1.0f)
    {
        delaySystem.delay("eject_scoop_warning_delayAAA", Name, ejectDelay-0.9, delegate () { pinAPI.blinkLight("mystery_scoop", game.arrowColorBuild, 1, 1, true); pinAPI.blinkLight("charSelect", game.arrowColorBuild, 1, 1, true); pinAPI.blinkLight("shop_light", game.arrowColorBuild, 1, 1, true); });
        delaySystem.delay("eject_scoop_warning_delayBBB", Name, ejectDelay-0.7, delegate () { audioHelper.playSFX("front_scoop_warning", -1, false, 1f, 0.5f, 1f); });
        delaySystem.delay("eject_scoop_warning_delayCCC", Name, ejectDelay-0.5, delegate () { pinAPI.blinkLight("mystery_scoop", game.arrowColorModeActive, 1, 1, true); pinAPI.blinkLight("charSelect", game.arrowColorModeActive, 1, 1, true); pinAPI.blinkLight("shop_light", game.arrowColorModeActive, 1, 1, true); });
        delaySystem.delay("eject_scoop_warning_delayZZZ", Name, ejectDelay, delegate () { eject_scoop_front(); });
    }

    /// <summary>
    /// Fires the scoop coil, optionally starts a risky ball save, and arms the 15-tick re-pulse
    /// check that mode_tick uses if the ball does not clear.
    /// </summary>
    public void eject_scoop_front()
    {
        game.lightShows.frontScoopEject.play(2, false, null);
        game.callEvent("mode_front_scoop_eject", 0);
        if(game.riskyLeftScoopEnabled) { game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time, false, true); }

        coilControl.coils["left_front_scoop"].pulse(-1);
        frontScoopTimerCheck = 15;// It may take a moment for the ball to clear after pulse.

        audioHelper.playSFX("front_scoop_eject", -1, false, 1f, 0.5f, 1f);
        updateFrontScoopInserts();
    }

    public void debugFrontScoop(string theMessage){ game.display.Text("<FRONT SCOOP: "+ theMessage + ">"); }

    //SPINNER HANDLING
    public bool sw_left_spinner_active()
    {
        if (!game.trough.canDrain) { return true; }
        int spinnerScore = 1210;
        if (spinnerSpinning == false) { spinnerSpinning = true; spinnerVolume = 0.8f; }
        delaySystem.delay("spinnerTimeout", Name, 1f, delegate () { spinnerSpinning = false; });

        spinnerCount++;
        // On the super spinner the knocker fires on the first click of each counted pair.
        if (spinnerCount == 1 && superSpinner == true) { coilControl.coils["knocker"].pulse(2); }
        if (spinnerCount > 1)
        {
            spinnerCount = 0;
            if (spinnerSoundEnable)
            {
                audioHelper.playSFX(spinnerSound[spinnerSFXindex], 9, false, spinnerVolume, -0.5f, 1f);
                if (superSpinner == true)
                {
                    audioHelper.playSFX("super_spinner_addon", -1, false, spinnerVolume, 0.5f, 1f);
                    spinnerScore = spinnerScore * superSpinnerMux;
                }
            }
            // After all eight sounds have played the order is reshuffled, so the pattern changes
            // between passes.
            if (++spinnerSFXindex > 7) { spinnerSFXindex = 0; spinnerSound.Shuffle(); }
        }
        spinnerVolume = spinnerVolume - 0.1f;
        if (spinnerVolume < 0.4f) { spinnerVolume = 0.4f; }
        game.callEvent("spinner");
        lights.deadbarBlinkSingle(0, game.arrowYellow, 0.3);

        // Super spinner advances on every other counted click. Otherwise an advance needs
        // spinnerTarget + 1 clicks, so every fourth click at the default 3.
        if (spinnerAdvance == true)
        {
            spinnerAdvanceCount++;
            if (superSpinner == true)
            {
               if (spinnerAdvanceCount > 1) //every other hit advances
               {
                    spinnerAdvanceCount = 0;
                    game.callEvent("spinAdvanced", 0);
               }
                
            }
            else
            {
                if (spinnerAdvanceCount > spinnerTarget)
                {
                    spinnerAdvanceCount = 0;
                    game.callEvent("spinAdvanced", 0);
                }
            }
        }

        game.addScore(spinnerScore, 0, game.arrows[0].doesArrowHaveHandler());
        return true;
    }

    /// <summary>
    /// Turns spinner advancing on or off and restarts the click count, so clicks from before the
    /// call do not count.
    /// </summary>
    public void setSpinnerAdvance(bool state, int advanceClicks = 3)
    {
        spinnerAdvance = state;
        spinnerTarget = advanceClicks;
        spinnerAdvanceCount = 0;
        game.display.Text("Spinner advance: " + state + " clicks: " + advanceClicks);
    }

    //SUPER SPINNER EFFECTS FEATURE
    public void superSpinnerEnable(int mux = 0, bool startIt = true)
    {
        superSpinner = true;
        if (startIt)
        {
            game.display.videoSplash("superSpinner", 100, 0, false, true);
            audioHelper.playSFX("superSpinnerStart", -1, false, 1f, 0.5f, 1f);
            superSpinnerMux = 5;
            delaySystem.delay("resetWindMillB", Name, 1.0f, delegate () { game.combomode.resetWindmill(); });
        }
        else
        {
            superSpinnerMux = superSpinnerMux + mux;
            game.display.videoSplash("superSpinnerMux", 100, 0, false, true);
            var scoreString = new System.Text.StringBuilder("SPINNER NOW ");
            scoreString.Append(superSpinnerMux);
            scoreString.Append("X");
            game.display.splashTextChunky("SUPER_SPINNER_MUX", game.TCMoffwhite, game.TCMblack, 0f, 9, scoreString.ToString(), 640, 590, 0, 0, 1999, "center", -5);
            audioHelper.playSFX("superSpinnerMux", -1, false, 1f, 0.5f, 1f);
        }
    }


    //TWO COMBO SHOT TEMPLATES----CHAIN SHOTS
    public bool standardShotCheck(int whichShot)
    {
        // The next shot after a double tap cashes the meter at its multiplier level.
        if (nextShotScores)
        {
            int theScore = 0;
            for (byte x = 0; x < 18; x++) { theScore = theScore + killerCombosValue[x]; }
            theScore = theScore * meterMuxLevel[meterMux];
            comboShotCashed();
            stopNextShotScores();
            game.combomode.endSlice(false);
            game.combomode.showShotCashedCombo(meterMuxLevel[meterMux], theScore);
            game.addScore(theScore);
        }
        if (!game.arrows[whichShot].arrowHandler())
        {
            if (game.arrows[whichShot].doesScoreBaseValueIfNoHandler())
            {
                game.addScore(game.scoreBase);
            }
            return false;
        }
        return true;
    }//ends shotCheckable

    //POSITIVE COMBO SHOTS STARTING POINTS
    public bool sw_left_orbit_active()
    {
        if (!game.trough.canDrain) { return true; }
        if (leftOrbitSuppress == true) { return true; }

        //combos checked
        bool comboReturn = combo_check(0);
        if (rightOrbitTimer < (rightOrbitAverage + 15) == true)  //only count the loop that goes around
        {
            if (game.trough.activeBalls == 1)
            {
                if (rightOrbitSuppress == true)
                {
                    delaySystem.cancel_delayed("rightOrbitSuppressCLEAR", Name);
                    rightOrbitSuppress = false;
                }
            }
            rightOrbitAverage = timerAccess("orbit_right-left", rightOrbitTimer);
            rightOrbitTimer = 299; //reset so it can't be used backwards

            //hurry up	
            if (game.arrows[0].comboEnabled)
            {
                if (game.combos[0].check() == false)
                {
                    game.combos[0].addArrow(2, 1f);
                    game.combos[0].addArrow(3, 1.5f);
                    game.combos[0].addArrow(11, 2f);
                    game.combos[0].start(comboReturn, 3);
                }
            }

            return true;
        }//ends the reverse shot check

        //single balls can be suppressed to stop weird shit
        if (game.trough.activeBalls == 1)
        {
            leftOrbitSuppress = true;
            delaySystem.delay("leftOrbitSuppressCLEAR", Name, 2.0f, delegate () { leftOrbitSuppress = false; });
        }

        leftOrbitTimer = 0; //default to not susceptible to reverse orbit - will allow player to hold the reverse out to not get double points
        standardShotCheck(0);

        if (hitchhikerEnable == true && modeProgress == true && hitchhikerProgress < 99)
        {
            game.lightShows.swoosh0.play(2, false, null);
            lights.deadbarFlashLeft(game.arrowYellow);
            // A pending one-shot fast advance jumps the mode straight to its completing value and
            // is used up. Bonus progress is credited as 3 instead of 1.
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                hitchhikerProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                hitchhikerProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            // Reaching 3 queues the mode with the door mode and parks progress at 99, so later
            // hits skip this block.
            if (hitchhikerProgress >= 3)
            {
                hitchhikerProgress = 99;
                game.display.videoSplash("hitchProgress3", 100, 0, false, true);
                game.doorMode.addModeStart("subB_hitch");//turn on the trifecta door show
            }
            else
            {
                switch (hitchhikerProgress)
                {
                    case 1: game.display.videoSplash("hitchProgress1", 100, 0, false, true); break;
                    case 2: game.display.videoSplash("hitchProgress2", 100, 0, false, true); break;
                    default: break;
                }

                bgDisplayUpdate();
            }
            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow,  game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends hitchhikerprogress
        if (theCookEnable == true && modeProgress == true && theCookProgress < 99)
        {
            game.lightShows.swoosh0.play(2, false, null);
            lights.deadbarFlashLeft(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                theCookProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                theCookProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);
            
            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            if (theCookProgress > 2)
            {
                game.display.videoSplash("theCookProgress3", 100, 0, false, true);
                theCookProgress = 99;
                game.doorMode.addModeStart("subE_cook");
            }
            else
            {
                switch (theCookProgress)
                {
                    case 1: game.display.videoSplash("theCookProgress1", 100, 0, false, true); break;
                    case 2: game.display.videoSplash("theCookProgress2", 100, 0, false, true); break;
                    default: break;
                }
                bgDisplayUpdate();
            }
            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends the cook progress

        game.callEvent("mode_left_orbit");
        return true;
    }//ends sw_left_orbit_active

    //<<<<<FOUR SHOT / POSITIVE COMBO SHOTS GROUP>>>>>
    public bool sw_left_ramp_2_active()//time to start the left ramp timer for checking the inlane, if left ramp_2's been hit
    {

        if (!game.trough.canDrain) { return true; }

        //combos
        bool comboReturn = combo_check(1);
        if (!game.bbqMode.superSkillShotLit)
        {
            //if the grinder is the option to this shot instead of a left inlane shot, divert to grinder, otherwise start ramp to inlane tracker
            if (grinderDiverterEnable == true) //logic gate
            {
                
                leftRampToDivertedTimer = true;//start counting time it takes to get to the grinder
                leftRampToDivertedTicks = 0;

                // If the coil fired for a shot less than 2 seconds ago, this hit releases it
                // instead of pulsing again. The 2-second delay clears the flag so a later shot
                // pulses.
                if (grinderDiverterCoilActive == true)
                {
                    //if it's already active from the last shot, turn it off
                    grinderDiverterCoilActive = false;
                    coilControl.coils["meat_grinder_divert"].disable();
                }
                else
                {
                    //pulse the diverter, and enable a delay to check for glitches after a time
                    coilControl.coils["meat_grinder_divert"].pulse(-1);
                    audioHelper.playSFX("divertToGrinder", -1, false, 1f, 0.5f, 1f);
                    grinderDiverterCoilActive = true;
                    delaySystem.delay("grinderDiverterCoilActive", Name, 2.0f, delegate () { grinderDiverterCoilActive = false; });
                }
            }
            else
            {
                if (game.arrows[1].comboEnabled) //start the three shot combo if the left ramp shot is enabled
                {
                    if (game.combos[0].check() == false)
                    {
                        game.combos[0].addArrow(2, 1f);
                        game.combos[0].addArrow(3, 1.5f);
                        game.combos[0].addArrow(11, 2f);
                        game.combos[0].start(comboReturn, 1); //being hit after orbit
                    }
                }
                leftRampToInlaneTimer = true;
                leftRampToInlaneTicks = 0;

            }
            
        }//ends the skill shot check

        standardShotCheck(1);

        if (gasStationEnable == true && modeProgress == true)
        {
            game.lightShows.swoosh1.play(2, false, null);
            lights.deadbarFlashLeft(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                gasStationProgress = 2;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 4;
            }
            else
            {
                gasStationProgress++;
            }
            game.eobmode.addModeProgressBonus(increment);
            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);

            // A third shot parks the mode at 90 with its enable off. ballDivertedAction starts the
            // mode when the ball reaches the grinder, and a timed-out trip in mode_tick returns it
            // to 2.
            if (gasStationProgress == 3)
            {
                gasStationEnable = false;
                gasStationProgress = 90;
            }
            else
            {
                switch (gasStationProgress)
                {
                    case 1:
                        game.display.videoSplash("gasProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("gasProgress2", 100, 0, false, true);
                        // The second shot arms the grinder for the mode with a gentle start and
                        // fade. restartAfter is false, so the grinder does not re-arm itself after
                        // one grind.
                        grinderEnable(40, true, true, false, default(Color32), false);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }
            update_lamps();
            
        }//ends gasStationEnable

        if (gasChaseEnable == true && modeProgress == true)
        {
            game.lightShows.swoosh1.play(2, false, null);
            lights.deadbarFlashLeft(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                gasChaseProgress = 2;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 4;
            }
            else
            {
                gasChaseProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);

            if (gasChaseProgress == 3)
            {
                gasChaseEnable = false;
                gasChaseProgress = 90;
            }
            else
            {
                switch (gasChaseProgress)
                {
                    case 1:
                        game.display.videoSplash("gasChaseProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("gasChaseProgress2", 100, 0, false, true);
                        grinderEnable(10, true, true, false, default(Color32), false);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }
            update_lamps();

        }//ends gasChaseEnable
        if (grandpaEnable == true && modeProgress == true)
        {
            game.lightShows.swoosh1.play(2, false, null);
            lights.deadbarFlashLeft(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                grandpaProgress = 2;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 4;
            }
            else
            {
                grandpaProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);

            if (grandpaProgress == 3)
            {
                grandpaEnable = false;
                grandpaProgress = 90;
            }
            else
            {
                switch (grandpaProgress)
                {
                    case 1:
                        game.display.videoSplash("grandpaProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("grandpaProgress2", 100, 0, false, true);
                        grinderEnable(30, true, true, false, default(Color32), false);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }
            update_lamps();

        }//ends grandpaEnable
        game.callEvent("mode_left_ramp_2");
        return true;
    }//ends sw_ramp1_2_hit

    /// <summary>
    /// Ends a left ramp to inlane trip that is being timed and stores its ticks, so mode_tick does
    /// not count a timeout.
    /// </summary>
    public void leftRamp2inlaneCheck()//called from pinballControl
    {
        if (leftRampToInlaneTimer == true)
        {
            leftRampToInlaneAverage = timerAccess("left_ramp-left_inlane", leftRampToInlaneTicks);
            leftRampToInlaneTimer = false;
            leftRampToInlaneTicks = 0;
        }
    }

    //THIS IS CALLED BY THE MODE
    public void divertNextRamp(int nextSpeed, bool doSound = true)
    {
        grinderDivertNextRamp = true;
        grinderNextSpeed = nextSpeed;
    }

    //on the exit of the left ramp, we check to see if the grinder was diverted to, if so we trigger a call into grinderstart
    public void leftRampExit()
    {
        if (grinderDivertNextRamp)//if the next ramp had a call for a grind from a mode
        {
            grinderDivertNextRamp = false;
            grinderEnable(grinderNextSpeed, true, true, false, default(Color32), false);
        }
    }

    //<<<<FOUR SHOT STOP LIGHT GROUP>>>>

    //SHOT INCREMENT
    public void showHoldMultiplier()
    {
        game.display.videoSplash("multiplierHeld", 100, 0, false, true);
        game.display.splashTextChunky("multiplierHeldA", game.TCMoffwhite, game.TCMblack, 0f, 12, "BONUS MULTIPLIER HELD", 640, 220, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("multiplierHeldB", game.TCMoffwhite, game.TCMblack, 0f, 20, game.getBonusMuxAsString(), 640, 550, 4, 0, 1999, "center", -5);
    }

    //LEFT FLIPPER MIDDLE SCOOP EJECT LOGIC BRANCH
    public void softEjectEnable()
    {
        middleLeftScoopEject = true;
        pinAPI.blinkLight(6, game.arrowColorModeActive, 1, 1, true);
        pinAPI.blinkLight(7, game.arrowColorModeActive, 1, 1, true);
        pinAPI.blinkLight(8, game.arrowColorModeActive, 1, 1, true);
    }

    /// <summary>
    /// Ends soft eject and redraws the left orbit inserts that the blinking covered.
    /// </summary>
    public void softEjectDisable()
    {
        middleLeftScoopEject = false;
        updateLeftOrbitInserts();
    }

    //LEFT FLIPPER - PARTIALLY HELD LEFT FLIPPER
    public bool sw_leftFlipper_active()
    {
        if (!game.trough.canDrain) { return true; }
        leftFlipperHeld = true;
        if (ballMiddleScoopOptoEntry || ballInLeftMiddleScoop) { softEjectEnable(); } // check if middle scoop was entered with button held or if it's plugged
        return true;
    }

    /// <summary>
    /// Releasing the flipper cancels a pending lights-off delay and ends soft eject at once.
    /// </summary>
    public bool sw_leftFlipper_inactive()
    {
        leftFlipperHeld = false;
        if (!game.trough.canDrain) { return true; }
        if (middleLeftScoopEject) { delaySystem.cancel_delayed("softMiddleEjectLightsOff", Name); softEjectDisable(); } // don't turn off lights early
        return true;
    }

    //MIDDLE SCOOP
    public bool sw_left_middle_scoop_entry_active()
    {
        if (game.tiltmode.tilted) { return true; } // no lightshows while tilted
        if (!game.trough.canDrain || game.machinemode.bonusBallActive) { return true; }
        if (ballMiddleScoopOptoEntry == false) { ballMiddleScoopOptoEntry = true; } // used to track when ball entered middle scoop for soft ejects
        else { return true; } // this doesn't trigger off if the ball is stopped in the scoop and can trigger when activating the multiball
        if (dropLock) { return true; } // drop is disabled
       
        if (game.bbqMode.skillShotActive == true && game.bbqMode.skillShotLaunched == true) { game.bbqMode.skillShotHit(5); }
        else if (game.bbqMode.dropTargetState == "down") { game.bbqMode.checkMiddleB(); }

        if (leftFlipperHeld && !middleLeftScoopEject) { softEjectEnable(); } // hold button to make dropped ball power feature

        // check and grant hurry up for drop chaining 
        //this one's for the drop loops
        if (dropLoopHurryUp == true)
        {
            delaySystem.cancel_delayed("dropLoopHurryUpTimeout", Name);
            dropLoopHurryUp = false;
            audioHelper.playSFX("dropHurryUpB", -1, false, 1f, 0.5f, 1f);
            int priority = 80;
            var hurryUpString = new System.Text.StringBuilder("");
            int introMessageStyle = 0; //not 0 will flash it
            // Each loop combo counts toward holding the bonus multiplier. With holdMultiplierCount
            // 3, the first two show "2 MORE" and "1 MORE", the third holds it, and the count rises
            // to 4 for next time.
            if (game.players[game.getCurrentPlayer() - 1].holdBonusMultiplier == false)
            {
                dropLoopHurryUpCount++;
                if (dropLoopHurryUpCount == game.players[game.getCurrentPlayer() - 1].holdMultiplierCount) //trigger multiplier hold
                {
                    game.players[game.getCurrentPlayer() - 1].holdBonusMultiplier = true;
                    game.players[game.getCurrentPlayer() - 1].holdMultiplierCount++; //make it harder next time
                    priority = 100;
                    hurryUpString.Append("BONUS MULTIPLIER HELD");
                    introMessageStyle = 2;
                }
                else //more to go
                {
                    int howMuchMore = game.players[game.getCurrentPlayer() - 1].holdMultiplierCount - dropLoopHurryUpCount;
                    hurryUpString.Append("CHAIN " + howMuchMore + " MORE TO HOLD MULTIPLIER");
                }
            }
            else //they earlier won a hold multiplier
            {
                hurryUpString.Append("BONUS MULTIPLIER HELD");
            }
            if (dropChainActive)
            {
                chainMux++;
                game.lightShows.scoop_chain_ring.play(2, false, null);
            }
            else
            {
                game.lightShows.scoop_chain_ring_red.play(2, false, null);
            }
            // The amount scored now is captured before the value grows. On ball 1, chained with
            // chainMux 2, this pays 250,000 and the next pays 450,000.
            int thisValue = dropLoopHurryUpValue;
            game.addScore(dropLoopHurryUpValue);
            scoopComboDisplay("LOOP COMBO", priority, thisValue, hurryUpString.ToString(), introMessageStyle);
            dropLoopHurryUpValue += 100000 * chainMux; //increment
            suppressNextMidScoopLightshow = true;
            dropChainActive = true;

        }//ends drop hurry up 2

        //not an else if so it's got a chance to stack
        //this is the hit DROP AFTER ENTERING SCOOP
        if (dropHurryUp == true)
        {
            delaySystem.cancel_delayed("dropHurryUpTimeout", Name);
            dropHurryUpCount++;
            dropHurryUp = false;
            audioHelper.playSFX("dropHurryUpA", -1, false, 1f, 0.5f, 1f);
            if (dropChainActive)//if it's already chain active in the state
            {
                chainMux++;
                game.lightShows.scoop_chain_ring.play(2, false, null);
            }
            else //if it's starting a new chain potential
            {
                game.lightShows.scoop_chain_ring_red.play(2, false, null);
            }
            // A scoop combo pays the current value, then adds 75,000 × chainMux. From the third
            // one on, the message points the player at the loop combo.
            int thisValue = dropHurryUpValue;
            game.addScore(dropHurryUpValue);
            string messageString = null;
            int messageStringBlink = 0;
            if(dropHurryUpCount < 3)
            {
                messageString = "CHAIN COMBOS FOR MORE POINTS";
            }
            else //they got the third one
            {
                messageString = "GO FOR LOOP COMBO!";
                messageStringBlink = 2;
            }
            
            scoopComboDisplay("SCOOP COMBO", 80, thisValue, messageString, messageStringBlink);
            dropHurryUpValue += 75000 * chainMux; //set for next combo
            suppressNextMidScoopLightshow = true;
            dropChainActive = true;

        } //ends drop hurry up

        standardShotCheck(5); // show check

        return true;
    }

    //SCOOP COMBO VIDEO DISPLAY
    public void scoopComboDisplay(string comboName, int priority, int thisValue, string message = " ", int messageBlink = 0)
    {
        if (game.display.videoSplash("dropHurryUpBG", priority, 0, false, true))
        {
            if (dropChainActive) //text animating in and out
            {
                game.display.splashTextChunky("hurryLoop1A", game.TCMoffwhite, game.TCMblack, 0f, 14, comboName, 640, 100, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1A", "chunky", 640, 100, 3, 3, "shake", "single"), "splash");
                game.display.splashTextChunky("hurryLoop1B", game.TCMoffwhite, game.TCMblack, 2f, 12, "CHAINED!", 640, 260, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1B", "chunky", 640, 260, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3f, true);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1B", "chunky", 640, 260, 630, 650, "hori", "chainEnd"), "splash");
                game.display.splashTextChunky("hurryLoop1C", game.TCMoffwhite, game.TCMblack, 0f, 20, game.convertScore(thisValue), 640, 440, 4, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1C", "chunky", 640, 440, 3, 3, "shake", "single"), "splash");
            }
            else //if it's not chain active a different message is show, more spread out and not moving
            {
                game.display.splashTextChunky("hurryLoop1A", game.TCMoffwhite, game.TCMblack, 0f, 14, comboName, 640, 150, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1A", "chunky", 640, 150, 3, 3, "shake", "single"), "splash");
                game.display.splashTextChunky("hurryLoop1C", game.TCMoffwhite, game.TCMblack, 0f, 20, game.convertScore(thisValue), 640, 360, 4, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "hurryLoop1C", "chunky", 640, 360, 5, 5, "shake", "single"), "splash");
            }
            //display target message under the above
            game.display.splashTextChunky("hurryLoopMessage", game.TCMyellow, game.TCMblack, 0f, 8, message, 640, 630, messageBlink, 0, 1999, "center", -5);
            
        }

    }

    //MIDDLE SCOOP EJECT
    public bool sw_left_middle_scoop_active()
    {
        if(middleVUKpulseWindow > 0) { return true; }//do not trigger until the middle scoop switch closes again

        if (game.tiltmode.tilted || !game.trough.canDrain) //if they're tilted, pulse scoop as usual, but don't have light shows and other shit trigger
        {
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
            return true;
        }

        if (dropLock)//if this is on it disables the shot
        {
            game.callEvent("left_middle_scoop_on_VUK");
            return true;
        }
        ballInLeftMiddleScoop = true;
        suppressNextMidScoopLightshow = false;
        delaySystem.delay("eject_scoop_middle_GO", Name, 1.0f, delegate () { eject_scoop_middle(); });
        return true;
    }

    /// <summary>
    /// Ejects the middle scoop ball. Bonus ball play only kicks it. Soft eject pulses gently and
    /// schedules combo 0. A normal eject opens a scoop hurry-up (or, after three combos, gives 3 s
    /// more to chain), kicks hard and sets short orbit suppressions. Each path then opens the
    /// 50-tick re-entry window.
    /// </summary>
    public void eject_scoop_middle()
    {
        if (middleLeftScoopEject == false && suppressNextMidScoopLightshow == false) { game.lightShows.scoop_orbit.play(2, false, null); }
        leftOrbitSuppress = true; 

        if (game.machinemode.bonusBallActive)
        {
            if (middleLeftScoopEject)
            {
                middleLeftScoopEject = false;
                coilControl.coils["left_middle_scoop"].pulse(-1);
                delaySystem.delay("softMiddleEjectLightsOff", Name, 2.0f, delegate () { softEjectDisable(); });
                delaySystem.delay("left_orbit_protect", Name, 3.0f, delegate () { leftOrbitSuppress = false; });
            }
            else
            {
                delaySystem.delay("dropHurryUpTargetDelay", Name, .7f, delegate () { game.bbqMode.targetUp(); });
                audioHelper.playSFX("scoop_orbit", -1, false, 1f, 0.5f, 1f);
                coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
                delaySystem.delay("left_orbit_protect", Name, .5f, delegate () { leftOrbitSuppress = false; });
                rightOrbitSuppress = true; delaySystem.delay("right_orbit_protect", Name, 1.5f, delegate () { rightOrbitSuppress = false; });
            }
            middleVUKpulseWindow = 50;
            return;
        }

        if (middleLeftScoopEject)
        {
            middleLeftScoopEject = false;
            coilControl.coils["left_middle_scoop"].pulse(-1);
            delaySystem.delay("softMiddleEjectLightsOff", Name, 2.0f, delegate () { softEjectDisable(); });
            delaySystem.delay("left_orbit_protect", Name, 3.0f, delegate () { leftOrbitSuppress = false; });
            delaySystem.delay("evt_left_middle_scoop_eject_combo", Name, 1.0f, delegate () { left_middle_scoop_eject_combo_logic(); });
        }
        
        else
        {
            // After three scoop combos no new scoop hurry-up opens. The target is raised and the
            // player has 3 seconds to chain a loop before the values reset.
            if(dropHurryUpCount > 2)
            {
                delaySystem.delay("dropHurryUpTargetDelay", Name, .7f, delegate () { game.bbqMode.targetUp(); });
                delaySystem.delay("dropHurryUpTimeout", Name, 3.0f, delegate () { resetScoopComboValues(); });//give them a little time to chain more
            }
            else
            {
                dropHurryUp = true;
                game.arrows[5].modeTemp(game.arrowColorModeActive, "blinking", 2, 125);
                delaySystem.delay("dropHurryUpTimeout", Name, 3.0f, delegate () { dropHurryUp = false; game.bbqMode.targetUp(); resetScoopComboValues(); });
            }

            audioHelper.playSFX("scoop_orbit", -1, false, 1f, 0.5f, 1f);
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
            delaySystem.delay("left_orbit_protect", Name, .5f, delegate () { leftOrbitSuppress = false; });
            delaySystem.delay("right_combo_power_lite", Name, .5f, delegate () { left_middle_scoop_eject_power_orbit_combo_logic(); });
            rightOrbitSuppress = true; delaySystem.delay("right_orbit_protect", Name, 1.5f, delegate () { rightOrbitSuppress = false; });
        }
        
        middleVUKpulseWindow = 50;
    }

    // Check if middle scoop switch is still closed after pulse window ends
    // If so, ball is still physically present and needs to be re-processed
    public void checkMiddleScoopAfterEject()
    {
        game.display.Text("MIDDLE SCOOP: Checking after eject...");

        // Clear state flags regardless
        ballInLeftMiddleScoop = false;
        ballMiddleScoopOptoEntry = false;

        // Check if switch is still closed (ball still present)
        if (game.getSwitchState("left_middle_scoop") == 1)
        {
            game.display.Text("MIDDLE SCOOP: Ball found, re-triggering");
            sw_left_middle_scoop_active();
        }
        else
        {
            game.display.Text("MIDDLE SCOOP: Clear, eject complete");
        }
    }

    /// <summary>
    /// Starts combo 3 from the middle scoop, offering arrows 9, 8 and 7 with their own times,
    /// unless combo 3 is already running.
    /// </summary>
    public void left_middle_scoop_eject_power_orbit_combo_logic()
    {
        if (game.arrows[5].comboEnabled)
        {
            if (game.combos[3].check() == false)
            {
                game.combos[3].addArrow(9, 1.5f);
                game.combos[3].addArrow(8, 1.0f);
                game.combos[3].addArrow(7, 3.0f);
                game.combos[3].start(false, 5);
            }
        }
    }

    /// <summary>
    /// Starts combo 0 with shorter times after a soft eject, unless combo 0 is already running.
    /// </summary>
    public void left_middle_scoop_eject_combo_logic()// called by delay after VUK logic
    {
        if (game.arrows[5].comboEnabled)
        {
            if (game.combos[0].check() == false)
            {
                game.combos[0].addArrow(2, 1.0f);
                game.combos[0].addArrow(3, 1.3f);
                game.combos[0].addArrow(11, 1.6f);
                game.combos[0].start(false, 5);
            }
        }
    }

    //SNEAKBACK GATE
    public bool sw_left_sneakback_active()
    {
        if (!game.trough.canDrain) { return true; }
        //combos
        bool comboReturn = combo_check(7);
        if (game.arrows[7].comboEnabled)
        {
            if (game.combos[0].check() == false)
            {
                game.combos[0].addArrow(2, 2f);
                game.combos[0].addArrow(3, 2.6f);
                game.combos[0].addArrow(11, 3.2f);
                game.combos[0].start(comboReturn, 7);
            }
        }//ends hurry up start action
        standardShotCheck(7);
        game.callEvent("mode_left_sneakback");
        return true;
    }

    //LEFT LOOP - controller
    public void left_loop_mask(double howLong)//used by freezer backboards to make sure they don't get doubled by the loop
    {
        leftLoopSuppress = true;
        delaySystem.delay("left_loop_reactivate", Name, howLong, delegate () { leftLoopSuppress = false; });
    }

    /// <summary>
    /// Left loop. A suppression is consumed. A ball arriving from right ramp 2 within average + 15
    /// ticks only recalibrates. A right loop hit within average + 15 ticks is a reverse pass and
    /// only recalibrates. Anything else is a forward shot: it arms the left loop timer, pays combos
    /// and scores.
    /// </summary>
    public bool sw_left_loop_active()
    {
        if (!game.trough.canDrain) { return true; }
        if (leftLoopSuppress)
        {
            leftLoopSuppress = false;
            return true;
        }
        if (rightRamp2ToLeftLoopTimer < (rightRamp2ToLeftLoopAverage + 15)) //active if comes after this window
        {
            rightRamp2ToLeftLoopAverage = timerAccess("right_ramp2-leftOrbit", rightRamp2ToLeftLoopTimer);
            rightRamp2ToLeftLoopTimer = 299; //reset timer

            return true;
        }//ends the button hit check
        if (rightLoopTimer < (rightLoopAverage + 15) == true) //this is the loop pass by check
        {
            if (game.trough.activeBalls == 1) //unsuppress here
            {
                if (rightLoopSuppress == true)
                {
                    delaySystem.cancel_delayed("rightLoopSuppressCLEAR", Name);
                    rightLoopSuppress = false;
                }
            }
            rightLoopAverage = timerAccess("loop_right-left", rightLoopTimer);
            rightLoopTimer = 299; //reset so it can't be used backwards

            return true;
        }//ends the pass by check

        //single balls can be suppressed to stop weird shit
        if (game.trough.activeBalls == 1)
        {
            leftLoopSuppress = true;
            delaySystem.delay("leftLoopSuppressCLEAR", Name, 2.0f, delegate () { leftLoopSuppress = false; });
        }
        //continue with the rest of the shot

        leftLoopTimer = 0; //default to not susceptible to reverse loop - will allow player to hold the reverse loop out to not get double points

        combo_check(8);
        standardShotCheck(8);
        game.callEvent("mode_left_loop");
        return true;
    }

    //<<<<<TWO SHOT REGISTRATION ONLY>>>>>
    public bool sw_back_left_standup_active()
    {
        if (!game.trough.canDrain) { return true; }
        standardShotCheck(17);
        game.callEvent("eyeball_left");
        if (!eyeBallsBuildSally) return true;
        //show appropriate colours/messages in video
        buildSallyValueEyeball("eyeballLeft", "eyeballLeftSFX");
        pinAPI.blinkLight("back_left_eyeball", game.arrowColorBuild, 2, 1, true);
        delaySystem.delay("back_left_eyeballOFF", Name, 1.0f, delegate () { pinAPI.led_disable("back_left_eyeball", 1, true); });
        return true;
    }

    //LEFT RAMP 1
    public bool sw_left_ramp_1_active()
    {
        if (!game.trough.canDrain) { return true; }
        //combos
        bool comboReturn = combo_check(9);

        if (game.arrows[9].comboEnabled)
        {
            if (game.combos[3].check() == false)
            {
                game.combos[3].addArrow(9, 1.5f);
                game.combos[3].addArrow(8, 1.0f);
                game.combos[3].addArrow(7, 3.0f);
                game.combos[3].start(comboReturn, 9);
            }
        }
        standardShotCheck(9);
        game.callEvent("mode_left_ramp_1");
        return true;
    }

    /// <summary>
    /// Door knock. Outside mode progress, or while door mode is starting, nothing happens. With
    /// frenzy advancing off, each knock adds 2,000 to the door bonus value. Otherwise it advances
    /// frenzy at most once per second and readies it when progress reaches target - 1.
    /// </summary>
    public bool evt_doorKnocked()
    {
        if (!modeProgress) { return true; }

        //if the door mode is going, don't show the generic dummy frenzy stuff anymore
        if (game.doorMode.doorModeStartEnable == true)
        {
            return true;
        }
        
        //if it's not available for the mode, show the minor door build
        if(doorFrenzyAdvanceEnableBall == false)
        {
            game.players[game.getCurrentPlayerIndex()].doorFrenzyBaseValue = game.players[game.getCurrentPlayerIndex()].doorFrenzyBaseValue + 2000;
            game.addScore(2000);
            if (game.display.videoSplash("dummyBuild", 80, 0, false, true))
            {
                game.display.splashTextChunky("doorValue1", game.TCMoffwhite, game.TCMblack, 0f, 10, "NEW DOOR BONUS VALUE", 640, 220, 0, 0, 1999, "center", -5);
                game.display.splashTextChunky("doorValue2", game.TCMyellow, game.TCMblack, 0f, 14, game.convertScore(game.players[game.getCurrentPlayerIndex()].doorFrenzyBaseValue), 640, 380, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "doorValue2", "chunky", 640, 380, 4, 4, "shake", "single"), "splash");
                game.display.splashTextChunky("doorValue3", game.TCMoffwhite, game.TCMblack, 0f, 8, "COMPLETE MODES TO RE-LITE FRENZY", 640, 550, 0, 0, 1999, "center", -5);
            }
            return true;
        }

        //ok so if the dummy frenzy stuff is available then we use the rest of this stuff
        if (doorFrenzyProgress == 99) { return true; }
        if (doorFrenzyTimeout == true) { return true; }
        game.display.Text("DOOR FRENZY PROGRESS: " + doorFrenzyProgress);
        doorFrenzyTimeout = true;
        delaySystem.delay("doorCatchTimeout", Name, 1.0f, delegate () { doorFrenzyTimeout = false; });
        doorFrenzyProgress++;
        int videoSetting = doorFrenzyProgressTarget;
        game.lightShows.doorDummyHit_0.play(2, false, null);
        game.doorMode.leatherfaceSpin(1, (UnityEngine.Random.Range(0, 10) > 5));
        var theVoice = new System.Text.StringBuilder("dummyHit_");
        // The voice clip tracks progress but stops at clip 5, so the sixth and later knocks replay
        // dummyHit_5.
        if (doorFrenzyProgress > 5) { theVoice.Append("5"); }
        else { theVoice.Append(doorFrenzyProgress); }
        audioHelper.playSFX(theVoice.ToString(), -1, false, 1f, 0.5f, 1f);
        game.display.videoSplash("doorModeAdvance", 100, 0, false, true);
        lights.apronFlash(game.arrowRed, 1.0f);
        delaySystem.delay("doorModeAdvanceLightsOFF", Name, 0.25f, delegate () { lights.deadbarFlash(game.arrowRed, 1.0f); });

        // With the default target of 3 the first knock shows "1/2" and the second readies the
        // frenzy, queues it and parks progress at 99.
        if (doorFrenzyProgress == (videoSetting - 1))
        {
            //door will open to the mode with the lightshow
            game.logicMode.backglassFlash(2.0f);
            game.knockershakermode.shakeItBaby(400, 15);
            doorFrenzyProgress = 99;
            game.doorMode.addModeStart("subJ_dummydoor");
            game.display.splashTextFlat("doorModeReadyText", game.TCMblack, 0f, 20, "READY", 950, 525, 4, 0, 1999, "center"); //covering the draw from the mode
        }
        else
        {
            game.logicMode.backglassFlash(1.0f);
            game.knockershakermode.shakeItBaby(200, 15);
            var scoreString = new System.Text.StringBuilder("");
            scoreString.Append(doorFrenzyProgress);
            scoreString.Append("/");
            scoreString.Append((videoSetting - 1));
            game.display.splashTextFlat("doorModeAdvance", game.TCMblack, 0f, 30, scoreString.ToString(), 950, 525, 0, 0.25f, 1999, "center");
            game.doorMode.doorAdvanceAnimation(1614, true, 950, true);
        }
        update_lamps();
        return true; //jump off and go back to evt_doorKnock    
    }

    //RIGHT RAMP 1
    public bool sw_right_ramp_1_active()
    {
        if (!game.trough.canDrain) { return true; }
        rightRamp1ToInlaneTimer = 0;//used to detect the pam redirect if it also takes too long to get to inlane "lockout"

        //combos
        bool comboReturn = combo_check(11);

        //hurry up	
        if (game.arrows[11].comboEnabled)
        {
            if (game.combos[1].check() == false)
            {
                game.combos[1].addArrow(0, 3f);
                game.combos[1].addArrow(1, 1f);
                game.combos[1].addArrow(9, 2f);
                game.combos[1].addArrow(11, 4f);
                game.combos[1].start(comboReturn, 11);
            }
        }

        standardShotCheck(11);
        game.callEvent("mode_right_ramp_1");
        return true;
    }

    //called by ramp 1
    public void freezerBump()
    {
        if (game.freezerMode.freezerDoorActive == false)
        {
            game.freezerMode.freezerDoorSet(game.freezerPamClosed + 20);
            game.freezerMode.freezerDoorMove(game.freezerPamClosed, 1, -10, false);
        }
    }


    /// <summary>
    /// Right eyeball standup, the mirror of the left one, with its own light and clip names.
    /// </summary>
    public bool sw_back_right_standup_active()
    {
        if (!game.trough.canDrain) { return true; }
        standardShotCheck(18);
        game.callEvent("eyeball_right");
        if (!eyeBallsBuildSally) return true;
        //show appropriate colours/messages in video
        buildSallyValueEyeball("eyeballRight", "eyeballRightSFX");
        pinAPI.blinkLight("back_right_eyeball", game.arrowColorBuild, 2, 1, true);
        delaySystem.delay("back_right_eyeballOFF", Name, 1.0f, delegate () { pinAPI.led_disable("back_right_eyeball", 1, true); });
        return true;
    }


    /// <summary>
    /// Each eyeball hit adds 4,000 to the Sally value, or 8,000 within 0.75 s of the previous
    /// eyeball hit. Left then right quickly takes 50,000 to 54,000 to 62,000. standupMaskSwitch
    /// hides the splash but not the increase.
    /// </summary>
    public void buildSallyValueEyeball(string whichVideo, string whichAudio)
    {
        if (sallyRicochet)
        {
            sallyValue = sallyValue + 8000;
        }
        else
        {
            sallyValue = sallyValue + 4000;
        }
        if (standupMaskSwitch == false)
        {
            if (game.display.videoSplash(whichVideo, 80, 0, false, true))
            {
                if (sallyRicochet)
                {
                    game.display.splashTextChunky("sallyValueTextRICOCHET", game.TCMyellow, game.TCMblack, 0f, 10, "2X RICOCHET BONUS", 640, 80, 2, 0, 1999, "center", -5);
                }
                game.display.splashTextChunky("sallyValueText", game.TCMoffwhite, game.TCMblack, 0f, 12, "NEW SALLY VALUE", 640, 470, 4, 0, 1999, "center", -5);
                game.display.splashTextChunky("sallyValueValue", game.TCMyellow, game.TCMblack, 0f, 12, game.convertScore(sallyValue), 640, 600, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "sallyValueValue", "chunky", 640, 600, 2, 2, "shake", "single"), "splash");
            }
        }
        sallyRicochet = true;
        delaySystem.delay("sallyRicochetOFF", Name, .75f, delegate () { sallyRicochet = false; });
        game.addScore(1120, 0, false);
        audioHelper.playSFX(whichAudio, -1, false, 1f, 0.5f, 1f);
        return;
    }

    //RIGHT LOOP
    public bool sw_right_loop_active()
    {
        if (!game.trough.canDrain) { return true; }
        if (rightLoopSuppress)
        {
            rightLoopSuppress = false;
            return true;
        }
        if (leftLoopTimer < (leftLoopAverage + 15) == true)
        {
            if (game.trough.activeBalls == 1) //unsuppress here
            {
                if (leftLoopSuppress == true)
                {
                    delaySystem.cancel_delayed("leftLoopSuppressCLEAR", Name);
                    leftLoopSuppress = false;
                }
            }
            leftLoopAverage = timerAccess("loop_left-right", leftLoopTimer);
            leftLoopTimer = 299; //reset so it can't be used backwards
            if (!game.machinemode.bonusBallActive)
            {
                game.bbqMode.targetDown();
                dropLoopHurryUp = true; //don't bring this up if they are in MB

                audioHelper.playSFX("loop_rev_A", -1, false, 1f, 0.5f, 1f);
                game.lightShows.loop_pull.play(2, false, null);
                game.arrows[5].modeTemp(game.arrowColorModeActive, "blinking", 1, 50); //alert to hurry up

                // If the scoop combo window is still running, it is closed and chainMux goes up,
                // so the loop hurry-up continues the same chain.
                if (delaySystem.getRemainingTime("dropHurryUpTimeout", Name) > 0)// they are in "quick chain" for bonus
                {
                    dropHurryUp = false;
                    delaySystem.cancel_delayed("dropHurryUpTimeout", Name);//kill the other window so the legit chain can only be active now

                    chainMux++;
                }
                delaySystem.delay("dropLoopHurryUpTimeout", Name, 1.0f, delegate () { dropLoopHurryUp = false; resetScoopComboValues(); });
            }
            
            return true;
        }//ends the pass by check
        else
        {
            if (game.trough.activeBalls == 1)
            {
                rightLoopSuppress = true;
                delaySystem.delay("rightLoopSuppressCLEAR", Name, 2.0f, delegate () { rightLoopSuppress = false; });
            }
        }
        rightLoopTimer = 0; //default to not susceptible to reverse loop - will allow player to hold the reverse loop out to not get double points

        //KILL PFMUX SHOT
        bool pfMuxBreak = false;
        if (playfieldModifierShotLit)
        {
            playfieldModifierShotLit = false;
            game.arrows[22].rainbowOff();
            startPlayfieldModifierHurryUp();
            pfMuxBreak = true;
        }

        //SET THE LOAD FOR THE COMBO/////////////////////////////////////////ARROW 12
        bool comboReturn = combo_check(12);

        //START THE COMBO IN ACTIVE ORDER	
        if (game.arrows[12].comboEnabled)
        {
            if (game.combos[2].check() == false)
            {
                game.combos[2].addArrow(11, 3f);
                game.combos[2].addArrow(12, 2f);
                game.combos[2].start(comboReturn, 12);
            }
        }//ends hurry up start action

        //AND DO SHOT BREAK

        List<bool> shotCheckList = new List<bool>();
        shotCheckList.Add(standardShotCheck(12)); // BULL SHOT
        shotCheckList.Add(standardShotCheck(22)); // PLAYFIELD MUX IN
        shotCheckList.Add(game.arrows[12].hasModeAttached()); // if no mode is attached then the animation takes prec
        shotCheckList.Add(game.arrows[22].hasModeAttached());

        // The Franklin award is given only when neither arrow took the shot, neither arrow has a
        // mode attached, and the playfield modifier did not start on this shot.
        if (!shotCheckList.Contains(true) && game.bbqMode.franklinState == 1 && pfMuxBreak == false)
        {
            //franklin shot, get the next franklin award
            franklinStory();
            game.bbqMode.franklinState = 0; 
            game.arrows[22].franklinOff();

        }


        game.callEvent("mode_right_loop"); //goes to generic shots and picked up by the skillshotmode

        return true;

    }//ends sw_right_loop

    //INLANE RETURN
    public void rightRamp1inlaneCheck()//called from pinballCONTROL
    {
        if (rightRamp1ToInlaneTimer < 299)
        {
            rightRamp1ToInlaneAverage = timerAccess("right_ramp1-rollover", rightRamp1ToInlaneTimer);
            rightRamp1ToInlaneTimer = 299;
        }
        pamPopsAt = (rightRamp1ToInlaneAverage / 2) + 10;//10 is the tuning, used for freezer bump
    }

    //RIGHT RAMP 2----FOUR SHOT COMBO SHOT SECTION---ADVANCE MODES SECTION
    public bool sw_right_ramp_2_active()
    {
        if (!game.trough.canDrain) { return true; }
        //combos
        bool comboReturn = combo_check(2);

        rightRamp2ToLeftLoopTimer = 0; //start the timer to check to see if the ball made it to the loop
        if (game.arrows[2].comboEnabled)
        {
            if (game.combos[2].check() == false)
            {
                game.combos[2].addArrow(11, 2.5f);
                game.combos[2].addArrow(12, 1.5f);
                game.combos[2].start(comboReturn, 2);
            }
        }//ends hurry up start action

        standardShotCheck(2);

        if(game.players[game.getCurrentPlayerIndex()].extra_ball_lit > 0)
        {
            game.machinemode.getExtraBall(true);
            return true;
        }

        // Leatherface and family advance on this ramp the same way as the left orbit pair: three
        // shots, or one with fast advance, queue the mode at 99.
        if (leatherfaceEnable == true && modeProgress == true && leatherfaceProgress < 99)
        {
            game.lightShows.swoosh4.play(2, false, null);
            lights.deadbarFlashRight(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                leatherfaceProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                leatherfaceProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            if (leatherfaceProgress >= 3)
            {
                leatherfaceProgress = 99;
                game.doorMode.addModeStart("subD_leatherface");
                game.display.videoSplash("leatherfaceProgress3", 100, 0, false, true);
            }
            else
            {
                switch (leatherfaceProgress)
                {
                    case 1:
                        game.display.videoSplash("leatherfaceProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("leatherfaceProgress2", 100, 0, false, true);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }

            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends leatherfaceEnable

        if (familyEnable == true && modeProgress == true && familyProgress < 99)
        {
            game.lightShows.swoosh4.play(2, false, null);
            lights.deadbarFlashRight(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                familyProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                familyProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            if (familyProgress >= 3)
            {
                familyProgress = 99;
                game.doorMode.addModeStart("subF_family");
                game.display.videoSplash("familyProgress3", 100, 0, false, true);
            }
            else
            {
                switch (familyProgress)
                {
                    case 1:
                        game.display.videoSplash("familyProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("familyProgress2", 100, 0, false, true);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }

            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends the progress
        game.callEvent("mode_right_ramp_2");
        return true;
    }//ends sw_right_ramp_2_active


    /// <summary>
    /// Right orbit. Mirrors the left orbit: a suppression is consumed, and a recent left orbit hit
    /// is a reverse pass that recalibrates and may start combo 1. A forward shot arms this side's
    /// timer, may open the VUK gate when orbitToVUK is set, and advances grave or woods chase while
    /// hook lock is off.
    /// </summary>
    public bool sw_right_orbit_active()
    {
        if (!game.trough.canDrain) { return true; }
        if (rightOrbitSuppress)
        {
            rightOrbitSuppress = false;
            return true;
        }
        //combos
        bool comboReturn = combo_check(3);
        if (leftOrbitTimer < (leftOrbitAverage + 15) == true)
        {
            if (game.trough.activeBalls == 1) //unsuppress here
            {
                if (leftOrbitSuppress == true)
                {
                    delaySystem.cancel_delayed("leftOrbitSuppressCLEAR", Name);
                    leftOrbitSuppress = false;
                }
            }
            leftOrbitAverage = timerAccess("orbit_left-right", leftOrbitTimer);
            leftOrbitTimer = 299; //reset so it can't be used backwards

            if (game.arrows[3].comboEnabled)
            {
                if (game.combos[1].check() == false)
                {
                    game.combos[1].addArrow(0, 3f);
                    game.combos[1].addArrow(1, 1f);
                    game.combos[1].addArrow(8, 2f);
                    game.combos[1].addArrow(9, 3f);
                    game.combos[1].start(comboReturn, 0);
                }
            }//ends the start of combo timer

            return true;
        }//ends the reverse shot check
        else
        {
            if (game.trough.activeBalls == 1)
            {
                rightOrbitSuppress = true;
                delaySystem.delay("rightOrbitSuppressCLEAR", Name, 2.0f, delegate () { rightOrbitSuppress = false; });
            }
        }

        rightOrbitTimer = 0; //default to not susceptible to reverse orbit - will allow player to hold the reverse out to not get double points

        // With orbitToVUK set, the hook lock diverter is held as loading for 2 seconds and the
        // gate opens when a VUK lock is enabled or hook lock is not paused. Otherwise the orbit
        // scores as an ordinary shot.
        if (orbitToVUK == true && !game.tiltmode.tilted)
        {
            //used so the VUK will light when the orbit rolls over, so it avoids things like double scoring for pam habitrail etc

            game.hookLockMode.diverterLoading = true;
            delaySystem.delay("orbitToVUKbuttonSuppress", Name, 2.0f, delegate () { game.hookLockMode.diverterLoading = false; });
            if (game.hookLockMode.lockRightVUKenabled == true)
            {
                game.hookLockMode.opengate(0.75, true);
            }
            else if (vukAllowTest == true)
            {
                if (game.hookLockMode.hookLockPaused == false)
                {
                    game.hookLockMode.opengate(0.75, true);
                }
                else standardShotCheck(3);
            }
            else if (game.hookLockMode.hookLockPaused == false)
            {
                game.hookLockMode.opengate(0.75, true);
            }
            else standardShotCheck(3);
        }
        else
        {
            standardShotCheck(3);
        }


        if (graveEnable == true && modeProgress == true && game.hookLockMode.hookLockEnable == false && graveProgress < 99)
        {
            game.lightShows.swoosh5.play(2, false, null);
            lights.deadbarFlashRight(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                graveProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                graveProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);

            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            if (graveProgress >= 3)
            {
                graveProgress = 99;
                game.doorMode.addModeStart("subA_grave");
                game.display.videoSplash("graveProgress3", 100, 0, false, true);
            }
            else
            {
                switch (graveProgress)
                {
                    case 1:
                        game.display.videoSplash("graveProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("graveProgress2", 100, 0, false, true);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }

            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends the progress

        if (woodsChaseEnable == true && modeProgress == true && game.hookLockMode.hookLockEnable == false && woodsChaseProgress < 99)
        {
            game.lightShows.swoosh5.play(2, false, null);
            lights.deadbarFlashRight(game.arrowYellow);
            int increment = 1;
            if (game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot)
            {
                woodsChaseProgress = 3;
                game.players[game.getCurrentPlayerIndex()].fastAdvanceOneShot = false;
                increment = 3;
            }
            else
            {
                woodsChaseProgress++;
            }

            game.eobmode.addModeProgressBonus(increment);
            
            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);
            if (woodsChaseProgress >= 3)
            {
                woodsChaseProgress = 99;
                game.doorMode.addModeStart("subC_woods");
                game.display.videoSplash("woodsProgress3", 100, 0, false, true);
            }
            else
            {
                switch (woodsChaseProgress)
                {
                    case 1:
                        game.display.videoSplash("woodsProgress1", 100, 0, false, true);
                        break;
                    case 2:
                        game.display.videoSplash("woodsProgress2", 100, 0, false, true);
                        break;
                    default:
                        break;
                }
                bgDisplayUpdate();
            }

            if (increment == 3) { game.display.splashTextChunky("FASTpinball", game.TCMyellow, game.TCMblack, 0f, 8, "FAST ADVANCE APPLIED", 640, 80, 4, 0, 1999, "center", -5); }
            update_lamps();
        }//ends the progress

        game.callEvent("mode_right_orbit");
        return true;
    }//ends sw_right orbit active

    /// <summary>
    /// Adds a delta to the running total and returns the mean plus 15. Deltas of 40 and 50 give 90
    /// / 2 = 45, so 60 is returned. The count is raised before dividing, so the divisor is never
    /// zero.
    /// </summary>
    public long orbitDeltas(int lastDelta)
    {
        orbitTimerCount += lastDelta; //generic counter
        orbitIterations++;
        long reportAccurate = orbitTimerCount / orbitIterations;
        game.display.Text("Orbits: " + orbitIterations + " Total time:" + orbitTimerCount + " Average: " + (reportAccurate)); //generic test
        return (15 + (reportAccurate));
    }

    /// <summary>
    /// Same as orbitDeltas for loops, but the slack added is 25.
    /// </summary>
    public long loopDeltas(int lastDelta)
    {
        loopTimerCount += lastDelta; //generic counter
        loopIterations++;
        long reportAccurate = loopTimerCount / loopIterations;
        game.display.Text("Loops: " + loopIterations + " Total time:" + loopTimerCount + " Average: " + (reportAccurate)); //generic test
        return (25 + (reportAccurate));
    }

    // MIDDLE ROW 4 TARGETS

    //supes to prevent multiple double hits
    int rearVUKpulseWindow = 0;
    int middleVUKpulseWindow = 0;
    /// <summary>
    /// When true, buildSallyValueEyeball still raises the value but shows no splash.
    /// </summary>
    public bool standupMaskSwitch = false;

    //what it looks like when you fire back into the upper lane
    public bool sw_back_right_VUK_active()
    {
        if (!game.trough.canDrain) { return true; }
        delaySystem.cancel_delayed("checkDiverterCountSeconds", "CountSeconds");

        //do nothing if we are still in the window where they won't get more points for hitting it
        if (rearVUKpulseWindow > 0) { game.display.Text("sw_back_right_VUK_active | window active: " + rearVUKpulseWindow); return true; }

        if (game.tiltmode.tilted == true)
        {
            game.display.Text("Right rear VUK ball TILT, EJECTING...");
            game.hookLockMode.moveIndexer(4, false);//if tilted pulse off regardless of lock state
            delaySystem.delay("kickoutRearRightVUKTILT", Name, .5f, delegate () { pulseRightRearVUK(); });
            game.countSeconds = true;
            return true;
        }

        if (back_right_VUK_disable == true)//custom disabled upper lane
        {
            game.countSeconds = true;
            return true;
        }
        standardShotCheck(20);
        if (game.logicMode.orbitToVUK)
        {
            game.hookLockMode.diverterLoading = false;//needed to release the diverter after a large delay
            game.logicMode.orbitToVUK = false;//auto off
        }

        if (game.hookLockMode.hookLockEnable && game.hookLockMode.hookLockPaused == false) //if hooklock is on, ignore the other rules
        {

            game.display.Text("Right rear VUK ball LOADED for HOOK LOCK LAUNCH");
            game.countSeconds = false;
            game.hookLockMode.back_right_VUK_active_hookLock();

        }
        else if (game.hookLockMode.lockRightVUKenabled && game.hookLockMode.lockRightVUKlocked == false)
        {
            game.display.Text("-----------------------------------------------------------Right rear VUK ball LOADED for VUK LOCK");
            game.hookLockMode.lockRightVUKlocked = true;
            game.callEvent("rightVUKfull");
            game.hookLockMode.disableVUKlock();
            game.countSeconds = true;
        }

        else
        {
            //destination is regular shot
            if(game.hookLockMode.lockRightVUKlocked == true) { return true; }
            else if (game.hookLockMode.indexerReady() == false)
            {
                game.hookLockMode.vukKickAfterIndexerMoveGENERIC = true;
            }
            else{ kickoutRearRightVUKgeneric();}
        }
        return true;
    }

    //called either by the same shot or by the indexer movement
    public void kickoutRearRightVUKgeneric()
    {
        delaySystem.delay("kickoutRearRightVUK", Name, 0.5f, delegate () { audioHelper.playSFX("right_VUK_kick", -1, false, 1f, 0.5f, 1f); pulseRightRearVUK(); });
    }

    /// <summary>
    /// Each pulse opens the 50-tick window, so a ball bouncing on the switch is not processed again
    /// until mode_tick checks it.
    /// </summary>
    public void pulseRightRearVUK()
    {     
        coilControl.coils["upper_PF_VUK"].pulse(-1);
        rearVUKpulseWindow = 50;
    }


    //RIGHT FROZEN PASS THROUGH

    public bool evt_freezePassThroughPam()
    {
        bool freezerPopsOnly = false;
        if (game.tiltmode.tilted || game.machinemode.bonusBallActive) { return false; }
        if (game.machinemode.bonusBallActive == true) { return true; }

        if (pamProgressEnable == true)
        {
            if (game.freezerMode.freezerMovingForAdvance == true)
            {
                pamProgress = pamProgress + 2;
                freezerPopsOnly = true;
                if (pamProgress > game.pamShotsToStart) { pamProgress = game.pamShotsToStart; } //stop it from going up 2 higher than it should
            }
            else
            {
                pamProgress++;
            }
            audioHelper.playSFX("woodsAdvance1_1", -1, false, 1f, 0.5f, 1f);

            if (pamProgress == game.pamShotsToStart)
            {
                pamProgressEnable = false;
                pamProgress = 99;
                game.display.videoSplash("pamAdvance", 100, 0, false, true);
                game.display.splashTextFlat("pamAdvanceReady", game.TCMblack, 0f, 20, "READY", 330, 525, 4, .5f, 1999, "center"); //covering the draw from the mode
                game.doorMode.addModeStart("subT_pam");
            }
            else
            {
                var scoreString = new System.Text.StringBuilder(pamProgress.ToString());
                scoreString.Append("/");
                scoreString.Append(game.pamShotsToStart.ToString());
                
                game.display.videoSplash("pamAdvance", 100, 0, false, true);
                game.display.splashTextFlat("doorModeAdvance", game.TCMblack, 0f, 26, scoreString.ToString(), 330, 525, 0, 0.25f, 1999, "center");
                game.doorMode.doorAdvanceAnimation(-334, false, 330, true);
                bgDisplayUpdate();
            }

            if (freezerPopsOnly == true) {game.display.splashTextChunky("doorDoubleProgressXXS", game.TCMyellow, game.TCMblack, 0f, 6, "DOUBLE PROGRESS", 950, 650, 4, 0, 1999, "center", -5); }
            update_lamps();
            game.freezerMode.freezerDoorSet(game.freezerPamOpen);

            // Before the mode is ready the door closes with one set of move values. The readying
            // shot closes it with zero for the first value and false for the last.
            if (pamProgress < 99) { game.freezerMode.freezerDoorMove(game.freezerPamClosed, 7, -50, true); }
            else { game.freezerMode.freezerDoorMove(game.freezerPamClosed, 0, -50, false); }
        }//ends pam progress
 
        return true; //hit and leave								
    }

    public bool evt_freezerMoveDone()
    {
        return true;
    }

    //PLAYFIELD MULTIPLIER
    public void startPlayfieldModifierHurryUp()
    {
        game.basegamemode.scoreState = basegameMode.scoreStates.modifier;
        game.tickerSoundPFmux = 0;
        game.playfieldMultiplierActive = true;
        game.playfieldMultiplierTimer = game.playfieldMultiplierTimerStart;
        game.playfieldMultiplier = 2;
        audioHelper.playSFX("pfMuxStart_SFX", -1, false, 1f, 0.5f, 1f);
        game.display.videoSplash("pfMuxStart", 100, 0, false, true);
        game.display.splashTextChunky("mux2", game.TCMoffwhite, game.TCMblack, 0f, 13, "PLAYFIELD MODIFIER", 640, 140, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("mux3", game.TCMoffwhite, game.TCMblack, 0f, 20, "+" + game.getPlayfieldMuxAsString(), 640, 340, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 340, 20, 100, "zoom", "chanStart"), "splash").setScaleTime(0.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 340, 4, 4, "shake", "chainEnd"), "splash");
        game.display.splashTextChunky("mux4", game.TCMoffwhite, game.TCMblack, 0f, 16, "ACTIVE", 640, 560, 2, 0, 1999, "center", -5);
        delaySystem.delay("pfMuxStart", Name, .5f, delegate () { startPFMHUupdateUnder(); });
        game.totalExtraMuxPoints = 0;//we're  going to record how many extra points they got
    }

    //MULTIPLIER
    public void startPFMHUupdateUnder()
    {
        switch (game.basegamemode.LCDstate)
        {
            //not exhaustive yet - just to fix breaking in mb
            case basegameMode.gameStates.standard: game.basegamemode.evt_update_display(); break;
            case basegameMode.gameStates.modeActive: game.callEvent("update_all_displays"); break;
        }

    }

    /// <summary>
    /// Returns the multiplier to 1, shows the extra points earned since the start, and refreshes
    /// the display half a second later.
    /// </summary>
    public void endPlayfieldModifierHurryUp()
    {
        game.basegamemode.scoreState = basegameMode.scoreStates.standard;
        game.playfieldMultiplierActive = false;
        game.playfieldMultiplierTimer = 0;
        game.playfieldMultiplier = 1;
        audioHelper.playSFX("pfMuxEnd_SFX", -1, false, 1f, 0.5f, 1f);
        game.display.videoSplash("pfMuxEnd", 100, 0, false, true);
        game.display.splashTextChunky("mux2", game.TCMoffwhite, game.TCMblack, 0f, 13, "PLAYFIELD MODIFIER", 640, 125, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("mux3", game.TCMoffwhite, game.TCMblack, 0f, 20, "OVER", 640, 315, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "mux3", "chunky", 640, 315, 4, 4, "shake", "single"), "splash");
        game.display.splashTextChunky("mux4", game.TCMyellow, game.TCMblack, 0f, 10, "EXTRA POINTS EARNED", 640, 505, 0, 0, 1999, "center", -5);
        game.display.splashTextChunky("mux5", game.TCMyellow, game.TCMblack, 0f, 10, game.convertScore(game.totalExtraMuxPoints), 640, 610, 5, 0, 1999, "center", -5);
        delaySystem.delay("pfMuxStart", Name, .5f, delegate () { startPFMHUupdateUnder(); });
    }

    //FRONT SCOOP SHORTCUTS
    public void frontScoopHoldState(bool onOrOff)
    {
        if (onOrOff)
        {
            frontScoopHold = true;
            frontScoopTimerCheck = 0;
            return;
        }
        else
        {
            frontScoopHold = false;
            return;
        }
    }

    //COMBO WINDOW TIME OUT
    public bool evt_combo_ready()
	{
        if(comboTimer == 0)
        {
            game.arrows[comboInsertArrow].modeSet(this, game.arrowColorJackpot, "pulsing", 1, false, false);
        }
        return true;
	}

	public bool evt_combo_made()
	{
        // Each combo counts toward the bonus ball; the one that reaches the target earns it.
        player.hurryUpMuxCount++;
        // The equality test means the bonus ball is earned once, when the count reaches the target
        // exactly.
        if (player.hurryUpMuxCount == player.hurryUpMuxTargetForBonusBall) { game.setCurrentPlayerHaveBonusBall(); }
        return true;
	}

	/// <summary>
	/// A combo timing out turns the insert off only when no chain timer is still counting.
	/// </summary>
	public bool evt_combo_timeout()
	{
        if(comboTimer == 0)
        {
            comboOff();
        }
        return true;
	}

	/// <summary>
	/// Converts seconds to ticks at 50 per second. The default adds the store window, so a 5-second
	/// setting plus 1 bought gives 300 ticks. An explicit time ignores the store window.
	/// </summary>
	public void setComboTimerDefault(int time = -1)
	{
        if (time == -1)
        {
            comboTimerStart = (game.comboSingleTimerStart + game.logicMode.modComboWindow) * 50;
            game.display.Text("Combo timer set to default: " + comboTimerStart);
        }
        else{
            comboTimerStart = time * 50;
            game.display.Text("Combo timer set to: " + comboTimerStart);
        }
        
    }

	//COMBO LOGIC
	public bool combo_check(int whichArrow)
	{
        // Only care about totals here

        int comboHit = game.arrows[whichArrow].comboCheck();
        if (comboHit == 99) { return false; }

        //arrow woke up, so you get the points there
        whichComboArrowLast = whichArrow;
        game.eobmode.addComboBonus(50000 * game.ball);
        setComboChainTimer(game.comboChainTimerStart);
        
        
        int scaleValue = 0; //max chain is 8
        comboChainCounter++; //as it counts up more will be available on the meter
        if(comboChainCounter > 8) // cap it
        {
            comboChainCounter = 8;
            scaleValue = 1000000;
        }

        comboLastBaseValue = game.arrows[whichArrow].comboPoints;
        // With 100,000 base points, the third chained combo pays 300,000. Once capped, each combo
        // pays 800,000 + 1,000,000 = 1,800,000.
        comboLastValue = (comboLastBaseValue * comboChainCounter) + scaleValue;//one million for initial value

        //magnetic killer plus pucks
        if (comboBarPointer == 17) //made the top
        {
            showComboBarSplash(true, 90, false);
        }
        else 
        { 
            comboBarPointer++;
            killerCombosTotal = killerCombosTotal + comboLastValue;
            killerCombosValue[comboBarPointer] = comboLastValue;
            pinAPI.blinkLight((byte)76, comboBarColors[comboBarPointer / 6], 1, 18, true); //flash the killer indicators
            killerLightShowTimer = 40;
            if (comboBarPointer == 17) //made the top
            {
                showComboBarSplash(true, 100, false);
                audioHelper.speechRange("super_shot_ready_", 5, false, false, false);
            }            
        }

        game.basegamemode.comboShowTimer = 0; //reset it so the "kill" shows
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));

        if (!game.arrows[whichArrow].modeUse && game.combomode.comboSFX) { audioHelper.playSFX("comboX" + comboChainCounter, -1, false, 1f, 0.5f, 1f); }

        game.combomode.showCombo(comboChainCounter, comboLastValue);//show the combo and the count
        game.combos[comboHit].end(true); //kill combo and let the hurry up thank the player
        game.addScore(comboLastValue);

        //PAINT!
        lights.deadbarBlink(game.arrowTeal); //want a teal flash
        update_lamps();
        game.callEvent("combo_made");
        return true;
    } //ends combo_check

    //DEAD END COMBOS
    public bool combo_deadend_check()
    {
        if (!deadendCombosEnabled) { return false; }
        if (countCombos() == 0) { return false; }

        killAllCombos();
        game.eobmode.addComboBonus(50000 * game.ball);
        setComboChainTimer(game.comboChainTimerStart);
        int scaleValue = 0;
        comboChainCounter++;
        if (comboChainCounter > 8) // cap it
        {
            comboChainCounter = 8;
            scaleValue = 1000000;
        }
        comboLastBaseValue = 70000;
        comboLastValue = (comboLastBaseValue * comboChainCounter) + scaleValue;
        if (comboBarPointer == 17) //made the top
        {
            showComboBarSplash(true, 90, false);
        }
        else
        {
            comboBarPointer++;
            killerCombosTotal = killerCombosTotal + comboLastValue;
            killerCombosValue[comboBarPointer] = comboLastValue;
            pinAPI.blinkLight((byte)76, comboBarColors[comboBarPointer / 6], 1, 18, true); //flash the killer indicators
            killerLightShowTimer = 40;
            if (comboBarPointer == 17) //made the top
            {
                showComboBarSplash(true, 100, false);
                audioHelper.speechRange("super_shot_ready_", 5, false, false, false);
            }
        }

        game.basegamemode.comboShowTimer = 0; //reset it so the "kill" shows
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
        audioHelper.playSFX("comboX" + comboChainCounter, -1, false, 1f, 0.5f, 1f);
        game.combomode.showCombo(comboChainCounter, comboLastValue);//show the combo and the count
        game.addScore(comboLastValue);

        update_lamps();
        game.callEvent("combo_made");
        return true;
    } //ends deadend combos

    //COMBO SETTINGS
    public void combo_settings(bool enable = false)
    {
        combo_settings(enable, enable);
    }

    public void combo_settings(bool splashTrue, bool lightTrue)
    {
        comboSplashEnable = splashTrue;
        comboLightEnable = lightTrue;
    }


    //COMBO CHAIN TIMER AND CHAIN LOSS
    public void setComboChainTimer(int theTime)
    {
        theTime = theTime + (modComboWindow * 2); //store extender is twice as efficient for chain extenders

        comboTimer = theTime * 50;
        comboSecondThird = comboTimer / 3;
        comboFirstThird = comboSecondThird * 2;
        game.arrows[comboInsertArrow].modeSet(this, game.arrowColorCombo, "blinking", 4, false, false);
        game.arrows[comboInsertArrow].modeTemp(game.arrowColorModeActive, "blinking", 1, 25);
    }

    /// <summary>
    /// Stops the chain timer and turns the insert off. End of ball erases the windmill display and
    /// other callers reset it.
    /// </summary>
    public void comboOff(bool forEndOfBall = false)
    {
        comboTimer = 0;
        game.arrows[comboInsertArrow].modeOff();
        if (forEndOfBall)
        {
            game.combomode.eraseWindmill();
        }
        else
        {
            game.combomode.resetWindmill();
        }
    }

    //KILLER COMBO METER
    public void drawComboBar(bool blinkIt, byte blinkSpeed)
    {
        pinAPI.led_disable(76, 18, true);
        pinAPI.led_disable(76, 18, false);
        for (byte x = 0; x < 18; x++)
        {
            if (killerCombosValue[x] > 0)
            {
                if (blinkIt)
                {
                    pinAPI.blinkLight((byte)(76 + x), comboBarColors[x / 6], blinkSpeed, 1, true);
                }
                else
                {
                    pinAPI.led_color((byte)(76 + x), comboBarColors[x / 6], 1, true);
                }

            }
        }
    }

    //CASHING OUT COMBOS
    public void comboCashIn(bool doSFX = false)
    {
        if (doSFX) { audioHelper.playSFX("combo_cashIn", -1, false, 1f, 0.5f, 1f); }
        int theScore = 0;
        for (byte x = 0; x < 18; x++)
        {
            if (killerCombosValue[x] > 0)
            {
                theScore = theScore + killerCombosValue[x];
                pinAPI.blinkLight((byte)(76 + x), game.combomode.comboColor, 1, 1, true);
            }
            killerCombosValue[x] = 0;
        }
        meterMux = 0;
        game.combomode.showCashedOutCombo(theScore);
        game.addScore(theScore);


        pinAPI.setGI(24, 255);
        delaySystem.delay("resetComboBar", Name, 1.0f, delegate () { resetComboMeter(); pinAPI.setGI(24, (byte)game.apronBrightness); suppressActionCashIn = false; });
        
    }

    /// <summary>
    /// Blinks the filled slots and resets the meter after a second. standardShotCheck pays the
    /// score itself.
    /// </summary>
    public void comboShotCashed()
    {
        for (byte x = 0; x < 18; x++)
        {
            if (killerCombosValue[x] > 0)
            {
                pinAPI.blinkLight((byte)(76 + x), game.combomode.comboColor, 1, 1, true);
            }
        }
        delaySystem.delay("resetComboBarXYZ", "masked", 1.0f, delegate () { resetComboMeter(); });
    }

    /// <summary>
    /// Shows the meter splash when the tier has changed, the meter is full, or it is forced. It
    /// draws a block for each filled slot from y 615 upward in 30-pixel steps, then the multiplier
    /// labels for tiers 1 to 3, with the current tier's label flashing.
    /// </summary>
    public void showComboBarSplash(bool showRegardless = false, int priority = 80, bool playSpeech = true)
    {
        int tempMux = checkComboBarPaintButtons();
        if ((tempMux != meterMux || comboBarPointer == 17) || showRegardless)
        {
            meterMux = tempMux;
            int priorityMux = 0;
            if (meterMux == 4) { priorityMux = 2; }
            else if (meterMux > 1)
            {
                if (playSpeech) audioHelper.speechRange("super_shot_ready_", 5, false, false, false);
            }
            if (game.display.videoSplash("combo_prompt_BG", priority, 0, false, true))
            {
                var theSprites = new string[] { "meter_block_red", "meter_block_yellow", "meter_block_white" };
                int yPos = 615;
                game.display.splashImage("meter_lines", 132, 360, -2, 0f, 0, 65535, priorityMux, "meter_lines");
                for (int x = 0; x < 18; x++)
                {
                    int whichSide = x / 6;
                    if (killerCombosValue[x] > 0)
                    {
                        int borderFlash = 0;
                        if (comboBarPointer == x)
                        {
                            borderFlash = 2;
                        }
                        game.display.splashImage(theSprites[whichSide], 113, yPos, -3, 0f, 0, 65535, borderFlash, "muxblock_" + x);
                    }
                    yPos = yPos - 30;
                }
                game.display.splashTextChunky("cash in prompt", game.TCMgreen, game.TCMblack, 0f, 9, "QUICK CASH IN", 640, 563, 0, 0, 1999, "center", -5);
                //draw the smaller call outs after the fact in case the meter line grows or shrinks
                int yPosS = 540;
                // Tier labels are drawn at y 540, 360 and 180 for tiers 1, 2 and 3.
                for (int x = 1; x < 4; x++)
                {
                    var scoreString = new System.Text.StringBuilder("");
                    int borderFlash = 0;
                    if (x == meterMux)
                    {
                        borderFlash = 2;
                    }
                    scoreString.Append(meterMuxLevel[x]);
                    scoreString.Append("X");
                    game.display.splashTextChunky("mux_" + x, meterColors[x], game.TCMblack, 0f, 7, scoreString.ToString(), 250, yPosS, borderFlash, 0f, 1999, "center", -5);
                    yPosS = yPosS - 180;
                }
                game.display.splashTextChunky("mux_prompt_button", meterColors[meterMux], game.TCMblack, 0f, 9, "NEXT SHOT " + meterMuxLevel[meterMux] + "X", 844, 323, 4, 0, 1999, "center", -5);
            }
        }
        game.basegamemode.updateComboBarMode0();
    } //ends combo meter

    /// <summary>
    /// Works out the meter tier from the pointer: slot / 6 + 1, with a full meter as tier 4.
    /// Pointer 7 gives tier 2, and 17 gives 4 instead of 3. It lights the buttons in that tier's
    /// colour at brightness tier × 10 + 5, or black while cash-in is off or a next-shot is pending.
    /// </summary>
    public int checkComboBarPaintButtons()
    {
        int tempMux;
        if (comboBarPointer > -1) { tempMux = (comboBarPointer /6) + 1; if (comboBarPointer == 17) { tempMux = 4; } } else { tempMux = 0; }
        byte brightPaint = (byte)(tempMux * 10); brightPaint += 5;
        if (actionCashInEnable && nextShotScores == false)
        {
            rgbMode.setFade("buttons", brightPaint, true, meterColors[tempMux], game.TCMblack);
        }
        else
        {
            rgbMode.setAll("buttons", game.TCMblack);
        }
        return tempMux;
    }
    //COMBO TIMEOUT
    public bool evt_comboEnded()//called to det if the last combo has closed
    {
        if (countCombos() == 0)//count combos
        {
            game.callEvent("combo_timeout");
        }
        return true;
    }

    /// <summary>
    /// Counts running combos among the four slots and stores the count in comboCount as well as
    /// returning it.
    /// </summary>
    public int countCombos()
    {
        comboCount = 0;
        for (int x = 0; x < 4; x++)
        {
            if (game.combos[x].check() == true)
            {
                comboCount++;
            }
        }
        return comboCount;
    } //ends countCombos

    //KILLER METER RESET
    public void resetComboMeter()
    {
        comboBarPointer = -1;
        pinAPI.led_disable(76, 18, true);
        pinAPI.led_disable(76, 18, false);
        for (int x = 0; x < 18; x++)
        {
            killerCombosValue[x] = 0;
        }
        meterMux = 0;
        killerCombosTotal = 0;
        game.basegamemode.comboShowTimer = 0; //reset it so the "kill" shows
        game.display.update_text("comboBar:", "COMBO BAR VALUE");
        game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
        killerLightShowTimer = 0;
        killerSlideXpos = 17;
        checkComboBarPaintButtons();
        game.basegamemode.updateComboBarMode0();
    }

    //DEFAULT COMBO TIMER SETTINGS
    public bool defaultComboTimers()
    {
        upRightComboTimeout = 290;
        upLeftComboTimeout = 220;
        lowRightComboTimeout = 290;
        lowLeftComboTimeout = 290;
        return true;
    }

    //END ALL COMBOS
    public void killAllCombos()
    {
        game.combos[0].end(false);
        game.combos[1].end(false);
        game.combos[2].end(false);
        game.combos[3].end(false);
    }

    //AWARD FREE COMBOS
    public void awardFreeCombos(int howMany)
    {
        for(int x = 0; x < howMany; x++)
        {
            if (comboBarPointer < 17) 
            {
                comboBarPointer++;
                killerCombosTotal = killerCombosTotal + 100000;
                killerCombosValue[comboBarPointer] = 100000;
            }
        }
        drawComboBar(false, 0);
        showComboBarSplash(true, 100, false);
    }

    //THE NEXT SHOT SCORES
    public void startNextShotScores()
    {
        nextShotScores = true;
        nextShotScoresTimer = 6;
        rgbMode.setAll("buttons", game.TCMblack);
        audioHelper.playSFX("double_tap", -1, false, 1f, 0.5f, 1f);
        audioHelper.suppressNextSFX = true;
        game.combomode.endSlice(false);
        game.combomode.startSlice(1000000);
        game.display.sliceImage("lower_slice", 640, 520, 0, 0f, 0, 65535, 0, null);
        meterMux = checkComboBarPaintButtons();
        game.display.sliceText(640, 620, 0f, -1, 14, "next_shot_X", "center", game.TCMblack, "NEXT SHOT " + meterMuxLevel[meterMux] + "X", "TCM_1", 0, 65535, false, false, false, 4);
        drawComboBar(true, 3);
        game.basegamemode.updateComboBarMode0Blink(3);
        tickTimer = 25; //set it earlier so it shows right away
    }

    /// <summary>
    /// Earlier next-shot start that also saves the countdown voice setting, which
    /// stopNextShotScoresOld restores.
    /// </summary>
    public void startNextShotScoresOld()
    {
        nextShotScores = true;
        nextShotScoresTimer = 6;
        audioHelper.playSFX("double_tap", -1, false, 1f, 0.5f, 1f);
        audioHelper.suppressNextSFX = true;
        audioHelper.countdownVoiceSelect("narrator");
        nextShotCountdownBackup = game.countdownVoiceEnable;
        game.combomode.endSlice(false);
        game.combomode.startSlice(325);
        game.display.sliceImage("lower_slice", 640, 520, 0, 0f, 0, 65535, 0, null);
        meterMux = checkComboBarPaintButtons();
        game.display.sliceText(340, 620, 0f, -1, 9, "next_shot_X", "center", game.TCMblack, "NEXT SCORE " + meterMuxLevel[meterMux] + "X", "TCM_1", 0, 65535, false, false, false, 5);
        game.display.sliceText(935, 620, 0f, -1, 14, "next_shot_X_timer", "center", game.TCMblack, "5", "TCM_1", 0, 65535, true, false, false, 4);
        drawComboBar(true, 3);
        game.basegamemode.updateComboBarMode0Blink(3);
        tickTimer = 25; //set it earlier so it shows right away
    }

    /// <summary>
    /// Clears the pending next-shot and lets sound effects play again.
    /// </summary>
    public void stopNextShotScores()
    {
        audioHelper.suppressNextSFX = false;
        nextShotScores = false;
        nextShotScoresTimer = 0;
    }

    public void stopNextShotScoresOld()
    {
        audioHelper.suppressNextSFX = false;
        nextShotScores = false;
        nextShotScoresTimer = 0;
        game.countdownVoiceEnable = nextShotCountdownBackup;
    }


    //SCORE MODE BEAT
    bool modeScoreWaitForVideo = false;
    string whichModeShow;
    long yourScoreShow;
    string lastLoserShow;
    long loserScoreShow;
    /// <summary>
    /// Shows the "new top mode score" splash at once if no splash video is playing. Otherwise it
    /// stores the values and waits for evt_splashVideoEnded. Only one is kept, so a second call
    /// before then replaces the first.
    /// </summary>
    public void scoreModeBeat(string whichMode, long yourScore, string lastLoser, long loserScore)
    {
        if(game.display.video_splash_get_current_name() == "off")
        {
            game.display.Text("IMMEDIATE MODE BEAT SCORE");
            scoreModeBeatVideo(whichMode, yourScore, lastLoser, loserScore);
        }
        else
        {
            whichModeShow = whichMode;
            yourScoreShow = yourScore;
            lastLoserShow = lastLoser;
            loserScoreShow = loserScore;
            modeScoreWaitForVideo = true;
        }
    }

    /// <summary>
    /// Plays a stored beat-score splash once, and only if no splash is running and the ball is in
    /// play. The pending flag is cleared either way.
    /// </summary>
    public bool evt_splashVideoEnded()
    {
        if(modeScoreWaitForVideo == false) { return true; }
        modeScoreWaitForVideo = false;
        if(game.display.video_splash_get_current_name() == "off" && game.trough.canDrain)
        {
            game.display.Text("DELAYED MODE BEAT SCORE");
            scoreModeBeatVideo(whichModeShow, yourScoreShow, lastLoserShow, loserScoreShow);
        }
        return true;
    }

    /// <summary>
    /// The setting is in seconds and mode_tick counts 50 ticks per second.
    /// </summary>
    public void scoreModeBeatVideo(string whichMode, long yourScore, string lastLoser, long loserScore)
    {
        game.display.videoSplash("statusBG", 100, 0, false, true);
        audioHelper.playSFX("newModeHighScore", -1, false, 1f, 0.5f, 1f);
        game.display.splashTextFlat("mode_nameX", game.TCMoffwhite, 0f, 12, whichMode, 640, 88, 0, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "mode_name", "flat", 640, 88, 4, 4, "shake", "single"), "splash");
        game.display.splashTextFlat("oldhigh1", game.TCMblack, 0f, 12, "NEW TOP MODE SCORE!", 640, 270, 4, 0, 1999, "center");
        game.display.splashTextFlat("oldhigh2", game.TCMblack, 0f, 14, game.convertScore(yourScore), 640, 405, 0, 0, 1999, "center");
        game.display.splashTextFlat("oldhigh3", game.TCMblack, 0f, 8, "PREVIOUS TOP", 640, 550, 0, 0, 1999, "center");
        game.display.splashTextFlat("oldhigh4", game.TCMblack, 0f, 8, lastLoser, 80, 635, 0, 0, 1999, "left");
        game.display.splashTextFlat("oldhigh5", game.TCMblack, 0f, 8, game.convertScore(loserScore), 1200, 635, 0, 0, 1999, "right");
        scoreBeatTimer = game.gameplay_settings.modeScoreBeatShowFor.value;
        scoreBeatTimer *= 50;
        coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);
    }


    /// <summary>
    /// Stops the splash only if it is still the status background, so a newer splash is not cut
    /// off.
    /// </summary>
    public void scoreModeBeatOff()
    {
        if (!game.trough.canDrain) { return; }
        if (game.display.video_splash_get_current_name() == "statusBG")
        {
            game.display.Text("SCORE MODE BEAT OFF");
            game.display.stopSplashVideo();
        }
    }

    //DOUBLE TAP AND NEXT SHOT LIT FEATURE
    public bool sw_right_select_active()
    {
        if(!game.trough.canDrain || !game.gameStarted || game.machinemode.gameEnded) { return true; }
        if (!nextShotScores)
        {
            if (rightDoubleTapTimer > 0)
            {
                if (comboBarPointer > -1)
                {
                    startNextShotScores();
                }
            }
            else
            {
                if (comboBarPointer > -1)
                {
                    rightDoubleTapTimer = 20;
                }
            }
        }

        // Rotate modes every time right flipper is pressed.
        if (featureAtScoop.Count > 1 && modeProgress == true)
        {
            int last = featureAtScoop.Count;
            string lastItem = featureAtScoop[last - 1];
            featureAtScoop.RemoveAt(last - 1);
            featureAtScoop.Insert(0, lastItem);
            updateFrontScoopInserts();
            if (game.doorMode.doorModeCount < 2) {
                game.showTotalsMode.showLeftFrontScoopPrompt(featureAtScoop[0]);
                audioHelper.playSFX("changeScoopDoes", -1, false, 1f, 0.5f, 1f);
            }
        }

        return true;
    }


    //BIG RED BUTTON!
    bool actionHeld = false;
    /// <summary>
    /// Action button. With a non-empty meter it cashes in, and cash-in stays blocked until
    /// comboCashIn's reset delay clears it. During an active game, holding for 3 seconds starts a
    /// manual ball search.
    /// </summary>
    public bool sw_actionButton_active()
    {
        if (!game.gameStarted || game.machinemode.gameEnded || !game.trough.canDrain) { return true; }
        if (!actionCashInEnable || suppressActionCashIn) { return true; }//fail basic conditions for cash out
        if (nextShotScores) { return true; }//handled by another
        if (comboBarPointer > -1)
        {
            suppressActionCashIn = true;
            comboCashIn(true);
        }
        if(game.machinemode.gameActive && !game.ballsearch.searchStarted)
        {
            actionHeld = true;
            game.display.Text("----------------ACTION HELD");
            //holding the button starts a manual ball search
            delaySystem.delay("actionHoldCheck", Name, 3.0f, delegate () { actionHoldCheck(); });
        }    
        return true;
    }

    /// <summary>
    /// The search starts only if the button is still held and no search has begun.
    /// </summary>
    public void actionHoldCheck()
    {
        if(actionHeld && game.machinemode.gameActive && !game.ballsearch.searchStarted)
        {
            game.ballsearch.externalManualSearchStart();
        }    
    }

    /// <summary>
    /// Releasing the button cancels the pending hold check.
    /// </summary>
    public bool sw_actionButton_inactive()
    {
        game.display.Text("----------------ACTION INACTIVE");
        if (actionHeld == true)
        {
            game.display.Text("--------------------------ACTION UNHELD");
            actionHeld = false;
            delaySystem.cancel_delayed("actionHoldCheck", Name);
        }
        return true;
    }

    //GRINDER TICKS

    public void grinderEnableTicks(int tickfreq)
    {
        grinderAdvanceEnable = true;
        grinderAdvanceActive = false;
        grinderAdvanceTicks = 0;
        grinderAdvanceTarget = tickfreq;
    }

    public void grinderDisableTicks()
    {
        grinderAdvanceEnable = false;
    }

    /// <summary>
    /// The ball is confirmed in the grinder: the diverter is released, grindDiverted is raised and
    /// the grinder starts (after any delay). Then the first grinder mode parked at 90, checked as
    /// gas station, gas chase, grandpa, starts and is set to 99. Only one starts per diversion.
    /// </summary>
    public void ballDivertedAction()
    {
        coilControl.coils["meat_grinder_divert"].disable();//if it's already active from the last part
        game.display.Text("GRINDER DIVERTED!");
        ballInGrinder = true;
        game.callEvent("grindDiverted");
        if (autoGrindEnable == true && isGrinding == false)
        {
            if(grinderStartDelay > 0)
            {
                delaySystem.delay("grinderStartDelay", Name, grinderStartDelay, delegate () { grinderStart();});
            }
            else
            {
                grinderStart();
            }  
        }
        if (modeProgress)
        {
            if (gasStationProgress == 90)
            {
                gasStationProgress = 99;
                game.add_mode(new gasStationMode(game), false);
                return;
            }
            if (gasChaseProgress == 90)
            {
                gasChaseProgress = 99;
                game.add_mode(new gasChaseMode(game), false);
                return;
            }
            if (grandpaProgress == 90)
            {
                grandpaProgress = 99;
                game.add_mode(new grandpaMode(game), false);
                return;
            }
        }

    }


    //RIGHT ORBIT GRINDER
    public void grinderStart()
    {
        isGrinding = true; update_lamps(); // light it up
        autoGrindEnable = false;
        grinderStaggerTicks = 0;
        grinderOn(grinderCurrentSpeed);
        if (grinderAdvanceEnable)
        {
            grinderAdvanceActive = true;
            grinderAdvanceTicks = 0;
        }
        game.callEvent("autoGrindStarted");
    }

    /// <summary>
    /// A gentle start keeps the run speed as the target and lets mode_tick ramp down from
    /// grinderMinStartPoint. Otherwise the servo gets the speed at once. Unless staggering,
    /// grinderOff is scheduled after the maximum grind time.
    /// </summary>
    public void grinderOn(int whatGrindSpeed)
    {
        if (grinderRamp)
        {
            grinderTargetSpeed = grinderCurrentSpeed; grinderRampSpeed = grinderMinStartPoint;
        }
        else
        {
            grinderCurrentSpeed = whatGrindSpeed;
            pinAPI.setServo(5, grinderCurrentSpeed);
        }
        if (grinderStagger == false) 
        {
            if (grinderSFXenable) audioHelper.playSFX("grindingLong", 7, false, 1f, 0.5f, 1f);
            delaySystem.delay("grinderOff", Name, game.grinderMaxGrindTimeSetting, delegate () { grinderOff(true); });
        }
    }

    /// <summary>
    /// Stops grinding. Auto-restart re-arms the diverter and auto-start. Otherwise stagger mode
    /// ends. With fade set, mode_tick slows the motor from the current speed. Otherwise the servo
    /// stops and the fade counter is set to the stop point so no fade runs.
    /// </summary>
    public void grinderOff(bool updateLamps = true)
    {
        ballInGrinder = false; isGrinding = false;
        if (autoGrindRestart == true) { grinderDiverterEnable = true; autoGrindEnable = true; }
        else
        {
            grinderStagger = false;
        }
        if (updateLamps) { update_lamps(); }
        if (grinderFade)
        {
            grinderFadeSpeed = grinderCurrentSpeed;
        }
        else
        {
            pinAPI.disableServo(5);
            grinderFadeSpeed = grinderStopPoint;
        }
    }

    /// <summary>
    /// Runs the motor at 10 to clear a ball that was not accepted. grinderDumping keeps mode_tick
    /// from starting another dump, and sw_grind_exit_active ends the dump when the ball comes out.
    /// </summary>
    public void dumpGrinder(bool disableOnExit = false)
    {
        grinderDumping = true; //suppresses most normal grinder actions
        disableGrinderAfterDump = disableOnExit;
        game.logicMode.grinderStagger = false;
        grinderRamp = false;
        game.logicMode.grinderOn(10); // have it go really slowly till it dumps the ball and the exit opto triggers
        game.display.Text("Grinder dumping...");
    }

    /// <summary>
    /// Gives up on a dump: the motor stops and the dumping flag clears so a later load can be
    /// handled again.
    /// </summary>
    public void dumpGrinderCheck()
    {
        game.display.Text("Grinder DUMP TIMEOUT");
        game.logicMode.grinderOff(false);
        game.logicMode.isGrinding = false;
        pinAPI.disableServo(5);
        game.logicMode.grinderDumping = false;
    }

    //TWO VARIABLE TARGET GRINDER

    public void grinderSpeedDefault() { grinderCurrentSpeed = grinderDefaultSpeed; }

    /// <summary>
    /// Arms the grinder for the next diversion. The run value is grinderMinStartPoint minus
    /// newSpeed, so 100 with newSpeed 40 gives 60. A default colour means the standard red. Lamps
    /// update so the grind insert pulses.
    /// </summary>
    public void grinderEnable(int newSpeed, bool rampUp = false, bool fadeOut = false, bool restartAfter = true, Color32 color = default, bool doSound = true)
    {
        if (color.Equals(default(Color32)))
        {
            grinderColor = grinderColorDefault;
        }
        else
        {
            grinderColor = color;
        }
        grinderSFXenable = doSound;
        grinderCurrentSpeed = grinderMinStartPoint - newSpeed;
        grinderRamp = rampUp;
        grinderFade = fadeOut;
        autoGrindRestart = restartAfter;
        grinderDiverterEnable = true; autoGrindEnable = true; isGrinding = false;ballEnteredGrinder = false; update_lamps();//turns true when diverted in, kick grinder when it hits button
    }

    /// <summary>
    /// Arms the grinder like grinderEnable, but the motor runs in on/off bursts from mode_tick.
    /// Ramp and fade are off, and an optional delay applies before the grinder starts.
    /// </summary>
    public void grinderEnableStagger(int newSpeed = 20, int staggerGapOn = 50, int staggerGapOff = 50, bool restartAfter = true, Color32 color = default, double grindDelay=0)
    {
        if (color.Equals(default(Color32))) { grinderColor = grinderColorDefault; }
        else { grinderColor = color; }
        grinderCurrentSpeed = grinderMinStartPoint - newSpeed;
        grinderRamp = false; grinderFade = false;
        autoGrindRestart = restartAfter; grinderDiverterEnable = true; autoGrindEnable = true; isGrinding = false;ballEnteredGrinder = false;
        grinderStartDelay = grindDelay;
        grinderStagger = true; grinderStaggerTargetOn = staggerGapOn; grinderStaggerTargetOff = staggerGapOff;
        grinderStaggerTicks = 0;
        update_lamps();//turns true when diverted in, kick grinder when it hits button
    }

    /// <summary>
    /// Disarms the grinder and any pending ramp request, and returns the run speed to the default.
    /// It does not stop a motor that is already running.
    /// </summary>
    public void grinderDisable(bool callUpdateLamps = true)
    {
        grinderDivertNextRamp = false; grinderSpeedDefault(); 
        grinderRamp = false; grinderFade = false; 
        grinderDiverterEnable = false; autoGrindEnable = false; 
        grinderStagger = false;
        

        if (callUpdateLamps) { update_lamps(); } else { pinAPI.led_disable("grind_lamp", 1, true); }
    }

    // NEW EJECT LOGIC AFTER A NON-ADVANCE OF A MODE
    public void grinderEject(int seconds = 8)
    {
        grinderEjecting = true;
        grinderEjectTimer = seconds * 50; // one timer action per frame
        if (grinderEjectTimer > 0) 
        {
            pinAPI.setServo(5, 10);
            if(grinderSFXenable) audioHelper.playSFX("grindingEject", 7, false, 1f, 0.5f, 1f);
        }
        else
        {
            pinAPI.setServo(5, 170);
            //no sound
        }
    }

    /// <summary>
    /// Ball left the grinder. This ends an eject cycle, stops the grind safety timer and grinds,
    /// ends a dump, and may disable the grinder as asked. grinderExitToScoop is always set so the
    /// front scoop sends this ball straight back.
    /// </summary>
    public bool sw_grind_exit_active()
    {
        if (grinderEjecting == true)
        {
            grinderEjecting = false; grinderEjectTimer = 0;
        }
        if (game.gameStarted)
        { 
            audioHelper.stopSFX(7);
            audioHelper.playSFX("grinder_exit_splat", -1, false, 1f, 0.5f, 1f);
        }

        //normal recall after sucessful advance
        if (isGrinding == true || ballInGrinder == true)
        {
            game.display.Text("GRINDER EXITED");
            delaySystem.cancel_delayed("grinderOff", Name);
            grinderOff(true);
            game.callEvent("grindExit");
            update_lamps();
        }

        if (grinderDumping == true) { isGrinding = false; pinAPI.disableServo(5); grinderDumping = false;game.display.Text("Grinder dump complete"); }
        if(disableGrinderAfterDump)
        { disableGrinderAfterDump = false; grinderDisable(true); }
        if (grinderAdvanceEnable)
        {
            grinderAdvanceActive = false;
            grinderAdvanceTicks = 0;
        }
        grinderExitToScoop = true;
        return true;
    }

    //OK TO USE THE SPEECH?
    public void modeEndSpeech(string theVoice, int theRange = -1)
    {
        if (game.scoring_enabled)
        {
            if (theRange == -1)
            {
                audioHelper.playVoice(theVoice, false, false);
            }
            else
            {
                audioHelper.speechRange(theVoice, theRange, false, false, false);
            }
        }
        else
        {
            if (game.players[game.getCurrentPlayer() - 1].extra_balls == 0)
            {
                if (theRange == -1)
                {
                    audioHelper.playVoice(theVoice, false, false);
                }
                else
                {
                    audioHelper.speechRange(theVoice, theRange, false, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Same condition as modeEndSpeech, returned without playing anything.
    /// </summary>
    public bool modeEndSpeechCheck()
    {
        bool toReturn = false;
        if (game.scoring_enabled) { toReturn = true; }
        else
        {
            if (game.players[game.getCurrentPlayer() - 1].extra_balls == 0)
            {
                toReturn = true;
            }
        }
        return toReturn;
    }

    //CHECK FOR WIZARD MODES
    public void checkForWizardModes()
    {
        int sallyTargetCount = sallyWins + 1; //chase highest wins
        if (pamWins >= sallyTargetCount && kirkWins >= sallyTargetCount && jerryWins >= sallyTargetCount && franklinWins >= sallyTargetCount)
        {
            if (game.doorMode.addModeStart("subY_sally"))
                game.showTotalsMode.addNextLit("SALLY ESCAPE", "sally_thumb", "sallyModeStartPrompt");
        }

    }

    //CHARACTER SELECT HANDLING
    public bool unpauseSelection()
    {
        scoopSelectionPaused = false;
        update_lamps();
        return true;
    }

    public bool pauseSelection()
    {
        scoopSelectionPaused = true;
        update_lamps();
        return true;
    }

    //<<<<MODE STATUS LAMP CONTROL FEATURES>>>>
    //MODE PROGRESS OFF TO ALLOW BASE GAME MODE
    public bool progressDisable()//turn off mode progress, so mode is impossible to start unless shortcut made
    {
        game.display.Text("________________________Mode progress: DISABLED");
        grinderDisable(true);
        modeProgress = false;
        if (game.doorMode.doorModeStartEnable) { game.doorMode.doorModeStartEnable = false; } //kill the shortcuts if they are available
        if (doorFrenzyAdvanceEnableBall) { doorFrenzyAdvanceEnableBall = false; }
        update_lamps();
        return true;
    }

    //MODE PROGRESS ON TO TURN GAME BACK ON
    public bool progressEnable()
    {
        game.statusmode.clearInfoScreens();//clean up the score modifier glitches
        game.basegamemode.changeScoreModifier(" "); // need to change state since mode being added on top
        game.doorMode.leatherfaceStartCalibrate(); // for grinder interop
        if (game.tiltmode.tilted) { return true; }
        game.doorMode.doorScoopAutoKick = true; // all main base game modes get auto door kick

        //trapped in mb exit from grinder
        if (game.trough.activeBalls > 1)
        {
            game.display.Text("Mode exited with stacked MB active, starting STANDALONE HOOK MB");
            game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
            delaySystem.cancel_delayed("resumeMode0Music", Name);
            game.callEvent("standalone_upgrade");
            return false;
        }
        game.display.Text("________________________Mode progress: ENABLED");

        game.hookLockMode.hookLockPaused = false;
            //AUTO TURN ON FIRST ITEM
            modeProgress = true;
            characterSelectLit = true;
            addScoopFeature("CHARACTER");
            //check if door mode and frenzy are enabled
            checkDoorAndFrenzyMode();
            spinnerSoundEnable = true;

            rgbKitMode0();
            if (!game.trough.ballDrained)
            {
                game.logicMode.apronGI(true);
                lights.deadbarFadeTo(game.arrowWhite, 2d);//pc screen
                game.logicMode.setModeColor(game.arrowWhite, false);
                lights.apronFadeTo(game.arrowWhite, 2d);
            }
        update_lamps();
        checkGrinderEnable(); //do this at the end to be safe - it will add the grinder ejec logic if on

        if (game.getSwitchState("left_middle_scoop") == 1)
        {
            game.display.Text("POSTMODE EJECT: left_middle_scoop");
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
        }
        if (game.getSwitchState("rear_door_scoop") == 1)
        {
            game.display.Text("POSTMODE EJECT: rear_door_scoop");
            coilControl.coils["rear_door_scoop"].pulse(-1);
        }
        if (game.getSwitchState("left_front_scoop") == 1)
        {
            game.display.Text("POSTMODE EJECT: left_front_scoop");
            coilControl.coils["left_front_scoop"].pulse(-1);
        }
        if (game.getSwitchState("right_trap_ball") == 1)
        {
            game.display.Text("POSTMODE EJECT: right_trap_ball");
            game.freezerMode.freezer_post_down(1);
        }
        // A diverter_down switch reading open means the diverter is not down, so the gate is
        // opened to release it.
        if (game.getSwitchState("diverter_down") == 0)
        {
            game.display.Text("POSTMODE EJECT: diverter_down");
            game.hookLockMode.opengate(1);
        }
        return true;
    }

    //DUMMY PROGRESS FOR GASSING AND OTHER TRICKS
    public void progressEnableRGBonly()
    {
        if (!game.trough.ballDrained)
        {
            game.logicMode.apronGI(true);
            lights.deadbarFadeTo(game.arrowWhite, 2d);//pc screen
            game.logicMode.setModeColor(game.arrowWhite, false);
            lights.apronFadeTo(game.arrowWhite, 2d);
        }
    }

    //RGP KIT
    public void rgbKitMode0()
    {
        rgbMode.setAll("topper", game.TCMred); rgbMode.setAll("speakers", game.TCMred);
        game.logicMode.checkComboBarPaintButtons();
    }

    public bool checkProgressState()
    {
        return modeProgress;
    }
    //MODE STATUS UPDATE
    public void checkGrinderEnable()
    {       
        if (gasStationEnable == true && gasStationProgress == 2) { grinderEnable(40, true, true, false); }//fixed power
        if (gasChaseEnable == true && gasChaseProgress == 2) { grinderEnable(40, true, true, false); }//fixed power
        if (grandpaEnable == true && grandpaProgress == 2) { grinderEnable(40, true, true, false); }//fixed power
    }


//  FRANKLIN STORY MODE COUNT AND POINTS
    public void franklinStory()
    {
        if (player.franklinStoryComplete) { return; }

        game.display.videoSplash("franklin_prog_" + player.franklinProgress, 100, 0f, false, true);
        audioHelper.playVoice("franklin_prog_" + player.franklinProgress, true, true);
        game.display.splashImage("franklin_FG", 640, 639, -5, 0f, 0, 65535, 0);
        game.display.splashImage("franklin_BG", 640, 639, -3, 0f, 0, 65535, 0);

        UnityEngine.GameObject thisSprite = game.display.splashImage("franklin_black", 1227, 607, -4, 0f, 0, 65535, 0);
        player.franklinProgress++;
        float blackScale = ((float)player.franklinProgress / 20);
        blackScale = 1f - blackScale;
        thisSprite.transform.localScale = new UnityEngine.Vector3(blackScale, 1f, 1f);

        player.franklinJackpotBase += 50000;
        if (player.franklinProgress == 20)
        {
            game.lightShows.franklinBBQgetLast.play(2, false, null);
            player.franklinStoryComplete = true;
            game.display.splashTextChunky("franklin_text0", game.TCMlightBlue, game.TCMblack, 0f, 7, "NEXT FRANKLIN MODE TRIPLE SCORING", 640, 63, 4, 0, 1999, "center", -5);
            game.display.splashTextChunky("franklin_text1", game.TCMoffwhite, game.TCMblack, 0f, 9, "STORY COMPLETE", 640, 420, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("franklin_text2", game.TCMoffwhite, game.TCMblack, 0f, 12, game.convertScore(player.franklinBonus), 640, 529, 4, 0, 1999, "center", -5);
            game.addScore(player.franklinBonus);
        }
        else
        {
            game.lightShows.franklinBBQget.play(2, false, null);
            game.display.splashTextChunky("franklin_text0", game.TCMoffwhite, game.TCMblack, 0f, 5, "FRANKLIN'S STORY", 52, 565, 0, 0, 1999, "left", -5);
            game.display.splashTextChunky("franklin_text1", game.TCMoffwhite, game.TCMblack, 0f, 5, "FRANKLIN JACKPOT", 1050, 404, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("franklin_text2", game.TCMoffwhite, game.TCMblack, 0f, 5, game.convertScore(player.franklinJackpotBase), 1050, 456, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("franklin_text3", game.TCMoffwhite, game.TCMblack, 0f, 5, "COMPLETION VALUE", 1050, 513, 0, 0, 1999, "center", -5);
            game.display.splashTextChunky("franklin_text4", game.TCMoffwhite, game.TCMblack, 0f, 5, game.convertScore(player.franklinBonus), 1050, 565, 0, 0, 1999, "center", -5);
        }
    }

    //LAMP UPDATE
    public override bool update_lamps()
    {
        game.display.Text("-------------logicMode.update_lamps() -----CALLED!!!!!!!!!!");
        if (!game.gameStarted)
        {
            game.display.Text("WARNING: Tried to call update_lamps() during attract mode");
            return true;
        }
        if (!game.machinemode.gameActive) { return true; }
        bool topIsFlashing = false; // used to check whether the extra ball light is on

        //BASE PLAY LOGIC TO RETURN EARLY
        if (disableInsertPaint) { return true; }
        if (game.machinemode.bonusBallActive) { return true; }

        //EXTRA BALL
        if (game.players[game.getCurrentPlayer() - 1].extra_ball_lit > 0)
        {
            pinAPI.blinkLight("extra_ball", game.arrowColorModeActive, 2, 1, true);
            topIsFlashing = true;
        }
        else
        {
            pinAPI.led_disable("extra_ball", 1, true);
        }

        //TOP FEATURES - MELDED FEATURES//
        game.hookLockMode.update_lamps();

        //TOP FEATURES - EXTRA POINTS FOR OTHER INDICATORS
        if (playfieldModifierShotLit) { game.arrows[22].rainbowOn(); } else { game.arrows[22].rainbowOff(); }

        //TOP FEATURES - FRANKLIN IN MB
        if(game.machinemode.bonusBallActive == true)
        {
            if(game.bbqMode.franklinState == 1) { game.arrows[22].franklinOn(); } else { game.arrows[22].franklinOff(); }
        }
        else
        { game.arrows[22].franklinOff();}
        

        //MODE PROGRESS INDICATORS

        //DUMMY LEFT OUTLANE INSERT
        if (!game.doorMode.doorModeStartEnable && modeProgress)
        {
            if (doorFrenzyAdvanceEnableBall)
            {
                if (doorFrenzyProgress == doorFrenzyWinMux + 2) { pinAPI.pulseLight("door_arrow", game.arrowColorModeActive, 1, true); }
                if (doorFrenzyProgress == doorFrenzyWinMux + 1) { pinAPI.pulseLight("door_arrow", game.arrowColorProgress2, 1, true); }
                if (doorFrenzyProgress < doorFrenzyWinMux + 1) { pinAPI.pulseLight("door_arrow", game.arrowColorProgress1, 1, true); }
            }
            else { pinAPI.led_disable("door_arrow", 1, true); }
        }

        //GRINDER
        if (autoGrindEnable == true && grinderDiverterEnable == true)
        {
            if (isGrinding)
            {
                pinAPI.led_color("grind_lamp", grinderColor, 1, true);
            }
            else
            {
                pinAPI.pulseLight("grind_lamp", grinderColor, 2, true);
            }
        }
        else
        {
            pinAPI.led_disable("grind_lamp", 1, true);
        }

        //FRONT - SCOOP
        if(!game.bbqMode.skillShotActive) { updateFrontScoopInserts(); }        

        //LEFT ORBIT- MODE PROGRESSION NOT USING EVENT CALLS
        updateLeftOrbitInserts();

        //MIDDLE ROW - INDICATORS NOT USING EVENT CALLS
        pinAPI.led_disable("gas_station", 1, true);//needed because when the state changes to 90 it kills the light
        drawInsertProgress("gas_station", gasStationEnable, gasStationProgress, false, false, false, gasStationWins);
        drawInsertProgressBlue("gas_station", gasChaseEnable, gasChaseProgress, false, false, gasChaseWins);
        drawInsertProgress("grandpa", grandpaEnable, grandpaProgress, false, false, true, grandpaWins);

        //RIGHT RAMP
        drawInsertProgress("right_ramp_2_leatherface", leatherfaceEnable, leatherfaceProgress, topIsFlashing, false, true, leatherfaceWins);
        drawInsertProgress("the_family", familyEnable, familyProgress, false, false, true, familyWins);
        drawInsertProgress("right_orbit_grave", graveEnable, graveProgress, false, false, true, graveWins);
        drawInsertProgress("right_woods_chase", woodsChaseEnable, woodsChaseProgress, false, false, true, woodsChaseWins);

        //DARK TOWER WIZARD INDICATORS
        switch (jerryActive)
        {
            case 0:
                if (jerryWins > 0)
                {
                    pinAPI.led_color("jerry_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("jerry_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("jerry_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("jerry_wizard", game.arrowColorModeActive, 1, true);
                break;
        }
        switch (kirkActive)
        {
            case 0:
                if (kirkWins > 0)
                {
                    pinAPI.led_color("kirk_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("kirk_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("kirk_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("kirk_wizard", game.arrowColorModeActive, 1, true);
                break;
        }
        switch (pamActive)
        {
            case 0:
                if (pamWins > 0)
                {
                    pinAPI.led_color("pam_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("pam_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("pam_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("pam_wizard", game.arrowColorModeActive, 1, true);
                break;
        }
        switch (franklinActive)
        {
            case 0:
                if (franklinWins > 0)
                {
                    pinAPI.led_color("franklin_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("franklin_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("franklin_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("franklin_wizard", game.arrowColorModeActive, 1, true);
                break;
        }
        switch (sallyActive)
        {
            case 0:
                if (sallyWins > 0)
                {
                    pinAPI.led_color("sally_wizard", game.arrowColorModeActive, 1, true);
                }
                else
                {
                    pinAPI.led_disable("sally_wizard", 1, true);
                }
                break;
            case 1:
                pinAPI.blinkLight("sally_wizard", game.arrowColorModeActive, 4, 1, true);
                break;
            case 2:
                pinAPI.pulseLight("sally_wizard", game.arrowColorModeActive, 1, true);
                break;
        }
        return true;
    }//ends update_lamps

    /// <summary>
    /// Lights the scoop features. The one at the front of the list blinks, and lit ones further
    /// back are dimmed. While selection is paused all lit ones are dimmed. An empty list turns all
    /// three off.
    /// </summary>
    public void updateFrontScoopInserts()
    {
        if (featureAtScoop.Count == 0) // no (active) modes to start
        {
            pinAPI.led_disable("shop_light", 1, true);
            pinAPI.led_disable("mystery_scoop", 1, true);
            pinAPI.led_disable("charSelect", 1, true);
            return;
        }
        else
        {
            //store
            switch (storeIsLit)
            {
                case 0:
                    { pinAPI.led_disable("shop_light", 1, true); } break;
                case 1:
                    {
                        if (!scoopSelectionPaused)
                        {
                            if (featureAtScoop[0] == "STORE")
                            {
                                pinAPI.blinkLight("shop_light", game.arrowColorModeActive, 4, 1, true);

                            }
                            else
                            {
                                dimModeProgress("shop_light", game.arrowColorModeActive);
                            }
                        }
                        else { dimModeProgress("shop_light", game.arrowColorModeActive); }
                    }
                    break;//lit but not attract
                case 99:
                    { pinAPI.led_color("shop_light", game.arrowColorModeActive, 1, true); } break;//manually lit
            }//ends store
            if (characterSelectLit)
            {
                if (!scoopSelectionPaused)
                {
                    if (featureAtScoop[0] == "CHARACTER")
                    {
                        pinAPI.blinkLight("charSelect", game.arrowColorModeActive, 4, 1, true);
                    }                              
                    else
                    {
                        dimModeProgress("charSelect", game.arrowColorModeActive);
                    }
                }
                else { dimModeProgress("charSelect", game.arrowColorModeActive); }
            }
            else
            {
                pinAPI.led_disable("charSelect", 1, true);
            }//ends charaster select
            if (game.rolloverMode.mysteryLit)
            {
                if (!scoopSelectionPaused)
                {
                    if (featureAtScoop[0] == "MYSTERY")
                    {
                        pinAPI.blinkLight("mystery_scoop", game.arrowColorModeActive, 4, 1, true);
                    }                      
                    else
                    {
                        dimModeProgress("mystery_scoop", game.arrowColorModeActive);
                    }
                }
                else { dimModeProgress("mystery_scoop", game.arrowColorModeActive); }
            }
            else
            {
                pinAPI.led_disable("mystery_scoop", 1, true);
            }
        }////ends the end if featureescoop.count == 0
    }

    //MASKED BY THE MIDDLE SCOOP EJECT
    public void updateLeftOrbitInserts()
    {
        if (!middleLeftScoopEject)
        {
            drawInsertProgress("hitchhiker", hitchhikerEnable, hitchhikerProgress, false, false, true, hitchhikerWins);
            drawInsertProgress("the_cook", theCookEnable, theCookProgress, false, false, true, theCookWins);
            drawInsertProgress("super_spinner", superSpinner, 2, false, false, true, 0);
            if (!superSpinnerMask)
            {
                if (superSpinner) { pinAPI.blinkLight("super_spinner", game.arrowOrange, 1, 1, true); }
                else { pinAPI.led_disable("super_spinner", 1, true); }
            }

        }

    }//ends left orbit update


    //BASE SCREEN UPDATER
    public void bgDisplayUpdate()
    {
        if (game.basegamemode.LCDstate == basegameMode.gameStates.standard)
        {
            delaySystem.delay("updateInBackground", Name, .25, delegate() { game.basegamemode.evt_update_display(); });
        }
    }

    //INSERT PROGRESS DRAWERS
    public void drawInsertProgress(string whatLight, bool whatEnable, int whatProgress, bool isAdvanceOverridden0 = false, bool isAdvanceOverridden1 = false, bool eraseIfNone = true, int wins = 0)
    {
        if (whatEnable)//if the state is enabled
        {
            if (!modeProgress || isAdvanceOverridden0 == true || isAdvanceOverridden1 == true) //if not in active mode progress then dim the existing colors
            {
                switch (whatProgress)
                {
                    case 0: dimModeProgress(whatLight, game.arrowColorProgress1); break;
                    case 1: dimModeProgress(whatLight, game.arrowColorProgress2); break;
                    case 2: dimModeProgress(whatLight, game.arrowColorModeActive); break;
                    case 90: dimModeProgress(whatLight, game.arrowColorModeActive); break;
                    case 3: dimModeProgress(whatLight, game.arrowColorModeActive); break;//lit but not started
                    case 99: dimModeProgress(whatLight, game.arrowColorModeActive); break;//completed and waiting for shortcut start
                    default: break;
                }
            }
            else
            {
                switch (whatProgress)
                {
                    case 0: pinAPI.pulseLight(whatLight, game.arrowColorProgress1, 1, true); break;
                    case 1: pinAPI.pulseLight(whatLight, game.arrowColorProgress2, 1, true); break;
                    case 2: pinAPI.pulseLight(whatLight, game.arrowColorModeActive, 1, true); break;
                    case 90: pinAPI.pulseLight(whatLight, game.arrowColorModeActive, 1, true); break;
                    case 3: pinAPI.led_color(whatLight, game.arrowColorModeActive, 1, true); break;//lit but not started
                    case 99: pinAPI.led_color(whatLight, game.arrowColorModeActive, 1, true); break;//completed and waiting for shortcut start
                    default: break;
                }
            }
        }
        else
        {
            if (whatProgress == 99) //show them when they're ready to go
            {
                pinAPI.led_color(whatLight, game.arrowColorModeActive, 1, true);
            }
            else
            {
                if (wins > 0)
                {
                    pinAPI.led_color(whatLight, game.getDimmedColor(game.arrowColorModeActive, 0.3f), 1, true);
                }
                else
                {
                    if (eraseIfNone)
                    {
                        pinAPI.led_disable(whatLight, 1, true); 
                    }
                }
            }
        }
    }//ends drawInsertProgress
    /// <summary>
    /// Same rules as drawInsertProgress with three shades of blue for the shared insert. A disabled
    /// mode with wins uses the normal dimmed active colour.
    /// </summary>
    public void drawInsertProgressBlue(string whatLight, bool whatEnable, int whatProgress, bool isAdvanceOverridden = false, bool eraseIfNone = true, int wins = 0)
    {
        if (whatEnable)//if the state is enabled
        {
            if (!modeProgress || isAdvanceOverridden == true) //if not in active mode progress then dim the existing colors
            {
                switch (whatProgress)
                {
                    case 0: dimModeProgress(whatLight, new Color32(0, 0, 200, 255)); break;
                    case 1: dimModeProgress(whatLight, new Color32(20, 20, 255, 255)); break;
                    case 2: dimModeProgress(whatLight, new Color32(60, 60, 255, 255)); break;
                    case 90: dimModeProgress(whatLight, new Color32(60, 60, 255, 255)); break;
                    case 3: dimModeProgress(whatLight, new Color32(60, 60, 255, 255)); break;//lit but not started
                    case 99: dimModeProgress(whatLight, new Color32(60, 60, 255, 255)); break;//completed and waiting for shortcut start
                    default: break;
                }
            }
            else
            {
                switch (whatProgress)
                {
                    case 0: pinAPI.pulseLight(whatLight, new Color32(0, 0, 200, 255), 1, true); break;
                    case 1: pinAPI.pulseLight(whatLight, new Color32(20, 20, 255, 255), 1, true); break;
                    case 2: pinAPI.pulseLight(whatLight, new Color32(60, 60, 255, 255), 1, true); break;
                    case 90: pinAPI.pulseLight(whatLight, new Color32(60, 60, 255, 255), 1, true); break;
                    case 3: pinAPI.led_color(whatLight, new Color32(60, 60, 255, 255), 1, true); break;//lit but not started
                    case 99: pinAPI.led_color(whatLight, new Color32(60, 60, 255, 255), 1, true); break;//completed and waiting for shortcut start
                    default: break;
                }
            }
        }
        else
        {
            if (whatProgress == 99) //show them when they're ready to go
            {
                pinAPI.led_color(whatLight, new Color32(60, 60, 255, 255), 1, true);
            }
            else
            {
                if (wins > 0)
                {
                    pinAPI.led_color(whatLight, game.getDimmedColor(game.arrowColorModeActive, 0.3f), 1, true);
                }
                else
                {
                    if (eraseIfNone)
                    {
                        pinAPI.led_disable(whatLight, 1, true);
                    }
                }
            }
        }
    }//ends drawInsertProgressBlue


    //DIM COLORS
    public Color32 dimColor(Color32 theColorToDim, byte theDivisor)
    {
        theColorToDim.r = (byte)(theColorToDim.r / theDivisor);
        theColorToDim.g = (byte)(theColorToDim.g / theDivisor);
        theColorToDim.b = (byte)(theColorToDim.b / theDivisor);
        return theColorToDim;
    }
    public void dimModeProgress(byte whatLight, Color32 theColorToDim, byte theDivisor)
    {
        theColorToDim.r = (byte)(theColorToDim.r / theDivisor);
        theColorToDim.g = (byte)(theColorToDim.g / theDivisor);
        theColorToDim.b = (byte)(theColorToDim.b / theDivisor);

        pinAPI.led_color(whatLight, theColorToDim, 1, true);
    }
    /// <summary>
    /// Fixed one-seventh brightness used for dimmed inserts throughout this class.
    /// </summary>
    public void dimModeProgress(string whatLight, Color32 theColorToDim)
    {
        theColorToDim.r = (byte)(theColorToDim.r / 7);
        theColorToDim.g = (byte)(theColorToDim.g / 7);
        theColorToDim.b = (byte)(theColorToDim.b / 7);
        pinAPI.led_color(whatLight, theColorToDim, 1, true);
    }

    //THIS WILL THE RESUME GAME CALLS
    public bool evt_resume_game()
    {
        if(modeProgress){
            game.basegamemode.evt_update_display();
        }
        if (isGrinding) {
            grinderOn(grinderCurrentSpeed); //restart the grinder
        }
        return true;
    }


    //shutdown and lightshows

    public void shutdown_start(string video = null)
    {
        //shut down the sound and let the Overlay fade while everything comes down
        if(video != null) { game.display.videoSplash(video, 100, 0, false, true); }
        audioHelper.fadeAmbienceChannelOut(1f);
        audioHelper.fadeMusicChannelOut(1f);
        game.doorMode.leatherfaceShowTurnStart(-30);
        //give 1s for paint
        apronGI(false);
        lights.apronOff();
        rgbMode.setAll("topper", game.TCMblack);
        audioHelper.playSFX("shutdown_1", -1, false, 1f, 0.5f, 1f);
        delaySystem.delay("shutdown_2", Name, 1f, delegate () { shutdown_2(); });
        game.tiltmode.setTiltSuppress(true);
    }

    public void shutdown_2()
    {
        
        giBinaryControl(false);
        rgbMode.setAll("buttons", game.TCMblack);
        audioHelper.playSFX("shutdown_1", -1, false, 1f, 0.5f, 1f);
        backglass(false);
        delaySystem.delay("shutdown_3", Name, 1f, delegate () { shutdown_3(); });
        game.callEvent("shutdown_2");
    }

    public void shutdown_3()
    {
        lightShowManager.stop_all(); //shut off everything, and then display the completion
        pinAPI.led_disable(0, 101, true);
        pinAPI.led_disable(0, 101, false);
        //let everything go out
        lights.deadbarOff();
        rgbMode.setAll("speakers", game.TCMblack);
        game.display.videoSplash("blackVideo", 100, 0, false, true);
        audioHelper.playSFX("shutdown_1", -1, false, 1f, 0.5f, 1f);
        delaySystem.delay("shutdown_done", Name, 1f, delegate () { shutdown_done(); });
        game.callEvent("shutdown_3");
    }

    public void shutdown_done()
    {
        game.callEvent("shutdown_complete");
    }

    //APRON FLASH AS THE PRIMARY GI EFFECT

    public void apronGI(bool state)
    {
        if (state)
        {
            pinAPI.setGI(24, (byte)game.apronBrightness);
        }
        else
        {
            pinAPI.setGI(24, 0);
        }
    }

    /// <summary>
    /// Flashes the apron 127 above its set brightness (capped at 255) and lets mode_tick fade it
    /// back. At brightness 100 over 0.5 s: 227 down to 100 in 25 ticks at 5 per tick. Time is
    /// clamped to 0.05–3 s, and a flash already running is not restarted.
    /// </summary>
    public void apronFlash(double time = 0.5, bool dupeToRGB = true)
    {
        if (apronFlashActive) { return; }  // Can't flash while already flashing      


        if (game.apronBrightness <= 0)//if the BASELINE IS OFF WTF?
        {
            pinAPI.setGI(24, 0);
            return;
        }

        if (time <= 0) { time = 0.05; } //ignore the error from time = 0;
        if (time > 3) { time = 3; }
        apronFlashActive = true;
        int flashBrightness = 127; //50% up
        apronFlashValue = game.apronBrightness + flashBrightness;
        if (apronFlashValue > 255) { apronFlashValue = 255; }
        apronFlashTarget = game.apronBrightness;

        //seconds to fade - handled in logic mode
        int ticksNeeded = (int)(time * 50); // turn seconds into ticks
        if (ticksNeeded < 1) { ticksNeeded = 1; }
        flashDecPerTick = (apronFlashValue - apronFlashTarget) / ticksNeeded;
        if (flashDecPerTick < 1) { flashDecPerTick = 1; }
        apronSafetyTicks = 0;

        pinAPI.setGI(24, (byte)apronFlashValue);

        if (dupeToRGB) { lights.apronFlash(game.arrowWhite, time); }
    }

    //APRON FADE OUT

    public void apronFadeOut(double time)
    {
        if (apronFlashActive) { return; }  // Can't flash while already flashing      


        if (game.apronBrightness <= 0)//if the BASELINE IS OFF WTF?
        {
            pinAPI.setGI(24, 0);
        }
        else
        {
            if (time <= 0) { time = 0.05; } //ignore the error from time = 0;
            if (time > 2) { time = 2; }
            apronFlashActive = true;
            apronFlashValue = game.apronBrightness;
            apronFlashTarget = 0;
            int ticksNeeded = (int)(time * 50); // turn seconds into ticks
            if (ticksNeeded < 1) { ticksNeeded = 1; }
            flashDecPerTick = apronFlashValue / ticksNeeded;
            if (flashDecPerTick < 1) { flashDecPerTick = 1; }
            apronSafetyTicks = 0;

            pinAPI.setGI(24, (byte)apronFlashValue);
            lights.apronOn(apronTint);
            lights.apronFadeTo(game.arrowOff, time);
        } 
    }

    /// <summary>
    /// Stops a running apron effect, either at the set brightness or at the effect's target.
    /// </summary>
    public void apronEffectCancel(bool snapToBaseline=true)
    {
        if (!apronFlashActive) { return; }
        apronFlashActive = false;
        // reset to baseline so the next flash will restart from flat.
        apronFlashValue = snapToBaseline ? game.apronBrightness : apronFlashTarget;
        pinAPI.setGI(24, (byte)apronFlashValue);
    }//ends cancel apronFlash

    /// <summary>
    /// Stores the tint used by later apron fades and applies it at once unless told not to.
    /// </summary>
    public void setModeColor(Color32 tint, bool applyASAP = true)
    {
        apronTint = tint;
        if (applyASAP) { lights.apronOn(apronTint); }
    }
    //backglass effects

    public void backglassBlink(double time = 1)
    {
        //kill it if they suppressed it in options
        if (game.backglassBlinkOn == 0) { return; }
        backglassBlinkTicks = (int)(50 * time);
        backglassBlinkCount = 0;
        pinAPI.setGI(31, game.backglassBlinkToPWM);
    }

    /// <summary>
    /// Flashes the backglass 127 above its set brightness (capped at 255) and fades back. At 100
    /// over 0.5 s: 227 down by about 5.08 per tick. The step never drops below 0.5.
    /// </summary>
    public void backglassFlash(double time = 0.5)
    {
        backglassFlashActive = true;
        backglassFlashValue = game.backglassBrightness + 127;
        if (backglassFlashValue > 255) { backglassFlashValue = 255; }
        backglassFlashTarget = game.backglassBrightness;
        if (time <= 0) { time = 0.05f; } //ignore the error from time = 0;
        if (time > 3) { time = 3; }
        double ticksNeeded = time * 50; // turn seconds into ticks
        double decNeededPerTick = backglassFlashValue - backglassFlashTarget; //how much it needs to dec in total
        backglassFlashDecPerTick = (float)(decNeededPerTick / ticksNeeded);
        if (backglassFlashDecPerTick < 0.5f) { backglassFlashDecPerTick = 0.5f; }
        pinAPI.setGI(31, (byte)backglassFlashValue);
    }

    /// <summary>
    /// Fades from a given or the set brightness to a percentage (0–100) of the set brightness. 200
    /// to 25% over 1 s goes 200 to 50 at 3 per tick. If the start is not above the target, it jumps
    /// there and ends.
    /// </summary>
    public void backglassFadeOut(double time, int customStartBright = 0, float percentage = 0)
    {
        backglassFlashActive = true;
        backglassFlashValue = customStartBright > 0 ? customStartBright : game.backglassBrightness;
        if (time <= 0) { time = 0.05f; } //ignore the error from time = 0;
        if (time > 3) { time = 3; }
        percentage = UnityEngine.Mathf.Clamp(percentage, 0f, 100f) / 100f;
        backglassFlashTarget = game.backglassBrightness * percentage;

        // Compute required decrement
        double distance = backglassFlashValue - backglassFlashTarget;
        if (distance <= 0)
        {
            backglassFlashActive = false;
            pinAPI.setGI(31, (byte)backglassFlashTarget);
            return;
        }

        double ticksNeeded = time * 50;   // how many frames the whole fade should take

        backglassFlashDecPerTick = (float)(distance / ticksNeeded);
        if (backglassFlashDecPerTick < 0.25f) { backglassFlashDecPerTick = 0.25f; }

        // start the fade from the current PWM value
        pinAPI.setGI(31, (byte)backglassFlashValue);
    }

    /// <summary>
    /// Starts a pulse from the set brightness downward. One sweep lasts timePerCycle seconds, so
    /// 200 over 1 s steps 4 per tick, and the step never drops below 0.25. Zero time or zero
    /// brightness does nothing.
    /// </summary>
    public void backglassPulse(double timePerCycle)
    {
        if (timePerCycle <= 0 || game.backglassBrightness <= 0) { return; }
        if (timePerCycle < 0.05) { timePerCycle = 0.05f; }
        if (timePerCycle > 10) { timePerCycle = 10f; }
        backglassPulseActive = true;
        backglassPulseDir = false;
        backglassPulseTemp = game.backglassBrightness; //set what we'll use for the peak of the pulse
        backglassFadeTop = backglassPulseTemp; //save it since we'll overwrite it when pulsing
        int ticksNeeded = (int)(timePerCycle * 50);
        if (ticksNeeded < 1) { ticksNeeded = 1; }
        backglassPulseTickPer = backglassPulseTemp / ticksNeeded; //how much to add per tic to go up (BASELINE)
        if (backglassPulseTickPer < 0.25f) { backglassPulseTickPer = 0.25f; } //minimum per click
    }

    /// <summary>
    /// Ends a pulse and restores full backglass brightness.
    /// </summary>
    public void backglassFadeOff()
    {
        backglassPulseActive = false;
        backglass(true);
    }

    /// <summary>
    /// Stops a pulse and sets the backglass to a percentage of its set brightness, without using
    /// the flash or fade machinery.
    /// </summary>
    public void backglassPercentage(float percentage)
    {
        backglassPulseActive = false;
        percentage = percentage / 100;
        byte temp = (byte)(game.backglassBrightness * percentage);
        pinAPI.setGI(31, temp);
    }

    /// <summary>
    /// Cancels every backglass effect, then turns it fully on at the set brightness or off.
    /// </summary>
    public void backglass(bool state)
    {
        backglassFlashActive = false;
        backglassBlinkTicks = 0;
        backglassPulseActive = false;
        if (state)
        {
            pinAPI.setGI(31, (byte)game.backglassBrightness);
        }
        else
        {
            pinAPI.setGI(31, 0);
        }
    }
    //other GI



    //GI LOGIC
    public void giLogic()
    {
        //possibilities are off, on (static), flash, fade
        if (giState == "on" || giState == "off") { return; }

        switch (giState)
        {
            case "flash":
                giFlashTimer++;
                if (giFlashTimer == giFlashTimerOff)
                {
                    pinAPI.setGI(25, 0); //do the end then count it down
                    if (giFlashWithApron == true) { apronGI(true); }
                }
                if (giFlashTimer == giFlashTimerOn)
                {
                    pinAPI.setGI(25, (byte)giEffectLevel);
                    if (giFlashWithApron == true) { apronGI(false); }
                    giFlashTimer = 0;
                }
                //handle the events
                if (--giDuration == 0)
                {
                    //done
                    if (giDoneLevel == -1)
                    { giState = "fade"; if (giFlashWithApron == true) { apronGI(true); } }
                    else //flash to this brightness
                    {
                        giLevel = giDoneLevel;
                        pinAPI.setGI(25, (byte)giLevel);
                        giFlashWithApron = false;
                        if (giLevel == 0)
                            giState = "off";
                        else
                            giState = "on";
                    }
                }
                break;
            case "fade":
                if (giFadeDir)
                {
                    giLevel += giFadeSpeed;
                    if (giLevel >= giEffectLevel) //if it's at least the bright point
                    {
                        giFadeDir = false;
                        giLevel = giEffectLevel;
                    }
                }
                else
                {
                    giLevel -= giFadeSpeed;
                    if (giLevel <= 0)
                    {
                        giFadeDir = true;
                        giLevel = 0;
                        // One-shot fade stops the first time the level reaches 0.
                        if (giFadeOneShot)
                        {
                            giFadeOneShot = false;
                            giState = "off";
                        }
                    }
                }

                pinAPI.setGI(25, (byte)giLevel);

                if (giDuration > 0)
                { //terminated only if it's over 0, because -1 will run forever
                    //handle the events
                    if (--giDuration == 0)
                    {
                        //done
                        giLevel = giDoneLevel;
                        pinAPI.setGI(25, (byte)giLevel);
                        if (giLevel == 0)
                            giState = "off";
                        else
                            giState = "on";
                    }
                }
                break;
        }
    }//ends giLogic()

    /// <summary>
    /// Sets GI fully on or off and ends any running effect.
    /// </summary>
    public void giBinaryControl(bool state)
    {
        if (state)
        {
            giLevel = 255;
            pinAPI.setGI(25, 255);
            giState = "on";
        }
        else
        {
            giLevel = 0;
            pinAPI.setGI(25, 0);
            giState = "off";
        }
    }//end giBinaryControl

    /// <summary>
    /// Sets a fixed GI level. 0 counts as off and any other value as on, so giLogic stops
    /// animating.
    /// </summary>
    public void giSetBrightness(int level)
    {
        giLevel = level;
        pinAPI.setGI(25, (byte)giLevel);
        if (giLevel == 0)
            giState = "off";
        else
            giState = "on";
    }//ends setBrightness

    /// <summary>
    /// Starts a fade from the bright level down and back up at speed per tick. A duration in
    /// seconds is converted to ticks (1.5 s gives 75), and a negative duration runs until another
    /// GI call.
    /// </summary>
    public void giFade(int speed, int bright, double durationSeconds = -1, int doneLevel = 255, bool oneShot = false)
    {
        giFadeSpeed = speed;
        giFadeDir = false;
        giEffectLevel = bright;
        giLevel = bright; //fade from the max brightness
        giDoneLevel = doneLevel;
        giFadeOneShot = oneShot;
        giState = "fade";

        if (durationSeconds < 0)
            giDuration = -1;
        else
            giDuration = (int)(durationSeconds * 50);
    }//ends fadeGI

    /// <summary>
    /// Starts a flash with an on/off period of speed × 2 ticks (speed 5: off at 5, on at 10). The
    /// counter starts one tick before "on", so GI lights on the first tick. Speed is at least 1,
    /// and the default duration of 2.5 s is 125 ticks.
    /// </summary>
    public void giFlash(int speed, int bright = 255, double durationSeconds = 2.5, int doneLevel = 255, bool withApron = false)
    {
        if (speed < 1) { speed = 1; }
        giEffectLevel = bright;
        giDoneLevel = doneLevel;
        giFlashTimerOff = speed;
        giFlashTimerOn = speed * 2;
        giFlashTimer = giFlashTimerOn - 1;
        giState = "flash";
        giDuration = (int)(durationSeconds * 50);
        giFlashWithApron = withApron;
    }//ends flashGI

    public void speakerState()
    {
    }
} //ends class logicMode
