// Machine, attract and idle jobs, and credits, starting a game and its players, run from the start
// (host scene and loop, cabinet stand-in), with the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Both test classes join the xUnit collection "cabinet", so their tests never run in parallel with
/// each other. They share the files under /game and static state such as audioHelper,
/// highscoreHandler and delaySystem.
/// </summary>
[Collection("cabinet")]
public class AttractStartTests
{
    /// <summary>
    /// Switch numbers of the trough. attract() closes all of them, and tests open or close single
    /// entries by index, up to trough[6].
    /// </summary>
    static readonly int[] trough = Harness.trough;
    /// <summary>
    /// Switch numbers as the harness takes them in "open N" and "close N" lines.
    /// </summary>
    const int shooter = 7, rightTrapBall = 9, leftFrontScoop = 19, diverterDown = 43;
    const int rightFlipper = 80, leftFlipper = 86, startButton = 87, backButton = 94;

    // Boots until attract starts: the board's scans in real time, the rest in game ticks.
    static Harness boot(params int[] closed)
    {
        // Deleting the saved table makes attract show the default scores, which the screen test
        // checks as DALTON and 50,000,000.
        File.Delete("/game/game_settings/highscores.json");
        Harness h = Harness.Start(true, closed);
        // The first wait's limit is in real seconds. The ticksUntil limits count ticks at 50 per
        // second, so 50 * 30 is 30 s of game time.
        Assert.True(h.realTimeUntil(() => h.game != null && h.game.switchStatusCreatesEdges, 20), h.report());
        Assert.True(h.ticksUntil(() => h.game.attractmode.modestarted, 50 * 30), h.report());
        return h;
    }

    // Boots with the balls at rest in the trough and the orbit diverter down; the boot sweep ends.
    static Harness attract(bool freePlay = true)
    {
        Harness h = boot(trough.Append(diverterDown).ToArray());
        // 50 * 8 ticks is 8 s, which covers the sweep's eight 0.75 s steps. Seven balls is the
        // count when every trough switch is closed.
        Assert.True(h.ticksUntil(() => h.game.trough.countTroughBalls() == 7 && !h.game.myballsearch.bootSearchActive, 50 * 8), h.report());
        // Free play is written and then updateSettings is called; tests that change pricing later
        // do it the same way.
        h.game.machine_pricing.free_play.value = freePlay;
        h.game.updateSettings();
        return h;
    }

    // The board lines from index `from` on that pulse the named coil.
    static List<int> pulses(Harness h, string coilName, int from = 0)
    {
        // Matches "WARDEN pulse" with any non-space suffix, then "coil=" or "which=" and the
        // coil's index, then a space or the line's end. The ( |$) keeps index 5 from matching
        // "coil=51".
        string pattern = @"^WARDEN pulse\S* (coil|which)=" + coilControl.coils[coilName].index + "( |$)";
        List<string> lines = h.cabinetLines();
        // Returns line positions rather than the lines, so callers can compare pulse order and
        // pass a position as `from` to said(). With from equal to the line count, the range is
        // empty.
        return Enumerable.Range(from, lines.Count - from).Where(i => Regex.IsMatch(lines[i], pattern)).ToList();
    }

    /// <summary>
    /// Prefix match on board lines at position `from` or later.
    /// </summary>
    static bool said(Harness h, string s, int from) => h.cabinetLines().Skip(from).Any(l => l.StartsWith(s));

    [Fact]
    public void a_broken_switch_reports_file_is_written_again_from_the_switches()
    {
        string reports = "/game/audits/_switch_reports.json";
        // A truncated JSON array, so the reports file cannot be read as written.
        File.WriteAllText(reports, "[{");
        try
        {
            using Harness h = boot();
            // The switch list is still complete, so it did not come from the broken file.
            Assert.Contains(SwitchConfig.switchData, s => s.switchName == "right_select");
            Assert.Contains("right_select", File.ReadAllText(reports));
        }
        finally
        {
            // Removed so that later boots do not find this file.
            File.Delete(reports);
        }
    }

