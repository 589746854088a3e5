using UnityEngine;
using System.Text;

/// <summary>
/// Trough controller for the ball lifecycle: counts balls on the trough switches, loads the shooter
/// lane and auto-launches from it, retries jams, routes drains to saves or multiball bookkeeping,
/// and tracks a chase or stuck ball until it turns up.
/// </summary>
public class troughMode : Mode
{
    // --- TROUGH VARS ---
    // BALLS
    private int num_balls_locked = 0;
    public int num_balls_in_play = 0;
    public int num_balls_to_launch = 0;
    public int num_balls_to_stealth_launch = 0;
    public bool launch_in_progress = false;
    public bool ball_save_active = false;
    public string[] positionSwitches;
    public string drainswitch_string;

    public bool firstlaunch = false;
    public bool replacedBallSave = false;

    public int last_trough_count = 0;
    public int min_trough_count = 0;
    public pinballController game;
    public int max_balls_out = 0;

    public bool just_saved = false;

    public bool checking_shooter = false;

    public long ballScored;
    public bool block_one_ball_event;

    public bool ballDrained = false;
    public bool canDrain = false;   
    public int shooterLoadTries = 0;
    public int troughDefaultPower;
    public int troughTempPower;
    public int powerChangeRate = 0;

    public double VALID_SHOOTER_DELAY_TIMER = 0.5;
    public double checkShooterGap = 2;

    public bool MBoverAutomatic = true;


    public int drainSwitch_number = 1;
    public int ballsInTrough;
    public int ballsInTroughTarget;
    public int activeBalls;
    public int lockedBalls;

    public bool multiballActive = false;
    public int multiballsToLaunch = 0;

    public bool replaceBallActive = false;
    public int replacingBallCount = 0;

    public bool softBall = false;
    public bool suppressMBsavePrompt = false;
    public bool suppressRegularSavePrompt = false;

    public string ASCIItro;

    /// <summary>
    /// launch_lifecycle is the shooter-load state machine. Any value other than 0 means a load is
    /// already under way, so callers only queue counters and ballLaunchedOffShooterLane reloads
    /// them later.
    /// </summary>
    public int launch_lifecycle = 0;  // 0 = idle / 1 = loading from trough / 4 = pulsed, waiting for shooter lane switch / 5 = shooter lane loaded / 6 = validated

    public int ballsFoundOnGameStart;

    public int outlaneCount = 0;

    /// <summary>
    /// Only membership matters here: a hit on any of these switches restarts the settle and tilt
    /// windows in sw_any.
    /// </summary>
    public System.Collections.Generic.List<string> troNamesLowToHigh = new System.Collections.Generic.List<string>();

    public System.Collections.Generic.List<string> scanCompleteFunctionCalls = new System.Collections.Generic.List<string>();

    public bool waitForSettle = false;
    public int settleTimerTro = 0;
    public int manualScanTimer = 0;
    public int troTiltWindow = 0;
    public int jamScanTimer = 0;
    public int manualKickTries = 0;
    private int troughjam_count;


// constructor
    public troughMode(pinballController game, double settleTime, string jamSwitch, string[] troughSwitches) : base(game, 99999, "troughMode", "system")
    {
        this.game = game;

        firstlaunch = false;
        ball_save_active = false;
        num_balls_locked = 0;
        num_balls_in_play = 0;
        num_balls_to_launch = 0;
        num_balls_to_stealth_launch = 0;
        launch_in_progress = false;
        positionSwitches = troughSwitches;
        last_trough_count = 0;
        min_trough_count = 0;
        max_balls_out = 0;
        just_saved = false;
        checking_shooter = false;
        shooterLoadTries = 0;
        drainSwitch_number = 1;
        multiballActive = false;
        multiballsToLaunch = 0;

        troNamesLowToHigh.Add("troughjam");
        troNamesLowToHigh.Add("trough1");
        troNamesLowToHigh.Add("trough2");
        troNamesLowToHigh.Add("trough3");
        troNamesLowToHigh.Add("trough4");
        troNamesLowToHigh.Add("trough5");
        troNamesLowToHigh.Add("trough6");    
        troNamesLowToHigh.Add("trough7");

        // The coil value is cast to byte, so it wraps modulo 256 before it is stored as the base
        // jam-kick power.
        troughDefaultPower = (byte)game.coil_settings.trough.value;
    }


