// The controller (pinballController): event and switch dispatch, the boot against the cabinet
// stand-in, scoring, and players and balls through a game's end.
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

// A mode that writes down each event and edge it is handed; it stops the events stops() names.
public class probeMode : Mode
{
    public List<string> seen;
    public Func<string, bool> stops = e => false;
    public Action<string> also = e => { };

    public probeMode(pinballController game, int priority, string name, List<string> seen) : base(game, priority, name, "test")
    {
        this.seen = seen;
    }

    bool note(string e)
    {
        seen.Add(Name + " " + e);
        also(e);
        return !stops(e);
    }

    public override void mode_started() { seen.Add(Name + " started"); }
    public bool evt_ping() { return note("ping"); }
    public bool evt_outer() { return note("outer"); }
    public bool evt_first() { return note("first"); }
    public bool evt_second() { return note("second"); }
    public bool evt_ball_starting() { return note("ball_starting"); }
    public bool evt_game_ending() { return note("game_ending"); }
    public bool sw_actionButton_active() { return note("actionButton_active"); }
    public void sw_any(int sw, string name, int state) { seen.Add(Name + " any " + sw + " " + name + " " + state); }
}

[Collection("cabinet")]
public class ControllerTests
{
    const int actionButton = 81;

    static Harness started(bool withCabinet, params int[] closed)
    {
        Harness h = Harness.Start(withCabinet, closed);
        h.ticks(5);
        Assert.NotNull(h.game);
        return h;
    }

    [Fact]
    public void events_go_highest_priority_first_stop_on_false_and_queue_in_order()
    {
        using Harness h = started(false);
        pinballController game = h.game;
        List<string> seen = new List<string>();
        probeMode a = new probeMode(game, 10, "A", seen), b = new probeMode(game, 5, "B", seen), c = new probeMode(game, 10, "C", seen);
        game.add_mode(a);
        game.add_mode(b);
        game.add_mode(c);
        Assert.Equal(new[] { "A started", "B started", "C started" }, seen);

        // Priority order; equal priorities in the order they were added.
        seen.Clear();
        game.callEvent("ping");
        game.handleEvents();
        Assert.Equal(new[] { "A ping", "C ping", "B ping" }, seen);

        // false stops the event: B below C never sees it.
        seen.Clear();
        c.stops = e => e == "ping";
        game.callEvent("ping");
        game.handleEvents();
        Assert.Equal(new[] { "A ping", "C ping" }, seen);
        c.stops = e => false;

        // Events raised by a handler wait for the current one and then run first in, first out.
        seen.Clear();
        a.also = e => { if (e == "outer") { game.callEvent("first"); game.callEvent("second"); } };
        game.callEvent("outer");
        game.handleEvents();
        Assert.Equal(new[] { "A outer", "C outer", "B outer", "A first", "C first", "B first", "A second", "C second", "B second" }, seen);

        // handleEvents inside a handler runs the raised events to the end first.
        seen.Clear();
        a.also = e => { if (e == "outer") { game.callEvent("first"); game.handleEvents(); } };
        game.callEvent("outer");
        game.handleEvents();
        Assert.Equal(new[] { "A outer", "A first", "C first", "B first", "C outer", "B outer" }, seen);

        // A mode added by a handler misses the event being handed out, and gets the next one.
        seen.Clear();
        probeMode d = new probeMode(game, 20, "D", seen);
        a.also = e => { if (e == "ping" && !game.modes.Contains(d)) game.add_mode(d); };
        game.callEvent("ping");
        game.callEvent("first");
        game.handleEvents();
        Assert.Equal(new[] { "A ping", "D started", "C ping", "B ping", "D first", "A first", "C first", "B first" }, seen);

        // A mode that ends stays until the tick is over.
        seen.Clear();
        a.also = e => { if (e == "first") game.addToTerminateList(a.Name, a); };
        game.callEvent("first");
        game.callEvent("second");
        game.handleEvents();
        h.ticks(1);
        game.callEvent("ping");
        game.handleEvents();
        Assert.Equal(new[] { "D first", "A first", "C first", "B first", "D second", "A second", "C second", "B second", "D ping", "C ping", "B ping" }, seen);
    }

