// The operator's jobs, as an operator runs them on the cabinet: the service menu and its screens,
// the volume buttons, the debug overlay, the log window, the keyboard, the update and log export.
// One machine boots for the class; each test starts in attract, and the settings files are put back
// as they were when the class ends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots one cabinet harness in attract for all the operator tests and, before that boot, copies
/// the bytes of every file in the settings folder so that they can be put back afterwards. The
/// tests below share this one machine and each drives it through simulated switch edges, keyboard
/// keys and tick or real-time waits. They check what appears on screen, the lines sent to the
/// board, the settings files and the game's fields. When the class is done, the harness is disposed
/// first, then files the tests created are deleted and the saved bytes are written back.
/// </summary>
public sealed class OperatorFixture : IDisposable
{
    public readonly Harness h;
    const string settings = "/game/game_settings";
    readonly Dictionary<string, byte[]> before = new Dictionary<string, byte[]>();

    public OperatorFixture()
    {
        // The snapshot is skipped when the folder is absent, so every file found in it at disposal
        // counts as new and is deleted.
        if (Directory.Exists(settings))
        {
            foreach (string f in Directory.GetFiles(settings))
            {
                before[f] = File.ReadAllBytes(f);
            }
        }
        // The snapshot is taken before the boot, so it holds the files as they were before the
        // game ran.
        h = Harness.InAttract();
    }

    public void Dispose()
    {
        // The harness goes first, so the saved bytes are the last thing written to the folder.
        h.Dispose();
        // A file not in the snapshot was created during the class, so it is removed rather than
        // restored.
        foreach (string f in Directory.GetFiles(settings).Where(f => !before.ContainsKey(f)))
        {
            File.Delete(f);
        }
        foreach (var f in before)
        {
            File.WriteAllBytes(f.Key, f.Value);
        }
    }
}

[Collection("cabinet")]
public class OperatorTests : IClassFixture<OperatorFixture>
{
    /// <summary>
    /// Switch numbers as the board reports them; set and hit send these numbers, and the game's key
    /// states are indexed by them.
    /// </summary>
    const int rightFlipper = 80, launch = 85, leftFlipper = 86, startButton = 87, menuButton = 91, volumeUp = 92, volumeDown = 93, backButton = 94;
    /// <summary>
    /// The thirteen categories in ring order; enter counts flipper steps from the index found here,
    /// so the order must match the menu's.
    /// </summary>
    static readonly string[] categories = { "SWITCH TEST", "STUCK SWITCH TEST", "LIGHT TEST", "GAMEPLAY SETTINGS", "AUDIO/VIDEO SETTINGS",
        "COIL SETTINGS", "COIL TEST", "SERVO SETTINGS", "PRICING/REPLAY", "UTILITIES", "AUDITS", "SWITCH REPORTS", "BURN-IN TESTS" };
    readonly Harness h;
    pinballController game => h.game;

    // Each test starts in attract with the menu closed.
    public OperatorTests(OperatorFixture fixture)
    {
        h = fixture.h;
        // Up to five back presses close whatever screen an earlier test left open; the assert then
        // fails with the harness report if the menu is still up.
        for (int i = 0; i < 5 && game.menuActive; i++)
        {
            hit(backButton);
        }
        Assert.False(game.menuActive, h.report());
        h.ticks(10);
    }

    // Closes or opens a switch on the cabinet and runs the loop until the game has read the edge
    // (the board's line is read in real time).
    void set(int sw, bool closed)
    {
        h.send((closed ? "close " : "open ") + sw);
        // The wait passes only once the game's key state for the switch reads 1 for closed or 0
        // for open, so a lost edge fails the test here rather than later.
        Assert.True(h.realTimeUntil(() => Warden.keystates[sw] == (closed ? 1 : 0), 5), h.report());
    }

    void hit(int sw)
    {
        set(sw, true);
        // Five ticks between the edges let the game see the switch closed before it opens again.
        h.ticks(5);
        set(sw, false);
    }

    T mode<T>() where T : Mode
    {
        // Returns null when no mode of that type is running, which the tests use to tell whether a
        // screen has been entered.
        return game.modes.OfType<T>().FirstOrDefault();
    }

    // Opens the menu with the menu button, turns to the category with the flippers (the shorter way
    // round the ring) and selects it with start.
    void enter(string category)
    {
        hit(menuButton);
        Assert.True(h.ticksUntil(() => mode<menuSystem>() != null && h.shows("MENU SYSTEM"), 10), h.report());
        int at = Array.IndexOf(categories, category);
        // The ring has 13 entries, so going from index 0 to index at takes at steps right or 13 -
        // at steps left: LIGHT TEST at 2 takes two right presses, and SERVO SETTINGS at 7 takes
        // min(7, 6) = 6 left presses, wrapping from the top to BURN-IN TESTS and on back.
        for (int i = 0; i < Math.Min(at, 13 - at); i++)
        {
            // Index 6 (COIL TEST) costs six either way and goes right; from 7 up the left way is
            // shorter.
            hit(at <= 6 ? rightFlipper : leftFlipper);
        }
        Assert.True(h.shows(category), h.report());
        hit(startButton);
        // Two ticks let the selected screen start before the caller looks at it.
        h.ticks(2);
    }