    [Fact]
    public void boot_loads_the_audio_sweeps_every_ejector_then_starts_attract()
    {
        using Harness h = Harness.Start(true);
        // The loading screen must show all three audio counts within 10 s of real time.
        Assert.True(h.realTimeUntil(() => h.shows("LOADING AUDIO") && h.shows("SFX:") && h.shows("VOICE:") && h.shows("MUSIC:"), 10), h.report());
        Assert.True(h.realTimeUntil(() => h.game.attractmode.modestarted, 30), h.report());
        Assert.False(h.shows("LOADING AUDIO"), h.report());
        // The sweep is still running when attract starts, so the next waits see its whole course.
        Assert.True(h.game.myballsearch.bootSearchActive);
        // Eight steps 0.75 s apart: the ejectors fire in order, then 48V goes off.
        Assert.True(h.ticksUntil(() => !h.game.myballsearch.bootSearchActive, 50 * 7), h.report());
        // upper_PF_VUK is the sweep's last ejector. As everywhere in this file, board lines are
        // polled in real time.
        Assert.True(h.realTimeUntil(() => pulses(h, "upper_PF_VUK").Count > 0, 5), h.report());
        // Takes the first pulse position of each coil; First() throws if a coil never pulsed.
        // Example: positions 3, 5, 8, 10, 12 sort to themselves and pass, while 5, 3, ... would
        // fail.
        int[] order = new[] { "left_middle_scoop", "rear_door_scoop", "left_front_scoop", "autofire", "upper_PF_VUK" }.Select(c => pulses(h, c).First()).ToArray();
        Assert.Equal(order.OrderBy(i => i), order);
        // 48V must go off after the last ejector's pulse line.
        Assert.True(h.realTimeUntil(() => said(h, "WARDEN disable_48V", order.Last()), 5), h.report());
    }

    [Fact]
    public void the_boot_sweep_stops_early_once_the_balls_are_home_or_all_but_one_when_allowed()
    {
        using Harness h = attract();
        pinballController game = h.game;
        // Restarts the sweep with all seven balls home. `from` then limits later pulse checks to
        // lines written after the restart.
        game.myballsearch.bootSearchStart();
        int from = h.cabinetLines().Count;
        // One ball short and not allowed: the trough settles and the sweep goes on.
        game.allowGameStartWith1BallMissing = false;
        h.send("open " + trough[0]);
        h.ticks(55);
        Assert.True(game.myballsearch.bootSearchActive);
        game.allowGameStartWith1BallMissing = true;
        // The count stays at six because trough[0] is still open. Only the allowed flag has
        // changed before the trough settles again.
        h.send("open " + trough[1]);
        h.send("close " + trough[1]);
        h.ticks(55);
        Assert.False(game.myballsearch.bootSearchActive);
        // Stopped before its last step (the upper VUK).
        h.ticks(50 * 6);
        Assert.Empty(pulses(h, "upper_PF_VUK", from));
    }

    // The attract screen `before` turns to the next after `seconds`.
    static void turns(Harness h, double seconds, int before)
    {
        // Stops 5 ticks short, where the screen must still be `before`; it must then turn within
        // the next 15 ticks. Example: 12 s gives 595 ticks on screen 0, then screen 1 by tick 610.
        // Screens 0 to 4 cycle, so (4 + 1) % 5 wraps to 0.
        h.ticks((int)(50 * seconds) - 5);
        Assert.Equal(before, h.game.attractmode.which_vid);
        Assert.True(h.ticksUntil(() => h.game.attractmode.which_vid == (before + 1) % 5, 15), h.report());
        h.ticks(5);
    }

