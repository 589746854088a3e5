// The base-game features of a game in play, each played from the start
// against the cabinet stand-in, then the rules their results rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Every test calls playing for a fresh single-player game, then drives switches either by number
/// through the harness's hit and send or by name through press. It advances time with ticks and
/// checks the player's score, mode fields, text on the display and commands sent to the cabinet.
/// Cabinet checks first take the current count of cabinet lines as a mark, so saidSince matches
/// only commands issued after the action. Waits use ticksUntil with a tick bound and pass
/// h.report() as the failure message. xUnit does not run tests of the "cabinet" collection in
/// parallel with one another, so no two of them delete the shared high-score file at once.
/// </summary>
[Collection("cabinet")]
public class FeatureTests
{
    /// <summary>
    /// Switch numbers for the harness's hit and send. The hook test's shots dictionary also uses
    /// two raw switch numbers, 46 and 52, that have no name here.
    /// </summary>
    const int freezeTop = 8, freezerPost = 9, freezerPreload = 40, freezeBottom = 10, freezeMiddle = 11, rightInlane = 14,
        rightOutlane = 15, middleScoop = 16, spinner = 18, frontScoop = 19, leftInlane = 22, leftOutlane = 23,
        doorScoop = 24, leftOrbit = 25, eyeLeft = 26, standupQ = 28, dropTarget = 29, standupB = 30, vuk = 32,
        rightOrbit = 33, eyeRight = 34, captive = 36, rightRamp1 = 41, scoopEntry = 42, rightLoop = 50,
        doorOpto = 51, leftLoop = 54, vukGood = 60, hook1 = 63, rightFlipper = 80, action = 81, launch = 85,
        leftFlipper = 86, startButton = 87, rightSelect = 95;

    // A mode that counts the events it is handed.
    class listener : Mode
    {
        /// <summary>
        /// Records each delivered event in order, so a second delivery would show up as a second
        /// entry and fail the list comparison in the super spinner test.
        /// </summary>
        public List<string> seen = new List<string>();
        public listener(pinballController game) : base(game, 50, "listener", "test") { }
        /// <summary>
        /// The super spinner test passes only if this handler runs exactly once for its two spinner
        /// clicks.
        /// </summary>
        public bool evt_spinAdvanced() { seen.Add("spinAdvanced"); return true; }
    }

    // Boots into attract with seven balls in the trough, starts a free game (settings applied
    // first), serves and plunges the first ball and lets the skill shot time out and its splash
    // end: a game in play with mode progress on.
    static Harness playing(Action<pinballController> settings = null)
    {
        // Clears saved high scores so that no earlier test's results carry over. File.Delete
        // raises no error when the file is already gone.
        File.Delete("/game/game_settings/highscores.json");
        Harness h = Harness.InAttract();
        // With free play on, the start button starts a game without credits.
        h.game.machine_pricing.free_play.value = true;
        // The settings delegate runs before updateSettings, so the values it sets are in place
        // when the game applies them.
        settings?.Invoke(h.game);
        h.game.updateSettings();
        h.hit(startButton);
        h.serveAndPlunge();
        // Both conditions must hold: the skill shot has ended and mode progress is on. Tests that
        // count score from zero depend on nothing else scoring before they start.
        Assert.True(h.ticksUntil(() => !h.game.bbqMode.skillShotActive && h.game.logicMode.modeProgress, 50 * 10), h.report());
        // Lets the skill shot's splash finish, so the test's first splash is not held back by it.
        quiet(h);
        return h;
    }

    // Waits for the splash video to end, so a splash of a lower priority can show.
    static void quiet(Harness h)
    {
        // "off" is the name the display reports when no splash video is playing.
        Assert.True(h.ticksUntil(() => h.game.display.video_splash_get_current_name() == "off", 50 * 8), h.report());
    }

    // True when the board received a command containing s since the cabinet had said mark lines.
    static bool saidSince(Harness h, int mark, string s) => h.cabinetLines().Skip(mark).Any(l => l.Contains(s));

    /// <summary>
    /// Only player 0 is read, since playing starts a one-player game.
    /// </summary>
    static long score(Harness h) => h.game.players[0].score;

    static void press(pinballController game, string sw)
    {
        // Both edges go out back to back with no ticks between them, so callers space their
        // presses with explicit ticks calls when timing matters.
        game.key2Switch(sw, "_active");
        game.key2Switch(sw, "_inactive");
    }

    // B, the drop target, then Q (in order); the target comes back up for the relit set.
    static void bbqInOrder(Harness h)
    {
        h.hit(standupB);
        // The drop target goes down between the two standups, which makes the order B, drop, Q.
        h.send("close " + dropTarget);
        h.hit(standupQ);
        h.send("open " + dropTarget);
        // Waits the same 90 ticks that the first test waits for the letters to relight before its
        // second set.
        h.ticks(90);
    }