    //
    // --- TROUGH SPECIFIC TICK ---
    //
    public override void mode_tick()
    {
        //---trough post switch hit settle timer
        
        if (settleTimerTro > 0)
        {    
            // Counts down the 50 ticks set by sw_any. The drain scan runs once the trough has been
            // quiet that long, so a ball still rolling is not read as settled.
            settleTimerTro--;

            if(settleTimerTro == 0)    
            { 
                if (canDrain)
                {
                    drainScan();
                    manualScanTimer = 0;                    
                }

                // drainScanComplete is raised every time the settle window ends, even when
                // draining is not expected.
                game.callEvent("drainScanComplete");
            }            
        }
        else if (game.gameStarted)
        {
            if (canDrain)
            {
                // Fallback while a game runs with no trough switch activity: the trough is
                // rescanned every 51 ticks anyway.
                manualScanTimer++;

                if (manualScanTimer > 50)
                {
                    manualScanTimer = 0;
                    drainScan();
                }
            }
        }
        //---tilted trough switch window
        if (troTiltWindow > 0)
        {
            troTiltWindow--;
        }

        //---loose ball stuck - either draining or re-scheduling auto drain
        if (game.chaseDrainCheck)
        {
            // The timer is only compared with zero, never below it, so it must be armed with a
            // positive value (down_the_drain sets 200). Otherwise it keeps counting down and this
            // branch never fires.
            game.chaseDrainTimer--;
            if (game.chaseDrainTimer == 0)
            {
                game.display.Text("No new switch hits while waiting for loose ball, draining");
                // After the wait runs out the loose ball is written off: the active count drops
                // without a physical drain.
                activeBalls--;
                debugBallEvent("BALL STUCK - UNRECOVERED");
                game.chaseDrainCheck = false;
                game.basegamemode.ballDrainCheck();
            }
        }

        //---trough jam scanning for loading ball into shooter lane

        jamScanTimer++;

        // The jam check runs once every 100 ticks. Other code sets jamScanTimer negative to push
        // the next check further out, for example -900 gives 1000 ticks and -50 gives 150 ticks.
        if(jamScanTimer == 100)
        {            
            jamScanTimer = 0;
            
            // A jam is only handled while idle. During a shooter load the trough jam switch is
            // part of the normal load sequence.
            if(launch_lifecycle == 0)
            {
                if(game.getSwitchState("troughjam") == 1)
                {
                    if (troughjam_count < 5)
                    {

                        troughjam_count++;

                        // On the fifth jam sighting the error is shown, checks back off to 1000
                        // ticks, and no kick is fired this time.
                        if (troughjam_count == 5)
                        {
                            tro_info("TROUGH BALL JAM CLEAR ERROR");
                            game.errorLogger("Failed to clear trough jam switch");

                            jamScanTimer = -900;
                            troughjam_count = 0;

                            return;
                        }

                        debugBallEvent("JAM");

                        if (manualKickTries == 0)
                        {
                            // The first kick starts at default power. Each later kick adds 2, for
                            // example 40, 42, 44 and so on.
                            troughTempPower = troughDefaultPower;
                        }

                        manualKickTries++;                

                        game.display.Text("JAM DETECTED, kick #" + manualKickTries + " @ " + troughTempPower + " power");
                        coilControl.troPulse();
                        coilControl.coils["trough"].pulse(troughTempPower);
                    
                        jamScanTimer = -50;
                        troughTempPower = troughTempPower + 2;

                        // After six kicks the count goes back to 0, so the next kick returns to
                        // default power and the power ramp stays bounded.
                        if (manualKickTries > 5) 
                        {
                            game.display.Text("Resetting kick power");
                            manualKickTries = 0;
                        }

                    }
                }
                else
                {
                    manualKickTries = 0;
                    troughjam_count = 0;
                }
            }
        }
    }

    //
    // --- TROUGH SPECIFIC EVENTS ---
    //
    public bool evt_ball_started()
    {
        scanCompleteFunctionCalls.Clear();

        firstlaunch = true;
        replacedBallSave = true;

        suppressMBsavePrompt = false;
        MBoverAutomatic = true;

        return true;
    }

