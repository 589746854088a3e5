using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// The game: settings, switches, coils, lights, the display front end, the players and every mode
/// live here. vplayer builds it once and calls gameLoop 50 times a second (50 ticks = 1 s).
/// Switch edges go to the modes' sw_&lt;switch&gt;_active/_inactive and sw_any handlers, queued
/// events to their evt_&lt;event&gt; handlers: highest Priority first, modes of equal Priority in
/// the order they were added. A handler returning false stops the edge or event there.
/// </summary>
public class pinballController
{
    //
    // --- SETTINGS (IOFeature JSON under /game) and the values the modes read from them ---
    //
    public AV_Settings AV_settings;
    public Coil_Settings coil_settings;
    public gameplay_Settings gameplay_settings;
    public price_replay_Settings machine_pricing;
    public Servo_Settings servo_settings;
    public Game_Audits game_audits;

    public int balls_per_game;
    public int tilt_warnings;
    public int comboSingleTimerStart;
    public int comboChainTimerStart;
    public int cookModeUnits;
    public int pamShotsToStart;
    public int hookLockSpotted;
    public int howManyLoopCombosToHoldMultiplier;
    public int modesToLightExtraBall;
    public int ballLaunchTimeoutSeconds;
    public int door_magnaSling_delta;
    public int standardBallSearchStartAfter;
    public double ball_launch_SS_holdTime;
    public double grinderMaxGrindTimeSetting;
    public double standard_ballsave_time;
    public double standard_MBsave_time;
    public double standard_riskysave_time;
    public byte flipperHighMaxTimeMS;
    public bool allowGameStartWith1BallMissing;
    public bool displaySwitchBallFound;
    public bool adult_mode;
    public bool tournamentMode;
    public bool countdownVoiceEnable;
    public bool riskyBallSaveEnabled;
    public bool riskyLeftScoopEnabled;
    public bool riskyDoorBounceEnabled;
    public bool riskyDoorEjectEnabled;
    public bool riskyCaptiveBounceEnabled;
    public bool stuckBall;

    // GI channels take 0-128, so apron and backglass are kept scaled; the others are percentages.
    public int apronBrightness;
    public int backglassBrightness;
    public int apronRGBbrightness;
    public int deadbarBrightness;
    public int deadbarBrightnessAttract;
    // BACKGLASS FLASH: the blink goes dark at backglassBlinkOff ticks and back to
    // backglassBlinkToPWM at backglassBlinkOn; On = 0 turns the blink off.
    public int backglassBlinkOn;
    public int backglassBlinkOff;
    public byte backglassBlinkToPWM;

    public int volume;
    public float musicMixLevel;
    public bool speakNswitchEnable;
    public bool showErrorLogGUI;
    public bool disable48VonError;
    // Set when an error is logged with SHOW CREDIT DOT on; the menu then points to the error log.
    public bool creditDotFlag;

    public bool freeplay;
    public bool extra_balls_enabled;

    public int freezerPamClosed;
    public int freezerPamOpen;
    public int grinderStoppedStored;
    public int grinderMoveMinStored;
    public int leatherfaceMoveMinCWStored;
    public int leatherfaceMoveMinCCWStored;
    // Hook indexer: release, ball 1, 2 and 3 load, pass through.
    public int[] indexDegreesStored = new int[5];
    // Door: [0] closed, [1] open.
    public int[] doorServoPositionsStored = new int[2];

    // Values with no setting behind them.
    public int shotPromptsTarget = 3;
    public double lightGapGrace = 2;
    public double MBshortDivider = 2;
    public double currentVersion = 1.00;
    public int scoreBase = 1000;
    public int num_balls_total = 7;

    //
    // --- COLOURS ---
    //
    public Color32 TCMblack = new Color32(0, 0, 0, 255);
    public Color32 TCMdarkRed = new Color32(120, 0, 0, 255);
    public Color32 TCMgreen = new Color32(0, 200, 60, 255);
    public Color32 TCMlightBlue = new Color32(110, 180, 255, 255);
    public Color32 TCMmagenta = new Color32(230, 0, 230, 255);
    public Color32 TCMoffwhite = new Color32(235, 228, 210, 255);
    public Color32 TCMorange = new Color32(255, 130, 0, 255);
    public Color32 TCMred = new Color32(215, 0, 0, 255);
    public Color32 TCMwhite = new Color32(255, 255, 255, 255);
    public Color32 TCMyellow = new Color32(255, 210, 0, 255);