    [Fact]
    public void attract_turns_its_screens_and_runs_the_red_chase()
    {
        using Harness h = boot();
        // The fang club video for 12 s, then the grand champion (a blank name reads DALTON), the
        // top scores, the mode records, the last game, and round again.
        Assert.False(h.shows("GRAND CHAMPION"), h.report());
        turns(h, 12, 0);
        Assert.True(h.shows("GRAND CHAMPION") && h.shows("DALTON") && h.shows("50,000,000"), h.report());
        turns(h, 8, 1);
        Assert.True(h.shows("TOP SCORES") && h.shows("1ST") && h.shows("5TH") && !h.shows("GRAND CHAMPION"), h.report());
        turns(h, 14, 2);
        // The mode title comes from record 0 of highscoreHandler, so the check follows whatever
        // mode that entry names.
        Assert.True(h.shows("TOP " + highscoreHandler.getModeNamePlayerAndScore(0).mode) && !h.shows("TOP SCORES"), h.report());
        turns(h, 15, 3);
        Assert.True(h.shows("LAST GAME") && !h.shows("TOP "), h.report());
        turns(h, 13, 4);
        Assert.False(h.shows("LAST GAME"), h.report());
        // The red chase runs down the LEDs 96 to 76.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("led=96 count=1 r=255 g=0 b=0") && h.cabinetSaid("led=77 count=1 r=255 g=0 b=0"), 5), h.report());
    }

    // Attract without the board: the machine counts as ready, the screens are stepped by hand.
    static Harness attractAlone()
    {
        File.Delete("/game/game_settings/highscores.json");
        // Without the board nothing reports the machine ready, so machine_ready is set by hand
        // after the audio has loaded.
        Harness h = Harness.Start(false);
        Assert.True(h.ticksUntil(() => h.logged("AUDIO LOADED"), 50 * 30), h.report());
        h.game.machine_ready = true;
        return h;
    }

    [Fact]
    public void the_dialog_takes_the_short_last_game_slot_on_the_first_and_every_55th_visit()
    {
        using Harness h = attractAlone();
        attractMode a = h.game.attractmode;
        // The dialog setting is switched on. start_attract is then raised by hand, because
        // attractAlone does not start attract.
        h.game.AV_settings.attract_mode_dialog.value = true;
        h.game.callEvent("start_attract");
        h.ticks(1);
        List<int> dialogs = new List<int>();
        for (int visit = 1; visit <= 56; visit++)
        {
            while (a.which_vid != 4)
            {
                // next_vid(1) moves one screen forward. The loop walks to screen 4 on each visit.
                a.next_vid(1);
                h.ticks(1);
            }
            // A remaining delay above 40 on the screen timer tells the dialog slot from the plain
            // last game screen.
            if (delaySystem.getRemainingTime("next_attract_screen", a.Name) > 40)
            {
                dialogs.Add(visit);
                Assert.Equal("attract_dialog", audioHelper.soundManager.voice_channel.clip.name);
            }
            else
            {
                Assert.True(h.ticksUntil(() => h.shows("LAST GAME"), 2), h.report());
            }
            // Leaves screen 4 so the next visit starts from the following screen.
            a.next_vid(1);
        }
        Assert.Equal(new List<int> { 1, 56 }, dialogs);
    }

    [Fact]
    public void after_a_game_attract_opens_on_the_long_last_game_and_a_new_game_ends_attract()
    {
        using Harness h = attractAlone();
        pinballController game = h.game;
        highscoreHandler.last_scores.Clear();
        // Player 2 scored 0, which the listing below must leave out.
        highscoreHandler.last_scores.AddRange(new long[] { 1234, 0, 5678 });
        // With gameJustEnded set, attract opens on screen 5 (the long last game) instead of screen
        // 0.
        game.gameJustEnded = true;
        game.callEvent("start_attract");
        Assert.True(h.ticksUntil(() => h.shows("LAST GAME"), 3), h.report());
        Assert.Equal(5, game.attractmode.which_vid);
        // Only players who scored are listed, each on their own row.
        Assert.True(h.shows("1,234") && h.shows("PLAYER 3") && h.shows("5,678") && !h.shows("PLAYER 2"), h.report());

        game.callEvent("game_started");
        h.ticks(2);
        // game_started ends attract within two ticks.
        Assert.False(game.attractmode.modestarted);
        h.ticks(50 * 30);
        Assert.Equal(5, game.attractmode.which_vid);
        // After 30 s nothing has advanced: the screen is still 5 and the next_ls delay has no time
        // left.
        Assert.Equal(0, delaySystem.getRemainingTime("next_ls", game.attractmode.Name));
    }