    public void sw_any(int sw, string name, int state)
    {
        if (troNamesLowToHigh.Contains(name))
        {
            // Any trough or jam switch edge re-arms the 50-tick settle timer. The scan only runs
            // 50 ticks after the last edge.
            settleTimerTro = 50;
            troTiltWindow = 70;
        }

        if (game.gameStarted == false) return;

        if (game.stuckBall || game.chaseBall)
        {
            if (canDrain && game.gameStarted)
            {            
                // A loose-ball wait is only cancelled by a playfield switch. Flipper, EOS and
                // shooter switches, ball-search mask switches and cabinet switches (numbers above
                // 79) are ignored because they do not show the ball moving on the playfield.
                if (game.chaseDrainCheck)
                {    
                    if(name.Contains("Flipper") || name.Contains("eos") || name.Contains("shooter"))
                    {
                        game.display.Text("----flipper abort");
                    }
                    else if (game.ballsearch.switchMaskStandard.Contains(name))
                    {
                        game.display.Text("----tro abort");
                    }
                    else if (sw > 79)
                    {
                        game.display.Text("----cab abort");
                    }
                    else
                    {
                        // A playfield hit during the countdown proves the ball is loose, so the
                        // chase ends without a drain being counted.
                        if (game.chaseDrainTimer > 0)
                        {
                            game.chaseDrainCheck = false;
                            game.chaseBall = false;
                            debugBallEvent("STUCK BALL RECOVERED ON PF");
                            stuckBallRecoveredMessage();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks up the trough from drainSwitch_number. Each occupied position means one new ball has
    /// landed, and each one is counted once. At most 7 positions are checked, and the walk stops
    /// past trough7.
    /// </summary>
    public void drainScan()
    {
        for (int i = 0; i < 7; i++)
        {
            if (drainSwitch_number > 7) break; // no balls found from a loop of one ball search

            if (game.getSwitchState(drainswitch_string) == 1) // drainswitch is current place in trough we need to reach - done every 50ms
            {
                drainSwitch_number = drainSwitch_number + 1;

                // A ball already handled through outlaneDrainLogic is only absorbed here, so its
                // save is not checked a second time.
                if (outlaneCount > 0)
                {
                    debugBallEvent("OUTLANE PRE-DRAIN LANDED: " + drainswitch_string);
                    updateDrainSwitch(drainSwitch_number);
                    outlaneCount--;
                }
                else
                {
                    debugBallEvent("DRAIN SWITCH: " + drainswitch_string + " LANDED");
                    updateDrainSwitch(drainSwitch_number);
                    checkForSaves();
                }
            }
        }

        // Deferred callbacks queued by checkDrainSettle run only after the scan, so they see the
        // updated count. The list is then cleared so each one fires once.
        foreach (string fx in scanCompleteFunctionCalls)
        {
            game.display.Text("BALL SETTLE DONE: calling: evt_" + fx + "()");
            game.callEvent(fx);
        }
        scanCompleteFunctionCalls.Clear();
    }

    /// <summary>
    /// Returns true and defers the named event while the trough is still settling. Returns false
    /// when the caller may act now, and nothing is queued in that case.
    /// </summary>
    public bool checkDrainSettle(string callWhatWhenDone = null)
    {
        if (settleTimerTro > 0)
        {
            game.display.Text("BALL SETTLE CHECK: when done call: evt_" + callWhatWhenDone + "()");
            scanCompleteFunctionCalls.Add(callWhatWhenDone);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Runs the save check early when a ball enters an outlane while a save is active. It raises
    /// outlaneCount so drainScan skips the matching trough landing.
    /// </summary>
    public void outlaneDrainLogic()
    {
        if (game.ballsavemode.standardSaveActive == true || game.ballsavemode.multiballSaveActive == true)
        {
            checkForSaves(true);
        }
    }

    public int get_num_locked_balls()
    {
        return num_balls_locked;
    }

    public void reset_lock_count()
    {
        num_balls_locked = 0;
    }

    /// <summary>
    /// Decides what a drained ball means. It is either a saved multiball ball, a lost multiball
    /// ball that steps down the multiball, a saved standard ball, or a real drain.
    /// </summary>
    public void checkForSaves(bool outlanePreDrain = false)
    {
        bool dontDrainCheck = false;

        if (outlanePreDrain)
        {
            outlaneCount++;
        }

        if (multiballActive)
        {
            if (game.ballsavemode.multiballSaveActive)
            {
                // saving MB ball
                game.display.Text("MULTIBALL SAVED");
                
                pinAPI.blinkLight("launch_arrow", game.arrowColorJackpot, 2); // this can be overwritten by the mode, fine

                // A saved multiball ball leaves play and is queued to launch again, so the active
                // count stays balanced after the relaunch.
                activeBalls--;
                multiballsToLaunch++;
                game.callEvent("MBdecrementDuringMBsave");
                if (suppressMBsavePrompt == false)
                {
                    if (game.display.videoSplash("multiball_saved_m", 25))
                    {
                        audioHelper.playSFX("multiball_saved");
                    }
                }

                // only launch if not already in the middle of loading
                if (launch_lifecycle == 0)
                {
                    game.display.Text("Loading saved MB ball into shooter lane");
                    load_shooter_lane();
                }
                else
                {
                    game.display.Text("Loading saved MB ball after current load launches | launch_lifecycle=" + launch_lifecycle);
                }
            }
            else
            {
                // its not a saved MB ball
                game.display.Text("MULTIBALL SAVE OVER - BALL DECREMENT");
                activeBalls--;

                if (game.tiltmode.tilted)
                {
                    // While tilted no multiball events fire. Only the flag is dropped at one ball,
                    // and the tilted drain is handled at the end of the method.
                    if (activeBalls == 1)
                    {
                        multiballActive = false;
                    }
                }
                else
                {

                    if (MBoverAutomatic)
                    {
                        switch (activeBalls)
                        {
                            // Balls remaining after this drain: 0 and 1 both end multiball with
                            // different events, and 2 or more just step it down. handleEvents runs
                            // each event right away.
                            case 0:
                                game.callEvent("MBzero");
                                game.handleEvents();
                                multiballActive = false;
                                debugBallEvent("MB ZERO");
                                break;
                            case 1:
                                game.callEvent("MBover");
                                game.handleEvents();
                                multiballActive = false;
                                debugBallEvent("MB OVER");
                                break;
                            default:
                                game.callEvent("MBdecrement");
                                game.handleEvents();
                                debugBallEvent("MB DEC");
                                break;
                        }
                    }
                    else
                    {
                        // With MBoverAutomatic off, the mode that owns the multiball decides when
                        // it ends.
                        game.callEvent("MBdecrementManual");
                        game.handleEvents();
                        debugBallEvent("MB DEC MANUAL");
                    }
                }
            } // end else - its not a saved MB ball
        }
        else
        {
            // standard ball
            game.display.Text("STANDARD SAVE CHECK");
            activeBalls--;
            
            if (game.ballsavemode.standardSaveActive)
            {
                // save the ball (throw away this one and load a new)
                pinAPI.blinkLight("launch_arrow", game.arrowColorJackpot, 2);

                // only show video and speak if not suppressed
                if (suppressRegularSavePrompt == false)
                {
                    if (game.display.videoSplash("ball_saved_m", 50))
                    {
                        audioHelper.playSFX("ball_save", -1, false, 0.5f, 0.5f, 1f);
                    }

                    audioHelper.speechRange("ballsave_", 9);           
                    game.callEvent("ballSaved_regular");
                }               


                // if not bonus ball, stop ballsave - otherwise bonus ball will be saved again when launched
                if (game.machinemode.bonusBallActive == false)
                {
                    game.ballsavemode.disable_save();
                }

                // set state machine in ballsave
                game.ballsavemode.savingBall = true;

                // only fire load routine if we are not already expecting a ball load - save occuring at the same time as other ball release
                if (launch_lifecycle == 0)
                {
                    load_shooter_lane();
                }
            }
            else
            {
                // ball drained
                down_the_drain();
                // down_the_drain has already handled this drain, so the tilted zero-ball check
                // below is skipped.
                dontDrainCheck = true;
            } // end else - not ball save
        } // end else - its not a MB ball
        
        if (dontDrainCheck == false && game.tiltmode.tilted && activeBalls == 0)
        {
            // lapsed multiball switch delays mean it goes 2 -> 1 -> 0
            // but the down_the_drain logic doesn't get called with a 0 balls on the playfield
            // so we need to check for it here instead
            down_the_drain();
        }
    }
    // end checkForSaves


    // handle stuck balls on game restart
    public bool evt_setup_trough()
    {
        // Clears a stuck-ball state first, then points the next expected landing at the slot above
        // the balls counted now, for example 4 balls gives trough5.
        checkStuckRelease();
        ballsFoundOnGameStart = countTroughBalls();
        updateDrainSwitch(countTroughBalls() + 1);
        return true;
    }

    public void checkStuckRelease()
    {
        if (game.stuckBall)
        {
            // The stuck state clears only when every ball is counted in the trough. The next
            // landing is then set to trough8, which is past the top, so drainScan stops at once.
            if (countTroughBalls() == game.num_balls_total)
            {
                game.display.Text("Stuck balls made it back to trough");
                stuckBallRecoveredMessage();
                game.machinemode.setStuckBallState(false);

                updateDrainSwitch(8);
            }
            else
            {
                game.display.Text("Stuck balls HAVE NOT made it back to trough");
            }
        }
    }

    /// <summary>
    /// With a stuck ball flagged, the trough counts as full with one ball short of the total.
    /// </summary>
    public bool checkTroFull()
    { 
        bool isTroFull = false;

        if (game.stuckBall)
        {
            if (countTroughBalls() == (game.num_balls_total - 1))
            {
                isTroFull = true;
            }
            else
            {
                isTroFull = false;
            }
        }
        else
        {
            if (countTroughBalls() == game.num_balls_total)
            {
                isTroFull = true;
            }
            else
            {
                isTroFull = false;
            }
        }
        game.display.Text("----------> Trough Full: " + isTroFull.ToString());
        return isTroFull;
    }

    //
    // TROUGH HELPERS 
    //

    public void replaceLockedBalls(int howMany, bool replaceBallSaveState=true)
    {
        pinAPI.blinkLight("launch_arrow", game.arrowColorJackpot, 2);

        replacedBallSave = replaceBallSaveState;
        replaceBallActive = true;
        replacingBallCount = replacingBallCount + howMany;

        game.display.Text("Replacing balls");

        // only launch if not already in the middle of loading
        if (launch_lifecycle == 0)
        {
            load_shooter_lane();
        }
    }
    
    public void addChaseBall()
    {
        pinAPI.blinkLight("launch_arrow", game.arrowColorJackpot, 2);
        game.chaseBall = true;
        replaceBallActive = true;
        replacingBallCount++;

        // only launch if not already in the middle of loading
        if (launch_lifecycle == 0)
        {
            load_shooter_lane();
        }
    }

    public void addMultiballs(int howMany)
    {
        multiballActive = true;
        multiballsToLaunch = multiballsToLaunch + howMany;

        // only launch if not already in the middle of loading
        if (launch_lifecycle == 0)
        {
            pinAPI.blinkLight("launch_arrow", game.arrowColorJackpot, 2);
            load_shooter_lane();
        }
    }

    /// <summary>
    /// Builds the switch name from the number, for example 3 gives "trough3". Numbers above 7 name
    /// no switch in the trough list.
    /// </summary>
    public void updateDrainSwitch(int theNumber)
    {
        drainSwitch_number = theNumber;
        StringBuilder drainswitch_builder = new StringBuilder("trough");
        drainswitch_builder.Append(drainSwitch_number.ToString());
        drainswitch_string = drainswitch_builder.ToString();
    }

    public int physicalBallLocked(string lockedVia = "null")
    {
        activeBalls--;
        lockedBalls++;
        debugBallEvent(lockedVia);
        
        return activeBalls;
    }

    /// <summary>
    /// A negative howMany moves balls from active back to locked.
    /// </summary>
    public void lockedToActive(int howMany, string releasedVia = "null")
    {
        // only touch the trough count - everywhere else handles physical ball count elsewhere
        activeBalls = activeBalls + howMany;
        lockedBalls = lockedBalls - howMany;
        debugBallEvent(releasedVia);
    }

    public void ballOffShooter()
    {
        ballLaunchSound();
        coilControl.coils["autofire"].pulse(-1);
    }

    public void down_the_drain()
    {

        // Drains outside a game are ignored.
        if (game.gameStarted == false) return;

        if (game.trough.canDrain) // if we're expecting to drain the ball..
        {
            if (game.chaseBall == true)
            {                 
                //---IF THERE HAS BEEN A SWITCH HIT SINCE THE TIMER ARMED

                if (game.chaseDrainCheck)
                {    
                    if (game.chaseDrainTimer > 0)
                    {
                        game.chaseDrainCheck = false;
                        game.chaseBall = false;
                        //update ball count
                        activeBalls--;
                        debugBallEvent("STUCK BALL RECOVERED IN DRAIN");
                        stuckBallRecoveredMessage();
                        game.basegamemode.ballDrainCheck();                       
                    }
                }

                //--IF THERE HAS BEEN NO SWITCH HITS, SET THE CHASE DRAIN TIMER

                else
                {                                   
                    game.display.Text("Chase ball drained - wait for loose ball 4 secs");
                    waitForStuckMessage();
                    game.chaseDrainCheck = true;
                    // The tick countdown gives the loose ball a chance to turn up before it is
                    // written off (the display calls this about 4 seconds).
                    game.chaseDrainTimer = 200;
                }
                
                // ------------------------------
            }
            else
            {
                game.basegamemode.ballDrainCheck();
            } // else - not chaseball     
        }
        else
        {
            // An unexpected drain clears any chase or stuck state, since the ball has reached the
            // trough.
            game.display.Text("________________________BALL SHOULDN'T BE DRAINING, CHECKING FOR STUCK");

            if (game.chaseBall)
            {
                game.chaseBall = false;
                game.display.Text("Clearing CHASE ball");
                stuckBallRecoveredMessage();
            }

            if (game.stuckBall)
            {               
                game.display.Text("Clearing STUCK ball");
                stuckBallRecoveredMessage();
                checkStuckRelease();
            }

        } // else we're drainstate isn't expecting the ball to be draining  
    }


    public void ballLaunchSound()
    {
        if (game.gameStarted)
        {
            audioHelper.playSFX("ball_launched_standard", -1, false, 1f, 0.5f, 1f);
        }
    }





    /// <summary>
    /// Counts balls on trough7 down to trough1 and builds a one-line picture for logs. * means a
    /// ball at the next expected landing, + means that slot is empty, o means another ball, - means
    /// an empty slot. It then appends jam and shooter state. The jam switch is not counted. It also
    /// refreshes game.ballsMissing.
    /// </summary>
    public int countTroughBalls()
    {
        int countedBalls = 0;
        StringBuilder ASCIItroBuilder = new StringBuilder("");

        for (int i = 7; i > 0; i--) // 7,6,5,4,3,2,1
        {
            StringBuilder troSwitchString = new StringBuilder("trough" + i.ToString());
            if (game.getSwitchState(troSwitchString.ToString()) == 1) // if switch number is 1 then its "active" so there's a ball in the trough
            {
                countedBalls = countedBalls + 1;
                if (drainSwitch_number == i)
                {
                    //current trough ball is where we are in the lineup to be launched next
                    ASCIItroBuilder.Append("*");
                }
                else
                {
                    //current trough ball is just sat in the trough
                    ASCIItroBuilder.Append("o");
                }
            }
            else // no ball for here in the lineup, read ASCII
            {
                if (drainSwitch_number == i)
                {
                    // there's no ball in the spot that we're linedup to launch next
                    // print something nice and simple that indicates "ball to be launched next"
                    ASCIItroBuilder.Append("+");
                }
                else
                {
                    // there's no ball in a spot that we're not lined up to launch next
                    ASCIItroBuilder.Append("-");
                }
            }
        }

        // add trou jam logic
        if (game.getSwitchState("troughjam") == 1)
        {
            ASCIItroBuilder.Append("jo");
        }
        else
        {
            ASCIItroBuilder.Append("j-");
        }

        // add shooter lane logic
        if (game.getSwitchState("shooter") == 1)
        {
            ASCIItroBuilder.Append("|o|s");
        }
        else
        {
            ASCIItroBuilder.Append("|_|s");
        }
        
        // update dependecies for other parts of the system that rely on sloppy trough count code that should be deleted
        game.ballsMissing = game.num_balls_total-countedBalls;
        ASCIItro = ASCIItroBuilder.ToString();
       
        return(countedBalls);
    }




    // handle plunge loading of ball to shooter lane wherever

    public bool is_full()
    {
        // A ball already in the shooter lane is fired off, and the trough is reported as not full.
        if (game.getSwitchState(game.machinemode.shooterswitch) == 1)
        {
            // shot an already existing ball back into lane
            ballLaunchSound();
            coilControl.coils["autofire"].pulse(-1); // change to fire

            return false;
        }
        else
        {
            if (countTroughBalls() == game.num_balls_total)
            {
                return true;
            }
            else
            {
                // we want to be permissive because of bad switches
                // hchecos trough state and (balls that should be in play + maybe 1 that is out
                // we can catch a hook lock going into the trough - very messy, need to solve in future

                // 6 balls in trough == sudden death - taken care of external so we don't need it here                

                if (countTroughBalls() == (game.num_balls_total-num_balls_locked))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }  
    }




    /// <summary>
    /// Starts a fresh load. It resets the retry count, the power ramp and the check delay to 2
    /// seconds, then holds and pulses the trough.
    /// </summary>
    public void load_shooter_lane()
    {
        game.display.Text("LOAD_SHOOTER_LANE: " + launch_lifecycle);

        launch_lifecycle = 1;
        shooterLoadTries = 0;
        troughTempPower = (byte)game.coil_settings.trough.value;
        powerChangeRate = 0;
        checkShooterGap = 2;

        coilControl.troHold();
        load_from_trough();
    }

    /// <summary>
    /// Pulses the trough and schedules check_shooter. Retries come back here through check_shooter
    /// with powerChangeRate set to 1 (load failed) or 3 (jam). The retry after a failed load keeps
    /// the previous power, and jams ramp power by 3 and wait longer each time.
    /// </summary>
    private void load_from_trough()
    {
        if (launch_lifecycle == 1)
        {
            if (shooterLoadTries == 0)
            {
                game.display.Text("LOADING BALL TO SHOOTER LANE - check load good in: " + checkShooterGap + " seconds");
                coilControl.coils["trough"].pulse(-1); // do a hardcoded pulse to avoid pops and knocks and fizzes at startup
                shooterLoadTries = 1;
            }
            else
            {
                shooterLoadTries++;
                // The fifth try reports the error and restarts the cycle at default power with a
                // 20-second check gap, so a stuck trough does not pulse quickly forever.
                if (shooterLoadTries == 5)
                {
                    if (powerChangeRate == 3)
                    {
                        tro_info("TROUGH BALL JAM ERROR");
                        game.errorLogger("Trough ball jam error");                        
                    }
                    else
                    {
                        tro_info("TROUGH LOAD ERROR");
                        game.errorLogger("Trough load to shooter lane error");
                    }


                    shooterLoadTries = 0;
                    troughTempPower = (byte)game.coil_settings.trough.value;
                    powerChangeRate = 0;
                    checkShooterGap = 20;

                    coilControl.coils["trough"].pulse(-1); // do a hardcoded last pulse to avoid pops and knocks and fizzes at startup
                    shooterLoadTries = 1;
                }
                else
                {
                    // reschedule
                    troughTempPower += powerChangeRate;
                    switch (powerChangeRate)
                    {
                        case 1:
                            checkShooterGap += 0.25;
                            break;
                        case 3:
                            checkShooterGap += 0.5;
                            break;
                    }

                    coilControl.coils["trough"].pulse(troughTempPower);
                    game.display.Text("RE-LOADING BALL TO SHOOTER LANE - clear power: " + troughTempPower + " - check load good in: " + checkShooterGap + " seconds");
                }


            }

            // State 4 means waiting for the shooter switch. sw_shooter_active moves on to 5 and
            // cancels this check. If the switch never closes, check_shooter retries.
            launch_lifecycle = 4;

            delaySystem.delay("check_Load_Good", Name, checkShooterGap, delegate () // wait for shooter lane switch to be activated and load to be detected
            {
                game.display.Text("Check Load Good triggered");
                check_shooter();
            });
        }
    }

    private void tro_info(string message)
    {
        clearTroInfo();

        game.display.baseTextChunkyCredits("tro_message", 8, message, 640, 340, 6); // top layer
        // assume using default chunky font

        int z = -50;
        int mask = 65535;
        int solid = 0;
        float opacity = 100;
        game.display.baseImage("info_slice", "tro_slice", 640, 340, z, 0f, 0, mask, solid, 0, true, true, opacity);


        delaySystem.delay("remove_tro_info", Name, 2, delegate () {
            clearTroInfo();
        });
    }

    public void clearTroInfo()
    {
        game.display.remove_chunky_text_by_name("tro_message");
        game.display.remove_image_by_name("tro_slice");
    }

    public bool sw_troughjam_active()
    {
        // During a load the jam switch is expected, so nothing changes here.
        if (launch_lifecycle != 0)
        {
            //probably in manual load lifecycle - in which case the ball is already counted as active so no double counting
        }
        else
        {
            if (jamScanTimer > 50)
            {
                // When idle, a jam switch closing brings a long pending jam check forward to at
                // most 50 ticks away.
                jamScanTimer = 50;
            }
        }

        return true;
    }

    public bool sw_troughjam_inactive()
    {
        if (launch_lifecycle != 0)
        {
            //probably in manual load lifecycle - in which case the ball is already counted as active so no double counting
            return true;
            
        }
        else
        {
            // When the switch opens during a backoff, the wait is shortened to 150 ticks.
            if (jamScanTimer < 0)
            {
                jamScanTimer = -50;
            }
        }

        return true;
    }

    //
    // --- Shooter lane - ball launched or shot back into lane ---
    //
    public bool sw_shooter_active()
    {
        if (Game.gameStarted)
        {
            game.display.Text("Shooter active: lifecycle: " + launch_lifecycle);
            
            switch (launch_lifecycle)
            {
                case 4: // after pulse in load from trough
                    // Only the first closing after a trough pulse counts as the loaded ball. It
                    // moves the next expected landing down one slot and adds one active ball.
                    launch_lifecycle = 5;

                    // count the ball in the lane
                    drainSwitch_number--;
                    updateDrainSwitch(drainSwitch_number);

                    activeBalls++;
                    debugBallEvent("SHOOTER LANE LOADED");

                    delaySystem.cancel_delayed("check_Load_Good", this.Name);

                    // After 0.5 seconds the ball is treated as settled and validate_shooter
                    // decides whether to fire.
                    delaySystem.delay("validate_shooter", Name, 0.50, delegate ()
                    {
                        validate_shooter();
                    });
                    break;

                case 5:
                    game.display.Text("----sw_shooter_active rising edge during launch_lifecycle = 5... ignoring");
                    break;

                case 6:
                    game.display.Text("----sw_shooter_active rising edge during launch_lifecycle = 6... ignoring");
                    break;


                // A shooter closing outside a load means a ball came back into the lane. It is
                // fired out after 0.75 seconds.
                default: // ball got launched or shot back into lane
                    game.display.Text(">>>>>>>>>>>>>>>>>>>>>REMOVING BALL FROM SHOOTER LANE!");
                    delaySystem.delay("scram!", Name, 0.75, delegate ()
                    {
                        ballOffShooter();
                    });
                    break;
            }
        }

        return true;
    }

    //
    // shooter lane ball validation and launching, triggers line switch logic
    //
    public void validate_shooter()
    {
        // BBQ RESTARTS WHEN BALL IN SHOOTER LANE
        game.bbqMode.shooterLoaded();
        
        // regular validation as normal
        launch_lifecycle = 6;

        if (multiballsToLaunch > 0) // prio1 - is there a launch belonging to multiball to shoot
        {
            // validated and ready to launch
            int launchPower = -1; // signature default power

            if (softBall == true)
            {
                launchPower = coilControl.launchLowest;
            }

            ballLaunchSound();
            coilControl.coils["autofire"].pulse(launchPower); // change to fire

            multiballsToLaunch--;
            debugBallEvent("MB TRO LAUNCH");

            postLaunchChecks();
        }
        else if (replacingBallCount > 0)
        {
            // validated and ready to launch
            int launchPower = -1; // signature default power

            if (softBall == true)
            {
                launchPower = coilControl.launchLowest;
            }

            ballLaunchSound();
            coilControl.coils["autofire"].pulse(launchPower); // change to fire

            replacingBallCount--;
            debugBallEvent("REPLACE TRO LAUNCH");

            postLaunchChecks();
        }
        else if (game.ballsavemode.savingBall)
        {
            coilControl.coils["autofire"].pulse(-1); // change to override
            game.ballsavemode.savingBall = false;
            debugBallEvent("BALL SAVE");

            postLaunchChecks();
        }
        else
        {
            // leave the ball loaded in the shooter lane
        }
    }
    // end validate shooter

    public void postLaunchChecks(double time = 0.2)
    {
        delaySystem.delay("ballLaunchedOffShooterLane+", Name, time, delegate ()
        {
            ballLaunchedOffShooterLane();
        });
    }

    /// <summary>
    /// Returns the lane to idle, starts ball search and the ball save on the first launch of a
    /// ball, and reloads any queued balls.
    /// </summary>
    public bool ballLaunchedOffShooterLane()
    {
        
        //stop bbq from trying to fire again        
        game.bbqMode.shooterIsLoaded = false;

        // put shooter back into idle
        launch_lifecycle = 0;

        // stop the artificial launch counter from coming on yet
        jamScanTimer = 0;


        // part 2

        if (firstlaunch)
        {
            game.display.Text(">>>-FIRST LAUNCH");
            firstlaunch = false;
            game.ballsearch.ball_first_launch();
            game.startStopWatch();
        }

        if (replacedBallSave)
        {
            replacedBallSave = false;
            game.ballsavemode.start_standard_save(game.standard_ballsave_time);
        }

        // Only one reload is scheduled per launch: queued multiball balls first, replacement balls
        // once none are left, since load_shooter_lane does not check for a load already under way.
        if (multiballsToLaunch > 0)
        {
            delaySystem.delay("loadDelayMB+", Name, 0.75, delegate () // 0.75 necessary to clear trough sensor after fizz from launch
            {
                load_shooter_lane();
            });
        }
        else
        {
            delaySystem.delay("shooterblinkoff_MB", Name, 1.5, delegate ()
            {
                pinAPI.led_disable("launch_arrow");
            });
        }

        // The replacement state only clears once no replacement balls are left to launch.
        if (replacingBallCount > 0)
        {
            if (multiballsToLaunch == 0)
            {
                delaySystem.delay("loadDelayReplace", Name, 0.75, delegate () // 0.75 necessary to clear trough sensor after fizz from launch
                {
                    load_shooter_lane();
                });
            }
        }
        else
        {
            replaceBallActive = false;

            delaySystem.delay("shooterblinkoff_replace", Name, 1.5, delegate ()
            {
                pinAPI.led_disable("launch_arrow");
            });
        }

        return true;
    }
    // end ballLaunchedOffShooterLane


    //
    // --- TROUGH DIAG - manual ball load to shooter lane
    //

    // balls_missing --- pitch event native in pitch_mode.cs - need to override here
    public override void balls_missing()
    {
        if (game.getSwitchState("troughjam") == 1)
        {
            coilControl.coils["trough"].pulse(-1);
        }
    }


    /// <summary>
    /// Runs when no shooter closing cancelled the check. A ball found on the switch is handled as a
    /// late load. Otherwise it retries and picks the power ramp: jam (3) or plain load failure (1).
    /// </summary>
    public void check_shooter()
    {
        if (game.getSwitchState("shooter") == 1)
        {
            // its there
            game.display.Text(">>--- Ball found on shooter during manual check");

            // call the pulse change routine now and not in shooter active to avoid game restart + ball on switch weirdness
            sw_shooter_active();
        }
        else
        {
            if (game.getSwitchState("troughjam") == 1)
            {
                powerChangeRate = 3;
                game.display.Text("----------TRO JAM DETECTED");
            }
            else
            {
                powerChangeRate = 1;
                game.display.Text("----------LOAD FAIL");
            }
            // failed to find it on the first hit
            launch_lifecycle = 1;

            load_from_trough();
        }
    }

    /// <summary>
    /// Counting refreshes ASCIItro and ballsMissing as a side effect, so the log line shows the
    /// current trough.
    /// </summary>
    public void debugBallEvent(string whatHappened)
    {
        int troBallCount = countTroughBalls();
        game.display.Text(ASCIItro + " ACTIVE: " + activeBalls + " LOCKED: " + lockedBalls + " HOOKED: " + game.hookLockMode.lockedHookBalls + " TRO: " + troBallCount + " <" + whatHappened + ">");
    }

    public void clearAllLockCounts()
    {
        lockedBalls = 0;        
        game.hookLockMode.lockedHookBalls = 0;
        game.hookLockMode.lastLockedBallNumber = 0;
    }

    public void stuckBallRecoveredMessage()
    {
        clearStuckInfo();
        game.display.baseTextChunkyCredits("stuck_text", 11, "STUCK BALL RECOVERED", 640, 340, 4); // top layer                 
        // assume using default chunky font

        int z = -50;
        int mask = 65535;
        int solid = 0;
        float opacity = 100;
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, z, 0f, 0, mask, solid, 0, true, true, opacity);
       
        delaySystem.delay("remove_stuck_info", Name, 2, delegate () 
        {
            clearStuckInfo();
        });        
    }

    public void clearStuckInfo()
    {
        game.display.remove_chunky_text_by_name("stuck_text");        
        game.display.remove_image_by_name("volume_info_slice");
    }

    public void waitForStuckMessage()
    {
        clearWaitStuckInfo();
        game.display.baseTextChunkyCredits("stuck_text", 11, "WAITING FOR STUCK BALL", 640, 340, 4); // top layer        
        // assume using default chunky font

        int z = -50;
        int mask = 65535;
        int solid = 0;
        float opacity = 100;
        game.display.baseImage("info_slice", "volume_info_slice", 640, 340, z, 0f, 0, mask, solid, 0, true, true, opacity);

        delaySystem.delay("remove_waitstuck_info", Name, 3.5, delegate () 
        {
            clearWaitStuckInfo();
        });
    }

    public void clearWaitStuckInfo()
    {
        game.display.remove_chunky_text_by_name("stuck_text");        
        game.display.remove_image_by_name("volume_info_slice");
    }

    /// <summary>
    /// Full reset of launch state. All named delays are cancelled so no pending load or launch
    /// fires into a new game.
    /// </summary>
    public void clearAllReplacementBalls()
    {
        replaceBallActive = false;
        replacingBallCount = 0;
        replacedBallSave = false;
        multiballsToLaunch = 0;
        softBall = false;
        suppressMBsavePrompt = false;
        suppressRegularSavePrompt = false;
        firstlaunch = false;
        launch_in_progress = false;
        num_balls_to_launch = 0;
        num_balls_to_stealth_launch = 0;
        launch_lifecycle = 0;
        shooterLoadTries = 0;
        waitForSettle = false;

        settleTimerTro = 0;
        manualScanTimer = 0;
        jamScanTimer = 0;
        manualKickTries = 0;

        powerChangeRate = 0;
        checkShooterGap = 2;

        canDrain = false;
        multiballActive = false;

        outlaneCount = 0;

        delaySystem.cancel_delayed("check_Load_Good", Name);
        delaySystem.cancel_delayed("validate_shooter", Name);
        delaySystem.cancel_delayed("loadDelayMB+", Name);
        delaySystem.cancel_delayed("loadDelayReplace", Name);
        delaySystem.cancel_delayed("shooterblinkoff_MB", Name);
        delaySystem.cancel_delayed("shooterblinkoff_replace", Name);
        delaySystem.cancel_delayed("ballLaunchedOffShooterLane+", Name);
    }
}
