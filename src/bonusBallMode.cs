/*
 * Runs a timed bonus-ball round in three phases, with `phase` deciding which events act. In phase
 * 1, lit blue combo arrows wait for a combo; completing one moves to phase 2, which lights the
 * lock shots still open. Each lock either sends play back to phase 1 or, at the third lock, starts
 * phase 3, which ejects the held balls one by one as a multiball and lights eight jackpot arrows
 * that respawn once all are collected. A per-second countdown in mode_tick runs the whole time,
 * and combos and locks extend it through updateTimer. When the countdown runs out,
 * forceBonusBallEnd shuts play down, and evt_ball_ending then calls endBonusBallMode to restore
 * settings, post totals and queue the mode for termination.
 */
using System;
using Random = UnityEngine.Random;
using System.Text;
using UnityEngine;

public class bonusBallMode : Mode
{
    /// <summary>
    /// Controller reference set in the constructor; every hardware, display and trough call goes
    /// through it.
    /// </summary>
    pinballController game = null;
    public bool modestarted = false;

    /// <summary>
    /// Arrow indexes lit light blue with combos enabled by liteAllComboArrows; these are the phase
    /// 1 combo targets.
    /// </summary>
    private int[] comboArrowIndex = new[] { 0, 1, 7, 8, 9, 11, 12, 2, 3 };

    /// <summary>
    /// Base jackpot value. Each combo made in phase 2 adds 250000, and collectJackpot multiplies it
    /// by the per-arrow factor.
    /// </summary>
    private int jackpotBaseValue = 2000000;
    /// <summary>
    /// Parallel to jackpotArrows by position. The jackpot on arrow jackpotArrows[i] pays
    /// jackpotBaseValue * jackpotMux[i]; for example, position 5 (arrow 11) pays 2000000 * 2.7 =
    /// 5400000 at the starting base.
    /// </summary>
    private float[] jackpotMux =   new[] { 2f, 1.5f, 1.8f, 1.7f, 1.8f, 2.7f, 1.5f, 2.5f };
    private int[] jackpotArrows = new[] { 0, 1, 8, 9, 11, 12, 2, 3 };
    private bool[] jackpotLit = new bool[8];

    /// <summary>
    /// 0 until the constructor's one-second delay lights the combos, 1 while hunting a combo, 2
    /// while lock shots are lit, 3 during the jackpot multiball.
    /// </summary>
    int phase = 0;

    /// <summary>
    /// Whole seconds left on the bonus timer. mode_tick stops counting once this reaches -1.
    /// </summary>
    int bonusBallSeconds = 0;
    /// <summary>
    /// Pitch for the per-second tick sound, alternating between 1 and 1.2.
    /// </summary>
    float pitchToggle = 1;
    /// <summary>
    /// Counts 50 Hz ticks toward the next second. Code sets it negative to delay the next
    /// decrement.
    /// </summary>
    public int timerTicks = 0;
    public bool timerActive = false;

    private int lockBaseValue = 1000000;
    /// <summary>
    /// Indexes 0 to 3 in this array, locksCompleted, locksLoaded, lockNames and lockXYpos all mean
    /// grinder, door, hooks and freezer. A made lock clears Available and sets Completed and
    /// Loaded; Loaded is cleared again when that ball is released.
    /// </summary>
    private bool[] locksAvailable = new[] { true, true, true, true };
    private bool[] locksCompleted = new bool[4];
    private bool[] locksLoaded = new bool[4];
    /// <summary>
    /// Screen x,y for each lock's label in drawLockStatus.
    /// </summary>
    private int[,] lockXYpos = new[,] { { 168, 455 }, { 342, 309 }, { 939, 309 }, { 1112, 455 } };
    private string[] lockNames = new[] { "GRINDER", "DOOR", "HOOKS", "FREEZER" };

    public bool suppressBaseUpdate = false;

    public bool modeWasWon = false;

    int modeTotalScore = 0;

    int jackpotTotalScoring = 0;
    int jackpotsActive = 0;
    /// <summary>
    /// Selects the jackpot video and sound suffix, cycling 0, 1, 2.
    /// </summary>
    int jackpotAV = 0;

    /// <summary>
    /// Next lock position for ejectNextBall to process; phase3start sets it to 0.
    /// </summary>
    int ejectNext = -1;

    /// <summary>
    /// Locks made so far. It sets the lock score multiplier, whether the freezer is offered, the
    /// display wording and the end-of-mode lock bonus.
    /// </summary>
    int locksMade = 0;
    /// <summary>
    /// Combo value, which grows by 100000 per phase-1 combo made. It is also used at mode end as
    /// the per-lock bonus: locksMade * comboValue.
    /// </summary>
    int comboValue = 250000;

    /// <summary>
    /// True from liteAllComboArrows until the first combo_ready event, which then turns off every
    /// arrow's mode handler.
    /// </summary>
    bool initialCombosLit = false;

    /// <summary>
    /// Running sum of combo and lock time bonuses, reported by sendModeTotals.
    /// </summary>
    int timeBonusTotal = 0;

    /// <summary>
    /// Seconds added per lock that does not finish the set; phase3start adds twice this.
    /// </summary>
    private int moreSecondsPerLock = 0;
    /// <summary>
    /// Name of the most recent lock, shown by phase3start's splash.
    /// </summary>
    private string lastLock;