    [Fact]
    public void the_flippers_browse_the_attract_screens_and_both_jump_to_the_long_last_game()
    {
        using Harness h = boot();
        // The arrow keys stand for the flippers here; right steps from screen 0 to 1.
        h.key(KeyCode.RightArrow);
        Assert.True(h.shows("GRAND CHAMPION"), h.report());
        // The other flipper after the 15-tick window steps back; from the first screen it wraps
        // to the short last game.
        h.ticks(16);
        h.key(KeyCode.LeftArrow);
        h.ticks(16);
        h.key(KeyCode.LeftArrow);
        Assert.Equal(4, h.game.attractmode.which_vid);
        Assert.True(h.shows("LAST GAME"), h.report());
        // The other flipper within 15 ticks: the long last game, 25 s, then the fang club.
        h.key(KeyCode.RightArrow);
        Assert.Equal(5, h.game.attractmode.which_vid);
        Assert.True(h.shows("LAST GAME"), h.report());
        // 25 s plus two ticks ends the long screen, and attract returns to screen 0.
        h.ticks(50 * 25 + 2);
        Assert.Equal(0, h.game.attractmode.which_vid);
    }

    [Fact]
    public void a_stray_ball_found_while_idle_is_kicked_home_and_48V_goes_off_after()
    {
        using Harness h = attract();
        // Only board lines written after the stray ball are checked.
        int from = h.cabinetLines().Count;
        h.send("close " + leftFrontScoop);
        Assert.True(h.ticksUntil(() => h.logged("BALL IN: [left_front_scoop] returning to trough..."), 50 * 2), h.report());
        h.ticks(30);
        Assert.True(h.realTimeUntil(() => pulses(h, "left_front_scoop", from).Count > 0, 5), h.report());
        int kick = pulses(h, "left_front_scoop", from)[0];
        // 48V came on for the kick and is still on at the kick's line.
        Assert.True(said(h, "WARDEN enable_48V", from) && !said(h, "WARDEN disable_48V", kick), h.report());
        h.ticks(50 * 3);
        // Three seconds after the kick, 48V has been switched off.
        Assert.True(h.realTimeUntil(() => said(h, "WARDEN disable_48V", kick), 5), h.report());
    }

    [Fact]
    public void the_idle_search_waits_for_the_boot_sweep_and_for_the_game()
    {
        using Harness h = attract();
        pinballController game = h.game;
        // The trap switch closes while the sweep runs; the idle search must not report it yet.
        game.myballsearch.bootSearchStart();
        h.send("close " + rightTrapBall);
        h.ticks(50 * 5);
        Assert.False(h.logged("BALL IN: [right_trap_ball]"), h.report());
        // By the end of these seven seconds the sweep's steps are past, so only gameActive holds
        // the search back.
        game.machinemode.gameActive = true;
        h.ticks(50 * 2);
        Assert.False(h.logged("BALL IN: [right_trap_ball]"), h.report());
        game.machinemode.gameActive = false;
        // Once the game is inactive, the idle search finds the ball within 2 s.
        Assert.True(h.ticksUntil(() => h.logged("BALL IN: [right_trap_ball]"), 50 * 2), h.report());
    }

