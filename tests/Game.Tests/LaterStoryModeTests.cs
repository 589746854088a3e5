// The later story modes (Grandpa, Night Chase, Dinner, Kirk, PAM, Jerry, Franklin and Sally), lit
// the way the game lights them, started from their shot and played against the cabinet stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[Collection("cabinet")]
public class LaterStoryModeTests
{
    const int diverterDown = 43, rearVUK = 32, vukGood = 60, magnet = 55, trapBall = 9, shooter = 7, rightFlipper = 80, startButton = 87;
    const int leftRamp2 = 45, grinderLoaded = 53, grindExit = 47, frontScoop = 19, rearDoorScoop = 24, doorOpto = 51;

    // Boots into attract with the seven balls in the trough, starts a free game (holding a flipper
    // chooses the lit mode of each pair), plunges and lets the skill shot run out: modes advance.
    static Harness inPlay(int holdFlipper = 0, Action<pinballController> settings = null)
    {
        File.Delete("/game/game_settings/highscores.json");
        // The orbit diverter rests down on its switch.
        Harness h = Harness.InAttract(diverterDown);
        h.game.machine_pricing.free_play.value = true;
        settings?.Invoke(h.game);
        h.game.updateSettings();
        if (holdFlipper > 0) h.send("close " + holdFlipper);
        h.hit(startButton);
        Assert.True(h.realTimeUntil(() => h.game.trough.launch_lifecycle == 4, 10), h.report());
        if (holdFlipper > 0) h.send("open " + holdFlipper);
        plunge(h);
        return h;
    }

    // The ball served to the shooter lane is plunged, and the skill shot runs out.
    static void plunge(Harness h)
    {
        h.serveAndPlunge();
        Assert.True(h.ticksUntil(() => h.game.logicMode.modeProgress, 50 * 10), h.report());
    }

    // The switch of each shot arrow (logicMode.standardShotCheck); the door (10) is in shoot.
    static readonly Dictionary<int, int> shotSwitch = new()
    {
        { 0, 25 }, { 1, 45 }, { 2, 52 }, { 3, 33 }, { 4, 28 }, { 5, 29 }, { 6, 30 }, { 7, 17 }, { 8, 54 },
        { 9, 46 }, { 11, 41 }, { 12, 50 },
    };

    // Shoots the first of these arrows to have a handler lit (waiting for one), through the cabinet.
    static int shootLit(Harness h, params int[] arrows)
    {
        Assert.True(h.ticksUntil(() => arrows.Any(x => h.game.arrows[x].doesArrowHaveHandler()), 200), h.report());
        int a = arrows.First(x => h.game.arrows[x].doesArrowHaveHandler());
        shoot(h, a);
        return a;
    }

    // The door shot is the scoop behind the open door (held 15 ticks), or the closed door itself.
    static void shoot(Harness h, int arrow)
    {
        if (arrow == 10 && h.game.doorMode.doorPosition == 0)
        {
            h.send("close " + rearDoorScoop);
            h.ticks(20);
            h.send("open " + rearDoorScoop);
        }
        else
        {
            h.hit(arrow == 10 ? doorOpto : shotSwitch[arrow]);
        }
    }

    static T running<T>(Harness h) where T : Mode => h.game.modes.OfType<T>().FirstOrDefault();

    // Game time passes, up to maxSeconds, until done() holds; the ball rolls about (a switch now
    // and then keeps ball search off).
    static bool playUntil(Harness h, Func<bool> done, int maxSeconds)
    {
        for (int s = 0; s < maxSeconds; s++)
        {
            if (s % 10 == 0)
            {
                press(h.game, "right_trap_ball_preload");
            }
            if (h.ticksUntil(done, 50))
            {
                return true;
            }
        }
        return done();
    }

    static void timesOut<T>(Harness h, int maxSeconds) where T : Mode
    {
        Assert.True(playUntil(h, () => running<T>(h) == null, maxSeconds), h.report());
    }

    // The mode-totals screen comes up with this title and status line; nothing the mode ran threw.
    static void totals(Harness h, string title, string status)
    {
        Assert.True(h.ticksUntil(() => h.shows(title) && h.shows(status) && h.shows("MODE TOTAL"), 50 * 5), h.report());
        Assert.False(h.logged("TargetInvocationException"), h.report());
    }

