// The ball's way through a game: serve, plunge, skill shots, ball save, ball search, tilt, the
// end-of-ball bonus, extra and bonus balls, the game's end and the match, played against the
// cabinet stand-in from the start.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

[Collection("cabinet")]
public class BallFlowTests : System.IDisposable
{
    static readonly int[] trough = Harness.trough;
    const int shooter = 7, launch = 85, leftFlipper = 86, startButton = 87, tilt = 84, troughjam = 48,
        dropTarget = 29, leftOrbit = 25, frontScoop = 19, rightRamp2 = 52, standupB = 30, doorScoop = 24;

    // A game's end saves the gameplay settings: the next start gets the defaults again (three balls).
    public void Dispose()
    {
        File.Delete("/game/game_settings/gameplay_settings.json");
        File.Delete("/game/game_settings/_machine_pricing.json");
    }

    // Boots into attract with the seven balls at rest in the trough and the orbit diverter down
    // (diverter_down 43), on free play, once the boot sweep is over.
    static Harness attract()
    {
        File.Delete("/game/game_settings/highscores.json");
        Harness h = Harness.Start(true, 49, 6, 5, 4, 3, 2, 1, 43);
        Assert.True(h.realTimeUntil(() => h.game != null && h.game.switchStatusCreatesEdges, 20), h.report());
        Assert.True(h.ticksUntil(() => h.game.attractmode.modestarted && h.game.trough.countTroughBalls() == 7 && !h.game.myballsearch.bootSearchActive, 50 * 40), h.report());
        h.game.machine_pricing.free_play.value = true;
        h.game.updateSettings();
        return h;
    }

    // The first board line of the game: the boot sweep's coil pulses before it are not counted.
    static int from;