    public Color32 arrowOff = new Color32(0, 0, 0, 255);
    public Color32 arrowBlack = new Color32(0, 0, 0, 255);
    public Color32 arrowWhite = new Color32(255, 255, 255, 255);
    public Color32 arrowGray = new Color32(90, 90, 90, 255);
    public Color32 arrowRed = new Color32(255, 0, 0, 255);
    public Color32 arrowLightRed = new Color32(255, 90, 90, 255);
    public Color32 arrowVeryDarkRed = new Color32(40, 0, 0, 255);
    public Color32 arrowOrange = new Color32(255, 100, 0, 255);
    public Color32 arrowYellow = new Color32(255, 200, 0, 255);
    public Color32 arrowLightYellow = new Color32(255, 255, 120, 255);
    public Color32 arrowDarkYellow = new Color32(120, 100, 0, 255);
    public Color32 arrowVeryDarkYellow = new Color32(40, 32, 0, 255);
    public Color32 arrowGreen = new Color32(0, 255, 0, 255);
    public Color32 arrowLightGreen = new Color32(120, 255, 120, 255);
    public Color32 arrowVeryDarkGreen = new Color32(0, 40, 0, 255);
    public Color32 arrowTeal = new Color32(0, 200, 150, 255);
    public Color32 arrowBlue = new Color32(0, 0, 255, 255);
    public Color32 arrowLightBlue = new Color32(80, 160, 255, 255);
    public Color32 arrowDarkBlue = new Color32(0, 0, 120, 255);
    public Color32 arrowLowBlue = new Color32(0, 0, 70, 255);
    public Color32 arrowVeryDarkBlue = new Color32(0, 0, 40, 255);
    public Color32 arrowMagenta = new Color32(255, 0, 255, 255);
    public Color32 arrowLightMagenta = new Color32(255, 120, 255, 255);
    public Color32 arrowBBQ = new Color32(255, 60, 0, 255);
    public Color32 arrowSaveTimer = new Color32(0, 255, 0, 255);
    public Color32 arrowMBsaveTimer = new Color32(0, 255, 200, 255);
    // What the shot colours mean on the playfield: white mode shots, yellow builds, red jackpots,
    // magenta super, blue combos, green locks.
    public Color32 arrowColorModeActive = new Color32(255, 255, 255, 255);
    public Color32 arrowColorBuild = new Color32(255, 200, 0, 255);
    public Color32 arrowColorJackpot = new Color32(255, 0, 0, 255);
    public Color32 arrowColorSuper = new Color32(255, 0, 255, 255);
    public Color32 arrowColorCombo = new Color32(0, 80, 255, 255);
    public Color32 arrowColorLock = new Color32(0, 255, 0, 255);
    public Color32 arrowColorRed = new Color32(255, 0, 0, 255);
    public Color32 arrowColorBlue = new Color32(0, 0, 255, 255);
    public Color32 arrowColorLightBlue = new Color32(80, 160, 255, 255);
    public Color32 arrowColorProgress1 = new Color32(255, 100, 0, 255);
    public Color32 arrowColorProgress2 = new Color32(255, 0, 0, 255);

    public Color32 kitOff = new Color32(0, 0, 0, 255);
    public Color32 kitWhite = new Color32(255, 255, 255, 255);
    public Color32 kitRed = new Color32(255, 0, 0, 255);
    public Color32 kitOrange = new Color32(255, 100, 0, 255);
    public Color32 kitYellow = new Color32(255, 200, 0, 255);
    public Color32 kitGreen = new Color32(0, 255, 0, 255);
    public Color32 kitBlue = new Color32(0, 0, 255, 255);
    public Color32 kitLightBlue = new Color32(80, 160, 255, 255);
    public Color32 kitMagenta = new Color32(255, 0, 255, 255);

    // Rotation handed to splashTextChunky; toggleRot flips it between 0 and 1.
    public int rotationToggle;

    //
    // --- MODES AND THE OTHER PARTS ---
    //
    public attractMode attractmode;
    public basegameMode basegamemode;
    public troughMode trough;
    public machineMode machinemode;
    public eobMode eobmode;
    public ballsearchMode ballsearch;
    public myBallSearch myballsearch;
    public flipperMode flippermode;
    public updateMode updatemode;
    public debugMode debugmode;
    public logicMode logicMode;
    public doorMode doorMode;
    public comboMode combomode;
    public ballsaveMode ballsavemode;
    public skillShot_BBQ bbqMode;
    public freezerMode freezerMode;
    public hookLock hookLockMode;
    public knockerShakerMode knockershakermode;
    public rolloverMode rolloverMode;

    public displayAPI display;
    public displayList displaylist;
    public showTotalsMode showTotalsMode;
    public statusMode statusmode;
    public tiltMode tiltmode;
    public coindropMode coindropmode;
    public slingMode slingmode;
    public highscoreMode highscoremode;

    public LightShows lightShows;
    public logoutput logScript;
    public GameObject videoCabLight;
    public List<arrow> arrows = new List<arrow>();
    public List<comboObject> combos = new List<comboObject>();

    // The active modes, in the order they were added.
    public List<Mode> modes = new List<Mode>();
    // Modes added while the machine starts up; killAllZeModes leaves them in place.
    List<Mode> residentModes = new List<Mode>();
    List<Mode> terminateList = new List<Mode>();
    Queue<(string name, object param)> events = new Queue<(string name, object param)>();
    Dictionary<(Type, string), MethodInfo> handlerCache = new Dictionary<(Type, string), MethodInfo>();
    public bool killAllZeModes;

    //
    // --- MACHINE STATE ---
    //
    public bool hardware_connected;
    public bool machine_ready;
    public bool switchStatusCreatesEdges;
    public bool ignoreExcessSwitches = true;
    public bool gameSwitchValid;
    // Raised by the serial threads; gameLoop reports and clears them.
    public volatile bool showConnect;
    public volatile bool showDisconnect;
    public bool gameupdated;
    public bool menuActive;
    public int menuCategoryIndex;

    // True once Warden.Connect has built the serial manager, so it can be polled.
    bool wardenLinked;
    bool bootstrapped;
    bool audioReady;
    int badMessagesWarden;
    int badMessagesThreads;
    int badMessagesReported;
    long lastPingMs;
    long lastReplyMs;
    const long watchDogePingMs = 2000;
    const long watchDogeTimeoutMs = 10000;

    // Game ticks since start (50 a second).
    public long ticks;