    /// <summary>
    /// Sets up the round. It suspends grinder, progress and hook-lock play, blanks all LEDs and
    /// combos, sizes the timer, starts a ball save and doubles the combo window. It then lights the
    /// combo arrows after a one-second delay.
    /// </summary>
    public bonusBallMode(pinballController game) : base(game, 100, "bonusBallMode", "game")
    {
        this.game = game;
        game.modesStartedThisGame++;
        game.trough.suppressMBsavePrompt = true;

        game.display.Text("BONUS BALL MODE STARTED");
        modestarted = true;
        timerTicks = 0;

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

        game.logicMode.grinderDisable(true);
        game.logicMode.progressDisable();
        game.hookLockMode.disableHookLock(false);

        game.logicMode.pauseSelection();

        game.logicMode.autoGrindEnable = false;

        pinAPI.set_all_leds(0, 0, 0, true);
        pinAPI.set_all_leds(0, 0, 0, false);
        disableAllCombos();
        game.logicMode.deadendCombosEnabled = false;

        bonusBallSeconds = game.gameplay_settings.bonusBallSeconds.value;
        // Each hurry-up mux beyond the target adds seconds. With 5 muxes, a target of 3 and 4
        // seconds per mux, the timer grows by 8; zero or fewer extra muxes add nothing.
        int extraMuxes = game.logicMode.player.hurryUpMuxCount - game.logicMode.player.hurryUpMuxTargetForBonusBall;
        int secPerMux = game.gameplay_settings.bonusBallSecondsPerExtraMux.value;
        if (extraMuxes > 0)
        {
            bonusBallSeconds += (extraMuxes * secPerMux);
            game.display.Text("Bonus Ball Timer increased by " + (extraMuxes * secPerMux) + " seconds for extra muxes");
        }

        moreSecondsPerLock = game.gameplay_settings.bonusBallAddSeconds.value;

        // The ball save gets three times the second count, the same ratio updateTimer keeps.
        game.ballsavemode.start_standard_save(bonusBallSeconds * 3);
        // The combo window becomes twice the normal single-combo start plus its modifier.
        game.logicMode.setComboTimerDefault((game.comboSingleTimerStart + game.logicMode.modComboWindow) * 2);
        audioHelper.playMusicChannel("bonus_0", 1f, 1f, true);
        game.logicMode.rgbKitMode0();
        game.display.Text("Bonus Ball Timer: " + bonusBallSeconds + " seconds");

        // Until this fires, phase stays 0, so evt_combo_ready and evt_combo_timeout ignore combos.
        delaySystem.delay("pathWaitXTwitterBBB", this.Name, 1, () =>
        {
            liteAllComboArrows(true);
        });
        game.trough.softBall = true;
        update_display();

        // Copied from settings here and forced off again in forceBonusBallEnd.
        game.riskyBallSaveEnabled = game.gameplay_settings.riskyBallEnabled.value;
    }

    //this function will automatically run at 50hz
    public override void mode_tick()
    {
        if (!modestarted)
            return;

        //run a timer constantly for the end of bonus ball
        if (++timerTicks >= 50)
        {
            timerTicks = 0;

            // When the count drops below zero, the end is scheduled 2 seconds out and this block
            // is skipped from then on. A lock made in that window cancels endBonusBallDelay in
            // globalLockCall.
            if (bonusBallSeconds > -1)
            {
                bonusBallSeconds -= 1;

                if (bonusBallSeconds < 0)
                {
                    delaySystem.delay("endBonusBallDelay", Name, 2, () =>
                    {
                        forceBonusBallEnd();
                    });
                    return;
                }

                audioHelper.playSFX("tick", -1, false, 1f, 0.5f, pitchToggle);
                game.display.update_chunky_text("bonus_seconds", bonusBallSeconds + "");
                pitchToggle = (pitchToggle > 1 ? 1 : 1.2f);
            }
        }
    }

    /// <summary>
    /// Adds seconds and restarts the partial second. The ball save then gets three times the whole
    /// remaining count, not just the added part. For example, 20 seconds left plus 3 makes 23, and
    /// the save call receives 69.
    /// </summary>
    public void updateTimer(int addSeconds)
    {
        bonusBallSeconds += addSeconds;
        timerTicks = 0;
        if (game.ballsavemode.isStandardBallSaveActive())
            game.ballsavemode.addBallSaveTimeStandard(bonusBallSeconds * 3);
        else
            game.ballsavemode.start_standard_save(bonusBallSeconds * 3);
    }

    /// <summary>
    /// Kills live combos and, for arrow indexes 0 to 22, disables combos and releases the mode
    /// handler.
    /// </summary>
    public void disableAllCombos()
    {
        game.logicMode.killAllCombos();
        for (int c = 0; c < 23; c++)
        {
            game.arrows[c].disableCombo();
            game.arrows[c].modeHandlerOff(true);
        }
    }

    /// <summary>
    /// Enters phase 1 and makes the nine comboArrowIndex arrows combo-enabled blue targets. It is
    /// called from the constructor, after a timeout and after a lock that does not finish the set.
    /// </summary>
    public void liteAllComboArrows(bool doVoice = false)
    {
        phase = 1;

        initialCombosLit = true;

        foreach (int i in comboArrowIndex)
        {
            game.arrows[i].modeSet(this, game.arrowColorLightBlue, "pulsing", 1, false, false);
            game.arrows[i].enableCombo();
        }

        if (doVoice)
            audioHelper.playVoice("start_combos", true, true);
    }

    /// <summary>
    /// Acts only in phase 1. Starting a combo adds 3 seconds and scores a quarter of comboValue
    /// (62500 at the starting 250000). The first start after the arrows are lit clears every arrow
    /// handler.
    /// </summary>
    public bool evt_combo_ready()
    {
        if (phase != 1)
            return true;

        updateTimer(3);

        if (initialCombosLit)
        {
            initialCombosLit = false;
            for (int c = 0; c < 23; c++)
                game.arrows[c].modeHandlerOff(true);
        }

        addModeScore(comboValue / 4);

        game.display.videoSplash("bonus_start_combo", 100, 0, false, true);
        audioHelper.playSFX("bonus_start_combo", -1, false, 1f, 0.5f, 1f);
        game.lightShows.bonus_combo_made.play(2, false);

        game.display.splashTextChunky("combo_start_1", game.TCMoffwhite, game.TCMblack, 0, 12, "COMBO STARTED", 630, 100, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "combo_start_1", "chunky", 630, 100, 5, 100, "zoom", "single"), "splash");

