/*
 * Runs a timed, multi-phase pinball mode as a Mode subclass, driven by mode_tick, switch events
 * and delayed callbacks keyed to the mode's Name. In the chase phase a window of lit arrows moves
 * back and forth, and each hit scores and narrows the window. A set number of hits leads to a door
 * prompt, or straight to shutdown when the last hit lands on arrow 10. After the shutdown and a
 * shake show, the feed phase fills LED rows with red, and each group of hits on listed switches
 * drains one row until row 2 is reached, which counts as the win. A door bonus window follows, and
 * the mode ends through checkWinCondition or evt_ball_ending, which record totals and win or
 * restart state and then tear down through endGrandpaMode; grandpaPhase and bloodState are the
 * shared state that decide which handler reacts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Every delay below is registered under Name, so endGrandpaMode can drop all of this mode's
/// pending callbacks with a single cancel_delayed_mode call.
/// </summary>
public class grandpaMode : Mode
{
    /// <summary>
    /// Shared state such as playerIndex, startingBloodLevel and the scoring targets is set before
    /// the branch that starts either the chase or the feed. The row tables are filled after that
    /// branch, which still works because the feed draws rows only from mode_tick once bloodState
    /// changes, and that happens 3 seconds after startTheFeed.
    /// </summary>
    public grandpaMode(pinballController game)
    : base(game, 100, "grandpaMode", "game")
    {
        game.modesStartedThisGame += 1;
        // Used for the record holder name passed to parseCurrentPlayer and to setModeNewTopScore
        // at the end.
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
        // Loads the stored record for this mode; addModeScore overwrites the local modeTopName and
        // modeTopScore once the record is passed.
        modeScoreObject = highscoreHandler.getModeScoreObject("GRANDPA");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.grandpaWins.ToString();
        playerIndex = game.getCurrentPlayerIndex();
        // Number of rows the fill animates up to. A failed feed saves where draining stopped
        // (setRestartState), and a win resets it to 18.
        startingBloodLevel = game.players[playerIndex].grandpaStartingBloodLevel;

        this.game = game;
        // evt_resume_game and evt_update_all_displays redraw only while this is true;
        // endGrandpaMode clears it.
        modestarted = true;
        audioHelper.fadeStop();
        modeTotalScore = 0;
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice(false); //don't show points yet
        // Progress and selection stay paused for the whole mode and are restored in endGrandpaMode
        // through progressEnable and unpauseSelection.
        game.logicMode.progressDisable();
        game.logicMode.pauseSelection();
        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        //make sure we restore these lamps
        pinAPI.led_color("grandpa", 255, 255, 255, 1);
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1);
        //splash screen
        game.display.videoSplash("grandpaModeStart",
            100, .25, false, true);
        // The countdown stays off through the intro splash. The chase path turns it on after 3.5
        // seconds and the feed path after 4.
        timerActive = false;
        secondsStart = game.calculateSeconds(60, game.logicMode.grandpaWins, 5, 45);
        // One above secondsStart because mode_tick decrements before drawing, so the first shown
        // value equals secondsStart.
        secondsCounter = secondsStart+1;
        speedBonus = secondsStart;
        game.modeEndSpeechOverride = true;
        // blood drain
        totalVictimsSucked = 0;

        audioHelper.speechRange("grandpa_start_", 4, false, false, false);

        // Worked values: with 0 previous wins, superBonus is 7,500,000, chaseValue 1,000,000,
        // switchesPerLineTarget 2 and perSwitchValue 12,500. With 2 wins they are 22,500,000,
        // 2,000,000, 4 and 37,500.
        superBonus = (game.logicMode.grandpaWins + 1) * 7500000;
        chaseValue = 1000000 + (game.logicMode.grandpaWins * 500000);
        // startGrandpaChase adds 1 to this, so with 0 wins and no booster three hits are needed,
        // and with a booster of 1 two hits are needed.
        chaseCounterTarget = (2 + game.logicMode.grandpaWins)- game.logicMode.modSpeedBooster; //how many chases to start
        switchesPerLineTarget = 2 + game.logicMode.grandpaWins;
        perSwitchValue = ((game.logicMode.grandpaWins+1)*12500);

        // The grandpa character drains a row with every red hit (target 1) and gets 5,000 more per
        // hit, e.g. 17,500 with no wins.
        if (game.logicMode.getCharacter() == "grandpa")
        {
            switchesPerLineTarget = 1;
            perSwitchValue += 5000;
            game.basegamemode.changeScoreModifier("GRANDPA FAST SWITCHES");
        }
        // A player who reached the feed on an earlier try skips the chase and door prompt.
        // startTheFeed(true) then sets its lighting at once and skips the shake.
        if (game.players[playerIndex].grandpaGotSuck)
        {
            game.logicMode.setModeColor(game.arrowDarkYellow, false);
            lights.apronOff();
            game.logicMode.apronGI(true);
            lights.deadbarOff();
            startTheFeed(true);
        }
        else
        {
            if(game.logicMode.getCharacter() == "grandpa")
            {
                game.display.splashTextChunky("cookBonusA",
                this.game.TCMyellow,
                this.game.TCMblack,
                0, 7, "GRANDPA", 640, 540, 0, 2.7, 1999, "center", -5);
                game.display.splashTextChunky("cookBonusB",
                this.game.TCMyellow,
                this.game.TCMblack,
                0, 7, "CHARACTER BONUS: FAST SWITCHES",
                640, 630, 4, 2.7, 1999, "center", -5);
            }

            
            // The chase screen and the top-score slice appear only after the intro splash,
            // together with the start of the countdown.
            delaySystem.delay("first_video", Name
            , 3.5,
            () =>
            {
                timerActive = true;
                game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
                update_display();
            }, null);
            // The arrows start moving during the splash, while the countdown waits for the delayed
            // callback above.
            startGrandpaChase(true);
            audioHelper.playMusicChannel("grandpa_env_m",1,1,true);
            delaySystem.delay("firstMusicRamp", Name, 4, () =>
            {
                firstMusicRamp();
            }, null);
            game.logicMode.setModeColor(game.arrowDarkYellow, false);
            game.logicMode.apronGI(true);
            lights.fadeTo(game.arrowDarkYellow, 2);
        }
        //BLOOD ROWS
        grandpaRows.Add(new List<byte> { 15, 17, 19 }); // 0
        // grandpaRows and switchListRow are parallel lists. Index n holds the LED numbers drawn
        // for row n and the switch names that stop counting once row n is drained. Both must keep
        // the same count (21 rows, 0 to 20) because drawbloodRow and removeSwitchesAtIndex use the
        // same row number.
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 14, 18 }); // 1
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 10, 11, 13, 28, 21, 20 }); // 2
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 12 }); // 3
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 9, 29, 27, 26, 25, 22 }); // 4
        // Draining stops when the top row reaches 2, so the last row whose switches get removed is
        // row 4. The lists for rows 3 and below are never read.
        switchListRow.Add(new List<string>{"left_ramp_2"});
        grandpaRows.Add(new List<byte> { 30, 33, 34, 35, 38, 24, 23 }); // 5
        switchListRow.Add(new List<string>{ "freeze_target_middle" });
        grandpaRows.Add(new List<byte> { 8, 31, 36, 37 }); // 6
        switchListRow.Add(new List<string>{ "left_orbit", "spinner" });
        grandpaRows.Add(new List<byte> { 7, 32, 39 }); // 7
        switchListRow.Add(new List<string>{ "freeze_target_top" });
        grandpaRows.Add(new List<byte> { 6, 40, 41 }); // 8
        switchListRow.Add(new List<string>{ "right_trap_ball", "right_ramp_2" });
        grandpaRows.Add(new List<byte> { 5, 54, 53, 42 }); // 9
        switchListRow.Add(new List<string>{ "standup_Q", "captive_ball_rollover" });
        grandpaRows.Add(new List<byte> { 56, 55, 52, 51, 43, 44 }); // 10
        switchListRow.Add(new List<string> { "drop_target", "left_middle_scoop_entry", "right_orbit" });
        grandpaRows.Add(new List<byte> { 57, 50, 48, 45 }); // 11
        switchListRow.Add(new List<string> { "standup_B" });
        grandpaRows.Add(new List<byte> { 58, 49, 46 }); // 12
        switchListRow.Add(new List<string> { "left_sneakback" });
        grandpaRows.Add(new List<byte> { 59, 47 }); // 13
        switchListRow.Add(new List<string> { "right_loop" });
        grandpaRows.Add(new List<byte> { 72, 60 }); // 14
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 4, 71, 73, 61 }); //15
        switchListRow.Add(new List<string> { "back_left_standup", "left_loop" });
        grandpaRows.Add(new List<byte> { 3, 70, 74, 75, 62 }); //16
        switchListRow.Add(new List<string> { "left_ramp_1", "right_ramp_1", "back_right_standup" });
        grandpaRows.Add(new List<byte> { 2, 69, 63 }); // 17
        switchListRow.Add(new List<string> { "door_opto" });
        grandpaRows.Add(new List<byte> { 1, 64}); // 18
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 0, 65 }); // 19
        switchListRow.Add(new List<string>());
        grandpaRows.Add(new List<byte> { 68, 67, 66 }); // 20
        switchListRow.Add(new List<string>());

        // Nine hit sounds, suck_0 to suck_8, which sw_any plays in shuffled order and reshuffles
        // after each full pass.
        for (int x = 0; x < 9; x++)
        {
            sucks.Add("suck_" + x.ToString());
        }
        sucks.Shuffle();

        // Five chase voice clips, shuffled once per mode start. playGrandpaClip walks them in
        // order and wraps back to the first after the fifth.
        phase1chaseSpeech.Add("grandpa_clip_0");
        phase1chaseSpeech.Add("grandpa_clip_1");
        phase1chaseSpeech.Add("grandpa_clip_2");
        phase1chaseSpeech.Add("grandpa_clip_3");
        phase1chaseSpeech.Add("grandpa_clip_4");
        phase1chaseSpeech.Shuffle();
        game.logicMode.backglassPercentage(50);
    }
    private pinballController game;
    public bool modestarted;
    /// <summary>
    /// Phase values used: 1 chase, 2 victim caught with door prompt pending, 4 door prompt live or
    /// instant shutdown, 5 feed, 99 pool drained and waiting, 10 door bonus window.
    /// </summary>
    private int grandpaPhase;
    private string player_name;
    private mode_score modeScoreObject;
    private string winStatusString;
    /// <summary>
    /// Set the first time modeTotalScore passes the stored top score. endGrandpaMode writes a new
    /// record only when this is set.
    /// </summary>
    private bool modeScoreBeatFlag;
    private string modeTopName;
    private Int64 modeTopScore;
    /// <summary>
    /// Sum of everything passed through addModeScore, including the speed bonus added when totals
    /// are sent.
    /// </summary>
    private int modeTotalScore;
    //timer
    private int secondsTick;
    private int secondsStart;
    /// <summary>
    /// Seconds shown on screen. mode_tick takes one off per 50 counted ticks; hits, drained rows
    /// and evt_addTimeToModes add to it.
    /// </summary>
    private int secondsCounter;
    private bool timerActive;
    //phase 1 chases
    private int[] shotValue = { 300000, 100000, 500000, 400000, 100000, 400000, 600000, 200000, 300000 };
                               //  0        1       2      3        4        5        6      7      8
    private int[] grandpaLoc = { 0, 1, 8, 9, 10, 11, 12, 2, 3 };
    //blood fill
    private int bloodTopRow;
    /// <summary>
    /// Rows drained in the current feed, shown against startingBloodLevel - 2 in updateSwitchNeed.
    /// </summary>
    private int bloodRowCount;
    private int bloodRefillRow;
    /// <summary>
    /// Direction of the top-row pulse in bloodState 2: true brightens, false dims.
    /// </summary>
    private bool bloodFillDir = true;
    /// <summary>
    /// Besides the states listed below, state 15 fades rows 2 to 0 once draining is complete and
    /// then returns to 0.
    /// </summary>
    private int bloodState;
    //0 standby, 1 blood fill init, 2 blood idle, 10 blood emptying
    private Dictionary<string, int> bloodSwitches = new();
    /// <summary>
    /// Ticks between pulse steps in bloodState 2; it is reset to 5 after each step.
    /// </summary>
    private int bloodFillTimer;
    /// <summary>
    /// Brightness 0 to 255 of the row currently being animated.
    /// </summary>
    private int bloodFillColor;
    /// <summary>
    /// Running sum of per-switch feed awards, shown as the BLOOD SUCKED total.
    /// </summary>
    private int bloodSuckedTotal;
    /// <summary>
    /// Awarded once when the feed starts. It begins at 150,000 and grows by 200,000 or 300,000 for
    /// each build-arrow hit during the door prompt.
    /// </summary>
    private int bloodSuckedValue = 150000;
    //chase
    private int chaseVideo = 1;
    /// <summary>
    /// Becomes non-zero only in bloodDrainingComplete; modeWasWon uses it as the win test.
    /// </summary>
    private int totalVictimsSucked;
    /// <summary>
    /// Indexed by the chase position just hit; gives the window base for the next pass in
    /// advanceChase2.
    /// </summary>
    private int[] chaseChain = { 1, 5, 2, 3, 4, 1, 4, 5, 4 };
    private int chainNext;
    /// <summary>
    /// While true, mode_tick steps the window and rotates the top prompt.
    /// </summary>
    private bool chaseActive;
    private bool chaseDir = true;
    /// <summary>
    /// Arrows lit at once. It starts at 4, drops by one after each hit, and never goes below 2.
    /// </summary>
    private int chaseSize = 4;
    /// <summary>
    /// Lowest lit chase position. Positions chaseBase to chaseBase + chaseSize - 1 map through
    /// grandpaLoc to arrow indices.
    /// </summary>
    private int chaseBase;
    /// <summary>
    /// Ticks between window steps: 100 minus 5 per previous win, with a floor of 20, and 5 fewer
    /// after each hit.
    /// </summary>
    private int chaseTimerStart;
    private int chaseTimer;
    /// <summary>
    /// Picks grandpaChase1 to grandpaChase4, rising by one per hit and then holding at 4.
    /// </summary>
    private int chaseSound = 1;
    /// <summary>
    /// Hits needed to catch the victim; the last one leads to startCaughtDoorPrompt.
    /// </summary>
    private int chaseCounterTarget;
    private int chaseCounter;
    /// <summary>
    /// Flat amount added to every chase hit; the sneak shot raises it.
    /// </summary>
    private int chaseValue;
    /// <summary>
    /// Ticks until the next top-prompt rotation; reset to 75.
    /// </summary>
    private int topPromptTimer;
    /// <summary>
    /// 99 means the rotating top line is off; update_display in phase 1 sets it to 0 to start it.
    /// </summary>
    private int topPromptWhich = 99;
    //super bonus bar
    private int switchesPerLine;
    /// <summary>
    /// Red hits needed per drained row; switchesPerLine counts toward it and resets to 0 after each
    /// row.
    /// </summary>
    private int switchesPerLineTarget;
    //blood suck pointer
    private int suckPointer;
    //bonus at mode end
    private int speedBonusPoints;
    private int speedBonus;
    /// <summary>
    /// Door bonus. It loses 200,000 per second in phase 10 and is paid by bloodEndBonus.
    /// </summary>
    private int superBonus;
    //shaking things up
    private int shakesLeft;
    /// <summary>
    /// Counts hits on dead switches; every third one tries to show the red-only warning.
    /// </summary>
    private int switchNag;
    /// <summary>
    /// True while the last needed chase hit could land on arrow 10. evt_mode_door_scoop then skips
    /// its manual kick.
    /// </summary>
    private bool doorIsFinalShot;
    /// <summary>
    /// GI level tied to blood height: +14 per filled row, 255 when full, -14 per drained row. setGI
    /// clamps it.
    /// </summary>
    private int giBloodBright;
    List<string> sucks = new();
    List<List<byte>> grandpaRows = new();
    List<System.Collections.Generic.List<string>> switchListRow = new();
    /// <summary>
    /// Names taken out of bloodSwitches by draining; hits on them only feed switchNag.
    /// </summary>
    List<string> deadSwitches = new();
    /// <summary>
    /// Row count to fill, which also sets the drain goal of startingBloodLevel - 2 rows.
    /// </summary>
    private int startingBloodLevel;
    private int playerIndex;
    /// <summary>
    /// Points per red hit during the feed.
    /// </summary>
    private int perSwitchValue;
    /// <summary>
    /// Set only when the last chase hit is position 4; it is shown as the instant start bonus when
    /// the feed begins.
    /// </summary>
    private int instantValue;
    /// <summary>
    /// Status line for a failed end. It changes as the mode moves from the chase to the door prompt
    /// to the feed.
    /// </summary>
    private string failReason = "MAKE WHITE SHOTS";
    /// <summary>
    /// Set by evt_MBstackStarted; makes endGrandpaMode reset the hook lock.
    /// </summary>
    private bool MBstackedOnThis;
    /// <summary>
    /// Keeps the door bonus from paying twice.
    /// </summary>
    private bool bloodEndBonusTriggered;
    List<string> phase1chaseSpeech = new();
    /// <summary>
    /// Index into phase1chaseSpeech, cycling 0 to 4.
    /// </summary>
    private int speechIndex;



    /// <summary>
    /// Status screen for phases 1, 2 and 4, chosen by evt_refresh_status_screen. It clears and
    /// rebuilds all entries each time.
    /// </summary>
    public void updateGrandpaInfoPhase1()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(1, "WHITE SHOTS CATCH VICTIM", 2, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName),game.convertScore(modeTopScore));
    }
    /// <summary>
    /// Status screen for phases 5 and 10, rebuilt the same way with the feed rules.
    /// </summary>
    public void updateGrandpaInfoPhase2()
    {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen(modeScoreObject.modeName, winStatusString);
        game.statusmode.addInfoDetail(0, "RED SWITCHES DRAIN BLOOD", 2, 0);
        game.statusmode.addInfoDetail(1, "DARK AREAS DO NOT SCORE", 2, 0);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore));
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName),game.convertScore(modeTopScore));
    }

    /// <summary>
    /// Runs once per tick in three independent parts, in order: the one-second countdown, the chase
    /// stepper, and the blood-row animation state machine.
    /// </summary>
    public override void mode_tick()
    {
        //master timer
        if (timerActive)
        {
            // Counting also needs the game-wide flags countSeconds and flipperAllowCounter, so
            // time stands still whenever either is off.
            if (game.countSeconds)
            {
                if (game.flipperAllowCounter)
                {
                    secondsTick += 1;
                    // 50 counted ticks make one second. secondsTick may start negative
                    // (startCaughtDoorPrompt3 sets -25), which lengthens the first second.
                    if (secondsTick == 50)
                    {
                        secondsTick = 0;
                        secondsCounter -= 1;
                        // The mode ends one step after 0 is shown, so 0 stays up for a full second
                        // before checkWinCondition runs.
                        if (secondsCounter == -1)
                        {
                            checkWinCondition();
                        }
                        else
                        {
                            // In the door bonus window the super bonus loses 200,000 per second.
                            // Over the 15-second window set by startDoorBonusPrompt, that is at
                            // most 3,000,000.
                            if (grandpaPhase == 10)
                            {
                                if (superBonus > 0)
                                {
                                    superBonus -= 200000;
                                }
                                else
                                {
                                    superBonus = 0;
                                }
                                updateSuperBonusText();
                            }

                            // Countdown sound for the new value, then the two timer texts are
                            // updated.
                            audioHelper.countdown(secondsCounter, 10, true);
                            updateTimerText();
                        }
                    }
                }
            }
        }
        if (chaseActive)
        {
            //for the chases, they get stupid fast.
            chaseTimer -= 1;
            // The reset comes before moveShots so that the doubled pause moveShots sets at a turn
            // overrides it.
            if (chaseTimer == 0)
            {
                chaseTimer = chaseTimerStart;
                moveShots();
            }
            // The top prompt rotates every 75 ticks, but only while the chase is running.
            if (topPromptWhich != 99)
            {
                topPromptTimer -= 1;
                if (topPromptTimer == 0)
                {
                    topPromptTimer = 75;
                    topPrompt();
                }
            }
        }
        // Row animation driven by bloodState. Rows are drawn red while filling and idling, and
        // grey while fading out.
        switch (bloodState)
        {
            //case 0, standby, 2 idle, do nothing
            case 1:
                //fill blood row to top
                bloodFillColor += 42;
                // Steps of 42 reach full brightness in seven ticks (42, 84, ..., 252, then 294
                // clamped to 255), so each row takes seven ticks to fill.
                if (bloodFillColor > 255)
                {
                    bloodFillColor = 255;
                }
                drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                // The fill moves up only when the row is fully lit. With startingBloodLevel 18,
                // rows 0 to 17 fill over 126 ticks, and bloodTopRow ends at 18, the row the idle
                // pulse then animates.
                if (bloodFillColor == 255)
                {
                    bloodTopRow += 1;
                    if (bloodTopRow == startingBloodLevel)
                    {
                        // Color stays at 255 and the direction is false, so the idle pulse starts
                        // by dimming.
                        bloodState = 2;
                        bloodFillTimer = 5;
                        bloodFillDir = false;
                        giBloodBright = 255;
                    }
                    else
                    {
                        //prep the next cycle
                        bloodFillColor = 0;
                        // GI grows brighter with each filled row.
                        giBloodBright += 14;
                    }
                    setGI(giBloodBright);
                }
                break;
            // Every 5 ticks the top row moves 42 toward 255 or 0 and reverses at either end, so
            // one full pulse takes about 70 ticks.
            case 2:
                //oscillate the top lit row
                bloodFillTimer -= 1;
                if (bloodFillTimer == 0)
                {
                    bloodFillTimer = 5;
                    if (bloodFillDir)
                    {
                        bloodFillColor += 42;
                        if (bloodFillColor > 255)
                        {
                            bloodFillColor = 255;
                            bloodFillDir = false;
                        }
                        drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                    }
                    else
                    {
                        bloodFillColor -= 42;
                        if (bloodFillColor < 0)
                        {
                            bloodFillColor = 0;
                            bloodFillDir = true;
                        }
                        drawbloodRow(bloodTopRow, (byte)bloodFillColor);
                    }
                }
                break;
            // Draining fades the top row from 255 through grey in steps of 20. On the 13th tick
            // the value goes below zero, the row is switched off, and the top moves down one row.
            case 10:
                bloodFillColor -= 20;
                if(bloodFillColor < 0)
                {
                    bloodFillColor = 0;
                    drawbloodRow(bloodTopRow, 0);
                    bloodFillDir = false;
                    bloodFillColor = 255;
                    bloodRowCount += 1;
                    bloodTopRow -= 1;
                    // Reaching row 2 ends the feed, and bloodDrainingComplete starts the win path
                    // while state 15 fades rows 2 to 0. From a start of 18 that is 16 drained
                    // rows, which matches the goal updateSwitchNeed shows.
                    if(bloodTopRow == 2)
                    {
                        updateSwitchNeed(false, true);
                        bloodState = 15;
                        bloodDrainingComplete();
                    }
                    else
                    {
                        // The row just cleared loses its switches before the state returns to
                        // idle, so sw_any never counts them again.
                        removeSwitchesAtIndex(bloodTopRow+1);
                        bloodState = 2;
                        updateSwitchNeed(false, true);
                        // Draining down to rows 8 and 13 each adds 15 seconds.
                        switch (bloodTopRow)
                        {
                            case 8:
                                secondsCounter += 15;
                                break;
                            case 13:
                                secondsCounter += 15;
                                break;
                        }
                    }
                    // GI dims by one step for each drained row.
                    giBloodBright -= 14;
                    setGI(giBloodBright);
                }
                else
                {
                    drawbloodRow(bloodTopRow, (byte)bloodFillColor, (byte)bloodFillColor, (byte)bloodFillColor);
                }
                break;
            // Same fade as state 10, but with no scoring or switch changes. It walks down to row 0
            // and then stops at state 0.
            case 15:
                bloodFillColor -= 20;
                if (bloodFillColor < 0)
                {
                    bloodFillColor = 0;
                    drawbloodRow(bloodTopRow, 0);
                    bloodFillDir = false;
                    bloodFillColor = 255;
                    bloodTopRow -= 1;
                    if(bloodTopRow < 0)
                    {
                        bloodState = 0;
                    }
                }
                else
                {
                    drawbloodRow(bloodTopRow, (byte)bloodFillColor, (byte)bloodFillColor, (byte)bloodFillColor);
                }
                break;
            case 99:
                //refill all the rows over the top to visualize the "empty" pool
                drawbloodRow(bloodRefillRow, 255);
                bloodRefillRow += 1;
                if(bloodRefillRow == bloodTopRow)
                {
                    bloodState = 2;
                    bloodFillTimer = 5;
                    bloodFillDir = false;
                }
                else
                {
                    bloodFillColor = 0;
                }
                break;
        }
    }
    /// <summary>
    /// Rebuilds the live red-switch set at each feed start. Clear must come first because
    /// Dictionary.Add throws on a key that is already present. sw_any reads only the keys, not the
    /// stored numbers.
    /// </summary>
    public void fillSwitchList()
    {
        bloodSwitches.Clear();
        bloodSwitches.Add("left_outlane", 2);
        bloodSwitches.Add("left_inlane", 1);
        bloodSwitches.Add("right_inlane", 1);
        bloodSwitches.Add("right_outlane", 2);

        bloodSwitches.Add( "sling_right_switch", 1);
        bloodSwitches.Add( "sling_left_switch", 1);

        bloodSwitches.Add( "left_front_scoop", 2);


        bloodSwitches.Add( "freeze_target_bottom", 2);
        bloodSwitches.Add("right_trap_ball", 3);
        bloodSwitches.Add("freeze_target_top", 3);
        bloodSwitches.Add("freeze_target_middle", 2);
        bloodSwitches.Add( "spinner", 1);
        bloodSwitches.Add("standup_B", 1);
        bloodSwitches.Add( "drop_target", 1);
        bloodSwitches.Add("standup_Q", 1);
        bloodSwitches.Add("left_middle_scoop_entry", 2);

        bloodSwitches.Add("left_sneakback", 4);
        bloodSwitches.Add("captive_ball_rollover", 1);
        bloodSwitches.Add("captive_ball_opto", 1);

        bloodSwitches.Add("left_ramp_2", 1);
        bloodSwitches.Add("left_orbit", 2);
        bloodSwitches.Add("left_loop", 3);
        bloodSwitches.Add("back_left_standup", 2);

        bloodSwitches.Add("left_ramp_1", 2);
        bloodSwitches.Add("door_opto", 1 );
        bloodSwitches.Add("back_right_standup", 2);
        bloodSwitches.Add("right_ramp_1", 2 );

        bloodSwitches.Add("right_loop", 3);
        bloodSwitches.Add("right_ramp_2", 2);
        bloodSwitches.Add("right_orbit", 2);
    }
    /// <summary>
    /// Moves every switch of one row from the live set to deadSwitches; a name missing from
    /// bloodSwitches is still added to deadSwitches. An out-of-range row only writes a log line.
    /// </summary>
    public void removeSwitchesAtIndex(int index)
    {
        if (index >= 0 && index < switchListRow.Count)
        {
            foreach(string str in switchListRow[index])
            {
                bloodSwitches.Remove(str);
                deadSwitches.Add(str);
            }
        }
        else
        {
            Console.WriteLine("Invalid index.");
        }
    }
    /// <summary>
    /// Lays a one-shot ambience over the mode music and ducks the music to the mix level. After 19
    /// seconds it fades the ambience out and brings the music back to full.
    /// </summary>
    public void firstMusicRamp()
    {
        audioHelper.playAmbienceChannel("grandpa_ramp_2", 1, 1, false);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel, 1);
        delaySystem.delay("resumeGrandpaMusic", Name, 19, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1);
            audioHelper.fadeMusicChannelTo(1, 1);
        }, null);
    }
    /// <summary>
    /// Resets the chase to its starting shape and raises the hit target by one for this pass.
    /// </summary>
    public void startGrandpaChase(bool firstTime)
    {
        //phase one
        grandpaPhase = 1;

        game.lightShows.bloodSidesBeat.play(2, true);
        game.doorMode.doorScoopAutoKick = false;

        chaseSound = 1;
        game.logicMode.giFade(5, 255, -1, 255, false);
        game.doorMode.changeDoor("open", true);
        chaseActive = true;
        // UnityEngine.Random.Range with ints excludes the maximum. The direction is therefore a
        // coin flip, and the base is 1, 2 or 3, which keeps the four-wide window inside positions
        // 0 to 8.
        chaseDir = UnityEngine.Random.Range(0, 2) == 0;
        chaseSize = 4; //show 4 shots at a time; aka 3 bumps visible
        chaseBase = UnityEngine.Random.Range(1, 8 - chaseSize);
        chaseTimerStart = 100 - (game.logicMode.grandpaWins*5);
        if (chaseTimerStart < 20) chaseTimerStart = 20;
        // The first step comes after 20 ticks, whatever the step time is.
        chaseTimer = 20;
        game.lightShows.bloodYellow.play(2, false);
        chaseCounter = 0; //make sure they get hit white
        chaseCounterTarget += 1; //adv. for each pass
        rgbMode.setFade("topper", 25, true, game.kitYellow, game.kitOff);
        rgbMode.setFade("speakers", 25, true, game.kitOff, game.kitYellow);
        updateGrandpaInfoPhase1();
    }
    /// <summary>
    /// Moves the lit window by one position: it switches off the old arrows, moves chaseBase, then
    /// lights the new ones with a hit handler. The window bounces between base 0 and base 9 -
    /// chaseSize, and each turn holds for twice the step time. Example: at size 4 moving up from
    /// base 4, the base becomes 5; since 5 + 4 = 9 the window turns, and the next step waits 2 ×
    /// chaseTimerStart ticks.
    /// </summary>
    public void moveShots()
    {
        for (int x = 0; x < chaseSize; x++)
        {
            // The old arrows must go off before chaseBase changes, since they are found through
            // the current base.
            game.arrows[grandpaLoc[chaseBase + x]].modeHandlerOff(true);
        }
        if (chaseDir)
        {
            chaseBase += 1;
            if (chaseBase + chaseSize == 9)
            {
                chaseDir = false;
                chaseTimer = chaseTimerStart * 2;
            }
        }
        else
        {
            chaseBase -= 1;
            if (chaseBase == 0)
            {
                chaseDir = true;
                chaseTimer = chaseTimerStart * 2;
            }
        }
        // Recomputed at each step. It is set only on the last needed hit, and only while arrow 10
        // is inside the window.
        doorIsFinalShot = false;
        for (int x = 0; x < chaseSize; x++)
        {
            // Each lit arrow calls advanceChase1 with the handler's first argument. advanceChase1
            // uses it as the chase position 0 to 8 for shotValue and chaseChain.
            game.arrows[grandpaLoc[chaseBase + x]].modeHandler(game.arrowColorModeActive,
                "pulsing", 1, new arrowHandler((p0, p1, p2) => advanceChase1(p0)), true, chaseBase + x, 0, 0);

            // Lit chase arrows also flash blue through their handler.
            game.arrows[grandpaLoc[chaseBase + x]].setHandlerFlash(game.arrowColorBlue);

            if (chaseCounter == chaseCounterTarget - 1 && grandpaLoc[chaseBase + x] == 10)
            {
                doorIsFinalShot = true;
            }
        }
    }
    /// <summary>
    /// Handles a hit on a lit chase arrow. It stops the stepping, adds 10 seconds, and either ends
    /// the chase when the target is reached or shows the chase and schedules advanceChase2.
    /// </summary>
    public void advanceChase1(int whichShot)
    {
        chaseActive = false;
        chainNext = whichShot;
        //next chase will show in update display or update backglass
        pinAPI.led_disable("left_flipper_sneak", 1);
        // A narrower window pays more: shotValue × (5 - chaseSize) + chaseValue. Position 2
        // (500,000) at size 4 with chaseValue 1,000,000 gives 1,500,000; the same shot at size 2
        // gives 2,500,000.
        int theValue = shotValue[whichShot] * (5 - chaseSize);
        theValue += this.chaseValue;
        audioHelper.playSFX("grandpaChase" + chaseSound.ToString(), -1, false, 1, .5F, 1);
        secondsCounter += 10;
        chaseSound++;
        if (chaseSound > 4) chaseSound = 4;
        chaseCounter += 1;
        // On the last needed hit, the value goes to startCaughtDoorPrompt, which multiplies and
        // scores it; nothing is scored here in that case.
        if (chaseCounter == chaseCounterTarget)
        {
            //time to finish it off
            startCaughtDoorPrompt(theValue, whichShot);
        }
        else
        {
            // The voice clip waits 3 seconds so it follows the chase video and yell.
            delaySystem.delay("grandpaSpeech", Name, 3, () =>
            {
                playGrandpaClip();
            }, null);
            game.display.videoSplash("grandpa_chased" + chaseVideo.ToString(), 100,
                0, false, true);
            audioHelper.playSFX("chaseYell" + chaseVideo, -1, false, 1, .5F, 1);
            chaseVideo += 1;
            if(chaseVideo > 2) chaseVideo = 1;
            game.display.splashTextChunky("chased",
                game.TCMyellow,
                game.TCMblack,
                0, 14, "VICTIM CHASED!", 640, 125, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chased", "chunky",
                640, 125, 4, 4, "shake", "chainStart"
            ), "splash");

            game.display.splashTextChunky("chaseValue",
                game.TCMyellow,
                game.TCMblack,
                0, 18, game.convertScore(theValue), 640, 580, 2, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue", "chunky",
                640, 580, 5, 100, "zoom", "chainStart"
            ), "splash").setScaleTime(.2f, true);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue", "chunky",
                640, 580, 6, 6, "shake", "chainEnd"
            ), "splash");
            addModeScore(theValue, .3);

            lights.flash(game.arrowWhite, 1, game.arrowLightYellow, false);
            // The hit window keeps blinking until advanceChase2 clears it 0.4 seconds later.
            for (int x = 0; x < chaseSize; x++)
            {
                game.arrows[grandpaLoc[chaseBase + x]].modeHandlerOff(true);
                game.arrows[grandpaLoc[chaseBase + x]].modeSet(this,
                    game.arrowColorModeActive, "blinking", 1, false, false);
            }
            delaySystem.delay("advance2", Name, .4,
                () =>
                {
                   advanceChase2();
                }, null);
        }
    }
    /// <summary>
    /// Plays the next shuffled clip and wraps after index 4.
    /// </summary>
    public void playGrandpaClip()
    {
        audioHelper.playVoice(phase1chaseSpeech[speechIndex],false,false);
        speechIndex++;
        if (speechIndex > 4) speechIndex = 0;
    }
    /// <summary>
    /// Sets up the next pass: each step gets 5 ticks faster down to 20, and the window gets one
    /// narrower down to 2. The direction reverses and the base comes from chaseChain for the
    /// position just hit; for example, a hit at position 3 gives base 3. Stepping and the countdown
    /// resume after half a second, and the window first appears at the next moveShots call, one
    /// position from that base in the new direction.
    /// </summary>
    public void advanceChase2()
    {
        for (int x = 0; x < chaseSize; x++)
        {
            game.arrows[grandpaLoc[chaseBase + x]].modeOff();
        }
        if (this.chaseTimerStart > 20)
        {
            chaseTimerStart -= 5;
        }
        chaseTimer = 20;
        game.lightShows.bloodYellow.play(2, false); //prime for blood
        chaseSize -= 1;
        if (chaseSize < 2) chaseSize = 2;
        chaseDir = !chaseDir;
        chaseBase = chaseChain[chainNext];
        // The redraw shows the narrower window and the new progress count.
        update_display();
        delaySystem.delay("nextChase", Name, .5,
        () =>
        {
            chaseActive = true;
            timerActive = true;
        }, null);
    }
    /// <summary>
    /// Clamps to 0 to 255, sets GI, and colors the apron and deadbar red at half that level; 255
    /// gives red 127.
    /// </summary>
    public void setGI(int level)
    {
        if (level < 0) level = 0;
        if (level > 255) level = 255;
        game.logicMode.giSetBrightness(level);
        level = level >> 1;
        Color32 myColor = new Color32((byte)level, 0, 0, 0);
        lights.apronOn(myColor, myColor);
        lights.deadbarOn(myColor);
    }
    /// <summary>
    /// Ends the chase after the last needed hit. Points are multiplied by grandpaWins + 2, so
    /// 1,500,000 with no wins becomes 3,000,000.
    /// </summary>
    public void startCaughtDoorPrompt(int points, int whichShot)
    {
        timerActive = false;
        points *= (game.logicMode.grandpaWins + 2);
        for (int x = 0; x < chaseSize; x++)
        {
            game.arrows[grandpaLoc[chaseBase + x]].modeHandlerOff(true);
            game.arrows[grandpaLoc[chaseBase + x]].modeSet(this,
                game.arrowColorModeActive, "blinking", 1, false, false);
        }
        lightShowManager.stop_all();
        // When the last hit is position 4 (arrow 10 in grandpaLoc), the door prompt is skipped.
        // Four times the points are kept in instantValue, and phase 4 is set before shutdown so
        // evt_shutdown_complete goes on to grandpaBigShow.
        if(whichShot == 4)
        {
            instantValue = points * 4;
            grandpaPhase = 4;
            shutdown();
        }
        else
        {
            rgbMode.setFade("topper", 50, true, game.kitYellow, game.kitOff);
            rgbMode.setFade("speakers", 50, true, game.kitOff, game.kitYellow);
            audioHelper.playSFX("chaseCaughtClip", -1, false, 1, .5F, 1);

            game.display.videoSplash("grandpa_chase_caught",
                100, 0, false, true);
            game.display.splashTextChunky("chased",
                game.TCMyellow,
                game.TCMblack,
                0, 14, "VICTIM CAUGHT!", 640, 125, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chased", "chunky",
                640, 125, 4, 4, "shake", "chainStart"
            ), "splash");

            game.display.splashTextChunky("chaseValue",
                game.TCMyellow,
                game.TCMblack,
                0, 18, game.convertScore(points), 640, 580, 2, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue", "chunky",
                640, 580, 5, 100, "zoom", "chainStart"
            ), "splash").setScaleTime(.2f, true);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue", "chunky",
                640, 580, 6, 6, "shake", "chainEnd"
            ), "splash");
            addModeScore(points, .3);

            // Phase 2 lasts until startCaughtDoorPrompt3 sets phase 4.
            grandpaPhase = 2;
            // The door prompt pages appear after 4 seconds, while the window is cleared at 1.5
            // seconds and the door is armed at 2.
            delaySystem.delay("doorPrompt", Name, 4, () =>
            {
                update_display();
            }, null);
            delaySystem.delay("startCaughtDoorPrompt2", Name, 1.5, () =>
            {
                startCaughtDoorPrompt2();
            }, null);
            failReason = "DOOR STARTS SUCK";
        }
        // This GI fade runs on both branches, including the instant shutdown.
        game.logicMode.giFade(15, 255, -1, 255,false);
    }
    /// <summary>
    /// With insta true (called from startTheFeed), this only plays the prompt light show and clears
    /// the window, without arming the door or the build arrows.
    /// </summary>
    public void startCaughtDoorPrompt2(bool insta = false)
    {
        game.lightShows.doorPrompt.play(2, true);
        for (int x = 0; x < chaseSize; x++)
        {
            game.arrows[grandpaLoc[chaseBase + x]].modeOff();
        }
        if (!insta)
        {
            delaySystem.delay("startCaughtDoorPrompt3", Name, 0.5, () =>
            {
                startCaughtDoorPrompt3();
            }, null);
        }
    }
    /// <summary>
    /// Arms the door prompt: arrow 10 and the door square blink, arrows 0 and 3 raise the feed
    /// value, and a new countdown starts.
    /// </summary>
    public void startCaughtDoorPrompt3()
    {
        audioHelper.playSFX("drippingSound", 8, true);
        game.arrows[10].modeSet(this,
            game.arrowColorModeActive, "blinking", 2, false, false);
        pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 2, 1);
        game.arrows[0].modeHandler(game.arrowColorBuild, "blinking", 3,
            (AnonDelayedHandler)(() => feedBuildValue(200000, "suckBuildLeft")), false); 
        game.arrows[3].modeHandler(game.arrowColorBuild, "blinking", 3,
            (AnonDelayedHandler)(() => feedBuildValue(300000, "suckBuildRight")), false);
        game.doorMode.doorScoopAutoKick = false;
        // The countdown is a third of secondsStart, e.g. 20 seconds for 60. secondsTick at -25
        // adds 25 ticks, half a second at 50 ticks per second, to the first second.
        secondsCounter = secondsStart / 3;
        secondsTick = -25;
        timerActive = true;
        // From here on, a door scoop hit calls shutdown.
        grandpaPhase = 4;
    }
    /// <summary>
    /// The value always grows and the sound always plays; the splash text appears only if
    /// videoSplash accepts the video.
    /// </summary>
    public void feedBuildValue(int theValue, string whichSFX)
    {
        bloodSuckedValue += theValue;
        if (game.display.videoSplash("grandpa_build_suck",
            90, 0, false, true)){
            game.display.splashTextChunky("chaseValueX1",
                game.TCMyellow,
                game.TCMblack,
                0, 16,"NEW SUCK VALUE", 640, 200, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue1", "chunky",
                640, 200, 1, 100, "zoom", "single"
            ), "splash").setScaleTime(.2, true);
            game.display.splashTextChunky("chaseValueX2",
                game.TCMoffwhite,
                game.TCMblack,
                0, 18, game.convertScore(bloodSuckedValue), 640, 520, 0, 0, 1999, "center", -5);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue2", "chunky",
                640, 520, 1, 100, "zoom", "chainStart"
            ), "splash").setScaleTime(.4, true);
            game.display.addAnimatedText(
                new textAnimate(game, "chaseValue2", "chunky",
                640, 520, 6, 6, "shake", "chainEnd"
            ), "splash");
        }
        audioHelper.playSFX("jackpot_build_SFX", -1, false, 1, .5F, 1);
    }
    /// <summary>
    /// Stops the countdown and the looping drip sound on channel 8, pauses the hook lock, and asks
    /// logicMode for a named shutdown. evt_shutdown_complete continues when that shutdown finishes.
    /// </summary>
    public void shutdown()
    {
        game.hookLockMode.hookLockPause(true);
        game.hookLockMode.captiveBallHookAdvance(false);
        timerActive = false;
        audioHelper.stopSFX(8);
        lightShowManager.stop_all();
        game.logicMode.shutdown_start("grandpaShutdownWait");
    }
    /// <summary>
    /// Handles a door scoop hit by phase: in phase 4 it starts the shutdown, and in phase 10 it
    /// pays the bonus once. Otherwise it kicks the ball back by hand unless auto-kick is on or the
    /// door is the final chase shot. It returns true in every case.
    /// </summary>
    public bool evt_mode_door_scoop()
    {
        if(grandpaPhase == 4)
        {
            lightShowManager.stop_all();
            shutdown();
        }
        else if (grandpaPhase == 10 && !bloodEndBonusTriggered)
        {
            bloodEndBonus();
        }
        else
        {
            if (!game.doorMode.doorScoopAutoKick && !doorIsFinalShot)
            {
                game.display.Text("GRANDPA MANUAL KICK");
                game.doorMode.rearScoopTimer(.5, false, false, true, true);
            }
        }
        return true;
    }
    /// <summary>
    /// Only phase 4 continues into the show, so no other shutdown starts the feed.
    /// </summary>
    public bool evt_shutdown_complete()
    {
        if (grandpaPhase == 4)//have to block here
        {
            grandpaBigShow();
        }
        return true;
    }

    /// <summary>
    /// Closes the door and runs the transition: shakes at 0.4, 1.9 and 3.4 seconds, then the feed
    /// at 4.6 seconds.
    /// </summary>
    public void grandpaBigShow()
    {
        game.doorMode.changeDoor("closed", true);
        timerActive = false;
        game.arrows[10].modeOff();
        game.display.videoSplash("suckStartX", 100,
            0, false, true);
        audioHelper.playSFX("chaseMBstart", -1, false, 1, .5F, 1);
        //synchro the chase lights
        shakesLeft = 1;
        delaySystem.delay("gasShakeItsloth", Name, .4, () =>
        {
            shakeIt();
        }, null);
        delaySystem.delay("gasShakeItY", Name, 4.6, () =>
        {
            startTheFeed();
        }, null);
    }
    /// <summary>
    /// Each call shakes, plays gasChaseShows[shakesLeft + 5], and schedules the next call while
    /// shakesLeft is below 4. Starting from 1, that makes three calls using shows 6, 7 and 8.
    /// </summary>
    public void shakeIt()
    {
        game.knockershakermode.shakeItBaby(250, 25);
        game.lightShows.gasChaseShows[shakesLeft + 5].play(2, false);
        game.doorMode.leatherfaceShowTurn(50);
        shakesLeft += 1;
        if (shakesLeft < 4)
        {
            delaySystem.delay("gasShakeItXdinner", Name, 1.5, () =>
            {
                shakeIt();
            }, null);
        }
    }

    /// <summary>
    /// Begins phase 5. jumpedHere is true for the direct entry from the constructor: lighting is
    /// set at once, and the shake and light-show stop are skipped.
    /// </summary>
    public void startTheFeed(bool jumpedHere = false)
    {
        // Marks the player so that a failed or interrupted try restarts straight into the feed.
        game.players[playerIndex].grandpaGotSuck = true;
        // Speed bonus for the time left in the prompt: seconds × 5,000 × (wins + 1), so 12 seconds
        // with no wins adds 60,000. On the direct entry, secondsCounter still holds the value the
        // constructor set.
        int secondsLeftPoints = secondsCounter * (5000 * (game.logicMode.grandpaWins + 1));
        speedBonusPoints += secondsLeftPoints;
        game.logicMode.giFlash(2, 255, 2.5, 255, true);
        game.logicMode.backglass(true);
        game.logicMode.backglassBlink(1);
        rgbMode.setFlash("topper", 0, 60, game.kitRed);
        rgbMode.setFlash("speakers", 0, 60, game.kitRed);
        if (!jumpedHere)
        {
            delaySystem.delay("bloodBuilder", Name, 2, () =>
            {
                rgbMode.setFade("topper", 10, true, game.kitRed, game.kitOff);
                rgbMode.setFade("speakers", 10, true, game.kitRed, game.kitOff);
                game.logicMode.giBinaryControl(false);
                game.logicMode.setModeColor(game.arrowColorJackpot, true);
                game.logicMode.apronGI(true);
            }, null);
        }
        else
        {
            rgbMode.setFade("topper", 10, true, game.kitRed, game.kitOff);
            rgbMode.setFade("speakers", 10, true, game.kitRed, game.kitOff);
            game.logicMode.giBinaryControl(false);
            game.logicMode.setModeColor(game.arrowColorJackpot, true);
            game.logicMode.apronGI(true);
            lights.apronOn(game.arrowColorJackpot);
        }
        delaySystem.delay("tiltRevert", Name, 3, () =>
        {
            game.tiltmode.setTiltSuppress(false);
        }, null);
        game.logicMode.checkComboBarPaintButtons();
        if (!jumpedHere)
        {
            game.knockershakermode.shake_1p5_sec();
            lightShowManager.stop_all();
        }
        pinAPI.swapInsertLayers = true; //in mode, leatherface manipulates lamps
        pinAPI.lightShowEnable = false;    //in mode, leatherface manipulates lamps


        //clear arrows
        for (int x = 0; x < 14; x++)
        {
            game.arrows[x].modeHandlerOff(true);
        }
        //clear vestigal
        fillSwitchList();
        // The feed starts with a fresh switch set and an empty dead list.
        deadSwitches.Clear();
        grandpaPhase = 5;
        bloodRowCount = 0;
        audioHelper.playAmbienceChannel("grandpa_ramp_3", 0, 1, false);
        delaySystem.delay("resumeGrandpaMusic2", Name, 16, () =>
        {
            audioHelper.fadeAmbienceChannelOut(1);
            audioHelper.playMusicChannel("grandpa_env_m", 1, 1, true);
        }, null);
        game.logicMode.disableInsertPaint = true;
        game.arrows[10].modeOff();
        pinAPI.led_color("door_mode_square", 255, 255, 255, 1);
        // The built suck value is scored once, here.
        addModeScore(bloodSuckedValue, 0);
        game.doorMode.changeDoor("closed", true);
        game.arrows[10].modeOff();
        game.arrows[0].modeHandlerOff(true);
        game.arrows[3].modeHandlerOff(true);

        // instantValue is non-zero only after an instant shutdown from position 4.
        if (instantValue > 0)
        {
            StringBuilder bldr = new("INSTANT START BONUS: ");
            bldr.Append(game.convertScore(instantValue));
            game.display.splashTextChunky("suckPhaseINSTA",
                game.TCMoffwhite,
                game.TCMblack,
                0, 8, bldr.ToString(), 640, 630, 4, 0, 1999, "center", -5);
            delaySystem.delay("startCaughtDoorPrompt2X", Name, 1.5, () =>
            {
                startCaughtDoorPrompt2(true);
            }, null);
        }
        // Red hits are ignored until the timer comes back on 4 seconds later, and also while the
        // rows are filling.
        timerActive = false;
        delaySystem.delay("eject_door_scoopyAAS", Name, 4, () =>
        {
            timerActive = true;
            audioHelper.speechRange("feed_begins_", 4, false,false,false);
        }, null);
        // The feed gets its own, longer countdown in place of the prompt's time.
        secondsStart = game.calculateSeconds(90, game.logicMode.grandpaWins, 5, 60);
        secondsCounter = secondsStart+1;
        // The fill starts after 3 seconds; until then bloodState stays at 0.
        delaySystem.delay("fillTheBloodXREX", Name, 3, () =>
        {
            fillTheBlood();
        }, null);
        game.doorMode.rearScoopTimer(3, true, true, true, true);
        switchesPerLine = 0;

        //don't need to hear any other pop shots
        game.rolloverMode.rolloverShowVideo = false;
        // These switch suppressions are lifted again in endGrandpaMode.
        game.rolloverMode.anySwitchSuppress = true;
        game.slingmode.anySwitchSuppress = true;
        failReason = "RED SWITCHES DRAIN BLOOD";
        update_display();
        game.doorMode.leatherfaceSpin(1,
            UnityEngine.Random.Range(0, 10) > 5);
        // Cleared again in bloodDrainingComplete and in endGrandpaMode.
        game.logicMode.standupMaskSwitch = true;
        updateGrandpaInfoPhase2();
    }
    /// <summary>
    /// Called by mode_tick when the drain reaches row 2. Counting a victim here is what makes
    /// modeWasWon report a win. Phase 99 then stops sw_any, and update_display has no page for it
    /// until startDoorBonusPrompt runs 1.5 seconds later.
    /// </summary>
    public void bloodDrainingComplete()
    {
        totalVictimsSucked += 1;
        int theVal = 500000;

        game.display.videoSplash("grandpaBloodSuckedDry",
             100, 0, false, true);
        game.display.splashTextChunky("bloodtest",
             game.TCMoffwhite,
             game.TCMred,
             0, 16, "BLOOD DRAINED", 640, 125, 0, 0, 1999, "center", -5);

        game.display.splashTextChunky("grandpaBloodSuckedValue",
             game.TCMoffwhite,
             game.TCMred,
             0, 16, game.convertScore(theVal), 640, 580, 2, 0, 1999, "center", -5);
        game.display.addAnimatedText(
            new textAnimate(game, "grandpaBloodSuckedValue", "chunky",
            640, 580, 6, 6, "shake", "single"
        ), "splash");
        addModeScore(theVal, 0);
        game.logicMode.standupMaskSwitch = false;
        grandpaPhase = 99;
        delaySystem.delay("goForBonus", Name, 1.5, () =>
        {
            startDoorBonusPrompt();
        }, null);

    }
    /// <summary>
    /// Updates both timer texts; the texts must already exist from the current page.
    /// </summary>
    public void updateTimerText()
    {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }
    /// <summary>
    /// Writes the current superBonus into the text created by update_display for phase 10.
    /// </summary>
    public void updateSuperBonusText()
    {
        StringBuilder bldr = new("SUPER BONUS: ");
        bldr.Append(game.convertScore(superBonus));
        game.display.update_chunky_text("superBonusText", bldr.ToString());
    }
    /// <summary>
    /// Rotates the top line: chase bonus, then the sneak hint, then the speed boost line only while
    /// a booster is active, then back to the chase bonus.
    /// </summary>
    public void topPrompt()
    {
        switch (topPromptWhich)
        {
            case 0:
                game.display.update_chunky_color("nextValue", game.TCMoffwhite);
                StringBuilder bldr = new("NEXT CHASE BONUS: ");
                bldr.Append(game.convertScore(chaseValue));
                game.display.update_chunky_text("nextValue", bldr.ToString());
                topPromptWhich = 1;
                break;
            case 1:
                game.display.update_chunky_color("nextValue", game.TCMmagenta);
                game.display.update_chunky_text("nextValue", "SNEAK SHOT ADVANCES BONUS");
                pinAPI.blinkLight("left_flipper_sneak", game.arrowColorSuper, 3, 1);
                if (game.logicMode.modSpeedBooster > 0)
                {
                    topPromptWhich = 2;
                }
                else
                {
                    topPromptWhich = 0;
                }
                break;
            case 2:
                game.display.update_chunky_text("nextValue", "SPEED BOOST ACTIVE");
                topPromptWhich = 0;
                break;
        }
    }
    /// <summary>
    /// Redraws both counters; the flags choose which one gets a zoom bump. The goal is
    /// startingBloodLevel - 2 because draining stops at row 2, so a start of 18 shows BLOOD
    /// PROGRESS 0/16.
    /// </summary>
    public void updateSwitchNeed(bool zoomBumpS, bool zoomBumpR)
    {
        StringBuilder bldr = new("SWITCHES: ");
        bldr.Append(switchesPerLine);
        bldr.Append("/" + switchesPerLineTarget);
        game.display.update_chunky_text("switchesNeeded_A", bldr.ToString());
        StringBuilder bldr2 = new("BLOOD PROGRESS: ");
        bldr2.Append(bloodRowCount);bldr2.Append("/");
        int startingBloodLevelSpecial = startingBloodLevel - 2;
        bldr2.Append(startingBloodLevelSpecial);

        game.display.update_chunky_text("blood_progress_A", bldr2.ToString());
        if (zoomBumpS)
        {
            game.display.addAnimatedText(
                new textAnimate(game, "switchesNeeded_A", "chunky",
                290, 50, 108, 100, "zoom", "single"), "base").setScaleTime(.3, false);
        }
        if (zoomBumpR)
        {
            game.display.addAnimatedText(
                new textAnimate(game, "blood_progress_A", "chunky",
                900, 50, 108, 100, "zoom", "single"), "base").setScaleTime(.3, false);
        }
    }
    /// <summary>
    /// Starts filling from row 0 with the first row dark; mode_tick state 1 does the drawing.
    /// </summary>
    public void fillTheBlood()
    {
        bloodTopRow = 0;
        bloodState = 1;
        bloodFillColor = 0;
        bloodFillTimer = 5;
        audioHelper.playSFX("grandpaBloodFill", -1, false, 1, .5F, 1);
    }
    /// <summary>
    /// A red value of 0 switches the row's LEDs off whatever g and b are. Any other value is sent
    /// as red plus g and b, which default to 0 for pure red; the fades pass equal values to get
    /// grey.
    /// </summary>
    public void drawbloodRow(int whatRow, byte whatColor, byte g = 0, byte b = 0)
    {

        List<byte> rowMapping = grandpaRows[whatRow];
        for (int x = 0; x < rowMapping.Count; x++)
        {
            if (whatColor == 0)
            {
                pinAPI.led_disable(rowMapping[x], 1, false);
            }
            else
            {
                pinAPI.led_color_send(rowMapping[x], whatColor, g, b, 1, false);
            }
        }
    }
    /// <summary>
    /// Opens the door bonus window. 10,000 × (wins + 1) per second left goes to the speed bonus, so
    /// 30 seconds with 1 win gives 600,000. Lamps return to normal control and a fixed 15-second
    /// timer starts. If the timer runs out, mode_tick calls checkWinCondition, which counts as a
    /// win because a victim was counted.
    /// </summary>
    public void startDoorBonusPrompt()
    {
        int secondsLeftPoints = secondsCounter * (10000 * (game.logicMode.grandpaWins + 1));
        speedBonusPoints += secondsLeftPoints;
        pinAPI.swapInsertLayers = false; //in mode, leatherface manipulates lamps
        pinAPI.lightShowEnable = true;    //in mode, leatherface manipulates lamps
        audioHelper.playSFX("drippingSound", 8, true);
        game.lightShows.bloodDripFill.play(2, true);
        grandpaPhase = 10;
        game.arrows[10].modeSet(this,
            game.arrowColorModeActive, "blinking", 1, false, false);
        pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 1, 1);
        game.doorMode.doorScoopAutoKick = false;
        game.doorMode.changeDoor("open", true);
        update_display();
        secondsCounter = 15;
        timerActive = true;
        game.doorMode.leatherfaceSpin(20, true);
        game.logicMode.giFade(30, 255, -1, 255, false);
    }
    /// <summary>
    /// Pays the remaining superBonus once, shows it, and ends the mode 3.5 seconds later through
    /// checkWinCondition. The timer is stopped first so that an expiry cannot end the mode sooner.
    /// </summary>
    public void bloodEndBonus()
    {
        game.arrows[10].modeOff();
        timerActive = false;
        bloodEndBonusTriggered = true;
        audioHelper.stopSFX(8);
        game.knockershakermode.shake_1_sec();
        audioHelper.playSFX("grandpaBloodBoom", -1, false, 1, .5F, 1);
        game.lightShows.bloodDripFill.stop();
        game.lightShows.bloodsplosionman.play(2, false); //takes over apron and door
        //display it and show it
        game.display.videoSplash("grandpaBloodSuckedFinal",
             100, 0, false, true);
        game.display.splashTextChunky("superBonus!",
             game.TCMmagenta,
             game.TCMblack,
             0, 15, "SUPER BONUS", 640, 125, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(
            new textAnimate(game, "superBonus!", "chunky",
            640, 125, 10, 100, "zoom", "single"
        ), "splash").setScaleTime(.3, true);
        game.display.splashTextChunky("superBonusValue!",
            game.TCMmagenta,
            game.TCMblack,
            0, 15, game.convertScore(superBonus), 640, 595, 2, 0, 1999, "center", -5);
        game.display.addAnimatedText(
            new textAnimate(game, "superBonusValue!", "chunky",
            640, 595, 4, 4, "shake", "single"
        ), "splash");
        addModeScore(superBonus, .3);
        delaySystem.delay("superEndTheMode", Name, 3.5, () =>
        {
            checkWinCondition();
        }, null);
        game.doorMode.rearScoopTimer(4, true, true, true, true);
        game.logicMode.backglassBlink(2);
        lights.blink(game.arrowWhite, 2, game.arrowRed);
        game.doorMode.leatherfaceSpin(1,
            UnityEngine.Random.Range(0, 10) > 5);
    }
    /// <summary>
    /// Feed scoring. Only switch closures count, and only in phase 5 with the timer running and the
    /// rows not filling. Hits made during a drain count toward the next row.
    /// </summary>
    public void sw_any(int sw, string name, int state)
    {
        //only Grandpa Phase 2 blocking everything else
        if (state == 0) return;
        if (grandpaPhase != 5) return;
        if (!timerActive) return;

        if (bloodState == 1) return;

        if (bloodSwitches.ContainsKey(name))
        {
            rgbMode.setFlash("topper", 2, 40, game.kitRed);
            rgbMode.setFlash("speakers", 1, 30, game.kitRed);
            // Plays the sound at suckPointer; the pointer wraps at 9 and the list is reshuffled.
            audioHelper.playSFX(sucks[suckPointer], -1, false, 1, .5F, 1);
            addModeScore(perSwitchValue, 0);
            bloodSuckedTotal += perSwitchValue;
            game.logicMode.apronFlash(.2);
            lights.deadbarFlash(game.arrowWhite, .3);
            game.logicMode.backglassFlash(0.4);
            suckPointer += 1;
            if (suckPointer == 9)
            {
                suckPointer = 0;
                sucks.Shuffle();
            }
            switchesPerLine += 1;
            // Reaching the target starts draining the current top row; with target 2, every second
            // red hit drains one row.
            if (switchesPerLine >= switchesPerLineTarget)
            {
                updateSwitchNeed(true, false);
                switchesPerLine = 0;
                //New Line!
                if ((bloodTopRow & 1) == 1)
                {
                    // Plays the voice only when the top row number is odd, which is every other
                    // drained row.
                    audioHelper.speechRange("suck_hitch_", 9, false, true, true);
                }
                bloodState = 10;
                bloodFillColor = 255;
            }
            else
            {
                updateSwitchNeed(true, false);
            }
        }
        else
        {
            // Switches already drained away score nothing and only count toward the warning.
            if (deadSwitches.Contains(name))
            {
                switchNag += 1;
                // The counter resets on every third hit, even if videoSplash declines to show the
                // warning.
                if (switchNag == 3)
                {
                    switchNag = 0;
                    if (game.display.videoSplash("grandpa_bad_switch",
                        80, 0, false, true))
                    {
                        game.display.splashTextChunky("redOnly",
                             game.TCMred,
                             game.TCMblack,
                             0, 13, "RED SWITCHES ONLY", 640, 550, 0, 0, 1999, "center", -5);
                        game.display.addAnimatedText(
                             new textAnimate(game, "redOnly", "chunky",
                             640, 550, 3, 3, "shake", "single"
                         ), "splash");
                        audioHelper.playSFX("wrong_path", -1, false, 1, .5F, 1);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Acts in phase 1 only: it raises the flat chase bonus by 500,000 × (wins + 1) and scores
    /// 100,000. In other phases it returns at once.
    /// </summary>
    public bool evt_mode_left_sneakback()
    {
        if (grandpaPhase != 1) return true;
        audioHelper.playSFX("chaseYell1", -1, false, 1, .5F, 1);
        chaseValue += (500000 * (game.logicMode.grandpaWins + 1));
        game.display.videoSplash("grandpa_sneak_bonus",
            100, 0, false, true);
        game.display.splashTextChunky("sneak",
             game.TCMyellow,
             game.TCMblack,
             0, 14, "SNEAK!", 640, 200, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(
             new textAnimate(game, "sneak", "chunky",
             640, 200, 25, 100, "zoom", "single"
         ), "splash").setScaleTime(.3f, true);
        game.display.splashTextChunky("nextValueText",
            game.TCMoffwhite,
            game.TCMblack,
            0, 12, "NEW CHASE VALUE", 640, 400, 0, 0, 1999, "center", -5);
        //just increment the value
        game.display.splashTextChunky("newChaseValue",
             game.TCMyellow,
             game.TCMblack,
             0, 14, game.convertScore(chaseValue), 640, 540, 0, 0, 1999, "center", -5);
        game.display.addAnimatedText(
             new textAnimate(game, "newChaseValue", "chunky",
             640, 520, 5, 100, "zoom", "chainStart"
         ), "splash").setScaleTime(.2f, true);
        game.display.addAnimatedText(
             new textAnimate(game, "chaseValue", "chunky",
             640, 520, 6, 6, "shake", "chainEnd"
         ), "splash");
        addModeScore(100000, .3);
        return true;
    }
    public bool evt_combo_paintover()
    {
        return true; //block the combo paint from closing door, because there is an active shot
    }
    /// <summary>
    /// Remembered so that endGrandpaMode resets the hook lock.
    /// </summary>
    public bool evt_MBstackStarted()
    {
        MBstackedOnThis = true;
        return true;
    }
    /// <summary>
    /// Win test with side effects. A tilt always loses; otherwise a win needs at least one drained
    /// pool. A win clears the player's saved feed, resets the start level to 18, and enables the
    /// gas station and possibly a next mode. Each end path calls it once.
    /// </summary>
    public bool modeWasWon()
    {
        if (game.tiltmode.tilted)
        {
            return false;
        }
        bool modeWasWon = false;
        if (totalVictimsSucked > 0)
        {
            modeWasWon = true;
            game.basegamemode.setModeJustCompleted("GRANDPA");
            game.players[playerIndex].grandpaGotSuck = false;
            game.players[playerIndex].grandpaStartingBloodLevel = 18;
            if (game.logicMode.gasStationWins > 0)
            {
                if (game.doorMode.addModeStart("subU_jerry"))
                {
                    game.showTotalsMode.addNextLit(
                        "JERRY SEARCH", "jerry_thumb", "jerryModeStartPrompt");
                }
            }
            game.logicMode.gasStationEnable = true;
            game.logicMode.gasStationProgress = 0;
            game.logicMode.modeCompletedCheck(true);
            
        }
        return modeWasWon;
    }
    /// <summary>
    /// Ends the mode after the timer, the bonus or a tilt. On a win, state is recorded before the
    /// totals; on a loss, the totals are skipped when tilted.
    /// </summary>
    public void checkWinCondition()
    {
        if (modeWasWon())
        {
            setWinState();
            sendModeTotals("MODE COMPLETE");
            game.showTotalsMode.runModeTotals(false);
            endGrandpaMode();
        }
        else
        {
            setRestartState();
            if (!game.tiltmode.tilted)
            {
                sendModeTotals(failReason);
                game.showTotalsMode.runModeTotals(false);
            }
            endGrandpaMode();
        }
    }
    /// <summary>
    /// grandpaWins goes up only here, after every value of this run was computed from the old
    /// count.
    /// </summary>
    public void setWinState()
    {
        game.logicMode.grandpaWins += 1;
        game.logicMode.grandpaEnable = false;
        game.logicMode.grandpaProgress = 0;
        game.logicMode.checkForWizardModes();
        if (game.logicMode.modeEndSpeechCheck())
        {
            audioHelper.speechRange("feeding_done_", 4, false, false, false);
        }
    }
    /// <summary>
    /// Re-enables the mode. If the feed was reached, the current top row becomes the next start
    /// level: starting from 18 with 6 rows drained, the next feed fills to 12 and needs 10 rows.
    /// </summary>
    public void setRestartState()
    {
        game.logicMode.grandpaEnable = true;
        game.logicMode.grandpaProgress = 2; //so he can be fast switch character
        if (game.players[playerIndex].grandpaGotSuck)
        {
            game.players[playerIndex].grandpaStartingBloodLevel = bloodTopRow;
        }
    }
    /// <summary>
    /// Adds three rows to the totals screen; the caller decides whether runModeTotals shows them.
    /// </summary>
    public void sendModeTotals(string modeStatus = "MODE COMPLETE")
    {
        // Speed bonus points are added to the score only here; sucked points were scored per hit.
        // canShowRecord is false so the record notice does not fire again from totals.
        addModeScore(speedBonusPoints, .3, false);
        //level count
        game.showTotalsMode.addModeTotal("GRANDPA",
            "SPEED BONUS",
            game.convertScore(speedBonusPoints),
            modeStatus);
        game.showTotalsMode.addModeTotal("GRANDPA",
            "BLOOD SUCKED",
            game.convertScore(bloodSuckedTotal),
            modeStatus);
        game.showTotalsMode.addModeTotal("GRANDPA",
            "MODE TOTAL",
            game.convertScore(modeTotalScore),
            modeStatus);
    }
    /// <summary>
    /// Shared teardown for every end path. It stores a record if one was beaten, cancels this
    /// mode's delays, undoes the global changes made at start and during the feed, and puts the
    /// mode on the terminate list.
    /// </summary>
    public void endGrandpaMode()
    {
        if (modeScoreBeatFlag)
        {
            highscoreHandler.setModeNewTopScore(modeScoreObject,
                game.getCurrentPlayerIndex(),
                player_name,
                modeTotalScore);
        }
        game.logicMode.standupMaskSwitch = false;
        //clean up and remove 
        delaySystem.cancel_delayed_mode(this.Name);
        //make sure our SFX is turned off
        audioHelper.stopSFX(8);
        game.rolloverMode.anySwitchSuppress = false;
        game.slingmode.anySwitchSuppress = false;

        game.logicMode.backglass(true);
        
        pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, true);
        pinAPI.led_disable(0, LightConfig.inserts_in_RGB_lampshow, false);
        pinAPI.swapInsertLayers = false; //in mode, leatherface manipulates lamps
        pinAPI.lightShowEnable = true;    //in mode, leatherface manipulates lamps
        lightShowManager.stop_all();
        game.logicMode.giBinaryControl(true);
        game.logicMode.apronGI(true);
        game.display.Text("----------------------------------------GRANDPA MODE END");
        game.doorMode.doorScoopAutoKick = true;

        game.rolloverMode.rolloverShowVideo = true;
        //clear arrows
        for (int x = 0; x < 14; x++)
        {
            game.arrows[x].modeHandlerOff(true);
        }
        game.display.clearArrowsLCD();
        game.displaylist.clearDisplayList();
        //back to normal state
        game.logicMode.defaultComboTimers();
        game.logicMode.disableInsertPaint = false;
        game.logicMode.unpauseSelection();
        // Music, LCD state and hook lock are restored only when progressEnable returns true; the
        // ending music is also skipped on a tilt.
        if (game.logicMode.progressEnable())
        {
            if (!game.tiltmode.tilted)
            {
                audioHelper.playMusicChannel("grandpa_ramp_4", .25f, 1, false);
                game.basegamemode.LCDstate = basegameMode.gameStates.ending;
            }
            if (MBstackedOnThis)
            {
                game.hookLockMode.resetHookLock(true, true);
            }
            game.hookLockMode.captiveBallHookAdvance(true);
            game.hookLockMode.hookLockPause(false);
        }
        game.logicMode.update_lamps();
        modestarted = false;
        // Handing the mode to the terminate list is the last step, after modestarted is cleared.
        game.addToTerminateList(this.Name, this);
    }

    

    /// <summary>
    /// End of ball. It uses the same outcome test as checkWinCondition, but it adds the totals
    /// without calling runModeTotals.
    /// </summary>
    public bool evt_ball_ending()
    {
        //it's end of the ball, so do the things
        if (modeWasWon())
        {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else
        {
            setRestartState(); //since we got mode end speech, this shouldn't trigger here
            sendModeTotals(failReason);
        }
        endGrandpaMode();
        return true;
    }
    /// <summary>
    /// modeWasWon returns false while tilted, so this always takes the restart path and skips the
    /// totals.
    /// </summary>
    public bool evt_tilt()
    {
        checkWinCondition();
        return true;
    }
    /// <summary>
    /// Redraws after 0.75 seconds so the mode screen comes back once the new-player display has
    /// been shown.
    /// </summary>
    public bool evt_player_added()
    {
        delaySystem.delay("switchVideoPlayerAdd", Name, .75, () =>
        {
            update_display();
        }, null);
        return true;
    }
    public void showHurryUp()
    {
        game.display.baseTextChunky("hurry_dafuck_up",
            game.TCMyellow,
            game.TCMred,
            -5, 0, 12,"HURRY UP!", 640, 225, 2, "TCM_1", "center", 0);
    }

    /// <summary>
    /// First door prompt page; its name matches the grandpa_door_A entry that update_display queues
    /// for phases 2 and 4. It recreates the timer texts it uses.
    /// </summary>
    public bool dis_grandpa_door_A()
    {
        game.display.clearArrowsLCD();
        game.display.arrowLCD("redArrow", 640, 220, 0, 2, 0, 100, "blackArrow");
        game.display.baseTextChunky("door_starts",
            game.TCMoffwhite,game.TCMblack,
            -10, 0, 8, "DOOR STARTS", 640, 375, 0, "TCM_1", "center", 0);
        game.display.addAnimatedText(
            new textAnimate(game, "door_starts", "chunky",
            640, 375, 355, 375, "vert", "single"
        ), "base");

        game.display.baseTextChunky("blood_suck",
        game.TCMred, game.TCMblack,
        -10, 0, 10, "BLOOD SUCK", 640, 470, 0, "TCM_1", "center", 0);
        game.display.addAnimatedText(
            new textAnimate(game, "blood_suck", "chunky",
            640, 470, 4, 4, "shake", "single"
        ), "base");
        game.display.baseTextChunky("timer_left",
            game.TCMoffwhite,
            game.TCMred,
            -10, 0, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center", 0);
        game.display.baseTextChunky("timer_right",
            game.TCMoffwhite, 
            game.TCMred,
            -10, 0, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center", 0);
        updateTimerText();
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Second door prompt page, pointing at the two build arrows and using the same timer texts.
    /// </summary>
    public bool dis_grandpa_door_B()
    {
        game.display.clearArrowsLCD();
        game.display.arrowLCD("yellowArrow", 100, 422, 8, 2, 0, 100, "blackArrow");
        game.display.arrowLCD("yellowArrow", 1180, 422, -8, 2, 0, 100, "blackArrow");

        game.display.baseTextChunky("yellow_arrows",
            game.TCMyellow,
            game.TCMblack,
            -10, 0, 8, "YELLOW ARROWS", 640, 375, 0, "TCM_1", "center", 0);
        game.display.addAnimatedText(
            new textAnimate(game, "yellow_arrows", "chunky",
            640, 375, 625, 655, "hori", "single"
        ), "base");

        game.display.baseTextChunky("blood_build",
            game.TCMred, game.TCMblack,
            -10, 0, 10, "BUILD SUCK VALUE", 640, 470, 0, "TCM_1", "center", 0);
        game.display.addAnimatedText(
            new textAnimate(game, "blood_build", "chunky",
            640, 470, 4, 4, "shake", "single"
        ), "base");
        game.display.baseTextChunky("timer_left",
            game.TCMoffwhite,
            game.TCMred,
            -10, 0, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center", 0);
        game.display.baseTextChunky("timer_right",
            game.TCMoffwhite,
            game.TCMred,
            -10, 0, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center", 0);
        updateTimerText();
        game.basegamemode.draw_base_scores();
        return true;
    }
    /// <summary>
    /// Rebuilds the base display for the current phase. Phase 99 and any other value draw nothing.
    /// </summary>
    public void update_display()
    {
        game.displayUpdateTimeCheck();
        switch (grandpaPhase)
        {
            case 1:
                game.display.clearArrowsLCD();
                game.display.videoBase("grandpa_chase_prompt", -1);
                // chaseValue is appended unformatted here, while topPrompt later shows it through
                // convertScore.
                StringBuilder bldr = new StringBuilder("NEXT CHASE VALUE: ");
                bldr.Append(this.chaseValue);
                game.display.baseTextChunky("nextValue", game.TCMoffwhite, game.TCMblack,
                    -10, 0, 7, bldr.ToString(), 640, 80, 0, "TCM_1", "center", 0);
                if (game.logicMode.modSpeedBooster > 0)
                {
                    game.display.baseTextChunky("GRANDPA_speed_boost",
                    game.TCMyellow,
                    game.TCMblack,
                    -10, 0, 5, "SPEED BOOST ACTIVE", 640, 140, 4, "TCM_1", "center", 0);
                }
                
                // Starts the rotating top prompt that mode_tick runs while the chase is active.
                topPromptWhich = 0;
                topPromptTimer = 75;
                game.display.baseTextChunky("yellow_chase",
                    game.TCMoffwhite,
                    game.TCMblack,
                    -10, 0, 8, "WHITE SHOTS TO CHASE", 640, 395, 0, "TCM_1", "center", 0);
                game.display.addAnimatedText(
                    new textAnimate(game, "yellow_chase", "chunky",
                    640, 395, 630, 650, "hori", "single"
                ), "base");

                StringBuilder bldr2 = new StringBuilder("CHASE PROGRESS: ");
                bldr2.Append(chaseCounter.ToString());
                bldr2.Append("/");bldr2.Append(chaseCounterTarget.ToString());
                game.display.baseTextChunky("chase_progress",
                    game.TCMyellow,
                    game.TCMblack,
                    -10, 0, 8, bldr2.ToString(), 640, 485, 0, "TCM_1", "center", 0);
                // The number of LCD arrows drawn matches chaseSize, from 2 to 4.
                switch (chaseSize)
                {
                    case 2:
                        game.display.arrowLCD("whiteArrow", 565, 220, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 715, 220, -5, 4, 0, 100, "blackArrow");
                        break;
                    case 3:
                        game.display.arrowLCD("whiteArrow", 490, 230, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 640, 220, 0, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 790, 230, -5, 4, 0, 100, "blackArrow");

                        break;
                    case 4:
                        game.display.arrowLCD("whiteArrow", 415, 230, 10, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 565, 220, 5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 715, 220, -5, 4, 0, 100, "blackArrow");
                        game.display.arrowLCD("whiteArrow", 865, 230, -10, 4, 0, 100, "blackArrow");
                        break;
                }
                game.display.baseTextChunky("timer_left",
                    game.TCMoffwhite,
                    game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 85, 220, 0, "TCM_1", "center", 0);
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 1195, 220, 0, "TCM_1", "center", 0);
                updateTimerText();
                game.basegamemode.draw_base_scores();
                break;
            // Phases 2 and 4 alternate two pages through the display list instead of drawing
            // directly.
            case 2:
            case 4:
                game.displaylist.clearDisplayList();
                game.displaylist.addDisplayList("grandpa_door_A");
                game.displaylist.addDisplayList("grandpa_door_B");
                game.displaylist.runDisplayList();
                break;
            case 5:
                game.displaylist.clearDisplayList();
                game.display.videoBase("grandpa_switches_BG", -1);
                game.display.baseTextChunky("switchesNeeded_A",
                    game.TCMoffwhite,
                    game.TCMblack,
                    -10, 0, 7, " ", 280, 75, 0, "TCM_1", "center", 0);
                game.display.baseTextChunky("blood_progress_A",
                    game.TCMoffwhite,
                    game.TCMblack,
                    -10, 0, 7, " ", 890, 75, 0, "TCM_1", "center", 0);
                // The texts are created blank above, then filled here with the current counts.
                updateSwitchNeed(false, false);
                game.display.baseTextChunky("prompt_REDSHOTS",
                    game.TCMred,
                    game.TCMblack,
                    -10, 0, 8, "RED SHOTS DRAIN BLOOD", 640, 460, 0, "TCM_1", "center", 0);
                game.display.addAnimatedText(
                    new textAnimate(game, "prompt_REDSHOTS", "chunky",
                    640, 460, 450, 470, "vert", "single"
                ), "base");
                game.display.baseTextChunky("timer_left",
                    game.TCMoffwhite,
                    game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 85, 460, 0, "TCM_1", "center", 0);
                game.display.baseTextChunky("timer_right",
                    game.TCMoffwhite, 
                    game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 1195, 460, 0, "TCM_1", "center", 0);
                updateTimerText();
                game.basegamemode.draw_base_scores();
                break;
            case 10:
                game.display.clearArrowsLCD();
                game.display.videoBase("grandpa_bonus_BG", -1);
                game.display.baseTextChunky("superBonusText",
                    game.TCMyellow,
                    game.TCMblack,
                    -10, 0, 8, " ", 640, 80, 0, "TCM_1", "center", 0);
                updateSuperBonusText();
                game.display.arrowLCD("whiteArrow", 640, 330, 0, 2, 0, 100, "blackArrow");
                game.display.baseTextChunky("yellow_chase",
                    game.TCMyellow, game.TCMblack,
                    -10, 0, 10,  "SHOOT DOOR FOR BONUS",
                    640, 480, 0, "TCM_1", "center", 0);
                game.display.addAnimatedText(
                    new textAnimate( game, "yellow_chase", "chunky",
                    640, 480, 6, 6, "shake", "single"
                ), "base");
                game.display.baseTextChunky("timer_left",
                    game.TCMoffwhite,
                    game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 85, 80, 0, "TCM_1", "center", 0);
                game.display.baseTextChunky("timer_right",
                    game.TCMoffwhite, game.TCMred,
                    -10, 0, 8, secondsCounter.ToString(), 1195, 80, 0, "TCM_1", "center", 0);
                updateTimerText();
                game.basegamemode.draw_base_scores();
                break;
        }
    }

    public override bool update_lamps()
    {
        //we don't need lamps - all lamps use PAC LED controls
        return true;
    }
    /// <summary>
    /// Adds to the mode total and to the game score. The first time the total passes the stored
    /// top, the record notice fires (unless canShowRecord is false) and the top name becomes YOU.
    /// After that, modeTopScore follows the total so the info screen shows the live score as the
    /// top. Returns points unchanged.
    /// </summary>
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true)
    {
        modeTotalScore += points;
        if (modeTotalScore > modeTopScore)
        {
            if (!modeScoreBeatFlag)
            {
                if (canShowRecord)
                {
                    game.logicMode.scoreModeBeat(
                        modeScoreObject.modeName,
                        modeTotalScore,
                        modeTopName,
                        modeTopScore);
                }
                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
            modeTopScore = modeTotalScore;
        }
        game.addScore(points, theDelay, false);
        return points;
    }

    public bool evt_resume_game()
    {
        if (this.modestarted)
        {
            update_display();
        }
        return true;
    }
    public bool evt_update_all_displays()
    {
        if (this.modestarted)
        {
            update_display();
        }
        return true;
    }
    /// <summary>
    /// Maps the phase to one of the two info screens; phases 0 and 99 leave the screen as it is.
    /// </summary>
    public bool evt_refresh_status_screen()
    {
        switch (grandpaPhase)
        {
            case 1:
            case 2:
            case 4:
                updateGrandpaInfoPhase1();
                break;
            case 5:
            case 10:
                updateGrandpaInfoPhase2();
                break;
        }
        return true;
    }
    /// <summary>
    /// Adds time in phase 1 only; the other phases keep their countdown.
    /// </summary>
    public bool evt_addTimeToModes()
    {
        if (grandpaPhase == 1)
        {
            this.secondsCounter += 23;
            game.display.splashTextChunky("timerBonus",
                game.TCMyellow, game.TCMblack, 
                0, 8, "20 SECONDS ADDED", 640, 80, 4, 0, 1999, "center", -5);
        }
        return true;
    }
}