    //
    // --- PLAYERS, BALLS AND SCORING ---
    //
    public List<Player> players = new List<Player>();
    public int current_player_number;
    public int ball;
    public int ballsMissing;
    public bool gameStarted;
    public bool gameJustEnded;
    public bool scoring_enabled;
    public bool chaseBall;
    public bool chaseDrainCheck;
    public int chaseDrainTimer;
    // Percent added on top of the end-of-ball bonus.
    public int bonusMultiplier;
    public int playfieldMultiplier = 1;
    public bool playfieldMultiplierActive;
    public int playfieldMultiplierTimer;
    public int playfieldMultiplierTimerStart;
    public long totalExtraMuxPoints;
    public int tickerSoundPFmux;
    public int modesStartedThisGame;
    public int modesCompletedThisGame;
    public int secondsPerGame;
    long stopWatchStartTick = -1;
    int delayedScores;

    public bool countSeconds = true;
    public bool flipperAllowCounter = true;
    public bool modeEndSpeechOverride;
    public bool forceModeLit;
    public bool modeToggler;
    public bool killOverlayAfterBallStarted;
    public bool sallyWaitFor5thBall;

    public pinballController()
    {
        pinAPI.game = this;
        rgbMode.game = this;
        // Nothing an earlier machine in this run left behind carries over.
        delaySystem.reset();
        lightShowManager.stop_all();
        coilControl.coils.Clear();
        pinAPI.audioFilesToLoad = 0;
        pinAPI.audioLoadProgress = 0;

        loadSettings();
        copySettings();

        logScript = GameObject.Find("loggerX").GetComponent<logoutput>();
        videoCabLight = GameObject.Find("videoCabLight");
        display = new displayAPI(this);
        displaylist = new displayList(this);

        // Warden traffic is dropped until hardware_connected is set, so connect first. Connect
        // only fails off Linux and Windows; a port that will not open leaves the manager retrying.
        wardenLinked = Warden.Connect(this);
        hardware_connected = wardenLinked && Warden.isConnected();

        // Each switch is configured on the board and read back: the first boot scan.
        SwitchConfig.initializeSwitches2024production(this);
        // Configured on the board by updateSettings, once the modes are built.
        coilControl.createCoils();
        lights.setupDeadbar(this);
        lightShows = new LightShows();

        for (int i = 0; i < shotArrows.GetLength(0); i++)
        {
            arrows.Add(new arrow((byte)shotArrows[i, 0], i, 0.25f, this, shotArrows[i, 1], shotArrows[i, 2] == 1));
        }
        // The index of each combo matches arrow.comboOn's combo numbers.
        combos.Add(new comboObject("lowLeftCombo", this));
        combos.Add(new comboObject("lowRightCombo", this));
        combos.Add(new comboObject("upLeftCombo", this));
        combos.Add(new comboObject("upRightCombo", this));

        highscoreHandler.load();
        audioHelper.init(this);
        rgbMode.connectRGB();

        machinemode = new machineMode(this, "shooter");
        trough = new troughMode(this, 1.0, "troughjam", new string[] { "trough1", "trough2", "trough3", "trough4", "trough5", "trough6", "trough7" });
        updatemode = new updateMode(this);
        ballsearch = new ballsearchMode(this);
        myballsearch = new myBallSearch(this);
        flippermode = new flipperMode(this);
        debugmode = new debugMode(this);
        logicMode = new logicMode(this);
        basegamemode = new basegameMode(this);
        doorMode = new doorMode(this);
        combomode = new comboMode(this);
        ballsavemode = new ballsaveMode(this);
        bbqMode = new skillShot_BBQ(this);
        freezerMode = new freezerMode(this);
        hookLockMode = new hookLock(this);
        knockershakermode = new knockerShakerMode(this);
        rolloverMode = new rolloverMode(this);
        eobmode = new eobMode(this);
        attractmode = new attractMode(this);
        showTotalsMode = new showTotalsMode(this);
        statusmode = new statusMode(this);
        tiltmode = new tiltMode(this);
        coindropmode = new coindropMode(this);
        slingmode = new slingMode(this);
        highscoremode = new highscoreMode(this);

        foreach (Mode m in new Mode[] {
            machinemode, trough, updatemode, new matchMode(this),
            ballsearch, myballsearch, flippermode, debugmode, coindropmode, highscoremode,
            logicMode, basegamemode, doorMode, combomode, ballsavemode, bbqMode, freezerMode,
            hookLockMode, knockershakermode, rolloverMode, eobmode, showTotalsMode, statusmode,
            tiltmode, slingmode, new myTiltMode(this),
            attractmode, new myAttractMode(this), displaylist })
        {
            add_mode(m);
            residentModes.Add(m);
        }

        updateSettings();
        updateCamera();

        // The board answers with its name; watchDogeResponse then runs the bootstrap.
        pingWatchDoge();
    }