    // The ball drops into the middle scoop past its entry opto and rests there until the eject.
    static void intoMiddleScoop(Harness h)
    {
        // The entry opto fires before the scoop switch closes, the same order a ball passing into
        // the scoop produces.
        h.hit(scoopEntry);
        h.send("close " + middleScoop);
        // Holds the ball for 55 ticks so the scoop's handling and eject happen while the switch is
        // still closed. Callers then check the eject coil in the cabinet lines.
        h.ticks(55);
        h.send("open " + middleScoop);
    }

    static void holdFrontScoop(Harness h)
    {
        // Leaves the switch closed when it returns. A test that uses the scoop again must open it
        // itself, as the character select test does.
        h.send("close " + frontScoop);
        h.ticks(20);
    }

    [Fact]
    public void bbq_letters_score_and_a_set_raises_the_bonus_modifier_more_when_in_order()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(standupB);
        Assert.True(h.ticksUntil(() => h.shows("CURRENT MULTIPLIER: 0%"), 5), h.report());
        // The score starts at 0, so the B standup alone is worth 25,000.
        Assert.Equal(25000, score(h));
        h.send("close " + dropTarget);
        h.hit(standupQ);
        h.send("open " + dropTarget);
        // Completing the first set in order lifts the bonus multiplier from 0% to 20%.
        Assert.True(h.ticksUntil(() => h.shows("BONUS MODIFIER") && h.shows("20%") && h.shows("2 MORE TO LITE"), 5), h.report());
        Assert.Equal(50000, score(h));
        // Worked example: 0 + 20 for the in-order set here, and + 10 for the out-of-order set
        // below, gives 30.
        Assert.Equal(20, game.bonusMultiplier);