        game.display.splashTextChunky("combo_start_2", game.TCMlightBlue, game.TCMblack, 0, 8, "MAKE NEXT BLUE SHOT", 640, 620, 5, 0, 1999, "center", -5);

        rgbMode.setFlash("topper", 2, 30, game.kitBlue);
        rgbMode.setFlash("speakers", 2, 15, game.kitBlue);

        return true;
    }

    /// <summary>
    /// In phase 2 a combo raises the jackpot base by 250000 and scores comboValue. In phase 3 it
    /// only scores comboValue. Otherwise it finishes the phase 1 combo and moves to locks.
    /// </summary>
    public bool evt_combo_made()
    {
        switch (phase)
        {
            case 2:
                jackpotBaseValue += 250000;
                game.display.update_chunky_text("message_jackpot_combo", "COMBOS BUILD JACKPOT: " + game.convertScore(jackpotBaseValue));
                addModeScore(comboValue);
                break;

            case 3:
                addModeScore(comboValue);
                break;

            default:
                updateTimer(3);
                kitFlash(0.5, 0.7, 50, 40, game.kitLightBlue);

                game.display.videoSplash("bonus_made_combo", 100, 0, false, true);
                audioHelper.playSFX("bonus_made_combo", -1, false, 1.0f, 0.5f, 1.0f);
                game.lightShows.bonus_combo_start.play(2, false);

                //score display
                StringBuilder mText = new StringBuilder("COMBO MADE ");
                mText.Append(game.convertScore(comboValue));
                game.display.splashTextChunky("comboValue2", game.TCMoffwhite, game.TCMblack, 0, 10, mText.ToString(), 640, 110, 5, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "comboValue2", "chunky", 640, 110, 5, 100, "zoom", "single"), "splash").setScaleTime(0.3);

                // The time bonus is 10000 per remaining second. With 30 seconds left and
                // comboValue 250000, this scores 300000 + 250000 = 550000, though the splash shows
                // only 250000.
                int timeBonus = (bonusBallSeconds * 10000);
                timeBonusTotal += timeBonus;
                int displayScore = comboValue + timeBonus;

                game.display.splashTextChunky("comboValue3", game.TCMgreen, game.TCMblack, 0, 10, "MAKE GREEN SHOT", 640, 510, 0, 0, 1999, "center", -5);
                game.display.splashTextChunky("comboValue4", game.TCMgreen, game.TCMblack, 0, 12, "TO LOCK BALL", 640, 625, 0, 0, 1999, "center", -5);

                addModeScore(displayScore);

                // Raised after scoring, so each later combo pays 100000 more, and so does the
                // per-lock bonus at mode end.
                comboValue += 100000;

                liteAvailableLocks();

                break;
        }
        return true;
    }

    /// <summary>
    /// Acts only in phase 1. It shows the timeout, redraws the screen after 0.5 seconds and
    /// relights the combo arrows with voice after 1 second.
    /// </summary>
    public bool evt_combo_timeout()
    {
        if (phase != 1)
            return true;

        game.display.Text("----------------BONUS COMBO TIMEOUT");

        game.display.videoSplash("bonus_combo_timeout", 90, 0, false, true);
        audioHelper.playSFX("bonus_combo_timeout", -1, false, 1f, 0.5f, 1f);

        game.display.splashTextChunky("comboValue1", game.TCMoffwhite, game.TCMblack, 0, 12, "COMBO TIMEOUT", 630, 450, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "comboValue1", "chunky", 620, 450, 660, 450, "move", "single"), "splash").setMoveSpeed(0.3f);

        audioHelper.playSFX("wrong_path", -1, false, 1, 0.5f, 1);
        delaySystem.delay("pathWaitXTwitterA", this.Name, 0.5, () =>
        {
            update_display();
        });
        delaySystem.delay("pathWaitXTwitterB", this.Name, 1, () =>
        {
            liteAllComboArrows(true);
        });

        return true;
    }

    /// <summary>
    /// Enters phase 2 and lights each lock still available. The freezer is offered only when
    /// exactly two locks are made, so it can only be the third lock. The light show and screen
    /// change after 1.6 seconds.
    /// </summary>
    public void liteAvailableLocks()
    {
        phase = 2;

        game.display.Text("Checking available locks to lite...");

        if (locksAvailable[0])
        {
            game.display.Text("Lock: GRINDER available");
            game.logicMode.grinderDiverterEnable = true;
            game.arrows[1].modeSet(this, game.arrowColorLock, "blinking", 4, false, false);
            pinAPI.pulseLight("grind_lamp", game.arrowColorLock, 1);
        }
        if (locksAvailable[1])
        {
            game.display.Text("Lock: DOOR available");
            game.arrows[10].modeSet(this, game.arrowColorLock, "blinking", 4, false, false);
            game.doorMode.changeDoor("open", true);
            game.doorMode.doorScoopAutoKick = false;
        }
        if (locksAvailable[2])
        {
            game.display.Text("Lock: VUK available");
            game.hookLockMode.enableVUKlock();
            game.arrows[3].modeSet(this, game.arrowColorLock, "blinking", 4, false, false);
        }
        if (locksAvailable[3] && locksMade == 2)
        {
            game.display.Text("Lock: FREEZER available");
            game.freezerMode.enable_freezer_lock(game.arrowColorLock);
            game.arrows[13].modeSet(this, game.arrowColorLock, "blinking", 4, false, false);
        }

        delaySystem.delay("pathWaitXTwitterC", this.Name, 1.6, () =>
        {
            lightShowManager.stop_all();
            game.lightShows.bonus_lock_loop.play(2, true);
            update_display();
        });

        updateUnder();
    }

    public void kitFlash(double apronFor, double backglassFor, byte topperFor, byte speakersFor, Color32 rgbColor)
    {
        game.logicMode.apronFlash(apronFor, true);
        game.logicMode.backglassFlash(backglassFor);
        rgbMode.setFlash("topper", 1, topperFor, rgbColor);
        rgbMode.setFlash("speakers", 1, speakersFor, rgbColor);
    }

    /// <summary>
    /// In phase 2 this switch, the door opto and the right orbit each take 100 ticks off
    /// timerTicks, pushing the next second back by 2 seconds.
    /// </summary>
    public bool sw_left_ramp_2_active()
    {
        if (phase == 2)
            timerTicks -= 100;

        return true;
    }

    /// <summary>
    /// The grinder lock (index 0) counts only in phase 2.
    /// </summary>
    public bool evt_grindDiverted()
    {
        if (phase != 2)
            return true;

        game.arrows[1].modeSet(this, game.arrowColorLock, "blinking", 1, false, false);

        pinAPI.blinkLight("grind_lamp", game.arrowColorLock, 1, 1);
        globalLockCall("GRINDER", 0);
        return true;
    }

    public bool sw_door_opto_active()
    {
        if (phase == 2)
            timerTicks -= 100;

        return true;
    }

    public bool evt_mode_door_scoop()
    {
        if (phase != 2)
            return true;

        game.arrows[10].modeSet(this, game.arrowColorLock, "blinking", 1, false, false);
        globalLockCall("DOOR", 1);
        return true;
    }

    public bool sw_right_orbit_active()
    {
        if (phase == 2)
            timerTicks -= 100;

        return true;
    }

    public bool evt_rightVUKfull()
    {
        if (phase != 2)
            return true;

        game.arrows[3].modeSet(this, game.arrowColorLock, "blinking", 1, false, false);
        globalLockCall("HOOKS", 2);
        return true;
    }

    /// <summary>
    /// The freezer lock passes manualLock false, so physicalBallLocked is not called for it.
    /// </summary>
    public bool evt_freezeBallLocked()
    {
        if (phase != 2)
            return true;

        game.arrows[13].modeSet(this, game.arrowColorLock, "blinking", 1, false, false);
        globalLockCall("FREEZER", 3, false);
        return true;
    }

    /// <summary>
    /// Records a lock only when its slot is available and not yet completed, so a repeated event
    /// scores nothing. It also cancels a pending timer end, so a lock made in the 2 seconds after
    /// expiry keeps the round going.
    /// </summary>
    public void globalLockCall(string name, int index, bool manualLock = true)
    {
        if (locksAvailable[index] && !locksCompleted[index])
        {

            game.ballsearch.disableSearch();
            // Random.Range with int bounds returns 0 to 9, so the spin flag is true for 6 to 9,
            // four chances in ten.
            game.doorMode.leatherfaceSpin(2, (Random.Range(0, 10) > 5 ? true : false));
            locksMade++;
            delaySystem.cancel_delayed("endBonusBallDelay", this.Name);
            if (manualLock)
                game.trough.physicalBallLocked("BONUS [ " + name + " ] LOCKED");
            kitFlash(1, 1, 60, 60, game.kitGreen);
            locksAvailable[index] = false;
            locksCompleted[index] = true;
            locksLoaded[index] = true;
            lastLock = name;
            // Lock score is locksMade times 20000 per remaining second, plus 1000000. For a first
            // lock at 25 seconds: 1 * 500000 + 1000000 = 1500000. For a second at 20 seconds: 2 *
            // 400000 + 1000000 = 1800000. timeBonusTotal gains the unmultiplied amount.
            int timeBonus = (bonusBallSeconds * 20000);
            timeBonusTotal += timeBonus;
            int displayScore = (locksMade * timeBonus) + lockBaseValue;

            // checkIfAllLockedDone disables all lock shots and either starts phase 3, which shows
            // its own final splash, or schedules the return to phase 1. This splash appears only
            // in the second case.
            if (!checkIfAllLockedDone())
            {
                //score display
                game.display.videoSplash("bonus_lock_made", 100, 0, false, true);
                audioHelper.playSFX("bonus_lock_made",-1, false, 1, 0.5f, 1);

                game.display.splashTextChunky("lockValue1", game.TCMwhite, game.TCMblack, 0, 16, game.convertScore(displayScore), 640, 100, 4, 0, 1999, "center", -5);

                StringBuilder mText = new StringBuilder(name);
                mText.Append(" LOCKED");
                game.toggleRot();
                game.display.splashTextChunky("lockValue2", game.TCMgreen, game.TCMblack, game.rotationToggle, 12, mText.ToString(), 640, 600, 0, 0, 1999, "center", -5);
                game.display.addAnimatedText(new textAnimate(game, "lockValue2", "chunky", 640, 600, 4, 4, "shake", "single"), "splash");
            }

            lightShowManager.stop_all();
            game.lightShows.bonus_locks[index].play(2, false);

            addModeScore(displayScore);
        }
    }

    /// <summary>
    /// Undoes liteAvailableLocks for all four locks: grinder diverter and lamp off, door closed
    /// with auto-kick restored, VUK and freezer locks disabled, and their arrows released.
    /// </summary>
    public void disableAllLocks()
    {
        game.logicMode.grinderDiverterEnable = false;
        pinAPI.led_disable("grind_lamp", 1);
        game.arrows[1].modeHandlerOff(true);
        game.doorMode.changeDoor("closed", true);
        game.doorMode.doorScoopAutoKick = true;
        game.arrows[10].modeHandlerOff(true);
        game.hookLockMode.disableVUKlock();
        game.arrows[3].modeHandlerOff(true);
        game.freezerMode.disable_freezer_lock();
        game.arrows[13].modeHandlerOff(true);
    }

    /// <summary>
    /// Three completed locks start phase 3 and return true. Fewer add moreSecondsPerLock and then
    /// pause the timer for 250 ticks (5 seconds). That timerTicks = -200 must follow updateTimer,
    /// which resets it to 0. Combos are cleared at 2.1 seconds, phase 1 and a replacement ball come
    /// at 3 seconds, and the arrows relight at 4 seconds.
    /// </summary>
    public bool checkIfAllLockedDone()
    {
        int locksDone = 0;
        for (int c = 0; c < 4; c++)
        {
            if (locksCompleted[c])
                locksDone++;
        }

        disableAllLocks();

        if (locksDone > 2)
        {
            phase3start();
            return true;
        }
        else
        {
            game.knockershakermode.shakeItBaby(500, 20);
            updateTimer(moreSecondsPerLock);
            timerTicks = -200;

            delaySystem.delay("not_enough_locks_A", this.Name, 2.1, () =>
            {
                disableAllCombos();
            });
            delaySystem.delay("not_enough_locks_B", this.Name, 3, () =>
            {
                phase = 1;
                updateUnder();
                game.trough.replaceLockedBalls(1, false);
            });
            delaySystem.delay("not_enough_locks_C", this.Name, 4, () =>
            {
                liteAllComboArrows(false);
            });
        }
        return false;
    }

    /// <summary>
    /// Enters phase 3. It adds twice moreSecondsPerLock, then pauses the timer for 300 ticks (6
    /// seconds) through timerTicks = -250. It swaps the standard save for a multiball save and,
    /// after 5 seconds, adds a multiball and starts the eject sequence and music.
    /// </summary>
    public void phase3start()
    {
        phase = 3;
        game.doorMode.doorScoopAutoKick = true;
        game.trough.softBall = false;
        game.ballsearch.enableSearch();

        delaySystem.delay("beginEjectionA", this.Name, 2.1, () =>
        {
            game.lightShows.bonus_all_locks.play(2, false);
        });

        for (int c = 0; c < 23; c++)
            game.arrows[c].modeHandlerOff(true);

        game.display.videoSplash("bonus_final_lock_made", 100, 0, false, true);
        audioHelper.playSFX("bonus_final_lock_made", -1, false, 1.0f, 0.5f, 1.0f);

        StringBuilder mText = new StringBuilder(lastLock);
        mText.Append(" LOCKED");
        game.toggleRot();
        game.display.splashTextChunky("lockValue2", game.TCMgreen, game.TCMblack, game.rotationToggle, 12, mText.ToString(), 640, 600, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "lockValue2", "chunky", 640, 600, 4, 4, "shake", "single"), "splash");
        updateTimer(moreSecondsPerLock * 2);

        game.ballsavemode.disable_save();
        game.trough.multiballActive = true;
        game.ballsavemode.startMBsave(999);

        game.knockershakermode.shake_1_sec();

        timerTicks = -250;

        ejectNext = 0;
        audioHelper.fadeMusicChannelOut(2f);

        delaySystem.delay("beginEjectionB",this.Name,5, () =>
        {
            game.trough.addMultiballs(1);
            ejectNextBall();
            game.lightShows.bonus_MB_loop.play(2, true);
            audioHelper.playMusicChannel("bonus_MB",1,1, true);
            loopLukeSounds();
        });

        delaySystem.delay("beginEjectionC", this.Name, 6, () =>
        {
            loopLukeSounds();
        });
        updateUnder();
    }

    /// <summary>
    /// Processes lock positions 0 to 3, one per call, rescheduling itself. A completed lock
    /// releases its ball and waits 1 second before the next position; a skipped one waits 0.1
    /// seconds. After position 3, jackpots spawn. For example, with locks 0, 1 and 2 made, position
    /// 3 is reached 1 second after the hooks release, and jackpots spawn right away.
    /// </summary>
    public void ejectNextBall()
    {
        double nextDelay = 1;
        switch (ejectNext)
        {
            case 0:
                if (locksCompleted[0])
                {
                    kitFlash(0.5, 0.5, 20, 20, game.kitGreen);
                    locksLoaded[0] = false;
                    game.logicMode.dumpGrinder(false);
                    game.trough.lockedToActive(1, "BONUS GRINDER");
                }
                else
                {
                    nextDelay = 0.1;
                }
                break;
            case 1:
                if (locksCompleted[1])
                {
                    kitFlash(0.5, 0.5, 20, 20, game.kitGreen);
                    locksLoaded[1] = false;
                    game.doorMode.changeDoor("open", true);
                    game.doorMode.rearScoopTimer(0.1, true, true, false, false);
                    game.doorMode.doorScoopAutoKick = true;
                    game.trough.lockedToActive(1, "BONUS DOOR");
                }
                else
                {
                    nextDelay = 0.1;
                }
                break;
            case 2:
                if (locksCompleted[2])
                {
                    kitFlash(0.5, 0.5, 20, 20, game.kitGreen);
                    locksLoaded[2] = false;
                    game.hookLockMode.kickVUKforHookLock();
                    game.trough.lockedToActive(1, "BONUS VUK");
                    game.hookLockMode.lockRightVUKlocked = false;
                    // Balls still held in the hook lock are dumped 2 seconds after the VUK kick.
                    if (game.hookLockMode.lockedHookBalls > 0)
                    {
                        delaySystem.delay("kickExtraHookBalls", this.Name, 2, () =>
                        {
                            dumpHookLocksToo();
                        });
                    }
                }
                else
                {
                    nextDelay = 0.1;
                }
                break;
            case 3:
                if (locksCompleted[3])
                {
                    kitFlash(0.5, 0.5, 20, 20, game.kitGreen);
                    locksLoaded[3] = false;
                    game.freezerMode.releaseFrozenBall();
                }
                else
                {
                    nextDelay = 0.1;
                }
                break;
        }

        if (++ejectNext < 4)
        {
            delaySystem.delay("beginEjection", this.Name, nextDelay, () =>
            {
                ejectNextBall();
            });
        }
        else
        {
            spawnNewJackpots();
            update_display();
        }
    }

    /// <summary>
    /// Releases every ball whose locksLoaded flag is set, all at once, and marks multiball active.
    /// If the VUK slot holds nothing, any hook-locked balls are dumped immediately instead.
    /// </summary>
    public void ejectAllLockedBalls()
    {
        if (locksLoaded[0])
        {
            game.display.Text("Ejecting locked ball from GRINDER");
            locksLoaded[0] = false;
            game.logicMode.dumpGrinder(false);
            game.trough.lockedToActive(1, "BONUS GRINDER");
            game.trough.multiballActive = true;
        }
        if (locksLoaded[1])
        {
            game.display.Text("Ejecting locked ball from DOOR");
            locksLoaded[1] = false;
            game.doorMode.changeDoor("open", true);
            game.doorMode.rearScoopTimer(0.1, true, true, false, false);
            game.doorMode.doorScoopAutoKick = true;
            game.trough.lockedToActive(1, "BONUS DOOR");
            game.trough.multiballActive = true;
        }
        if (locksLoaded[2])
        {
            game.display.Text("Ejecting locked ball from VUK");
            locksLoaded[2] = false;
            game.hookLockMode.kickVUKforHookLock();
            game.trough.lockedToActive(1, "BONUS VUK");
            game.hookLockMode.lockRightVUKlocked = false;
            game.trough.multiballActive = true;
            if (game.hookLockMode.lockedHookBalls > 0)
            {
                delaySystem.delay("kickExtraHookBalls", this.Name, 3, () =>
                {
                    dumpHookLocksToo();
                });
            }
        }
        else
        {
            //off hanging around - make a call to eject regular lockedballs
            if (game.hookLockMode.lockedHookBalls > 0)
            {
                dumpHookLocksToo();
            }
        }
        if (locksLoaded[3])
        {
            game.display.Text("Ejecting locked ball from FREEZER");
            locksLoaded[3] = false;
            game.freezerMode.releaseFrozenBall();
            game.trough.multiballActive = true;
        }
    }

    /// <summary>
    /// Keeps the extra hook-lock balls in place when another player has a bonus ball pending;
    /// otherwise dumps them and marks multiball active.
    /// </summary>
    public void dumpHookLocksToo()
    {
        if (!game.doesAnotherPlayerHaveBonusBall())
        {
            game.display.Text("Ejecting extra locked balls from HOOKS");
            game.hookLockMode.dumpBallsGeneric(false, "bonusDump");

            game.trough.multiballActive = true;
        }
        else
        {
            game.display.Text("Saving extra locked balls from HOOKS for another player");
        }
    }

    /// <summary>
    /// Plays the loop sound and reschedules itself every 50 seconds until endBonusBallMode cancels
    /// the loopLukeSounds delay.
    /// </summary>
    public void loopLukeSounds()
    {
        audioHelper.playSFX("bonus_victory_loop", 8, false, 0.8f, 0.5f, 1f);
        delaySystem.delay("loopLukeSounds", this.Name, 50, () =>
        {
            loopLukeSounds();
        });
    }

    /// <summary>
    /// Resets jackpotsActive to 8 and lights each jackpotArrows arrow. Position c is passed to
    /// modeHandler, and the callback forwards its first argument to collectJackpot as the index
    /// into jackpotMux.
    /// </summary>
    public void spawnNewJackpots()
    {
        jackpotsActive = 0;
        for(int c=0; c<jackpotLit.Length; c++)
        {
            jackpotLit[c] = false;
            game.arrows[jackpotArrows[c]].modeHandler(game.arrowColorJackpot, "blinking", 2, (a, b, d) => collectJackpot(a), false, c, 0, 0);
            jackpotsActive++;
        }
        audioHelper.playSFX("pam_freezer_release", -1, false, 1.0f, 0.5f, 1.0f);
    }

    /// <summary>
    /// Scores one jackpot, advances the audio/video variant, and respawns the full set 2 seconds
    /// after the last active jackpot is collected.
    /// </summary>
    public void collectJackpot(int index)
    {
        jackpotLit[index] = false;
        jackpotsActive--;
        kitFlash(1, 1, 60, 60, game.kitRed);
        game.doorMode.leatherfaceSpin(1, (Random.Range(0, 10) > 5 ? true : false));

        game.display.videoSplash("bonus_jackpot_" + jackpotAV, 100, 0, false, true);
        audioHelper.playSFX("bonus_jackpot_" + jackpotAV, -1, false, 1.0f, 0.5f, 1.0f);
        game.knockershakermode.shake_1_sec();
        game.lightShows.bonus_jackpot_get.play(2, false);

        if (++jackpotAV > 2)
            jackpotAV = 0;

        // The float product is truncated to int, then /10 and *10 drop the last digit: for
        // example, 1234567 becomes 1234560.
        int jsc = (int)(jackpotBaseValue * jackpotMux[index]);
        jsc = (jsc / 10);
        jsc = (jsc * 10);
        addModeScore(jsc);
        jackpotTotalScoring += jsc;

        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMred, game.TCMblack, game.rotationToggle, 16, "BONUS JACKPOT", 640, 250, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2);

        game.display.splashTextChunky("jpValue", game.TCMred, game.TCMblack, game.rotationToggle, 20, game.convertScore(jsc), 640, 470, 4, 0, 1999, "center", -5);

        //respawn these jackpots after all 8 are done
        if (jackpotsActive < 1)
        {
            delaySystem.delay("newJackpots", this.Name, 2, () =>
            {
                spawnNewJackpots();
                updateUnder();
            });
        }
        else
        {
            updateUnder();
        }
    }

    /// <summary>
    /// Hides the regular ball-save prompt for every save while this mode runs; endBonusBallMode
    /// clears the flag.
    /// </summary>
    public bool evt_ballSaved_regular()
    {
        game.trough.suppressRegularSavePrompt = true;
        return true;
    }

    /// <summary>
    /// Called 2 seconds after the timer runs out. It shuts off combos, locks, saves, slings and
    /// flippers, and shows the time-over screen after 0.3 seconds. Before phase 3 it also frees
    /// held balls, which in phase 3 ejectNextBall has already released. It does not end the mode;
    /// that happens in evt_ball_ending.
    /// </summary>
    public void forceBonusBallEnd()
    {
        game.display.videoSplash("bonus_ball_scare", 100, 0, false, true);
        audioHelper.playSFX("bonus_ball_scare", -1, false, 1.0f, 0.5f, 1.0f);

        game.ballsearch.enableSearch();
        audioHelper.fadeMusicChannelOut();
        game.riskyBallSaveEnabled = false;

        disableAllCombos();
        disableAllLocks();
        game.ballsavemode.disable_save();
        game.ballsavemode.disableMBsave();

        if (phase < 3)
        {
            ejectAllLockedBalls();
        }

        delaySystem.delay("updateUnderXXX", this.Name, 0.3, () =>
        {
            update_display_over();
        });
        game.slingmode.disable();
        game.flippermode.disable_flippers();
    }

    public bool evt_ball_ending()
    {
        game.display.Text("     Bonus Ball BALL_ENDING called");
        endBonusBallMode();
        return true;
    }

    public bool evt_MBover()
    {
        game.display.Text("     All extra bonus ball MB recovered");
        return true;
    }

    /// <summary>
    /// Runs once, guarded by modestarted. It cancels this mode's delays and sounds, resets trough
    /// and save flags, posts totals, and re-enables combos on every arrow. It restores combo
    /// timers, grinder and auto-grind, then queues the mode for termination.
    /// </summary>
    public void endBonusBallMode()
    {
        if (!modestarted)
            return;

        delaySystem.cancel_delayed("loopLukeSounds", this.Name);
        audioHelper.stopAllSFX();

        game.ballsearch.enableSearch();

        lightShowManager.stop_all();
        delaySystem.cancel_delayed_mode(this.Name);
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        game.trough.multiballsToLaunch = 0;
        game.trough.replacingBallCount = 0;
        game.trough.replaceBallActive = false;
        game.trough.multiballActive = false;
        game.ballsavemode.savingBall = false;
        game.trough.suppressMBsavePrompt = false;
        game.trough.suppressRegularSavePrompt = false;

        //send to totals
        sendModeTotals(locksMade > 2 ? "MODE COMPLETE" : "GET MORE LOCKS");

        foreach (arrow ar in game.arrows)
        {
            ar.enableCombo();
        }

        game.logicMode.setComboTimerDefault();
        game.logicMode.defaultComboTimers();

        game.trough.softBall = false;
        game.logicMode.deadendCombosEnabled = true;

        game.trough.multiballActive = false;
        game.ballsavemode.disable_save();

        game.logicMode.grinderDiverterEnable = false;
        game.logicMode.autoGrindEnable = true;

        game.ballsavemode.disable_multiball_save();

        modestarted = false;
        game.addToTerminateList(Name, this);
    }

    /// <summary>
    /// The lock bonus is locksMade * comboValue. After two phase 1 combos comboValue is 450000, so
    /// three locks add 1350000. It is scored before MODE TOTAL is read, so the reported total
    /// includes it.
    /// </summary>
    public void sendModeTotals(string modeStatus)
    {
        //send to totals
        game.showTotalsMode.addModeTotal("BONUS BALL", "JACKPOT TOTAL", game.convertScore(jackpotTotalScoring), modeStatus);
        game.showTotalsMode.addModeTotal("BONUS BALL", "TIME BONUS TOTAL", game.convertScore(timeBonusTotal), modeStatus);
        game.showTotalsMode.addModeTotal("BONUS BALL", "LOCK BONUS", game.convertScore(locksMade * comboValue), modeStatus);
        addModeScore(locksMade * comboValue);
        game.showTotalsMode.addModeTotal("BONUS BALL", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Phase 0 and 1 screen A: timer, combo prompt, lock labels and base scores.
    /// </summary>
    public bool dis_bonus_BG_1_A()
    {
        drawSeconds();
        game.display.baseTextChunky("message_subA", game.TCMlightBlue, game.TCMblack, -5, 0, 7, (locksMade > 2 ? "CHAIN BLUE COMBOS TO LITE FINAL LOCK" : "CHAIN BLUE COMBOS TO LITE LOCKS"), 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_subA", "chunky", 640, 190, 620, 660, "hori", "single"), "base");

        drawLockStatus();

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Counts the locks still needed: locksMade 2 gives "GET 1 MORE LOCK", and fewer than 2 uses
    /// the plural. The size tag enlarges just the number.
    /// </summary>
    public bool dis_bonus_BG_1_B()
    {
        drawSeconds();
        StringBuilder mText = new StringBuilder("GET <size=9>");
        mText.Append((3 - locksMade).ToString());
        if (locksMade < 2)
            mText.Append("</size> MORE LOCKS TO START JACKPOTS");
        else
            mText.Append("</size> MORE LOCK TO START JACKPOTS");
        game.display.baseTextChunky("message_subB", game.TCMorange, game.TCMblack, -5, 0, 7, mText.ToString(), 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_subB", "chunky", 640, 190, 2, 2, "shake", "single"), "base");

        drawLockStatus();

        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_bonus_BG_2_A()
    {
        drawSeconds();
        game.display.baseTextChunky("message_subA", game.TCMgreen, game.TCMblack, -5, 0, 9, "MAKE A GREEN LOCK SHOT", 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_subA", "chunky", 640, 190, 610, 670, "hori", "single"), "base");

        drawLockStatus();

        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Uses the text key that evt_combo_made updates during phase 2, so the jackpot figure changes
    /// without a redraw.
    /// </summary>
    public bool dis_bonus_BG_2_B()
    {
        drawSeconds();
        game.display.baseTextChunky("message_jackpot_combo", game.TCMyellow, game.TCMblack, -5, 0, 7, "COMBOS BUILD JACKPOT: " + game.convertScore(jackpotBaseValue), 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_subB", "chunky", 640, 190, 2, 2, "shake", "single"), "base");
        
        drawLockStatus();

        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_bonus_BG_3_A()
    {
        drawSeconds();
        game.display.baseTextChunky("message_subA", game.TCMred, game.TCMblack, -5, 0, 6, "RED ARROWS SCORE JACKPOTS", 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_subA", "chunky", 640, 190, 610, 670, "hori", "single"), "base");
        
        game.basegamemode.draw_base_scores();
        return true;
    }

    public bool dis_bonus_BG_3_B()
    {
        drawSeconds();
        game.display.baseTextChunky("message_jackpot_value", game.TCMorange, game.TCMblack, -5, 0, 7, "BASE JACKPOT VALUE: " + game.convertScore(jackpotBaseValue), 640, 190, 0, "TCM_1", "center", 0.0f);
        game.display.addAnimatedText(new textAnimate(game, "message_jackpot_value", "chunky", 640, 190, 2, 2, "shake", "single"), "base");
        
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Clamps bonusBallSeconds to 0 before drawing, writing the field itself, not just the shown
    /// value.
    /// </summary>
    public void drawSeconds()
    {
        if (bonusBallSeconds < 0)
            bonusBallSeconds = 0;

        game.display.baseTextChunky("bonus_ball", game.TCMoffwhite, game.TCMblack, -10, 0, 12, game.letterVerticalOffset("BONUS BALL", 0.025f), 640, 80, 0, "TCM_1", "center", 0.0f);
        game.display.baseTextChunky("bonus_seconds", game.TCMoffwhite, game.TCMblack, -10, 0, 25, bonusBallSeconds + "", 640, 360, 0, "TCM_1", "center", 0.0f);
        game.display.baseTextChunky("bonus_seconds_text", game.TCMoffwhite, game.TCMblack, -10, 0, 6, "SECONDS", 640, 506, 0, "TCM_1", "center", 0.0f);
    }

    /// <summary>
    /// Draws the first three lock labels, or all four when exactly two locks are made, matching
    /// when liteAvailableLocks offers the freezer. Completed locks read READY; open ones are drawn
    /// only in phase 2.
    /// </summary>
    public void drawLockStatus()
    {
        int rangeTo = 3;
        if (locksMade == 2)
            rangeTo = 4;

        for (int c = 0; c < rangeTo; c++)
        {
            if (locksCompleted[c])
            {
                game.display.baseTextChunky("message_lock" + c, game.TCMwhite, game.TCMblack, -5, 0, 6, lockNames[c] + "\nREADY", lockXYpos[c, 0], lockXYpos[c, 1], 0, "TCM_1", "center", -37);
            }
            else
            {
                if (phase == 2)
                    game.display.baseTextChunky("message_lock" + c, game.TCMgreen, game.TCMblack, -5, 0, 6, "LOCK\n" + lockNames[c], lockXYpos[c, 0], lockXYpos[c, 1], 5, "TCM_1", "center", -37);
            }
        }
    }

    /// <summary>
    /// Redraws the screen 0.3 seconds later instead of immediately.
    /// </summary>
    public void updateUnder()
    {
        delaySystem.delay("updateUnder", this.Name, 0.3, () =>
        {
            update_display();
        });
    }

    /// <summary>
    /// Rebuilds the display list with the two bonus_BG_ screens for the current phase (phases 0 and
    /// 1 share a pair), passing listStartAt on to runDisplayList. Any other phase leaves the list
    /// empty.
    /// </summary>
    public void update_display(int listStartAt = -1)
    {
        game.displayUpdateTimeCheck();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        switch (phase+0)
        {
            default:
                return;
            case 0:
                game.displaylist.addDisplayList("bonus_BG_1_A");
                game.displaylist.addDisplayList("bonus_BG_1_B");
                game.displaylist.runDisplayList(listStartAt);
                break;
            case 1:
                game.displaylist.addDisplayList("bonus_BG_1_A");
                game.displaylist.addDisplayList("bonus_BG_1_B");
                game.displaylist.runDisplayList(listStartAt);
                break;
            case 2:
                game.displaylist.addDisplayList("bonus_BG_2_A");
                game.displaylist.addDisplayList("bonus_BG_2_B");
                game.displaylist.runDisplayList(listStartAt);
                break;
            case 3:
                game.displaylist.addDisplayList("bonus_BG_3_A");
                game.displaylist.addDisplayList("bonus_BG_3_B");
                game.displaylist.runDisplayList(listStartAt);
                break;
        }
    }

    /// <summary>
    /// Time-over screen, shown after forceBonusBallEnd.
    /// </summary>
    public void update_display_over()
    {
        game.displayUpdateTimeCheck();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();

        game.display.videoBase("bonus_ball_ending");

        game.display.baseTextChunky("timeover", game.TCMred, game.TCMblack, -10, 15, 27, "TIME\nOVER", 640, 360, 0, "TCM_1", "center", -35);
    }

    /// <summary>
    /// Adds points to both modeTotalScore, which feeds MODE TOTAL, and the game score, passing
    /// theDelay through, and returns the points.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        modeTotalScore += points;
        game.addScore(points, theDelay, false);

        return points;
    }
}