    // One row per shot arrow: LED, splat show (-1 none), takes part in combos. The shots have
    // inserts 60-75; the door, freeze target, eyeball and VUK arrows are the inserts of those names
    // in LightConfig.
    static readonly int[,] shotArrows = {
        { 60, 0, 1 },   // 0 left orbit
        { 61, 1, 1 },   // 1 left ramp 2
        { 62, 2, 1 },   // 2 right ramp 2
        { 63, 3, 1 },   // 3 right orbit
        { 64, -1, 0 },  // 4 standup Q
        { 65, -1, 1 },  // 5 drop target / scoop entry
        { 66, -1, 0 },  // 6 standup B
        { 67, 4, 1 },   // 7 left sneakback
        { 68, 5, 1 },   // 8 left loop
        { 69, 6, 1 },   // 9 left ramp 1
        { 3, 7, 0 },    // 10 door (door_arrow)
        { 70, 8, 1 },   // 11 right ramp 1
        { 71, 9, 1 },   // 12 right loop
        { 72, 10, 0 },  // 13 back right VUK lane
        { 48, -1, 0 },  // 14 freeze target top (right_target_1)
        { 49, -1, 0 },  // 15 freeze target middle (right_target_2)
        { 50, -1, 0 },  // 16 freeze target bottom (right_target_3)
        { 0, -1, 0 },   // 17 back left standup (back_left_eyeball)
        { 1, -1, 0 },   // 18 back right standup (back_right_eyeball)
        { 73, -1, 0 },  // 19 captive ball
        { 47, -1, 0 },  // 20 back right VUK (right_rear_VUK)
        { 74, -1, 0 },  // 21 windmill
        { 75, -1, 0 },  // 22 right loop (franklin light)
    };

    void loadSettings()
    {
        AV_settings = (AV_Settings)new AV_Settings("AV_settings.json").Load("", "game_settings");
        coil_settings = (Coil_Settings)new Coil_Settings("_machine_coil_settings.json").Load("", "game_settings");
        gameplay_settings = (gameplay_Settings)new gameplay_Settings("gameplay_settings.json").Load("", "game_settings");
        machine_pricing = (price_replay_Settings)new price_replay_Settings("_machine_pricing.json").Load("", "game_settings");
        servo_settings = (Servo_Settings)new Servo_Settings("_machine_servos.json").Load("", "game_settings");
        game_audits = (Game_Audits)new Game_Audits("_machine_audits.json").Load("", "audits");
    }

    // Copies the settings into the values the modes read.
    void copySettings()
    {
        gameplay_Settings g = gameplay_settings;
        balls_per_game = g.balls_per_game.value;
        tilt_warnings = g.tilt_warnings_max.value;
        comboSingleTimerStart = g.combo_single_time.value;
        comboChainTimerStart = g.combo_chain_time.value;
        cookModeUnits = g.cookModeUnitsIndex.value;
        pamShotsToStart = g.pamShotsSpotted.value;
        hookLockSpotted = g.captiveBallSpotted.value;
        howManyLoopCombosToHoldMultiplier = g.combosToHoldMultiplier.value;
        modesToLightExtraBall = g.lightExtraBallModes.value;
        ballLaunchTimeoutSeconds = g.ballLaunchTimeout.value;
        door_magnaSling_delta = g.door_sling_adjust.value;
        standardBallSearchStartAfter = g.ball_search_time.value;
        ball_launch_SS_holdTime = g.ball_launch_hold.value;
        grinderMaxGrindTimeSetting = g.grinderMaxGrindTime.value;
        standard_ballsave_time = g.ball_save_timer.value;
        standard_MBsave_time = g.MB_save_timer.value;
        standard_riskysave_time = g.risk_save_timer.value;
        flipperHighMaxTimeMS = (byte)g.flipperHighMaxTime.value;
        allowGameStartWith1BallMissing = g.allow_1_ball_missing.value;
        displaySwitchBallFound = g.reportSwitchFoundBall.value;
        adult_mode = g.adult_mode.value;
        tournamentMode = g.tournamentModeSetting.value;
        countdownVoiceEnable = g.countdownVoice.value;
        riskyBallSaveEnabled = g.riskyBallEnabled.value;
        riskyLeftScoopEnabled = g.riskyLeftScoop.value;
        riskyDoorBounceEnabled = g.riskyDoor.value;
        riskyDoorEjectEnabled = g.riskyDoorEject.value;
        riskyCaptiveBounceEnabled = g.riskyCaptive.value;
        stuckBall = g.stuck_ball.value != 0;

        apronRGBbrightness = g.apron_brightness.value;
        apronBrightness = apronRGBbrightness * 128 / 100;
        backglassBrightness = g.backglass_brightness.value * 128 / 100;
        deadbarBrightness = g.deadbar_brightness.value;
        deadbarBrightnessAttract = g.deadbar_brightness_attract.value;
        switch ((string)g.backglass_flash.value)
        {
            case "LOW":
                backglassBlinkOff = 6;
                backglassBlinkOn = 12;
                backglassBlinkToPWM = (byte)backglassBrightness;
                break;
            case "PSYCHO":
                backglassBlinkOff = 2;
                backglassBlinkOn = 4;
                backglassBlinkToPWM = 128;
                break;
            default:
                backglassBlinkOff = 0;
                backglassBlinkOn = 0;
                backglassBlinkToPWM = 0;
                break;
        }

        volume = AV_settings.main_volume.value;
        musicMixLevel = AV_settings.music_mix_level.value / 100f;
        speakNswitchEnable = AV_settings.speakNswitch.value;
        showErrorLogGUI = AV_settings.showErrorLog.value;
        disable48VonError = AV_settings.disable48VonError.value;
        if (!AV_settings.showCreditDot.value)
        {
            creditDotFlag = false;
        }

        freeplay = machine_pricing.free_play.value;
        extra_balls_enabled = machine_pricing.extra_balls_enabled.value;

        Servo_Settings s = servo_settings;
        freezerPamClosed = s.freezerClosed.value;
        freezerPamOpen = s.freezerOpen.value;
        grinderStoppedStored = s.grinderStopped.value;
        grinderMoveMinStored = s.grinderMoveMin.value;
        leatherfaceMoveMinCWStored = s.leatherfaceMoveMinCW.value;
        leatherfaceMoveMinCCWStored = s.leatherfaceMoveMinCCW.value;
        indexDegreesStored[0] = s.indexRelease.value;
        indexDegreesStored[1] = s.indexBall1Load.value;
        indexDegreesStored[2] = s.indexBall2Load.value;
        indexDegreesStored[3] = s.indexBall3Load.value;
        indexDegreesStored[4] = s.indexBallPassThrough.value;
        doorServoPositionsStored[0] = s.doorClosed.value;
        doorServoPositionsStored[1] = s.doorOpen.value;
    }

