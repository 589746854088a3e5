// The early story modes (Door Frenzy, Grave Rob, Hitchhiker, Woods Chase,
// Leatherface, The Cook, The Family, Gas Station), played from the start against the cabinet
// stand-in: lit the way the game lights them, started from their shot, played with the switches
// their handlers read, and ended by a win, a timeout, a drain or a tilt.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("cabinet")]
public class EarlyStoryModeTests
{
    static readonly int[] trough = Harness.trough;
    const int shooter = 7, startButton = 87, tilt = 84, actionButton = 81, diverterDown = 43;
    const int leftOrbit = 25, rightOrbit = 33, rightRamp2 = 52, doorScoop = 24, doorOpto = 51, magnet = 55;
    const int grinderLoaded = 53, grindExit = 47, frontScoop = 19, dropTarget = 29, captiveBall = 36;
    const int freezeMiddle = 11, freezeBottom = 10, backLeftStandup = 26;

    // The switch that makes each shot arrow (the callers of logicMode.standardShotCheck).
    static readonly Dictionary<int, int> shotSwitch = new Dictionary<int, int>
    {
        { 0, 25 }, { 1, 45 }, { 2, 52 }, { 3, 33 }, { 7, 17 }, { 8, 54 }, { 9, 46 }, { 10, 24 }, { 11, 41 }, { 12, 50 }
    };

    // Boots with the diverter down, puts seven balls in the trough, starts a game and plunges the
    // first ball; returns once the skill shot is over and mode progress is on.
    static Harness play()
    {
        Harness h = Harness.InAttract(diverterDown);
        pinballController game = h.game;
        game.machine_pricing.free_play.value = true;
        game.updateSettings();
        h.hit(startButton);
        h.serveAndPlunge();
        Assert.True(h.ticksUntil(() => game.logicMode.modeProgress, 50 * 10), h.report());
        // The ball goes where the test puts it: no ball search.
        game.ballsearch.devMode = true;
        return h;
    }

    // The shot to an arrow; the door scoop counts a ball that rests in it 15 ticks.
    static void shot(Harness h, int arrow)
    {
        h.hit(shotSwitch[arrow], arrow == 10 ? 60 : 5);
        h.ticks(5);
    }

    // An arrow the running mode lit in this colour with a handler, the door last.
    static int lit(pinballController game, Color32 c)
    {
        List<int> arrows = shotSwitch.Keys.Where(a => game.arrows[a].doesArrowHaveHandler()
            && game.arrows[a].rColor == c.r && game.arrows[a].gColor == c.g && game.arrows[a].bColor == c.b).OrderBy(a => a == 10).ToList();
        Assert.NotEmpty(arrows);
        return arrows[0];
    }

    // The trough's next ball comes to the shooter lane and is fired onto the playfield.
    static void feed(Harness h)
    {
        Assert.True(h.ticksUntil(() => h.game.trough.launch_lifecycle == 4, 50 * 5), h.report());
        h.send("open " + trough[h.game.trough.countTroughBalls() - 1]);
        h.send("close " + shooter);
        h.ticks(40);
        h.send("open " + shooter);
    }

    // A ball drains into the trough once the running save is over.
    static void drain(Harness h)
    {
        Assert.True(h.ticksUntil(() => !h.game.ballsavemode.multiballSaveActive && !h.game.ballsavemode.standardSaveActive, 50 * 30), h.report());
        h.send("close " + trough[h.game.trough.countTroughBalls()]);
        h.ticks(5);
    }

    // The ball rests in the door scoop: the first mode at the door starts.
    static T startAtDoor<T>(Harness h) where T : Mode
    {
        h.hit(doorScoop, 20);
        T m = (T)h.game.modes.FirstOrDefault(x => x is T);
        Assert.True(m != null, h.report());
        return m;
    }

    static bool running(pinballController game, Mode m) => game.modes.Contains(m);

    // The text comes up within a second (a splash layer shows once its video has loaded).
    static bool sees(Harness h, string text) => h.ticksUntil(() => h.shows(text), 50);