    static Harness started(System.Action<pinballController> setup = null)
    {
        Harness h = attract();
        setup?.Invoke(h.game);
        from = 0;
        h.hit(startButton);
        // The game's first coil pulse is the trough's kick of ball 1.
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 5), h.report());
        Assert.True(arrived(() => pulses(h, "trough").Count > 0), h.report());
        from = h.cabinetLines().IndexOf(pulses(h, "trough")[0]);
        return h;
    }

    // Waits, without running the game, for the board commands already sent to reach the cabinet.
    static bool arrived(System.Func<bool> done)
    {
        for (int i = 0; i < 250 && !done(); i++)
        {
            Thread.Sleep(20);
        }
        return done();
    }

    // The value of the text object the game named name ("text text_<name>_<layer>: value"), or null.
    static string text(Harness h, string name)
    {
        string shown = h.screen().Find(l => System.Text.RegularExpressions.Regex.IsMatch(l, "^text text_" + System.Text.RegularExpressions.Regex.Escape(name) + "_(base|splash)_layer_[AB]: "));
        return shown?.Substring(shown.IndexOf(": ") + 2);
    }

    // The board commands of the game that pulse a coil.
    static List<string> pulses(Harness h, string coil) => h.pulses(coil, from);

    // The trough's kick moves the top ball of the stack into the shooter lane.
    static void load(Harness h, int top = 1)
    {
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 10), h.report());
        h.send("open " + top);
        h.send("close " + shooter);
    }

    // A new ball: loaded, with the skill shot up.
    static void serve(Harness h)
    {
        load(h);
        Assert.True(h.ticksUntil(() => h.game.bbqMode.shooterIsLoaded && h.game.bbqMode.skillShotActive, 100), h.report());
    }

    // Launch pressed and released: the autofire throws the ball out of the lane.
    static void plunge(Harness h)
    {
        h.send("close " + launch);
        h.ticks(10);
        h.send("open " + launch);
        h.send("open " + shooter);
        Assert.True(h.ticksUntil(() => h.game.trough.canDrain, 50), h.report());
    }

    [Fact]
    public void a_served_ball_is_plunged_on_the_launch_release_and_its_first_launch_starts_the_save_and_the_search()
    {
        using Harness h = started();
        pinballController game = h.game;
        Assert.True(arrived(() => pulses(h, "trough").Count == 1), h.report());
        serve(h);
        Assert.True(h.shows("SKILL SHOT") && h.shows("HOLD LAUNCH"), h.report());

        h.send("close " + launch);
        Assert.True(h.shows("RELEASE"), h.report());
        Assert.Equal("5", text(h, "holdTimer"));
        h.ticks(55);
        Assert.Equal("4", text(h, "holdTimer"));
        Assert.False(game.ballsavemode.standardSaveActive);
        h.send("open " + launch);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 1), h.report());
        Assert.StartsWith("WARDEN pulse_for_ms", pulses(h, "autofire")[0]);
        h.send("open " + shooter);
        h.ticks(15);
        Assert.True(game.ballsavemode.standardSaveActive);
        Assert.True(game.ballsearch.searchEnabled);
        Assert.True(game.trough.canDrain);
    }

    // The power of each timed trough pulse the board received ("... ms=P").
    static List<string> troughPowers(Harness h)
    {
        return pulses(h, "trough").FindAll(l => l.Contains(" ms=")).ConvertAll(l => l.Substring(l.IndexOf(" ms=") + 4));
    }

    [Fact]
    public void a_load_that_never_reaches_the_shooter_is_retried_harder_and_the_fifth_try_shows_the_load_or_the_jam_error()
    {
        using Harness h = started();
        pinballController game = h.game;
        int power = game.coil_settings.trough.value;
        Assert.True(h.ticksUntil(() => game.trough.launch_lifecycle == 4, 50 * 10), h.report());
        Assert.True(h.ticksUntil(() => h.shows("TROUGH LOAD ERROR"), 50 * 12), h.report());
        Assert.True(arrived(() => troughPowers(h).Count == 3), h.report());
        Assert.Equal(new List<string> { "" + (power + 1), "" + (power + 2), "" + (power + 3) }, troughPowers(h));

        // The next round waits longer; a ball on the jam switch raises the power by 3 a try.
        h.send("close " + troughjam);
        Assert.True(h.ticksUntil(() => h.shows("TROUGH BALL JAM ERROR"), 50 * 90), h.report());
        Assert.True(arrived(() => troughPowers(h).Count == 6), h.report());
        Assert.Equal(new List<string> { "" + (power + 3), "" + (power + 6), "" + (power + 9) }, troughPowers(h).GetRange(3, 3));
    }

    [Fact]
    public void a_ball_on_the_jam_switch_between_loads_gets_kicks_of_rising_power_then_the_clear_error()
    {
        using Harness h = started();
        serve(h);
        plunge(h);
        int power = h.game.coil_settings.trough.value;
        h.send("close " + troughjam);
        Assert.True(h.ticksUntil(() => h.shows("TROUGH BALL JAM CLEAR ERROR"), 50 * 20), h.report());
        Assert.True(arrived(() => troughPowers(h).Count == 4), h.report());
        Assert.Equal(new List<string> { "" + power, "" + (power + 2), "" + (power + 4), "" + (power + 6) }, troughPowers(h));
    }

    [Fact]
    public void a_ball_that_rolls_back_into_the_shooter_during_play_is_fired_out()
    {
        using Harness h = started();
        serve(h);
        plunge(h);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 1), h.report());
        h.send("close " + shooter);
        h.ticks(40);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
    }

    [Fact]
    public void a_held_launch_fires_when_its_countdown_runs_out_and_the_launch_time_out_presses_for_the_player()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        // Held on: the ball goes by itself once the BALL LAUNCH HOLD countdown passes zero.
        h.send("close " + launch);
        h.ticks(50 * ((int)game.ball_launch_SS_holdTime + 1) - 40);
        Assert.False(game.bbqMode.skillShotLaunched);
        h.ticks(45);
        Assert.True(game.bbqMode.skillShotLaunched);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 1), h.report());

        // With BALL LAUNCH TIME OUT set, no press at all: a press and release come after that many seconds.
        h.send("open " + launch);
        game.ballLaunchTimeoutSeconds = 3;
        game.bbqMode.startSkillShot();
        game.bbqMode.shooterIsLoaded = true;
        h.ticks(50 * 3 - 5);
        Assert.False(game.bbqMode.skillShotLaunched);
        h.ticks(10);
        Assert.True(game.bbqMode.skillShotLaunched);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
    }

    [Fact]
    public void the_drop_target_after_the_launch_scores_the_locked_skill_shot_value_and_the_target_is_raised_again()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        h.send("close " + launch);
        long value = long.Parse(text(h, "value_SS").Replace(",", ""));
        h.send("open " + launch);
        h.send("open " + shooter);
        Assert.False(game.logicMode.modeProgress);
        h.send("close " + dropTarget);
        h.ticks(20);
        Assert.Equal("skillshot_get", game.display.video_splash_get_current_name());
        Assert.Equal(value, game.getPlayerScore(1));
        Assert.Equal(400000, game.players[0].skillShotBaseValue);
        Assert.True(game.logicMode.modeProgress);
        // 1 s later the BBQ letters are reset, and 1 s after that the target is raised.
        h.ticks(85);
        Assert.True(arrived(() => pulses(h, "drop_reset_up").Count == 1), h.report());
    }

    [Fact]
    public void a_standup_hit_in_the_skill_shot_window_is_absorbed_and_the_window_closing_is_a_miss()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        h.hit(standupB);
        Assert.True(game.bbqMode.skillShotActive);
        long absorbed = game.getPlayerScore(1);
        Assert.True(h.ticksUntil(() => !game.bbqMode.skillShotActive, 100), h.report());
        Assert.Equal("skillshot_missed", game.display.video_splash_get_current_name());
        Assert.Equal(200000, game.players[0].skillShotBaseValue);
        Assert.True(game.logicMode.modeProgress);
        // Now the standup collects its BBQ letter.
        h.hit(standupB);
        Assert.Equal(absorbed + 25000, game.getPlayerScore(1));
    }

    [Fact]
    public void holding_left_lights_the_red_super_shots_the_ball_goes_soft_and_a_red_shot_scores_the_super()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        h.send("close " + leftFlipper);
        Assert.Equal("RED SHOTS", text(h, "launch_do1"));
        Assert.Equal("SCORE SUPER", text(h, "launch_do2"));
        Assert.Equal("500,000", text(h, "value_SS"));
        plunge(h);
        h.send("open " + leftFlipper);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 1), h.report());
        Assert.EndsWith("ms=" + coilControl.launchLowest, pulses(h, "autofire")[0]);

        h.hit(leftOrbit);
        h.ticks(40);
        Assert.Equal("skillshot_get_super", game.display.video_splash_get_current_name());
        Assert.True(game.getPlayerScore(1) >= 500000, "" + game.getPlayerScore(1));
        Assert.Equal(750000, game.players[0].skillShotSuperBaseValue);
        Assert.False(game.bbqMode.skillShotActive);
    }

    // The ball held in the front scoop for 15 ticks.
    static void frontScoopCapture(Harness h)
    {
        h.send("close " + frontScoop);
        h.ticks(20);
        h.send("open " + frontScoop);
    }

    [Fact]
    public void the_blinking_front_scoop_pays_twice_the_super_but_a_right_flip_puts_it_out_and_with_the_super_lit_it_is_a_miss()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        Assert.True(game.bbqMode.frontScoopSkillShotActive);
        frontScoopCapture(h);
        h.ticks(30);
        Assert.Equal("skillshot_get_super", game.display.video_splash_get_current_name());
        Assert.Equal(1000000, game.getPlayerScore(1));

        // The next ball's shot: the right flipper after the launch puts the scoop out, and the
        // scoop then only ejects.
        game.bbqMode.startSkillShot();
        game.bbqMode.shooterIsLoaded = true;
        plunge(h);
        h.hit(80);
        frontScoopCapture(h);
        Assert.True(game.bbqMode.skillShotActive);
        Assert.Equal(1000000, game.getPlayerScore(1));

        // With the super shots lit the scoop ends the skill shot as a miss worth 5,000.
        game.bbqMode.startSkillShot();
        game.bbqMode.shooterIsLoaded = true;
        h.send("close " + leftFlipper);
        plunge(h);
        frontScoopCapture(h);
        Assert.False(game.bbqMode.skillShotActive);
        Assert.Equal(1005000, game.getPlayerScore(1));
        Assert.Equal("skillshot_missed", game.display.video_splash_get_current_name());
    }

    // The served ball drains: it lands on the trough switch it was served from.
    static void drain(Harness h, int slot = 1)
    {
        h.send("close " + slot);
    }

    [Fact]
    public void a_drain_during_the_ball_save_is_saved_and_the_new_ball_is_fired_without_a_second_save()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        Assert.True(arrived(() => h.cabinetSaid("WARDEN blink_led led=53")), h.report());
        drain(h);
        Assert.True(h.ticksUntil(() => game.display.video_splash_get_current_name() == "ball_saved_m", 80), h.report());
        Assert.False(game.ballsavemode.standardSaveActive);
        Assert.True(arrived(() => pulses(h, "trough").Count == 2), h.report());

        // The new ball reaches the shooter and is fired at once, no launch press.
        load(h);
        h.ticks(30);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
        h.send("open " + shooter);
        h.ticks(15);
        Assert.Equal(1, game.ball);
        Assert.True(game.trough.canDrain);
        Assert.False(game.ballsavemode.standardSaveActive);
    }

    // The last command the board received for the save_light insert (LED 53).
    static string saveLight(Harness h)
    {
        return h.cabinetLines().FindLast(l => l.Contains(" led=53 "));
    }

    [Fact]
    public void the_save_runs_its_time_and_grace_then_shows_a_pending_extra_ball_and_a_lit_outlane_save_catches_the_drain_once()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        game.players[0].extra_balls = 1;
        int frames = (int)((game.standard_ballsave_time + (int)game.lightGapGrace) * 50);
        h.ticks(frames - 40);
        Assert.True(game.ballsavemode.standardSaveActive);
        h.ticks(45);
        Assert.False(game.ballsavemode.standardSaveActive);
        Assert.True(arrived(() => saveLight(h).StartsWith("WARDEN led_color_send") && !saveLight(h).Contains("r=0 g=0 b=0")), h.report());

        // The right outlane with its save lit: 4 s of save, and the ball is saved on its way down.
        game.rolloverMode.outlaneSave = true;
        h.hit(15);
        Assert.True(arrived(() => pulses(h, "trough").Count == 2), h.report());
        drain(h);
        h.ticks(60);
        load(h);
        h.ticks(30);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
        Assert.Equal(1, game.ball);
        Assert.False(game.trough.ballDrained);
        Assert.Equal(1, game.trough.activeBalls);
    }

    // A ball the trough kicks from slot `top` reaches the shooter and is fired by itself.
    static void relaunch(Harness h, int top, int fired)
    {
        load(h, top);
        h.ticks(30);
        Assert.True(arrived(() => pulses(h, "autofire").Count == fired), h.report());
        h.send("open " + shooter);
        h.ticks(15);
    }

    [Fact]
    public void in_multiball_the_multiball_save_relaunches_a_drain_and_after_it_the_drain_to_one_ball_ends_the_multiball()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        // A second ball and the multiball save, as a mode starts its multiball.
        game.trough.addMultiballs(1);
        game.ballsavemode.startMBsave(game.standard_MBsave_time);
        relaunch(h, trough[5], 2);
        Assert.Equal(2, game.trough.activeBalls);

        drain(h, trough[5]);
        Assert.True(h.ticksUntil(() => game.trough.activeBalls == 1, 80), h.report());
        relaunch(h, trough[5], 3);
        Assert.Equal(2, game.trough.activeBalls);
        Assert.True(game.trough.multiballActive);

        Assert.True(h.ticksUntil(() => !game.ballsavemode.multiballSaveActive, 50 * 20), h.report());
        drain(h, trough[5]);
        Assert.True(h.ticksUntil(() => !game.trough.multiballActive, 80), h.report());
        Assert.Equal(1, game.trough.activeBalls);
        h.ticks(50 * 3);
        Assert.False(game.trough.ballDrained);
        Assert.Equal(3, pulses(h, "autofire").Count);
    }

    [Fact]
    public void a_launch_with_multiball_and_replacement_balls_queued_loads_the_shooter_lane_once()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        int before = pulses(h, "trough").Count;
        game.trough.addMultiballs(2);
        game.trough.replaceLockedBalls(1, false);
        relaunch(h, trough[5], 2);
        int oneLoad = pulses(h, "trough").Count - before;
        h.ticks(50);
        Assert.True(arrived(() => pulses(h, "trough").Count > before + oneLoad), h.report());
        Thread.Sleep(200);
        Assert.Equal(before + 2 * oneLoad, pulses(h, "trough").Count);
    }

    [Fact]
    public void quiet_play_starts_the_ball_search_a_hit_during_it_is_shown_and_holding_action_searches_at_once()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        h.ticks(50 * game.standardBallSearchStartAfter - 40);
        Assert.False(game.ballsearch.searchStarted);
        h.ticks(60);
        Assert.True(game.ballsearch.searchStarted);
        h.hit(18);
        Assert.True(h.shows("BALL SEARCH FOUND\nleft_spinner"), h.report());
        Assert.True(arrived(() => pulses(h, "meat_grinder_divert").Count == 1), h.report());
        // The phase runs to its end, then the count starts again from nothing.
        h.ticks(50 * 4);
        Assert.False(game.myballsearch.searching);
        h.ticks(50 * (game.standardBallSearchStartAfter - 6));
        Assert.False(game.ballsearch.searchStarted);

        // Holding the action button 3 s searches now.
        h.send("close 81");
        h.ticks(50 * 3 + 5);
        Assert.True(game.ballsearch.searchStarted);
        Assert.True(arrived(() => pulses(h, "meat_grinder_divert").Count == 2), h.report());
    }

    [Fact]
    public void three_fruitless_search_phases_send_a_chase_ball_whose_drain_waits_for_the_stuck_ball_until_a_hit_recovers_it()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        Assert.True(h.ticksUntil(() => game.trough.launch_lifecycle == 1 || game.trough.launch_lifecycle == 4, 50 * 60), h.report());
        Assert.True(game.chaseBall);
        // The chase ball comes from the stack's new top, trough6, and is fired at once.
        load(h, trough[5]);
        h.ticks(30);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
        h.send("open " + shooter);
        h.ticks(15);
        Assert.Equal(2, game.trough.activeBalls);

        drain(h, trough[5]);
        Assert.True(h.ticksUntil(() => h.shows("WAITING FOR STUCK BALL"), 80), h.report());
        h.hit(18);
        Assert.True(h.shows("STUCK BALL RECOVERED"), h.report());
        Assert.False(game.chaseBall);
        h.ticks(50 * 5);
        Assert.Equal(1, game.ball);
        Assert.False(game.trough.ballDrained);
    }

    [Fact]
    public void the_bob_counts_once_the_ball_is_in_play_and_a_tilt_fires_a_ball_in_the_shooter_and_ends_the_ball_with_only_tilt()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        Assert.True(h.ticksUntil(() => game.display.video_splash_get_current_name() == "off", 50 * 10), h.report());
        game.tilt_warnings = 0;
        h.hit(tilt);
        Assert.False(game.tiltmode.tilted);
        plunge(h);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 1), h.report());
        game.eobmode.addComboBonus(50000);

        // A ball back in the shooter when the tilt comes is fired, and again every 2 s while it stays.
        h.send("close " + shooter);
        h.hit(tilt);
        Assert.True(game.tiltmode.tilted);
        Assert.Equal("tilted", game.display.video_splash_get_current_name());
        Assert.True(h.shows("TILT"), h.report());
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
        h.ticks(110);
        // The lane's own return kick at 0.75 s, then the tilt's at 2 s.
        Assert.True(arrived(() => pulses(h, "autofire").Count == 4), h.report());
        h.send("open " + shooter);
        Thread.Sleep(500);
        int fired = pulses(h, "autofire").Count;
        h.ticks(110);
        Thread.Sleep(500);
        Assert.Equal(fired, pulses(h, "autofire").Count);

        drain(h);
        Assert.True(h.ticksUntil(() => h.shows("END OF BALL"), 50 * 5), h.report());
        Assert.True(h.shows("TILT"), h.report());
        Assert.False(h.shows("COMBO BONUS"), h.report());
        Assert.True(h.ticksUntil(() => game.ball == 2, 50 * 20), h.report());
        Assert.Equal(0, game.getPlayerScore(1));
    }

    [Fact]
    public void a_drain_ends_the_ball_with_the_bonus_raised_by_the_bonus_modifier_and_the_next_ball_is_served()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        Assert.True(h.ticksUntil(() => !game.bbqMode.skillShotActive, 150), h.report());
        h.ticks(60);
        // A lane shot of the lit mode (mode progress), then B-B-Q in order: a 20% bonus modifier.
        h.hit(rightRamp2);
        h.hit(standupB);
        h.hit(dropTarget);
        h.hit(28);
        Assert.Equal(20, game.bonusMultiplier);
        h.ticks(50 * 15);
        long before = game.getPlayerScore(1);
        drain(h);
        Assert.True(h.ticksUntil(() => h.shows("TOTAL BONUS +20%"), 50 * 5), h.report());
        Assert.True(h.shows("END OF BALL") && h.shows("MODE PROGRESS") && h.shows("COMBO BONUS"), h.report());
        long bonus = long.Parse(text(h, "total_value_2").Replace(",", ""));
        Assert.True(h.ticksUntil(() => game.ball == 2, 50 * 20), h.report());
        Assert.Equal(before + bonus * 120 / 100, game.getPlayerScore(1));
        Assert.True(h.ticksUntil(() => game.trough.launch_lifecycle == 4, 50 * 10), h.report());
    }

    [Fact]
    public void the_third_completed_mode_lights_the_extra_ball_the_right_ramp_collects_it_and_the_player_shoots_again()
    {
        using Harness h = started();
        pinballController game = h.game;
        serve(h);
        plunge(h);
        Assert.True(h.ticksUntil(() => !game.bbqMode.skillShotActive, 150), h.report());
        // With EXTRA BALLS ENABLED off the modes light nothing.
        game.extra_balls_enabled = false;
        for (int i = 1; i <= game.modesToLightExtraBall; i++)
        {
            game.logicMode.modeCompletedCheck();
        }
        Assert.Equal(0, game.players[0].extra_ball_lit);
        game.extra_balls_enabled = true;
        for (int i = 1; i <= game.modesToLightExtraBall; i++)
        {
            Assert.Equal(0, game.players[0].extra_ball_lit);
            game.logicMode.modeCompletedCheck();
        }
        Assert.Equal(1, game.players[0].extra_ball_lit);
        Assert.True(h.ticksUntil(() => game.display.video_splash_get_current_name() == "off", 50 * 10), h.report());

        h.hit(rightRamp2);
        Assert.Equal("extra_ball_collected", game.display.video_splash_get_current_name());
        Assert.Equal(1, game.players[0].extra_balls);
        // The shot that collects it advances no mode.
        Assert.Equal(0, game.logicMode.leatherfaceProgress + game.logicMode.familyProgress);

        h.ticks(50 * 15);
        drain(h);
        Assert.True(h.ticksUntil(() => game.players[0].shootagain == 1, 50 * 20), h.report());
        Assert.Equal(1, game.ball);
        Assert.Equal(0, game.players[0].extra_balls);
        Assert.True(h.ticksUntil(() => game.trough.launch_lifecycle == 4, 50 * 10), h.report());
        load(h);
        Assert.True(h.ticksUntil(() => game.bbqMode.skillShotActive && game.bbqMode.shooterIsLoaded, 50), h.report());
    }

    // A game of one ball per player.
    static Harness oneBallGame()
    {
        Harness h = started(game =>
        {
            game.gameplay_settings.balls_per_game.value = 1;
            game.updateSettings();
        });
        serve(h);
        plunge(h);
        return h;
    }

    static matchMode match(pinballController game)
    {
        return (matchMode)game.modes.Find(m => m is matchMode);
    }

    // Drains the ball once its save is over.
    static void drainUnsaved(Harness h, int slot = 1)
    {
        Assert.True(h.ticksUntil(() => !h.game.ballsavemode.standardSaveActive, 50 * 15), h.report());
        drain(h, slot);
    }

    [Fact]
    public void the_combo_that_reaches_the_target_earns_a_bonus_ball_after_the_last_ball_with_extra_time_for_extra_combos_and_its_timer_ends_the_game()
    {
        using Harness h = oneBallGame();
        pinballController game = h.game;
        Player p = game.players[0];
        Assert.True(h.ticksUntil(() => !game.bbqMode.skillShotActive, 150), h.report());
        // COMBOS TO ENABLE BONUS BALL (8): the seventh combo earns nothing, the eighth the bonus ball.
        for (int i = 1; i <= p.hurryUpMuxTargetForBonusBall + 2; i++)
        {
            h.combo();
            Assert.Equal(i, p.hurryUpMuxCount);
            Assert.Equal(i < p.hurryUpMuxTargetForBonusBall ? -1 : 0, game.getBonusBallStatus());
        }
        drainUnsaved(h);

        Assert.True(h.ticksUntil(() => game.machinemode.bonusBallActive, 50 * 20), h.report());
        Assert.True(h.ticksUntil(() => text(h, "bonus_ball") != null, 50), h.report());
        Assert.Equal("PLAYER 1 BONUS BALL", System.Text.RegularExpressions.Regex.Replace(text(h, "bonus_ball"), "<[^>]*>", ""));
        int seconds = game.gameplay_settings.bonusBallSeconds.value + 2 * game.gameplay_settings.bonusBallSecondsPerExtraMux.value;
        Assert.Equal("" + seconds, text(h, "bonus_seconds"));
        Assert.True(h.shows("LAUNCH\nTO START\nTIMER"), h.report());
        Assert.False(game.machinemode.gameEnded);

        load(h);
        h.ticks(30);
        h.hit(launch);
        Assert.True(arrived(() => pulses(h, "autofire").Count == 2), h.report());
        int mid = (coilControl.launchHighest - coilControl.launchLowest) / 2 + coilControl.launchLowest;
        Assert.EndsWith("ms=" + mid, pulses(h, "autofire")[1]);
        h.send("open " + shooter);
        h.ticks(15);
        Assert.True(game.ballsavemode.standardSaveActive);
        Assert.True(h.shows("CHAIN BLUE COMBOS TO LITE LOCKS"), h.report());
        // A combo lights the locks; the door scoop locks a ball.
        h.ticks(50);
        h.combo();
        Assert.True(h.shows("MAKE GREEN SHOT"), h.report());
        h.send("close " + doorScoop);
        Assert.True(h.ticksUntil(() => h.shows("DOOR LOCKED"), 25), h.report());
        load(h, trough[game.trough.countTroughBalls() - 1]);
        h.ticks(40);
        h.send("open " + shooter);

        // The timer runs out: the locked ball is thrown out, flippers and save go, both balls drain
        // and the game ends.
        Assert.True(h.ticksUntil(() => h.logged("Ejecting locked ball from DOOR"), 50 * (seconds + 60)), h.report());
        h.send("open " + doorScoop);
        Assert.True(h.ticksUntil(() => !game.ballsavemode.standardSaveActive, 50 * 5), h.report());
        drain(h, 2);
        drain(h);
        Assert.True(h.ticksUntil(() => game.machinemode.gameEnded, 50 * 30), h.report());
        Assert.False(p.hurryUpBonusBallEnabled);
    }

    [Fact]
    public void the_last_drain_counts_the_game_in_the_audits_and_after_the_match_attract_opens_on_the_last_game()
    {
        using Harness h = oneBallGame();
        pinballController game = h.game;
        int played = game.game_audits.games_played.which;
        drainUnsaved(h);
        Assert.True(h.ticksUntil(() => game.machinemode.gameEnded, 50 * 20), h.report());
        Assert.Equal(played + 1, game.game_audits.games_played.which);
        Assert.True(h.ticksUntil(() => match(game).modeStarted, 50 * 5), h.report());
        Assert.True(h.ticksUntil(() => game.attractmode.modestarted, 50 * 15), h.report());
        Assert.True(h.ticksUntil(() => h.shows("LAST GAME"), 50 * 2), h.report());
        Assert.Contains("\"GAMES PLAYED\"", File.ReadAllText("/game/audits/_machine_audits.json"));
        // The game's log file is closed at its end; nothing writes to it after.
        Assert.False(h.logged("Unable to write to logfile"), h.report());
    }

    [Fact]
    public void the_match_pays_a_credit_and_a_knock_for_each_player_whose_tens_digit_is_drawn()
    {
        using Harness h = oneBallGame();
        pinballController game = h.game;
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 2, 50), h.report());
        game.machine_pricing.free_play.value = false;
        game.updateSettings();
        drainUnsaved(h);
        Assert.True(h.ticksUntil(() => game.getCurrentPlayer() == 2, 50 * 20), h.report());
        serve(h);
        plunge(h);
        game.players[0].score = 1230;
        game.players[1].score = 1240;
        drainUnsaved(h);
        Assert.True(h.ticksUntil(() => match(game).modeStarted && text(h, "P1") != null, 50 * 20), h.report());
        Assert.Equal("P1", text(h, "P1"));
        Assert.Equal("1,2", text(h, "P1_score"));
        Assert.Equal("30", text(h, "P1_score_digits"));
        Assert.Equal("40", text(h, "P2_score_digits"));
        // The draw falls on 30.
        typeof(matchMode).GetField("winningMatchNumber", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(match(game), "30");
        int knocks = pulses(h, "knocker").Count;

        h.ticks(50 * 4);
        Assert.Equal(1, game.coindropmode.credits);
        Assert.True(arrived(() => pulses(h, "knocker").Count == knocks + 1), h.report());
        Assert.True(h.ticksUntil(() => game.attractmode.modestarted, 50 * 10), h.report());
    }

    [Fact]
    public void start_during_the_match_skips_it_for_a_new_game_when_one_can_be_paid()
    {
        using Harness h = oneBallGame();
        pinballController game = h.game;
        game.machine_pricing.free_play.value = false;
        game.updateSettings();
        game.players[0].score = 1230;
        drainUnsaved(h);
        Assert.True(h.ticksUntil(() => match(game).modeStarted, 50 * 20), h.report());
        // No credit: the press is ignored and the draw goes on.
        h.hit(startButton);
        Assert.True(match(game).modeStarted);

        game.coindropmode.credits = 1;
        h.hit(startButton);
        Assert.False(match(game).modeStarted);
        Assert.True(h.ticksUntil(() => game.gameStarted && game.ball == 1 && game.getPlayerScore(1) == 0, 50 * 5), h.report());
        Assert.Equal(0, game.coindropmode.credits);
        Assert.True(h.ticksUntil(() => game.trough.launch_lifecycle == 4, 50 * 5), h.report());
    }
}