    /// <summary>
    /// After a settings group is saved: copies the settings again and applies them to the coils,
    /// lights and sound.
    /// </summary>
    public void updateSettings()
    {
        copySettings();
        coilControl.apply_settings(this);
        pinAPI.setGI(24, (byte)apronBrightness);
        pinAPI.setGI(31, (byte)backglassBrightness);
        lights.updateUserBrightnessApron(apronRGBbrightness);
        lights.updateUserBrightnessBackstrip(gameStarted ? deadbarBrightness : deadbarBrightnessAttract);
        setVolume(volume);
        QualitySettings.vSyncCount = AV_settings.vSyncEnabled.value ? 1 : 0;
    }

    Vector3 cameraHome;
    float cameraHomeSize = -1f;

    /// <summary>
    /// Moves and sizes the main camera by the A/V settings, in screen pixels.
    /// </summary>
    public void updateCamera()
    {
        Camera cam = Camera.main;
        if (cameraHomeSize < 0f)
        {
            cameraHome = cam.transform.position;
            cameraHomeSize = cam.orthographicSize;
        }
        float unitsPerPixel = 2f * cameraHomeSize / cam.pixelHeight;
        int x = AV_settings.cameraXpos.value;
        int y = AV_settings.cameraYpos.value;
        int size = AV_settings.cameraZoom.value;
        cam.transform.position = new Vector3(cameraHome.x + x * unitsPerPixel, cameraHome.y + y * unitsPerPixel, cameraHome.z);
        cam.orthographicSize = cameraHomeSize + size * unitsPerPixel;
    }

    public void setVolume(int volume)
    {
        audioHelper.setVolume(volume);
    }

    //
    // --- MODES AND EVENTS ---
    //

    /// <summary>
    /// Activates a mode and calls its mode_started. clearModes (menu screens) first drops the modes
    /// marked destroyOnMenuEntry.
    /// </summary>
    public void add_mode(Mode m, bool clearModes = false)
    {
        if (clearModes)
        {
            modes.RemoveAll(x => x.destroyOnMenuEntry);
        }
        terminateList.Remove(m);
        if (!modes.Contains(m))
        {
            modes.Add(m);
        }
        m.mode_started();
    }

    /// <summary>
    /// The mode leaves the active list at the end of the current tick, so it still sees the rest
    /// of the edge or event that ended it.
    /// </summary>
    public void addToTerminateList(string name, Mode m)
    {
        if (!terminateList.Contains(m))
        {
            terminateList.Add(m);
        }
    }

    /// <summary>
    /// Queues evt_&lt;name&gt; for the modes; queued events run first in, first out. A delay in
    /// seconds queues it that much later. A param is handed to handlers that take one argument.
    /// </summary>
    public void callEvent(string name, double delay = 0, object param = null)
    {
        if (delay > 0)
        {
            delaySystem.delay("event_" + name, "pinballController", delay, (Action)(() => callEvent(name, 0, param)));
            return;
        }
        events.Enqueue((name, param));
    }

    /// <summary>
    /// Runs every queued event now, including those queued by the handlers while this runs. It may
    /// be called from inside a handler.
    /// </summary>
    public void handleEvents()
    {
        while (events.Count > 0)
        {
            var e = events.Dequeue();
            dispatch("evt_" + e.name, e.param);
        }
    }

    public void removeAllEvents()
    {
        events.Clear();
    }

    // Active modes, highest Priority first; equal priorities keep the order they were added.
    List<Mode> snapshot()
    {
        return modes.OrderByDescending(m => m.Priority).ToList();
    }

    MethodInfo handlerFor(Mode m, string method)
    {
        var key = (m.GetType(), method);
        MethodInfo mi;
        if (!handlerCache.TryGetValue(key, out mi))
        {
            mi = m.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
            handlerCache[key] = mi;
        }
        return mi;
    }