        // The letters relight after 1.5 s; out of order (Q, B, drop) the set adds only 10%.
        h.ticks(90);
        h.hit(standupQ);
        h.hit(standupB);
        h.send("close " + dropTarget);
        h.send("open " + dropTarget);
        Assert.True(h.ticksUntil(() => h.shows("+10% PER COMPLETION"), 5), h.report());
        Assert.Equal(30, game.bonusMultiplier);
        // Only the first set counts as in order; the Q, B, drop set leaves this count at 1.
        Assert.Equal(1, game.bbqMode.BBQinOrderCount);
    }

    [Fact]
    public void three_sets_in_order_light_the_playfield_modifier_which_the_right_loop_runs_at_2x()
    {
        using Harness h = playing();
        pinballController game = h.game;
        // Three in-order sets, each followed by bbqInOrder's 90-tick relight wait.
        for (int i = 0; i < 3; i++) bbqInOrder(h);
        Assert.True(game.logicMode.playfieldModifierShotLit);
        Assert.True(h.shows("PLAYFIELD MODIFIER") && h.shows("IS LIT"), h.report());
        // Another in-order set while it is lit makes it last 5 s longer.
        bbqInOrder(h);
        // 25 is the earlier 20 plus 5 for the extra in-order set.
        Assert.Equal(25, game.playfieldMultiplierTimerStart);
        Assert.True(h.shows("NOW 25 SECONDS"), h.report());

        // The loop starts the modifier instead of Franklin's story, lit by the letters too.
        h.hit(rightLoop);
        Assert.True(h.ticksUntil(() => h.shows("ACTIVE") && h.shows("+2X"), 5), h.report());
        // Letters also light Franklin's story at the right loop, yet it stays at 0: the lit
        // playfield modifier takes the shot instead.
        Assert.Equal(0, game.players[0].franklinProgress);
        Assert.Equal(2, game.playfieldMultiplier);
        long before = score(h);
        h.hit(spinner);
        // One spinner click is 1,210 (see the spinner test), doubled to 2,420.
        Assert.Equal(2 * 1210, score(h) - before);

        // Setting the remaining time to 1 makes the modifier expire at its next countdown instead
        // of after the full 25.
        game.playfieldMultiplierTimer = 1;
        Assert.True(h.ticksUntil(() => h.shows("EXTRA POINTS EARNED"), 110), h.report());
        // The extra points are the spinner's 2,420 minus the 1,210 it would have scored without
        // the modifier.
        Assert.True(h.shows("OVER") && h.shows("1,210"), h.report());
        Assert.Equal(1, game.playfieldMultiplier);
    }

    [Fact]
    public void a_bbq_letter_lights_franklins_story_for_the_right_loop_and_twenty_complete_it()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(standupB);
        // A single letter is enough to light the story shot.
        Assert.Equal(1, game.bbqMode.franklinState);
        h.hit(rightLoop);
        Assert.True(h.ticksUntil(() => h.shows("FRANKLIN'S STORY") && h.shows("FRANKLIN JACKPOT") && h.shows("550,000"), 5), h.report());
        Assert.Equal(1, game.players[0].franklinProgress);
        // The loop shot uses up the lit state, so each story shot needs a letter first.
        Assert.Equal(0, game.bbqMode.franklinState);

        // The twentieth story shot pays the completion bonus; the letters then light no more.
        game.players[0].franklinProgress = 19;
        h.hit(standupQ);
        // Waits out the letter's splash before the loop, so the completion splash can show.
        h.ticks(105);
        long before = score(h);
        h.hit(rightLoop);
        Assert.True(h.ticksUntil(() => h.shows("STORY COMPLETE") && h.shows("NEXT FRANKLIN MODE TRIPLE SCORING"), 5), h.report());
        // The 5,000,000 is the whole score of the twentieth loop shot, measured from just before
        // it.
        Assert.Equal(5000000, score(h) - before);
        h.send("close " + dropTarget);
        // After completion a letter no longer lights the story, so the drop target leaves the
        // state at 0.
        Assert.Equal(0, game.bbqMode.franklinState);
    }

    [Fact]
    public void meat_lanes_fill_rotate_with_the_flippers_and_the_flashing_lane_lights_mystery()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(leftOutlane);
        // The left outlane scores 10,000 from a score of 0.
        Assert.Equal(10000, score(h));
        Assert.True(h.ticksUntil(() => h.shows("LANES ENABLE") && h.shows("MYSTERY MEAT"), 50), h.report());
        h.hit(leftInlane);
        h.hit(rightInlane);
        // The two inlanes add 10,000 between them, 5,000 each, which matches the right inlane's
        // 5,000 in the shatz test.
        Assert.Equal(20000, score(h));

        // The right flipper moves the three lit lanes one to the right: the left outlane is the
        // one left unlit, and becomes the fourth, flashing lane.
        h.hit(rightFlipper);
        h.hit(rightOutlane);
        // Still 3: after the rotation the right outlane is one of the lit lanes, so hitting it
        // adds no roll.
        Assert.Equal(3, game.rolloverMode.rollCount);
        h.hit(leftOutlane);
        Assert.Equal(4, game.rolloverMode.rollCount);
        // The fourth lane is counted but only starts flashing; the mystery is not lit yet.
        Assert.False(game.rolloverMode.mysteryLit);
        h.hit(leftOutlane);
        Assert.True(h.ticksUntil(() => h.shows("MYSTERY MEAT") && h.shows("IS LIT"), 5), h.report());
        Assert.True(game.rolloverMode.mysteryLit);
        // The mystery goes to the front of the scoop's feature list, index 0, so the front scoop
        // serves it next.
        Assert.Equal("MYSTERY", game.logicMode.featureAtScoop[0]);
        // Polled rather than read at once, because the total reaches 150,000 only after further
        // ticks.
        Assert.True(h.ticksUntil(() => score(h) == 50000 + 100000, 20), h.report());
        // Lighting the mystery resets the roll count for the next round.
        Assert.Equal(0, game.rolloverMode.rollCount);
    }

    [Fact]
    public void freezer_targets_arm_the_outlane_save_then_raise_the_pam_value()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(freezeTop);
        h.hit(freezeMiddle);
        h.hit(freezeBottom);
        // The expected total includes the 20,000 that comes with completing the set.
        Assert.Equal(75000 + 50000 + 100000 + 20000, score(h));
        Assert.True(game.rolloverMode.outlaneSave);

        // The next set of three, after the lamps clear, advances the PAM value.
        quiet(h);
        h.hit(freezeTop);
        h.hit(freezeMiddle);
        h.hit(freezeBottom);
        Assert.True(h.ticksUntil(() => h.shows("PAM VALUE") && h.shows("ADVANCED") && h.shows("2,200"), 5), h.report());

        // A right-outlane drain uses the armed save: 20,000, a save, and a new ball.
        quiet(h);
        long before = score(h);
        int mark = h.cabinetLines().Count;
        h.hit(rightOutlane);
        // The drain still scores its 20,000 as an outlane.
        Assert.Equal(20000, score(h) - before);
        // The save is used up by one drain; another set of targets must arm it again.
        Assert.False(game.rolloverMode.outlaneSave);
        Assert.True(game.ballsavemode.savingBall);
        // A trough coil command after the mark means a new ball is being served.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("trough")), 5), h.report());
    }

    [Fact]
    public void a_bottom_target_right_after_the_right_inlane_is_shatz_and_pays_double()
    {
        using Harness h = playing();
        pinballController game = h.game;
        // Hits go by name here, with 12 ticks between the first targets, so the timing is set by
        // the test alone.
        press(game, "freeze_target_top");
        h.ticks(12);
        press(game, "freeze_target_middle");
        h.ticks(12);
        long before = score(h);
        // The inlane and the completing target arrive back to back with no tick between, which is
        // what makes this a shatz.
        press(game, "right_inlane");
        press(game, "freeze_target_bottom");
        // 5,000 for the inlane, the completing hit 2 x 150,000, its first build 40,000.
        Assert.Equal(5000 + 300000 + 40000, score(h) - before);
    }

    [Fact]
    public void a_flowing_combo_fills_the_meter_and_the_action_button_cashes_it_in()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(rightLoop);
        h.hit(rightRamp1);
        // A right loop followed by the right ramp is the first combo of the chain, worth 150,000.
        Assert.True(h.ticksUntil(() => h.shows("1 COMBO CHAIN") && h.shows("150,000"), 5), h.report());
        Assert.Equal(150000, game.logicMode.killerCombosTotal);
        // The cabinet is told to blink led 76 eighteen times.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("blink_led led=76 count=18"), 5), h.report());

        // A standup during a running combo is a dead-end combo, the second of the chain.
        h.hit(rightLoop);
        h.hit(standupQ);
        Assert.Equal(2, game.logicMode.comboChainCounter);
        // The dead-end combo adds 140,000, so the meter holds 290,000.
        Assert.Equal(150000 + 140000, game.logicMode.killerCombosTotal);

        // The cash in waits until the combo slice has ended; an action press before that is not
        // what this test checks.
        Assert.True(h.ticksUntil(() => !game.combomode.sliceActive, 50 * 12), h.report());
        long before = score(h);
        h.hit(action);
        Assert.True(h.ticksUntil(() => h.shows("CASH OUT") && h.shows("290,000"), 5), h.report());
        // Cashing in pays exactly the meter total, 150,000 + 140,000.
        Assert.Equal(290000, score(h) - before);
        h.ticks(55);
        // After the cash-out splash the meter pointer is back at -1, which means empty.
        Assert.Equal(-1, game.logicMode.comboBarPointer);
    }

    [Fact]
    public void a_double_tap_of_right_select_arms_next_shot_scores_which_holds_off_the_cash_in_and_the_next_shot_cashes_the_meter_at_its_level()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(rightSelect);
        h.hit(rightSelect);
        // With nothing on the meter the double tap does not arm.
        Assert.False(game.logicMode.nextShotScores);
        h.hit(rightLoop);
        h.hit(rightRamp1);

        // Two close/open pairs back to back: with a combo now on the meter, this double tap arms
        // next shot scores.
        h.send("close " + rightSelect);
        h.send("open " + rightSelect);
        h.send("close " + rightSelect);
        h.send("open " + rightSelect);
        Assert.True(h.ticksUntil(() => h.shows("NEXT SHOT 2X"), 5), h.report());
        Assert.True(game.logicMode.nextShotScores);
        long before = score(h);
        h.hit(action);
        // While armed, the action button pays nothing and leaves the meter's 150,000 in place.
        Assert.Equal(before, score(h));
        Assert.Equal(150000, game.logicMode.killerCombosTotal);

        // The next shot cashes the meter at its level: 2 x 150,000 besides the shot's own 1,000.
        Assert.True(h.ticksUntil(() => game.logicMode.countCombos() == 0, 50 * 10), h.report());
        h.hit(leftOrbit);
        Assert.False(game.logicMode.nextShotScores);
        // Worked total: 2 × 150,000 + 1,000 = 301,000. Arming is spent by this shot.
        Assert.Equal(2 * 150000 + 1000, score(h) - before);
        Assert.True(h.ticksUntil(() => h.shows("2X SCORE 300,000"), 50), h.report());
        // The armed prompt is gone once the payout splash shows.
        Assert.False(h.shows("NEXT SHOT 2X"), h.report());
        h.ticks(55);
        Assert.Equal(-1, game.logicMode.comboBarPointer);
    }

    [Fact]
    public void scoop_and_loop_combos_chain_and_three_loop_combos_hold_the_bonus_multiplier()
    {
        using Harness h = playing();
        pinballController game = h.game;
        int mark = h.cabinetLines().Count;
        intoMiddleScoop(h);
        // pulse_for_ms on the middle scoop coil is the hard eject, which also starts the drop
        // hurry up.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "WARDEN pulse_for_ms coil=" + coilControl.getNumber("left_middle_scoop")), 5), h.report());
        Assert.True(game.logicMode.dropHurryUp);
        h.ticks(50);
        h.hit(scoopEntry);
        // A return to the scoop entry after the eject is a scoop combo worth 125,000.
        Assert.True(h.ticksUntil(() => h.shows("SCOOP COMBO") && h.shows("125,000") && h.shows("CHAIN COMBOS FOR MORE POINTS"), 5), h.report());

        // Each eject opens a window for a left-to-right loop, then the scoop: a loop combo (the
        // shots in one go, ahead of the combo meter's own splash).
        string[] prompts = { "CHAIN 2 MORE TO HOLD MULTIPLIER", "CHAIN 1 MORE TO HOLD MULTIPLIER", "BONUS MULTIPLIER HELD" };
        foreach (string prompt in prompts)
        {
            // A name press of the scoop switch stands for the eject that opens the loop window.
            press(game, "left_middle_scoop");
            // The 105-tick wait lets the previous splash and eject handling finish before the next
            // loop.
            h.ticks(105);
            press(game, "left_loop");
            press(game, "right_loop");
            press(game, "left_middle_scoop_entry");
            // The prompts count down over the three loop combos, 2 more, then 1 more, then held.
            Assert.True(h.ticksUntil(() => h.shows("LOOP COMBO") && h.shows(prompt), 5), h.report());
        }
        Assert.True(game.players[0].holdBonusMultiplier);
    }

    [Fact]
    public void holding_the_left_flipper_into_the_middle_scoop_gives_the_soft_eject()
    {
        using Harness h = playing();
        string hard = "WARDEN pulse_for_ms coil=" + coilControl.getNumber("left_middle_scoop");
        int mark = h.cabinetLines().Count;
        h.send("close " + leftFlipper);
        intoMiddleScoop(h);
        // Holding the flipper makes the eject a plain pulse of the scoop coil instead of
        // pulse_for_ms.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "WARDEN pulse coil=" + coilControl.getNumber("left_middle_scoop")), 5), h.report());
        // The trailing spaces keep "led=6" from also matching a longer led number such as 60.
        Assert.True(saidSince(h, mark, "blink_led led=6 ") && saidSince(h, mark, "blink_led led=7 ") && saidSince(h, mark, "blink_led led=8 "), h.report());
        Assert.False(saidSince(h, mark, hard), h.report());
        // A soft eject does not start the drop hurry up.
        Assert.False(h.game.logicMode.dropHurryUp);
        h.send("open " + leftFlipper);

        // Without the flipper the eject is the hard one.
        h.ticks(60);
        intoMiddleScoop(h);
        // The mark is not reset, but the hard command was absent up to this point, so any match
        // must come from the second eject.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, hard), 5), h.report());
    }

    [Fact]
    public void the_spinner_scores_per_click_and_eyeball_standups_build_the_sally_value()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(spinner);
        // One click is 1,210 from a score of 0.
        Assert.Equal(1210, score(h));
        long sally = game.logicMode.sallyValue;
        h.hit(eyeLeft);
        // The first eyeball raises the Sally value by 4,000.
        Assert.True(h.ticksUntil(() => h.shows("NEW SALLY VALUE") && h.shows(game.convertScore(sally + 4000)), 5), h.report());
        // The other eyeball within 0.75 s is a ricochet: twice the value.
        h.hit(eyeRight);
        // The second eyeball adds 8,000, twice 4,000, for a total of 12,000 over the starting
        // value.
        Assert.True(h.ticksUntil(() => h.shows("2X RICOCHET BONUS") && h.shows(game.convertScore(sally + 12000)), 5), h.report());
        // The ricochet doubles the Sally value raise but not the standup's score: two standups at
        // 1,120 each.
        Assert.Equal(1210 + 2 * 1120, score(h));
    }

    [Fact]
    public void the_super_spinner_multiplies_every_second_click_and_advances_the_spinning_mode()
    {
        using Harness h = playing();
        pinballController game = h.game;
        listener l = new listener(game);
        game.add_mode(l);
        // Turns on the super spinner and spin advancing directly, without playing through whatever
        // lights them.
        game.logicMode.superSpinnerEnable(0, true);
        game.logicMode.setSpinnerAdvance(true);
        long before = score(h);
        press(game, "left_spinner");
        press(game, "left_spinner");
        // Worked total: the first click scores 1,210 and the second 5 × 1,210, for 7,260.
        Assert.Equal(1210 + 5 * 1210, score(h) - before);
        Assert.Equal(new List<string> { "spinAdvanced" }, l.seen);
    }

    [Fact]
    public void door_knocks_light_door_frenzy_and_without_it_build_the_door_bonus()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(doorOpto);
        // The first knock shows progress 1 of 2.
        Assert.True(h.ticksUntil(() => h.shows("1/2"), 5), h.report());
        // Waits 55 ticks so the second knock counts as a separate knock.
        h.ticks(55);
        h.hit(doorOpto);
        Assert.True(h.ticksUntil(() => h.shows("READY"), 5), h.report());
        Assert.Equal("DOOR FRENZY", game.doorMode.doorModeGetCurrent());
        Assert.True(game.doorMode.closedDoorStartEnable);

        // With frenzy not to be had this ball, a knock raises the door bonus value instead.
        game.doorMode.removeModeStart("subJ_dummydoor");
        // Removing the dummy door mode and rechecking leaves frenzy with nothing to start. With
        // frenzy advancing also off for this ball, the knock goes to the door bonus.
        game.doorMode.doorModeStartCheck();
        game.logicMode.doorFrenzyAdvanceEnableBall = false;
        quiet(h);
        long before = score(h);
        h.hit(doorOpto);
        Assert.True(h.ticksUntil(() => h.shows("NEW DOOR BONUS VALUE") && h.shows("COMPLETE MODES TO RE-LITE FRENZY"), 5), h.report());
        // The knock itself scores 2,000.
        Assert.Equal(2000, score(h) - before);
    }

    [Fact]
    public void three_lane_shots_light_the_mode_at_the_door_and_the_door_scoop_starts_it()
    {
        using Harness h = playing();
        pinballController game = h.game;
        Assert.True(h.shows("ADVANCE LANES") && h.shows("TO LITE MODES"), h.report());
        // Which mode the door lights depends on the cook setting.
        string mode = game.logicMode.theCookEnable ? "THE COOK" : "HITCHHIKER";
        for (int i = 0; i < 3; i++)
        {
            h.hit(leftOrbit);
            // 105 ticks between orbits lets each lane shot's splash finish.
            h.ticks(105);
        }
        Assert.True(h.shows("DOOR STARTS") && h.shows(mode), h.report());
        // The trailing space makes the lamp number match exactly.
        Assert.True(h.realTimeUntil(() => h.cabinetSaid("blink_led led=" + LightConfig.lights["door_mode_square"] + " "), 5), h.report());

        // A ball held in the door scoop for 15 ticks starts it.
        h.send("close " + doorScoop);
        // 20 ticks is longer than the 15 the scoop needs to start the mode.
        h.ticks(20);
        // Mode progress turns off while the started mode runs.
        Assert.False(game.logicMode.modeProgress);
        Assert.Contains(game.modes, m => m.GetType().Name == (mode == "THE COOK" ? "cookMode" : "hitchhikerMode"));
    }

    [Fact]
    public void right_select_rotates_the_door_list_when_two_modes_are_lit()
    {
        using Harness h = playing();
        pinballController game = h.game;
        game.doorMode.addModeStart("subE_cook");
        game.doorMode.addModeStart("subD_leatherface");
        string first = game.doorMode.doorModeGetCurrent();
        h.hit(rightSelect);
        // One press moves to the other of the two lit modes, and a second press returns to the
        // first, so with two entries the list simply alternates.
        Assert.NotEqual(first, game.doorMode.doorModeGetCurrent());
        Assert.True(h.ticksUntil(() => h.shows(game.doorMode.doorModeGetCurrent()), 5), h.report());
        h.hit(rightSelect);
        Assert.Equal(first, game.doorMode.doorModeGetCurrent());
    }

    [Fact]
    public void right_select_rotates_the_front_scoop_features_and_the_scoop_serves_the_first()
    {
        using Harness h = playing();
        pinballController game = h.game;
        // Character select is lit at every ball; the lanes light the mystery in front of it.
        foreach (int lane in new[] { leftOutlane, leftInlane, rightInlane, rightOutlane, rightOutlane }) h.hit(lane);
        // The mystery goes ahead of character select, which is lit from the start of the ball.
        Assert.Equal(new List<string> { "MYSTERY", "CHARACTER" }, game.logicMode.featureAtScoop);
        h.hit(rightSelect);
        Assert.True(h.ticksUntil(() => h.shows("LEFT SCOOP") && h.shows("CHARACTER"), 5), h.report());
        Assert.Equal("CHARACTER", game.logicMode.featureAtScoop[0]);
        holdFrontScoop(h);
        Assert.True(h.ticksUntil(() => h.shows("CHOOSE CHARACTER"), 40), h.report());
        // Serving character select takes it off the list and leaves the mystery lit for a later
        // visit.
        Assert.Equal(new List<string> { "MYSTERY" }, game.logicMode.featureAtScoop);
        Assert.True(game.rolloverMode.mysteryLit);
    }

    [Fact]
    public void character_select_slides_the_cards_with_the_flippers_and_action_picks_one()
    {
        using Harness h = playing();
        pinballController game = h.game;
        holdFrontScoop(h);
        // The countdown starts at 15.
        Assert.True(h.ticksUntil(() => h.shows("CHOOSE CHARACTER") && h.shows("15"), 40), h.report());
        characterSelectMode select = (characterSelectMode)game.modes.First(m => m is characterSelectMode);
        // The expected card after one right flip, as a 1-based number. For example, currentCard 3
        // wraps to card 4, whose splash is "grandpa_select".
        int card = select.currentCard % 4 + 1;
        h.hit(rightFlipper);
        h.ticks(20);
        int mark = h.cabinetLines().Count;
        h.hit(action);
        h.ticks(15);
        Assert.Equal(card, game.logicMode.whichCharacter);
        Assert.Equal(new[] { "lf_select", "hitch_select", "cook_select", "grandpa_select" }[card - 1], game.display.video_splash_get_current_name());
        // The scoop coil fires to eject the ball after the pick.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("left_front_scoop")), 5), h.report());
        // Opens the scoop switch that holdFrontScoop left closed, so the next hold is a new entry.
        h.send("open " + frontScoop);
        Assert.True(h.ticksUntil(() => !game.logicMode.characterSelectActive, 100), h.report());

        // With nothing left lit, the scoop scores 10,200 and ejects.
        h.ticks(30);
        long before = score(h);
        mark = h.cabinetLines().Count;
        holdFrontScoop(h);
        // With no feature left at the scoop, the only award is 10,200.
        Assert.Equal(10200, score(h) - before);
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("left_front_scoop")), 5), h.report());
    }

    [Fact]
    public void the_store_sells_upgrades_for_cash_and_the_exit_ejects_the_ball()
    {
        using Harness h = playing();
        pinballController game = h.game;
        // A Gas Station win lights the store and banks its sales as cash.
        game.logicMode.storeIsLit = 1;
        // Lights the store directly, as a Gas Station win would.
        game.logicMode.addScoopFeature("STORE");
        game.logicMode.cashMoney = 5;
        holdFrontScoop(h);
        Assert.True(h.ticksUntil(() => h.shows("COMBO EXTENDER") && h.shows("YOUR CASH: $") && h.shows("5.00"), 120), h.report());
        h.hit(action);
        // The combo extender costs $3, so $5 leaves $2.00.
        Assert.True(h.shows("SOLD OUT") && h.shows("2.00"), h.report());
        Assert.Equal(1, game.logicMode.modComboWindow);

        // $2 does not buy the $4 clock timer.
        h.hit(rightFlipper);
        Assert.True(h.shows("CLOCK TIMER"), h.report());
        h.hit(action);
        // A purchase that cannot be afforded leaves both the cash and the upgrade unchanged.
        Assert.Equal(2.0, game.logicMode.cashMoney);
        Assert.Equal(0, game.logicMode.modClockTimer);

        int mark = h.cabinetLines().Count;
        h.hit(leftFlipper);
        h.hit(leftFlipper);
        // Two left flips move to the exit, and launch takes it; this turns the store off and
        // ejects the ball.
        h.hit(launch);
        Assert.Equal(0, game.logicMode.storeIsLit);
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("left_front_scoop")), 5), h.report());
    }

    [Fact]
    public void the_mystery_saw_stops_on_action_and_a_cash_prize_adds_to_the_cash()
    {
        using Harness h = playing(g => g.gameplay_settings.tournamentModeSetting.value = true);
        pinballController game = h.game;
        foreach (int lane in new[] { leftOutlane, leftInlane, rightInlane, rightOutlane, rightOutlane }) h.hit(lane);
        game.logicMode.cashMoney = 3;
        holdFrontScoop(h);
        Assert.True(h.ticksUntil(() => game.display.video_splash_get_current_name() == "mystery_meat_start", 20), h.report());
        Assert.True(h.ticksUntil(() => h.shows("ACTION STOPS SAW"), 150), h.report());
        // The tournament wheel is fixed: twelve turns of 30 degrees bring slot 0, $1.00, round.
        h.ticks(12);
        // After twelve more ticks, $1.00 and $2.25 are both visible.
        Assert.True(h.shows("$1.00") && h.shows("$2.25"), h.report());
        int mark = h.cabinetLines().Count;
        // Stopping the saw on the $1.00 slot adds $1 to the $3 set above, for $4.00.
        press(game, "actionButton");
        Assert.True(h.ticksUntil(() => !game.logicMode.mysteryModeActive, 400), h.report());
        Assert.Equal(4.0, game.logicMode.cashMoney);
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("left_front_scoop")), 5), h.report());
    }

    [Fact]
    public void the_third_mystery_visit_starts_video_mode_which_adds_its_points()
    {
        using Harness h = playing(g => g.AV_settings.video_mode_misses.value = 1);
        pinballController game = h.game;
        // Two earlier entries make this visit the third, which starts video mode.
        game.players[0].videoModeEntryCount = 2;
        foreach (int lane in new[] { leftOutlane, leftInlane, rightInlane, rightOutlane, rightOutlane }) h.hit(lane);
        holdFrontScoop(h);
        Assert.True(game.logicMode.videoModeActive);
        Assert.True(game.players[0].videoModeStarted);
        // The first press starts the obstacles; with one miss allowed the first one ends it.
        h.ticks(220);
        h.hit(action);
        Assert.True(h.ticksUntil(() => h.shows("VIDEO MODE COMPLETE"), 50 * 40), h.report());
        // The summary shows the count multiplied by 10,000.
        Assert.True(h.shows(" X 10,000"), h.report());
        long before = score(h);
        // Points are compared after the mode is removed, because they are added when video mode
        // ends.
        Assert.True(h.ticksUntil(() => !game.logicMode.videoModeActive && game.modes.All(m => !(m is videoMode)), 50 * 8), h.report());
        Assert.True(score(h) > before, h.report());
    }

    [Fact]
    public void captive_hits_light_the_hook_lock_a_locked_ball_is_replaced_and_action_quick_starts_hook_multiball()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(captive);
        Assert.True(h.ticksUntil(() => h.shows("HOOK LOCK PROGRESS") && h.shows("KEEP HITTING CAPTIVE BALL"), 5), h.report());
        // One captive hit scores 4 × 75,000 = 300,000 from 0.
        Assert.Equal(4 * 75000, score(h));
        h.hit(captive);
        Assert.True(h.ticksUntil(() => h.shows("HOOK SLOT 1 LIT"), 40), h.report());
        Assert.True(game.hookLockMode.hookLockEnable);

        // Lit, a captive hit raises the lock's value.
        quiet(h);
        long value = game.hookLockMode.nextHookLockValue;
        h.hit(captive);
        // The lit lock's value rises by 75,000 per captive hit.
        Assert.True(h.ticksUntil(() => h.shows("NEXT LOCK VALUE") && h.shows(game.convertScore(value + 75000)), 5), h.report());

        // The right orbit opens the diverter into the VUK, which kicks the ball up to hook 1.
        int mark = h.cabinetLines().Count;
        h.hit(rightOrbit);
        h.send("close " + vuk);
        Assert.True(h.ticksUntil(() => game.display.video_splash_get_current_name() == "hook_ball_VUK_pre", 10), h.report());
        h.ticks(80);
        // Both the diverter coil and the VUK coil must fire after the mark.
        Assert.True(h.realTimeUntil(() => saidSince(h, mark, "coil=" + coilControl.getNumber("diverter")) && saidSince(h, mark, "coil=" + coilControl.getNumber("upper_PF_VUK")), 5), h.report());
        h.send("open " + vuk);
        h.hit(vukGood);
        long before = score(h);
        h.send("close " + hook1);
        Assert.True(h.ticksUntil(() => h.shows("BALL 1 HOOK LOCKED") && h.shows("PRESS ACTION BUTTON"), 20), h.report());
        // The lock pays the value as raised above.
        Assert.True(h.ticksUntil(() => score(h) - before == value + 75000, 20), h.report());

        h.hit(action);
        Assert.True(h.ticksUntil(() => h.shows("COLLECT RED JACKPOTS") && h.shows("BASE VALUE"), 50 * 8), h.report());
        Assert.True(game.trough.multiballActive, h.report());
        // The red shots light 3 s later; one pays a jackpot.
        var shots = new Dictionary<int, int> { { 11, rightRamp1 }, { 9, 46 }, { 2, 52 }, { 0, leftOrbit }, { 8, leftLoop } };
        // Polls until some arrow has a handler, since the red shots light a few seconds after the
        // start.
        Assert.True(h.ticksUntil(() => shots.Keys.Any(a => game.arrows[a].doesArrowHaveHandler()), 50 * 4), h.report());
        int lit = shots.Keys.First(a => game.arrows[a].doesArrowHaveHandler());
        quiet(h);
        h.hit(shots[lit]);
        Assert.True(h.ticksUntil(() => h.shows("JACKPOT"), 5), h.report());
    }

    [Fact]
    public void a_ball_stacked_behind_the_held_freezer_ball_dumps_both_and_the_lock_can_light_again()
    {
        using Harness h = playing();
        pinballController game = h.game;
        game.freezerMode.enable_freezer_lock(game.arrowColorJackpot);
        h.send("close " + freezerPost);
        Assert.True(h.ticksUntil(() => game.freezerMode.frozenBall, 5), h.report());
        // The held ball no longer counts as active.
        Assert.Equal(0, game.trough.activeBalls);
        h.send("close " + freezerPreload);
        // The ball stacked behind it makes the mode release both, and they count as one active
        // ball again.
        h.ticks(55);
        Assert.False(game.freezerMode.frozenBall);
        Assert.Equal(1, game.trough.activeBalls);
        game.freezerMode.enable_freezer_lock(game.arrowColorJackpot);
        // After the dump, the lock can be lit a second time.
        Assert.True(game.freezerMode.isFreezerLockLit());
    }

    [Fact]
    public void freezer_passes_qualify_pam_at_the_door_and_a_pass_while_it_moves_counts_double()
    {
        using Harness h = playing();
        pinballController game = h.game;
        h.hit(freezerPost);
        Assert.True(h.ticksUntil(() => h.shows("1/3"), 5), h.report());
        // One pass scores 75,000 from 0 and shows 1 of 3.
        Assert.Equal(75000, score(h));
        // Waits 110 ticks before the second pass.
        h.ticks(110);
        h.hit(freezerPost);
        Assert.True(h.ticksUntil(() => h.shows("DOUBLE PROGRESS") && h.shows("READY"), 5), h.report());
        // The double-counted second pass makes PAM ready, with progress at the asserted 99.
        Assert.Equal(99, game.logicMode.pamProgress);
        Assert.Equal("PAM", game.doorMode.doorModeGetCurrent());
    }
}