    // trough i's switch (trough1 .. trough7).
    static int troughSwitch(int i) => Harness.trough[i - 1];

    // Serves every ball the trough kicks out: it leaves the trough, lands in the shooter lane and
    // is fired onto the playfield.
    static int feed(Harness h)
    {
        int served = 0;
        while (h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 100))
        {
            h.send("open " + troughSwitch(h.game.trough.drainSwitch_number - 1));
            h.send("close " + shooter);
            h.ticks(40);
            h.send("open " + shooter);
            served++;
        }
        return served;
    }

    // A ball drains into the trough.
    static void drain(Harness h)
    {
        h.send("close " + troughSwitch(h.game.trough.drainSwitch_number));
        h.ticks(60);
    }

    // The ball drains with no save left: the ball ends.
    static void drainLastBall(Harness h)
    {
        Assert.True(playUntil(h, () => !h.game.ballsavemode.standardSaveActive && !h.game.ballsavemode.multiballSaveActive, 40), h.report());
        drain(h);
    }

    // The balls drain down to one once the multiball save has run out.
    static void endMultiball(Harness h)
    {
        Assert.True(playUntil(h, () => !h.game.ballsavemode.multiballSaveActive, 40), h.report());
        while (h.game.trough.activeBalls > 1)
        {
            drain(h);
        }
    }

    // The game tilts (no warnings allowed).
    static void tilt(Harness h)
    {
        h.game.tilt_warnings = 0;
        h.hit(84);
        Assert.True(h.game.tiltmode.tilted, h.report());
    }

    static void press(pinballController game, string sw)
    {
        game.key2Switch(sw, "_active");
        game.key2Switch(sw, "_inactive");
    }

    // ---------------------------------------------------------------- Grandpa

    // Grandpa lit by the right flipper held at start, its lane spotted to 2: one more left ramp
    // arms the diverter and the ball reaching the grinder starts the mode.
    static Harness grandpa(Action<pinballController> setup = null)
    {
        Harness h = inPlay(rightFlipper, g => g.gameplay_settings.laneSpotGrandpa.value = 2);
        Assert.True(h.game.logicMode.grandpaEnable, h.report());
        setup?.Invoke(h.game);
        h.hit(leftRamp2);
        h.hit(grinderLoaded);
        Assert.NotNull(running<grandpaMode>(h));
        h.ticks(50 * 4);
        return h;
    }

    // Three lit chase shots (the door aside, which catches at once) catch the victim; the door then
    // starts the feed. The lit shots move on while a shot is on its way, so some may miss.
    static void grandpaToFeed(Harness h)
    {
        for (int i = 0; i < 8 && !h.ticksUntil(() => h.shows("BLOOD SUCK"), 50 * 2); i++)
        {
            shootLit(h, 0, 1, 8, 9, 11, 12, 2, 3);
        }
        Assert.True(h.shows("BLOOD SUCK"), h.report());
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.shows("RED SHOTS DRAIN BLOOD"), 50 * 10), h.report());
        // The blood fills the inserts row by row before the red switches count.
        h.ticks(50 * 6);
    }

    [Fact]
    public void grandpa_chases_feeds_and_times_out_with_its_totals()
    {
        using Harness h = grandpa();
        pinballController game = h.game;
        grandpaToFeed(h);
        // Two red switches drain a row of blood.
        h.hit(22);
        h.hit(14);
        Assert.True(h.ticksUntil(() => h.shows("BLOOD PROGRESS: 1/16"), 50), h.report());

        timesOut<grandpaMode>(h, 120);
        totals(h, "GRANDPA", "RED SWITCHES DRAIN BLOOD");
        // Lost: lit again, and the next start resumes the feed at the row it reached.
        Assert.True(game.logicMode.grandpaEnable);
        Assert.Equal(2, game.logicMode.grandpaProgress);
        Assert.True(game.players[0].grandpaGotSuck);
        Assert.Equal(0, game.logicMode.grandpaWins);

        // The retry starts straight in the feed, one row down; a tilt ends it lost, with no totals.
        h.hit(leftRamp2);
        h.hit(grinderLoaded);
        Assert.True(h.ticksUntil(() => h.shows("BLOOD PROGRESS: 0/15"), 50 * 2), h.report());
        tilt(h);
        Assert.Null(running<grandpaMode>(h));
        h.ticks(50);
        Assert.False(h.shows("MODE TOTAL"), h.report());
        Assert.True(game.logicMode.grandpaEnable);
        Assert.Equal(0, game.logicMode.grandpaWins);
    }

    [Fact]
    public void grandpa_is_won_by_draining_the_blood_and_lights_gas_station_and_jerry()
    {
        using Harness h = grandpa(g => g.logicMode.gasStationWins = 1);
        pinballController game = h.game;
        grandpaToFeed(h);
        // Sixteen rows of two red switches; the lanes and slings are red throughout.
        for (int row = 0; row < 16; row++)
        {
            press(game, "left_inlane");
            press(game, "right_inlane");
            h.ticks(15);
        }
        Assert.True(h.ticksUntil(() => h.shows("SHOOT DOOR FOR BONUS"), 50 * 3), h.report());
        shoot(h, 10);
        totals(h, "GRANDPA", "MODE COMPLETE");
        Assert.Null(running<grandpaMode>(h));
        Assert.Equal(1, game.logicMode.grandpaWins);
        Assert.False(game.logicMode.grandpaEnable);
        Assert.False(game.players[0].grandpaGotSuck);
        Assert.True(game.logicMode.gasStationEnable);
        Assert.Contains("subU_jerry", game.doorMode.doorModeList[0]);
        // After the totals the score screen is back, with Jerry at the door, and Jerry is announced.
        Assert.True(h.ticksUntil(() => h.shows("JERRY SEARCH") && h.shows("DOOR STARTS"), 50 * 10), h.report());
        Assert.False(h.shows("SHOOT DOOR FOR BONUS"), h.report());
    }

    // ---------------------------------------------------------------- Night Chase

    // A Franklin win swaps the lit left-ramp mode for Night Chase (franklinMode.modeWasWon); here
    // it is one ramp from the grinder. The diverted ball goes through the grinder and out to the
    // front scoop, whose eject starts the chase.
    static Harness nightChase()
    {
        Harness h = inPlay(rightFlipper);
        pinballController game = h.game;
        game.players[0].leftRampLitWas = "grandpaEnable";
        game.logicMode.grandpaEnable = false;
        game.logicMode.gasChaseEnable = true;
        game.logicMode.gasChaseProgress = 1;
        h.hit(leftRamp2);
        h.ticks(50);
        h.hit(leftRamp2);
        h.hit(grinderLoaded);
        Assert.NotNull(running<gasChaseMode>(h));
        h.ticks(50 * 5);
        h.hit(grindExit);
        h.send("close " + frontScoop);
        h.ticks(50 * 2);
        h.send("open " + frontScoop);
        Assert.True(h.ticksUntil(() => h.shows("CHASE VICTIM 0/3"), 50 * 2), h.report());
        return h;
    }

    static readonly int[] whiteShots = { 0, 1, 9, 11, 2, 3 };

    [Fact]
    public void night_chase_starts_from_the_grinder_and_times_out_with_its_totals()
    {
        using Harness h = nightChase();
        pinballController game = h.game;
        shootLit(h, whiteShots);
        Assert.True(h.ticksUntil(() => h.shows("VICTIM SLOWED"), 50), h.report());

        timesOut<gasChaseMode>(h, 90);
        totals(h, "NIGHT CHASE", "WHITE SHOTS CHASE VICTIM");
        // Lost: lit again two shots on, and the earlier left-ramp mode stays off.
        Assert.True(game.logicMode.gasChaseEnable);
        Assert.Equal(2, game.logicMode.gasChaseProgress);
        Assert.False(game.logicMode.grandpaEnable);
    }

    [Fact]
    public void night_chase_is_won_by_a_jackpot_and_gives_the_left_ramp_back()
    {
        using Harness h = nightChase();
        pinballController game = h.game;
        for (int i = 0; i < 10 && !game.arrows[10].modeUse; i++)
        {
            shootLit(h, whiteShots);
            h.ticks(50);
        }
        Assert.True(game.arrows[10].modeUse, h.report());
        shoot(h, 10);
        // Phase 2: six blue shots tie Sally up, then the door starts the multiball.
        Assert.True(h.ticksUntil(() => h.shows("TIE UP SALLY"), 50 * 8), h.report());
        for (int i = 0; i < 12 && !game.arrows[10].modeUse; i++)
        {
            shootLit(h, whiteShots);
        }
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 15), h.report());
        Assert.Equal(2, feed(h));
        Assert.True(h.ticksUntil(() => h.shows("RED SCORES JACKPOTS"), 50 * 5), h.report());
        shootLit(h, 0, 3, 1, 2, 9, 11);
        Assert.True(h.ticksUntil(() => h.shows("X JACKPOT"), 50), h.report());

        // The eternal multiball runs out, then the balls drain down to one.
        Assert.True(playUntil(h, () => h.shows("DOUBLE JACKPOTS ACTIVE"), 60), h.report());
        endMultiball(h);
        totals(h, "NIGHT CHASE", "MODE COMPLETE");
        Assert.Null(running<gasChaseMode>(h));
        Assert.Equal(1, game.logicMode.gasChaseWins);
        Assert.False(game.logicMode.gasChaseEnable);
        Assert.True(game.logicMode.grandpaEnable);
    }

    // ---------------------------------------------------------------- door modes

    // Lights a mode at the door the way a win or award does (doorMode.addModeStart), then the ball
    // held in the door scoop starts it.
    static void doorStart<T>(Harness h, string which) where T : Mode
    {
        h.game.doorMode.addModeStart(which);
        h.ticks(20);
        Assert.True(h.shows("DOOR STARTS"), h.report());
        shoot(h, 10);
        Assert.NotNull(running<T>(h));
    }

    // ---------------------------------------------------------------- Dinner

    static readonly int[] seats = { 0, 1, 9, 11, 2, 3, 5, 12 };

    [Fact]
    public void dinner_starts_at_the_door_and_times_out_with_its_totals_staying_lit()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<dinnerMode>(h, "subI_dinner");
        shootLit(h, seats);
        Assert.True(h.ticksUntil(() => h.shows("MEAL SERVED!"), 50), h.report());

        timesOut<dinnerMode>(h, 120);
        totals(h, "DINNER", "SERVE ALL COURSES");
        Assert.Contains("subI_dinner", game.doorMode.doorModeList[0]);
        Assert.Equal(0, game.logicMode.dinnerWins);

        // Lit still, it starts again at the door; a tilt ends it lost without totals.
        h.ticks(50 * 5);
        shoot(h, 10);
        Assert.NotNull(running<dinnerMode>(h));
        tilt(h);
        Assert.Null(running<dinnerMode>(h));
        h.ticks(50);
        Assert.False(h.shows("MODE TOTAL"), h.report());
        Assert.Contains("subI_dinner", game.doorMode.doorModeList[0]);
    }

    [Fact]
    public void dinner_is_won_by_cleaning_a_plate_in_its_multiball()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<dinnerMode>(h, "subI_dinner");
        // Three courses of two seats each.
        for (int i = 0; i < 12 && !h.shows("DINNER COMPLETE"); i++)
        {
            shootLit(h, seats);
            h.ticks(50 * 2);
        }
        Assert.True(h.ticksUntil(() => h.shows("DOOR STARTS MULTIBALL"), 50 * 5), h.report());
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 12), h.report());
        Assert.Equal(2, feed(h));
        // Each plate shot clears its column and both neighbours: three shots clean the plate.
        foreach (int column in new[] { 1, 11, 3 })
        {
            shootLit(h, column);
        }
        Assert.True(h.ticksUntil(() => h.shows("PLATE CLEANED!"), 50 * 5), h.report());
        endMultiball(h);
        totals(h, "DINNER", "MODE COMPLETE");
        Assert.Null(running<dinnerMode>(h));
        Assert.Equal(1, game.logicMode.dinnerWins);
        Assert.DoesNotContain("subI_dinner", game.doorMode.doorModeList[0]);
    }

    // ---------------------------------------------------------------- Kirk

    static readonly int[] meatShots = { 0, 1, 9, 10, 11, 2, 3 };

    // Slicing the middle standing column drops the smaller side with it: the slab goes in three.
    static void sliceSlab(Harness h)
    {
        for (int i = 0; i < 7; i++)
        {
            int[] standing = meatShots.Where(a => h.game.arrows[a].doesArrowHaveHandler()).ToArray();
            if (standing.Length == 0)
            {
                return;
            }
            shoot(h, standing[standing.Length / 2]);
            h.ticks(25);
        }
    }

    [Fact]
    public void kirk_starts_at_the_door_finds_a_path_and_ends_with_the_ball_staying_lit()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<kirkMode>(h, "subS_kirk");
        Assert.Equal("kirk_env_m", audioHelper.soundManager.music.source.clip?.name);
        Assert.True(h.ticksUntil(() => h.shows("PATHS LEFT: 3"), 50 * 6), h.report());
        // One of the four white shots is the right path.
        for (int i = 0; i < 4 && !h.ticksUntil(() => h.shows("CORRECT PATH!"), 50 * 2); i++)
        {
            shootLit(h, 0, 1, 2, 3);
        }
        Assert.True(h.ticksUntil(() => h.shows("PATHS LEFT: 2"), 50 * 4), h.report());

        drainLastBall(h);
        totals(h, "KIRK", "WHITE SHOTS FIND GENERATOR");
        Assert.Null(running<kirkMode>(h));
        Assert.Contains("subS_kirk", game.doorMode.doorModeList[0]);
        Assert.True(h.ticksUntil(() => game.ball == 2, 50 * 20), h.report());
    }

    [Fact]
    public void kirk_is_won_by_a_meat_slab_in_its_multiball_and_the_fourth_wizard_win_lights_sally()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        game.logicMode.pamWins = game.logicMode.jerryWins = game.logicMode.franklinWins = 1;
        doorStart<kirkMode>(h, "subS_kirk");
        // Three rounds of four white shots, until the generator is found and they go out.
        Assert.True(h.ticksUntil(() => h.shows("PATHS LEFT: 3"), 50 * 6), h.report());
        int[] paths = { 0, 1, 2, 3 };
        for (int i = 0; i < 16 && h.ticksUntil(() => paths.Any(a => game.arrows[a].doesArrowHaveHandler()), 50 * 3); i++)
        {
            shootLit(h, paths);
            h.ticks(10);
        }
        Assert.True(h.ticksUntil(() => h.shows("ENTER DOOR"), 50 * 10), h.report());
        // The closed door catches the ball on its magnet, then slings it through: multiball.
        h.hit(doorOpto);
        h.send("close " + magnet);
        Assert.True(h.ticksUntil(() => h.logged("MAG CAPTURE: SUCCESS"), 50 * 2), h.report());
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 20), h.report());
        h.send("open " + magnet);
        Assert.Equal(2, feed(h));
        Assert.True(h.ticksUntil(() => h.shows("SLICE UP STEAK"), 50 * 3), h.report());
        sliceSlab(h);
        endMultiball(h);
        totals(h, "KIRK", "MODE COMPLETE");
        Assert.Null(running<kirkMode>(h));
        Assert.Equal(1, game.logicMode.kirkWins);
        Assert.DoesNotContain("subS_kirk", game.doorMode.doorModeList[0]);
        Assert.Contains("subY_sally", game.doorMode.doorModeList[0]);
        Assert.True(h.ticksUntil(() => h.shows("SALLY ESCAPE"), 50 * 10), h.report());
    }

    // ---------------------------------------------------------------- PAM

    // The last pass through the unlit freezer qualifies PAM for the door.
    static void lightPam(Harness h)
    {
        h.game.logicMode.pamProgress = h.game.pamShotsToStart - 1;
        h.send("close " + trapBall);
        Assert.True(h.ticksUntil(() => h.shows("READY"), 50), h.report());
        h.send("open " + trapBall);
        Assert.Contains("subT_pam", h.game.doorMode.doorModeList[0]);
        h.ticks(50 * 2);
    }

    [Fact]
    public void pam_is_lit_by_the_freezer_tormented_and_ends_with_the_ball_staying_lit()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        lightPam(h);
        shoot(h, 10);
        Assert.NotNull(running<pamMode>(h));
        Assert.Equal("pam_env_m", audioHelper.soundManager.music.source.clip?.name);
        Assert.True(h.ticksUntil(() => h.shows("TORMENT PAM") && h.shows("NEXT SWITCH: 1,100"), 50 * 6), h.report());
        h.hit(shotSwitch[0]);
        Assert.True(h.ticksUntil(() => h.shows("NEXT SWITCH: 2,200"), 50), h.report());

        drainLastBall(h);
        Assert.True(h.ticksUntil(() => h.shows("PAM") && h.shows("MODE TOTAL") && (h.shows("TORMENT PAM") || h.shows("TORMENT BETTER!")), 50 * 5), h.report());
        Assert.Null(running<pamMode>(h));
        Assert.Contains("subT_pam", game.doorMode.doorModeList[0]);
        Assert.Equal(0, game.logicMode.pamWins);
    }

    [Fact]
    public void pam_is_won_by_a_jackpot_in_its_multiball_and_qualifies_afresh()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        lightPam(h);
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.shows("TORMENT PAM"), 50 * 6), h.report());
        // The sneakback counts four switch hits: four fill the bar.
        for (int i = 0; i < 4; i++)
        {
            h.hit(shotSwitch[7]);
        }
        Assert.True(h.ticksUntil(() => h.shows("DOOR STARTS MULTIBALL"), 50 * 3), h.report());
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 15), h.report());
        Assert.Equal(1, feed(h));
        shootLit(h, 0, 9, 11, 2);
        Assert.True(h.ticksUntil(() => h.shows("JACKPOT!"), 50), h.report());
        endMultiball(h);
        totals(h, "PAM", "MODE COMPLETE");
        Assert.Null(running<pamMode>(h));
        Assert.Equal(1, game.logicMode.pamWins);
        Assert.DoesNotContain("subT_pam", game.doorMode.doorModeList[0]);
        Assert.True(game.logicMode.pamProgressEnable);
        Assert.Equal(0, game.logicMode.pamProgress);
    }

    // ---------------------------------------------------------------- Jerry

    [Fact]
    public void jerry_starts_at_the_door_makes_a_combo_and_times_out_staying_lit_until_a_tilt()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<jerryMode>(h, "subU_jerry");
        Assert.True(h.ticksUntil(() => h.shows("COMBO PROGRESS 0/3"), 50 * 8), h.report());
        h.combo();
        Assert.True(h.ticksUntil(() => h.shows("COMBO ADVANCE"), 50), h.report());

        timesOut<jerryMode>(h, 120);
        totals(h, "JERRY", "CHAIN MORE COMBOS");
        Assert.Contains("subU_jerry", game.doorMode.doorModeList[0]);

        h.ticks(50 * 5);
        shoot(h, 10);
        Assert.NotNull(running<jerryMode>(h));
        tilt(h);
        Assert.Null(running<jerryMode>(h));
        h.ticks(50);
        Assert.False(h.shows("MODE TOTAL"), h.report());
        Assert.Equal(0, game.logicMode.jerryWins);
    }

    [Fact]
    public void jerry_is_won_by_a_freezer_jackpot_even_when_he_escapes_through_the_door()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<jerryMode>(h, "subU_jerry");
        Assert.True(h.ticksUntil(() => h.shows("COMBO PROGRESS 0/3"), 50 * 8), h.report());
        for (int i = 0; i < 3; i++)
        {
            h.combo();
        }
        Assert.True(h.ticksUntil(() => h.shows("HOUSE FOUND"), 50 * 2), h.report());
        // A yellow shot builds the freezer value and lights the freezer; the held ball is a jackpot.
        shootLit(h, 0, 1, 8, 9, 11, 12, 2, 3);
        h.send("close " + trapBall);
        Assert.True(h.ticksUntil(() => h.shows("FREEZER JACKPOT!"), 50), h.report());
        Assert.True(h.ticksUntil(() => game.doorMode.doorPosition == 0, 50 * 4), h.report());
        h.send("open " + trapBall);
        // The released ball runs into the door scoop: Jerry escapes, the mode ends won.
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.shows("JERRY ESCAPED!"), 50), h.report());
        totals(h, "JERRY", "MODE COMPLETE");
        Assert.Null(running<jerryMode>(h));
        Assert.Equal(1, game.logicMode.jerryWins);
        Assert.DoesNotContain("subU_jerry", game.doorMode.doorModeList[0]);
    }

    // ---------------------------------------------------------------- Franklin

    static readonly int[] franklinSlots = { 0, 1, 9, 11, 2, 3 };

    // The flashlight sweeps the shots and Franklin's lights as it passes him.
    static void stalk(Harness h)
    {
        Assert.True(h.ticksUntil(() => franklinSlots.Any(a => h.game.arrows[a].doesArrowHaveHandler()), 50 * 12), h.report());
        shootLit(h, franklinSlots);
        h.ticks(50);
    }

    [Fact]
    public void franklin_starts_at_the_door_is_stalked_once_and_times_out_until_a_tilt()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        doorStart<franklinMode>(h, "subV_franklin");
        stalk(h);
        Assert.True(h.ticksUntil(() => h.shows("CHASING THEM!"), 50), h.report());

        timesOut<franklinMode>(h, 150);
        totals(h, "FRANKLIN", "FIND AND MAKE BLUE SHOTS");
        Assert.Contains("subV_franklin", game.doorMode.doorModeList[0]);

        h.ticks(50 * 5);
        shoot(h, 10);
        Assert.NotNull(running<franklinMode>(h));
        tilt(h);
        Assert.Null(running<franklinMode>(h));
        h.ticks(50);
        Assert.False(h.shows("MODE TOTAL"), h.report());
        Assert.Equal(0, game.logicMode.franklinWins);
    }

    [Fact]
    public void franklin_is_won_by_reaching_the_multiball_and_lights_night_chase()
    {
        using Harness h = inPlay(rightFlipper);
        pinballController game = h.game;
        doorStart<franklinMode>(h, "subV_franklin");
        // Two stalkings, then the last one is the left ramp, diverted into the grinder.
        stalk(h);
        stalk(h);
        Assert.True(h.ticksUntil(() => game.arrows[1].doesArrowHaveHandler(), 50 * 12), h.report());
        shoot(h, 1);
        h.hit(grinderLoaded);
        Assert.True(h.ticksUntil(() => h.shows("SLICE FRANKLIN"), 50 * 12), h.report());
        // The grinder throws the ball out to the front scoop; a second ball joins.
        h.hit(grindExit);
        h.send("close " + frontScoop);
        h.ticks(50 * 3);
        h.send("open " + frontScoop);
        Assert.Equal(1, feed(h));
        // Its eject lights the red shots, which slice Franklin.
        shootLit(h, franklinSlots);
        Assert.True(h.ticksUntil(() => h.shows("JACKPOT"), 50), h.report());
        endMultiball(h);
        totals(h, "FRANKLIN", "MODE COMPLETE");
        Assert.Null(running<franklinMode>(h));
        Assert.Equal(1, game.logicMode.franklinWins);
        Assert.DoesNotContain("subV_franklin", game.doorMode.doorModeList[0]);
        Assert.True(game.logicMode.gasChaseEnable);
        Assert.False(game.logicMode.grandpaEnable);
        Assert.Equal("grandpaEnable", game.players[0].leftRampLitWas);
        Assert.True(h.ticksUntil(() => h.shows("NIGHT CHASE"), 50 * 10), h.report());
    }

    // ---------------------------------------------------------------- Sally

    // Lit once PAM, Kirk, Jerry and Franklin are each won more often than Sally
    // (logicMode.checkForWizardModes, run on every one of their wins).
    static void lightSally(Harness h)
    {
        pinballController game = h.game;
        game.logicMode.pamWins = game.logicMode.kirkWins = game.logicMode.jerryWins = game.logicMode.franklinWins = 1;
        game.logicMode.checkForWizardModes();
        Assert.Contains("subY_sally", game.doorMode.doorModeList[0]);
    }

    static readonly int[] hookSwitch = { 0, 63, 62, 61 };

    // The right orbit opens the diverter to the rear VUK, which lifts the ball to the hook the
    // indexer stands at; a new ball is served for it.
    static void hookLock(Harness h, int hook)
    {
        Assert.True(h.ticksUntil(() => h.game.hookLockMode.indexerReady() && h.game.logicMode.orbitToVUK, 50 * 6), h.report());
        h.hit(shotSwitch[3]);
        h.send("close " + rearVUK);
        Assert.True(h.ticksUntil(() => h.logged("KICKED for HOOK LOCK"), 50 * 4), h.report());
        h.send("open " + rearVUK);
        h.hit(vukGood);
        h.send("close " + hookSwitch[hook]);
        h.ticks(50 * 4);
    }

    // The held balls come back into play: the VUK lifts its ball, the hooks and the door scoop let go.
    static void releaseSallyLocks(Harness h)
    {
        h.send("open " + rearVUK);
        h.hit(vukGood);
        h.ticks(50 * 2);
        foreach (int hook in new[] { 61, 62, 63 })
        {
            h.send("open " + hook);
        }
        h.ticks(50 * 2);
        h.send("open " + rearDoorScoop);
    }

    [Fact]
    public void sally_is_lit_by_the_four_wizard_wins_locks_a_ball_and_ends_with_the_ball_staying_lit()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        lightSally(h);
        h.ticks(20);
        shoot(h, 10);
        Assert.NotNull(running<sallyMode>(h));
        Assert.True(h.ticksUntil(() => h.shows("LOCK 3 BALLS ON HOOKS"), 50 * 7), h.report());
        hookLock(h, 1);
        Assert.True(h.shows("SALLY HOOK 1") || h.shows("LOCK 2 MORE BALLS ON HOOKS"), h.report());
        Assert.Equal(1, feed(h));

        drainLastBall(h);
        totals(h, "SALLY", "LOCK 3 OR MORE BALLS");
        Assert.Null(running<sallyMode>(h));
        Assert.Contains("subY_sally", game.doorMode.doorModeList[0]);
        Assert.True(h.ticksUntil(() => game.ball == 2, 50 * 20), h.report());

        // Still lit on the next ball; while it locks balls the tilt bob is not heeded.
        plunge(h);
        shoot(h, 10);
        Assert.NotNull(running<sallyMode>(h));
        game.tilt_warnings = 0;
        h.hit(84);
        Assert.False(game.tiltmode.tilted);
        Assert.NotNull(running<sallyMode>(h));
    }

    [Fact]
    public void sally_locks_five_balls_survives_collects_a_jackpot_and_escapes_through_the_door()
    {
        using Harness h = inPlay();
        pinballController game = h.game;
        lightSally(h);
        h.ticks(20);
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.shows("LOCK 3 BALLS ON HOOKS"), 50 * 7), h.report());
        for (int hook = 1; hook <= 3; hook++)
        {
            hookLock(h, hook);
            Assert.Equal(1, feed(h));
        }
        // The fourth ball stays in the VUK, the fifth in the door scoop.
        Assert.True(h.ticksUntil(() => h.shows("LOCK 1 BALL IN VUK"), 50 * 4), h.report());
        h.hit(shotSwitch[3]);
        h.send("close " + rearVUK);
        Assert.True(h.ticksUntil(() => h.shows("LOCK BALL ANY BLUE SHOT"), 50 * 2), h.report());
        Assert.Equal(1, feed(h));
        h.send("close " + rearDoorScoop);
        Assert.True(h.ticksUntil(() => h.shows("SURVIVE FOR"), 50 * 12), h.report());
        releaseSallyLocks(h);
        feed(h);
        // Survived: the roving jackpots come out.
        int[] roving = { 0, 1, 8, 9, 10, 11, 12, 2, 3 };
        Assert.True(playUntil(h, () => roving.Any(a => game.arrows[a].doesArrowHaveHandler() && game.arrows[a].rColor == 255 && game.arrows[a].gColor == 0), 90), h.report());
        shootLit(h, roving.Where(a => game.arrows[a].gColor == 0).ToArray());
        Assert.True(h.ticksUntil(() => h.shows("JACKPOT!"), 50), h.report());
        // The multiball ends: the door lights the final escape.
        endMultiball(h);
        Assert.True(h.ticksUntil(() => h.shows("ESCAPE VALUE"), 50 * 3), h.report());
        shoot(h, 10);
        Assert.True(h.ticksUntil(() => h.shows("SALLY ESCAPED!"), 50), h.report());
        // The ending plays out, then the totals.
        Assert.True(h.ticksUntil(() => running<sallyMode>(h) == null, 50 * 15), h.report());
        totals(h, "SALLY", "MODE COMPLETE");
        Assert.Null(running<sallyMode>(h));
        Assert.Equal(1, game.logicMode.sallyWins);
        Assert.DoesNotContain("subY_sally", game.doorMode.doorModeList[0]);
    }
}