    // The mode totals screen shows this mode's page with this status line.
    static bool totals(Harness h, string mode, string status, int maxTicks = 50 * 5)
    {
        return h.ticksUntil(() =>
        {
            if (!h.game.showTotalsMode.modestarted)
            {
                return false;
            }
            List<string> s = h.screen();
            return s.Any(l => l.StartsWith("text text_total_title") && l.EndsWith(": " + mode))
                && s.Any(l => l.StartsWith("text text_total_status") && l.EndsWith(": " + status));
        }, maxTicks);
    }

    // A tilt (no warnings allowed): the mode ends as lost and queues no totals.
    static void tiltEnds(Harness h, Mode m)
    {
        h.game.tilt_warnings = 0;
        h.hit(tilt);
        h.ticks(2);
        Assert.True(h.game.tiltmode.tilted, h.report());
        Assert.False(running(h.game, m), h.report());
        Assert.Empty(h.game.showTotalsMode.total_itemName);
    }

    // ---- Door Frenzy ----

    // Two knocks light it (target 3, ready one knock early); the next knock on the closed door
    // starts it once the magnet holds the ball.
    static void startFrenzy(Harness h)
    {
        h.hit(doorOpto);
        h.ticks(60);
        h.hit(doorOpto);
        h.ticks(60);
        Assert.Equal("DOOR FRENZY", h.game.doorMode.doorModeGetCurrent());
        h.send("close " + magnet);
        h.hit(doorOpto);
        Assert.True(h.ticksUntil(() => h.game.doorMode.doorModeStarted && h.shows("CAPTURED!"), 100), h.report());
        feed(h);
        Assert.Equal(2, h.game.trough.activeBalls);
    }

    [Fact]
    public void door_frenzy_captures_a_ball_hitting_it_releases_it_and_a_jackpot_wins()
    {
        using Harness h = play();
        pinballController game = h.game;
        startFrenzy(h);
        h.ticks(40);
        h.send("open " + magnet);
        Assert.True(sees(h, "BALL RELEASED!"), h.report());
        h.ticks(100);
        shot(h, lit(game, game.arrowColorJackpot));
        Assert.True(sees(h, "DOOR JACKPOT"), h.report());

        // A drain ends the multiball: won, the frenzy leaves the door and needs 3 knocks more.
        drain(h);
        Assert.True(totals(h, "DOOR FRENZY", "MODE COMPLETE"), h.report());
        Assert.False(game.doorMode.doorModeStarted);
        Assert.Equal(1, game.logicMode.doorFrenzyWins);
        Assert.Equal(6, game.logicMode.doorFrenzyProgressTarget);
        Assert.False(game.doorMode.doorModeCheckFor("subJ_dummydoor"));
    }

    [Fact]
    public void door_frenzy_hitting_the_held_ball_keeps_the_kick_of_a_ball_waiting_in_the_door_scoop()
    {
        using Harness h = play();
        startFrenzy(h);
        h.ticks(40);
        h.send("close " + doorScoop);
        h.ticks(20);
        int mark = h.cabinetLines().Count;
        h.send("open " + magnet);
        Assert.True(sees(h, "BALL RELEASED!"), h.report());
        Assert.True(h.realTimeUntil(() => h.pulses("rear_door_scoop", mark).Count > 0, 3), h.report());
    }

    [Fact]
    public void door_frenzy_action_releases_the_held_ball_and_a_tilt_loses_it_but_keeps_it_lit()
    {
        using Harness h = play();
        pinballController game = h.game;
        startFrenzy(h);
        h.hit(actionButton);
        Assert.True(sees(h, "MANUAL RELEASE"), h.report());
        Assert.Equal(2, game.doorMode.doorModePhase);
        h.send("open " + magnet);

        game.tilt_warnings = 0;
        h.hit(tilt);
        h.ticks(2);
        Assert.False(game.doorMode.doorModeStarted);
        Assert.Empty(game.showTotalsMode.total_itemName);
        Assert.Equal(99, game.logicMode.doorFrenzyProgress);
        Assert.True(game.doorMode.doorModeCheckFor("subJ_dummydoor"));
    }

