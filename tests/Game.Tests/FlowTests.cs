// The game-flow modes: tilt, credits, high scores and the flipper-hold status pages, played
// against the cabinet stand-in, and their rules through the controller's own dispatch.
using System.Collections.Generic;
using System.IO;
using Xunit;

[Collection("cabinet")]
public class FlowTests
{
    static readonly int[] trough = Harness.trough;
    const int tilt = 84, rightFlipper = 80, startButton = 87, coin = 90, menuButton = 91, backButton = 94;

    // A mode that notes the events the flow raises for the game's modes.
    class listener : Mode
    {
        public List<string> seen = new List<string>();
        public listener(pinballController game) : base(game, 50, "listener", "test") { }
        public bool evt_refresh_status_screen()
        {
            seen.Add("refresh_status_screen");
            Game.statusmode.clearInfoScreens();
            Game.statusmode.addInfoScreen("DOOR FRENZY", "TOTAL WINS: 2");
            Game.statusmode.addInfoDetail(3, "MODE SCORE:", "1,000");
            return true;
        }
        public bool evt_resume_game() { seen.Add("resume_game"); return true; }
        public bool evt_highscore_ended() { seen.Add("highscore_ended"); return true; }
    }

    // Boots into attract, then the seven balls come to rest in the trough.
    static Harness attract(bool freePlay = true)
    {
        File.Delete("/game/game_settings/highscores.json");
        Harness h = Harness.InAttract();
        h.game.machine_pricing.free_play.value = freePlay;
        h.game.updateSettings();
        return h;
    }

    // The trough kicks the first ball: the stack rolls down from trough7 and the ball lands in
    // the shooter lane; the launch button plunges it onto the playfield.
    static void serveAndPlunge(Harness h)
    {
        h.serveAndPlunge();
        Assert.True(h.ticksUntil(() => h.game.trough.canDrain, 50), h.report());
    }