    // Hands method to each mode that has it until one returns false.
    bool dispatch(string method, object param)
    {
        foreach (Mode m in snapshot())
        {
            MethodInfo mi = handlerFor(m, method);
            if (mi == null)
            {
                continue;
            }
            object[] args = mi.GetParameters().Length == 1 ? new object[] { param } : null;
            object result = mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);
            if (result is bool && !(bool)result)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// One switch edge: every sw_any, then sw_&lt;name&gt;&lt;state&gt;, then the events they
    /// raised.
    /// </summary>
    void switchEdge(string state, int num)
    {
        string name;
        if (!SwitchConfig.switchNumKey.TryGetValue(num, out name))
        {
            return;
        }
        object[] anyArgs = { num, name, state == "_active" ? 1 : 0 };
        foreach (Mode m in snapshot())
        {
            MethodInfo mi = handlerFor(m, "sw_any");
            if (mi != null)
            {
                mi.Invoke(m, BindingFlags.DoNotWrapExceptions, null, anyArgs, null);
            }
        }
        dispatch("sw_" + name + state, null);
        handleEvents();
    }

    /// <summary>
    /// A key standing in for a cabinet switch: state "_active" or "_inactive", handled like an
    /// edge from the board.
    /// </summary>
    public void key2Switch(string name, string state)
    {
        int num = SwitchConfig.getSwitchNumber(name);
        var edge = Warden.switchMakeString(num, state == "_active");
        switchEdge(edge.Item1, edge.Item2);
    }

    public int getSwitchState(string name)
    {
        return Warden.keystates[SwitchConfig.getSwitchNumber(name)];
    }

    public int getSwitchState(byte num)
    {
        return Warden.keystates[num];
    }

    public byte getSwitchNumber(string name)
    {
        return SwitchConfig.getSwitchNumber(name);
    }

    public void balls_missing()
    {
        foreach (Mode m in snapshot())
        {
            m.balls_missing();
        }
    }

    /// <summary>
    /// Ends the game's state: players, ball and scoring are cleared and every mode resets. Raises
    /// game_ended, and start_attract when going back to attract.
    /// </summary>
    public void reset(bool toAttract)
    {
        UnityEngine.Debug.Log("RESET, to attract: " + toAttract);
        players.Clear();
        current_player_number = 0;
        ball = 0;
        gameStarted = false;
        scoring_enabled = false;
        bonusMultiplier = 0;
        playfieldMultiplier = 1;
        playfieldMultiplierActive = false;
        playfieldMultiplierTimer = 0;
        stopWatchStartTick = -1;
        foreach (Mode m in snapshot())
        {
            m.reset();
        }
        callEvent("game_ended");
        if (toAttract)
        {
            callEvent("start_attract");
        }
    }

    public void match_global_finished()
    {
        callEvent("match_ended");
    }

    /// <summary>
    /// One tick: board messages and their switch edges, queued events, mode ticks, delays, lamp
    /// shows, arrows and combos, then the modes that ended.
    /// </summary>
    public void gameLoop()
    {
        ticks++;

        if (wardenLinked)
        {
            List<(string, int)> edges = Warden.getThreadMessage();
            if (edges != null)
            {
                foreach (var edge in edges)
                {
                    switchEdge(edge.Item1, edge.Item2);
                }
            }
        }
        handleEvents();

        foreach (Mode m in snapshot())
        {
            m.mode_tick();
        }
        delaySystem.dispatch_delays();
        lightShowManager.tick_();
        foreach (arrow a in arrows)
        {
            a.arrowTick();
        }
        foreach (comboObject c in combos)
        {
            c.comboTick();
        }
        handleEvents();

        if (killAllZeModes)
        {
            killAllZeModes = false;
            foreach (Mode m in modes.Where(x => x.Modetype == "game" && !residentModes.Contains(x)).ToList())
            {
                delaySystem.cancel_delayed_mode(m.Name);
                addToTerminateList(m.Name, m);
            }
        }
        foreach (Mode m in terminateList.ToList())
        {
            modes.Remove(m);
            m.mode_stopped();
        }
        terminateList.Clear();

        // The third machine_ready: the audio has loaded (the board's scans raise the other two).
        if (!audioReady && pinAPI.audioLoadProgress >= pinAPI.audioFilesToLoad)
        {
            audioReady = true;
            UnityEngine.Debug.Log("AUDIO LOADED: " + pinAPI.audioLoadProgress + " files");
            callEvent("machine_ready", 0, null);
        }

        wardenStatus();
    }

    // What the serial threads flagged, and the board's watchdog.
    void wardenStatus()
    {
        if (showDisconnect)
        {
            showDisconnect = false;
            UnityEngine.Debug.Log("WARDEN DISCONNECTED");
            if (AV_settings.showWardenStatus.value)
            {
                machinemode.infoSlice("WARDEN DISCONNECTED", 2.0);
            }
        }
        if (showConnect)
        {
            showConnect = false;
            UnityEngine.Debug.Log("WARDEN CONNECTED");
            if (AV_settings.showWardenStatus.value)
            {
                machinemode.infoSlice("WARDEN CONNECTED", 2.0);
            }
        }
        int bad = badMessagesWarden + badMessagesThreads;
        if (bad != badMessagesReported)
        {
            badMessagesReported = bad;
            errorLogger("WARDEN BAD MESSAGES: " + badMessagesWarden + " RECEIVED, " + badMessagesThreads + " QUEUED", false);
        }

        if (!bootstrapped || !hardware_connected)
        {
            return;
        }
        long now = Environment.TickCount64;
        if (now - lastPingMs >= watchDogePingMs)
        {
            lastPingMs = now;
            pingWatchDoge();
        }
        if (now - lastReplyMs > watchDogeTimeoutMs)
        {
            lastReplyMs = now;
            errorLogger("WARDEN WATCHDOG: NO REPLY, RECONNECTING", false);
            Warden.scheduleReconnect();
        }
    }

    //
    // --- THE BOARD ---
    //

    // Asks the board for its name (3E 97). Also called from Warden's reconnect thread.
    public void pingWatchDoge()
    {
        Warden.get_hardware_info();
    }

    /// <summary>
    /// The board answered "WARDEN". The first answer runs the bootstrap: the second switch scan,
    /// after which the board reports switch edges. Later answers feed the watchdog.
    /// </summary>
    public void watchDogeResponse()
    {
        lastReplyMs = Environment.TickCount64;
        if (bootstrapped)
        {
            return;
        }
        bootstrapped = true;
        UnityEngine.Debug.Log("WARDEN: firmware found, bootstrap");
        reconnectScan();
    }

    /// <summary>
    /// Configures every switch on the board again and reads it back, so the switch states lost
    /// during an outage are rebuilt. Runs on Warden's reconnect thread too: it only sends.
    /// </summary>
    public void reconnectScan()
    {
        hardware_connected = true;
        foreach (switchDefine sw in SwitchConfig.switches.Values.OrderBy(s => s.number))
        {
            Warden.invert_switch(sw.number, sw.isReversed);
            Warden.set_switch_debounce(sw.number, (byte)Math.Min(sw.debounce, 255));
            Warden.get_switch_state(sw.number);
        }
    }

    // A bad opcode or an overflow in Warden's receive thread.
    public void badMessageFlagWarden()
    {
        Interlocked.Increment(ref badMessagesWarden);
    }

    // A queued message with an unknown opcode.
    public void badMessageFlagThreads()
    {
        Interlocked.Increment(ref badMessagesThreads);
    }

    //
    // --- PLAYERS AND BALLS ---
    //

    /// <summary>
    /// Adds the next player, up to four; null when the game is full.
    /// </summary>
    public Player addPlayer()
    {
        if (players.Count >= 4)
        {
            return null;
        }
        Player p = new Player("PLAYER " + (players.Count + 1));
        players.Add(p);
        return p;
    }

    /// <summary>
    /// Removes the last player and returns their number, 0 when there is nobody to remove.
    /// </summary>
    public int removePlayer()
    {
        if (players.Count == 0)
        {
            return 0;
        }
        int removed = players.Count;
        players.RemoveAt(removed - 1);
        return removed;
    }

    // The next player is up; after the last one the next ball starts with player 1.
    public void advancePlayer()
    {
        current_player_number++;
        if (current_player_number > players.Count)
        {
            current_player_number = 1;
            ball++;
        }
    }

    // The same player plays the same ball again.
    public void shootAgain()
    {
        players[current_player_number - 1].shootagain++;
    }

    public int getCurrentPlayer()
    {
        return current_player_number;
    }

    public int getCurrentPlayerIndex()
    {
        return current_player_number - 1;
    }

    public int getPlayerCount()
    {
        return players.Count;
    }

    public long getPlayerScore(int num1)
    {
        return players[num1 - 1].score;
    }

    public int getCurrentBall()
    {
        return ball;
    }

    // A bonus ball is owed to each player whose hurryUpBonusBallEnabled is set.

    /// <summary>
    /// -1 when nobody is owed a bonus ball, else the index of the first player who is.
    /// </summary>
    public int getBonusBallStatus()
    {
        return players.FindIndex(p => p.hurryUpBonusBallEnabled);
    }

    /// <summary>
    /// The current player's bonus ball is used up; hands the next bonus ball out. False when none
    /// is left.
    /// </summary>
    public bool advancePlayerBonusBall()
    {
        players[current_player_number - 1].hurryUpBonusBallEnabled = false;
        int next = getBonusBallStatus();
        if (next < 0)
        {
            return false;
        }
        current_player_number = next + 1;
        return true;
    }

    public bool getPlayerBonusBall(int num1)
    {
        return players[num1 - 1].hurryUpBonusBallEnabled;
    }

    public bool doesAnotherPlayerHaveBonusBall()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (i != current_player_number - 1 && players[i].hurryUpBonusBallEnabled)
            {
                return true;
            }
        }
        return false;
    }

    public void setCurrentPlayerHaveBonusBall()
    {
        players[current_player_number - 1].hurryUpBonusBallEnabled = true;
    }

    //
    // --- SCORING ---
    //

    /// <summary>
    /// Adds points to the current player, doubled (or more) while the playfield multiplier runs;
    /// the extra is counted in totalExtraMuxPoints. With a delay the points come that many seconds
    /// later. Playfield switch scores (switchScore) count only while scoring_enabled; awards such
    /// as the end-of-ball bonus count after the ball has ended too.
    /// </summary>
    public void addScore(long points, double delay = 0, bool switchScore = false)
    {
        if (players.Count == 0 || current_player_number < 1)
        {
            return;
        }
        Player p = players[current_player_number - 1];
        if (delay > 0)
        {
            delaySystem.delay("addScore" + (delayedScores++), "pinballController", delay, (Action)(() => addScoreTo(p, points, switchScore)));
            return;
        }
        addScoreTo(p, points, switchScore);
    }

    void addScoreTo(Player p, long points, bool switchScore)
    {
        if (switchScore && !scoring_enabled)
        {
            return;
        }
        if (playfieldMultiplierActive)
        {
            long multiplied = points * playfieldMultiplier;
            totalExtraMuxPoints += multiplied - points;
            points = multiplied;
        }
        p.score += points;
        callEvent("update_scores");
    }

    public string convertScore(long score)
    {
        return score.ToString("#,##0");
    }

    public string getPlayfieldMuxAsString()
    {
        return playfieldMultiplier + "X";
    }

    public string getBonusMuxAsString()
    {
        return bonusMultiplier + "%";
    }

    /// <summary>
    /// The name to show for a mode record: "YOU" when the current player holds it.
    /// </summary>
    public string parseCurrentPlayer(string playerName, string topName)
    {
        if (topName == playerName)
        {
            return "YOU";
        }
        return topName;
    }

    /// <summary>
    /// A mode's time: base seconds less decPerWin for each earlier win, never below min.
    /// </summary>
    public int calculateSeconds(int baseSeconds, int wins, int decPerWin, int min)
    {
        return Math.Max(min, baseSeconds - wins * decPerWin);
    }

    // Times the ball in play (first launch to drain) into secondsPerGame.
    public void startStopWatch()
    {
        stopWatchStartTick = ticks;
    }

    public void stopStopWatch()
    {
        if (stopWatchStartTick < 0)
        {
            return;
        }
        secondsPerGame += (int)((ticks - stopWatchStartTick) / 50);
        stopWatchStartTick = -1;
    }

    //
    // --- DISPLAY HELPERS ---
    //

    public void toggleRot()
    {
        rotationToggle ^= 0x1;
    }

    /// <summary>
    /// Raises each letter by a step of offset (em) more than the one before, so the text climbs.
    /// </summary>
    public string letterVerticalOffset(string text, float offset)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            sb.Append("<voffset=" + (offset * i).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) + "em>");
            sb.Append(text[i]);
        }
        sb.Append("</voffset>");
        return sb.ToString();
    }

    public Color32 getDimmedColor(Color32 color, float factor)
    {
        return new Color32((byte)(color.r * factor), (byte)(color.g * factor), (byte)(color.b * factor), color.a);
    }

    // A mode's seconds left, on both sides of the screen.
    public void drawTimer(int secs, int y)
    {
        display.baseTextChunky("timer_left", TCMoffwhite, TCMblack, -10, 0, 8, secs.ToString(), 95, y, 0, "TCM_1");
        display.baseTextChunky("timer_right", TCMoffwhite, TCMblack, -10, 0, 8, secs.ToString(), 1185, y, 0, "TCM_1");
    }

    // Tick of the last display redraw.
    public long lastDisplayUpdate;

    public void displayUpdateTimeCheck()
    {
        lastDisplayUpdate = ticks;
    }

    /// <summary>
    /// The menu footer: what back, the flippers and start do.
    /// </summary>
    public void contextControls(string back, string flippers, string start)
    {
        string[] names = { "context_back", "context_flippers", "context_start" };
        string[] texts = { back, flippers, start };
        int[] xs = { 40, 640, 1240 };
        string[] justify = { "left", "center", "right" };
        for (int i = 0; i < 3; i++)
        {
            display.remove_flat_text_by_name(names[i]);
            display.baseTextFlat(names[i], TCMyellow, -20, 0, 3f, texts[i], xs[i], 690, 0, 0, 1999, justify[i]);
        }
    }

    /// <summary>
    /// One menu row at height y: label, value and unit. The row being edited shows its value in
    /// green.
    /// </summary>
    public void drawItem(bool editing, int y, string label, string value, string unit)
    {
        Color32 valueColor = (editing && y == 145) ? TCMgreen : TCMoffwhite;
        display.baseTextFlat("menu_item_" + y, TCMoffwhite, -20, 0, 5f, label, 110, y, 0, 0, 1999, "left");
        display.baseTextFlat("menu_value_" + y, valueColor, -20, 0, 5f, value, 1040, y, 0, 0, 1999, "right");
        display.baseTextFlat("menu_unit_" + y, TCMoffwhite, -20, 0, 3f, unit, 1060, y, 0, 0, 1999, "left");
    }

    // The insert test row: effect and lamp.
    public void drawItemLight(bool subOption, int y, string effect, string number)
    {
        Color32 color = subOption ? TCMgreen : TCMoffwhite;
        display.baseTextFlat("menu_item_" + y, color, -20, 0, 5f, effect, 110, y, 0, 0, 1999, "left");
        display.baseTextFlat("menu_value_" + y, color, -20, 0, 5f, number, 1170, y, 0, 0, 1999, "right");
    }

    //
    // --- LOGGING AND THE SYSTEM ---
    //

    // The class's own Debug hides UnityEngine.Debug in here.
    public void Debug(string text)
    {
        UnityEngine.Debug.Log(text);
    }

    /// <summary>
    /// Logs an error (it shows in the log window's error view). With SHOW CREDIT DOT on, a
    /// flagged error makes the menu point to the error log.
    /// </summary>
    public void errorLogger(string message, bool flag = true)
    {
        UnityEngine.Debug.LogError("[ERROR] " + message);
        if (flag && AV_settings.showCreditDot.value)
        {
            creditDotFlag = true;
        }
    }

    /// <summary>
    /// Keeps the recent game log in a file under /game/logs, which the USB log export takes.
    /// </summary>
    public void criticalErrorLogger(string recentLog)
    {
        string dir = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "c:\\TCM_game\\logs\\" : "/game/logs/";
        try
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(dir + "TCM_critical_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".log", recentLog);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Could not write the critical error log: " + e.Message);
        }
    }

    public string gameLogGetRecent()
    {
        return logScript.GetRecent();
    }

    // Each game gets its own log file.
    public void gameLogStart()
    {
        logScript.init_logfile();
    }

    public void gameLogClose()
    {
        logScript.Close();
    }

    public string Bash(string command)
    {
        // IOFeature holds the shell helper.
        return AV_settings.Bash(command);
    }

    public bool checkForUSBMediaMounted()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return File.ReadAllText("/proc/mounts").Contains(" /game/media ");
        }
        return Directory.Exists("c:\\TCM_game\\media");
    }

    // Developer key tests; there are none at present.
    public void debugKeyTests()
    {
    }
}