    [Fact]
    public void the_board_boots_the_machine_into_attract_and_its_switch_edges_reach_the_modes()
    {
        using Harness h = started(true);
        pinballController game = h.game;
        Assert.True(game.hardware_connected);
        // Two machine_ready from the board's two switch scans, one when the audio has loaded; then
        // machine_state_3 starts attract.
        Assert.True(h.realTimeUntil(() => game.machinemode.machine_boot_state == 3, 30), h.report());
        Assert.True(h.logged("WARDEN: Switch boot scan pass #2 complete"), h.report());
        Assert.True(game.switchStatusCreatesEdges);
        Assert.True(h.ticksUntil(() => game.machine_ready && game.attractmode.modestarted, 50), h.report());

        List<string> seen = new List<string>();
        game.add_mode(new probeMode(game, 100, "P", seen));
        h.send("close " + actionButton);
        Assert.True(h.ticksUntil(() => seen.Contains("P actionButton_active"), 10), h.report());
        Assert.Equal(new[] { "P started", "P any 81 actionButton 1", "P actionButton_active" }, seen);
        Assert.Equal(1, game.getSwitchState("actionButton"));

        // A key takes the same path and leaves the state it sets.
        game.key2Switch("actionButton", "_inactive");
        Assert.Equal("P any 81 actionButton 0", seen.Last());
        Assert.Equal(0, game.getSwitchState("actionButton"));
    }

    [Fact]
    public void scores_go_to_the_current_player_and_the_playfield_multiplier_counts_its_extra()
    {
        using Harness h = started(false);
        pinballController game = h.game;
        game.addPlayer();
        game.addPlayer();
        game.current_player_number = 2;
        game.scoring_enabled = true;

        game.addScore(1000);
        game.playfieldMultiplier = 2;
        game.playfieldMultiplierActive = true;
        game.totalExtraMuxPoints = 0;
        game.addScore(500, 0, true);
        Assert.Equal(0L, game.getPlayerScore(1));
        Assert.Equal(2000L, game.getPlayerScore(2));
        Assert.Equal(500L, game.totalExtraMuxPoints);
        Assert.Equal("2,000", game.convertScore(game.getPlayerScore(2)));

        // After the ball, switch scores stop; awards such as the bonus still count.
        game.scoring_enabled = false;
        game.playfieldMultiplierActive = false;
        game.addScore(300, 0, true);
        game.addScore(100);
        Assert.Equal(2100L, game.getPlayerScore(2));

        // A delayed score lands that many seconds later, on the player who earned it.
        game.addScore(50, 1.0);
        game.current_player_number = 1;
        h.ticks(45);
        Assert.Equal(2100L, game.getPlayerScore(2));
        h.ticks(15);
        Assert.Equal(2150L, game.getPlayerScore(2));
        Assert.Equal(0L, game.getPlayerScore(1));
    }

    [Fact]
    public void players_and_balls_advance_through_extra_and_bonus_balls_to_the_game_end()
    {
        using Harness h = started(false);
        pinballController game = h.game;
        List<string> seen = new List<string>();
        // Above every mode, so ball_starting and game_ending go no further than the probe.
        probeMode p = new probeMode(game, int.MaxValue, "P", seen);
        p.stops = e => e == "ball_starting" || e == "game_ending";
        game.add_mode(p);
        game.addPlayer();
        game.addPlayer();
        game.balls_per_game = 2;
        game.ball = 1;
        game.current_player_number = 1;

        List<string> order = new List<string>();
        Action ballEnds = () =>
        {
            seen.Clear();
            game.machinemode.evt_ball_ended();
            game.handleEvents();
            order.Add(game.getCurrentPlayer() + "/" + game.getCurrentBall() + " " + string.Join(",", seen));
        };
        ballEnds();
        game.players[1].extra_balls = 1;
        ballEnds();
        ballEnds();
        ballEnds();
        game.players[0].hurryUpBonusBallEnabled = true;
        game.players[1].hurryUpBonusBallEnabled = true;
        ballEnds();
        Assert.Equal(new[] {
            "2/1 P ball_starting",
            "2/1 P ball_starting",   // player 2 shoots again
            "1/2 P ball_starting",
            "2/2 P ball_starting",
            "1/3 P ball_starting",   // past the last ball: player 1's bonus ball
        }, order);
        Assert.Equal(1, game.players[1].shootagain);
        Assert.True(game.doesAnotherPlayerHaveBonusBall());

        // Each bonus ball is played in turn; then the last ball's end ends the game.
        Assert.True(game.advancePlayerBonusBall());
        Assert.Equal(2, game.getCurrentPlayer());
        Assert.False(game.advancePlayerBonusBall());
        Assert.Equal(-1, game.getBonusBallStatus());
        game.machinemode.bonusBallActive = false;
        game.ball = 2;
        ballEnds();
        Assert.Equal("1/3 P game_ending", order.Last());

        game.reset(false);
        Assert.Equal(0, game.getPlayerCount());
        Assert.False(game.gameStarted);
    }
}