    /// <summary>
    /// True if any SFX channel is playing the named clip. Channels with no clip are skipped.
    /// </summary>
    static bool sfx(string clip) => audioHelper.soundManager.sfx_channel.Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);

    [Fact]
    public void start_takes_the_game_from_attract_to_the_first_ball()
    {
        using Harness h = attract();
        pinballController game = h.game;
        int from = h.cabinetLines().Count;
        h.send("close " + startButton);
        // The flash sound and the player 1 splash come on the press, before the switch opens
        // again.
        Assert.True(sfx("flash"), h.report());
        Assert.Equal("playerAdd_1", game.display.video_splash_get_current_name());
        h.send("open " + startButton);
        Assert.True(h.ticksUntil(() => game.gameStarted && game.getPlayerCount() == 1 && game.ball == 1, 50), h.report());
        Assert.False(game.attractmode.modestarted);
        // A trough pulse after `from` shows the first ball being served.
        Assert.True(h.realTimeUntil(() => pulses(h, "trough", from).Count > 0, 5), h.report());
    }

    [Fact]
    public void start_waits_for_the_boot_sweep_and_for_every_ball_and_a_missing_one_restarts_the_sweep()
    {
        using Harness h = attract();
        pinballController game = h.game;
        game.myballsearch.bootSearchStart();
        // A start press during the sweep is ignored, so no game starts.
        h.hit(startButton);
        h.ticks(25);
        Assert.False(game.gameStarted);
        h.ticks(50 * 6);
        Assert.False(game.myballsearch.bootSearchActive);

        // Two balls out: the next start asks for them and restarts the sweep instead of starting a
        // game.
        h.send("open " + trough[0]);
        h.send("open " + trough[1]);
        h.ticks(60);
        h.hit(startButton);
        Assert.True(h.shows("INSTALL 2 BALLS"), h.report());
        Assert.True(game.myballsearch.bootSearchActive);
        Assert.False(game.gameStarted);

        // One ball short starts only when the setting allows it.
        h.send("close " + trough[1]);
        game.allowGameStartWith1BallMissing = true;
        // Six seconds for the restarted sweep to finish before the next press.
        h.ticks(50 * 6);
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.gameStarted, 50), h.report());
    }

    // Start, then the trough serves the first ball to the shooter lane, where the skill shot waits.
    static void startAndServe(Harness h)
    {
        h.hit(startButton);
        // Waits in real time until launch_lifecycle reaches 4, then plays the ball leaving the
        // last trough switch and landing on the shooter lane.
        Assert.True(h.realTimeUntil(() => h.game.trough.launch_lifecycle == 4, 10), h.report());
        h.send("open " + trough[6]);
        h.send("close " + shooter);
        Assert.True(h.ticksUntil(() => h.game.bbqMode.shooterIsLoaded && h.game.bbqMode.skillShotActive, 100), h.report());
    }

    [Fact]
    public void holding_a_flipper_at_start_chooses_the_lit_mode_of_each_pair()
    {
        using Harness h = attract();
        // The left flipper is held closed through the start press and is never opened.
        h.send("close " + leftFlipper);
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => h.game.getPlayerCount() == 1, 50), h.report());
        Player p = h.game.players[0];
        // Each pair has one mode on and one off; the left flipper picks hitchhiker, gas station,
        // leatherface and grave.
        Assert.True(p.hitchhikerEnable && p.gasStationEnable && p.leatherfaceEnable && p.graveEnable);
        Assert.False(p.theCookEnable || p.grandpaEnable || p.familyEnable || p.woodsChaseEnable);
    }

    [Fact]
    public void the_service_button_gives_a_credit_in_attract_unless_on_free_play()
    {
        using Harness h = attract(false);
        int from = h.cabinetLines().Count;
        // Free play is off, so the service button adds one credit and the start light is switched
        // on.
        h.hit(backButton);
        Assert.Equal(1, h.game.coindropmode.credits);
        Assert.True(h.shows("CREDITS 1 - PRESS START"), h.report());
        Assert.True(h.realTimeUntil(() => said(h, "WARDEN set_cabinet_lights start=on", from), 5), h.report());

        h.game.machine_pricing.free_play.value = true;
        h.game.updateSettings();
        // On free play the button adds nothing, and the count stays at 1.
        h.hit(backButton);
        Assert.Equal(1, h.game.coindropmode.credits);
    }

    [Fact]
    public void start_on_ball_1_adds_players_up_to_four()
    {
        using Harness h = attract();
        pinballController game = h.game;
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 1, 50), h.report());
        h.send("close " + startButton);
        // The splash and sound come on the press, while the count is still 1.
        Assert.Equal("playerAdd_2", game.display.video_splash_get_current_name());
        Assert.True(sfx("player_added"), h.report());
        Assert.Equal(1, game.getPlayerCount());
        h.send("open " + startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 2, 25), h.report());
        // Three more presses, 26 ticks apart, bring the count to four.
        for (int i = 0; i < 3; i++)
        {
            h.hit(startButton);
            h.ticks(26);
        }
        Assert.Equal(4, game.getPlayerCount());
        Assert.Equal("playerAdd_4", game.display.video_splash_get_current_name());
        // A fifth is refused.
        h.hit(startButton);
        h.ticks(26);
        Assert.Equal(4, game.getPlayerCount());
        Assert.NotEqual("playerAdd_5", game.display.video_splash_get_current_name());
    }

    [Fact]
    public void each_added_player_takes_a_credit_and_none_joins_after_ball_1()
    {
        using Harness h = attract(false);
        pinballController game = h.game;
        // Two credits pay for two players; a third press with no credit left adds nobody.
        game.coindropmode.credits = 2;
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 1, 50), h.report());
        h.hit(startButton);
        h.ticks(26);
        Assert.Equal(2, game.getPlayerCount());
        Assert.Equal(0, game.coindropmode.credits);
        h.hit(startButton);
        h.ticks(26);
        Assert.Equal(2, game.getPlayerCount());

        game.coindropmode.credits = 1;
        // Past ball 1, a press neither adds a player nor takes the credit.
        game.ball = 2;
        h.hit(startButton);
        h.ticks(26);
        Assert.Equal(2, game.getPlayerCount());
        Assert.Equal(1, game.coindropmode.credits);
    }

    [Fact]
    public void holding_start_on_ball_1_removes_the_last_player_then_restarts_for_the_current_one()
    {
        using Harness h = attract();
        pinballController game = h.game;
        startAndServe(h);
        // The press adds player 2; held 5 s, the last player goes again.
        h.send("close " + startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 2, 30), h.report());
        Assert.True(h.ticksUntil(() => h.shows("PLAYER 2 REMOVED"), 50 * 5), h.report());
        Assert.True(sfx("wrong_path"), h.report());
        // A second later the message is still up and the count is 1.
        h.ticks(50);
        Assert.True(h.shows("PLAYER 2 REMOVED"), h.report());
        Assert.Equal(1, game.getPlayerCount());
        // Held on: player 1 is the one up, so the game restarts.
        Assert.True(h.ticksUntil(() => h.shows("GAME RESTARTED"), 50 * 5 + 5), h.report());
        Assert.True(h.ticksUntil(() => game.gameStarted && game.getPlayerCount() == 1 && game.ball == 1, 50), h.report());
    }

    [Fact]
    public void holding_start_restarts_from_ball_2_and_with_the_left_flipper_ends_the_game()
    {
        using Harness h = attract();
        pinballController game = h.game;
        startAndServe(h);
        game.ball = 2;
        // Let go too soon: nothing.
        h.send("close " + startButton);
        // Four seconds of holding is too short to restart.
        h.ticks(50 * 4);
        h.send("open " + startButton);
        h.ticks(50 * 2);
        Assert.False(h.shows("GAME RESTARTED"), h.report());
        h.send("close " + startButton);
        // Five seconds of holding restarts on release, and the game goes back to ball 1.
        h.ticks(50 * 5);
        h.send("open " + startButton);
        Assert.True(h.shows("GAME RESTARTED"), h.report());
        Assert.True(h.ticksUntil(() => game.gameStarted && game.ball == 1, 50), h.report());

        Assert.True(h.ticksUntil(() => game.bbqMode.skillShotActive, 100), h.report());
        // Left flipper and start held together for 5 s end the game, and attract starts again.
        h.send("close " + leftFlipper);
        h.send("close " + startButton);
        h.ticks(50 * 5 + 2);
        Assert.False(game.gameStarted);
        Assert.True(game.attractmode.modestarted);
    }
}