    // Moves n rows down a long list with the keyboard's right-flipper key (no serial round trip).
    void scroll(int n)
    {
        for (int i = 0; i < n; i++)
        {
            h.key(KeyCode.DownArrow);
        }
    }

    // Back to the top of the menu (a second back while editing) and out of it to attract.
    void leave()
    {
        // Four presses cover an edit row, a list, a category screen and the menu itself.
        for (int i = 0; i < 4 && game.menuActive; i++)
        {
            hit(backButton);
            h.ticks(2);
        }
        Assert.False(game.menuActive, h.report());
    }

    bool row(string name, string value)
    {
        // Matches a screen line that begins with the field's prefix and ends with the value after
        // a colon, so row("2_name_180 0", "100000") finds a line starting "text text_2_name_180
        // 0_" and ending ": 100000".
        return h.screen().Any(l => l.StartsWith("text text_" + name + "_") && l.EndsWith(": " + value));
    }

    static JToken saved(string file, string setting)
    {
        // Each setting is stored as an object whose "which" member holds the value, so the result
        // is cast to int by the callers; a missing file or setting throws.
        return JObject.Parse(File.ReadAllText("/game/game_settings/" + file))[setting]["which"];
    }

    int said(string s)
    {
        // Counts every board line that contains the text, so callers compare a count taken before
        // an action with one taken after it.
        return h.cabinetLines().Count(l => l.Contains(s));
    }

    // The pulses the board was asked for on this coil.
    int pulsed(string coil)
    {
        // The coil's number must be followed by a non-digit or the end of the line, so coil 1 does
        // not match a pulse on coil=12.
        var number = new System.Text.RegularExpressions.Regex(@"pulse.* coil=" + coilControl.coils[coil].index + @"(\D|$)");
        return h.cabinetLines().Count(l => number.IsMatch(l));
    }

    [Fact]
    public void the_menu_button_opens_the_menu_the_flippers_turn_the_13_categories_and_back_returns_to_attract()
    {
        hit(menuButton);
        Assert.True(h.ticksUntil(() => h.shows("MENU SYSTEM"), 10), h.report());
        Assert.True(game.menuActive);
        // The top screen must show the first category and the version line once the menu has
        // opened.
        Assert.True(h.shows("SWITCH TEST") && h.shows("TCM VERSION") && h.shows("GHOSTLIGHT GAMES CO"), h.report());
        // Left from the first category wraps to the last.
        hit(leftFlipper);
        Assert.True(h.shows("BURN-IN TESTS"), h.report());
        // Thirteen steps go once round the ring.
        for (int i = 0; i < 13; i++)
        {
            // After i + 1 right presses from the last category the ring shows categories[i], and
            // the thirteenth press lands back on BURN-IN TESTS.
            hit(rightFlipper);
            Assert.True(h.shows(categories[i]), h.report());
        }
        Assert.True(h.shows("BURN-IN TESTS"), h.report());
        // The menu button selects too; back from the screen lands on the same category.
        hit(menuButton);
        Assert.NotNull(mode<menuBurnIn>());
        hit(backButton);
        Assert.True(h.shows("MENU SYSTEM") && h.shows("BURN-IN TESTS"), h.report());

        hit(backButton);
        // The second back leaves the menu; attract must both be running and have started within 50
        // ticks.
        Assert.True(h.ticksUntil(() => !game.menuActive && game.attractmode.modestarted, 50), h.report());
        Assert.False(h.shows("MENU SYSTEM"), h.report());
    }

    [Fact]
    public void switch_test_marks_a_closed_switch_on_the_map_and_lists_its_edges()
    {
        enter("SWITCH TEST");
        Assert.NotNull(mode<menuSwitchTest>());
        set(13, true);
        // A closed switch appears as its number, name and an ON edge, and its crosshair is drawn
        // on the playfield map.
        Assert.True(h.ticksUntil(() => h.shows("SW 13 :LOWER RIGHT FLIPPER EOS_ON"), 5), h.report());
        Assert.Contains("image image_crosshair_13:base_layer_A", h.screen());
        // Start must leave both the listed edge and the crosshair in place.
        hit(startButton);
        Assert.True(h.shows("SW 13 :LOWER RIGHT FLIPPER EOS_ON"), h.report());
        Assert.Contains("image image_crosshair_13:base_layer_A", h.screen());
        set(13, false);
        // The open edge is listed as OFF and the crosshair is taken off the map.
        Assert.True(h.ticksUntil(() => h.shows("SW 13 :LOWER RIGHT FLIPPER EOS_OFF"), 5), h.report());
        Assert.DoesNotContain("image image_crosshair_13:base_layer_A", h.screen());
        leave();
    }

