/*
 * Stores groups of machine settings as indented JSON files and reads them back, and can also run a
 * shell command and return its output. Each settings class derives from IOFeature and declares
 * public setting_options fields with their starting values. Save serializes the whole object with
 * Newtonsoft.Json, including the filename field, and Load reads the file into a fresh object of
 * the same runtime type. Save, Load and the USB check each build their path the same way: a
 * platform root, an optional preface folder followed by TCM, the folder name, then filename.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Text;
using System.IO;
using UnityEngine;
using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Base for every settings group: it holds the file name and does all file and process work, while
/// subclasses only add serializable fields. Save and Load work on whatever public fields the
/// runtime type has, so a setting is persisted just by declaring it as a public field in a
/// subclass.
/// </summary>
public abstract class IOFeature
{
    /// <summary>
    /// Holds only the file name, without folders; it is appended last to every built path and,
    /// being a public field, is also written into the JSON itself.
    /// </summary>
    public string filename;

    /// <summary>
    /// Runs after the subclass field initializers, so by the time a subclass constructor body runs,
    /// every setting already holds its declared value.
    /// </summary>
    public IOFeature(string filename)
    {
        this.filename = filename;
    }

    /// <summary>
    /// Runs command through /bin/bash -c and returns everything it wrote to standard output as one
    /// string. Standard error is not redirected and the exit code is not checked, so a failing
    /// command just returns whatever it printed. The caller is blocked until the process exits.
    /// </summary>
    public string Bash(String command)
    {
        // Every double quote is doubled before the command is wrapped in the quoted -c argument;
        // for example, echo "hi" becomes echo ""hi"" inside -c "...".
        command = command.Replace("\"", "\"\"");

        var escapedArgs = new StringBuilder("-c \"");
        escapedArgs.Append(command);
        escapedArgs.Append("\"");

        // UseShellExecute has to be false for RedirectStandardOutput to be allowed, so bash is
        // started directly as the executable.
        var process = new System.Diagnostics.Process()
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "/bin/bash",
                Arguments = escapedArgs.ToString(),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            }
        };
        process.Start();
        // Output is read to the end before waiting for exit, so the pipe keeps draining while the
        // command runs.
        string output = process.StandardOutput.ReadToEnd();
        // Waiting after the output is drained means the returned text is complete and the command
        // has finished before Bash returns.
        process.WaitForExit();
        return output;
    }

    /// <summary>
    /// Writes this object as JSON, replacing any existing file. For example, on Linux with
    /// folderPreface "media" and filename "coils.json", the path is /game/ + media/TCM/ +
    /// game_settings/ + coils.json = /game/media/TCM/game_settings/coils.json. With an empty
    /// folderPreface on Windows it is c:\TCM_game\game_settings\coils.json. IO exceptions are not
    /// caught here.
    /// </summary>
    public void Save(string folderPreface = "", string folder = "game_settings")
    {
        StringBuilder path = new StringBuilder();
        int index = 0;
        // index picks the separator from dirChars below: 0 gives "/" on every non-Windows
        // platform, and 1 gives a backslash on Windows.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            path.Append("c:\\TCM_game");
            index = 1;
        }
        else
        {
            path.Append("/game");
        }
        string[] dirChars = new string[] { "/", "\\" };

        // The root was appended without a trailing separator, unlike in Load, so this Append
        // supplies it; both methods end up with the same prefix.
        path.Append(dirChars[index]);
        // An empty preface skips both the preface and the TCM level, giving root/folder/filename.
        if (folderPreface != "")
        {
            path.Append(folderPreface);
            path.Append(dirChars[index]);
            path.Append("TCM");
            path.Append(dirChars[index]);
        }
        path.Append(folder);
        path.Append(dirChars[index]);
        // Creates every missing folder on the way and does nothing if they already exist. It runs
        // before filename is appended, so only the directory part is created; without it,
        // WriteAllText would fail the first time a new folder is used.
        Directory.CreateDirectory(path.ToString());
        path.Append(filename);

        // Serializes the runtime subclass, so all of its public setting_options fields plus
        // filename go into the file, formatted with indentation.
        string jsonstring = JsonConvert.SerializeObject(this, Formatting.Indented);
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // WriteAllText creates the file or truncates an existing one, so each Save replaces
            // the whole file.
            System.IO.File.WriteAllText(path.ToString(), jsonstring);
        }
        else
        {
            System.IO.File.WriteAllText(path.ToString(), jsonstring);
        }
    }

    /// <summary>
    /// Returns a new object read from the file, not this instance, so callers cast the result to
    /// their settings type and use it in place of the object they called on. The path is built like
    /// Save's for the same arguments, so a Save and a Load with equal folderPreface and folder hit
    /// the same file.
    /// </summary>
    public object Load(string folderPreface = "", string folder = "game_settings")
    {
        StringBuilder path = new StringBuilder();
        int index = 0;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            path.Append("c:\\TCM_game\\");
            index = 1;
        }
        else
        {
            // The root already ends in a separator here, so none is added before the optional
            // preface.
            path.Append("/game/");
        }

        string[] dirChars = new string[] { "/", "\\" };

        if (folderPreface != "")
        {
            path.Append(folderPreface);
            path.Append(dirChars[index]);
            path.Append("TCM");
            path.Append(dirChars[index]);
        }
        path.Append(folder);
        path.Append(dirChars[index]);
        // No directory is created, since Load only reads; a missing folder surfaces as an
        // exception caught below.
        path.Append(filename);

        try
        {
            // Deserializes into this.GetType(), the concrete subclass. JSON that lacks some
            // settings, such as a file written before a field was added, leaves those fields at
            // their initializer values, because the object is constructed first and then filled
            // from the file. Any exception, whether a missing file, a missing folder or malformed
            // JSON, goes to the catch.
            return JsonConvert.DeserializeObject(File.ReadAllText(path.ToString()), this.GetType());
        }
        catch (Exception e)
        {
            // Logs the exception through Unity, then recovers by saving and re-reading rather than
            // returning null.
            UnityEngine.Debug.Log("ERROR: " + e);
            UnityEngine.Debug.Log("Saving default values");
            // The defaults written, to the folder that was asked for, are this instance's current
            // values.
            Save(folderPreface, folder);
            // Reads back the file just written, so the caller again gets a fresh object rather
            // than this instance. An exception thrown by Save inside this catch is not handled
            // here and leaves Load.
            return Load(folderPreface, folder);
        }
    }

    /// <summary>
    /// Reports whether filename can be read from the fixed media/TCM/folder location, the same path
    /// Save and Load use when folderPreface is "media". Because the whole file is read to test
    /// access, an existing but unreadable file also gives false, and each false result is logged.
    /// </summary>
    public bool checkIfUSBFileExists(string folder="game_settings")
    {
        StringBuilder path = new StringBuilder();
        int index = 0;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Unlike in Save and Load, the preface level is fixed here rather than passed in.
            path.Append("c:\\TCM_game\\media\\TCM\\");
            index = 1;
        }
        else
        {
            path.Append("/game/media/TCM/");
        }

        string[] dirChars = new string[] { "/", "\\" };

        path.Append(folder);
        path.Append(dirChars[index]);
        // Example on Linux with the default folder: /game/media/TCM/game_settings/ followed by
        // filename.
        path.Append(filename);

        try
        {
            // The text read is discarded; only whether the read throws matters.
            File.ReadAllText(path.ToString());
            return true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("ERROR: " + e);
            return false;
        }
    }
};

/// <summary>
/// Coil settings group. All values live in field initializers, so a fresh instance carries them,
/// and they are what Load's fallback writes when no file exists yet.
/// </summary>
public class Coil_Settings : IOFeature
{
    /// <summary>
    /// Each setting_options is given, in order, an object array, two numbers, a display label and a
    /// unit string; as the entries below show, the array holds either two numbers or a list of
    /// booleans or strings.
    /// </summary>
    public setting_options upperflipper_left_high = new setting_options(new object[] { 25, 100 }, 50, 5, "UPPER LEFT FLIPPER", "%");
    public setting_options upperflipper_left_low = new setting_options(new object[] { 0, 40 }, 20, 1, "UPPER LEFT FLIPPER HOLD", "%");
    public setting_options upperflipper_right_high = new setting_options(new object[] { 25, 100 }, 50, 5, "UPPER RIGHT FLIPPER", "%");
    public setting_options upperflipper_right_low = new setting_options(new object[] { 0, 40 }, 20, 1, "UPPER RIGHT FLIPPER HOLD", "%");
    public setting_options leftflipperhigh = new setting_options(new object[] { 50, 100 }, 80, 5, "LOWER LEFT FLIPPER", "%");
    public setting_options leftflipperlow = new setting_options(new object[] { 0, 50 }, 30, 1, "LOWER LEFT FLIPPER HOLD", "%");
    public setting_options rightflipperhigh = new setting_options(new object[] { 50, 100 }, 80, 5, "LOWER RIGHT FLIPPER", "%");
    public setting_options rightflipperlow = new setting_options(new object[] { 0, 50 }, 30, 1, "LOWER RIGHT FLIPPER HOLD", "%");
    public setting_options leftsling = new setting_options(new object[] { 0, 20 }, 5, 1, "LEFT SLING", "ms");
    public setting_options rightsling = new setting_options(new object[] { 0, 20 }, 5, 1, "RIGHT SLING", "ms");
    public setting_options upper_PF_VUK = new setting_options(new object[] { 0, 40 }, 15, 1, "UPPER PF VUK", "ms");
    public setting_options drop_reset_up = new setting_options(new object[] { 0,30 }, 15, 1, "DROP TARGET RESET UP", "ms");
    public setting_options diverter = new setting_options(new object[] { 0, 20 }, 10, 1, "REAR DIVERTER", "ms");
    public setting_options rear_door_scoop = new setting_options(new object[] { 0, 25 }, 15, 1, "DOOR SCOOP EJECT", "ms");
    public setting_options drop_knock_down = new setting_options(new object[] { 0, 25 }, 15, 1, "DROP TARGET DOWN", "ms");
    public setting_options magnet = new setting_options(new object[] { 0, 70 }, 40, 1, "DOOR MAGNET", "ms");
    public setting_options magnetCatchDuty = new setting_options(new object[] { 30, 70 }, 60, 1, "DOOR MAGNET CATCH POWER", "%");
    public setting_options magnetHoldDuty = new setting_options(new object[] { 5, 50 }, 15, 1, "DOOR MAGNET HOLD POWER", "%");
    public setting_options autofire = new setting_options(new object[] { 0, 25 }, 15, 1, "AUTO LAUNCHER", "ms");
    public setting_options trough = new setting_options(new object[] { 0, 30 }, 16, 1, "TROUGH", "ms");
    public setting_options right_stop_post = new setting_options(new object[] { 0, 15 }, 7, 1, "RIGHT STOP POST", "ms");
    public setting_options meat_grinder_divert = new setting_options(new object[] { 0, 15 }, 7, 1, "MEAT GRINDER DIVERTER", "ms");
    public setting_options left_middle_scoop = new setting_options(new object[] { 0, 30 }, 12, 1, "MIDDLE SCOOP EJECT TO LEFT", "ms");
    public setting_options left_middle_scoop_high = new setting_options(new object[] { 0, 40 }, 20, 1, "MIDDLE SCOOP EJECT TO RIGHT", "ms");
    public setting_options left_front_scoop = new setting_options(new object[] { 0, 20 }, 10, 1, "FRONT SCOOP EJECT", "ms");
    public setting_options knockerSoft = new setting_options(new object[] { 0, 8 }, 3, 1, "SOFT KNOCKER", "ms");
    public setting_options knocker = new setting_options(new object[] { 0, 20 }, 10, 1, "KNOCKER", "ms");
    public setting_options shaker = new setting_options(new object[] { 0, 10 }, 7, 1, "SHAKER", "ms");
    public setting_options launchLowest = new setting_options(new object[] { 0, 15 }, 8, 1, "SKILL SHOT LAUNCH LOWEST POWER", "ms");
    public setting_options launchHighest = new setting_options(new object[] { 0, 20 }, 13, 1, "SKILL SHOT LAUNCH HIGHEST POWER", "ms");
    /// <summary>
    /// Passes two single-space strings as its array and a single space as its unit, unlike the
    /// numeric entries around it.
    /// </summary>
    public setting_options cycleTest = new setting_options(new object[] { " ", " " }, 1, 0, "CYCLE TEST ALL COILS"," ");
    public setting_options cycleTestCount = new setting_options(new object[] { 1,10 }, 1, 1, "CYCLES PER TEST", "#");
    public setting_options cycleTestGap = new setting_options(new object[] { 200, 10000 }, 1000, 200, "GAP PER COIL", "ms");

    /// <summary>
    /// Stores filename again after the base constructor has already stored the same value.
    /// </summary>
    public Coil_Settings(string filename) : base(filename)
    {
        this.filename = filename;
    }
};

/// <summary>
/// Audio, video and display settings group, persisted through the same Save and Load as the other
/// groups.
/// </summary>
public class AV_Settings : IOFeature
{
    /// <summary>
    /// Boolean entries pass {false, true} as the array, with 0 for both following numbers, or with
    /// 1 as the first number in entries such as video_mode_enable.
    /// </summary>
    public setting_options attract_mode_music = new setting_options(new object[] { false, true }, 0, 0, "ATTRACT MODE MUSIC"," ");
    public setting_options attract_mode_sounds = new setting_options(new object[] { false, true }, 0, 0,  "ATTRACT MODE SOUNDS", " ");
    public setting_options attract_mode_dialog = new setting_options(new object[] { false, true }, 0, 0, "ATTRACT MODE DIALOG", " ");
    public setting_options main_volume = new setting_options(new object[] { 0, 20 }, 10, 1, "MAIN VOLUME", "#");
    public setting_options voice_level = new setting_options(new object[] { 0, 100 }, 100, 5, "VOICE LEVEL", "%");
    public setting_options sfx_level = new setting_options(new object[] { 0, 100 }, 100, 5, "SFX LEVEL", "%");
    public setting_options music_level = new setting_options(new object[] { 0, 100 }, 35, 5, "MUSIC LEVEL", "%");
    public setting_options ambience_level = new setting_options(new object[] { 0, 100 }, 35, 5, "AMBIENCE LEVEL", "%");
    public setting_options music_mix_level = new setting_options(new object[] { 0, 100 }, 50, 5, "MUSIC MIX LEVEL", "%");
    public setting_options music_voice_duck = new setting_options(new object[] { false, true }, 0, 0, "MUSIC LOWERS DURING VOICE", " ");
    public setting_options music_voice_duck_level = new setting_options(new object[] { 0, 100 }, 50, 5, "MUSIC LOWERS TO", "%");


    public setting_options video_mode_enable = new setting_options(new object[] { false, true }, 1, 0, "VIDEO MODE ENABLED", " ");
    public setting_options video_mode_count = new setting_options(new object[] { 2, 8 }, 3, 1, "VIDEO MODE STARTS ON", "mysteries");
    /// <summary>
    /// Lists three numbers rather than two, followed by 1 and 0, the same shape as the boolean and
    /// string list entries.
    /// </summary>
    public setting_options video_mode_seconds = new setting_options(new object[] { 30, 60,90 }, 1, 0, "VIDEO MODE LENGTH", "seconds");
    public setting_options video_mode_misses = new setting_options(new object[] { 1, 6 }, 3, 1, "VIDEO MODE MISSES", "#");

    public setting_options speakNswitch = new setting_options(new object[] { false, true }, 0, 0, "SPEAK 'N SWITCH", " ");

    public setting_options cameraXpos = new setting_options(new object[] { -10, 10 }, 0, 1, "CAMERA X POSITION", "pixel");
    public setting_options cameraYpos = new setting_options(new object[] { -10, 10 }, 0, 1, "CAMERA Y POSITION", "pixel");
    public setting_options cameraZoom = new setting_options(new object[] { -10, 10 }, 0, 1, "CAMERA SIZE", "pixel");

    public setting_options showCreditDot = new setting_options(new object[] { false, true }, 0, 0, "SHOW CREDIT DOT", " ");
    public setting_options showErrorLog = new setting_options(new object[] { false, true }, 0, 0, "SHOW UI ERROR LOG", " ");
    public setting_options disable48VonError = new setting_options(new object[] { false, true }, 0, 0, "DISABLE 48V ON ERROR", " ");
    public setting_options showWardenStatus = new setting_options(new object[] { false, true }, 0, 0, "SHOW WARDEN STATUS", " ");
    public setting_options vSyncEnabled = new setting_options(new object[] { false, true }, 0, 0, "VSYNC ENABLED", " ");

    /// <summary>
    /// Field initializers set the defaults and the base constructor stores filename, as in the
    /// other groups.
    /// </summary>
    public AV_Settings(string filename) : base(filename)
    {
        this.filename = filename;
    }
};


/// <summary>
/// Servo position settings group; most arrays span 0 to 180.
/// </summary>
public class Servo_Settings : IOFeature
{
    public setting_options indexRelease = new setting_options(new object[] { 0, 180 }, 25, 1, "HOOK BALL RELEASE"," ");
    public setting_options indexBall1Load = new setting_options(new object[] { 0, 180 }, 38, 1, "HOOK LOAD BALL 1", " ");
    public setting_options indexBall2Load = new setting_options(new object[] { 0, 180 }, 57, 1, "HOOK LOAD BALL 2", " ");
    public setting_options indexBall3Load = new setting_options(new object[] { 0, 180 }, 80, 1, "HOOK LOAD BALL 3", " ");
    public setting_options indexBallPassThrough = new setting_options(new object[] { 0, 180 }, 100, 1, "HOOK PASS THRU", " ");

    public setting_options doorOpen = new setting_options(new object[] { 0, 180 }, 15, 1, "DOOR OPEN", " ");
    public setting_options doorClosed = new setting_options(new object[] { 0, 180 }, 155, 1, "DOOR CLOSED", " ");

    public setting_options grinderStopped = new setting_options(new object[] { 70, 110 }, 90, 1, "GRINDER STOPPED", " ");
    public setting_options grinderMoveMin = new setting_options(new object[] { 50, 80 }, 85, 1, "GRINDER MOVE MINIMUM", " ");
    public setting_options leatherfaceStopped = new setting_options(new object[] { 70, 110 }, 90, 1, "LEATHERFACE STOPPED", " ");
    public setting_options leatherfaceMoveMinCW = new setting_options(new object[] { 60, 90 }, 85, 1, "LEATHERFACE MOVE MINIMUM CW", " ");
    public setting_options leatherfaceMoveMinCCW = new setting_options(new object[] { 90, 120 }, 95, 1, "LEATHERFACE MOVE MINIMUM CCW", " ");

    public setting_options freezerClosed = new setting_options(new object[] { 0, 180 }, 15, 1, "FREEZER CLOSED", " ");
    public setting_options freezerOpen = new setting_options(new object[] { 0, 180 }, 35, 1, "FREEZER OPEN", " ");

    /// <summary>
    /// The empty body relies on the base constructor alone to store filename.
    /// </summary>
    public Servo_Settings(string filename) : base(filename)
    {
    }
}


/// <summary>
/// Pricing, credit and replay settings group.
/// </summary>
public class price_replay_Settings : IOFeature
{

    /// <summary>
    /// The boolean array here is ordered {true, false}, the reverse of the {false, true} order used
    /// by the other boolean entries.
    /// </summary>
    public setting_options free_play = new setting_options(new object[] { true, false }, 0, 0, "FREE PLAY"," ");
    public setting_options credit_type = new setting_options(new object[] { "COIN COUNT", "PULSE COUNT" }, 1, 0, "CREDIT TYPE", " ");
    public setting_options coins_per_credit = new setting_options(new object[] { 1, 16 }, 1, 1, "COINS PER CREDIT", " ");
    public setting_options pulses_per_coin = new setting_options(new object[] { 1, 16 }, 1, 1, "PULSES PER EDGE"," ");
    public setting_options pulses_per_credit = new setting_options(new object[] { 1, 16 }, 1, 1, "PULSES PER CREDIT"," ");
    public setting_options sound_FX_per_pulse_group = new setting_options(new object[] { false, true }, 0, 0, "SOUND FX ON PULSE EDGE", " ");
    public setting_options bonus_highscore = new setting_options(new object[] { false, true }, 0, 0, "CREDIT FOR HIGH SCORE", " ");
    public setting_options match_boost = new setting_options(new object[] { 0, 100 }, 0, 10, "MATCH BOOST","%");
    public setting_options replay_current_losing_streak = new setting_options(new object[] { 0, 0 }, 0, 1, "REPLAY CURRENT LOSING STREAK","#");
    public setting_options extra_balls_enabled = new setting_options(new object[] { false, true }, 1, 0, "EXTRA BALLS ENABLED"," ");
    public setting_options replay_award = new setting_options(new object[] { "NONE", "CREDIT", "EXTRA BALL" }, 0, 0, "REPLAY AWARD", " ");
    public setting_options replay_backdown_amount = new setting_options(new object[] { 1000000, 10000000 }, 5000000, 1000000, "REPLAY BACKDOWN AMOUNT", " ");
    public setting_options replay_increase_amount = new setting_options(new object[] { 1000000, 10000000 }, 5000000, 1000000, "REPLAY INCREASE AMOUNT", " ");
    public setting_options replay_losing_streak_threshold = new setting_options(new object[] { 0, 30 }, 5, 1, "LOSING STREAK THRESHOLD", " ");
    public setting_options replay_minimum_score = new setting_options(new object[] { 20000000, 100000000 }, 20000000, 10000000, "REPLAY MINIMUM SCORE", " ");
    /// <summary>
    /// The largest value here, 1000000000, is below int.MaxValue (2147483647), so these literals,
    /// like every number in this file, box as int in the object arrays.
    /// </summary>
    public setting_options replay_maximum_score = new setting_options(new object[] { 100000000, 1000000000 }, 100000000, 10000000, "REPLAY MAXIMUM SCORE", " ");
    public setting_options replay_score = new setting_options(new object[] { 20000000, 1000000000 }, 100000000, 10000000, "REPLAY SCORE", " ");
    public setting_options replay_type = new setting_options(new object[] { "FIXED", "AUTO ADJUST" }, 1, 0, "REPLAY TYPE", " ");

    public price_replay_Settings(string filename) : base(filename)
    {
        this.filename = filename;
    }
}

/// <summary>
/// Gameplay rules, timers, lighting and spot-advance settings group, the largest one. Save writes
/// it whole, so every field below appears in its JSON file.
/// </summary>
public class gameplay_Settings : IOFeature
{
    public setting_options balls_per_game = new setting_options(new object[] { 1, 5 }, 3, 1, "BALLS PER GAME", "#");
    public setting_options tilt_warnings_max = new setting_options(new object[] { 0, 10 }, 3, 1, "WARNINGS BEFORE TILT", "#");
    public setting_options tilt_cooldown = new setting_options(new object[] { 0, 8 }, 2, 1, "TILT COOLDOWN", "seconds");
    public setting_options superSkillShotTime = new setting_options(new object[] { 4, 10 }, 6, 1, "SUPER SKILL SHOT WINDOW", "seconds");

    public setting_options ball_save_timer = new setting_options(new object[] { 0, 90 }, 10, 1, "STANDARD BALL SAVE TIME", "seconds");
    public setting_options MB_save_timer = new setting_options(new object[] { 0, 30 }, 15, 1, "MULTIBALL SAVE TIME", "seconds");
    public setting_options risk_save_timer = new setting_options(new object[] { 0, 10 }, 3, 1, "EJECT/BOUNCE BALL SAVE TIME", "seconds");
    public setting_options ball_search_time = new setting_options(new object[] { 5, 30 }, 20, 1, "BALL SEARCH START TIME", "seconds");

    public setting_options allow_1_ball_missing = new setting_options(new object[] { false, true }, 0, 0, "ALLOW START WITH 1 BALL MISSING", " ");

    public setting_options apron_brightness = new setting_options(new object[] { 0, 100 }, 50, 10, "APRON BRIGHTNESS", "%");
    public setting_options backglass_brightness = new setting_options(new object[] { 0, 100 }, 50, 10, "BACKGLASS BRIGHTNESS", "%");
    public setting_options backglass_flash = new setting_options(new object[] { "OFF", "LOW", "PSYCHO" }, 2, 0, "BACKGLASS FLASH", " ");
    public setting_options deadbar_brightness = new setting_options(new object[] { 0, 100 }, 50, 10, "DEADBAR BRIGHTNESS", "%");
    public setting_options deadbar_brightness_attract = new setting_options(new object[] { 0, 100 }, 50, 10, "DEADBAR ATTRACT BRIGHTNESS", "%");
    public setting_options highScoreTimeout = new setting_options(new object[] { 5, 60 }, 20, 5, "HIGHSCORE ENTRY TIME OUT", "seconds");
    public setting_options ballLaunchTimeout = new setting_options(new object[] { 0, 60 }, 0, 5, "BALL LAUNCH TIME OUT", "seconds");
    public setting_options cookModeUnitsIndex = new setting_options(new object[] { 0, 2 }, 2, 1, "COOK MODE UNITS", "degrees");

    public setting_options grinderMaxGrindTime = new setting_options(new object[] { 4, 16 }, 8, 1, "GRINDER EXIT MAX TIME", "seconds");

    public setting_options captiveBallSpotted = new setting_options(new object[] { 0, 4 }, 3, 1, "SPOT CAPTIVE BALL LOCK SHOTS", "#");
    public setting_options pamShotsSpotted = new setting_options(new object[] { 1, 5 }, 3, 1, "PAM SHOTS TO START", "#");

    public setting_options hookQuickStart = new setting_options(new object[] { false, true }, 1, 0, "HOOK MULTIBALL QUICK START", " ");
    public setting_options countdownVoice = new setting_options(new object[] { false, true }, 0, 0, "COUNTDOWN VOICE", " ");
    public setting_options countdownVoiceFrom = new setting_options(new object[] { 5, 10 }, 10, 1, "COUNTDOWN FROM", "seconds");
    public setting_options speakerClock = new setting_options(new object[] { false, true }, 0, 0, "COUNTDOWN SPEAKER CLOCK", " ");

    public setting_options comboCountToEnableBonusBall = new setting_options(new object[] { 4, 64 }, 8, 1, "COMBOS TO ENABLE BONUS BALL", "#");
    public setting_options bonusBallSeconds = new setting_options(new object[] { 15, 120 }, 30, 5, "BONUS BALL TIME", "seconds");
    public setting_options bonusBallSecondsPerExtraMux = new setting_options(new object[] { 0, 10 }, 3, 1, "BONUS TIME PER EXTRA MUX", "seconds");
    public setting_options bonusBallAddSeconds = new setting_options(new object[] { 0, 30 }, 12, 1, "BONUS BALL ADD TIME", "seconds");

    public setting_options reportSwitchFoundBall = new setting_options(new object[] { false, true }, 1, 0, "SHOW WHICH SWITCH FOUND BALL", " ");
    public setting_options stickyBallTimeoutSeconds = new setting_options(new object[] { 4, 20 }, 6, 1, "DOOR STICKY BALL TIMEOUT", "seconds");

    public setting_options flipperDisableTimer = new setting_options(new object[] { 0, 10 }, 5, 1, "FLIP HOLD PAUSES TIMERS AFTER", "seconds");
    public setting_options flipperStatusAfter = new setting_options(new object[] { 2, 15 }, 3, 1, "FLIP HOLD FOR STATUS", "seconds");
    public setting_options flipperStatusPerScreen = new setting_options(new object[] { 2, 8 }, 3, 1, "STATUS TIME PER SCREEN", "seconds");
    public setting_options modeScoreBeatShowFor = new setting_options(new object[] { 2, 8 }, 3, 1, "MODE SCORE BEAT TIME ON", "seconds");
    public setting_options pfMuxTimerMinimum = new setting_options(new object[] { 5, 60 }, 20, 5, "PF MODIFIER MINIMUM RUN TIME", "seconds");
    
    public setting_options adult_mode = new setting_options(new object[] { false, true }, 0, 0, "SUPER GORY MODE", " ");
    public setting_options ball_launch_hold = new setting_options(new object[] { 2, 10 }, 5, 1, "BALL LAUNCH HOLD", "seconds");
    public setting_options combo_single_time = new setting_options(new object[] { 2, 10 }, 6, 1, "SINGLE COMBO TIMER", "seconds");
    public setting_options combo_chain_time = new setting_options(new object[] { 2, 20 }, 12, 1, "COMBO CHAIN TIMER", "seconds");
    public setting_options door_sling_hold_time = new setting_options(new object[] { 1, 4 }, 3, 1, "DOOR HOW LONG HOLD", "seconds");
    public setting_options door_sling_adjust = new setting_options(new object[] { 0, 500 }, 200, 5, "DOOR SLING ADJUST", "ms");
    public setting_options lightExtraBallModes = new setting_options(new object[] { 2, 10 }, 3, 1, "MODES TO LIGHT EXTRA BALL", "#");
    public setting_options combosToHoldMultiplier = new setting_options(new object[] { 2, 10 }, 3, 1, "LOOP COMBOS TO HOLD MULTIPLIER", "#");
    public setting_options tournamentModeSetting = new setting_options(new object[] { false, true }, 0, 0, "TOURNAMENT MODE", " ");

    // Risky shot options
    public setting_options riskyBallEnabled = new setting_options(new object[] { false, true }, 1, 0, "RISKY SHOT BALL SAVE", " ");
    /// <summary>
    /// This entry and the three risky-save entries after it take the same arguments as
    /// riskyBallEnabled, apart from the label.
    /// </summary>
    public setting_options riskyLeftScoop = new setting_options(new object[] { false, true }, 1, 0, "RISKY SAVE LEFT SCOOP", " ");
    public setting_options riskyDoor = new setting_options(new object[] { false, true }, 1, 0, "RISKY SAVE DOOR BOUNCE", " ");
    public setting_options riskyDoorEject = new setting_options(new object[] { false, true }, 1, 0, "RISKY SAVE DOOR EJECT", " ");
    public setting_options riskyCaptive = new setting_options(new object[] { false, true }, 1, 0, "RISKY SAVE OFF CAPTIVE BALL", " ");
    public setting_options flipperHighMaxTime = new setting_options(new object[] { 10, 100 }, 50, 5, "FLIPPER HIGH WINDING MAX TIME", "ms");

    // Lane spot advance options
    public setting_options laneSpotCook = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE COOK", "#");
    /// <summary>
    /// Each lane spot entry shares the 0 to 2 array and starting value of laneSpotCook and differs
    /// only in its label.
    /// </summary>
    public setting_options laneSpotHitch = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE HITCHIKER", "#");
    public setting_options laneSpotGas = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE GAS STATION", "#");
    public setting_options laneSpotGrandpa = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE GRANDPA", "#");
    public setting_options laneSpotLF = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE LEATHERFACE", "#");
    public setting_options laneSpotFamily = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE FAMILY", "#");
    public setting_options laneSpotGrave = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE GRAVE", "#");
    public setting_options laneSpotWoods = new setting_options(new object[] { 0, 2 }, 0, 1, "SPOT ADVANCE WOODS", "#");

    public setting_options familyModeKillsNeeded = new setting_options(new object[] { 2, 4 }, 4, 1, "FAMILY MODE KILLS NEEDED", "#");

    public setting_options stuck_ball = new setting_options(new object[] { 0, 10 }, 0, 1, "BALL IS STUCK", " ");

    /// <summary>
    /// Field initializers set the defaults before this runs; the body stores filename again after
    /// the base constructor.
    /// </summary>
    public gameplay_Settings(string filename) : base(filename)
    {
        this.filename = filename;
    }
};
