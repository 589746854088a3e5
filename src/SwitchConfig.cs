/*
 * Builds the machine's switch tables. Initialization clears every shared static table and then
 * registers each switch number from 0 to 95 through createSwitch, which records names, map
 * position and inversion and pushes inversion and debounce to Warden. It then loads the per-switch
 * edge audits and the ball-travel timing records from JSON files, and writes defaults when a read
 * fails. The lookup methods read those same tables, so they work only after initialization.
 * updateCounts folds the last game's edge counts into the audits, and the Save methods write
 * audits and timings back to the paths the loader reads.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;

public class switchDefine
{
    /// <summary>
    /// This is the hardware switch number, which is also the key into switchNumKey, reverseState
    /// and Warden.switchExists.
    /// </summary>
    public byte number;
    /// <summary>
    /// ramp is only stored here; createSwitch does not send it to Warden.
    /// </summary>
    public int ramp;
    /// <summary>
    /// This keeps the value as passed, which can be above 255; tilt, for example, keeps 2000 here
    /// while Warden receives 255.
    /// </summary>
    public int debounce;
    public bool isReversed;

    /// <summary>
    /// isReversed is the inversion createSwitch sends to Warden.invert_switch, kept so the board
    /// can be configured again after a reconnect.
    /// </summary>
    public switchDefine(byte Num, int ramp, int debounce, bool isReversed)
    {
        this.number = Num;
        this.ramp = ramp;
        this.debounce = debounce;
        this.isReversed = isReversed;
    }
}

public class switch_log_structure
{
    public string switchName;
    public int switchIndex;
    public long risingEdges; // switch activations
    public long fallingEdges; // switch deactivations
    public long edgeDelta; // switch rising edges - switch falling edges
    public long totalGames; // we keep a "running-game" count so that we can display an average
    public long gameAverage; // total rising edges averaged over every game played
    public long lastGame; // switch rising edges for the last game

    /// <summary>
    /// totalGames and edgeDelta are not set here, so they start at the long default of 0, like the
    /// edge counts.
    /// </summary>
    public switch_log_structure(string name, int index)
    {
        this.switchName = name;
        this.switchIndex = index;

        this.risingEdges = 0;
        this.fallingEdges = 0;
        this.gameAverage = 0;
        this.lastGame = 0;
    }
}

public class timing_log_structure
{
    public string timerName;
    public long timerTicks;
    public long timerReps;
    public int timerAverage;
    public int timerMax;
    public int timerMin;
    public int timerLast;

    /// <summary>
    /// The value -1 means no starting average was given, and timerAverage then stays 0. Any other
    /// value only seeds timerAverage, because timerTicks and timerReps start at 0 and the first
    /// addRep replaces it: a seed of 35 followed by a first rep of 50 gives an average of 50.
    /// </summary>
    public timing_log_structure(string name, int average = -1)
    {
        timerName = name;
        if (average != -1)
        {
            timerAverage = average;
        }
    }

    /// <summary>
    /// Keeps a running mean of every rep since the last reset. For example, with 3 reps totalling
    /// 105 ticks, addRep(40) gives 4 reps, 145 ticks and an average of 36, because 145 / 4 is cut
    /// down to a whole number.
    /// </summary>
    public void addRep(int newTicks)
    {
        // Once the tick sum passes two billion, both sums restart from zero, so the next average
        // equals just the new sample.
        if (timerTicks > 2000000000)
        {
            timerReps = 0;
            timerTicks = 0;
        }

        this.timerReps += 1;
        this.timerTicks += newTicks;
        this.timerAverage = (int)(timerTicks / timerReps);
    }

    public int getAverage()
    {
        return this.timerAverage;
    }
}

/// <summary>
/// Static, shared state: every table below belongs to the whole process, which is why
/// initialization empties them before rebuilding.
/// </summary>
public static class SwitchConfig
{
    /// <summary>
    /// This holds a switch's position on the playfield map; switches without a map spot use 999,
    /// 999.
    /// </summary>
    public class switchXY
    {
        private int x;
        private int y;
        private int index;
        public switchXY(int x, int y, int index)
        {
            this.x = x;
            this.y = y;
            this.index = index;
        }

        public (int x, int y) getPos()
        {
            return (this.x, this.y);
        }
    }
    /// <summary>
    /// These are switch definitions keyed by the internal switch name, such as "trough7".
    /// </summary>
    public static Dictionary<string, switchDefine> switches = new Dictionary<string, switchDefine>();

    /// <summary>
    /// switchNumKey and switchKeyNum are inverse maps between number and name, filled together in
    /// createSwitch.
    /// </summary>
    public static Dictionary<int, string> switchNumKey = new Dictionary<int, string>();
    public static Dictionary<string, int> switchKeyNum = new Dictionary<string, int>();
    public static Dictionary<string, switchXY> switchPos = new Dictionary<string, switchXY>();
    /// <summary>
    /// createSwitch appends one false per switch, and sw_reverse indexes this list by switch
    /// number. That lines up only because initialization creates numbers 0 to 95 in order with none
    /// skipped.
    /// </summary>
    public static ArrayList reverseState; // current state in regards to reversed or not this is very confusing
    /// <summary>
    /// switch_labels maps each name to itself, while switch_visible_label maps it to the uppercase
    /// display text.
    /// </summary>
    public static Hashtable switch_labels = new Hashtable();
    public static Hashtable switch_visible_label = new Hashtable();

    /// <summary>
    /// This is a zeroed audit record for each real switch, built alongside switchData and not
    /// replaced when the audits file loads.
    /// </summary>
    public static List<switch_log_structure> switch_base_copy = new List<switch_log_structure>();
    /// <summary>
    /// This list holds the audit records of real switches only, in ascending switch order, so its
    /// index is not the switch number: switch 1, trough7, sits at index 0. updateCounts depends on
    /// this order.
    /// </summary>
    public static List<switch_log_structure> switchData = new List<switch_log_structure>();
    public static List<timing_log_structure> timingData = new List<timing_log_structure>();
    /// <summary>
    /// This map gives name-based access to the same timing_log_structure objects that timingData
    /// holds.
    /// </summary>
    public static Dictionary<string, timing_log_structure> timingLogDic = new Dictionary<string, timing_log_structure>();
    public static pinballController game;

    /// <summary>
    /// Resets timing records to eight defaults and saves them at once.
    /// </summary>
    public static void clearTimingData()
    {
        timingData.Clear();
        // The three vuk-lock entries created at initialization are not in this list, so they drop
        // out of timingData.
        timingData.Add(new timing_log_structure("left_ramp-divert_grinder", 35));
        timingData.Add(new timing_log_structure("left_ramp-left_inlane", 55));
        timingData.Add(new timing_log_structure("orbit_left-right", 36));
        timingData.Add(new timing_log_structure("orbit_right-left", 36));
        timingData.Add(new timing_log_structure("loop_left-right", 22));
        timingData.Add(new timing_log_structure("loop_right-left", 38));
        timingData.Add(new timing_log_structure("right_ramp2-leftOrbit", 33));
        timingData.Add(new timing_log_structure("right_ramp1-rollover", 62));
        foreach (timing_log_structure log in timingData)
        {
            // The indexer replaces entries with the same name rather than throwing on duplicates,
            // and keys not listed here keep whatever object they already had in timingLogDic.
            timingLogDic[log.timerName] = log;
        }
        // The reset is written straight to the timing file, so it survives a restart.
        SaveTimerData();
    }

    /// <summary>
    /// This method must run before any lookup. It rebuilds every table from scratch and then
    /// overlays saved audits and timings from disk.
    /// </summary>
    public static void initializeSwitches2024production(pinballController gameLink)
    {
        game = gameLink;
        // A new list replaces the old one rather than clearing it. Each createSwitch call appends
        // to this list, so it has to be empty before switch 0 is created.
        reverseState = new ArrayList();
        // A machine built again in the same run starts from empty tables.
        foreach (IDictionary table in new IDictionary[] { switches, switchNumKey, switchKeyNum, switchPos, switch_labels, switch_visible_label, timingLogDic })
            table.Clear();
        switchData.Clear();
        switch_base_copy.Clear();
        timingData.Clear();
        // This is a cross-reference array.	Each key will be a transposition between
        // the "slam_switches" a "left_flipper_switch" and such above
        // and its important to get the name and index in the right order (along with
        // initial for reversal)
        // if the .IO hash string is ever changed, the switch numbers in this list must be updated
        string geometryName = "*"; // no geometry name provided, use the switch name
        // These values apply only to switch 0; every other call passes its own name and
        // coordinates.
        int x = 999;
        int y = 999;

        // The name "*" makes createSwitch derive the label from the key, so "_no_switch_0" is
        // labelled " NO SWITCH 0".
        createSwitch("_no_switch_0", 0, 10, 200, false, geometryName, x, y); // 0 (real switches start at #1)
        createSwitch("trough7", 1, 5, 50, true, "TROUGH7", 156, 687); // 1 - actually the furthest stack one (trough 7 soon)
        createSwitch("trough6", 2, 5, 50, true, "TROUGH6", 176, 677); // 2 - actually the furthest stack one (trough 6 soon)
        createSwitch("trough5", 3, 5, 50, true, "TROUGH5", 194, 667); // 3 - actually the furthest stack one (trough 5 soon)
        createSwitch("trough4", 4, 5, 50, true, "TROUGH4", 213, 656); // 4 - furthest stack one (trough 4 soon)
        createSwitch("trough3", 5, 5, 50, true, "TROUGH3", 232, 647); // 5
        createSwitch("trough2", 6, 5, 50, true, "TROUGH2", 250, 637); // 6
        createSwitch("shooter", 7, 5, 50, true, "SHOOTER", 297, 650); // 7
        createSwitch("freeze_target_top", 8, 2, 200, true, "STAND UP BANK TOP", 249, 410); // 8
        createSwitch("right_trap_ball", 9, 5, 100, true, "POST LOCK", 272, 449); // 9
        createSwitch("freeze_target_bottom", 10, 2, 200, true, "STAND UP BANK BOTTOM", 253, 444); // 10
        createSwitch("freeze_target_middle", 11, 2, 200, true, "STAND UP BANK MIDDLE", 247, 429); // 11
        createSwitch("sling_right_switch", 12, 5, 200, true, "RIGHT SLING", 212, 533); // 12
        createSwitch("right_eos", 13, 0, 0, true, "LOWER RIGHT FLIPPER EOS", 195, 610); // 13 - logical EOS switch
        createSwitch("right_inlane", 14, 5, 250, true, "RIGHT INLANE", 235, 534); // 14 - used for end of orbit detection
        createSwitch("right_outlane", 15, 5, 250, true, "RIGHT OUTLANE", 269, 569); // 15 - used for end of orbit detection
        createSwitch("left_middle_scoop", 16, 50, 250, true, "MIDDLE SCOOP", 51, 281); // 16
        createSwitch("left_sneakback", 17, 5, 100, true, "LEFT SNEAK", 60, 302); // 17
        createSwitch("left_spinner", 18, 5, 50, true, "SPINNER", 39, 341); // 18
        createSwitch("left_front_scoop", 19, 5, 250, true, "LEFT FRONT SCOOP", 37, 431); // 19
        createSwitch("sling_left_switch", 20, 5, 200, true, "LEFT SLING", 73, 531); // 20
        createSwitch("left_eos", 21, 0, 0, true, "LOWER LEFT FLIPPER EOS", 90, 610); // 21 - logical EOS switch
        createSwitch("left_inlane", 22, 5, 250, true, "LEFT INLANE", 41, 534); // 22 - used for end of orbit detection
        createSwitch("left_outlane", 23, 5, 250, true, "LEFT OUTLANE", 17, 540); // 23 - used for end of orbit detection
        createSwitch("rear_door_scoop", 24, 50, 250, true, "DOOR SCOOP", 113, 112); // 24
        createSwitch("left_orbit", 25, 5, 100, true, "OUTER ORBIT LEFT", 18, 152); // 25
        createSwitch("back_left_standup", 26, 5, 100, true, "BACK LEFT STANDUP", 94, 210); // 26
        createSwitch("upper_left_eos", 27, 0, 0, true, "UPPER LEFT FLIPPER EOS", 79, 255); // 27 - logical EOS switch
        createSwitch("standup_Q", 28, 2, 200, true, "MIDDLE SCOOP STANDUP BOTTOM", 110, 349); // 28
        // REAL SWITCH ON MACHINE -- useless
        createSwitch("drop_target", 29, 5, 100, true, "DROP TARGET", 107, 321); // 29
        createSwitch("standup_B", 30, 2, 200, true, "MIDDLE SCOOP STANDUP TOP", 106, 293); // 30
        createSwitch("_no_switch_31", 31, 2, 200, true, "*", 999, 999); // 31
        createSwitch("back_right_VUK", 32, 5, 250, true, "VUK", 280, 23); // 32
        createSwitch("right_orbit", 33, 2, 200, true, "OUTER ORBIT RIGHT", 293, 165); //33
        createSwitch("back_right_standup", 34, 5, 100, true, "BACK RIGHT STANDUP", 222, 180); // 34
        createSwitch("upper_right_eos", 35, 0, 0, true, "UPPER RIGHT FLIPPER EOS", 275, 342); // 35 - logical EOS switch
        createSwitch("captive_ball_rollover", 36, 100, 250, true, "CAPTIVE BALL", 211, 255); // 36
        createSwitch("_no_switch_37", 37, 2, 200, true, "*", 999, 999); // 37
        createSwitch("_no_switch_38", 38, 2, 200, true, "*", 999, 999); // 38
        createSwitch("_no_switch_39", 39, 2, 200, true, "*", 999, 999); // 39
        createSwitch("right_trap_ball_preload", 40, 2, 200, false, "POST LOCK STACK", 278, 441); // 40
        createSwitch("right_ramp_1", 41, 2, 200, false, "UPPER RIGHT RAMP MADE", 237, 143); // 41
        createSwitch("left_middle_scoop_entry", 42, 2, 200, false, "MIDDLE SCOOP ENTRY", 73, 314); // 42
        createSwitch("diverter_down", 43, 2, 200, false, "ORBIT DIVERTER DETECT", 293, 56); // 43 - spinning toy extender
        createSwitch("_no_switch_44", 44, 2, 200, false, "*", 999, 999); // 44
        createSwitch("left_ramp_2", 45, 2, 200, false, "LOWER LEFT RAMP MADE", 16, 258); // 45
        createSwitch("left_ramp_1", 46, 2, 200, false, "UPPER LEFT RAMP MADE", 74, 176); // 46
        createSwitch("grind_exit", 47, 2, 200, false, "CORKSCREW EXIT", 23, 416); // 47
        createSwitch("troughjam", 48, 5, 50, false, "TROUGHJAM", 282, 619); // 48
        createSwitch("trough1", 49, 5, 50, false, "TROUGH1", 269, 627); // 49
        createSwitch("right_loop", 50, 2, 200, false, "INNER ORBIT RIGHT", 248, 146); // 50
        createSwitch("door_opto", 51, 2, 200, false, "DOOR ENTRY", 147, 154); // 51
        createSwitch("right_ramp_2", 52, 2, 200, false, "LOWER RIGHT RAMP MADE", 279, 137); // 52
        createSwitch("grinder_loaded", 53, 100, 250, false, "CORKSCREW DIVERTER", 39, 383); // 53
        createSwitch("left_loop", 54, 2, 200, false, "INNER ORBIT LEFT", 64, 143); // 54
        createSwitch("magnet_check", 55, 100, 200, false, "MAGNET", 150, 190); // 55
        createSwitch("_no_switch_56", 56, 5, 100, true, "*", 999, 999); // 56
        createSwitch("_no_switch_57", 57, 5, 100, true, "*", 999, 999); // 57
        createSwitch("_no_switch_58", 58, 5, 100, true, "*", 999, 999); // 58
        createSwitch("leatherface_home", 59, 5, 100, true, "SPINNING TOY HOME", 163, 111); // 59
        createSwitch("VUK_good", 60, 5, 100, true, "LOCK ENTER", 235, 13); // 60
        createSwitch("hook_3", 61, 50, 250, true, "LOCK RIGHT", 125, 13); // 61
        createSwitch("hook_2", 62, 50, 250, true, "LOCK CENTER", 95, 13); // 62
        createSwitch("hook_1", 63, 50, 250, true, "LOCK LEFT", 65, 13); // 63
        createSwitch("_no_switch_64", 64, 5, 100, false, "*", 999, 999); // 64
        createSwitch("_no_switch_65", 65, 5, 100, false, "*", 999, 999); // 65
        createSwitch("_no_switch_66", 66, 5, 100, false, "*", 999, 999); // 66
        createSwitch("_no_switch_67", 67, 5, 100, false, "*", 999, 999); // 67
        createSwitch("_no_switch_68", 68, 5, 100, false, "*", 999, 999); // 68
        createSwitch("_no_switch_69", 69, 5, 100, false, "*", 999, 999); // 69
        createSwitch("_no_switch_70", 70, 5, 100, false, "*", 999, 999); // 70
        createSwitch("_no_switch_71", 71, 5, 100, false, "*", 999, 999); // 71
        createSwitch("_no_switch_72", 72, 5, 100, false, "*", 999, 999); // 72
        createSwitch("_no_switch_73", 73, 5, 100, false, "*", 999, 999); // 73
        createSwitch("_no_switch_74", 74, 5, 100, false, "*", 999, 999); // 74
        createSwitch("_no_switch_75", 75, 5, 100, false, "*", 999, 999); // 75
        createSwitch("_no_switch_76", 76, 5, 100, false, "*", 999, 999); // 76
        createSwitch("_no_switch_77", 77, 5, 100, false, "*", 999, 999); // 77
        createSwitch("_no_switch_78", 78, 5, 100, false, "*", 999, 999); // 78
        createSwitch("_no_switch_79", 79, 5, 100, false, "*", 999, 999); // 79

        //  KEYBOARD INPUT SWITCHES - represents manual inputs from the physical cabinet button inputs
        createSwitch("rightFlipper", 80, 20, 0, true, "LOWER RIGHT FLIPPER BUTTON"); // 80
        createSwitch("actionButton", 81, 10, 250, true, "ACTION BUTTON"); // 81
        createSwitch("rightUpperFlipper", 82, 20, 0, true, "UPPER RIGHT FLIPPER BUTTON"); // 82
        createSwitch("leftUpperFlipper", 83, 20, 0, true, "UPPER LEFT FLIPPER BUTTON"); // 83
        // Only the stored debounce keeps 2000; createSwitch clamps the value sent to Warden to
        // 255.
        createSwitch("tilt", 84, 3, 2000, true); // 84
        createSwitch("launchbutton", 85, 25, 250, true); // 85
        createSwitch("leftFlipper", 86, 20, 0, true, "LOWER LEFT FLIPPER BUTTON"); // 86
        createSwitch("startButton", 87, 5, 250, true); // 87
        createSwitch("_no_switch_88", 88, 2, 250, true); // 88
        createSwitch("_no_switch_89", 89, 2, 250, true); // 89
        createSwitch("coin", 90, 5, 10, true); // 90
        createSwitch("menuButton", 91, 5, 100, true); // 91
        createSwitch("volumeUp", 92, 5, 100, true); // 92
        createSwitch("volumeDown", 93, 5, 100, true); // 93
        createSwitch("backButton", 94, 5, 100, true); // 94
        createSwitch("right_select", 95, 5, 25, true); // 95

        // The audits live at a fixed Linux path or at a fixed Windows path, and SaveSwitchData
        // uses the same pair.
        string _switchPath;
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            _switchPath = "/game/audits/_switch_reports.json";
        }
        else
        {
            _switchPath = "c:\\TCM_game\\audits\\_switch_reports.json";
        }
        try
        {
            string jfile = File.ReadAllText(_switchPath);
            var loadedData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<switch_log_structure>>(jfile);
            switchData.Clear();
            // The loaded list replaces the zeroed records that createSwitch just built, so the
            // audits then follow the file's order and contents.
            switchData = loadedData;
            Debug.Log("Switch reports json loaded");
        }
        catch (System.Exception e)
        {
            // Any exception, including a parse error, ends up here, and the freshly built zeroed
            // records are then written as the new file.
            Debug.Log(e + ": Switch reports file not found. Creating default file");
            SaveSwitchData();
        }

        // balls away timings
        List<timing_log_structure> ballsAwayTimings = new List<timing_log_structure>();
        // These are the defaults used when the timing file cannot be read, and they are also
        // merged in by name for entries the file lacks.
        ballsAwayTimings.Add(new timing_log_structure("left_ramp-divert_grinder", 35));
        ballsAwayTimings.Add(new timing_log_structure("left_ramp-left_inlane", 55));
        ballsAwayTimings.Add(new timing_log_structure("orbit_left-right", 36));
        ballsAwayTimings.Add(new timing_log_structure("orbit_right-left", 36));
        ballsAwayTimings.Add(new timing_log_structure("loop_left-right", 22));
        ballsAwayTimings.Add(new timing_log_structure("loop_right-left", 38));
        ballsAwayTimings.Add(new timing_log_structure("right_ramp2-leftOrbit", 33));
        ballsAwayTimings.Add(new timing_log_structure("right_ramp1-rollover", 62));
        ballsAwayTimings.Add(new timing_log_structure("vuk-lock_1", 30));
        ballsAwayTimings.Add(new timing_log_structure("vuk-lock_2", 30));
        ballsAwayTimings.Add(new timing_log_structure("vuk-lock_3", 30));

        string _timingPath;
        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            _timingPath = "/game/audits/_timing_reports.json";
        }
        else
        {
            _timingPath = "c:\\TCM_game\\audits\\_timing_reports.json";
        }
        try
        {
            string jfile = File.ReadAllText(_timingPath);
            // timingData was emptied at the start of initialization, so it now holds only what the
            // file contains.
            foreach (var entry in Newtonsoft.Json.JsonConvert.DeserializeObject<List<timing_log_structure>>(jfile))
            {
                timingData.Add(entry);
            }

            // New timing references don't affect the Json timer lists, so we need to add them here.
            foreach (timing_log_structure log in ballsAwayTimings)
            {
                // Matching is by name, so a default is appended only when the file has no record
                // with that name, and saved values always win.
                if (!timingData.Any(entry => entry.timerName == log.timerName))
                {
                    timingData.Add(log);
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e + ": Timing reports file not found. Creating default file");
            // The default list object itself becomes timingData, and it is written out so the next
            // start finds a file.
            timingData = ballsAwayTimings;
            SaveTimerData();
        }

        foreach (timing_log_structure log in timingData)
        {
            // Unlike the indexer used in clearTimingData, Add throws if two records share a
            // timerName, so the timing file must not repeat a name.
            timingLogDic.Add(log.timerName, log);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for a name that was never loaded.
    /// </summary>
    public static timing_log_structure getReference(string key)
    {
        return timingLogDic[key];
    }

    /// <summary>
    /// Dictionary.Add and Hashtable.Add throw on a repeated key or number, so each switch can be
    /// created only once per initialization. Every table is filled before the debounce is clamped.
    /// </summary>
    public static void createSwitch(string key, byte num, int ramp = 10, int debounce = 200,
        bool isReversed = false, string visualName = "*", int mapX = 999, int mapY = 999)
    {
        if (visualName == "*")
        {
            // Derives the label from the key; for example, "right_select" becomes "RIGHT SELECT".
            visualName = key.ToUpper().Replace('_', ' ');
        }
        switch_visible_label.Add(key, visualName);
        switch_labels.Add(key, key);
        reverseState.Add(false);
        switchKeyNum.Add(key, num);
        switchNumKey.Add(num, key);
        switches.Add(key, new switchDefine(num, ramp, debounce, isReversed));
        switchPos.Add(key, new switchXY(mapX, mapY, num));
        // Without this clamp, the byte cast below would wrap: 2000 would become 208, not 255.
        if (debounce > 255)
            debounce = 255;
        Warden.invert_switch(Convert.ToByte(num), isReversed);
        Warden.set_switch_debounce(Convert.ToByte(num), (byte)debounce);
        Warden.get_switch_state(num);

        // only add in real switches to the audits
        if (!key.Contains("_no_switch_"))
        {
            // Only real switches get audit records, and the order of these calls fixes the order
            // of switchData.
            switchData.Add(new switch_log_structure(key, num));
            switch_base_copy.Add(new switch_log_structure(key, num));
            Warden.switchExists[num] = true;
        }
        else
        {
            // Placeholder numbers stay in every lookup table but are flagged as absent to Warden
            // and get no audit record.
            Warden.switchExists[num] = false;
        }
    }

    /// <summary>
    /// Folds the last game's edge counts into the audits. j advances only when a switch reports
    /// data, so the switches that report must be exactly those in switchData, in the same ascending
    /// order.
    /// </summary>
    public static void updateCounts()
    {
        var j = 0;

        for (int i = 0; i < 96; i++)
        {
            var switch_data_to_read = pinAPI.getLastGameSwitchEdges(i);
            if (switch_data_to_read.Item1 == true)
            {
                // totalGames is increased before the average is taken, so the division below never
                // divides by zero.
                switchData[j].totalGames += 1;

                switchData[j].lastGame = switch_data_to_read.rising;
                switchData[j].risingEdges += switch_data_to_read.rising;
                switchData[j].fallingEdges += switch_data_to_read.falling;

                switchData[j].edgeDelta = switchData[j].risingEdges - switchData[j].fallingEdges;
                // This is integer division: 300 rising edges over 4 games gives 75, and 301 would
                // still give 75.
                switchData[j].gameAverage = switchData[j].risingEdges / switchData[j].totalGames;

                j++;
            }
        }
        // Resetting the counters makes the next call see only edges from the following game.
        // Nothing is saved here; SaveSwitchData writes the totals.
        pinAPI.resetSwitchCounters();
    }

    /// <summary>
    /// Throws KeyNotFoundException for a number that was never created.
    /// </summary>
    public static string getSwitchName(byte num)
    {
        return switchNumKey[num];
    }

    /// <summary>
    /// An unknown name returns 0, which is also the number of "_no_switch_0", so callers cannot
    /// tell the two apart.
    /// </summary>
    public static byte getSwitchNumber(string name)
    {
        byte value = 0;
        try
        {
            value = (byte)switchKeyNum[name];
        }
        catch (Exception) { }

        return value;
    }

    /// <summary>
    /// Returns the internal key, not the display text, because switch_labels maps each name to
    /// itself. Any keystates value other than 1 reads as INACTIVE.
    /// </summary>
    public static (string, string) getState(byte which)
    {
        string swname = getSwitchName(which);
        string visname = (string)switch_labels[swname];
        string sw = "INACTIVE";
        if (Warden.keystates[which] == 1)
        { // state was changed into a 1, so, it's active now.
            sw = "ACTIVE";
        }
        return (visname, sw);
    }

    /// <summary>
    /// Serializes the whole switchData list as indented JSON and overwrites the file the
    /// initializer reads. Write errors, such as a missing audits folder, are not caught.
    /// </summary>
    public static void SaveSwitchData()
    {
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(switchData, Newtonsoft.Json.Formatting.Indented);

        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            File.WriteAllText("/game/audits/_switch_reports.json", json);
        }
        else
        {
            File.WriteAllText("c:\\TCM_game\\audits\\_switch_reports.json", json);
        }
    }

    /// <summary>
    /// This mirrors SaveSwitchData for timingData, using the timing file paths.
    /// </summary>
    public static void SaveTimerData()
    {
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(timingData, Newtonsoft.Json.Formatting.Indented);

        if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            File.WriteAllText("/game/audits/_timing_reports.json", json);
        }
        else
        {
            File.WriteAllText("c:\\TCM_game\\audits\\_timing_reports.json", json);
        }
    }

    /// <summary>
    /// This is a linear scan over switchNumKey, returning "NONE" where getSwitchName would throw.
    /// </summary>
    public static string getSwitchObject(byte n)
    {
        foreach (KeyValuePair<int, String> entry in switchNumKey)
        {
            if (entry.Key == n)
            {
                return entry.Value;
            }
        }
        return ("NONE");
    }

    /// <summary>
    /// When the switch's reverseState entry is true, this swaps 0 and 1, and any other state passes
    /// through unchanged: a reversed 1 gives 0, while 2 stays 2.
    /// </summary>
    public static int sw_reverse(switchDefine sw, int state)
    {
        // The index is the switch number, which matches reverseState's position only because of
        // the creation order.
        if ((bool)(SwitchConfig.reverseState[sw.number]) == true)
        {
            if (state == 0)
            {
                return 1;
            }
            if (state == 1)
            {
                return 0;
            }
        }
        return (state);
    }

    public static int getState(byte n, byte state)
    {
        string obj = getSwitchObject(n);
        // For an unknown number, obj is "NONE", and this lookup throws KeyNotFoundException.
        switchDefine sw = SwitchConfig.switches[obj];
        return (SwitchConfig.sw_reverse(sw, state));
    }

    public static (int x, int y) getSwitchXY(string name)
    {
        // Throws for an unknown name; placeholder and cabinet switches return 999, 999.
        SwitchConfig.switchXY xy = SwitchConfig.switchPos[name];
        return (xy.getPos());
    }

}
