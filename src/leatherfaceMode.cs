/*
 * Runs one timed Leatherface scoring mode. The constructor launches it, and it ends through
 * checkWinCondition or evt_ball_ending, both of which finish in endLeatherfaceMode. Play moves
 * between two phases held in leatherfacePhase. In phase 1, door knocks and drop-target hits count
 * chops up to doorChopsTarget, and doorCatch then scores a kill and schedules startHumanChopMode,
 * which enters phase 10, where nine lit shots score rising chop values. Reaching
 * overtimeChopTarget lights a scoop continue, which restartDoorPhase turns into a new door round,
 * and an action-button cash out of the super value. mode_tick counts down secondsCounter, every
 * score passes through addModeScore, and timed steps are queued under the mode's Name, the same
 * key endLeatherfaceMode passes to cancel_delayed_mode.
 */
using System;
using System.Text;
using UnityEngine;

public class leatherfaceMode : Mode
{
    // Classname: leatherfaceMode

    pinballController game;
    /// <summary>
    /// True from construction until endLeatherfaceMode; the action button, resume and
    /// display-refresh handlers do nothing while it is false.
    /// </summary>
    public bool modestarted = false;
    /// <summary>
    /// 0 before the first door round starts, 1 while the door is being chopped, 10 while shots chop
    /// the victim; the tick, display, sentry and status code only act on 1 and 10.
    /// </summary>
    public int leatherfacePhase = 0;

    // Leatherface information setup
    string player_name;
    /// <summary>
    /// Record entry for this mode, fetched once in the constructor and used again to save a new top
    /// score in endLeatherfaceMode.
    /// </summary>
    mode_score modeScoreObject;
    string winStatusString;
    /// <summary>
    /// Set the first time modeTotalScore passes the record, so the record announcement fires once
    /// and endLeatherfaceMode knows to save the new score.
    /// </summary>
    bool modeScoreBeatFlag = false;
    /// <summary>
    /// Start as the stored record; once it is beaten, addModeScore rewrites them to "YOU" and the
    /// running total so the displays show the live record.
    /// </summary>
    string modeTopName;
    long modeTopScore;
    /// <summary>
    /// Sum of every value returned by addModeScore during this mode, after both multipliers.
    /// </summary>
    int modeTotalScore = 0;

    /// <summary>
    /// Arrow indexes that get the chop handler in phase 10; endLeatherfaceMode clears handlers on
    /// the same nine.
    /// </summary>
    int[] shotLoc = { 0, 1, 5, 8, 9, 11, 12, 2, 3 };

    // Timer
    bool timerActive = false;
    /// <summary>
    /// Counts mode_tick calls that pass the timer checks; every 50 of them take one second off
    /// secondsCounter.
    /// </summary>
    int secondsTick = 0;
    /// <summary>
    /// Starting seconds of a round; startDoorChopMode lowers it by 5 before each door round, never
    /// below 15, and phase 10 reuses whatever value is current then.
    /// </summary>
    int secondsStart;
    /// <summary>
    /// Seconds left in the current round; the mode ends when it drops below zero, so a round does
    /// show 0 before ending.
    /// </summary>
    int secondsCounter;

    // Mode tracking variables
    int killCount = 0;
    /// <summary>
    /// Totals reported by sendModeTotals; they record raw values before leatherMux and
    /// modeMultiplier are applied.
    /// </summary>
    int leatherfaceKillTotal = 0;
    int leatherfaceSpeedBonus = 0;
    int leatherfaceChopValue = 0;
    /// <summary>
    /// Fixed in the constructor from the victims in the house plus one, and applied to every score
    /// in addModeScore.
    /// </summary>
    int modeMultiplier = 1;
    /// <summary>
    /// Cycles 1, 2, 3 to pick the doorChop sound for each chop and kill.
    /// </summary>
    int doorChopSound = 1;
    /// <summary>
    /// Gates evt_doorKnocked; it is cleared during each chop and kill animation, and any knocks in
    /// that span are ignored.
    /// </summary>
    bool doorKnockEnable;
    /// <summary>
    /// doorChops restarts at zero each round, while doorChopsTarget carries over and grows in
    /// restartDoorPhase.
    /// </summary>
    int doorChops;
    int doorChopsTarget;
    /// <summary>
    /// Only 0 or 1; picks the kill video, its length and the scream, and flips on every restart.
    /// </summary>
    int victimGender;
    /// <summary>
    /// True from doorCatch until the scoop is hit or the kill length plus one second passes; while
    /// it is true, the scoop schedules the eject instead of a restart.
    /// </summary>
    bool victimKillPhase = false;
    int victimInc;
    /// <summary>
    /// Score for each door chop; orbit shots raise it by victimInc, and it is never reset within
    /// the mode.
    /// </summary>
    int victimValue;
    int chopInc;
    /// <summary>
    /// Score for the next phase-10 chop; it rises by chopInc after every chop and is not reset
    /// between rounds.
    /// </summary>
    int chopValue;
    bool cashOutCollected;
    /// <summary>
    /// Lit together with continueLit when the chop target is reached; it lets the action button pay
    /// out superValue once.
    /// </summary>
    bool cashOutLit;
    int superValueInc;
    /// <summary>
    /// Cash-out value; every chop made after continue is lit adds superValueInc.
    /// </summary>
    int superValue;
    /// <summary>
    /// Toggles between 0 and 1 so that chop light shows alternate left and right.
    /// </summary>
    int whichSlice;
    /// <summary>
    /// Phase-10 chops needed to light continue; it starts at 3 plus wins and grows by one per
    /// restart, to at most 9.
    /// </summary>
    int overtimeChopTarget;
    int overtimeChops;
    /// <summary>
    /// Delay before the scoop eject after a kill; doorCatch sets it to the chosen kill length minus
    /// 3.5 seconds.
    /// </summary>
    double ejectDelay = 6.0;
    /// <summary>
    /// Multiplier for leatherfaceExtra awards; it goes from 1 up to a cap of 6 and is shared by all
    /// four extra arrows.
    /// </summary>
    int slamCount = 1;
    bool continueLit = false;
    /// <summary>
    /// Volume of the idle chainsaw on the chainsawLF channel, raised by each door chop.
    /// </summary>
    float idleVolume;
    /// <summary>
    /// Counts kills so endLeatherfaceMode can play the ruined-door line if any happened.
    /// </summary>
    int doorsRuined = 0;
    /// <summary>
    /// Score factor from the character bonus; it stays 1 unless the chosen character is
    /// leatherface.
    /// </summary>
    float leatherMux = 1f;