    // Mounts a blank file system on path (a USB stick at /game/media; /media where the log export
    // writes) for the body, and takes it off again if the game did not.
    void mounted(string path, Action body, string source = "tmpfs")
    {
        Directory.CreateDirectory(path);
        // The command's stderr is folded into its output, so an empty string means the mount
        // printed nothing; a source other than "tmpfs" is bind-mounted at path instead.
        Assert.Equal("", run(source == "tmpfs" ? "mount -t tmpfs usb " + path : "mount --bind " + source + " " + path));
        try
        {
            body();
        }
        finally
        {
            // Spaces on both sides keep /media from matching /game/media in the mount table.
            if (File.ReadAllText("/proc/mounts").Contains(" " + path + " "))
            {
                run("umount " + path);
            }
        }
    }

    static string run(string command)
    {
        // Runs the command through the shell and returns its combined output once it has exited.
        var p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("/bin/sh", new[] { "-c", command + " 2>&1" }) { RedirectStandardOutput = true });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output;
    }

    [Fact]
    public void stuck_switch_test_lists_the_active_switches_less_the_excluded_group()
    {
        set(13, true);
        enter("STUCK SWITCH TEST");
        // At first nothing is left out: both switches are listed and the group reads NONE.
        Assert.True(h.shows("LOWER RIGHT FLIPPER EOS") && h.shows("TROUGH1") && h.shows("NONE"), h.report());
        hit(startButton);
        // Each start steps the group that is left out; with OPTOS the trough switch drops out of
        // the list.
        Assert.True(h.shows("OPTOS") && h.shows("LOWER RIGHT FLIPPER EOS") && !h.shows("TROUGH1"), h.report());
        for (int i = 0; i < 3; i++)
        {
            hit(startButton);
        }
        // Three more presses reach NON-OPTOS, where the flipper switch is hidden and the trough is
        // listed again.
        Assert.True(h.shows("NON-OPTOS") && !h.shows("LOWER RIGHT FLIPPER EOS") && h.shows("TROUGH1"), h.report());
        hit(startButton);
        set(13, false);
        // One more press returns to NONE, and the released switch leaves the list.
        Assert.True(h.shows("NONE") && !h.shows("LOWER RIGHT FLIPPER EOS"), h.report());
        leave();
    }

    [Fact]
    public void light_test_lights_all_inserts_in_the_colour_shown_and_insert_test_steps_one_led()
    {
        enter("LIGHT TEST");
        Assert.True(h.shows("ALL INSERTS ON") && h.shows("RED"), h.report());
        // The count before the press lets the wait see the red fill sent again at least twice,
        // whatever earlier tests sent.
        int before = said("set_all_leds rgb=192,0,0");
        hit(startButton);
        Assert.True(h.realTimeUntil(() => said("set_all_leds rgb=192,0,0") >= before + 2, 5), h.report());
        Assert.True(h.shows("RED"), h.report());
        hit(startButton);
        // The second start changes the colour to green and the board must receive the green fill.
        Assert.True(h.realTimeUntil(() => said("set_all_leds rgb=0,224,0") >= 2, 5), h.report());
        Assert.True(h.shows("GREEN"), h.report());

        hit(rightFlipper);
        hit(rightFlipper);
        Assert.True(h.shows("INSERT TEST"), h.report());
        // Two right presses from ALL INSERTS ON reach INSERT TEST, whose start lights one LED (15)
        // blue.
        hit(startButton);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("led_color_send led=15 count=1 r=0 g=0 b=255"), 5), h.report());
        hit(rightFlipper);
        // The flipper turns LED 15 off and lights the next one, 16.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("led_color_send led=15 count=1 r=0 g=0 b=0") && h.cabinetSaid("led_color_send led=16 count=1 r=0 g=0 b=255"), 5), h.report());
        hit(startButton);
        // Start on an LED sends it a grey of 128 on each channel.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("led_color_send led=16 count=1 r=128 g=128 b=128"), 5), h.report());
        leave();
    }

    [Fact]
    public void gameplay_settings_change_the_balls_per_game_which_is_saved_and_used()
    {
        int balls = game.gameplay_settings.balls_per_game.value;
        enter("GAMEPLAY SETTINGS");
        Assert.True(h.shows("BALLS PER GAME"), h.report());
        // Start edits the row and the left flipper lowers it by one.
        hit(startButton);
        hit(leftFlipper);
        Assert.True(h.shows((balls - 1).ToString()), h.report());
        hit(backButton);
        // The first back ends the edit and the second leaves the category, which writes the file
        // and applies the value to the game.
        hit(backButton);
        Assert.NotNull(mode<menuSystem>());
        Assert.Equal(balls - 1, (int)saved("gameplay_settings.json", "balls_per_game"));
        Assert.Equal(balls - 1, game.balls_per_game);
        leave();
        // The original value is put back in memory and applied so later tests see the usual ball
        // count.
        game.gameplay_settings.balls_per_game.value = balls;
        game.updateSettings();
    }

    [Fact]
    public void the_door_sling_test_opens_the_door_slings_a_ball_on_the_magnet_and_kicks_it_back_from_the_scoop()
    {
        enter("GAMEPLAY SETTINGS");
        // Twelve rows down is DOOR SLING ADJUST in this list.
        scroll(12);
        Assert.True(h.shows("DOOR SLING ADJUST"), h.report());
        hit(startButton);
        // Starting the test sends the servo 46 a position and blinks an LED.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("set_servo_degrees servo=46") && h.cabinetSaid("blink_led"), 5), h.report());
        set(55, true);
        Assert.True(h.ticksUntil(() => h.logged("MAGNET SLING TEST BEGIN"), 5), h.report());
        string magnet = "coil=" + coilControl.coils["magnet"].index;
        Assert.True(h.realTimeUntil(() => h.cabinetLines().Any(l => l.Contains("set_pwm " + magnet)), 5), h.report());
        set(55, false);
        set(24, true);
        int kicks = pulsed("rear_door_scoop");
        h.ticks(50 * 2 + 5);
        Assert.True(h.realTimeUntil(() => pulsed("rear_door_scoop") > kicks, 5), h.report());
        set(24, false);
        leave();
    }

    [Fact]
    public void av_settings_turn_speak_n_switch_on_and_then_the_switch_test_speaks_each_edge()
    {
        enter("AUDIO/VIDEO SETTINGS");
        scroll(13);
        Assert.True(h.shows("SPEAK 'N SWITCH"), h.report());
        hit(startButton);
        hit(rightFlipper);
        // Turning the row on plays a confirming clip on the voice channel.
        Assert.Equal("speak_on", audioHelper.soundManager.voice_channel.clip.name);
        hit(backButton);
        hit(backButton);
        Assert.Equal(1, (int)saved("AV_settings.json", "speakNswitch"));
        Assert.True(game.speakNswitchEnable);
        leave();

        enter("SWITCH TEST");
        set(13, true);
        List<string> spoken = new List<string>();
        // Records each change of voice clip, skipping repeats of the same name, until three
        // distinct consecutive clips have played or ten seconds of ticks pass.
        h.ticksUntil(() => { string c = audioHelper.soundManager.voice_channel.clip?.name; if (spoken.LastOrDefault() != c) spoken.Add(c); return spoken.Count == 3; }, 50 * 10);
        // A closed switch is spoken as these three clips in this order.
        Assert.Equal(new[] { "X1A", "XB3", "ben_on" }, spoken);
        set(13, false);
        leave();
        // Speak 'n switch is turned off again so other tests stay silent.
        game.AV_settings.speakNswitch.value = false;
        game.updateSettings();
    }

    [Fact]
    public void av_settings_move_the_camera_while_its_position_is_edited()
    {
        enter("AUDIO/VIDEO SETTINGS");
        scroll(14);
        Assert.True(h.shows("CAMERA X POSITION"), h.report());
        float x = Camera.main.transform.position.x;
        hit(startButton);
        hit(rightFlipper);
        // The camera moves as the value is edited, before the row or screen is left.
        Assert.True(Camera.main.transform.position.x > x);
        hit(leftFlipper);
        // One step back returns the camera to its start, compared to three decimal places.
        Assert.Equal(x, Camera.main.transform.position.x, 3);
        leave();
    }

    [Fact]
    public void coil_settings_power_the_coils_and_apply_a_changed_flipper_power_on_leaving()
    {
        int power = game.coil_settings.leftflipperhigh.value;
        int coil = coilControl.coils["leftflipperhigh"].index;
        enter("COIL SETTINGS");
        // Entering the screen powers the coils and turns the flippers off.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("enable_48V") && h.cabinetSaid("disable_flippers"), 5), h.report());
        Assert.True(h.shows("LOWER LEFT FLIPPER"), h.report());
        hit(startButton);
        hit(rightFlipper);
        hit(backButton);
        // One right press raises the pulse by 5 ms, and the new value is not yet sent to the board
        // after the edit ends.
        Assert.False(h.cabinetSaid("configure_coil coil=" + coil + " pulse_ms=" + (power + 5)));
        hit(backButton);
        // Leaving the category sends the board the new pulse time and saves it.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("configure_coil coil=" + coil + " pulse_ms=" + (power + 5)), 5), h.report());
        Assert.Equal(power + 5, (int)saved("_machine_coil_settings.json", "leftflipperhigh"));
        leave();
    }

    [Fact]
    public void revert_to_defaults_puts_back_every_coil_setting_and_saves_them()
    {
        // The setting is set to 60 and saved first, so the reset to the default of 80 is a change
        // both in memory and on disk.
        game.coil_settings.leftflipperhigh.value = 60;
        game.coil_settings.Save();
        enter("COIL SETTINGS");
        // Left from the first row wraps to COIL DEFAULTS at the end of the list.
        hit(leftFlipper);
        Assert.True(h.shows("COIL DEFAULTS"), h.report());
        hit(startButton);
        Assert.True(h.shows("CONFIRM"), h.report());
        // The second start confirms; the value, the file and the board's pulse time must all read
        // 80.
        hit(startButton);
        Assert.Equal(80, game.coil_settings.leftflipperhigh.value);
        Assert.Equal(80, (int)saved("_machine_coil_settings.json", "leftflipperhigh"));
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("configure_coil coil=" + coilControl.coils["leftflipperhigh"].index + " pulse_ms=80"), 5), h.report());
        leave();
    }

    [Fact]
    public void coil_test_pulses_the_chosen_coil()
    {
        enter("COIL TEST");
        string first = coilControl.coils.Keys.First(), second = coilControl.coils.Keys.ElementAt(1);
        hit(rightFlipper);
        // Coil rows are the coils' keys in dictionary order, with underscores as spaces and in
        // capitals; one right press reaches the second coil.
        Assert.True(h.shows(second.Replace("_", " ").ToUpper()), h.report());
        hit(startButton);
        // Start pulses the coil on the board and the screen shows PULSED.
        Assert.True(h.realTimeUntil(() => pulsed(second) > 0, 5), h.report());
        Assert.True(h.shows("PULSED"), h.report());
        leave();
    }

    [Fact]
    public void servo_settings_drive_the_servo_to_the_edited_angle_and_save_it()
    {
        int release = game.servo_settings.indexRelease.value;
        enter("SERVO SETTINGS");
        Assert.True(h.shows("HOOK BALL RELEASE"), h.report());
        hit(startButton);
        hit(rightFlipper);
        // Start, right, start edits the angle up by one and commits it, which drives servo 44 to
        // the new angle.
        hit(startButton);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("set_servo_degrees servo=44 angle=" + (release + 1)), 5), h.report());
        hit(backButton);
        hit(backButton);
        Assert.Equal(release + 1, (int)saved("_machine_servos.json", "indexRelease"));
        // The saved angle also becomes the first of the game's stored index angles.
        Assert.Equal(release + 1, game.indexDegreesStored[0]);
        leave();
        // The old angle is put back and applied.
        game.servo_settings.indexRelease.value = release;
        game.updateSettings();
    }

    [Fact]
    public void pricing_turns_free_play_off_and_attract_then_asks_for_credits()
    {
        enter("PRICING/REPLAY");
        Assert.True(h.shows("FREE PLAY"), h.report());
        hit(startButton);
        hit(rightFlipper);
        hit(backButton);
        hit(backButton);
        // One right press moves the stored choice index from its usual value to 1, which the game
        // reads as free play off.
        Assert.Equal(1, (int)saved("_machine_pricing.json", "free_play"));
        leave();
        Assert.False(game.coindropmode.freeplay);
        // Attract must then ask for credits, showing a count of zero within 15 seconds of ticks.
        Assert.True(h.ticksUntil(() => h.shows("CREDITS 0"), 50 * 15), h.report());
        // Free play is turned back on for the other tests.
        game.machine_pricing.free_play.value = true;
        game.updateSettings();
    }

    [Fact]
    public void leaving_a_settings_screen_without_a_change_writes_nothing()
    {
        // The file is removed first, so any write while leaving would bring it back and fail the
        // next assert.
        File.Delete("/game/game_settings/_machine_pricing.json");
        enter("PRICING/REPLAY");
        hit(startButton);
        hit(backButton);
        hit(backButton);
        Assert.NotNull(mode<menuSystem>());
        Assert.False(File.Exists("/game/game_settings/_machine_pricing.json"));
        leave();
        // Saving rewrites the deleted file from the values in memory.
        game.machine_pricing.Save();
    }

    [Fact]
    public void audits_show_the_counters_and_export_them_to_usb_media_mounted_on_entry()
    {
        int played = game.game_audits.total_seconds_played.value;
        // 3725 seconds is 1 hour, 2 minutes and 5 seconds, which the screen shows as 1:02:05.
        game.game_audits.total_seconds_played.value = 3725;
        // The export file's name carries the day's date in month-day-year form.
        string csv = "/game/media/TCM_audit_" + DateTime.Now.ToString("MM-dd-yy") + ".csv";
        enter("AUDITS");
        // Without media the export row is absent, and start on the screen writes no file.
        Assert.True(h.shows("TOTAL TIME PLAYED") && h.shows("1:02:05") && !h.shows("EXPORT TO USB"), h.report());
        hit(startButton);
        Assert.False(File.Exists(csv));
        leave();
        mounted("/game/media", () =>
        {
            // With a stick mounted, entering the screen offers the export, and start writes the
            // counter's raw seconds to the CSV.
            enter("AUDITS");
            Assert.True(h.shows("EXPORT TO USB"), h.report());
            hit(startButton);
            Assert.Contains("TOTAL TIME PLAYED,3725", File.ReadAllLines(csv));
            leave();
        });
        // The real counter is put back after the mount is gone.
        game.game_audits.total_seconds_played.value = played;
    }

    [Fact]
    public void switch_reports_sort_the_switches_by_their_edge_counts()
    {
        switch_log_structure standup = SwitchConfig.switchData.First(s => s.switchIndex == 28);
        // A count far above any other puts switch 28 at the top when the list is sorted by rising
        // edges.
        standup.risingEdges = 100000;
        enter("SWITCH REPORTS");
        Assert.True(h.shows("SWITCH INDEX"), h.report());
        hit(startButton);
        // Two starts change the sort from switch index to rising edges.
        hit(startButton);
        Assert.True(h.shows("RISING HIGH"), h.report());
        // The top row: column 1 the name, column 2 the rising edges.
        Assert.True(row("1_name_180 0", "MIDDLE SCOOP STANDUP BOTTOM") && row("2_name_180 0", "100000"), h.report());
        hit(rightFlipper);
        // One right press moves the page, after which the switch's name is no longer in that slot.
        Assert.False(row("1_name_180 1", "MIDDLE SCOOP STANDUP BOTTOM"), h.report());
        // The count is reset so the switch data is as before.
        standup.risingEdges = 0;
        leave();
    }

    /// <summary>
    /// Reads the log window's private static layout number, where 0 means the window is closed.
    /// </summary>
    static int showLog => (int)typeof(logoutput).GetField("show_log", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

    [Fact]
    public void utilities_read_the_error_log_in_the_log_window()
    {
        enter("UTILITIES");
        // The error log row is shown, and without a stick the screen says there is no USB media.
        Assert.True(h.shows("READ ERROR LOG") && h.shows("NO USB MEDIA"), h.report());
        hit(startButton);
        Assert.Equal(1, showLog);
        hit(backButton);
        Assert.Equal(0, showLog);
        Assert.NotNull(mode<menuUtilities>());
        leave();
    }

    [Fact]
    public void utilities_export_the_logs_to_usb_then_delete_them_and_unmount()
    {
        // A temporary folder stands for the stick's contents and is bind-mounted at /media, while
        // /game/media gets its own tmpfs for the game's media check.
        string stick = Directory.CreateTempSubdirectory("usb").FullName;
        File.WriteAllText("/game/logs/old.log", "a log");
        mounted("/media", () => mounted("/game/media", () =>
        {
            enter("UTILITIES");
            hit(rightFlipper);
            Assert.True(h.shows("EXPORT LOGS TO USB"), h.report());
            hit(startButton);
            Assert.True(h.shows("LOGS EXPORTED"), h.report());
            // Exporting packs the logs into a single tarball on the stick, empties the log folder
            // and takes /media off again.
            Assert.Empty(Directory.GetFiles("/game/logs"));
            Assert.Single(Directory.GetFiles(stick, "logs-*.tar.gz"));
            Assert.DoesNotContain(" /media ", File.ReadAllText("/proc/mounts"));
            // Two seconds and five ticks after the export the game is in its updating state.
            h.ticks(50 * 2 + 5);
            Assert.True(game.machinemode.game_updating);
            leave();
        }), stick);
        // The flag is cleared and the stick folder deleted once both mounts are gone.
        game.machinemode.game_updating = false;
        Directory.Delete(stick, true);
    }

    [Fact]
    public void utilities_load_a_software_update_from_usb_and_ask_for_a_restart()
    {
        mounted("/game/media", () =>
        {
            // The update folder on the stick holds one file whose contents can be found after the
            // copy.
            Directory.CreateDirectory("/game/media/TCM/update");
            File.WriteAllText("/game/media/TCM/update/update_test.txt", "new version");
            enter("UTILITIES");
            // Left from the first row wraps to the update row.
            hit(leftFlipper);
            Assert.True(h.shows("UPDATE SOFTWARE FROM USB"), h.report());
            hit(startButton);
            Assert.True(game.machinemode.game_updating);
            // Loading sets the updating flag, breathes LED 0 and within ten seconds asks for a
            // restart.
            Assert.True(h.realTimeUntil(() => h.cabinetSaid("breathe_led led=0"), 5), h.report());
            Assert.True(h.realTimeUntil(() => h.shows("RESTART GAME TO UPDATE"), 10), h.report());
            Assert.True(h.shows("LOAD COMPLETE"), h.report());
            // The stick's update files are copied into /game/code.
            Assert.Equal("new version", File.ReadAllText("/game/code/update_test.txt"));
            Assert.True(game.gameupdated);
            leave();
            // Once updated, start in attract must not begin a game.
            hit(startButton);
            Assert.False(game.gameStarted);
        });
        // The copied file and both flags are cleared so later tests run normally.
        File.Delete("/game/code/update_test.txt");
        game.machinemode.game_updating = false;
        game.gameupdated = false;
    }

    [Fact]
    public void burn_in_fires_the_coils_in_turn_until_stopped()
    {
        string[] coils = coilControl.coils.Keys.ToArray();
        // Pulse counts by position in the coil dictionary, taken before start so that new pulses
        // can be told from old ones.
        Func<int, int> pulses = c => pulsed(coils[c]);
        int first = pulses(0), second = pulses(1);
        enter("BURN-IN TESTS");
        Assert.True(h.shows("COIL BURN-IN"), h.report());
        hit(startButton);
        Assert.True(h.realTimeUntil(() => pulses(0) > first, 5), h.report());
        // The gap is set in milliseconds and waited in ticks at 50 a second: a 500 ms gap gives 25
        // + 5 = 30 ticks before the next coil is expected.
        h.ticks(50 * game.coil_settings.cycleTestGap.value / 1000 + 5);
        Assert.True(h.realTimeUntil(() => pulses(1) > second, 5), h.report());
        Assert.True(h.shows("ROUND 1"), h.report());
        hit(backButton);
        // Back stops the burn-in and logs the stop.
        Assert.True(h.logged("BURN-IN STOP: COIL BURN-IN"), h.report());
        int third = pulses(2);
        h.ticks(50 * 3);
        h.realTime(0.3);
        // Three seconds of ticks and 0.3 s of real time pass with no new pulse on the third coil.
        Assert.Equal(third, pulses(2));
        leave();
    }

    [Fact]
    public void the_volume_buttons_show_and_apply_the_volume_and_save_it_3_s_after_the_last_press()
    {
        int volume = game.volume;
        hit(volumeDown);
        // The volume is out of 20, and the master volume is that fraction: 10 down to 9 gives 9 /
        // 20 = 0.45.
        Assert.True(h.shows("VOLUME: " + (volume - 1) + "/20"), h.report());
        Assert.Equal((volume - 1) / 20f, audioHelper.soundManager.masterVolume);
        h.ticks(50 * 2);
        // Two seconds after the press the file still holds the old value.
        Assert.NotEqual(volume - 1, (int)saved("AV_settings.json", "main_volume"));
        h.ticks(50 * 1 + 5);
        // After three seconds and five ticks the new value is saved and the volume overlay is
        // gone.
        Assert.Equal(volume - 1, (int)saved("AV_settings.json", "main_volume"));
        Assert.False(h.shows("VOLUME:"), h.report());
        hit(volumeUp);
        h.ticks(50 * 3 + 5);
        // An up press saves the first volume back after the same delay, leaving the file as it
        // began.
        Assert.Equal(volume, (int)saved("AV_settings.json", "main_volume"));
    }

    [Fact]
    public void holding_back_for_3_s_shows_the_debug_overlay_with_the_last_switch_and_d_hides_it()
    {
        set(backButton, true);
        // Three seconds and five ticks of holding back are enough for the overlay to appear.
        h.ticks(50 * 3 + 5);
        set(backButton, false);
        // The last switch event is the button's release.
        Assert.True(h.shows("SW 94 BACKBUTTON_OFF") && h.shows("TROUGH TOTAL:") && h.shows("HOLD TOTAL:") && h.shows("LEATHERFACE"), h.report());
        set(13, true);
        // The overlay's last-switch line follows each new edge.
        Assert.True(h.shows("SW 13 LOWER RIGHT FLIPPER EOS_ON"), h.report());
        set(13, false);
        // The D key hides the overlay again.
        h.key(KeyCode.D);
        Assert.False(h.shows("TROUGH TOTAL:"), h.report());
    }

    [Fact]
    public void back_with_volume_up_held_opens_the_log_window_and_l_cycles_its_layouts()
    {
        int volume = game.volume;
        set(volumeUp, true);
        // Back pressed while volume up is held opens the log window in layout 2.
        hit(backButton);
        set(volumeUp, false);
        Assert.Equal(2, showLog);
        // L steps through layouts 3, 4 and 5 and back to 0, which closes the window.
        foreach (int layout in new[] { 3, 4, 5, 0 })
        {
            h.key(KeyCode.L);
            Assert.Equal(layout, showLog);
        }
        // W shows the bytes the board sends: a switch closing is 01 and its number.
        h.key(KeyCode.W);
        set(13, true);
        set(13, false);
        h.key(KeyCode.W);
        Assert.Contains("01 0D", (string)typeof(logoutput).GetField("warden_string", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
        // T opens the log beside it and logs each frame the game takes from the board's thread.
        h.key(KeyCode.T);
        Assert.Equal(4, showLog);
        hit(13);
        h.key(KeyCode.T);
        // guiState(0) closes the window before the log is checked.
        game.logScript.guiState(0);
        Assert.True(h.logged("THREAD->UNITY: 01-0D"), h.report());
        hit(volumeDown);
        // After the down press the volume must be where it was when the test began.
        Assert.Equal(volume, game.volume);
    }

    [Fact]
    public void the_keyboard_stands_in_for_the_cabinet_buttons()
    {
        // Return opens the menu.
        h.key(KeyCode.Return);
        Assert.True(h.shows("MENU SYSTEM"), h.report());
        // Right arrow and down arrow each step one category right, so two steps from SWITCH TEST
        // reach LIGHT TEST.
        h.key(KeyCode.RightArrow);
        h.key(KeyCode.DownArrow);
        Assert.True(h.shows("LIGHT TEST"), h.report());
        // Left arrow steps back to STUCK SWITCH TEST and S selects it.
        h.key(KeyCode.LeftArrow);
        h.key(KeyCode.S);
        Assert.NotNull(mode<menuStuckswitchTest>());
        // Escape backs out of the screen to the menu, on the same category.
        h.key(KeyCode.Escape);
        Assert.True(h.shows("STUCK SWITCH TEST") && h.shows("MENU SYSTEM"), h.report());
        // Up is the left flipper and the launch button at once: launch leaves the menu.
        h.key(KeyCode.UpArrow);
        Assert.False(game.menuActive);
    }

    [Fact]
    public void the_menu_button_during_a_game_ends_it_and_the_launch_button_leaves_the_menu()
    {
        // Start in attract begins a game, which must be running within 50 ticks.
        hit(startButton);
        Assert.True(h.ticksUntil(() => game.gameStarted, 50), h.report());
        // The menu button in a game ends the game, opens the menu and turns every LED off.
        hit(menuButton);
        Assert.True(h.shows("MENU SYSTEM"), h.report());
        Assert.False(game.gameStarted);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("set_all_leds rgb=0,0,0"), 5), h.report());
        // In the menu volume up steps one category right, from SWITCH TEST to STUCK SWITCH TEST.
        hit(volumeUp);
        Assert.True(h.shows("STUCK SWITCH TEST"), h.report());
        hit(launch);
        Assert.True(h.ticksUntil(() => !game.menuActive && game.attractmode.modestarted, 50), h.report());
    }

    [Fact]
    public void gameplay_settings_send_the_apron_brightness_to_the_board_while_it_is_edited()
    {
        enter("GAMEPLAY SETTINGS");
        // Fourteen rows down is APRON BRIGHTNESS.
        scroll(14);
        Assert.True(h.shows("APRON BRIGHTNESS"), h.report());
        int percent = game.gameplay_settings.apron_brightness.value;
        hit(startButton);
        hit(leftFlipper);
        // The brightness is a percent sent as a PWM out of 128 with integer division: one left
        // step from 50 sends 40 * 128 / 100 = 51 on coil 24.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("set_pwm coil=24 pwm=" + (percent - 10) * 128 / 100), 5), h.report());
        // One step right puts the brightness back before leaving, so the saved value does not
        // change.
        hit(rightFlipper);
        leave();
    }

    [Fact]
    public void a_setting_steps_within_its_range_a_list_of_choices_wraps_and_both_load_back_as_saved()
    {
        // Settings objects are built on their own files, so these steps touch none of the game's
        // settings.
        gameplay_Settings g = new gameplay_Settings("oper_test.json");
        setting_options apron = g.apron_brightness;
        // The brightness starts at 50 and steps by 10, so one step up gives 60.
        apron.inc();
        Assert.Equal(60, apron.value);
        apron.value = 100;
        // At the top of the range a step up leaves 100, and at the bottom a step down leaves 0.
        apron.inc();
        Assert.Equal(100, apron.value);
        apron.value = 0;
        apron.dec();
        Assert.Equal(0, apron.value);
        price_replay_Settings p = new price_replay_Settings("oper_test2.json");
        Assert.Equal("PULSE COUNT", p.credit_type.value);
        // One step up from PULSE COUNT gives COIN COUNT; two steps down come back to COIN COUNT,
        // so the list wraps round.
        p.credit_type.inc();
        Assert.Equal("COIN COUNT", p.credit_type.value);
        p.credit_type.dec();
        p.credit_type.dec();
        Assert.Equal("COIN COUNT", p.credit_type.value);
        p.Save();
        g.Save();
        // Loading a saved file must give back the last values set, the list choice and the range
        // setting alike.
        Assert.Equal("COIN COUNT", ((price_replay_Settings)p.Load()).credit_type.value);
        Assert.Equal(0, ((gameplay_Settings)g.Load()).apron_brightness.value);
    }

    // A mode whose switch handler fails, as a fault in the game's code would.
    class faulty : Mode
    {
        public faulty(pinballController game) : base(game, 50, "faulty", "test") { }
        /// <summary>
        /// Throws when the game calls it for the switch, so a close of switch 13 raises a fault
        /// inside the game's switch handling.
        /// </summary>
        public bool sw_right_eos_active() { throw new InvalidOperationException("a fault"); }
    }

    [Fact]
    public void after_a_fault_the_error_log_shows_48v_is_cut_and_the_menu_points_to_the_log()
    {
        AV_Settings av = game.AV_settings;
        // The three settings make a fault open the error log, cut 48V and mark the menu; they are
        // applied before the fault.
        av.showErrorLog.value = true;
        av.disable48VonError.value = true;
        av.showCreditDot.value = true;
        game.updateSettings();
        faulty m = new faulty(game);
        game.add_mode(m);
        // The count of 48V cuts so far lets the wait see a new one.
        int cuts = said("disable_48V");
        set(13, true);
        set(13, false);
        // The mode is removed straight after the fault, so later tests do not trip it.
        game.modes.Remove(m);
        // The fault is logged with this tag, spelled as the game writes it, and the log window
        // opens in layout 1.
        Assert.True(h.logged("<CRITCAL ERROR>"), h.report());
        Assert.Equal(1, showLog);
        Assert.True(h.realTimeUntil(() => said("disable_48V") > cuts, 5), h.report());
        // The log window is closed before the menu is opened.
        game.logScript.guiState(0);
        hit(menuButton);
        // The menu's top screen then tells the operator to read the error log.
        Assert.True(h.shows("ERRORS LOGGED - SEE UTILITIES/READ ERROR LOG"), h.report());
        leave();
        // All three settings are turned off again and applied for the other tests.
        av.showErrorLog.value = av.disable48VonError.value = av.showCreditDot.value = false;
        game.updateSettings();
    }
}