    // ---- Grave Rob ----

    static graveMode startGrave(Harness h)
    {
        h.game.logicMode.graveEnable = true;
        h.game.logicMode.woodsChaseEnable = false;
        h.game.logicMode.graveProgress = 2;
        h.hit(rightOrbit);
        Assert.Equal("GRAVE", h.game.doorMode.doorModeGetCurrent());
        graveMode m = startAtDoor<graveMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("SELECT A GRAVE"), 50 * 5), h.report());
        return m;
    }

    [Fact]
    public void grave_rob_the_cop_busts_the_dig_it_stays_lit_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        graveMode m = startGrave(h);
        // The left ramp 1 grave; the cop walks in from the right orbit.
        shot(h, 9);
        Assert.True(sees(h, "GRAVE SELECTED"), h.report());
        Assert.True(h.ticksUntil(() => h.shows("BUSTED"), 50 * 60), h.report());
        Assert.True(totals(h, "GRAVE ROBBING", "AVOID POLICE"), h.report());
        Assert.False(running(game, m));
        Assert.Equal(99, game.logicMode.graveProgress);
        // The totals go and the base screen comes back, with the grave still at the door.
        Assert.True(h.ticksUntil(() => h.shows("DOOR STARTS"), 50 * 6), h.report());
        Assert.False(h.shows("YELLOW SHOT DIGS"), h.report());

        h.ticks(50 * 5);
        m = startAtDoor<graveMode>(h);
        tiltEnds(h, m);
        Assert.Equal(99, game.logicMode.graveProgress);
        Assert.True(game.logicMode.graveEnable);
    }

    [Fact]
    public void grave_rob_one_dig_beyond_the_wins_wins_at_ball_end_and_lights_woods_chase()
    {
        using Harness h = play();
        pinballController game = h.game;
        graveMode m = startGrave(h);
        shot(h, 9);
        Assert.True(sees(h, "2 MORE SHOTS TO EXHUME"), h.report());
        shot(h, 9);
        shot(h, 9);
        Assert.True(sees(h, "DIG COMPLETE"), h.report());

        drain(h);
        Assert.True(totals(h, "GRAVE ROBBING", "MODE COMPLETE"), h.report());
        Assert.False(running(game, m));
        Assert.Equal(1, game.logicMode.graveWins);
        Assert.True(game.logicMode.woodsChaseEnable);
        Assert.False(game.doorMode.doorModeCheckFor("subA_grave"));
    }

    // ---- Hitchhiker ----

    static hitchhikerMode startHitch(Harness h)
    {
        h.game.logicMode.hitchhikerEnable = true;
        h.game.logicMode.theCookEnable = false;
        h.game.logicMode.hitchhikerProgress = 2;
        shot(h, 0);
        Assert.Equal("HITCHHIKER", h.game.doorMode.doorModeGetCurrent());
        hitchhikerMode m = startAtDoor<hitchhikerMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("FLAG DOWN RIDE"), 50 * 10), h.report());
        // The lit cars are white; a shot to one hitches the ride.
        shot(h, lit(h.game, h.game.arrowColorModeActive));
        Assert.True(sees(h, "RIDE HITCHED!"), h.report());
        return m;
    }

    [Fact]
    public void hitchhiker_hitches_a_ride_times_out_stays_lit_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        hitchhikerMode m = startHitch(h);
        Assert.True(totals(h, "HITCHHIKER", "ADVANCE WHITE RIDE SHOTS", 50 * 70), h.report());
        Assert.False(running(game, m));
        Assert.Equal(99, game.logicMode.hitchhikerProgress);
        Assert.True(game.doorMode.doorModeCheckFor("subB_hitch"));

        h.ticks(50 * 5);
        m = startAtDoor<hitchhikerMode>(h);
        tiltEnds(h, m);
        Assert.True(game.logicMode.hitchhikerEnable);
    }

    [Fact]
    public void hitchhiker_rides_to_a_lock_multiball_jackpot_wins_and_lights_cook_and_kirk()
    {
        using Harness h = play();
        pinballController game = h.game;
        game.logicMode.theCookWins = 1;
        hitchhikerMode m = startHitch(h);
        // Past the default record (1,000,000) the record page comes up between two splashes, with
        // that record as the previous top.
        bool record = false;
        bool watch() { record |= h.shows("NEW TOP MODE SCORE!") && h.screen().Any(l => l.Contains("oldhigh5") && l.EndsWith(": 1,000,000")); return false; }
        h.ticks(150);
        for (int i = 1; i <= 3; i++)
        {
            shot(h, lit(game, game.arrowColorModeActive));
            Assert.True(sees(h, "RIDE ADVANCE " + i + "/4"), h.report());
            h.ticksUntil(watch, 100);
        }
        // The last advance lights the lockable shots; the door scoop holds the ball.
        h.hit(doorScoop, 20);
        Assert.True(h.ticksUntil(() => watch() || m.hitchPhase == 20, 50 * 10), h.report());
        feed(h);
        h.send("open " + doorScoop);
        h.ticksUntil(watch, 50);
        Assert.True(sees(h, "RED SHOTS FOR JACKPOTS"), h.report());
        shot(h, lit(game, game.arrowColorJackpot));
        Assert.True(h.ticksUntil(() => h.screen().Any(l => l.Contains("text_jackpotText")), 50), h.report());
        Assert.True(record);

        drain(h);
        Assert.True(totals(h, "HITCHHIKER", "MODE COMPLETE"), h.report());
        Assert.Equal("PLAYER 1", highscoreHandler.getRecordsFromMode(highscoreHandler.getModeScoreObject("HITCHHIKER")).Item1);
        Assert.Equal(1, game.logicMode.hitchhikerWins);
        Assert.True(game.logicMode.theCookEnable);
        Assert.False(game.doorMode.doorModeCheckFor("subB_hitch"));
        Assert.Equal("KIRK", game.doorMode.doorModeGetCurrent());
    }

    // ---- Woods Chase ----

    static woodsChaseMode startWoods(Harness h)
    {
        h.game.logicMode.graveEnable = false;
        h.game.logicMode.woodsChaseEnable = true;
        h.game.logicMode.woodsChaseProgress = 2;
        h.hit(rightOrbit);
        Assert.Equal("WOODS CHASE", h.game.doorMode.doorModeGetCurrent());
        woodsChaseMode m = startAtDoor<woodsChaseMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("BLUE ARROWS START COMBOS"), 50 * 6), h.report());
        // A blue arrow starts a chase and lights the door for the victim.
        shot(h, 9);
        Assert.True(sees(h, "VICTIM 1 FOUND!"), h.report());
        return m;
    }

    [Fact]
    public void woods_chase_finds_a_victim_times_out_untrapped_stays_lit_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        woodsChaseMode m = startWoods(h);
        Assert.True(totals(h, "WOODS CHASE", "CHAIN BLUE SHOTS", 50 * 70), h.report());
        Assert.False(running(game, m));
        Assert.Equal(99, game.logicMode.woodsChaseProgress);

        h.ticks(50 * 5);
        m = startAtDoor<woodsChaseMode>(h);
        tiltEnds(h, m);
        Assert.True(game.logicMode.woodsChaseEnable);
    }

    [Fact]
    public void woods_chase_a_victim_trapped_at_the_door_wins_at_ball_end_and_lights_grave_and_franklin()
    {
        using Harness h = play();
        pinballController game = h.game;
        game.logicMode.leatherfaceWins = 1;
        woodsChaseMode m = startWoods(h);
        h.hit(doorScoop, 20);
        Assert.True(sees(h, "TRAPPED!"), h.report());

        drain(h);
        Assert.True(totals(h, "WOODS CHASE", "MODE COMPLETE"), h.report());
        Assert.False(running(game, m));
        Assert.Equal(1, game.logicMode.woodsChaseWins);
        Assert.True(game.logicMode.graveEnable);
        Assert.True(game.doorMode.doorModeCheckFor("subV_franklin"));
    }

    // ---- Leatherface ----

    static leatherfaceMode startLeatherface(Harness h)
    {
        h.game.logicMode.leatherfaceEnable = true;
        h.game.logicMode.familyEnable = false;
        h.game.logicMode.leatherfaceProgress = 2;
        shot(h, 2);
        Assert.Equal("LEATHERFACE", h.game.doorMode.doorModeGetCurrent());
        leatherfaceMode m = startAtDoor<leatherfaceMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("SMASH DOOR"), 50 * 10), h.report());
        return m;
    }

    [Fact]
    public void leatherface_door_chops_without_a_kill_time_out_stay_lit_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        leatherfaceMode m = startLeatherface(h);
        // The drop target chops the door too, but the last chop must come from the door.
        h.hit(dropTarget);
        h.ticks(100);
        h.hit(doorOpto);
        Assert.True(h.ticksUntil(() => h.shows("DOOR PROGRESS 2/3"), 50 * 3), h.report());
        Assert.True(totals(h, "LEATHERFACE", "GET MORE KILLS", 50 * 70), h.report());
        Assert.False(running(game, m));
        Assert.Equal(99, game.logicMode.leatherfaceProgress);

        h.ticks(50 * 5);
        m = startAtDoor<leatherfaceMode>(h);
        tiltEnds(h, m);
        Assert.True(game.logicMode.leatherfaceEnable);
    }

    [Fact]
    public void leatherface_a_kill_then_chops_and_cash_out_win_and_light_family_franklin_and_dinner()
    {
        using Harness h = play();
        pinballController game = h.game;
        game.logicMode.woodsChaseWins = 1;
        game.logicMode.theCookWins = 1;
        leatherfaceMode m = startLeatherface(h);
        for (int i = 0; i < 3; i++)
        {
            h.hit(doorOpto);
            h.ticks(100);
        }
        Assert.True(h.ticksUntil(() => h.shows("RED ARROWS CHOP MEAT"), 50 * 10), h.report());
        for (int i = 0; i < 3; i++)
        {
            shot(h, lit(game, game.arrowColorJackpot));
            Assert.True(sees(h, "VICTIM CHOPPED!"), h.report());
        }
        h.hit(actionButton);
        Assert.True(sees(h, "CASH OUT VALUE"), h.report());

        Assert.True(totals(h, "LEATHERFACE", "MODE COMPLETE", 50 * 4), h.report());
        Assert.False(running(game, m));
        Assert.Equal(1, game.logicMode.leatherfaceWins);
        Assert.True(game.logicMode.familyEnable);
        Assert.True(game.doorMode.doorModeCheckFor("subV_franklin"));
        Assert.True(game.doorMode.doorModeCheckFor("subI_dinner"));
        // After the totals each newly lit mode is announced.
        Assert.True(h.ticksUntil(() => h.screen().Any(l => l.Contains("next_lit_title") && l.EndsWith(": THE FAMILY")), 50 * 8), h.report());
    }

    // ---- The Cook ----

    static cookMode startCook(Harness h)
    {
        h.game.logicMode.hitchhikerEnable = false;
        h.game.logicMode.theCookEnable = true;
        h.game.logicMode.theCookProgress = 2;
        shot(h, 0);
        Assert.Equal("THE COOK", h.game.doorMode.doorModeGetCurrent());
        cookMode m = startAtDoor<cookMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("SHOOT LEFT RAMP"), 50 * 6), h.report());
        return m;
    }

    [Fact]
    public void the_cook_hurry_up_runs_out_cook_more_meat_stays_lit_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        cookMode m = startCook(h);
        Assert.True(totals(h, "THE COOK", "COOK MORE MEAT", 50 * 35), h.report());
        Assert.False(running(game, m));
        Assert.Equal(99, game.logicMode.theCookProgress);

        h.ticks(50 * 5);
        m = startAtDoor<cookMode>(h);
        tiltEnds(h, m);
        Assert.True(game.logicMode.theCookEnable);
    }

    [Fact]
    public void the_cook_grinds_cooks_and_a_jackpot_wins_and_lights_hitchhiker_kirk_and_dinner()
    {
        using Harness h = play();
        pinballController game = h.game;
        game.logicMode.hitchhikerWins = 1;
        game.logicMode.leatherfaceWins = 1;
        cookMode m = startCook(h);
        // The left ramp diverts the ball into the grinder: a second ball comes in.
        shot(h, 1);
        h.send("close " + grinderLoaded);
        Assert.True(h.ticksUntil(() => m.cookPhase == 1, 20), h.report());
        feed(h);
        Assert.True(h.ticksUntil(() => h.shows("SPINNER GRINDS FASTER"), 50 * 6), h.report());
        // The ground ball leaves the grinder: the spinner heats the meat, red arrows are jackpots.
        h.send("open " + grinderLoaded);
        h.hit(grindExit);
        Assert.True(h.ticksUntil(() => h.shows("SPINNER HEATS MEAT"), 50 * 2), h.report());
        shot(h, lit(game, game.arrowColorJackpot));
        Assert.True(sees(h, "JACKPOT!"), h.report());

        drain(h);
        Assert.True(totals(h, "THE COOK", "MODE COMPLETE"), h.report());
        Assert.Equal(1, game.logicMode.theCookWins);
        Assert.True(game.logicMode.hitchhikerEnable);
        Assert.True(game.doorMode.doorModeCheckFor("subS_kirk"));
        Assert.True(game.doorMode.doorModeCheckFor("subI_dinner"));
    }

    // ---- The Family ----

    static familyMode startFamily(Harness h)
    {
        h.game.logicMode.leatherfaceEnable = false;
        h.game.logicMode.familyEnable = true;
        h.game.logicMode.familyProgress = 2;
        shot(h, 2);
        Assert.Equal("THE FAMILY", h.game.doorMode.doorModeGetCurrent());
        familyMode m = startAtDoor<familyMode>(h);
        Assert.True(h.ticksUntil(() => h.shows("SEARCH FOR VICTIMS"), 50 * 16), h.report());
        return m;
    }

    [Fact]
    public void the_family_searches_lanes_kills_times_out_keeps_the_kill_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        familyMode m = startFamily(h);
        // The coloured lanes: nothing, or the victim, whom the middle freezer target kills.
        foreach (int lane in new[] { 1, 9, 11, 2 })
        {
            shot(h, lane);
            if (m.familyPhase == 2) break;
            Assert.True(sees(h, "NO VICTIM HERE"), h.report());
        }
        Assert.True(sees(h, "VICTIM FOUND"), h.report());
        h.hit(freezeMiddle);
        Assert.True(sees(h, "KILLED"), h.report());
        Assert.True(totals(h, "THE FAMILY", "GET 4 TOTAL KILLS TO WIN", 50 * 120), h.report());
        Assert.False(running(game, m));
        Assert.Equal(1, game.players[0].killCountPlayer);
        Assert.Equal(99, game.logicMode.familyProgress);

        h.ticks(50 * 5);
        m = startAtDoor<familyMode>(h);
        tiltEnds(h, m);
        Assert.Equal(1, game.players[0].killCountPlayer);
    }

    [Fact]
    public void the_family_kills_carry_over_the_fourth_wins_and_lights_leatherface()
    {
        using Harness h = play();
        pinballController game = h.game;
        // Two modes won before: the win is the third completed mode and lights the extra ball.
        game.players[0].extra_balls_counter = game.modesToLightExtraBall - 1;
        // Three kills kept from an earlier attempt, as a lost attempt saves them.
        game.players[0].killCountContinuedPlayer = true;
        game.players[0].killCountPlayer = 3;
        game.players[0].killCountNeededPlayer = 4;
        familyMode m = startFamily(h);
        // The standups add time; the sneakback finds the victim at once; the bottom target lets
        // the victim go.
        h.hit(backLeftStandup);
        shot(h, 7);
        Assert.True(sees(h, "VICTIM FOUND"), h.report());
        h.hit(freezeBottom);
        Assert.True(sees(h, "RELEASED!"), h.report());
        Assert.True(h.ticksUntil(() => m.familyPhase == 1, 50 * 5), h.report());
        shot(h, 7);
        h.hit(freezeMiddle);
        Assert.True(sees(h, "KILLED"), h.report());

        Assert.True(totals(h, "THE FAMILY", "MODE COMPLETE", 50 * 5), h.report());
        Assert.Equal(1, game.logicMode.familyWins);
        Assert.True(game.logicMode.leatherfaceEnable);
        Assert.False(game.players[0].killCountContinuedPlayer);
        Assert.Equal(1, game.players[0].extra_ball_lit);
    }

    // ---- Gas Station ----

    // Three left ramp shots (the second arms the grinder), then the diverted ball loads the
    // grinder: the mode starts at once; the ground ball goes on to the front scoop.
    static gasStationMode startGas(Harness h, int shots)
    {
        h.game.logicMode.gasStationEnable = true;
        h.game.logicMode.grandpaEnable = false;
        for (int i = 0; i < shots; i++)
        {
            shot(h, 1);
            h.ticks(100);
        }
        shot(h, 1);
        h.send("close " + grinderLoaded);
        gasStationMode m = (gasStationMode)h.game.modes.FirstOrDefault(x => x is gasStationMode);
        Assert.True(m != null, h.report());
        h.send("open " + grinderLoaded);
        h.hit(grindExit);
        // The front scoop kicks the ball out after a grinder exit: the customers come.
        h.hit(frontScoop, 20);
        h.ticks(100);
        Assert.True(sees(h, "LURE IN CUSTOMERS"), h.report());
        return m;
    }

    [Fact]
    public void gas_station_lures_a_customer_sells_and_wins_at_ball_end_lighting_grandpa_and_the_store()
    {
        using Harness h = play();
        pinballController game = h.game;
        gasStationMode m = startGas(h, 2);
        shot(h, lit(game, game.arrowColorModeActive));
        Assert.True(h.ticksUntil(() => h.shows("ROVING SHOTS SELL ITEMS"), 50 * 4), h.report());
        // Five captive ball hits fill the gas tank: sold, the balance shows its price.
        for (int i = 0; i < 5; i++)
        {
            h.hit(captiveBall);
        }
        Assert.True(sees(h, "10.75"), h.report());

        drain(h);
        Assert.True(totals(h, "GAS STATION", "MODE COMPLETE"), h.report());
        Assert.False(running(game, m));
        Assert.Equal(1, game.logicMode.gasStationWins);
        Assert.True(game.logicMode.grandpaEnable);
        Assert.Equal(1, game.logicMode.storeIsLit);
        Assert.Contains("STORE", game.logicMode.featureAtScoop);
    }

    [Fact]
    public void gas_station_without_a_customer_times_out_needs_one_ramp_again_and_a_tilt_ends_it_quietly()
    {
        using Harness h = play();
        pinballController game = h.game;
        gasStationMode m = startGas(h, 2);
        Assert.True(totals(h, "GAS STATION", "LURE IN CUSTOMERS", 50 * 35), h.report());
        Assert.False(running(game, m));
        Assert.Equal(2, game.logicMode.gasStationProgress);
        Assert.True(game.logicMode.gasStationEnable);

        h.ticks(50 * 5);
        m = startGas(h, 0);
        tiltEnds(h, m);
        Assert.Equal(2, game.logicMode.gasStationProgress);
    }
}