    /// <summary>
    /// Builds the mode and starts its intro: it reads the saved record, pauses combos, progress and
    /// selection, sets the bonus and round values from leatherfaceWins, and queues the first door
    /// round for 4.5 seconds later.
    /// </summary>
    public leatherfaceMode(pinballController game) : base(game, 100, "leatherfaceMode", "game")
    {
        // The player's label is built once here, so the record screens keep the player who started
        // the mode.
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer();
        modeScoreObject = highscoreHandler.getModeScoreObject("LEATHERFACE");
        var records = highscoreHandler.getRecordsFromMode(modeScoreObject);
        modeTopName = records.Item1;
        modeTopScore = records.Item2;
        winStatusString = "TOTAL WINS: " + game.logicMode.leatherfaceWins;
        this.game = game;
        modestarted = true;
        // Pauses base-game combos, progress and selection during the mode; endLeatherfaceMode
        // unpauses selection and checks progressEnable.
        this.game.logicMode.killAllCombos();
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        modeTotalScore = 0;
        audioHelper.fadeStop();
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        lights.apronFadeTo(game.arrowOff, 1.5f);
        lights.deadbarFadeTo(game.arrowOff, 2.0f);
        this.game.logicMode.update_lamps();
        update_lamps();
        // Example: two victims in the house give a 3x multiplier for the whole mode.
        modeMultiplier = game.logicMode.victimsInHouse + 1;
        this.game.display.videoSplash("leatherfaceModeStart", 100, .25, false);
        audioHelper.playSFX("leatherfaceModeStart", -1, false, 1f, 0.5f, 1f);
        // Check character
        if (game.logicMode.getCharacter() == "leatherface")
        {
            // The bonus grows with wins: with 0 wins val is 0.1 and leatherMux is 1.1, and with 2
            // wins val is 0.3 and leatherMux is 1.3; out_int is val as a whole percent for the
            // text.
            var val = .1f * (game.logicMode.leatherfaceWins + 1);
            leatherMux = 1f + val;
            int out_int = (int)(val * 100);
            game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "LEATHERFACE", 640, 540, 0, 3, 1999);
            var bonusPercentText = new System.Text.StringBuilder(out_int.ToString());
            bonusPercentText.Append("%");
            game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "CHARACTER BONUS: +" + bonusPercentText, 640, 630, 4, 3, 1999);
            game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + bonusPercentText);
        }
        // Both steps run together here; showVictimData and startDoorChopMode each turn on the
        // timer after their own delays of 2.8 and 2.0 seconds.
        var t1 = delaySystem.delay("first_videoAAX", Name, 4.5,
            () =>
            {
                showVictimData();
                startDoorChopMode();
            });
        // Start the door magna subway
        this.game.doorMode.rearScoopTimer(5, true, true, true, true);
        // Assign data
        secondsStart = game.calculateSeconds(65, game.logicMode.leatherfaceWins, 5, 35);
        // Example: one win and a speed booster of 1 need 3 chops; from here the value only changes
        // in restartDoorPhase.
        doorChopsTarget = (3 + this.game.logicMode.leatherfaceWins) - game.logicMode.modSpeedBooster;
        audioHelper.playMusicChannel("leatherface_env_m", 1f, 1f, true);
        // The ambience ramp is layered over the looping music after the 5-second intro.
        var t2 = delaySystem.delay("firstMusicRamp", Name, 5f, () =>
        {
            firstMusicRamp();
        });
        // Random.Range with int bounds excludes the upper bound, so this gives 0 or 1.
        victimGender = UnityEngine.Random.Range(0, 2);
        if (victimGender > 1)
        {
            victimGender = 1;
        }
        winStatusString = "TOTAL WINS: " + game.logicMode.leatherfaceWins;
        // Round values scale with wins plus one; with 0 wins the super value starts at and grows
        // by 1,000,000, chops start at and grow by 75,000, and victims start at 250,000 and gain
        // 75,000 per orbit.
        superValueInc = (game.logicMode.leatherfaceWins + 1) * 1000000;
        superValue = superValueInc;
        chopInc = (game.logicMode.leatherfaceWins + 1) * 75000;
        chopValue = chopInc;
        // Example: with 2 wins, 5 phase-10 chops are needed before the door lights.
        overtimeChopTarget = 3 + game.logicMode.leatherfaceWins;
        victimInc = ((game.logicMode.leatherfaceWins + 1) * 75000);
        victimValue = 250000 * (game.logicMode.leatherfaceWins + 1);
    }

    /// <summary>
    /// Rebuilds the status screens for phase 1 as two pages: the goal, mode score and record, then
    /// the multiplier, kill count and both targets.
    /// </summary>
    public void updateLeatherfaceInfoPhase1()
    {
        // ADD TO INFO SCREENS
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(
            modeScoreObject.modeName,
            winStatusString
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.first,
            "SMASH DOOR TO GET VICTIM",
            (int)displayEnums.lineThickness.Small
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.third,
            "MODE SCORE:",
            game.convertScore(modeTotalScore)
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.fourth,
            "TOP: " + game.parseCurrentPlayer(player_name, modeTopName),
            game.convertScore(modeTopScore)
        );
        game.statusmode.addInfoScreen(
            modeScoreObject.modeName,
            winStatusString
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.first,
            "WOODS VICTIM MUX",
            modeMultiplier
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.second,
            "KILL COUNT",
            killCount
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.third,
            "DOOR CHOP TARGET",
            doorChopsTarget
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.fourth,
            "OVERTIME SLICE TARGET",
            overtimeChopTarget
        );
    }

    /// <summary>
    /// Rebuilds the status screens for phase 10 as a single page with the goal, mode score and
    /// record.
    /// </summary>
    public void updateLeatherfaceInfoPhase2()
    {
        // ADD TO INFO SCREENS
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(
            modeScoreObject.modeName,
            winStatusString
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.first,
            "JACKPOTS LITE NEW VICTIM",
            2
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.third,
            "MODE SCORE:",
            game.convertScore(modeTotalScore)
        );
        game.statusmode.addInfoDetail(
            (int)displayEnums.lineItems.fourth,
            "TOP: " + game.parseCurrentPlayer(player_name, modeTopName),
            game.convertScore(modeTopScore)
        );
    }

    /// <summary>
    /// Counts down only while the timer is active, seconds counting is on and flipperAllowCounter
    /// holds, so the clock stops whenever any of them is false. Each second removed either ends the
    /// mode through checkWinCondition, once the count goes below zero, or plays the countdown sound
    /// and refreshes the timer text.
    /// </summary>
    public override void mode_tick()
    {
        if (timerActive && game.countSeconds)
        {
            if (game.flipperAllowCounter)
            {
                secondsTick++;
                if (secondsTick == 50)
                {
                    secondsTick = 0;
                    secondsCounter--;
                    if (secondsCounter < 0)
                    {
                        switch (leatherfacePhase)
                        {
                            case 1:
                                checkWinCondition();
                                break;

                            case 10:
                                checkWinCondition();
                                break;
                        }
                    }
                    else
                    {
                        switch (leatherfacePhase)
                        {
                            case 1:
                                // The countdown sound starts at 10 seconds in phase 1 and at 5 in
                                // phase 10.
                                audioHelper.countdown(secondsCounter, 10, true);
                                break;

                            case 10:
                                audioHelper.countdown(secondsCounter, 5, true);
                                break;
                        }
                        updateTimerText();
                    }
                    // Five seconds before phase 10 ends, the ambience fades out over 4 seconds.
                    if (secondsCounter == 5 && leatherfacePhase == 10)
                    {
                        audioHelper.fadeAmbienceChannelOut(4f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a new door round after the player continues from the scoop: it re-enables cash-in,
    /// raises the drop target, flips the victim and raises both targets. It then queues the door
    /// close at 0.5 s, the next round at 2.6 s and the scoop eject at 3 s.
    /// </summary>
    private void restartDoorPhase()
    {
        game.logicMode.actionCashInEnable = true;
        game.logicMode.checkComboBarPaintButtons();
        cashOutLit = false;
        game.bbqMode.targetUp();
        victimGender++;
        if (victimGender == 2)
        {
            victimGender = 0;
        }
        // Both targets grow each round but are clamped, chops at 9 and door chops at 5; a door
        // target already above 5, such as 7 after four wins, is set to 5 here.
        overtimeChopTarget++;
        if (overtimeChopTarget > 9)
        {
            overtimeChopTarget = 9;
        }
        doorChopsTarget++;
        if (doorChopsTarget > 5)
        {
            doorChopsTarget = 5;
        }
        game.display.videoSplash("leatherfaceCycleRepeat", 100, 0.0, false);
        game.display.splashTextChunky("vic20", game.TCMoffwhite, game.TCMred, 0f, 12, "A FRESH NEW VICTIM!", 640, 600, 5, 0, 1999);
        game.display.addAnimatedText(new textAnimate(game, "vic20", "chunky", 640, 600, 4, 4, "shake", "single"), "splash");
        audioHelper.speechRange("new_victim_leatherface_pursue_", 1, false, false, false);
        delaySystem.delay("door_close_sync", Name, .5, () =>
        {
            game.doorMode.changeDoor("closed");
        });
        delaySystem.delay("first_videoA", Name, 2.6,
            () =>
            {
                showVictimData();
                startDoorChopMode();
            });
        audioHelper.playMusicChannel("woodsChaseLong", 0.5f, 0.5f, true);
        delaySystem.delay("chainsawTrack", Name, 3.0, () =>
        {
            secondMusicRamp();
        });
        // Turns the auto kick back on, which chopHumanShotMade switched off when it lit continue.
        delaySystem.delay("eject_door_scoopyWWW2", Name, 3, () =>
        {
            game.doorMode.rearScoopTimer(0.1, true, false, false, false);
            game.doorMode.doorScoopAutoKick = true;
        });
    }

    /// <summary>
    /// Lays a ramp loop on the ambience channel and dips the music to the mix level; after 20
    /// seconds it fades the ambience out and brings the music back to full.
    /// </summary>
    public void firstMusicRamp()
    {
        audioHelper.playAmbienceChannel("leatherface_ramp_4", 1f, 1f, true);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1);
        delaySystem.delay("resumeLeatherfaceMusic", Name, 20, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1, 1);
        });
    }

    /// <summary>
    /// Same as firstMusicRamp, with another loop and a 19-second hold; it uses the same delay name.
    /// </summary>
    public void secondMusicRamp()
    {
        audioHelper.playAmbienceChannel("leatherface_ramp_1", 1f, 1f, true);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1);
        delaySystem.delay("resumeLeatherfaceMusic", Name, 19, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.fadeMusicChannelTo(1, 1);
        });
    }

    /// <summary>
    /// Refills the clock to the round start and drops any partly counted second.
    /// </summary>
    public void resetCounter()
    {
        secondsCounter = secondsStart;
        secondsTick = 0;
    }

    /// <summary>
    /// Sets up one door round: it shortens the round timer, enters phase 1, closes the door and
    /// repaints the arrows with this round's handlers. It also restarts the idle chainsaw at 0.2
    /// volume and shows the phase 1 info; the timer itself only starts 2 seconds later.
    /// </summary>
    public void startDoorChopMode()
    {
        secondsTick = 0;
        // Example: a start of 40 gives rounds of 35, 30, 25, 20, 15, then 15 seconds.
        secondsStart -= 5;
        if (secondsStart < 15)
        {
            secondsStart = 15;
        }
        secondsCounter = secondsStart;
        leatherfacePhase = 1;
        game.doorMode.changeDoor("closed");
        // Clears handlers on arrows 0 to 13 before this round's assignments.
        for (var i = 0; i < 14; i++)
        {
            game.arrows[i].modeHandlerOff();
            game.arrows[i].killAfterHandler = false;
        }
        // Arrows 10 and 5 only blink and have no handlers; doorAdvance12 and the drop-target event
        // recolor or turn them off as chops add up.
        game.arrows[10].modeSet(
            this,
            game.arrowColorModeActive,
            "blinking",
            (byte)2,
            false,
            false
        );
        game.arrows[5].modeSet(
            this,
            game.arrowColorModeActive,
            "blinking",
            (byte)2,
            false,
            false
        );
        // Arrows 0 and 3 raise the next victim value, with its sound panned left or right.
        game.arrows[0].modeHandler(
            game.arrowColorBuild,
            "pulsing",
            (byte)2,
            new AnonDelayedHandler(() =>
            {
                game.lightShows.chain_cw.play(2, false, null);
                buildVictimValue(0.25f);
            }),
            false
        );
        game.arrows[3].modeHandler(
            game.arrowColorBuild,
            "pulsing",
            (byte)2,
            new AnonDelayedHandler(() =>
            {
                game.lightShows.chain_ccw.play(2, false, null);
                buildVictimValue(0.75f);
            }),
            false
        );
        doorKnockEnable = true;
        // Knocks count from zero again, but doorChopsTarget keeps its value from earlier rounds.
        doorChops = 0;
        audioHelper.playMusicChannel("leatherface_env_m", 1, 1, true);
        var t1 = delaySystem.delay("first_video", Name, 2.0,
            () =>
            {
                timerActive = true;
                update_display();
            });
        // Four arrows score leatherfaceExtra: 75,000 on 9 and 11, 25,000 on 1 and 50,000 on 2,
        // each times the current slam count.
        game.arrows[9].modeHandler(
            0,
            0,
            50,
            "pulsing",
            (byte)2,
            new AnonDelayedHandler(() =>
            {
                leatherfaceExtra(75000);
            }),
            false
        );
        game.arrows[11].modeHandler(
            0,
            0,
            50,
            "pulsing",
            (byte)5,
            new AnonDelayedHandler(() =>
            {
                leatherfaceExtra(75000);
            }),
            false
        );
        game.arrows[1].modeHandler(
            0,
            0,
            50,
            "pulsing",
            (byte)5,
            new AnonDelayedHandler(() =>
            {
                leatherfaceExtra(25000);
            }),
            false
        );
        game.arrows[2].modeHandler(
            0,
            0,
            50,
            "pulsing",
            (byte)5,
            new AnonDelayedHandler(() =>
            {
                leatherfaceExtra(50000);
            }),
            false
        );
        // Idle chainsaw restarts silent and fades up to 0.2; each door chop then raises it.
        idleVolume = 0.2f;
        audioHelper.playSFX("chainsaw_idle_louder", (int)soundMixer.soundChannels.chainsawLF, true, 0f, 0.5f, 1.0f);
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawLF, idleVolume, 1f);
        rgbMode.runShow((int)rgbShows.chainsaw_lf_slow, true, false, true, true, true);
        rgbMode.setFade("speakers", 2, true, game.kitRed, game.kitOff);
        game.doorMode.leatherfaceFindHome();
        game.logicMode.backglassPulse(2);
        game.logicMode.setModeColor(game.arrowDarkBlue, false);
        game.logicMode.apronGI(true);
        lights.apronFadeTo(game.arrowDarkBlue, 1.5f);
        lights.deadbarFadeTo(game.arrowBlue, 2.0f);
        updateLeatherfaceInfoPhase1();
    }

    /// <summary>
    /// Handles a chop that doesn't finish the door. Callers raise doorChops first, so the count
    /// already includes this chop. It scores victimValue, raises the chainsaw volume, picks the
    /// chop video, blocks knocks for 1.5 seconds and, when one chop remains, lights the final-chop
    /// lamps.
    /// </summary>
    public void doorAdvance12(bool doMagnet = true)
    {
        game.lightShows.redSlashes.Shuffle();
        game.lightShows.redSlashes[0].play(2, false, null);
        // Volume steps 0.2, 0.4, 0.6 and then stays at 0.6.
        idleVolume += .2f;
        if (idleVolume > 0.6f)
        {
            idleVolume = 0.6f;
        }
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawLF, idleVolume, 1f);
        var splashString = new System.Text.StringBuilder("leatherfaceChop");
        // Example with a target of 3: chop 1 plays leatherfaceChop1, chop 2 plays
        // leatherfaceChopFinal and turns off arrow 5, and the third knock goes to doorCatch
        // instead.
        if (doorChops == doorChopsTarget - 1)
        {
            game.arrows[5].modeOff();
            splashString.Append("Final");
        }
        else
        {
            // Video names stop at 5, so any larger count reuses leatherfaceChop5.
            int chopAmount = doorChops;
            if (chopAmount > 5)
            {
                chopAmount = 5;
            }
            splashString.Append(chopAmount);
        }
        game.display.videoSplash(splashString.ToString(), 100, 0.0, false);
        audioHelper.playSFX("doorChop" + doorChopSound, -1, false, 1.0f, 0.5f, 1.0f);
        addModeScore(victimValue, .3, true);
        // With countdown voices on, the taunt only plays above 10 seconds, the same point at which
        // phase 1's countdown starts in mode_tick.
        if (game.countdownVoiceEnable)
        {
            if (secondsCounter > 10)
            {
                delaySystem.delay("doorHitch", Name, .75,
                () =>
                {
                    audioHelper.speechRange("lf_hitch_", 6, false, false, false);
                });
            }
        }
        else
        {
            delaySystem.delay("doorHitch", Name, .75,
            () =>
            {
                audioHelper.speechRange("lf_hitch_", 6, false, false, false);
            });
        }
        doorChopSound++;
        if (doorChopSound > 3)
        {
            doorChopSound = 1;
        }
        // Knocks are ignored until slingbladeB re-enables them 1.5 seconds later.
        doorKnockEnable = false;
        // The magnet is set to hold at 700 and then pulsed; both calls in this class use the
        // default of true.
        if (doMagnet)
        {
            coilControl.coils["magnet"].configureCoilHold(700, coilControl.magnetHoldDuty);
            coilControl.coils["magnet"].pulse(-1);
        }
        var t1 = delaySystem.delay("slingbladeA", Name, 0.9,
            () =>
            {
                game.doorMode.magnaSlingSimple();
                updateTimerText();
            });
        var t2 = delaySystem.delay("slingbladeB", Name, 1.5,
            () =>
            {
                doorKnockEnable = true;
            });
        var t5 = delaySystem.delay("update_lcd_display", Name, 0.75,
           () =>
           {
               update_display();
           });
        pinAPI.led_disable("door_kill_square", 1, true);
        if (doorChops == doorChopsTarget - 1)
        {
            // On the final chop the kill square blinks and arrow 10 takes the jackpot color;
            // otherwise arrow 10 keeps the mode color.
            pinAPI.blinkLight("door_kill_square", 255, 0, 0, 4, 1, true);
            game.arrows[10].modeSet(
                this,
                game.arrowColorJackpot,
                "blinking",
                (byte)2,
                false,
                false
            );
        }
        else
        {
            game.arrows[10].modeSet(
                this,
                game.arrowColorModeActive,
                "blinking",
                (byte)2,
                false,
                false
            );
        }
        game.doorMode.doorPartialOpen(0.5);
        // Random.Range(0, 10) gives 0 to 9, so the direction flag is true for 6 to 9, four chances
        // in ten.
        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
        rgbMode.setFlash("topper", (int)rgbMode.flashPriority.high, 30, game.kitWhite);
        rgbMode.setFlash("speakers", (int)rgbMode.flashPriority.medium, 30, game.kitOrange);
        lights.apronBlink(game.arrowLightRed, 1);
        lights.deadbarBlink(game.arrowRed, 0.8);
    }

    /// <summary>
    /// After a spin, queues four sentry positions and starts the sweep: 140 to 220 with 25 in phase
    /// 1, and the wider 90 to 270 with 10 in phase 10; other phases queue nothing.
    /// </summary>
    public bool evt_leatherface_spin_done()
    {
        switch (leatherfacePhase)
        {
            case 1:
                { 
                game.doorMode.leatherfaceSentryAddPos(220);
                game.doorMode.leatherfaceSentryAddPos(180);
                game.doorMode.leatherfaceSentryAddPos(140);
                game.doorMode.leatherfaceSentryAddPos(180);
                game.doorMode.leatherfaceSentryStart(25);
                break;
                }

            case 10:
                {
                game.doorMode.leatherfaceSentryAddPos(270);
                game.doorMode.leatherfaceSentryAddPos(180);
                game.doorMode.leatherfaceSentryAddPos(90);
                game.doorMode.leatherfaceSentryAddPos(180);
                game.doorMode.leatherfaceSentryStart(10);
                break;
                }
        }
        return true;
    }

    /// <summary>
    /// Finishes a door round with a kill. It scores a kill bonus plus a speed bonus from the
    /// seconds left, stops the timer and plays a kill video chosen by victim and violence setting.
    /// The length of that video then times startHumanChopMode, the display update and the end of
    /// victimKillPhase.
    /// </summary>
    public void doorCatch()
    {
        game.display.Text("LF Door Catch");
        // The door-sling hold time from the settings sets both when the door opens and when it
        // closes again.
        double val = game.gameplay_settings.door_sling_hold_time.value;
        pinAPI.blinkLight("door_kill_square", 255, 0, 0, 1, 1, true);
        audioHelper.stopMusic(2);
        audioHelper.stopAmbience(1);
        killCount++;
        doorsRuined++;
        int superHouseBonus = game.logicMode.modSuperChainsaw * 500000;
        // Example: the second kill with modSuperChainsaw of 1 gives 2 × 500,000 + 500,000 =
        // 1,500,000, before the multipliers in addModeScore.
        int killBonus = (500000 * killCount) + (superHouseBonus);
        leatherfaceKillTotal += killBonus;
        // The door opens one second before the hold time ends; hold times under 1.1 seconds open
        // it at once.
        double delayVar = val - 1.0;
        if (delayVar < .1)
        {
            game.doorMode.changeDoor("open");
        }
        else
        {
            delaySystem.delay("openDoorIn", Name, delayVar,
              () =>
              {
                  game.doorMode.changeDoor("open");
              });
        }
        audioHelper.playSFX("doorChop" + doorChopSound, -1, false, 1.0f, 0.5f, 1.0f);
        var t1 = delaySystem.delay("damnDoor", Name, 1.5,
          () =>
          {
              audioHelper.playVoice("look_what_your_brother_did_to_the_door", false, false);
          });
        doorChopSound++;
        if (doorChopSound > 3)
        {
            doorChopSound = 1;
        }
        // The video and the sound both use leatherfaceKill followed by the victim digit and the
        // violence text.
        var killVideo = new StringBuilder("leatherfaceKill");
        killVideo.Append(victimGender);
        killVideo.Append(game.logicMode.violence);
        game.display.videoSplash(killVideo.ToString(), 100, 0.0, false);
        game.display.splashTextChunky("killValueX", game.TCMyellow, game.TCMblack, 0f, 6, "LEATHERFACE KILLS BOOST COOK VALUE", 640, 80, 0, 0, 1999);
        if (superHouseBonus > 0)
        {
            var sbBonus = new System.Text.StringBuilder("SUPER CHAINSAW BONUS: ");
            sbBonus.Append(game.convertScore(superHouseBonus));
            game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0f, 8, sbBonus.ToString(), 640, 80, 0, 0, 1999);
        }
        game.display.splashTextChunky("killValueA", game.TCMred, game.TCMblack, 0f, 10, "KILL TOTAL", 640, 450, 0, 0, 1999);
        game.display.splashTextChunky("killValueB", game.TCMred, game.TCMblack, 0f, 16, game.convertScore(leatherfaceKillTotal), 640, 600, 2, 0, 1999);
        audioHelper.playSFX(killVideo.ToString(), -1, false, 1.0f, 0.5f, 1.0f);
        doorKnockEnable = false;
        var videoBridge = victimGender;
        // Kill lengths in seconds: indexes 0 and 1 are victims for non-GORY settings, and GORY
        // adds 2 to reach 2 and 3.
        double[] killVideoTimings = { 5.6, 4.3, 6.7, 7.0 };
        if (game.logicMode.violence == "GORY")
        {
            videoBridge += 2;
        }
        // killCount has already been raised, so a first kill with 20 seconds left earns 20 × 2 ×
        // 5,000 = 200,000; this must be read before resetCounter below refills secondsCounter.
        int speedBonus = secondsCounter * ((killCount + 1) * 5000);
        leatherfaceSpeedBonus += speedBonus;
        addModeScore(killBonus + speedBonus, .3, true);
        // The timer stops for the kill animation, and startHumanChopMode restarts it.
        timerActive = false;
        victimKillPhase = true;
        resetCounter();
        // Auto kick is turned off here and turned back on by the delayed eject in
        // evt_mode_door_scoop.
        game.doorMode.doorScoopAutoKick = false;

        game.doorMode.magnaDoorSling();
        delaySystem.delay("slingblade", Name, 2.8, () =>
        {
            pinAPI.led_disable("door_kill_square", 1, true);
            game.display.clearArrowsLCD();
        });
        var t2 = val + 1;
        delaySystem.delay("magnaSUCKS", Name, t2,
              () =>
              {
                  game.doorMode.changeDoor("close", false);
                  doorKnockEnable = true;
              });
        // Example: a GORY kill of victim 1 uses 7.0 seconds, so the chop phase starts at 6.0, the
        // display updates at 7.0, victimKillPhase clears at 8.0 and ejectDelay is 3.5.
        delaySystem.delay("first_videoASSSSS", Name, killVideoTimings[videoBridge] - 1.0,
              () =>
              {
                  startHumanChopMode();
              });
        delaySystem.delay("first_videoBAAS", Name, killVideoTimings[videoBridge],
              () =>
              {
                  update_display();
              });
        delaySystem.delay("eject_door_scoopyBAAA", Name, killVideoTimings[videoBridge] + 1.0,
              () =>
              {
                  victimKillPhase = false;
              });
        ejectDelay = killVideoTimings[videoBridge] - 3.5;
        game.doorMode.leatherfaceSpin(2, UnityEngine.Random.Range(0, 10) > 5);
        rgbMode.sendCommand("topper", "killall");
        rgbMode.sendCommand("speakers", "killall");
        rgbMode.setFade("topper", 3, false, game.kitOff, game.kitRed);
        rgbMode.setFade("speakers", 3, false, game.kitOff, game.kitRed);
        lights.deadbarFadeTo(game.arrowOff, 2.2);
        game.logicMode.apronFadeOut(2);
    }

    /// <summary>
    /// Enters phase 10. It restarts the timer from the current secondsStart and clears arrows 0 to
    /// 22, then puts the chop handler on the nine shotLoc arrows. It also turns on the grinder,
    /// resets the chop count and moves the idle chainsaw sound to the human channel.
    /// </summary>
    public void startHumanChopMode()
    {
        audioHelper.fadeAmbienceChannelOut(1f);
        audioHelper.playMusicChannel("leatherface_ramp_3", 0.0f, 1.0f, true);
        leatherfacePhase = 10;
        secondsCounter = secondsStart;
        secondsTick = 0;
        timerActive = true;
        for (var i = 0; i < 23; i++)
        {
            game.arrows[i].modeHandlerOff();
        }
        // 0 1 5 8 9 11 12 2 3
        for (var i = 0; i < 9; i++)
        {
            // Each arrow gets its loop index as the last argument, and its handler passes p0 on to
            // chopHumanShotMade.
            game.arrows[shotLoc[i]].modeHandler(
                game.arrowColorJackpot,
                "blinking",
                (byte)2,
                new arrowHandler((int p0, int p1, int p2) => { chopHumanShotMade(p0); }),
                true,
                i
            );
        }
        game.logicMode.grinderEnable(20, true, true, false, game.arrowColorJackpot);
        game.arrows[10].modeHandlerOff();
        overtimeChops = 0;
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawLF, 0.0f, 1.0f);
        audioHelper.playSFX("chainsaw_idle_louder", (int)soundMixer.soundChannels.chainsawHuman, true, 0f, 0.5f, 1.0f);
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawHuman, 0.6f, 1.0f);
        resumeLFcabChop();
        game.logicMode.backglassPulse(1);
        game.logicMode.apronGI(true);
    }

    /// <summary>
    /// Scores one phase-10 chop: the current chopValue, doubled when whichShot is 1, after which
    /// chopValue rises by chopInc. The chop that makes overtimeChops equal the target lights
    /// continue and cash out, opens the door and takes the action button away from cash-in.
    /// </summary>
    public void chopHumanShotMade(int whichShot)
    {
        rgbMode.runShow((int)rgbShows.chainsaw_lf_fast, false, true, true, true, true);
        rgbMode.setFlash("speakers", (int)rgbMode.flashPriority.low, 30, game.kitWhite);
        delaySystem.delay("resumeLFcabChop", Name, 1.25, () =>
        {
            resumeLFcabChop();
        });
        audioHelper.playSFX("jackpot_SFX", -1, false, 1.0f, 0.5f, 1.0f);
        game.slingmode.jackpotSpeech(false, 0.5f);
        delaySystem.delay("delayScreamLF", Name, 0.25f, () =>
        {
            delayScream();
        });
        game.logicMode.apronFlash(1);
        game.display.videoSplash("leatherfaceChopHuman", 100, 0.0, false);
        lights.startChainsaw(6, true);
        game.knockershakermode.chainsawChop();
        game.logicMode.backglassBlink(1.0f);
        int value = chopValue;
        if (whichShot == 1)
        {
            game.display.splashTextChunky("totalPeepsGRIND", game.TCMyellow, game.TCMblack, 0f, 8, "2X GRINDER BONUS", 640, 80, 1, 0, 1999);
            value *= 2;
        }
        game.toggleRot();
        game.display.splashTextChunky("totalPeepsA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 14, "VICTIM CHOPPED!", 640, 275, 0, 0, 1999);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsA", "chunky", 640, 275, 20, 100, "zoom", "single"), "splash").setScaleTime(.2f, true);
        game.display.splashTextChunky("totalPeepsB", game.TCMoffwhite, game.TCMred, game.rotationToggle, 16, game.convertScore(value), 640, 440, 4, 0, 1999);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsB", "chunky", 640, 440, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(.3f, true);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsB", "chunky", 640, 440, 5, 5, "shake", "chainEnd"), "splash");
        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
        // continueLit is checked before this chop is counted, so the chop that lights it adds
        // nothing to super; with a target of 3 and 0 wins, chops 4, 5 and later each add
        // 1,000,000.
        if (continueLit) {
            superValue += superValueInc;
            var padding = new System.Text.StringBuilder("SUPER VALUE NOW ");
            padding.Append(game.convertScore(superValue));
            game.display.splashTextChunky("totalPeepsC", game.TCMmagenta, game.TCMblack, 0f, 8, padding.ToString(), 640, 640, 0, 0, 1999);
        }
        overtimeChops++;
        // Equality fires once per round, because overtimeChops only resets in startHumanChopMode.
        if (overtimeChops == overtimeChopTarget)
        {
            game.doorMode.doorScoopAutoKick = false;
            continueLit = true;
            cashOutLit = true;
            game.doorMode.changeDoor("open");
            // Disabling cash-in frees the action button for the cash out in
            // sw_actionButton_active; restartDoorPhase and endLeatherfaceMode turn it back on.
            game.logicMode.actionCashInEnable = false;
            game.logicMode.checkComboBarPaintButtons();
            rgbMode.setFade("buttons", 25, true, game.TCMmagenta, game.TCMoffwhite);
            game.arrows[10].modeSet(
                this,
                game.arrowColorModeActive,
                "blinking",
                1,
                false,
                false
            );
        }
        addModeScore(value, 0.3, true);
        // The raise comes after scoring, and the chop total then gains the raised value: with 0
        // wins the first chop scores 75,000 and adds 150,000 to leatherfaceChopValue.
        chopValue += chopInc;
        leatherfaceChopValue += chopValue;
        if (whichSlice == 0)
        {
            whichSlice = 1;
            game.lightShows.slice_left.play(2, false, null);
        }
        else
        {
            whichSlice = 0;
            game.lightShows.slice_right.play(2, false, null);
        }
        delaySystem.delay("update_BG", Name, 0.5, () =>
        {
            update_display();
        });
    }

    /// <summary>
    /// Restores the slow chainsaw show and speaker fade; chopHumanShotMade calls it 1.25 seconds
    /// after starting each fast show.
    /// </summary>
    public void resumeLFcabChop()
    {
        rgbMode.runShow((int)rgbShows.chainsaw_lf_slow, true, false, true, true, true);
        rgbMode.setFade("speakers", 30, true, game.kitRed, game.kitOff);
    }
    /// <summary>
    /// Victim 0 uses the male kill sound and victim 1 the female one.
    /// </summary>
    public void delayScream()
    {
        if (victimGender == 0)
        {
            game.slingmode.killSoundMale();
        }
        else
        {
            game.slingmode.killSoundFemale();
        }
    }

    /// <summary>
    /// Shows the round number and the multiplier; after 2.8 seconds it shows the record slice and
    /// starts the timer and the display.
    /// </summary>
    public void showVictimData()
    {
        game.display.videoSplash("leatherfaceStats", 100, 0.0, false);
        // Rounds are numbered by kills so far plus one.
        int round = killCount + 1;
        game.display.splashTextChunky("lf_mode0", game.TCMoffwhite, game.TCMred, 0f, 10, "LEATHERFACE", 640, 125, 0, 0.0, 1999.0);
        var output = new StringBuilder("ROUND ");
        output.Append(round);
        game.display.splashTextChunky("lf_modeA", game.TCMoffwhite, game.TCMred, 0f, 14, output.ToString(), 640, 250, 4, 0.0, 1999.0);
        var output2 = new StringBuilder(modeMultiplier.ToString());
        output2.Append("X MODE MULTIPLIER");
        game.display.splashTextChunky("lf_modeB", game.TCMoffwhite, game.TCMred, 0f, 8, output2.ToString(), 640, 500, 0, 0, 1999);
        game.display.splashTextChunky("lf_modeC", game.TCMoffwhite, game.TCMred, 0f, 10, "FROM WOODS CHASE", 640, 600, 0, 0, 1999);
        var t1 = delaySystem.delay("first_video", Name, 2.8,
              () =>
              {
                  game.combomode.showTopModeScoreSlice(
                      modeScoreObject.modeName,
                      modeTopName,
                      modeTopScore
                  );
                  timerActive = true;
                  update_display();
              });
    }

    /// <summary>
    /// Example with 0 wins: 250,000 becomes 325,000, which every later door chop scores.
    /// </summary>
    public void buildVictimValue(float pan = 0.5f)
    {
        rgbMode.setFlash("speakers", (int)rgbMode.flashPriority.high, 30, game.kitYellow);
        audioHelper.playSFX("jackpot_build_SFX", -1, false, 1.0f, 0.5f, 1.0f);
        game.display.videoSplash("leatherfaceBuild", 100, 0.0, false);
        victimValue += victimInc;
        game.display.splashTextChunky("totalPeepsX1", game.TCMoffwhite, game.TCMblack, 0f, 11, "NEXT VICTIM VALUE", 640, 450, 0, 0, 1999);
        game.display.addAnimatedText(new textAnimate(game, "totalPeepsX1", "chunky", 640, 450, 4, 4, "shake", "single"), "splash");
        game.display.splashTextChunky("totalPeepsX2", game.TCMyellow, game.TCMblack, 0f, 13, game.convertScore(victimValue), 640, 590, 2, 0, 1999);
    }

    /// <summary>
    /// Example: repeated 75,000 hits score 75,000, 150,000 and so on, then 450,000 each from the
    /// sixth on; slamCount is shared by all four arrows and never resets within the mode.
    /// </summary>
    public void leatherfaceExtra(int value)
    {
        var slamSound = new System.Text.StringBuilder("leatherfaceSlam");
        slamSound.Append(slamCount);
        audioHelper.playSFX(slamSound.ToString(), -1, false, 1.0f, 0.5f, 1.0f);
        addModeScore(value * slamCount, 0, true);
        slamCount++;
        if (slamCount > 6)
        {
            slamCount = 6;
        }
    }

    /// <summary>
    /// Counts a knock as a chop only in phase 1 and while knocks are enabled; the knock that
    /// reaches the target goes to doorCatch, and the others go to doorAdvance12.
    /// </summary>
    public bool evt_doorKnocked()
    {
        if (!doorKnockEnable)
        {
            return true;
        }
        if (leatherfacePhase == 1)
        {
            doorChops++;
            game.display.Text("Door chops: " + doorChops + " Target: " + doorChopsTarget);
            if (doorChops == doorChopsTarget)
            {
                pinAPI.led_disable("door_kill_square", 1, true);
                doorCatch();
            }
            else
            {
                doorAdvance12();
            }
        }
        return true;
    }

    /// <summary>
    /// Drop-target hits count as chops in phase 1 but never as the last one: with one chop left
    /// they are ignored, so only a door knock can trigger doorCatch.
    /// </summary>
    public bool evt_drop_target_dropped()
    {
        if (leatherfacePhase != 1)
        {
            return true;
        }
        if (doorChops == doorChopsTarget - 1)
        {
            return true;
        }
        // Add up to the door, call the bbq target up
        doorChops++;
        doorAdvance12();
        game.arrows[5].modeSet(
            this,
            game.arrowColorModeActive,
            "blinking",
            (byte)2,
            false,
            false
        );
        // Raises the drop target again half a second later so it can be hit once more.
        delaySystem.delay("targetUp_LF", Name, 0.5, () =>
        {
            game.bbqMode.targetUp();
        });
        return true;
    }

    /// <summary>
    /// During a kill, the scoop schedules the eject after ejectDelay and ends victimKillPhase. Once
    /// continue is lit, it starts a new door round. In any other state it does nothing.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        if (victimKillPhase)
        {
            victimKillPhase = false;
            delaySystem.delay("eject_door_scoopyWWW", Name, ejectDelay,
              () =>
              {
                  game.doorMode.rearScoopTimer(0.1, true, false, false, false);
                  game.doorMode.doorScoopAutoKick = true;
              });
            return true;
        }
        if (continueLit) {
            cashOutLit = false;
            continueLit = false;
            restartDoorPhase();
            return true;
        }
        return true;
    }

    /// <summary>
    /// Cash out needs cashOutLit, which is set only in phase 10 after a kill. The checkWinCondition
    /// queued here therefore finds killCount above zero and, unless the game is tilted, ends the
    /// mode as won.
    /// </summary>
    public bool sw_actionButton_active()
    {
        if (!modestarted || !game.gameStarted || game.machinemode.gameEnded)
        {
            return true;
        }
        if (!cashOutLit)
        {
            return true;
        }
        // Cleared first, so a second press finds it false and pays nothing.
        cashOutLit = false;
        game.display.videoSplash("leatherfaceCashOut", 100, 0.0, false);
        audioHelper.playSFX("combo_cashIn", -1, false, 1.0f, 0.5f, 1.0f);
        game.toggleRot();
        game.display.splashTextChunky("cashA", game.TCMoffwhite, game.TCMred, game.rotationToggle, 12, "CASH OUT VALUE", 640, 225, 0, 0, 1999);
        game.display.splashTextChunky("cashB", game.TCMmagenta, game.TCMblack, game.rotationToggle, 16, game.convertScore(superValue), 640, 425, 2, 0, 1999);
        addModeScore(superValue, 0.3, true);
        cashOutCollected = true;
        coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);
        var t1 = delaySystem.delay("endModeLF", Name, 2.7,
              () =>
              {
                  checkWinCondition();
              });
        return true;
    }

    /// <summary>
    /// Records the win, takes the mode out of the lit starts and lets wizard modes check their
    /// conditions.
    /// </summary>
    public void setWinState()
    {
        game.logicMode.leatherfaceWins++;
        game.logicMode.leatherfaceEnable = false;
        game.logicMode.leatherfaceProgress = 0;
        game.doorMode.removeModeStart("subD_leatherface");
        game.logicMode.checkForWizardModes();
    }

    /// <summary>
    /// Leaves the mode enabled for another try, with its progress set to 99.
    /// </summary>
    public void setRestartState()
    {
        game.logicMode.leatherfaceEnable = true;
        game.logicMode.leatherfaceProgress = 99;
    }

    /// <summary>
    /// The super total is listed only if it was cashed out; the other totals are always listed.
    /// </summary>
    public void sendModeTotals(string modeStatus)
    {
        game.showTotalsMode.addModeTotal("LEATHERFACE", "KILL TOTAL", game.convertScore(leatherfaceKillTotal), modeStatus);
        game.showTotalsMode.addModeTotal("LEATHERFACE", "SPEED BONUSES", game.convertScore(leatherfaceSpeedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("LEATHERFACE", "CHOP TOTAL", game.convertScore(leatherfaceChopValue), modeStatus);
        if (cashOutCollected)
        {
            game.showTotalsMode.addModeTotal("LEATHERFACE", "SUPER TOTAL", game.convertScore(superValue), modeStatus);
        }
       
        game.showTotalsMode.addModeTotal("LEATHERFACE", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Shuts the mode down. It saves a new record if one was set, restores cash-in, the grinder,
    /// the arrows, the door auto kick and selection, fades both chainsaw channels, cancels the
    /// delays queued under Name and adds the mode to the terminate list.
    /// </summary>
    public bool
    endLeatherfaceMode()
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(
                modeScoreObject,
                game.getCurrentPlayerIndex(),
                player_name,
                modeTotalScore
            );
        }
        if (doorsRuined > 0)
        {
            audioHelper.playVoice("ruined_door", false, false);
        }
        game.logicMode.actionCashInEnable = true;
        game.logicMode.checkComboBarPaintButtons();
        game.logicMode.grinderDisable(true);
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawHuman, 0, 0.5f);
        audioHelper.fadeSFXChannelTo((int)soundMixer.soundChannels.chainsawLF, 0, 0.5f);
        game.logicMode.backglass(true);
        // Cancelling here keeps pending steps, such as startHumanChopMode or the next door round,
        // from running after the mode ends.
        delaySystem.cancel_delayed_mode(Name);
        for (var i = 0; i < 9; i++)
        {
            game.arrows[shotLoc[i]].modeHandlerOff();
        }
        game.arrows[10].modeHandlerOff();
        pinAPI.led_disable("door_kill_square", 1, true);
        game.doorMode.doorScoopAutoKick = true;
        game.logicMode.unpauseSelection();
        // Ending music and the ending LCD state only play when progressEnable returns true and the
        // game isn't tilted.
        if (game.logicMode.progressEnable() && !game.tiltmode.tilted)
        {
            audioHelper.fadeAmbienceChannelOut(1f);
            audioHelper.playMusicChannel("leatherface_ramp_2", 0.25f, 1.0f, false);
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }
        game.logicMode.update_lamps();
        modestarted = false;
        game.addToTerminateList(Name, this);
        return true;
    }

    /// <summary>
    /// A mode counts as won when the game isn't tilted and at least one kill was made. The win path
    /// has side effects: it adds killCount to leatherfaceKills and unlocks follow-up modes, so
    /// checkWinCondition and evt_ball_ending each call it once.
    /// </summary>
    public bool modeWasWon() {
        if (game.tiltmode.tilted) {
            return false;
        }
        bool result = false;
        if (killCount > 0)
        {
            result = true;
            game.basegamemode.setModeJustCompleted("LEATHERFACE");
            game.logicMode.leatherfaceKills += killCount;
            if (!game.logicMode.familyEnable)
            {
                game.logicMode.familyEnable = true;
                game.showTotalsMode.addNextLit("THE FAMILY", "family_thumb", "familyModeReady");
            }
            // The Franklin and dinner starts are only added if those other modes have wins, and
            // addNextLit only runs when addModeStart returns true.
            if (game.logicMode.woodsChaseWins > 0)
            {
                if (game.doorMode.addModeStart("subV_franklin"))
                {
                    game.showTotalsMode.addNextLit("FRANKLIN", "franklin_thumb", "franklinModeStartPrompt");
                }
            }
            if (game.logicMode.theCookWins > 0)
            {
                if (game.doorMode.addModeStart("subI_dinner"))
                {
                    game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
                }
            }
            game.logicMode.modeCompletedCheck(true);
        }
        return result;
    }

    /// <summary>
    /// Ends the mode when the timer runs out, after a cash out or on a tilt. A win records it and
    /// shows the totals; a loss leaves the mode ready at progress 99 and shows totals unless the
    /// game is tilted.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endLeatherfaceMode();
        }
        else
        {
            setRestartState();
            if (!game.tiltmode.tilted)
            {
                sendModeTotals("GET MORE KILLS");
                game.showTotalsMode.runModeTotals(false);
            }
            endLeatherfaceMode();
        }
    }

    /// <summary>
    /// Same outcome as checkWinCondition at ball end, but the totals are sent without
    /// runModeTotals, and on a win setWinState comes after sendModeTotals.
    /// </summary>
    public bool evt_ball_ending()
    {
        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState();
            sendModeTotals("GET MORE KILLS");
        }
        endLeatherfaceMode();
        return true;
    }

    /// <summary>
    /// The magnet is released first; if tilted is already set, modeWasWon returns false and the
    /// restart path runs.
    /// </summary>
    public bool evt_tilt()
    {
        coilControl.coils["magnet"].disable();
        checkWinCondition();
        return true;
    }

    public bool evt_player_added()
    {
        var t1 = delaySystem.delay("switchVideoPlayerAdd", Name, .75,
            () =>
            {
                update_display();
            });
        return true;
    }

    /// <summary>
    /// isNew true creates the combo_progress text; false only rewrites the existing one.
    /// </summary>
    public void updateChopProgressText(bool isNew)
    {
        var message = new System.Text.StringBuilder("DOOR CHOPS ");
        message.Append(doorChops);
        message.Append("/");
        message.Append(doorChopsTarget);
        if (isNew == true)
        {
            game.display.baseTextChunky("combo_progress", game.TCMyellow, game.TCMred, -10, 0f, 16, message.ToString(), 640, 275, 0, "TCM_1", "center");
        }
        else
        {
            game.display.update_chunky_text("combo_progress", message.ToString());
        }
    }
    /// <summary>
    /// Rewrites the timer_left and timer_right texts that the dis_ pages create.
    /// </summary>
    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }
    /// <summary>
    /// Phase-1 display page pointing at the door, with chop progress; all three phase-1 pages
    /// repeat the timers and the speed-boost banner.
    /// </summary>
    public bool dis_leatherface_phase_1_A()
    {
        if (game.logicMode.modSpeedBooster > 0)
        {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 6, "SPEED BOOST ACTIVE", 640, 80, 2, "TCM_1", "center");
        }
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 100, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1180, 80, 0, "TCM_1", "center");
        game.display.arrowLCD("whiteArrow", 640, 225, 0f, 4, 0, 100f, "blackArrow");
        game.display.baseTextChunky("text_1A", game.TCMoffwhite, game.TCMred, -10, 0f, 9, "SMASH DOOR", 640, 375, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "text_1A", "chunky", 640, 375, 4, 4, "shake", "single"), "base");
        var padding = new StringBuilder("DOOR PROGRESS ");
        padding.Append(doorChops);
        padding.Append("/");
        padding.Append(doorChopsTarget);
        game.display.baseTextChunky("text_2A", game.TCMoffwhite, game.TCMred, -10, 0f, 8, padding.ToString(), 640, 475, 0, "TCM_1", "center");
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Phase-1 page pointing at both orbits and showing the value the next door chop will score.
    /// </summary>
    public bool dis_leatherface_phase_1_B()
    {
        if (game.logicMode.modSpeedBooster > 0)
        {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 6, "SPEED BOOST ACTIVE", 640, 80, 2, "TCM_1", "center");
        }
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 100, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1180, 80, 0, "TCM_1", "center");
        game.display.arrowLCD("yellowArrow", 75, 425, 10f, 4, 0, 100f, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1205, 425, -10f, 4, 0, 100f, "blackArrow");
        game.display.baseTextChunky("text_1B", game.TCMyellow, game.TCMred, -10, 0f, 8, "ORBITS BUILD VALUE", 640, 375, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "text_1B", "chunky", 640, 375, 630, 650, "hori", "single"), "base");
        var padding = new StringBuilder("NEXT SMASH: ");
        padding.Append(game.convertScore(victimValue));
        game.display.baseTextChunky("text_2B", game.TCMoffwhite, game.TCMred, -10, 0f, 8, padding.ToString(), 640, 475, 0, "TCM_1", "center");
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Phase-1 page for the drop target; update_display leaves it out when one chop remains.
    /// </summary>
    public bool dis_leatherface_phase_1_C()
    {
        if (game.logicMode.modSpeedBooster > 0)
        {
            game.display.baseTextChunky("LF_speed_boost", game.TCMyellow, game.TCMblack, -10, 0f, 6, "SPEED BOOST ACTIVE", 640, 80, 2, "TCM_1", "center");
        }
        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 100, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1180, 80, 0, "TCM_1", "center");
        game.display.arrowLCD("whiteArrow", 100, 375, 90f, 4, 0, 100f, "blackArrow");
        game.display.baseTextChunky("text_1C", game.TCMoffwhite, game.TCMred, -10, 0f, 9, "SMASH DROP TARGET", 640, 375, 0, "TCM_1", "center");
        game.display.addAnimatedText(new textAnimate(game, "text_1C", "chunky", 640, 375, 4, 4, "shake", "single"), "base");
        var padding = new StringBuilder("DOOR PROGRESS ");
        padding.Append(doorChops);
        padding.Append("/");
        padding.Append(doorChopsTarget);
        game.display.baseTextChunky("text_2C", game.TCMoffwhite, game.TCMred, -10, 0f, 8, padding.ToString(), 640, 475, 0, "TCM_1", "center");
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// cashTarget is the number of chops still needed to light the door; example: a target of 4
    /// after one chop shows 3 MORE TO LITE DOOR, and at 0 or below the page switches to the
    /// continue and super prompts.
    /// </summary>
    public bool dis_leatherface_phase_2_A()
    {
        int cashTarget = (overtimeChopTarget - overtimeChops);
        if (cashTarget < 1)
        {
            game.display.baseTextChunky("text_0", game.TCMoffwhite, game.TCMblack, -10, 0f, 7, "SHOOT DOOR TO CONTINUE", 640, 80, 4, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_0", "chunky", 640, 80, 4, 4, "shake", "single"), "base");
            game.display.arrowLCD("redArrow", 75, 425, 10f, 4, 0, 100f, "blackArrow");
            game.display.arrowLCD("redArrow", 1205, 425, -10f, 4, 0, 100f, "blackArrow");
            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0f, 8, "RED ARROWS BUILD SUPER", 640, 370, 4, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");
            var text2 = new StringBuilder("NEXT SUPER ");
            text2.Append(game.convertScore(superValue));
            game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0f, 8, text2.ToString(), 640, 470, 0, "TCM_1", "center");
        }
        else
        {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0f, 8, cashTarget + " MORE TO LITE DOOR", 640, 80, 0, "TCM_1", "center");
            game.display.arrowLCD("redArrow", 75, 425, 10f, 6, 0, 100f, "blackArrow");
            game.display.arrowLCD("redArrow", 1205, 425, -10f, 6, 0, 100f, "blackArrow");
            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0f, 8, "RED ARROWS CHOP MEAT", 640, 370, 6, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");
            var padding = new StringBuilder("NEXT SLICE: ");
            padding.Append(game.convertScore(chopValue));
            game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0f, 8, padding.ToString(), 640, 470, 0, "TCM_1", "center");
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 120, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1160, 80, 0, "TCM_1", "center");
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Same logic as page A, except that once the door is lit it prompts the action-button cash
    /// out.
    /// </summary>
    public bool dis_leatherface_phase_2_B()
    {

        int cashTarget = (overtimeChopTarget - overtimeChops);
        if (cashTarget < 1)
        {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0f, 7, "ACTION TO CASH OUT SUPER", 640, 80, 4, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_0", "chunky", 640, 80, 4, 4, "shake", "single"), "base");
            game.display.arrowLCD("redArrow", 75, 425, 10f, 4, 0, 100f, "blackArrow");
            game.display.arrowLCD("redArrow", 1205, 425, -10f, 4, 0, 100f, "blackArrow");
            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0f, 8, "RED ARROWS BUILD SUPER", 640, 370, 4, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");
            var text2 = new StringBuilder("NEXT SUPER ");
            text2.Append(game.convertScore(superValue));
            game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0f, 8, text2.ToString(), 640, 470, 0, "TCM_1", "center");
        }
        else
        {
            game.display.baseTextChunky("text_0", game.TCMmagenta, game.TCMblack, -10, 0f, 8, cashTarget + " MORE TO LITE DOOR", 640, 80, 0, "TCM_1", "center");
            game.display.arrowLCD("redArrow", 75, 425, 10f, 6, 0, 100f, "blackArrow");
            game.display.arrowLCD("redArrow", 1205, 425, -10f, 6, 0, 100f, "blackArrow");
            game.display.baseTextChunky("text_1", game.TCMred, game.TCMblack, -10, 0f, 8, "RED ARROWS CHOP MEAT", 640, 370, 6, "TCM_1", "center");
            game.display.addAnimatedText(new textAnimate(game, "text_1", "chunky", 640, 370, 4, 4, "shake", "single"), "base");
            var padding = new StringBuilder("NEXT SLICE: ");
            padding.Append(game.convertScore(chopValue));
            game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0f, 8, padding.ToString(), 640, 470, 0, "TCM_1", "center");
        }

        game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 120, 80, 0, "TCM_1", "center");
        game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1160, 80, 0, "TCM_1", "center");
        game.basegamemode.draw_base_scores();
        return true;
    }

    /// <summary>
    /// Clears the display list and the arrows, then queues the pages for the current phase and runs
    /// them; in phase 0 the display is left cleared. Page C is left out when one chop remains,
    /// matching the drop target being ignored then.
    /// </summary>
    public void update_display()
    {
        game.displayUpdateTimeCheck();
        game.displaylist.clearDisplayList();
        game.display.clearArrowsLCD();
        switch (leatherfacePhase)
        {
            case 1:
                game.displaylist.addDisplayList("leatherface_phase_1_A", false, true);
                game.displaylist.addDisplayList("leatherface_phase_1_B", false, true);
                if (doorChops != doorChopsTarget - 1)
                {
                    game.displaylist.addDisplayList("leatherface_phase_1_C", false, true);
                }
                game.displaylist.runDisplayList();
                break;

            case 10:
                game.displaylist.addDisplayList("leatherface_phase_2_A", false, true);
                game.displaylist.addDisplayList("leatherface_phase_2_B", false, true);
                game.displaylist.runDisplayList();
                break;
        }
    }

    /// <summary>
    /// Example: 250,000 with leatherMux 1.1 and a 2x multiplier gives 275,000 × 2 = 550,000, added
    /// to both the mode total and the game score. The first time the total passes the record, the
    /// beat is announced if canShowRecord is true, and from then on modeTopScore follows the total.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0.0, bool canShowRecord = true)
    {
        int val = (int)((float)points * leatherMux);
        val *= modeMultiplier;
        modeTotalScore += val;
        if (modeTotalScore > modeTopScore)
        {
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
            modeTopScore = modeTotalScore;
        }
        game.addScore(val, theDelay);
        return val;
    }

    public bool
    evt_resume_game()
    {
        // Redraws only while the mode is running; the same check is used for the update-all event.
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    public bool evt_update_all_displays()
    {
        if (modestarted)
        {
            update_display();
        }
        return true;
    }

    /// <summary>
    /// Phase 0 has no status pages, so a refresh before the first round changes nothing.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (leatherfacePhase)
        {
            case 1:
                updateLeatherfaceInfoPhase1();
                break;
            case 10:
                updateLeatherfaceInfoPhase2();
                break;
        }
        return true;
    }

    /// <summary>
    /// Adds time in any phase; the next startDoorChopMode or startHumanChopMode refills
    /// secondsCounter from secondsStart, so added time lasts only until the current round ends.
    /// </summary>
    public bool evt_addTimeToModes()
    {
        secondsCounter += 23;
        game.display.splashTextChunky("timerBonus", game.TCMyellow, game.TCMblack, 0f, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999);
        return true;
    }
}
