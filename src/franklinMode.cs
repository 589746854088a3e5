/*
 * Runs a two-phase pinball mode: a timed chase in which a sweeping light reveals one of six shots
 * to hit, then a multiball in which lit jackpot shots are cleared and the door can add balls and
 * shots. The constructor sets up lamps, difficulty and shuffled pools, then starts phase 1, where
 * `spawnFlashlight`, `sweepStep` and `startSweep` run as a loop of delayed callbacks. `mode_tick`
 * drives the countdown. `correctFrankPath` scores each hit and picks the next path. After the last
 * hit, a divert event calls `shutdown`, and the shutdown-complete event leads through
 * `franklinBigShow` to `franklinStartMB` (phase 10). Every ending path goes through
 * `checkWinCondition` or `evt_ball_ending` into `endFranklinMode`, and `addModeScore` keeps the
 * running mode total and record state in step with the game score.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Most scheduled work is registered with delaySystem under this mode's `Name`, so a single
/// `cancel_delayed_mode(Name)` stops every pending sweep, light and sound callback at once.
/// </summary>
public class franklinMode : Mode
    {
    pinballController game;
    /// <summary>
    /// Built once from the current player number and later passed to `parseCurrentPlayer` and to
    /// the high-score record.
    /// </summary>
    string player_name;

    // High Score
    mode_score modeScoreObject;
    /// <summary>
    /// Built once in the constructor, so it shows the win count from the start of this run even
    /// after `setWinState` raises it.
    /// </summary>
    string winStatusString;
    /// <summary>
    /// Set the first time the mode total passes the stored record; `endFranklinMode` only writes a
    /// new top score when it is set.
    /// </summary>
    bool modeScoreBeatFlag;
    string modeTopName;
    /// <summary>
    /// Starts as the stored record, but `addModeScore` overwrites it with the live total once the
    /// record is beaten, so the info screens show the current best.
    /// </summary>
    long modeTopScore;
    int modeTotalScore;

    public bool modestarted;

    /// <summary>
    /// 1 while the chase runs and 10 once the multiball starts; display, tick and event handlers
    /// branch on these two values.
    /// </summary>
    public int franklinPhase;

    //franklin chase
    int[] LCDArrowLocX = { 140, 340, 540, 740, 940, 1140 };
    /// <summary>
    /// Indexed by slot 0..5, the same index used for `franklinSlotLoc`, `stalkArrowAngle` and
    /// `sliceShots`.
    /// </summary>
    int[] LCDArrowLocY = { 250, 240, 230, 230, 240, 250 };
    float[] stalkArrowAngle = { 14.0f, 12.0f, 10.0f, -10.0f, -12.0f, -14.0f };

    /// <summary>
    /// Maps a slot index 0..5 to the index of the playfield arrow it lights, e.g. slot 2 lights
    /// `game.arrows[9]`.
    /// </summary>
    int[] franklinSlotLoc = { 0, 1, 9, 11, 2, 3 };

    int redShot;

    /// <summary>
    /// Maps a slot index to the `cookZoom` light show played when the door adds a shot in that
    /// slot.
    /// </summary>
    int[] sliceZoomShot = { 0, 1, 2, 4, 5, 6 };

    /// <summary>
    /// Counts ticks toward the next one-second step of `secondsCounter`; 50 ticks make one step.
    /// </summary>
    int secondsTick;

    /// <summary>
    /// Pool for random chase paths; it leaves out path 1, which `newFranklinSpot` reserves for the
    /// final shot.
    /// </summary>
    public List<int> chaseShots = new List<int>() { 0, 2, 3, 4, 5 };

    /// <summary>
    /// Read position in `chaseShots`; it wraps to 0 and reshuffles after five draws.
    /// </summary>
    public int nextRandom;

    /// <summary>
    /// One entry per slot during multiball: 0 unlit, 1 lit jackpot, 10 already cleared.
    /// </summary>
    public List<byte> sliceShots = new List<byte>();

    int jackpotClip = 1;

    /// <summary>
    /// Each door add-a-ball raises this, and `sendModeTotals` pays 250,000 per ball.
    /// </summary>
    int ballsAddedCount;

    /// <summary>
    /// Replaced by the player's stored base in the constructor, raised by each chase hit, and paid
    /// out whole by every multiball jackpot.
    /// </summary>
    int franklin_JackpotValue = 500000;

    int frankSpeedBonus;
    int frankJackpotTotal;

    /// <summary>
    /// Flipped at the start of every sweep, so sweeps alternate: false runs slot 5 down to 0, true
    /// runs 0 up to 5.
    /// </summary>
    bool sweepDirection = true;
    int sweepSlot;
    /// <summary>
    /// Sweeps left before Franklin moves to a new path; `resetSweepCount` sets it and `startSweep`
    /// counts it down.
    /// </summary>
    int sweepsTilMove;

    /// <summary>
    /// Tick countdown that keeps the found path's arrow blinking; at 0 `mode_tick` turns it to
    /// solid low blue.
    /// </summary>
    int sweepTimer;

    /// <summary>
    /// Seconds left on the chase clock; it restarts from `secondsStart` after each correct hit.
    /// </summary>
    int secondsCounter;
    int secondsStart;

    /// <summary>
    /// The chase clock only runs while this is true: from the moment a sweep reveals the path until
    /// Franklin moves.
    /// </summary>
    bool pathActive;
    /// <summary>
    /// Current target slot (0..5) that `checkChaseShot` compares hits against.
    /// </summary>
    int chasePath;

    /// <summary>
    /// Correct hits still needed in phase 1; 1 means the final path, 0 means the chase is done.
    /// </summary>
    int chaseShotsLeft;
    int chaseShotsMade;

    int chaseVoice3Index;
    /// <summary>
    /// Shuffled once with 0..4 and then cycled in order, picking which third-and-later hit line is
    /// spoken.
    /// </summary>
    List<int> chaseVoice3 = new List<int>() { };

    /// <summary>
    /// 1..3; selects the leafSteps sound and its level, rising with each correct hit.
    /// </summary>
    int leafSpeed = 1;

    /// <summary>
    /// Number of jackpot shots lit at each re-sort; door adds raise it and `evt_MBdecrement` lowers
    /// it to no less than 2.
    /// </summary>
    int totalSliceCount;
    /// <summary>
    /// Lit shots in the current round; a round is cleared when the count of 10s in `sliceShots`
    /// equals it.
    /// </summary>
    int currentSliceCount;
    /// <summary>
    /// Alternates between searching from the left and from the right for the slot a door add fills.
    /// </summary>
    bool sliceAddDirection;

    /// <summary>
    /// Set when multiball starts; from then on any end of the mode counts as a win.
    /// </summary>
    bool consideredWin;

    /// <summary>
    /// True while the door add-a-ball shot is lit; it picks which display list `update_display`
    /// builds in phase 10.
    /// </summary>
    bool doorAddsShot;

    int secondsPerMove;

    public List<string> chaseClips = new List<string>();
    int chaseClipIndex;

    /// <summary>
    /// Counts sweeps through the middle slot; a yell or voice line plays each time it reaches 3.
    /// </summary>
    int yellGap;

    /// <summary>
    /// Score multiplier from the leatherface character bonus; 1.0 means no bonus.
    /// </summary>
    float leatherMux = 1.0f;

    int shakesLeft;

    /// <summary>
    /// True for one run only: when the player's story is complete and the one-shot flag is still
    /// clear.
    /// </summary>
    bool tripleScoring;

    List<string> franklinVoice = new List<string>();
    int franklinVoiceIndex;

    /// <summary>
    /// Sets the mode's priority and name for the base class, pauses other features, and chooses
    /// difficulty from the stored win count before starting phase 1.
    /// </summary>
    public franklinMode(pinballController game) : base(game, 100, "franklinMode", "game")
        {
            game.modesStartedThisGame++;

            // The player list is 0-based while `getCurrentPlayer` is 1-based, hence the -1.
            player = game.players[(game.getCurrentPlayer() - 1)];
            player_name = "PLAYER " + game.getCurrentPlayer();

            modeScoreObject = highscoreHandler.getModeScoreObject("FRANKLIN");
            
            (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);

            winStatusString = "TOTAL WINS: " + game.logicMode.franklinWins;

            game.logicMode.franklinActive = 1;

            rgbMode.sendCommand("topper", "killall");
            rgbMode.sendCommand("speakers", "killall");

            this.game = game;
            modestarted = true;

            // Setting `franklinOneShot` here makes triple scoring a once-per-player reward.
            if (player.franklinStoryComplete && player.franklinOneShot == false)
                {
                    player.franklinOneShot = true;
                    tripleScoring = true;
                }

            game.showTotalsMode.resetNextLit();

            game.combomode.endSlice();

            audioHelper.fadeStop();

            game.logicMode.pauseSelection();

            game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;

            this.game.logicMode.combo_settings(false, false);
            game.hookLockMode.hookLockPause(true);

            this.game.logicMode.grinderDisable(true);

            game.logicMode.progressDisable();

            game.logicMode.setModeColor(game.arrowDarkBlue, true);

            game.logicMode.apronGI(true);
            game.logicMode.apronFadeOut(4);
            lights.deadbarFadeTo(game.arrowVeryDarkBlue, 5);

            clearArrows();

            this.game.doorMode.changeDoor("closed", true);

            pinAPI.led_color("door_mode_square", 255, 0, 0, 1, true);

            game.logicMode.update_lamps();

            // Each past win adds one needed hit and each speed booster level removes one; e.g. 1
            // win and booster 1 gives 3 hits. If this ends at 0 or 1, the first `newFranklinSpot`
            // goes straight to the final path.
            chaseShotsLeft = 3 + this.game.logicMode.franklinWins - game.logicMode.modSpeedBooster;

            leafSpeed = 1;

            secondsPerMove = (15 - this.game.logicMode.franklinWins);

            if (secondsPerMove < 6)
                {
                    secondsPerMove = 6;
                }

            chaseVoice3.Add(0);
            chaseVoice3.Add(1);
            chaseVoice3.Add(2);
            chaseVoice3.Add(3);
            chaseVoice3.Add(4);

            // Shuffled so the order of the third-and-later hit lines differs between runs.
            chaseVoice3.Shuffle();

            chaseVoice3Index = 0;

            chaseShotsMade = 0;

            sweepDirection = true;

            // Shuffled before `franklinPhase1start` reads `chaseShots[0]` as the first path.
            chaseShots.Shuffle();

            nextRandom = 0;

            secondsStart = game.calculateSeconds(70, game.logicMode.franklinWins, 5, 30);

            chaseClips.Add("franklin_chase_0");
            chaseClips.Add("franklin_chase_1");
            chaseClips.Add("franklin_chase_2");

            // Must be set before `franklinPhase1start`, which sends this value to the display.
            franklin_JackpotValue = player.franklinJackpotBase;

            // Runs last apart from filling the voice pool; it uses `chaseShotsLeft`,
            // `secondsStart` and the shuffled pool set above.
            franklinPhase1start();

            franklinVoice.Add("franklin_random_0");
            franklinVoice.Add("franklin_random_1");
            franklinVoice.Add("franklin_random_2");
            franklinVoice.Add("franklin_random_3");
            franklinVoice.Add("franklin_random_4");

            // Shuffled here and again each time `sweepStep` wraps the index past 4.
            franklinVoice.Shuffle();

            franklinVoiceIndex = 0;
        }

    /// <summary>
    /// Rebuilds the status screen for the chase; called on entering phase 1 and on a status
    /// refresh.
    /// </summary>
    public void updateFranklinInfoPhase1()
        {
            game.statusmode.clearInfoScreens();

            game.statusmode.addInfoScreen("FRANKLIN", winStatusString);

            game.statusmode.addInfoDetail(1, "LOOK FOR BLUE SHOTS", 2);
            game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
            game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
        }

    /// <summary>
    /// Rebuilds the status screen for the multiball; called from `franklinStartMB` and on a status
    /// refresh.
    /// </summary>
    public void updateFranklinInfoPhase2()
        {
            game.statusmode.clearInfoScreens();

            game.statusmode.addInfoScreen("FRANKLIN", winStatusString);

            game.statusmode.addInfoDetail(2, "CLEAR JACPOTS LITE ADD-A-BALL", 2);
            game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
            game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
        }

    /// <summary>
    /// Two timers run here: the arrow blink countdown, in any phase, and the chase clock, which
    /// only moves in phase 1 while a path is revealed and both game flags allow counting.
    /// </summary>
    public override void mode_tick()
        {
            if (sweepTimer > 0)
                {
                    sweepTimer--;
                    if (sweepTimer == 0)
                        {
                            // Re-registers the same hit handler as a solid arrow, so the revealed
                            // path stays shootable after the blink ends.
                            game.arrows[franklinSlotLoc[chasePath]].modeHandler(game.arrowLowBlue, "solid", 0, (p0, p1, p2) => checkChaseShot(p0), true, chasePath);
                            game.display.clearArrowsLCD();
                        }
                }

            if (franklinPhase == 1)
                {
                    if (pathActive)
                        {
                            if (game.countSeconds)
                                {
                                    if (game.flipperAllowCounter)
                                        {
                                            secondsTick++;

                                            // Fifty ticks per step; because start and resets set
                                            // `secondsTick` to -50, the first step after a reset
                                            // takes 100 ticks.
                                            if (secondsTick == 50)
                                                {
                                                    secondsTick = 0;
                                                    secondsCounter--;

                                                    // The counter shows 0 for one full step; only going
                                                    // below zero ends the chase, through
                                                    // `checkWinCondition`, which fails here because
                                                    // `consideredWin` is still false.
                                                    if (secondsCounter < 0)
                                                        {
                                                            checkWinCondition();
                                                        }
                                                    else
                                                        {
                                                            audioHelper.countdown(secondsCounter, 10);
                                                            updateTimerText();
                                                        }
                                                }
                                        }
                                }
                        }
                }
        }

    /// <summary>
    /// Starts the chase: intro splash and bonus texts, music and score slices after the 4 s intro,
    /// the first target path, the first sweep 7 s in, and a full reset of the clock.
    /// </summary>
    public void franklinPhase1start()
        {
            franklinPhase = 1;

            audioHelper.fadeMusicChannelOut(1.0f);
            game.logicMode.backglassFadeOut(3.0);

            game.doorMode.doorScoopAutoKick = true;

            game.display.videoSplash("franklinModeStart", 100, 0.25);
            audioHelper.playSFX("franklinModeStart", -1, false, 1.0f, 0.5f, 1.0f);

            if (game.logicMode.getCharacter() == "leatherface")
                {
                    // Each past leatherface win adds 10%; e.g. 2 wins gives 0.3, a multiplier of
                    // 1.3, shown as +30%.
                    float temp = 0.1f * (game.logicMode.leatherfaceWins + 1);
                    leatherMux = 1.0f + temp;

                    int temp2 = (int)(temp * 100);

                    game.display.splashTextChunky("LFBonusA", game.TCMyellow, game.TCMblack, 0.0f, 8, "LEATHERFACE", 640, 540, 0, 3.5, 1999, "center", -5);
                    game.display.splashTextChunky("LFBonusB", game.TCMyellow, game.TCMblack, 0.0f, 8, "CHARACTER BONUS: +" + temp2.ToString() + "%", 640, 630, 4, 3.5, 1999, "center", -5);

                    game.basegamemode.changeScoreModifier("LEATHERFACE BONUS " + temp2.ToString() + "%");
                }

            if (tripleScoring)
                {
                    game.display.splashTextChunky("franklin_text0", game.TCMlightBlue, game.TCMblack, 0.0f, 6, "FRANKLIN STORY TRIPLE SCORING", 640, 63, 4, 3.5, 1999, "center", -5);
                }

            delaySystem.delay("musicENVstart", Name, 4.0, delegate
            {
                audioHelper.playMusicChannel("franklin_env_m", 1.0f, 1.0f, true);
            });

            delaySystem.delay("startSplashWait", Name, 4.0 + 1.5, delegate
            {
                game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
                update_display();
            });

            // Sets the sweep count before the first path is chosen and before the first sweep,
            // which counts it down.
            resetSweepCount();

            newFranklinSpot();

            // Starts the first sweep with the leaf sound, 7 s in, after the intro splash and score
            // slice.
            delaySystem.delay("sweepStepB", Name, 7.0, delegate { startSweep(true); });

            game.doorMode.rearScoopTimer(4.0 + 1.5 + 0.5, true, true, true, true);

            secondsCounter = secondsStart;
            // Starts 50 ticks behind so the first second on screen lasts twice as long.
            secondsTick = -50;

            mainLightKit();

            game.display.Text("SET->FRANKTRIPLE=" + tripleScoring);
            game.display.Text("SET->FRANK_JP=" + franklin_JackpotValue);

            updateFranklinInfoPhase1();
        }

    /// <summary>
    /// Chase lighting: topper off and speakers fading in dark blue; the same pair is rescheduled
    /// after each correct hit.
    /// </summary>
    public void mainLightKit()
        {
            rgbMode.setAll("topper", game.kitOff);
            rgbMode.setFade("speakers", 2, true, new Color32(00, 00, 64, 255), game.kitOff);
        }

    public void MBLightKit()
        {
            rgbMode.runShow(17);
            rgbMode.setFade("speakers", 25, true, game.kitBlue, game.kitOff);
        }

    public void fadeOutIncidental()
        {
            audioHelper.fadeAmbienceChannelOut(4.0f);
            audioHelper.fadeMusicChannelTo(1.0f, 4.0f);
        }

    /// <summary>
    /// Starts one sweep. For paths 2..5 each sweep uses up one of `sweepsTilMove`, and when none
    /// are left Franklin moves: the path is hidden, a new one is picked, and the next sweep waits 3
    /// s. A path below 2 is set to 1 and does not count toward a move.
    /// </summary>
    public void startSweep(bool newLeafs = false)
        {
            if (newLeafs)
                {
                    newLeafsSounds();
                    // `Random.Range(0, 10)` returns 0..9, so `> 5` picks one spin direction 4
                    // times in 10.
                    game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0, 10) > 5);
                }

            if (chasePath >= 2)
                {
                    sweepsTilMove--;
                    if (sweepsTilMove < 1)
                        {
                            // Stops the chase clock until a later sweep reveals the new path.
                            pathActive = false;

                            clearArrows();

                            newLeafsSounds();
                            newFranklinSpot();
                            resetSweepCount();

                            game.display.videoSplash("franklinNewPath", 100, 0);

                            audioHelper.playSFX("double_timeout", -1, false, 1.0f, 0.5f, 1.0f);

                            game.display.splashTextChunky("promptx", game.TCMoffwhite, game.TCMblack, 0.0f, 12, "FRANKLIN MOVED!", 640, 600, 2, 0, 1999, "center", -5);

                            rgbMode.setAll("topper", game.kitOff);

                            // Starting at -2 means five passes through the middle slot before the
                            // next yell, leaving a gap after the moved splash.
                            yellGap = -2;

                            if (game.countdownVoiceEnable)
                                {
                                    // With countdown voices on, the moved line is only spoken
                                    // while more than 16 seconds remain.
                                    if (secondsCounter > 16)
                                        {
                                            delaySystem.delay("franklin_timeout_", Name, 0.6, delegate
                                            {
                                                audioHelper.speechRange("franklin_timeout_", 4, false, false, false);
                                            });
                                        }
                                }
                            else
                                {
                                    delaySystem.delay("franklin_timeout_", Name, 0.6, delegate
                                    {
                                        audioHelper.speechRange("franklin_timeout_", 4, false, false, false);
                                    });
                                }

                            delaySystem.delay("sweepStep", Name, 3.0, delegate { spawnFlashlight(); });
                        }
                    else
                        {
                            spawnFlashlight();
                        }
                }
            else
                {
                    chasePath = 1;
                    spawnFlashlight();
                }
        }

    /// <summary>
    /// Sweeps per path shrink with wins but never below 3; e.g. 0 wins gives 6, 4 or more wins give
    /// 3.
    /// </summary>
    public void resetSweepCount()
        {
            sweepsTilMove = 6 - game.logicMode.franklinWins;

            if (sweepsTilMove < 3)
                {
                    sweepsTilMove = 3;
                }
        }

    /// <summary>
    /// Builds leafSteps1..3 from `leafSpeed` and plays it on channel 8, the same 8 that
    /// `correctFrankPath` passes to `stopSFX`; the level argument grows 0.33, 0.66, 0.99 with
    /// speed.
    /// </summary>
    public void newLeafsSounds()
        {
            StringBuilder sb = new StringBuilder("leafSteps");
            sb.Append(leafSpeed.ToString());
            audioHelper.playSFX(sb.ToString(), 8, false, 0.33f * leafSpeed, 0.5f, 1.0f);
        }

    /// <summary>
    /// Flips the sweep direction, sets the starting slot, plays the matching light show, flashes
    /// the four deadbars in sweep order 0.2 s apart, and then starts the slot-by-slot `sweepStep`
    /// chain.
    /// </summary>
    public void spawnFlashlight()
        {
            sweepDirection = !sweepDirection;
            if (sweepDirection == false)
                {
                    sweepSlot = 5;

                    game.lightShows.frank_rightLeft.play();

                    lights.deadbarOffTemp();
                    delaySystem.delay("deadbarAfff", Name, 0.5, delegate { lights.deadbars[3].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarBfff", Name, 0.7, delegate { lights.deadbars[2].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarCfff", Name, 0.9, delegate { lights.deadbars[1].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarDfff", Name, 1.1, delegate { lights.deadbars[0].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarEfff", Name, 1.3, delegate { lights.deadbarOffTemp(); lights.deadbarRevertState(); });
                }
            else
                {
                    sweepSlot = 0;

                    game.lightShows.frank_leftRight.play();

                    delaySystem.delay("deadbarAfff", Name, 0.5, delegate { lights.deadbars[0].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarBfff", Name, 0.7, delegate { lights.deadbars[1].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarCfff", Name, 0.9, delegate { lights.deadbars[2].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarDfff", Name, 1.1, delegate { lights.deadbars[3].flash(game.arrowLightBlue, 1.0); });
                    delaySystem.delay("deadbarEfff", Name, 1.3, delegate { lights.deadbarOffTemp(); lights.deadbarRevertState(); });
                }

            delaySystem.delay("sweepStep", Name, 0.16, delegate { sweepStep(); });
        }

    /// <summary>
    /// Chooses the next target. With 0 or 1 hit left it fixes the final path at 1, arms
    /// `waitForDivert` and enables the grinder diverter; otherwise it draws from the shuffled pool.
    /// Negative counts take the random branch.
    /// </summary>
    public void newFranklinSpot()
        {
            if (chaseShotsLeft >= 0 && chaseShotsLeft <= 1)
                {
                    waitForDivert = true;

                    // Clamps 0 to 1, so `correctFrankPath` still decrements once more and reaches
                    // its final-hit branch.
                    chaseShotsLeft = 1;

                    chasePath = 1;

                    game.logicMode.grinderDiverterEnable = true;
                }
            else
                {
                    chasePath = chaseShots[nextRandom];
                    nextRandom++;

                    if (nextRandom > 4)
                        {
                            nextRandom = 0;

                            chaseShots.Shuffle();

                            // After a reshuffle, skips the first entry if it equals the path just
                            // picked, so the same path is not drawn twice in a row.
                            if (chaseShots[nextRandom] == chasePath)
                                {
                                    nextRandom++;
                                }
                        }
                }
        }

    /// <summary>
    /// One step of the sweep, run every 0.28 s. When the sweep reaches the target slot it reveals
    /// it (arrow, topper, LCD arrow, clock); at the middle slot it flashes the backglass and may
    /// play a yell; then it moves one slot and either continues or schedules the next sweep 1.5 s
    /// later.
    /// </summary>
    public void sweepStep()
        {
            if (sweepSlot == chasePath)
                {
                    pathActive = true;

                    game.arrows[franklinSlotLoc[chasePath]].modeHandler(game.arrowColorBlue, "blinking", 4, (p0, p1, p2) => checkChaseShot(p0), true, chasePath);

                    // Lights two topper pixels for the slot and two mirrored ones; e.g. path 2
                    // gives 5 and 6, then 12 - 5 = 7 gives 21 and 22.
                    int temp = chasePath * 2 + 1;

                    rgbMode.setAll("topper", game.kitOff);

                    rgbMode.setPixel("topper", (byte)temp, game.kitBlue);
                    rgbMode.setPixel("topper", (byte)(temp + 1), game.kitBlue);

                    temp = 12 - temp;

                    rgbMode.setPixel("topper", (byte)(temp + 14), game.kitBlue);
                    rgbMode.setPixel("topper", (byte)(temp + 15), game.kitBlue);

                    game.display.clearArrowsLCD();

                    drawFrankArrow();

                    // Keeps the arrow blinking for 70 ticks before `mode_tick` makes it solid.
                    sweepTimer = 70;
                }

            if (sweepSlot == 3)
                {
                    game.logicMode.backglass(true);

                    game.logicMode.backglassFadeOut(0.5);

                    yellGap++;

                    if (yellGap == 3)
                        {
                            yellGap = 0;

                            // Range 0..9 above 5 plays one of three yells 4 times in 10; otherwise
                            // the next line from the shuffled voice pool plays.
                            if (UnityEngine.Random.Range(0, 10) > 5)
                                {
                                    int temp2 = UnityEngine.Random.Range(0, 3);
                                    audioHelper.playSFX("jerry_yell_" + temp2.ToString(), -1, false, 1.0f, 0.5f, 1.0f);
                                }
                            else
                                {
                                    audioHelper.playVoice(franklinVoice[franklinVoiceIndex], false, false);

                                    franklinVoiceIndex++;
                                    if (franklinVoiceIndex > 4)
                                        {
                                            franklinVoiceIndex = 0;
                                            franklinVoice.Shuffle();
                                        }
                                }
                        }
                }

            if (sweepDirection == false)
                {
                    sweepSlot--;
                }
            else
                {
                    sweepSlot++;
                }

            // Slots run 0..5; stepping past either end ends the sweep and starts the next one
            // after 1.5 s.
            if (sweepSlot < 0 || sweepSlot > 5)
                {
                    delaySystem.delay("startSweepAgain", Name, 1.5, delegate { startSweep(); });
                }
            else
                {
                    delaySystem.delay("sweepStepNext", Name, 0.28, delegate { sweepStep(); });
                }
        }

    /// <summary>
    /// Handler for every chase arrow; the slot index registered with the arrow arrives as
    /// `whichShot`. A slot that is no longer the target still scores 10,000.
    /// </summary>
    public void checkChaseShot(int whichShot)
        {
            if (whichShot == chasePath)
                {
                    correctFrankPath();
                }
            else
                {
                    addModeScore(10000, 0, true);
                }
        }

    /// <summary>
    /// Scores a correct chase hit. Cancelling every pending delay stops the running sweep and light
    /// chain before anything new is scheduled. While hits remain it pays 250,000 × (wins + 1),
    /// grows the jackpot and speed bonus from the seconds left, resets the clock and restarts the
    /// sweep 2 s later. The last hit pays 500,000 × (wins + 1) and waits for the divert event.
    /// </summary>
    public void correctFrankPath()
        {
            delaySystem.cancel_delayed_mode(Name);
            sweepTimer = 0;
            audioHelper.stopSFX(8);

            rgbMode.setFlash("topper", 2, 30, game.kitBlue);
            rgbMode.setFlash("speakers", 2, 30, game.kitBlue);

            chaseShotsLeft--;

            if (chaseShotsLeft < 0)
                {
                    chaseShotsLeft = 0;
                }

            if (chaseShotsLeft > 0)
                {
                    audioHelper.playAmbienceChannel("stalkShot", 0.25f, 1.0f, true);
                    audioHelper.fadeMusicChannelTo(0.05f, 0.25f);

                    // E.g. 1 win pays 500,000 before the leatherface and triple multipliers in
                    // `addModeScore`.
                    int temp = 250000 * (game.logicMode.franklinWins + 1);

                    game.display.videoSplash(chaseClips[chaseClipIndex], 100);
                    audioHelper.playSFX("franklin_blue_shot", -1, false, 1.0f, 0.5f, 1.0f);

                    chaseClipIndex++;

                    if (chaseClipIndex > 2)
                        {
                            chaseClipIndex = 0;
                        }

                    game.display.splashTextChunky("promptA", game.TCMoffwhite, game.TCMblack, 0.0f, 10, "CHASING THEM!", 640, 340, 0, 0, 1999, "center", -5);

                    game.display.addAnimatedText(new textAnimate(game, "promptA", "chunky", 640, 340, 4, 4, "shake"), "splash");

                    game.display.splashTextChunky("promptB", game.TCMred, game.TCMblack, 0.0f, 16, game.convertScore(temp), 640, 480, 2, 0, 1999, "center", -5);

                    addModeScore(temp, 0, true);

                    // Faster hits build a bigger jackpot; e.g. 0 wins and 20 seconds left adds
                    // 250,000 + 250,000 = 500,000.
                    franklin_JackpotValue += temp + (secondsCounter * 12500);

                    frankSpeedBonus += secondsCounter * 10000;

                    StringBuilder sb = new StringBuilder("JACKPOT VALUE NOW: ");
                    sb.Append(game.convertScore(franklin_JackpotValue));

                    game.display.splashTextChunky("promptC", game.TCMyellow, game.TCMblack, 0.0f, 8, sb.ToString(), 640, 625, 0, 0, 1999, "center", -5);

                    game.display.Text("SET->FRANK_JP=" + frankJackpotTotal);

                    // The clock restarts in full for the next path, with the same 50-tick head
                    // start as at mode start.
                    secondsCounter = secondsStart;
                    secondsTick = -50;

                    delaySystem.delay("correctFrankPathBGupdateA", Name, 1.0, delegate
                    {
                        update_display();
                        game.display.clearArrowsLCD();
                    });

                    delaySystem.delay("correctFrankPathBGupdateB", Name, 2.0, delegate { fadeOutIncidental(); });

                    leafSpeed++;
                    if (leafSpeed > 3)
                        {
                            leafSpeed = 3;
                        }
                }
            else
                {
                    int temp = 500000 * (game.logicMode.franklinWins + 1);
                    addModeScore(temp, 0, true);

                    // Arms `evt_grindDiverted`, which moves into the multiball through `shutdown`;
                    // no new sweep is scheduled.
                    waitForDivert = true;

                    delaySystem.delay("flashOvah", Name, 1.0, delegate
                    {
                        rgbMode.setAll("topper", game.kitOff);
                        rgbMode.setAll("speakers", game.kitOff);
                    });

                    return;
                }

            delaySystem.delay("correctFrankPath2", Name, 2.0, delegate { startSweep(true); });
            delaySystem.delay("sweepStepB", Name, 7.0, delegate { rgbMode.setAll("topper", game.kitOff); rgbMode.setFade("speakers", 2, true, new Color32(00, 00, 64, 255), game.kitOff); });

            chaseShotsMade++;

            // The first and second hits each pick from their own set of four lines; later hits
            // cycle through `chaseVoice3` without reshuffling.
            switch (chaseShotsMade)
                {
                    case 1:
                        audioHelper.speechRange("franklin_path1_", 4, false, false, false);
                        break;
                    case 2:
                        audioHelper.speechRange("franklin_path2_", 4, false, false, false);
                        break;
                    default:
                        audioHelper.speechWhich("franklin_path3_", chaseVoice3[chaseVoice3Index], false);

                        chaseVoice3Index++;

                        if (chaseVoice3Index > 4)
                            {
                                chaseVoice3Index = 0;
                            }
                        break;
                }

            // The new path gets a full sweep count; `newFranklinSpot` runs after `chaseShotsLeft`
            // was decremented, so the final path is chosen when one hit is left.
            resetSweepCount();

            newFranklinSpot();
        }

    public void clearArrows()
        {
            // Turns off mode handlers on all 14 playfield arrows, not just the six chase slots.
            for (int i = 0; i < 14; i++)
                {
                    game.arrows[i].modeHandlerOff(true);
                }
        }

    bool waitForDivert;
    /// <summary>
    /// Returns true only for the first divert after `waitForDivert` is armed, and clears the flag
    /// so repeats are ignored.
    /// </summary>
    public bool evt_grindDiverted()
        {
            if (waitForDivert)
                {
                    waitForDivert = false;

                    shutdown();

                    return true;
                }

            return false;
        }

    /// <summary>
    /// Cancels this mode's delays and asks `logicMode` to run its shutdown sequence;
    /// `evt_shutdown_complete` reacts when it finishes.
    /// </summary>
    public void shutdown()
        {
            delaySystem.cancel_delayed_mode(Name);
            game.logicMode.shutdown_start("franklinShutdown");
        }

    bool grindExitToMB;
    /// <summary>
    /// Once after the big show, the first grinder exit adds one multiball with a ball save and
    /// re-enables the grinder; later exits do nothing.
    /// </summary>
    public bool evt_grindExit()
        {
            if (grindExitToMB)
                {
                    grindExitToMB = false;

                    game.ballsavemode.startMBsave(game.standard_MBsave_time);
                    game.trough.addMultiballs(1);

                    game.logicMode.grinderEnableTicks(30);
                    game.logicMode.grinderEnable(5, true, true, true, new Color32(255, 255, 0, 255));
                }

            return true;
        }

    /// <summary>
    /// Only a shutdown that ends phase 1 starts the big show.
    /// </summary>
    public bool evt_shutdown_complete()
        {
            if (franklinPhase == 1)
                {
                    franklinBigShow();
                }

            return true;
        }

    /// <summary>
    /// Moves to phase 10 straight away, so no second shutdown can start the show again, arms the
    /// grinder exit, and starts the multiball 5.8 s later, after the start video.
    /// </summary>
    public void franklinBigShow()
        {
            franklinPhase = 10;

            grindExitToMB = true;

            game.doorMode.doorScoopAutoKick = false;

            game.display.videoSplash("franklinMBstart", 100);
            audioHelper.playSFX("franklin_MB_start", -1, false, 1.0f, 0.5f, 1.0f);

            delaySystem.delay("gasShakeItY", Name, 5.8, delegate { franklinStartMB(); });
        }

    public void franklinStartMB()
        {
            game.doorMode.leatherfaceSetAngle(180);

            // From here the run counts as won even if the multiball then ends without another
            // jackpot.
            consideredWin = true;

            game.logicMode.dumpGrinder();

            game.logicMode.backglass(true);
            game.logicMode.backglassBlink(2.0);

            game.logicMode.setModeColor(game.arrowLightBlue, true);

            game.logicMode.apronGI(true);

            game.logicMode.giBinaryControl(true);

            lights.deadbarFadeBetween(game.arrowOff, game.arrowVeryDarkBlue, 2.0);
            lights.apronFadeBetweenCross(game.arrowVeryDarkBlue, game.arrowRed, 1.0);

            rgbMode.setFlash("topper", 0, 60, game.kitBlue);
            rgbMode.setFlash("speakers", 0, 60, game.kitWhite);

            delaySystem.delay("kitMBrevert", Name, 2.0, delegate { MBLightKit(); });

            game.logicMode.checkComboBarPaintButtons();

            game.knockershakermode.shake_1p5_sec();

            delaySystem.delay("correctFrankPathBGupdateC", Name, 2.0, delegate
            {
                audioHelper.playMusicChannel("franklin_MB_mix", 1.0f, 1.0f, true);
            });

            delaySystem.delay("tiltRevert", Name, 3.0, delegate { game.tiltmode.setTiltSuppress(false); });

            // The multiball opens with two lit jackpot shots. evt_MBdecrement never lets this drop
            // below 2.
            // The shots are sorted before the screen that shows them is drawn.
            totalSliceCount = 2;

            // Builds `sliceShots` without the door shot; drawing the arrows waits until
            // `evt_mode_front_scoop_eject` calls `drawSlices`.
            newSliceSort();

            update_display();

            failReason = "CLEAR ALL JACKPOTS";

            updateFranklinInfoPhase2();
        }

    /// <summary>
    /// Starts a new jackpot round: copies `totalSliceCount` into `currentSliceCount`, marks that
    /// many of the six slots lit and shuffles them, e.g. 3 gives three 1s and three 0s in random
    /// order. Counts above 6 light all six. With `enableDoorShot` and fewer than six lit, the door
    /// opens and arrow 10 becomes the add-a-ball shot.
    /// </summary>
    public void newSliceSort(bool enableDoorShot = false)
        {
            currentSliceCount = totalSliceCount;

            int temp = currentSliceCount;

            sliceShots.Clear();

            for (int i = 0; i < 6; i++)
                {
                    if (temp > 0)
                        {
                            sliceShots.Add(1);
                            temp--;
                        }
                    else
                        {
                            sliceShots.Add(0);
                        }
                }

            sliceShots.Shuffle();

            if (enableDoorShot)
                {
                    if (currentSliceCount < 6)
                        {
                            doorAddsShot = true;

                            game.doorMode.changeDoor("open", true);

                            game.display.videoSplash("doorAddABallLit", 100);

                            game.arrows[10].modeHandler(game.arrowColorSuper, "pulsing", 1, (p0, p1, p2) => addSliceShot_ViaDoor(), true, 0);
                        }
                }
        }

    /// <summary>
    /// Door add-a-ball: lights the first unlit slot, searching from left and right in turn, raises
    /// both shot counts so the round can still be cleared, and adds a ball 1 s later. If no slot is
    /// unlit, the zoom show uses slot 0.
    /// </summary>
    public void addSliceShot_ViaDoor()
        {
            doorAddsShot = false;

            int temp = 0;

            sliceAddDirection = !sliceAddDirection; //change

            if (sliceAddDirection)
                {
                    for (int i = 0; i < 6; i++)
                        {
                            if (sliceShots[i] == 0)
                                {
                                    sliceShots[i] = 1;
                                    temp = i;
                                    break;
                                }
                        }
                }
            else
                {
                    for (int i = 5; i > -1; i--)
                        {
                            if (sliceShots[i] == 0)
                                {
                                    sliceShots[i] = 1;
                                    temp = i;
                                    break;
                                }
                        }
                }

            totalSliceCount++;
            currentSliceCount++;

            rgbMode.setFlash("speakers", 0, 45, game.kitMagenta);
            rgbMode.setFlash("topper", 0, 45, game.kitMagenta);
            game.logicMode.backglassBlink(2.0);

            audioHelper.playSFX("franklin_add_a_ball", -1, false, 1.0f, 0.5f, 1.0f);

            if (game.display.videoSplash("franklin_ball_added", 90))
                {
                    delaySystem.delay("updateDisplayMB", Name, 1.75, delegate
                    {
                        update_display();
                    });
                }
            else
                {
                    update_display();
                }

            delaySystem.delay("updateSliceArrowsCCC1", Name, 2.0, delegate { game.doorMode.rearScoopTimer(); });
            delaySystem.delay("updateSliceArrowsCCC2", Name, 1.0, delegate { addABall(); });

            // A pending round reset means a new round is about to be drawn, so the zoom show,
            // redraw and door close are skipped here.
            if (delaySystem.getRemainingTime("updateSliceArrowsBB", Name) == 0)
                {
                    game.lightShows.cookZoom[sliceZoomShot[temp]].play();

                    delaySystem.delay("updateSliceArrowsDDD", Name, 1.0, delegate { drawSlices(); });
                    game.doorMode.changeDoor("closed", true);
                }
        }

    /// <summary>
    /// Only the six jackpot slots are turned off; other arrows keep their handlers.
    /// </summary>
    public void eraseAllJackpotArrows()
        {
            for (int i = 0; i < 6; i++)
                {
                    game.arrows[franklinSlotLoc[i]].modeHandlerOff(true);
                }
        }

    /// <summary>
    /// Extends a running multiball save or starts one, using a shortened save time, then adds one
    /// ball from the trough.
    /// </summary>
    public void addABall()
        {
            if (game.ballsavemode.multiballSaveActive)
                {
                    game.ballsavemode.addBallSaveTimeMB(game.standard_MBsave_time / game.MBshortDivider);
                }
            else
                {
                    game.ballsavemode.startMBsave(game.standard_MBsave_time / game.MBshortDivider);
                }

            ballsAddedCount += 1;

            game.trough.addMultiballs(1);
            lights.apronRight.blink(game.arrowWhite, 1, true, 1.5);

            delaySystem.delay("addABallSound", Name, 0.5, delegate
            {
                lights.deadbarFlashRight(game.arrowWhite, 1.0);
            });
        }

    /// <summary>
    /// Draws the jackpot arrows from `sliceShots`: 0 off, 1 a blinking jackpot shot that calls
    /// `franklinSliceJackpot` with its slot index, 10 solid dark red for an already-cleared slot.
    /// </summary>
    public void drawSlices()
        {
            for (int i = 0; i < 6; i++)
                {
                    switch (sliceShots[i])
                        {
                            case 0:
                                game.arrows[franklinSlotLoc[i]].modeHandlerOff(true);
                                continue;
                            case 1:
                                game.arrows[franklinSlotLoc[i]].modeHandler(game.arrowColorJackpot, "blinking", 3, (p0, p1, p2) => franklinSliceJackpot(p0), false, i);

                                game.arrows[franklinSlotLoc[i]].setHandlerFlash(game.arrowColorModeActive, 0);
                                continue;
                            case 10:
                                game.arrows[franklinSlotLoc[i]].modeSet(this, new Color32(128, 0, 0, 255), "solid", 1, false, true);
                                continue;
                        }
                }
        }

    /// <summary>
    /// Pays a jackpot at one slot, marks it cleared (10), and when every lit shot of the round is
    /// cleared schedules a new round with the door shot lit. The jackpot value does not change
    /// during the multiball.
    /// </summary>
    public void franklinSliceJackpot(int whichSlice)
        {
            game.knockershakermode.chainsawChop();

            game.display.videoSplash("franklinJackpot" + jackpotClip.ToString(), 100);

            // The two jackpot videos and splatter shows take turns.
            switch (jackpotClip)
                {
                    case 1:
                        game.lightShows.splatter0.play();
                        jackpotClip = 2;
                        break;
                    case 2:
                        game.lightShows.splatter1.play();
                        jackpotClip = 1;
                        break;
                }

            game.toggleRot();

            game.display.splashTextChunky("jackpotTextF", game.TCMoffwhite, game.TCMred, game.rotationToggle, 15, "JACKPOT", 640, 270, 0, 0, 1999);
            game.display.addAnimatedText(new textAnimate(game, "jackpotTextF", "chunky", 640, 270, 20, 100, "zoom"), "splash").setScaleTime(.2);

            game.display.splashTextChunky("jackpotvalueF", game.TCMoffwhite, game.TCMred, game.rotationToggle, 17, game.convertScore(franklin_JackpotValue), 640, 450, 2, 0, 1999);
            game.display.addAnimatedText(new textAnimate(game, "jackpotvalueF", "chunky", 640, 450, 1, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);

            game.display.addAnimatedText(new textAnimate(game, "jackpotvalueF", "chunky", 640, 440, 5, 5, "shake", "chainEnd"), "splash");

            int temp = UnityEngine.Random.Range(0, 3);
            audioHelper.playSFX("frank_slice_" + temp.ToString(), -1, false, 1.0f, 0.5f, 1.0f);

            game.slingmode.jackpotSpeech();

            // Each super chainsaw level adds 250,000 to every jackpot, e.g. level 2 adds 500,000.
            int temp2 = game.logicMode.modSuperChainsaw * 250000;

            if (temp2 > 0)
                {
                    StringBuilder sb = new StringBuilder("SUPER CHAINSAW BONUS: ");
                    sb.Append(game.convertScore(temp2));

                    game.display.splashTextChunky("chainsawValue", game.TCMyellow, game.TCMblack, 0.0f, 7, sb.ToString(), 640, 620, 4, 0, 1999);
                }

            addModeScore(franklin_JackpotValue + temp2, 0, true);
            frankJackpotTotal += (franklin_JackpotValue + temp2);

            sliceShots[whichSlice] = 10;

            game.arrows[franklinSlotLoc[whichSlice]].modeHandlerOff(true);

            game.arrows[franklinSlotLoc[whichSlice]].modeSet(this, new Color32(128, 0, 0, 255), "solid", 1, false, true);
            game.arrows[franklinSlotLoc[whichSlice]].modeTemp(255, 255, 255, "blinking", 1, 25);

            int tempCounter = 0;

            for (int i = 0; i < 6; i++)
                {
                    if (sliceShots[i] == 10)
                        {
                            tempCounter++;
                        }
                }

            delaySystem.delay("updateSliceArrowsXYZZY", Name, 1.75, delegate
            {
                update_display();
            });

            // All lit shots cleared: the first cleared round moves `franklinActive` from 1 to 2,
            // and a new round is sorted and drawn 1.25 s later.
            if (tempCounter == currentSliceCount)
                {
                    if (game.logicMode.franklinActive == 1)
                        {
                            game.logicMode.franklinActive = 2;

                            game.logicMode.update_lamps();
                        }

                    delaySystem.delay("updateSliceArrowsAA", Name, 0.75, delegate { eraseAllJackpotArrows(); });

                    // Drops a redraw still pending from a door add so it cannot draw the old round
                    // over the new one.
                    delaySystem.cancel_delayed("updateSliceArrowsDDD", Name);

                    delaySystem.delay("updateSliceArrowsBB", Name, 1.25, delegate { newSliceSort(true); drawSlices(); });
                }

            game.doorMode.leatherfaceSpin(2, UnityEngine.Random.Range(0, 10) > 5);

            rgbMode.runShow(18, false, true, true, true);

            rgbMode.setFlash("speakers", 0, 60, game.kitRed);

            game.logicMode.backglassBlink(1.0);

            game.logicMode.apronFlash(0.75, false);

            lights.apronBlink(game.arrowRed, 1.0);

            lights.startChainsaw(6, true);

            delaySystem.delay("resumeTopperSaw", Name, 1.75, delegate { rgbMode.runShow(17); });
        }

    /// <summary>
    /// Redraws the jackpot arrows when a ball is ejected from the front scoop, including the first
    /// draw after multiball starts.
    /// </summary>
    public bool evt_mode_front_scoop_eject()
        {
            if (franklinPhase == 10)
                {
                    drawSlices();
                }

            return true;
        }

    /// <summary>
    /// Each lost multiball ball makes later rounds one shot smaller, but never below 2; the current
    /// round keeps its count.
    /// </summary>
    public bool evt_MBdecrement()
        {
            audioHelper.playSFX("wrong_path", -1, false, 1.0f, 0.5f, 1.0f);

            if (totalSliceCount > 2)
                totalSliceCount--;

            return true;
        }

    /// <summary>
    /// In the multiball each grinder tick scores 3,200 with a crunch sound and flashes.
    /// </summary>
    public bool evt_grinder_tick()
        {
            if (franklinPhase == 10)
                {
                    int temp = UnityEngine.Random.Range(0, 3);
                    audioHelper.playSFX("crunch_" + temp.ToString(), -1, false, 1.0f, 0.5f, 1.0f);

                    game.logicMode.apronFlash(0.2, false);

                    lights.apronLeft.flash(game.arrowYellow, 0.2);

                    addModeScore(3200, 0, true);
                }

            return true;
        }

    /// <summary>
    /// Records the win; the higher `franklinWins` makes the next run harder and its rewards larger
    /// through the formulas in the constructor and the chase scoring.
    /// </summary>
    public void setWinState()
        {
            game.display.Text("------------------------------FRANKLIN MODE WIN!");

            game.doorMode.removeModeStart("subV_franklin");

            game.logicMode.franklinWins += 1;

            game.logicMode.checkForWizardModes();
        }

    public void setRestartState()
        {

        }

    /// <summary>
    /// Adds the speed and balls-added bonuses to the score before listing totals, so MODE TOTAL
    /// includes them; e.g. 2 balls added pays 500,000.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
        {
            addModeScore(frankSpeedBonus, 0.3, false);
            addModeScore(ballsAddedCount * 250000, 0.3, false);

            game.showTotalsMode.addModeTotal("FRANKLIN", "CHASE BONUS", game.convertScore(frankSpeedBonus), modeStatus);
            game.showTotalsMode.addModeTotal("FRANKLIN", "BALLS ADDED BONUS", game.convertScore(ballsAddedCount * 250000), modeStatus);
            game.showTotalsMode.addModeTotal("FRANKLIN", "JACKPOTS", game.convertScore(frankJackpotTotal), modeStatus);
            game.showTotalsMode.addModeTotal("FRANKLIN", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
        }

    /// <summary>
    /// Fail text for an unwon chase; `franklinStartMB` changes it for the multiball.
    /// </summary>
    string failReason = "FIND AND MAKE BLUE SHOTS";

    /// <summary>
    /// Tears the mode down: saves a beaten record, clears lamps, sounds, arrows and display,
    /// restores paused features and queues this mode for removal. A ball sitting on the grinder is
    /// dumped rather than left there.
    /// </summary>
    public void endFranklinMode()
        {
            if (modeScoreBeatFlag)
                {
                    highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
                }

            game.display.Text("CLR->FRANKDOUBLE");
            game.display.Text("CLR->FRANK_JP");
            game.logicMode.franklinActive = 0;

            game.logicMode.backglass(true);

            delaySystem.cancel_delayed_mode(Name);

            game.logicMode.apronGI(true);

            game.display.Text("----------------------------------------FRANKLIN MODE END");

            audioHelper.stopAllSFX();
            audioHelper.fadeAmbienceChannelOut(1.0f);

            audioHelper.playMusicChannel("franklin_ramp_4", 0.25f, 1.0f, false);

            game.logicMode.grinderDisableTicks();

            if (game.logicMode.isGrinding)
                {
                    game.display.Text("Ball on grinder, dumping...");
                    game.logicMode.dumpGrinder();
                }
            else
                {
                    game.logicMode.grinderDisable();
                }

            clearArrows();

            game.displaylist.clearDisplayList();
            game.display.clearArrowsLCD();

            pinAPI.led_disable("door_mode_square", 1, true);
            pinAPI.led_disable("door_kill_square", 1, true);

            game.doorMode.doorScoopAutoKick = true;

            // After a tilt the base game state is left alone.
            if (game.tiltmode.tilted == false)
                {
                    game.basegamemode.LCDstate = basegameMode.gameStates.ending;
                }

            game.hookLockMode.hookLockPause(false);

            game.logicMode.unpauseSelection();

            game.logicMode.progressEnable();

            modestarted = false;

            game.addToTerminateList(Name, this);
        }

    /// <summary>
    /// A tilt means no win. Otherwise a win is whether the multiball was reached, and a win also
    /// lights the night chase if it is not already enabled.
    /// </summary>
    public bool modeWasWon()
        {
            if (game.tiltmode.tilted)
                {
                    return false;
                }

            bool status = false;

            if (consideredWin)
                {
                    status = true;

                    game.display.Text("FRANKLIN WIN");

                    // Keeps which left-ramp feature was lit before clearing both; grandpa is
                    // checked second, so it wins if both are set.
                    if (game.logicMode.gasChaseEnable == false)
                        {
                            game.display.Text("CAN START GAS NIGHT CHASE");

                            if (game.logicMode.gasStationEnable == true)
                                {
                                    game.players[(game.getCurrentPlayer() - 1)].leftRampLitWas = "gasStationEnable";
                                }

                            if (game.logicMode.grandpaEnable == true)
                                {
                                    game.players[(game.getCurrentPlayer() - 1)].leftRampLitWas = "grandpaEnable";
                                }

                            game.display.Text("SAVING: " + game.players[(game.getCurrentPlayer() - 1)].leftRampLitWas);

                            game.logicMode.gasStationEnable = false;
                            game.logicMode.grandpaEnable = false;

                            game.logicMode.gasChaseEnable = true;
                            game.logicMode.gasChaseProgress = 0;
                            game.showTotalsMode.addNextLit("NIGHT CHASE", "chase_thumb", "gasChaseModeStartPrompt");
                        }

                    game.logicMode.modeCompletedCheck();
                }

            return status;
        }

    /// <summary>
    /// Ends the mode from the timer, the end of the multiball, or a tilt. A win records it and
    /// shows totals; a loss shows totals with the fail reason unless the game is tilted.
    /// </summary>
    public void checkWinCondition()
        {
            if (modeWasWon())
                {
                    setWinState();
                    sendModeTotals();
                    game.showTotalsMode.runModeTotals(false);
                    endFranklinMode();
                }
            else
                {
                    setRestartState();

                    if (!game.tiltmode.tilted)
                        {
                            sendModeTotals(failReason);
                            game.showTotalsMode.runModeTotals(false);
                        }

                    endFranklinMode();
                }
        }

    public bool evt_MBover()
        {
            if (franklinPhase == 10)
                {
                    checkWinCondition();
                }

            return true;
        }

    /// <summary>
    /// At ball end, totals are queued but not shown here, and a win is recorded.
    /// </summary>
    public bool evt_ball_ending()
        {
            if (modeWasWon())
                {
                    sendModeTotals();
                    setWinState();
                }
            else
                {
                    setRestartState();
                    sendModeTotals(failReason);
                }

            endFranklinMode();

            return true;
        }

    /// <summary>
    /// Goes through `checkWinCondition`, where `modeWasWon` returns false because of the tilt, so
    /// no totals are shown.
    /// </summary>
    public bool evt_tilt()
        {
            checkWinCondition();

            return true;
        }

    public void drawProgress()
        {
            game.display.baseTextChunky("prompt1X", game.arrowColorBlue, game.TCMblack, -10, 0.0f, 8, "BLUE SHOT", 675, 415, 4);

            game.display.baseTextChunky("prompt1Y", game.TCMoffwhite, game.TCMblack, -10, 0.0f, 8, "FOLLOW                  CLUES", 645, 415, 0);

            StringBuilder sb = new StringBuilder(chaseShotsLeft.ToString());

            // 2 or more reads STALKINGS; 1 and 0 read STALKING.
            if (chaseShotsLeft > 1)
                {
                    sb.Append(" STALKINGS TO GO");
                }
            else
                {
                    sb.Append(" STALKING TO GO");
                }

            game.display.baseTextChunky("promptRemainXY", game.TCMoffwhite, game.TCMblack, -10, 0.0f, 7, sb.ToString(), 640, 500, 0);
        }

    /// <summary>
    /// Places the LCD arrow over the current path at a fixed height, using the path's x position
    /// and angle.
    /// </summary>
    public void drawFrankArrow()
        {
            game.display.arrowLCD("blueArrow", LCDArrowLocX[chasePath], 275, stalkArrowAngle[chasePath], 4, 0, 100, "blackArrow");
        }

    public void killFrankArrow()
        {
            game.display.destroy_image("image_blueArrow");
            game.display.destroy_image("image_blackArrow");
        }

    public bool evt_player_added()
        {
            delaySystem.delay("switchVideoPlayerAdd", Name, 0.75, delegate
            {
                update_display();
            });

            return true;
        }

    public void updateTimerText()
        {
            game.display.update_chunky_text("timer_left", secondsCounter.ToString());
            game.display.update_chunky_text("timer_right", secondsCounter.ToString());
        }

    /// <summary>
    /// Draw routine for the display list entry of the same name built in `update_display`; A and B
    /// differ only in the jackpot text key.
    /// </summary>
    public bool dis_franklin_search_A()
        {
            StringBuilder sb = new StringBuilder("JACKPOT VALUE: ");
            sb.Append(game.convertScore(franklin_JackpotValue));

            game.display.baseTextChunky("jackpotValueA", game.TCMyellow, game.TCMblack, -10, 0.0f, 7, sb.ToString(), 640, 80, 0);

            if (game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("FR_speed_boost", game.TCMyellow, game.TCMblack, -10, 0.0f, 5, "SPEED BOOST ACTIVE", 640, 140, 4);
                }

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8, secondsCounter.ToString(), 95, 80);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8, secondsCounter.ToString(), 1185, 80);
            updateTimerText();

            drawProgress();

            game.basegamemode.draw_base_scores();

            return true;
        }

    public bool dis_franklin_search_B()
        {
            StringBuilder sb = new StringBuilder("JACKPOT VALUE: ");
            sb.Append(game.convertScore(franklin_JackpotValue));

            game.display.baseTextChunky("jackpotValueB", game.TCMyellow, game.TCMblack, -10, 0.0f, 7, sb.ToString(), 640, 80, 0);

            if (game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("FR_speed_boost", game.TCMyellow, game.TCMblack, -10, 0.0f, 5, "SPEED BOOST ACTIVE", 640, 140, 4);
                }

            game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8, secondsCounter.ToString(), 95, 80);
            game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0.0f, 8, secondsCounter.ToString(), 1185, 80);
            updateTimerText();

            drawProgress();

            game.basegamemode.draw_base_scores();

            return true;
        }

    /// <summary>
    /// Multiball screen: the next jackpot value plus a red LCD arrow for each slot still lit (1) in
    /// `sliceShots`.
    /// </summary>
    public bool dis_franklin_chopping_SLICE()
        {
            drawNextJackpotMB();

            for (int i = 0; i < 6; i++)
                {
                    if (sliceShots[i] == 1)
                        {
                            game.display.arrowLCD("redArrow", LCDArrowLocX[i], LCDArrowLocY[i], stalkArrowAngle[i], 2, 0, 100, "blackArrow");
                        }
                }

            game.display.baseTextChunky("slicePromptsA", game.TCMred, game.TCMblack, -10, 0.0f, 9, "RED SHOTS", 640, 380, 0);
            game.display.baseTextChunky("slicePromptsB", game.TCMlightBlue, game.TCMblack, -10, 0.0f, 11, "SLICE FRANKLIN", 640, 475, 2);

            game.display.addAnimatedText(new textAnimate(game, "slicePromptsB", "chunky", 640, 475, 3, 3, "shake"), "base");

            game.basegamemode.draw_base_scores();

            return true;
        }

    public bool dis_franklin_chopping_DOOR()
        {
            drawNextJackpotMB();

            game.display.arrowLCD("magentaArrow", 640, 330, 0, 0, 1, 100, "blackArrow");

            game.display.baseTextChunky("addABallPrompt", game.TCMmagenta, game.TCMblack, -10, 0.0f, 8, "DOOR ADDS BALL & SHOT", 640, 475, 0);

            game.display.addAnimatedText(new textAnimate(game, "addABallPrompt", "chunky", 640, 475, 470, 480, "vert"), "base");

            game.basegamemode.draw_base_scores();

            return true;
        }

    /// <summary>
    /// Same arrows as the slice screen, with a prompt that clearing all shots lights the door
    /// add-a-ball.
    /// </summary>
    public bool dis_franklin_chopping_DOOR_PROMPT()
        {
            game.display.videoBase("franklin_chopping_SLICE");
            drawNextJackpotMB();

            for (int i = 0; i < 6; i++)
                {
                    if (sliceShots[i] == 1)
                        {
                            game.display.arrowLCD("redArrow", LCDArrowLocX[i], LCDArrowLocY[i], stalkArrowAngle[i], 2, 0, 100, "blackArrow");
                        }
                }

            game.display.baseTextChunky("doorPromptsA", game.TCMoffwhite, game.TCMblack, -10, 0.0f, 8, "CLEAR ALL SHOTS", 640, 380, 0);

            game.display.addAnimatedText(new textAnimate(game, "doorPromptsA", "chunky", 640, 380, 630, 650, "hori"), "base");

            game.display.baseTextChunky("doorPromptsB", game.TCMmagenta, game.TCMblack, -10, 0.0f, 10, "TO LITE ADD-A-BALL", 640, 475, 0);

            game.basegamemode.draw_base_scores();

            return true;
        }

    public void drawNextJackpotMB()
        {
            StringBuilder sb = new StringBuilder("NEXT JACKPOT: ");
            sb.Append(game.convertScore(franklin_JackpotValue));

            game.display.baseTextChunky("jackpotValueMB_B", game.TCMyellow, game.TCMblack, -10, 0.0f, 8, sb.ToString(), 640, 100, 0);
        }

    /// <summary>
    /// Rebuilds the rotating display list for the current phase; in phase 10 the choice depends on
    /// whether the door shot is lit.
    /// </summary>
    public void update_display()
        {
            game.displaylist.clearDisplayList();
            game.display.clearArrowsLCD();

            game.displayUpdateTimeCheck();

            switch (franklinPhase)
                {
                    case 1:
                        game.displaylist.addDisplayList("franklin_search_A");
                        game.displaylist.addDisplayList("franklin_search_B");

                        game.displaylist.runDisplayList();
                        break;
                    case 10:
                        if (doorAddsShot)
                            {
                                game.displaylist.addDisplayList("franklin_chopping_DOOR");
                                game.displaylist.addDisplayList("franklin_chopping_SLICE");
                            }
                        else
                            {
                                game.displaylist.addDisplayList("franklin_chopping_SLICE");
                                game.displaylist.addDisplayList("franklin_chopping_DOOR_PROMPT", false, false);
                            }

                        game.displaylist.runDisplayList();
                        break;
                }
        }

    /// <summary>
    /// Applies the leatherface multiplier, then triples if triple scoring is on, e.g. 250,000 × 1.2
    /// × 3 = 900,000. Adds the result to the mode total and the game score and returns it. The
    /// first time the total passes the record, the record notice shows (if allowed) and the top
    /// name becomes YOU.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
        {
            // The cast to int drops any fraction left by the float multiplier.
            int reward = (int)((float)points * leatherMux);

            if (tripleScoring == true)
                {
                    reward *= 3;
                }

            modeTotalScore += reward;

            if (modeTotalScore > modeTopScore)
                {
                    if (!modeScoreBeatFlag)
                        {
                            if (canShowRecord)
                                game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);

                            modeScoreBeatFlag = true;
                            modeTopName = "YOU";
                        }
                    modeTopScore = modeTotalScore;
                }

            game.addScore(reward, theDelay, false);
            return reward;
        }

    /// <summary>
    /// Redraws only while the mode has started; `endFranklinMode` clears the flag.
    /// </summary>
    public bool evt_resume_game()
        {
            if (modestarted == true)
                {
                    update_display();
                }

            return true;
        }

    public bool evt_update_all_displays()
        {
            if (modestarted == true)
                {
                    update_display();
                }

            return true;
        }

    /// <summary>
    /// Phases other than 1 and 10 leave the status screen unchanged.
    /// </summary>
    public bool evt_refresh_status_screen()
        {
            switch (franklinPhase)
                {
                    case 1:
                        updateFranklinInfoPhase1();
                        break;
                    case 10:
                        updateFranklinInfoPhase2();
                        break;
                }

            return true;
        }
}