    [Fact]
    public void tilt_warnings_then_a_tilt_end_the_ball()
    {
        using Harness h = attract();
        pinballController game = h.game;
        h.hit(startButton);
        serveAndPlunge(h);

        for (int warning = 1; warning <= game.tilt_warnings; warning++)
        {
            h.hit(tilt);
            Assert.Equal(warning, game.tiltmode.tiltWarningCount);
            Assert.True(h.ticksUntil(() => h.shows("TILT WARNING"), 10), h.report());
            // The bob swings on: a hit within the cooldown is no new warning.
            h.hit(tilt);
            Assert.Equal(warning, game.tiltmode.tiltWarningCount);
            h.ticks(50 * game.gameplay_settings.tilt_cooldown.value + 5);
        }
        Assert.True(h.shows("DANGER!"), h.report());
        Assert.False(game.tiltmode.tilted);

        h.hit(tilt);
        Assert.True(game.tiltmode.tilted);
        Assert.False(game.scoring_enabled);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("WARDEN disable_flippers") && h.cabinetSaid("WARDEN clear_autoactions"), 5), h.report());

        // The dead ball drains: the end of ball shows the tilt, and the next ball starts untilted.
        h.send("close " + trough[6]);
        Assert.True(h.ticksUntil(() => game.ball == 2, 50 * 30), h.report());
        Assert.False(game.tiltmode.tilted);
        Assert.Equal(0, game.tiltmode.tiltWarningCount);
    }

    [Fact]
    public void coins_pay_credits_by_the_pricing_and_start_without_a_credit_is_refused()
    {
        using Harness h = attract(false);
        pinballController game = h.game;
        game.machine_pricing.credit_type.value = "PULSE COUNT";
        game.machine_pricing.pulses_per_coin.value = 1;
        game.machine_pricing.pulses_per_credit.value = 2;

        h.hit(startButton);
        h.ticks(5);
        Assert.False(game.gameStarted);
        Assert.True(h.shows("INSERT COINS"), h.report());

        h.hit(coin);
        Assert.Equal(0, game.coindropmode.credits);
        Assert.True(h.ticksUntil(() => h.shows("CREDITS 0 1/2"), 5), h.report());
        h.hit(coin);
        Assert.Equal(1, game.coindropmode.credits);
        Assert.True(h.ticksUntil(() => h.shows("CREDITS 1"), 5), h.report());
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("set_cabinet_lights start=on"), 5), h.report());

        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.gameStarted, 50), h.report());
        Assert.Equal(0, game.coindropmode.credits);

        // A coin counted as coins: three edges at two coins a credit give one credit and a half.
        game.machine_pricing.credit_type.value = "COIN COUNT";
        game.machine_pricing.coins_per_credit.value = 2;
        for (int i = 0; i < 3; i++)
        {
            h.hit(coin);
        }
        Assert.Equal(1, game.coindropmode.credits);
        Assert.Equal(1, game.coindropmode.pulseCount);
        Assert.Equal("CREDITS 1 1/2", game.coindropmode.showCredits());
    }

    [Fact]
    public void a_high_score_is_entered_saved_and_shown_in_attract()
    {
        using Harness h = attract();
        pinballController game = h.game;
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => game.getPlayerCount() == 1, 100), h.report());
        // Between the default grand champion (50,000,000) and 1st place (40,000,000).
        game.players[0].score = 45000000;
        game.ball = game.balls_per_game + 1;
        game.callEvent("game_ending");
        Assert.True(h.ticksUntil(() => h.shows("1ST PLACE") && h.shows("ENTER INITIALS"), 10), h.report());

        // A, then B (right flipper once), then C.
        h.hit(startButton);
        h.hit(rightFlipper);
        h.hit(startButton);
        h.hit(rightFlipper);
        h.hit(startButton);
        Assert.False(game.highscoremode.modeStarted);
        Assert.Equal(("ABC", 45000000L), highscoreHandler.getScore(1));
        Assert.Contains("\"ABC\"", File.ReadAllText("/game/game_settings/highscores.json"));
        Assert.Equal(new List<long> { 45000000L }, highscoreHandler.last_scores);

        // The match follows, then attract, whose top scores page lists the new entry.
        Assert.True(h.ticksUntil(() => game.attractmode.modestarted, 50 * 20), h.report());
        Assert.True(h.ticksUntil(() => h.shows("TOP SCORES"), 50 * 80), h.report());
        Assert.True(h.shows("ABC"), h.report());
    }

    [Fact]
    public void the_coil_test_pulses_the_chosen_coil_and_burn_in_runs_coils_then_lights()
    {
        using Harness h = attract();
        pinballController game = h.game;
        h.hit(menuButton);
        // COIL TEST is the 7th category, BURN-IN TESTS the 13th.
        for (int i = 0; i < 6; i++) h.hit(rightFlipper);
        h.hit(startButton);
        h.hit(rightFlipper);
        h.hit(startButton);
        List<string> coils = new List<string>(coilControl.coils.Keys);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("WARDEN pulse coil=" + coilControl.getNumber(coils[1])), 5), h.report());
        Assert.True(h.shows("PULSED"), h.report());

        h.hit(backButton);
        for (int i = 0; i < 6; i++) h.hit(rightFlipper);
        h.hit(startButton);
        Assert.True(h.ticksUntil(() => h.shows("BURN-IN TESTS"), 5), h.report());
        h.hit(startButton);
        // One coil a second (GAP PER COIL): the third is reached after two.
        h.ticks(50 * 2 + 5);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("WARDEN pulse coil=" + coilControl.getNumber(coils[2])), 5), h.report());
        h.hit(rightFlipper);
        h.hit(startButton);
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("WARDEN set_all_leds rgb=192,0,0"), 5), h.report());
        h.hit(backButton);
        Assert.True(h.ticksUntil(() => h.shows("MENU SYSTEM"), 5), h.report());
    }

    static void press(pinballController game, string sw)
    {
        game.key2Switch(sw, "_active");
        game.key2Switch(sw, "_inactive");
    }

    [Fact]
    public void tilt_hits_count_only_in_play_and_unmasked_and_no_warnings_tilts_at_once()
    {
        using Harness h = Harness.Start(false);
        h.ticks(5);
        pinballController game = h.game;
        game.gameStarted = true;
        game.scoring_enabled = true;
        game.trough.canDrain = true;

        game.tiltmode.setTiltSuppress(true);
        press(game, "tilt");
        game.tiltmode.setTiltSuppress(false);
        game.tiltmode.diverterMask = true;
        press(game, "tilt");
        game.tiltmode.diverterMask = false;
        Assert.Equal(0, game.tiltmode.tiltWarningCount);

        game.tilt_warnings = 0;
        press(game, "tilt");
        Assert.True(game.tiltmode.tilted);
        // Tilted, the bob counts no more; the next ball starts clean.
        h.ticks(50 * 10);
        press(game, "tilt");
        Assert.Equal(1, game.tiltmode.tiltWarningCount);
        game.tiltmode.evt_ball_starting();
        Assert.False(game.tiltmode.tilted);
        Assert.Equal(0, game.tiltmode.tiltWarningCount);
    }

    [Fact]
    public void high_score_places_credits_and_mode_records_go_to_the_players_who_earned_them()
    {
        File.Delete("/game/game_settings/highscores.json");
        using Harness h = Harness.Start(false);
        h.ticks(5);
        pinballController game = h.game;
        listener l = new listener(game);
        game.add_mode(l);
        game.machine_pricing.free_play.value = false;
        game.machine_pricing.bonus_highscore.value = true;
        int awarded = game.game_audits.highscore_credits_awards.which;
        for (int i = 0; i < 3; i++)
        {
            game.addPlayer();
        }
        // Player 2 beats the champion (50,000,000) and moves everyone down; player 1 only ties the
        // old 2nd place (30,000,000), so comes after it, 4th; player 3 makes no place but set the
        // DINNER record.
        game.players[0].score = 30000000;
        game.players[1].score = 60000000;
        game.players[2].score = 100;
        mode_score dinner = highscoreHandler.getModeScoreObject("DINNER");
        highscoreHandler.setModeNewTopScore(dinner, 2, "PLAYER 3", 5000000);
        // Modes that never fetch their record pass none.
        highscoreHandler.setModeNewTopScore(null, 0, "PLAYER 1", 1);
        Assert.Equal(("", 0L), highscoreHandler.getRecordsFromMode(null));

        game.highscoremode.start_highscore_mode();
        Assert.True(h.ticksUntil(() => h.shows("4TH PLACE"), 2), h.report());
        for (int i = 0; i < 3; i++) press(game, "startButton");
        Assert.True(h.ticksUntil(() => h.shows("GRAND CHAMPION"), 2), h.report());
        press(game, "rightFlipper");
        for (int i = 0; i < 3; i++) press(game, "startButton");
        Assert.True(h.ticksUntil(() => h.shows("TOP DINNER"), 2), h.report());
        // Player 3 enters nothing: the entry times out and the record keeps "PLAYER 3".
        h.ticks(50 * game.gameplay_settings.highScoreTimeout.value + 2);

        Assert.Contains("highscore_ended", l.seen);
        Assert.Equal(("BBB", 60000000L), highscoreHandler.getScore(0));
        Assert.Equal(("", 50000000L), highscoreHandler.getScore(1));
        Assert.Equal(("", 30000000L), highscoreHandler.getScore(3));
        Assert.Equal(("AAA", 30000000L), highscoreHandler.getScore(4));
        Assert.Equal(("PLAYER 3", 5000000L), highscoreHandler.getRecordsFromMode(dinner));
        Assert.Equal(2, game.coindropmode.credits);
        Assert.Equal(awarded + 2, game.game_audits.highscore_credits_awards.which);
    }

    [Fact]
    public void holding_a_flipper_shows_the_status_and_letting_go_resumes_the_game()
    {
        using Harness h = attract();
        pinballController game = h.game;
        listener l = new listener(game);
        game.add_mode(l);
        h.hit(startButton);
        serveAndPlunge(h);
        Assert.True(h.ticksUntil(() => !game.bbqMode.skillShotActive, 50 * 5), h.report());

        h.send("close " + rightFlipper);
        h.ticks(50 * game.gameplay_settings.flipperStatusAfter.value + 2);
        Assert.True(game.statusmode.statusShowing);
        Assert.Contains("refresh_status_screen", l.seen);
        Assert.True(h.shows("PLAYER 1") && h.shows("BALL 1 OF"), h.report());
        // The next page is the one the mode built on refresh_status_screen.
        h.ticks(50 * game.gameplay_settings.flipperStatusPerScreen.value + 2);
        Assert.True(h.shows("DOOR FRENZY") && h.shows("MODE SCORE:"), h.report());
        // Held on, the mode timers stop.
        Assert.True(h.ticksUntil(() => !game.flipperAllowCounter, 50 * 10), h.report());

        h.send("open " + rightFlipper);
        h.ticks(2);
        Assert.False(game.statusmode.statusShowing);
        Assert.True(game.flipperAllowCounter);
        Assert.Contains("resume_game", l.seen);
        Assert.False(h.shows("DOOR FRENZY"), h.report());
    }
}
