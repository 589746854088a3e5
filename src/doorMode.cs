/*
 * Runs the rear door and what starts there: the door servo, the rear scoop eject, the Leatherface
 * motor on servo channel 3 timed against its home switch, a per-player queue of door modes, and
 * the Door Frenzy mode itself. mode_tick is the clock for all of it, stepping the scoop debounce,
 * the Leatherface move and timeout states, and the mode countdowns. Door Frenzy moves through
 * doorModePhase 0, 1 (a ball held on the magnet) and 2 (multiball, with a super jackpot chain
 * tracked in superJackpotPhase), pushed on by switch handlers and evt_ events.
 * attemptMagnetCapture must run before checkForMagnetCapture. evt_MBover, evt_ball_ending and
 * evt_tilt score a running mode and reset it through endDoorModeBallThing.
 */
using System.Collections.Generic;

public class doorMode : Mode {
    /// <summary>
    /// Creates one door-mode queue per player index 0 to 3. Every method that indexes doorModeList
    /// with getCurrentPlayerIndex needs these lists to exist, and evt_game_started only clears
    /// them, never recreates them.
    /// </summary>
    public doorMode(pinballController game) : base(game, 100, "doorMode", "system") {

        this.game = game;
        this.doorModeList[0] = new List<string>();
        this.doorModeList[1] = new List<string>();
        this.doorModeList[2] = new List<string>();
        this.doorModeList[3] = new List<string>();
        this.doorModePhase = 0;
    }

    pinballController game;

    // ################################ VARIABLES ################################
    
    public int[] doorServoPositions = new int[2] { 10, 175 };
    /// <summary>
    /// Door request code read by updateDoor. changeDoor writes 30 for closed and 31 for open, and
    /// evt_game_started starts each game at 30; updateDoor also accepts 0, 1, 10, 11 and 20.
    /// </summary>
    public int doorState;
    /// <summary>
    /// Written only by updateDoor. 1 is the value sw_door_opto_active handles as a closed door
    /// (knocks and closed-door starts), and 0 is the value rear_door_action handles as an open door
    /// (the scoop then counts as shot 10).
    /// </summary>
    public int doorPosition;

    /// <summary>
    /// When false, rear_door_action keeps the ball in the scoop instead of scheduling an eject;
    /// checkScoopStatus sets it back from reenableAutoKick after each successful eject.
    /// </summary>
    public bool doorScoopAutoKick = true;

    private bool timerActive;
    /// <summary>
    /// Counts mode ticks toward one second. mode_tick rolls it over at 50, so secondsCounter drops
    /// by one every 50 ticks, and only while timerActive and both game counting flags are true.
    /// </summary>
    private int secondsTick;
    private int secondsStart;
    private int secondsCounter;
    
    /// <summary>
    /// Read together with doorModeStartEnable to pick where a lit mode starts: true means a hit on
    /// the closed door (sw_door_opto_active) starts it, false means the ball entering the rear
    /// scoop (rear_door_action) does.
    /// </summary>
    public bool closedDoorStartEnable;
    public bool doorModeStartEnable;
    /// <summary>
    /// Element 0 of each queue is the mode the next door start launches. addModeStart puts new keys
    /// at the front, and sw_right_select_active moves the last key to the front.
    /// </summary>
    public List<string>[] doorModeList = new List<string>[4];
    public string doorModeWhich;
    public string doorModeStartText;

    public bool scoopLogicEnabled;
    private int currentPlayerIndex;
    
    //Dummy Door Mode Vars

    public int doorModePhase;
    /// <summary>
    /// doorModePhase is 0 before Door Frenzy starts, 1 while the first ball is held on the magnet,
    /// and 2 during multiball. doorModeStarted gates the countdown half of mode_tick and every
    /// end-of-mode handler.
    /// </summary>
    public bool doorModeStarted;
    /// <summary>
    /// True for the 1.5 s between energising the magnet in attemptMagnetCapture and
    /// checkForMagnetCapture reading the magnet_check switch.
    /// </summary>
    public bool waitForMistCheck;
    /// <summary>
    /// Set by a confirmed catch and cleared when the ball leaves, the hold times out, the button
    /// releases it or the mode ends. sw_magnet_check_inactive counts the ball leaving as a hit only
    /// while this is set.
    /// </summary>
    public bool mistBallLocked;
    /// <summary>
    /// Hold length in seconds for the current capture. It also spaces the voice prompts, sizes the
    /// ball save at half its value, and seeds the phase 1 countdown.
    /// </summary>
    private double mistCaptureTime;
    
    private string player_name;
    private mode_score modeScoreObject;
    private string winStatusString;
    
    /// <summary>
    /// Set the first time modeTotalScore passes the stored record. From then on addModeScore raises
    /// modeTopScore along with the total, and endDoorModeBallThing stores the new record.
    /// </summary>
    private bool modeScoreBeatFlag;
    private string modeTopName;
    private long modeTopScore;
    private int modeTotalScore;

    /// <summary>
    /// Set in startDoorPhase2 to the remaining countdown seconds times 25,000, and reported as
    /// SPEED BONUS by sendModeTotals.
    /// </summary>
    private int speedBonus;

    private int superJackpotValue = 23;
    /// <summary>
    /// Standard jackpot value for this run. startDoorPhase2 sets it, and every fourth standard
    /// jackpot raises it. dummyBuildSuperJackpot also multiplies it into the super value.
    /// </summary>
    private int jackpotBaseValue;
    private int jackpotTotal;
    /// <summary>
    /// Becomes true on any standard or super jackpot. modeWasWon uses it to choose between the win
    /// path and the restart path.
    /// </summary>
    private bool modeWasWonFlag;
    /// <summary>
    /// Set when the held ball is hit in phase 1. endDoorModeBallThing then raises
    /// doorFrenzyMultipler once, which feeds the split bonus and jackpot increases of later runs.
    /// </summary>
    private bool incMultiplierFlag;

    private bool doorTextZoomDir = true;
    
    /// <summary>
    /// Seconds the magnet holds the ball in the super hurry-up. The hurry-up countdown also starts
    /// from this value.
    /// </summary>
    private int hurryUpTime = 20;

    /// <summary>
    /// Door passes counted toward doorPassesMBtarget. Scoop passes count in superJackpotPhase 1 and
    /// knocks on the closed door count in superJackpotPhase 2, as set out in evt_mode_door_scoop
    /// and evt_doorKnocked.
    /// </summary>
    private int doorPassesMBcount;
    private int doorPassesMBtarget;

    /// <summary>
    /// Super jackpot chain state during phase 2: 1 counts scoop passes with the door open, 2 waits
    /// for knocks on the closed door, 3 means a magnet catch is being tried, and 10 means the ball
    /// is held for the hurry-up. 0 means idle after the mode ends.
    /// </summary>
    private int superJackpotPhase;

    /// <summary>
    /// Set right after a super jackpot. The 1.25 s delay that resetHurryUpEnable scheduled just
    /// before clears it, so only a scoop shot within that window scores a hole-in-one.
    /// </summary>
    private bool holeInOneActive;
    
    private int doorAdX;
    private int doorAdXtarget;
    private bool doorAdDir;
    private float doorZoomSize;
    private bool doorAdEnable;
    
    /// <summary>
    /// Mode ticks until updateMBprompt swaps the phase 2 prompt. It is set to 75 during the
    /// hurry-up and to 100 otherwise, which is 1.5 s or 2 s at 50 ticks a second.
    /// </summary>
    private int textTimer;
    private int textType;

    /// <summary>
    /// Set in startDoorPhase2. It chooses which pair of outer arrows updateMBprompt draws on the
    /// LCD.
    /// </summary>
    private bool standardJackpotArrows;
    
    //arrows 0-5 represent bbq arrows
    private int[] jackpotLoc = new int[6] { 0, 1, 9, 11, 2, 3 };
    /// <summary>
    /// Runs parallel to jackpotLoc: a 1 at index i lights arrow jackpotLoc[i] as a jackpot and a 0
    /// leaves it dark. For example, index 2 maps to arrow 9.
    /// </summary>
    private List<int> jackpotState = new List<int>();
    
    private int standardJackpotCount;
    /// <summary>
    /// True for 0.75 s after a successful catch. During that time sw_magnet_check_inactive ignores
    /// the ball leaving the magnet switch.
    /// </summary>
    private bool jerkWindowActive;
    
    /// <summary>
    /// Cached size of the current player's queue, refreshed by the queue methods before they use
    /// it.
    /// </summary>
    public int doorModeCount = 0;

    /// <summary>
    /// Auto-kick value that checkScoopStatus copies back into doorScoopAutoKick once the scoop is
    /// empty.
    /// </summary>
    private bool reenableAutoKick = true;
    
    /// <summary>
    /// Multiplier applied by addModeScore to every mode award. startDummyDoorPhase1 resets it to 1
    /// and may raise it for the hitchhiker character.
    /// </summary>
    private float doorMux = 1;

    /// <summary>
    /// True during calibration and homing. leatherfaceSetAngle refuses angle moves while it is set,
    /// and a home switch hit that finishes those states clears it.
    /// </summary>
    private bool leatherfaceCalibrate;

    /// <summary>
    /// Ticks left in the current timed move. leatherfaceSetAngle sets it and mode_tick counts it
    /// down to reach moveAtTarget.
    /// </summary>
    private int ticksToMoveFor;
    private bool leatherfaceSpinDirection = true;
    /// <summary>
    /// Ticks for one full motor turn. Calibration replaces it, and averageTicksOver is 1.25 times
    /// it and serves as the timeout for a lap (108 × 1.25 = 135).
    /// </summary>
    private int averageTicks = 108;
    private int averageTicksOver = 135;
    
    /// <summary>
    /// Offset added to the stored minimum CW or CCW servo values when driving the motor. Find180
    /// uses a smaller offset of 30 instead.
    /// </summary>
    private int leatherfacePositionSpeed = 70;

    /// <summary>
    /// Debounce for the rear scoop switch. mode_tick runs rear_door_action only after the switch
    /// has stayed active for 15 ticks.
    /// </summary>
    private bool doorVUKtimerActive;
    private int doorVUKrampUpTimer;

    /// <summary>
    /// Leatherface motor states stepped by mode_tick (timeouts and timed moves) and by
    /// sw_leatherface_home_active (switch hits). off means the servo is not being driven by this
    /// logic.
    /// </summary>
    public enum states {
        off,
        calibrate1,
        calibrate2,
        spinFindSwitch,
        spinStartedOnSwitch,
        moveToAngle,
        sentryPause,
        find180,
        homingCW
    };

    /// <summary>
    /// Current motor state. Every entry point resets leatherfaceTickCount when it changes this,
    /// because the timeouts in mode_tick count from that reset.
    /// </summary>
    private states leatherfaceStateNumeral;
    
    private int leatherfaceAngle;
    private int leatherfaceLastAngle;
    private int leatherfaceTargetAngle;
    private int leatherfaceSpins;
    

    /// <summary>
    /// When true, sw_leatherface_home_active returns before looking at the state, so home switch
    /// hits do not move any state on.
    /// </summary>
    public bool breakLeatherfaceSwitch;
    private int leatherfaceTickCount;
    /// <summary>
    /// Calibration laps and their summed tick counts. Only the calibrate2 branch writes them, so
    /// each new calibration adds to a running average instead of replacing it.
    /// </summary>
    private int leatherfaceCalRotateReps;
    private int leatherfaceTotalCalTicks;

    /// <summary>
    /// Angles visited in turn while sentry mode runs. sentryIndexTop tracks the count, and
    /// leatherfaceSentryStop empties the list.
    /// </summary>
    private List<int> sentryAngles = new List<int>();
    private int sentryIndex;
    private int sentryIndexTop;
    private bool sentryActive;
    private int sentryTimer;
    private int sentryTimerStart;
    /// <summary>
    /// Set by leatherfaceSentryCenter. When the current pause ends, mode_tick stops the sentry and
    /// sends the motor back to 180 instead of moving on to the next angle.
    /// </summary>
    private bool sentryResetNextMove;

    private int ballsWhacked;
    private int superWhacks;
    /// <summary>
    /// Set by evt_MBstackStarted. endDoorModeBallThing then resets the hook lock.
    /// </summary>
    private bool MBstackedOnThis;

    /// <summary>
    /// Target angle built up by the show-turn calls. It is not wrapped, so it can grow past 360.
    /// </summary>
    public int showTurnAngle;

    /// <summary>
    /// When true, the sentry stops after the last angle and fires leatherface_Sentry_Over instead
    /// of wrapping back to the first one.
    /// </summary>
    public bool sentryOneShot;

    private double slingGap = 200;
    
    /// <summary>
    /// getCurrentPlayer is 1-based, hence the -1. setWinState and setRestartState later write to
    /// this player.
    /// </summary>
    public bool evt_ball_starting() {
        player = game.players[game.getCurrentPlayer()-1];
        return true;
    }

    // ################################ CORE ################################

    // ################################ DOOR ANIMATION ################################
    public void doorAdvanceAnimation(int startX, bool dir, int endX, bool zoom = true) {
        // Only resets the zoom and turns it on; the parameters are not read here. mode_tick grows
        // and shrinks the text and turns the animation off once the doorModeAdvance text is gone.
        doorZoomSize = 90;
        doorAdEnable = true;
    }
    
    // ################################ MODE TICK ################################
    public override void mode_tick() {
        
        // Debounce for the rear scoop. 15 ticks of continuous switch activity (0.3 s at 50 ticks a
        // second) triggers one rear_door_action. The inactive handler zeroes the count, so a ball
        // that rattles out is ignored.
        if (doorVUKtimerActive) {
            doorVUKrampUpTimer++;
            if (doorVUKrampUpTimer == 15) {
                doorVUKtimerActive = false;
                doorVUKrampUpTimer = 0;
                rear_door_action();
            }
        }
        
        //animate text running into the door
        if (doorAdEnable) {
            if (!game.display.check_text("doorModeAdvance")) {
                doorAdEnable = false;
            }
            // The text scale swings by 2 per tick. From 90 it climbs to 102, where the step past
            // 100 flips it, then falls back to 88, where the step below 90 flips it again, so the
            // scale stays within 88 to 102.
            if (doorTextZoomDir == true) {
                doorZoomSize = doorZoomSize + 2.0f;
                if (doorZoomSize > 100) {
                    doorTextZoomDir = false;
                }
            }
            else {
                doorZoomSize = doorZoomSize - 2.0f;
                if (doorZoomSize < 90) {
                    doorTextZoomDir = true;
                }
            }
            game.display.update_flat_text_scale("doorModeAdvance", doorZoomSize);
        }

        // This state machine runs whether or not Door Frenzy is active. Each spinning or homing
        // state gives up through leatherfaceSwitchError if the home switch is not seen within its
        // tick limit.
        switch (leatherfaceStateNumeral) {
            case states.sentryPause:
                sentryTimer--;
                // A sentryTimerStart of 25 gives a 0.5 s pause at each angle before the next move.
                if (sentryTimer == 0) {
                    if (sentryResetNextMove) {
                        leatherfaceSentryStop();
                        leatherfaceFind180();
                    }
                    else {
                        sentryIndex++;
                        // With four angles added, sentryIndexTop is 4. The index steps 1, 2, 3 and
                        // then 4, where it either ends the one-shot run or wraps to 0.
                        if (sentryIndex == sentryIndexTop) {
                            if (sentryOneShot) {
                                game.display.Text("Leatherface Sentry Points END");
                                game.callEvent("leatherface_Sentry_Over");
                                leatherfaceSentryStop();
                                break;
                            }
                            else {
                                sentryIndex = 0;
                            }
                        }
                        // The one-shot branch has left the switch above, so the index here is
                        // always in range.
                        leatherfaceSetAngle(sentryAngles[sentryIndex]);
                    }
                }
                break;
            // A timed move ends when its tick budget is used up, with no switch involved. The only
            // exception is a target of 180, which the home switch can end early.
            case states.moveToAngle:
                ticksToMoveFor--;
                if (ticksToMoveFor == 0) {
                    moveAtTarget();
                }
                break;
            // The first calibration stage uses a fixed 150-tick limit, because no lap time is
            // known yet.
            case states.calibrate1:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > 150) {
                    leatherfaceSwitchError();
                }
                break;
            case states.calibrate2:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > averageTicksOver) {
                    leatherfaceSwitchError();
                }
                break;
            case states.spinFindSwitch:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > averageTicksOver) {
                    leatherfaceSwitchError();
                }
                break;
            case states.spinStartedOnSwitch:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > averageTicksOver) {
                    leatherfaceSwitchError();
                }
                break;
            // Returning to 180 is limited to one average lap (averageTicks) rather than the 1.25
            // times margin.
            case states.find180:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > averageTicks) {
                    leatherfaceSwitchError();
                }
                break;
            case states.homingCW:
                leatherfaceTickCount++;
                if (leatherfaceTickCount > averageTicksOver) {
                    leatherfaceSwitchError();
                }
                break;
        }
        

        // Everything below handles only Door Frenzy; the code above runs on every tick.
        if (!doorModeStarted) {
            return;
        }

        //countdown timers, flat text is for in-play, and chunky text is for out of play overlays
        if (timerActive && game.countSeconds && game.flipperAllowCounter) {
            // secondsCounter is clamped at 0 so the on-screen timer never shows a negative value.
            // The real hold timeout is the mistTimeOut delay, not this counter.
            secondsTick++;
            if (secondsTick == 50) {
                secondsTick = 0;
                switch (doorModePhase) {
                    case 1:
                        //count down 1 second per second, show on display
                        secondsCounter--;
                        if (secondsCounter < 0) {
                            secondsCounter = 0;
                        }
                        updateTimerText();
                        break;
                    case 2:
                        //update timer while in the super waiting phase
                        if (superJackpotPhase == 10) {
                            secondsCounter--;
                            if (secondsCounter < 0) {
                                secondsCounter = 0;
                            }

                            updateTimerText();
                        }
                        break;
                }
            }
        }

        // Phase 2 prompts alternate. When textTimer runs out, updateMBprompt draws the next prompt
        // and reloads the timer.
        if (doorModePhase == 2) {
            textTimer--;
            if (textTimer < 1) {
                updateMBprompt();
            }
        }
    }

    /// <summary>
    /// Stops the motor and returns to off when the home switch does not show up in time.
    /// leatherfaceCalibrate is left unchanged.
    /// </summary>
    public void leatherfaceSwitchError() {
        leatherfaceStateNumeral = states.off;
        leatherfaceTickCount = 0;
        pinAPI.disableServo(3);
    }
    
    /// <summary>
    /// Records the target as the new position. During a sentry run it cuts the servo for the pause
    /// and lets mode_tick choose the next angle; otherwise it ends the move and fires
    /// leatherface_found_angle.
    /// </summary>
    public void moveAtTarget() {
        leatherfaceAngle = leatherfaceTargetAngle;
        leatherfaceLastAngle = leatherfaceTargetAngle;
        if (sentryActive) {
            //pausing the motor here for sentry mode
            pinAPI.disableServo(3);
            sentryTimer = sentryTimerStart;
            leatherfaceStateNumeral = states.sentryPause;
        }
        else {
            leatherfaceMoveDone("leatherface_found_angle");
        }
    }

// ################################ LEATHERFACE SWITCHES ################################
    public bool sw_leatherface_home_active() {
        // Returning true here skips every state change below.
        if (breakLeatherfaceSwitch) {
            return true;
        }
        
        // Each hit of the home switch moves the motor state on. Position 180 is the angle the code
        // assigns whenever the switch is reached.
        switch (leatherfaceStateNumeral) {
            case states.spinFindSwitch:
                //found the zero point, now do a lap
                leatherfaceStateNumeral = states.spinStartedOnSwitch;
                leatherfaceTickCount = 0;
                break;
            case states.spinStartedOnSwitch:
                // Counts laps after the switch has been found. With howMany 2, the second hit ends
                // the spin, puts the position back at 180 and fires leatherface_spin_done.
                leatherfaceSpins--;
                if (leatherfaceSpins == 0) {
                    //reset target to circle position 0, which is physical position 180
                    leatherfaceAngle = 180;
                    leatherfaceLastAngle = 180;
                    leatherfaceMoveDone("leatherface_spin_done");
                }
                break;
            case states.moveToAngle:
                //make an exception here for 360/180
                if (leatherfaceTargetAngle == 180) {
                    // Snaps the position to the 180 target as soon as the switch confirms it, even
                    // if ticks remain.
                    moveAtTarget();
                }
                break;
            // find180 ends on the switch and fires the default leatherface_Move_Done event.
            case states.find180:
                leatherfaceAngle = 180;
                leatherfaceLastAngle = 180;
                leatherfaceMoveDone();
                break;
            case states.calibrate1:
                //started calibration already on the switch
                leatherfaceTickCount = 0;
                leatherfaceStateNumeral = states.calibrate2;
                game.display.Text("LF Home found, starting calibration timer...");

                break;
            case states.calibrate2:
                // Running average over every calibration lap. A first lap of 110 ticks gives an
                // average of 110 and a limit of 137 (137.5 truncated). A second lap of 106 gives
                // 216 / 2 = 108 and a limit of 135.
                leatherfaceCalRotateReps++;
                leatherfaceTotalCalTicks = leatherfaceTotalCalTicks + leatherfaceTickCount;
                averageTicks = leatherfaceTotalCalTicks / leatherfaceCalRotateReps;
                float newPlus = averageTicks * (1.25f);
                averageTicksOver = (int)newPlus;

                // Clearing this lets leatherfaceSetAngle accept moves again.
                leatherfaceCalibrate = false;
                leatherfaceAngle = 180;
                leatherfaceLastAngle = 180;

                game.display.Text("LF calibration complete, average ticks: " + averageTicks.ToString());
                leatherfaceMoveDone();

                break;
            case states.homingCW:
                // Homing is complete. The motor is at 180 again and angle moves are allowed.
                leatherfaceCalibrate = false;
                leatherfaceAngle = 180;
                leatherfaceLastAngle = 180;
                game.display.Text("LF homed!");
                leatherfaceMoveDone("leatherface_homed");
                break;
        }
        return true;
    }
    
    // ################################ LEATHERFACE LOGIC ################################

    public void leatherfaceMoveDone(string functionToCall = "leatherface_Move_Done") {
        game.display.Text("Leatherface move done, calling: " + functionToCall);
        // Common end of every successful move. It stops the motor and fires the named event, so a
        // caller can chain its next step to that event name.
        leatherfaceStateNumeral = states.off;
        leatherfaceTickCount = 0;
        pinAPI.disableServo(3);
        game.callEvent(functionToCall);
    }
    
    /// <summary>
    /// Drives the motor clockwise until the home switch is seen (calibrate1), then times one full
    /// lap (calibrate2). A running sentry is stopped first so its pauses cannot change the state.
    /// </summary>
    public void leatherfaceStartCalibrate() {
        leatherfaceSentryStop();
        pinAPI.setServo(3, (game.leatherfaceMoveMinCWStored - leatherfacePositionSpeed));

        leatherfaceTickCount = 0;
        leatherfaceStateNumeral = states.calibrate1;
        leatherfaceCalibrate = true;
        game.display.Text("LF calibration start...");
    }

    public void leatherfaceFindHome() {
        leatherfaceSentryStop();
        // Angle 180 stands for the home position, so homing there reports leatherface_homed
        // straight away without turning the motor.
        if (leatherfaceAngle == 180) {
            game.display.Text("LF already home");
            leatherfaceMoveDone("leatherface_homed");
        }
        else {
            leatherfaceCalibrate = true;
            leatherfaceLastAngle = leatherfaceAngle;
            // Clockwise drive, with the same offset from the stored minimum that calibration uses.
            pinAPI.setServo(3, (game.leatherfaceMoveMinCWStored - leatherfacePositionSpeed));
            leatherfaceStateNumeral = states.homingCW;
            leatherfaceTickCount = 0;
            game.display.Text("LF finding home...");
        }
    }


    /// <summary>
    /// Turns the motor for howMany laps counted on the home switch. direction true drives
    /// clockwise, false counter-clockwise.
    /// </summary>
    public void leatherfaceSpin(int howMany, bool direction=true) {
        leatherfaceSentryStop();
        leatherfaceSpins = howMany;
        leatherfaceSpinDirection = direction;

        if (leatherfaceSpinDirection) {
            pinAPI.setServo(3, game.leatherfaceMoveMinCWStored - leatherfacePositionSpeed);
        }
        else {
            pinAPI.setServo(3, game.leatherfaceMoveMinCCWStored + leatherfacePositionSpeed);
        }

        // Starting at 180 means the motor is on the switch, so laps are counted at once. From any
        // other angle the first switch hit only finds zero and does not count as a lap.
        if (leatherfaceAngle == 180) {
            leatherfaceStateNumeral = states.spinStartedOnSwitch;
        }
        else {
            leatherfaceStateNumeral = states.spinFindSwitch;
        }

        leatherfaceTickCount = 0;
    }

    /// <summary>
    /// Moves by dead reckoning: it picks a direction and runs for a number of ticks proportional to
    /// the angle change, with no sensor feedback. The request is ignored if the motor is already at
    /// the angle or is calibrating or homing.
    /// </summary>
    public void leatherfaceSetAngle(int newAngle) {
        if (newAngle == leatherfaceAngle) {
            return;
        }

        if (leatherfaceCalibrate) {
            return;
        }
        
        int angleDistance = 0;
        leatherfaceLastAngle = leatherfaceAngle;
        leatherfaceTargetAngle = newAngle;
        
        // A larger angle drives clockwise and a smaller one counter-clockwise. Angles are not
        // wrapped, so 360 from 180 is a 180 degree clockwise move.
        if (newAngle > leatherfaceAngle) {
            angleDistance = newAngle - leatherfaceAngle;
            pinAPI.setServo(3, game.leatherfaceMoveMinCWStored - leatherfacePositionSpeed);
        }
        else {
            angleDistance = leatherfaceAngle - newAngle;
            pinAPI.setServo(3, game.leatherfaceMoveMinCCWStored + leatherfacePositionSpeed);
        }
        
        // Ticks = averageTicks / 360 × degrees. With 108 ticks per lap, 180 to 240 is 60 × 0.3 =
        // 18 ticks and 240 to 120 is 36 ticks. The cast truncates, so 0.9 ticks becomes 0.
        double timeForRotate = averageTicks / 360.0;
        timeForRotate = timeForRotate * angleDistance;
        ticksToMoveFor = (int)timeForRotate;
        
        leatherfaceStateNumeral = states.moveToAngle;
    }

    /// <summary>
    /// Appends an angle and restarts from the first one. Callers add all angles before calling
    /// leatherfaceSentryStart.
    /// </summary>
    public void leatherfaceSentryAddPos(int angleToAdd) {
        sentryAngles.Add(angleToAdd);
        sentryIndexTop++;
        sentryIndex = 0;
    }

    /// <summary>
    /// Does nothing when no angles were added. Otherwise it moves to the first angle; moveAtTarget
    /// then starts the pause and mode_tick walks the list.
    /// </summary>
    public void leatherfaceSentryStart(int pauseBetweenMoves) {
        if (sentryAngles.Count == 0) {
            return;
        }
        
        sentryIndex = 0;
        sentryActive = true;
        sentryTimerStart = pauseBetweenMoves;
        leatherfaceSetAngle(sentryAngles[sentryIndex]);

    }

    /// <summary>
    /// Starts a show turn at an absolute angle. The default of 360 from 180 turns half a lap
    /// clockwise (54 ticks at 108 per lap).
    /// </summary>
    public void leatherfaceShowTurnStart(int angle=360) {
        showTurnAngle = angle;
        game.doorMode.leatherfaceSetAngle(showTurnAngle);
    }
    
    /// <summary>
    /// Adds to the show-turn angle each call. From 360, two calls go to 410 and 460, each a 50
    /// degree clockwise move of 15 ticks at 108 per lap.
    /// </summary>
    public void leatherfaceShowTurn(int angle=50) {
        showTurnAngle = showTurnAngle + angle;
        game.doorMode.leatherfaceSetAngle(showTurnAngle);
    }

    /// <summary>
    /// Heads back toward 180 by turning whichever way is shorter on the unwrapped angle. Below 180
    /// it turns clockwise, otherwise counter-clockwise, and the home switch ends the move in the
    /// find180 state.
    /// </summary>
    public void leatherfaceFind180() {
        if (leatherfaceAngle < 180) {
            pinAPI.setServo(3, game.leatherfaceMoveMinCWStored - 30);
        }
        else {
            pinAPI.setServo(3, game.leatherfaceMoveMinCCWStored + 30);
        }

        leatherfaceStateNumeral = states.find180;
        leatherfaceTickCount = 0;
    }

    /// <summary>
    /// Takes effect only at the end of the current sentry pause, where mode_tick stops the sentry
    /// and calls leatherfaceFind180.
    /// </summary>
    public void leatherfaceSentryCenter() {
        sentryResetNextMove = true;
    }

    /// <summary>
    /// Returns early when no sentry is running. Because of that, the calls at the start of every
    /// move method leave the state alone when no sentry is active.
    /// </summary>
    public void leatherfaceSentryStop() {
        if (sentryActive == false) {
            return;
        }

        sentryResetNextMove = false;
        leatherfaceStateNumeral = states.off;
        sentryActive = false;
        sentryAngles.Clear();
        sentryIndex = 0;
        sentryIndexTop = 0; 
    }
    
// ################################  DUMMY DOOR MODE LOGIC ################################
    public void startDummyDoorMode() {
        game.display.Text("DUMMY DOOR MODE STARTED");

        // Each win lowers the magnet hold by 2 s, down to a floor of 12 s: doorFrenzyWinMux 0
        // gives 20 s, 3 gives 14 s and 4 gives 12 s. setWinState caps the mux at 4.
        speedBonus = 0;
        //reducing mag timer with door frenzy based on difficulty
        double magTime = 20 - (game.logicMode.doorFrenzyWinMux * 2);
        if (magTime < 12) {
            magTime = 12;
        }
        audioHelper.playSFX("dummyHit_last");
        // Door Frenzy does not start here. It starts in checkForMagnetCapture when the catch is
        // confirmed, and a miss goes to evt_magnetCaptureFAIL instead.
        game.doorMode.attemptMagnetCapture(magTime);
    }
    
    /// <summary>
    /// Handles a failed catch. When doorFrenzyProgress is still 99 (not yet started), it lights the
    /// door again and re-enables the closed-door start so the player can retry.
    /// </summary>
    public bool evt_magnetCaptureFAIL() {
        //this should only be when they are 1 ball away
        if (game.logicMode.doorFrenzyProgress == 99) {
            doorModeStartEnable = true;
            closedDoorStartEnable = true;
            pinAPI.blinkLight("door_arrow", game.arrowColorModeActive, 4, 1);
            pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 4, 1);
            return true;
        }

        // A hurry-up catch attempt that missed puts the chain back into knock counting and removes
        // one pass, so a single further knock (evt_doorKnocked) tries again.
        if (doorModePhase == 2) {
            if (superJackpotPhase == 3) {
                //got caught when expected, try again
                lights.deadbarDoorClose();
                changeDoor("closed");

                superJackpotPhase = 2;
                doorPassesMBcount--;
                return true;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Starts phase 1 after a confirmed catch. It loads the mode record, resets the run totals,
    /// adds a ball to the trough while the magnet holds the first one, and starts the countdown,
    /// sentry sweep and lighting. The first ball is then hit (mistBallSmackReleaseDoorMoode),
    /// released by button, or times out, and each of these leads to startDoorPhase2.
    /// </summary>
    public void startDummyDoorPhase1() {
        //started with a door knock, doesnt happen too much anymore if they whack it the first time
        
        game.modesStartedThisGame++;
        player_name = "PLAYER " + game.getCurrentPlayer().ToString();
        modeScoreObject = highscoreHandler.getModeScoreObject("DOOR FRENZY");
        (modeTopName, modeTopScore) = highscoreHandler.getRecordsFromMode(modeScoreObject);
        winStatusString = "TOTAL WINS: " + game.logicMode.doorFrenzyWins;
        
        MBstackedOnThis = false;

        modeWasWonFlag = false;
        modeTotalScore = 0;
        modeScoreBeatFlag = false;
        doorMux = 1;
        jackpotTotal = 0;
        ballsWhacked = 0;
        superWhacks = 0;
        
        
        magnetHoldPrompts();

        audioHelper.fadeStop();
        // This value is only displayed on the capture splash. For example, doorFrenzyWinMux 2
        // shows 750,000.
        int dummyDoorBaseJackpot = 250000 * (game.logicMode.doorFrenzyWinMux + 1);

        game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
        
        audioHelper.playMusicChannel("leatherface_ramp_4", 1, 1, true);

        game.display.videoSplash("doorMagnaCaught", 100);
        if (game.logicMode.getCharacter() == "hitchhiker") {
            // The hitchhiker bonus adds 30 percent per hitchhiker win plus one. One win gives 0.6,
            // so doorMux is 1.6 and the text shows +60%. doorMux keeps this value for the rest of
            // this run.
            float dottedLine = 0.3f * (game.logicMode.hitchhikerWins + 1);
            doorMux = 1 + dottedLine;
            int strNum = (int)(dottedLine * 100);
            
            game.display.splashTextChunky("doorBonusA", game.TCMyellow, game.TCMblack, 0f, 8, "HITCHHIKER", 640, 540, 0, 3, 1999, "center");
            
            System.Text.StringBuilder parseInt = new System.Text.StringBuilder(strNum.ToString());
            parseInt.Append("%");

            game.display.splashTextChunky("doorBonusB", game.TCMyellow, game.TCMblack, 0f, 8, "CHARACTER BONUS: +" + parseInt, 640, 630, 4, 3, 1999, "center");

            game.basegamemode.changeScoreModifier("HITCHHIKER BONUS " + parseInt);
        }
        game.display.splashTextChunky("CAPTURED", game.TCMoffwhite, game.TCMred, 0f, 22, "CAPTURED!", 640, 225, 0, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "CAPTURED", "chunky", 640, 225, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "CAPTURED", "chunky", 640, 225, 4, 4, "shake", "chainEnd"), "splash");
        
        game.display.splashTextChunky("value", game.TCMoffwhite, game.TCMred, 0f, 18, game.convertScore(dummyDoorBaseJackpot), 640, 500, 2, 0.5, 1999, "center");
        audioHelper.speechRange("ball_caught_", 10, false, true, true); 
        
        // This delay is in the mode's own group, so mistBallSmackReleaseDoorMoode and a confirmed
        // catch cancel it along with the other Name delays.
        delaySystem.delay("startMistyBall", Name, 1.5, () => {
            game.combomode.showTopModeScoreSlice(modeScoreObject.modeName, modeTopName, modeTopScore);
            update_display();
        });
        
        // Setting doorFrenzyProgress to 255 takes it off 99, so a later catch in this run does not
        // call startDummyDoorPhase1 again.
        doorModeStarted = true;
        doorModePhase = 1;
        game.logicMode.doorFrenzyProgress = 255;
        game.logicMode.doorFrenzyAdvanceEnableBall = false;
        
        pinAPI.led_disable("door_arrow", 1, true);

        game.lightShows.doorMistHitPrompt.play(2, true);
        game.logicMode.killAllCombos();
        game.logicMode.combo_settings();
        game.logicMode.grinderDisable(true);
        game.showTotalsMode.resetNextLit();
        game.combomode.endSlice();
        
        game.logicMode.pauseSelection();
        game.logicMode.progressDisable();

        // Starts the on-screen countdown. mode_tick counts it down only in phases 1 and 2.
        timerActive = true;

        game.trough.softBall = true;
        // A 20 s hold gives a 10 s ball save and a display that starts at 19. The actual release
        // comes from the mistTimeOut delay at 19.5 s.
        game.ballsavemode.startMBsave(mistCaptureTime/2);
        game.trough.addMultiballs(1);
        secondsCounter = (int)(mistCaptureTime-1);
        game.knockershakermode.shakeItBaby(200, 15);
        
        rgbMode.setFade("topper", 10, true, game.kitRed, game.kitOff);
        rgbMode.setFade("speakers", 10, true, game.kitRed, game.kitOff);
        
        // The sweep visits 240, 180, 120 and 180 with a 25-tick pause at each, and wraps around
        // until startDoorPhase2 calls leatherfaceSentryCenter.
        game.doorMode.leatherfaceSentryAddPos(240);
        game.doorMode.leatherfaceSentryAddPos(180);
        game.doorMode.leatherfaceSentryAddPos(120);
        game.doorMode.leatherfaceSentryAddPos(180);
        game.doorMode.leatherfaceSentryStart(25);

        game.logicMode.setModeColor(game.arrowWhite, true);
        game.logicMode.apronGI(true);
        lights.deadbarFadeTo(game.arrowRed, 4);

        lights.blink(game.arrowRed, 1.5);;
    }
    
    /// <summary>
    /// Rebuilds the status screen from the current values. Callers run it after any change to the
    /// jackpot, super or mode totals.
    /// </summary>
    public void updateDoorInfoPhase1() {
        game.statusmode.clearInfoScreens();
        game.statusmode.addInfoScreen("DOOR FRENZY", "TOTAL WINS: " + game.logicMode.doorFrenzyWins);

        game.statusmode.addInfoDetail(0, "NEXT JACKPOT", game.convertScore(jackpotBaseValue), 0, 0);
        game.statusmode.addInfoDetail(1, "NEXT SUPER", game.convertScore(superJackpotValue), 0, 0);
        game.statusmode.addInfoDetail(2, "DOOR ADVANCES SUPER", 1, 5);
        game.statusmode.addInfoDetail(3, "MODE SCORE:", game.convertScore(modeTotalScore), 0, 0);
        game.statusmode.addInfoDetail(4, "TOP: " + game.parseCurrentPlayer(player_name, modeTopName), game.convertScore(modeTopScore), 0, 0);
    }

    /// <summary>
    /// Lowers the music to half of musicMixLevel under an ambience track, then brings it back after
    /// howLong seconds. A second call replaces the pending restore only if the delay system keys on
    /// the name.
    /// </summary>
    public void musicRamp(string rampToWhat, double howLong) {
        audioHelper.playAmbienceChannel(rampToWhat);
        audioHelper.fadeMusicChannelTo(game.musicMixLevel / 2, 1);
        
        delaySystem.delay("resumeDummyDoorMusic", Name, howLong, () => {
            audioHelper.fadeAmbienceChannelOut();
            audioHelper.fadeMusicChannelTo(1, 1);
        });
        
    }
    
    //the ball has been hit by the pinball while the magnet is still holding
    public bool mistBallSmackReleaseDoorMoode() {
        // Runs when the held ball leaves the magnet switch because the player hit it. ballsWhacked
        // grows for the end total, and all pending mode delays and prompts are cancelled.
        game.display.Text("MIST BALL SMACKED: " + superJackpotPhase);
        ballsWhacked++;
        delaySystem.cancel_delayed_mode(Name);
        delaySystem.cancel_delayed_mode("magPrompt");

        game.ballsavemode.startMBsave(mistCaptureTime / 2);
        
        // A hit during the hurry-up collects the super. A hit in phase 1 splits the ball into
        // phase 2 with the speed bonus. A hit at any other time only counts as a whack.
        if (superJackpotPhase == 10) {
            //super jackpot time!
            leatherfaceSentryStop();
            game.doorMode.leatherfaceSpin(2, false);
            superDoorJackpotCollect();
            audioHelper.playMusicChannel("mb_1", 1, 1, true);
            rgbMode.runShow(22);
            delaySystem.delay("rgbDoorSmaskSuper", Name, 0.3, () => {
                rgbMode.runShow(23);
            }, null);
            return true;
        }

        if (doorModePhase == 1) {
            incMultiplierFlag = true;
            // incMultiplierFlag is set first, so doorFrenzyMultipler rises only when the mode
            // ends, not before this phase 2 split bonus is worked out.
            startDoorPhase2(true);
            game.knockershakermode.shake_1_sec();
            rgbMode.runShow(20);
            delaySystem.delay("rgbDoorSmask", Name, 0.3, () => {
                rgbMode.runShow(21);
            }, null);
            return true; 
        }
        
        return true;
    }

    /// <summary>
    /// Schedules three voice prompts at a quarter, half and three quarters of the hold: 5, 10 and
    /// 15 s for a 20 s hold. They sit in the magPrompt group, so every cancel of that group
    /// silences them.
    /// </summary>
    public void magnetHoldPrompts() {

        delaySystem.delay("mistTimeOutWarningA", "magPrompt", mistCaptureTime / 4, () => {
            //prompt around the 1/4 way point
            audioHelper.speechRange("ball_hit_prompt_", 4, false, true, true);
        });
        
        delaySystem.delay("mistTimeOutWarningB", "magPrompt", mistCaptureTime / 2, () => {
            //prompt around the 1/2 way point
            audioHelper.speechRange("ball_hit_prompt_", 4, false, true, true);
        });
        
        //hurry warning around the 3/4 way point
        delaySystem.delay("mistTimeOutWarningC", "magPrompt", (mistCaptureTime / 4) * 3, () => {
            audioHelper.speechRange("ball_hit_hurry_", 4, false, true, true);
        });
    }

    /// <summary>
    /// Moves into multiball. The size of the jackpot base depends on gotSplit (the ball was hit)
    /// versus a timeout or manual release. It then sets up the pass counting, standard jackpot
    /// arrows and prompts for the super chain.
    /// </summary>
    public void startDoorPhase2(bool gotSplit, bool wasManualRelease = false) {
        leatherfaceSentryCenter();
        doorModePhase = 2;
        game.trough.softBall = false;
        
        game.lightShows.doorMistHitPrompt.stop();
        // The super value restarts at 1,000,000 here only. After this, builds, manual releases and
        // later supers add to it without resetting it.
        superJackpotValue = 1000000;
        
        if (gotSplit) {
            // A split doubles both parts of the base. With doorFrenzyWinMux 1 and a player
            // doorFrenzyBaseValue of 100,000, the base is 1,000,000 + 200,000 = 1,200,000, against
            // 500,000 + 100,000 on the timeout path.
            jackpotBaseValue = 500000 * (game.logicMode.doorFrenzyWinMux + 1);
            jackpotBaseValue += game.players[game.getCurrentPlayerIndex()].doorFrenzyBaseValue*2;
            
            game.lightShows.doorMistSplit.play(2, false);
            game.display.videoSplash("doorReleased", 100);
            
            audioHelper.playSFX("doorReleased");
            audioHelper.speechRange("ball_hit_good_", 4, false, true, true);
            
            int tempValue = 0;
            int tempHold = secondsCounter;
            if (tempHold < 0) {
                tempHold = 0;
            }
            // With 8 seconds left and doorFrenzyMultipler 1, the award is 200,000 + 750,000 =
            // 950,000, which addModeScore then scales by doorMux.
            speedBonus = tempHold * 25000;
            tempValue += speedBonus;
            tempValue += game.logicMode.doorFrenzyMultipler * 750000;
            addModeScore(tempValue);
            
            game.display.splashTextChunky("whackedValueA", game.TCMoffwhite, game.TCMblack, 0f, 16, "BALL RELEASED!", 640, 400, 0, 0, 1999, "center");
            game.display.addAnimatedText(new textAnimate(game, "whackedValueA", "chunky", 640, 400, 6, 6, "shake", "single"), "splash");
            
            game.display.splashTextChunky("whackedValueB", game.TCMred, game.TCMblack, 0f, 16, game.convertScore(tempValue), 640, 580, 5, 0, 1999, "center");

            delaySystem.cancel_delayed("mistTimeOutWarning", Name);
        }
        else {
            if (wasManualRelease == false) {
                game.display.videoSplash("doorTimedOut", 100);
                audioHelper.playSFX("doorTimedOut");
            }
            else {
                // This runs after the super value was reset above, so a manual release starts the
                // super at 1,500,000.
                manualRelease(500000);
                audioHelper.playSFX("doorTimedOut");
            }
            jackpotBaseValue = 250000 * (game.logicMode.doorFrenzyWinMux + 1);
            jackpotBaseValue += game.players[game.getCurrentPlayerIndex()].doorFrenzyBaseValue;
            game.lightShows.doorMistFailRelease.play(2, false);
            audioHelper.speechRange("ball_timeout_", 5, false, true, true);
        }

        audioHelper.playMusicChannel("mb_1", 1, 1, true);
        
        delaySystem.delay("doorModePhase2", Name, 1.5, () => update_display());
        // The door opens 2 s into multiball, so scoop passes can be counted in superJackpotPhase
        // 1.
        delaySystem.delay("doorModePhase2door", Name, 2, () => {
            lights.deadbarDoorOpen();
            changeDoor("open");
        });
        delaySystem.delay("superPrompt", "magPrompt", 4, () => {
            audioHelper.speechRange("door_super_start_prompt_", 5, false, true, true);
        });
        
        /*
        Setup Base Game
        */
        doorPassesMBtarget = game.logicMode.doorFrenzyWinMux + 3;

        // doorPassesMBtarget is doorFrenzyWinMux + 3. For mux 0 that means two scoop passes close
        // the door and one knock brings it to 3 for the catch. resetHurryUpEnable(false) zeroes
        // the count and sets superJackpotPhase 1 without opening the door yet.
        resetHurryUpEnable(false);

        //text timer, common for insert and MB bg's, counts down to it's next swap
        textTimer = 75;
        // updateMBprompt increments textType before drawing, so starting from 2 the first prompt
        // shown is type 1.
        textType = 2;

        standardJackpotArrows = true;
        hurryUpTime = 20;

        //set knocker arrows
        game.arrows[10].modeSet(this, game.TCMyellow, "blinking", 2);
        
        game.ballsavemode.startMBsave(game.standard_MBsave_time);

        //background light stuff
        lights.deadbarFadeBetweenCross(game.arrowWhite, game.arrowRed, 1);
        lights.apronFadeBetweenCross(game.arrowVeryDarkRed, game.arrowWhite, 1);

        spawnStandardJackpotArrows();
        // One clockwise lap on the home switch marks the split. The sentry has already been told
        // to center, so this spin stops it first.
        game.doorMode.leatherfaceSpin(1, true);
        
        delaySystem.delay("doorMBfade", Name, 0.7, () => {
            rgbMode.setFade("speakers", 20, true, game.kitOrange, game.kitOff);
            rgbMode.setFade("topper", 20, true, game.kitOff, game.kitRed);
        });

        updateDoorInfoPhase1();
    }
    
    /// <summary>
    /// Lights four of the six jackpot arrows at random and turns off every other arrow except 10,
    /// which is the door arrow. Each lit arrow reports its slot index 0 to 5 to
    /// standardDoorJackpotCollect.
    /// </summary>
    public void spawnStandardJackpotArrows() {
        for (int i = 0; i < 14; i++) {
            if (i != 10) {
                game.arrows[i].modeHandlerOff(true);
            }
        }
        
        // Four ones and two zeros are shuffled, so exactly four arrows are lit each time the set
        // is spawned.
        jackpotState.Clear();
        jackpotState.Add(1);
        jackpotState.Add(1);
        jackpotState.Add(1);
        jackpotState.Add(1);
        jackpotState.Add(0);
        jackpotState.Add(0);
        jackpotState.Shuffle();

        standardJackpotCount = 0;

        // The lambdas capture constant indexes, so each handler reports a fixed slot whatever
        // jackpotState holds later.
        if (jackpotState[0] == 1) {
            game.arrows[jackpotLoc[0]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(0)), true);
        }
                      
        if (jackpotState[1] == 1) {
            game.arrows[jackpotLoc[1]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(1)), true);
        }
                      
        if (jackpotState[2] == 1) {
            game.arrows[jackpotLoc[2]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(2)), true);
        }
                      
        if (jackpotState[3] == 1) {
            game.arrows[jackpotLoc[3]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(3)), true);
        }
                      
        if (jackpotState[4] == 1) {
            game.arrows[jackpotLoc[4]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(4)), true);
        }
                      
        if (jackpotState[5] == 1) {
            game.arrows[jackpotLoc[5]].modeHandler(game.arrowColorJackpot, "blinking", 2, new AnonDelayedHandler(() => standardDoorJackpotCollect(5)), true);
        }
    }

    /// <summary>
    /// Replaces all fourteen arrows, the door arrow included, with super builders during the
    /// hurry-up. Outer pairs add more than inner ones: arrows 9 and 11 pass 4, arrows 0 and 3 pass
    /// 2, and arrows 1 and 2 pass 1 to dummyBuildSuperJackpot.
    /// </summary>
    public void spawnSuperJackpotArrows() {
        //clear all standard shoot arrows
        for (int i = 0; i < 14; i++) {
            game.arrows[i].modeHandlerOff(true);
        }

        pinAPI.blinkLight("door_kill_square", game.TCMmagenta, 1, 1);

        game.arrows[0].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(2)), false);
        game.arrows[3].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(2)), false);
        game.arrows[9].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(4)), false);
        game.arrows[11].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(4)), false);
        game.arrows[1].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(1)), false);
        game.arrows[2].modeHandler(game.arrowColorBuild, "blinking", 2, new AnonDelayedHandler(() => dummyBuildSuperJackpot(1)), false);
    }

    /// <summary>
    /// Restarts the super chain at pass counting: count 0 and superJackpotPhase 1. After 1.25 s it
    /// clears holeInOneActive and sets the door arrow blinking. Passing true also reopens the door.
    /// </summary>
    public void resetHurryUpEnable(bool openDoor) {
        //standard
        doorPassesMBcount = 0;
        doorScoopAutoKick = true;
        superJackpotPhase = 1;

        //set yellow hole in one arrow to flash, then blink yellow
        game.arrows[10].modeOff();
        delaySystem.delay("grueEatsYou", Name, 1.25, () => {
            holeInOneActive = false;
            game.arrows[10].modeSet(this, game.TCMyellow, "blinking", 4);
        });

        if (openDoor) {
            lights.deadbarDoorOpen();
            changeDoor("open");
        }
    }

    /// <summary>
    /// Adds jackpotBaseValue × 2 × mux to the super value. With a base of 750,000, a shot at arrow
    /// 9 (mux 4) adds 6,000,000.
    /// </summary>
    public void dummyBuildSuperJackpot(int mux) {
        int baseTotal = jackpotBaseValue * 2 * mux;
        superJackpotValue = superJackpotValue + baseTotal;

        updateDoorInfoPhase1();
        lights.apronFlash(game.arrowYellow, 0.5);
        audioHelper.playSFX("dummyHitRelease");

        game.display.videoSplash("doorValueSplashBG", 100);
        game.display.splashTextChunky("new_super_A", game.TCMyellow, game.TCMred, 0f, 8, "NEW SUPER JACKPOT VALUE", 640, 440, 0, 0, 1999, "center");
        game.display.splashTextChunky("new_super", game.TCMyellow, game.TCMred, 0f, 16, game.convertScore(superJackpotValue), 640, 580, 2, 0, 1999, "center");
    }

    /// <summary>
    /// Scores one standard jackpot at the current base value through addModeScore and adds it to
    /// jackpotTotal. Any jackpot marks the mode as won.
    /// </summary>
    public void standardDoorJackpotCollect(int whichShot) {
        if (modeWasWonFlag == false) {
            modeWasWonFlag = true;
        }
        
        
        int tempIncrementValue = jackpotBaseValue;

        jackpotTotal += tempIncrementValue;
        rgbMode.setFlash("topper", 0, 30, game.kitWhite);
        rgbMode.setFlash("speakers", 0, 30, game.kitWhite);
        game.logicMode.backglassFlash(0.5);
        
        game.display.videoSplash("doorMagnaCaught", 100);
        
        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMoffwhite, game.TCMred, game.rotationToggle, 18, "DOOR JACKPOT", 640, 250, 0, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2);
        game.display.splashTextChunky("jpValue", game.TCMoffwhite, game.TCMred, game.rotationToggle, 22, game.convertScore(tempIncrementValue), 640, 470, 2, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 470, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 470, 4, 4, "shake", "chainEnd"), "splash");

        addModeScore(tempIncrementValue);
        audioHelper.playSFX("dummyHitRelease");
        delaySystem.delay("jackpotVoice", Name, 0.75, () => {
            audioHelper.speechRange("door_jackpot_", 6, false, true, true);
        });

        delaySystem.delay("changeJackpotShotsB", Name, 1.5, () => update_display());
        
        // After the fourth collect the base rises by 250,000 × doorFrenzyMultipler (500,000 at
        // multiplier 2), and a fresh set of four arrows appears 1 s later.
        // spawnStandardJackpotArrows resets the count.
        standardJackpotCount++;
        if (standardJackpotCount == 4) {
            jackpotBaseValue += 250000 * game.logicMode.doorFrenzyMultipler;
            updateDoorInfoPhase1();
            delaySystem.delay("changeJackpotShotsA", Name, 1, () => spawnStandardJackpotArrows());
        }
        
        lights.blink(game.arrowRed, 1, game.arrowLightRed);
        // Range(0,10) returns 0 to 9, so the spin is clockwise only for 6 to 9, four times in ten.
        game.doorMode.leatherfaceSpin(1, UnityEngine.Random.Range(0,10) > 5);
    }

    /// <summary>
    /// Collects the super while the ball is held in the hurry-up. It scores the current super
    /// value, stops the countdown, raises the next pass target by one, reopens the door for a new
    /// pass cycle and respawns the standard arrows.
    /// </summary>
    public void superDoorJackpotCollect() {
        pinAPI.led_disable("door_kill_square", 1, true);
        game.knockershakermode.shake_1p5_sec();
        if (modeWasWonFlag == false) {
            modeWasWonFlag = true;
        }
        rgbMode.setFlash("topper", 0, 30, game.kitMagenta);
        rgbMode.setFlash("speakers", 0, 30, game.kitMagenta);
        
        game.logicMode.backglassBlink(1.5);

        delaySystem.delay("doorMBfade", Name, 1, () => {
            rgbMode.setFade("speakers", 20, true, game.kitOrange, game.kitOff);
            rgbMode.setFade("topper", 20, true, game.kitOff, game.kitRed);
        });
        
        game.display.videoSplash("doorMagnaCaught", 100);
        game.toggleRot();
        game.display.splashTextChunky("jackpot", game.TCMoffwhite, game.TCMred, game.rotationToggle, 16, "SUPER JACKPOT", 640, 250, 0, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jackpot", "chunky", 640, 250, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2);
        game.display.splashTextChunky("jpValue", game.TCMmagenta, game.TCMblack, game.rotationToggle, 20, game.convertScore(superJackpotValue), 640, 470, 2, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 470, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "jpValue", "chunky", 640, 470, 8, 8, "shake", "chainEnd"), "splash");
        // The super goes through addModeScore, so doorMux scales it. jackpotTotal adds the
        // unscaled value.
        addModeScore(superJackpotValue, 0.25);
        jackpotTotal += superJackpotValue;
        delaySystem.delay("superjackpotVoice", "magPrompt", 0.75, () => {
            audioHelper.speechRange("door_super_collect_", 8, false, true, true);
        });
        timerActive = false;
        audioHelper.playSFX("dummyHitRelease");
        game.lightShows.doorMistHitPrompt.play(2, false);
        // Each super makes the next cycle one pass longer: a target of 3 becomes 4, so three scoop
        // passes close the door and one knock then brings it to 4.
        doorPassesMBtarget++;
        superWhacks++;
        
        resetHurryUpEnable(true);
        // Set after resetHurryUpEnable, whose 1.25 s delay clears it again. That delay is the
        // hole-in-one window.
        holeInOneActive = true;
        
        spawnStandardJackpotArrows();
        lights.blink(game.arrowMagenta, 2, game.arrowYellow);
        game.doorMode.leatherfaceSpin(2, UnityEngine.Random.Range(0,10) > 5);

        delaySystem.delay("updateBGunderX", Name, 0.5, () => update_display());
    }

    /// <summary>
    /// Fired by rear_door_action for every scoop entry that is not a mode start. In
    /// superJackpotPhase 1 it scores a hole-in-one or counts a pass toward the door closing.
    /// </summary>
    public bool evt_mode_door_scoop() {
        //score standard jackpot!
        if (doorModePhase == 2) {
            if (superJackpotPhase == 1) {
                //standard jackpot collect
                delaySystem.cancel_delayed_mode("magPrompt");
                
                // A hole-in-one uses up the scoop shot, so it does not also count as a pass.
                if (holeInOneActive) {
                    holeInOneActive = false;
                    scoreHoleInOne();
                }
                else {
                    doorPassesMBcount++;
                    game.display.videoSplash("doorSuperAdvance", 100);
                    
                    // At target 3 the first pass shows 1/2 and the second closes the door. Knocks
                    // on the closed door (evt_doorKnocked) then supply the last pass.
                    if (doorPassesMBcount == doorPassesMBtarget-1) {
                        //door close on hitting door again too fast
                        audioHelper.playSFX("dummyHitRelease");
                        lights.deadbarDoorClose();
                        changeDoor("closed");
                        
                        // A tighter sweep of 220 to 140 with 20-tick pauses while the door is
                        // closed. checkForMagnetCapture later replaces it.
                        game.doorMode.leatherfaceSentryAddPos(220);
                        game.doorMode.leatherfaceSentryAddPos(180);
                        game.doorMode.leatherfaceSentryAddPos(140);
                        game.doorMode.leatherfaceSentryAddPos(180);
                        game.doorMode.leatherfaceSentryStart(20);

                        superReminder();
                        //light the prompt arrow!!!
                        superJackpotPhase = 2;
                        game.arrows[10].modeSet(this, game.TCMmagenta, "blinking", 1);
                        game.display.splashTextFlat("doorSuperReadyText", game.TCMblack, 0, 18, "READY", 950, 525, 4, 0, 1999, "center");
                    }
                    else
                    {
                        audioHelper.playSFX("dummyTimeout");
                        audioHelper.speechRange("door_super_keepdoing_thru_", 5, false, true, true);
                        // Text built as count/(target-1). For example, the first pass at target 3
                        // shows 1/2.
                        System.Text.StringBuilder tempBuildCount = new System.Text.StringBuilder(doorPassesMBcount.ToString());
                        tempBuildCount.Append("/");
                        tempBuildCount.Append(doorPassesMBtarget-1);
                        game.arrows[10].modeSet(this, game.TCMyellow, "blinking", 4);

                        //this shows the count that runs into the door
                        game.display.splashTextFlat("doorModeAdvance", game.TCMblack, 0, 26, tempBuildCount.ToString(), 950, 525, 0, 0.25f, 1999, "center");
                        game.doorMode.doorAdvanceAnimation(1614, true, 950);
                    }
                }
            }
        }
        
        return true;
    }

    public void scoreHoleInOne() {
        // superWhacks counts supers collected this run and is at least 1 here: 2,000,000 after one
        // super and 4,000,000 after two, before doorMux.
        int incValue = 2000000 * superWhacks;

        game.display.videoSplash("doorMagnaCaught", 100);
        
        game.display.splashTextChunky("jackpotH", game.TCMoffwhite, game.TCMred, 4f, 20, "HOLE-IN-ONE", 640, 250, 0, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jackpotH", "chunky", 640, 250, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.2);
        game.display.addAnimatedText(new textAnimate(game, "jackpotH", "chunky", 640, 250, 8, 8, "shake", "chainEnd"), "splash");
        game.display.splashTextChunky("jpValueH", game.TCMmagenta, game.TCMblack, 4f, 20, game.convertScore(incValue), 640, 470, 2, 0, 1999, "center");
        game.display.addAnimatedText(new textAnimate(game, "jpValueH", "chunky", 640, 470, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
        game.display.addAnimatedText(new textAnimate(game, "jpValueH", "chunky", 640, 470, 10, 10, "shake", "chainEnd"), "splash");

        audioHelper.playSFX("doorHoleInOne");
        lights.blink(game.arrowWhite, 2, game.arrowLightBlue);
        game.knockershakermode.knockerCounts(1, -1, 0.8);

        addModeScore(incValue);
    }
    
    
    /// <summary>
    /// Repeats every 6 s by rescheduling itself in the magPrompt group. It stops only when that
    /// group is cancelled, which a catch, a scoop jackpot or the end of the mode does.
    /// </summary>
    public void superReminder() {
        audioHelper.speechRange("door_super_ready_hit_", 4, false, true, true);
        delaySystem.delay("reminderCeption", "magPrompt", 6, () => superReminder());
    }
    

    
    /// <summary>
    /// Fired by sw_door_opto_active for hits on the closed door. Only in superJackpotPhase 2 does a
    /// hit count as a pass.
    /// </summary>
    public bool evt_doorKnocked() {
        if (doorModePhase == 2) {
            if (superJackpotPhase == 2) {
                doorPassesMBcount++;
                // The final pass awards 50,000 × target, opens the door without sound, and tries
                // to catch the ball for hurryUpTime seconds. superJackpotPhase 3 lets a miss fall
                // back through evt_magnetCaptureFAIL.
                if (doorPassesMBcount == doorPassesMBtarget) {
                    //super jackpot ready SUCCESS
                    game.addScore((50000 * doorPassesMBtarget));
                    superJackpotPhase = 3;
                    game.arrows[10].modeSet(this, game.TCMmagenta, "blinking", 1);
                    game.doorMode.changeDoor("open", true);
                    attemptMagnetCapture(hurryUpTime);
                    lights.deadbarBlink(game.arrowRed, 0.5);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Marks that a hook lock multiball was stacked on this run, so endDoorModeBallThing resets the
    /// hook lock.
    /// </summary>
    public bool evt_MBstackStarted() {
        MBstackedOnThis = true;
        return true;
    }
    
    /// <summary>
    /// Books a win: progress starts again from 0, the win count rises and the difficulty mux rises
    /// up to 4. The door frenzy entry is taken off this player's door queue.
    /// </summary>
    public void setWinState() {
        //handle wins
        player.doorFrenzyAdvanceEnablePlayer = false;
        game.logicMode.doorFrenzyProgress = 0;
        game.logicMode.doorFrenzyWins++;
        if (game.logicMode.doorFrenzyWinMux < 4) {
            game.logicMode.doorFrenzyWinMux++;
        }
        // The progress target rises by 3 up to 12. For example, 6 becomes 9 and 10 becomes 12.
        game.logicMode.doorFrenzyProgressTarget = game.logicMode.doorFrenzyProgressTarget + 3;
        if (game.logicMode.doorFrenzyProgressTarget > 12) {
            game.logicMode.doorFrenzyProgressTarget = 12;
        }
        

        game.doorMode.removeModeStart("subJ_dummydoor");
        game.logicMode.checkForWizardModes();
    }

    /// <summary>
    /// Default 99 is the progress value at which checkForMagnetCapture starts Door Frenzy and
    /// evt_magnetCaptureFAIL re-lights the door, so a lost run can be restarted straight away.
    /// </summary>
    public void setRestartState(int state = 99) {
        //handle restart
        game.logicMode.doorFrenzyProgress = state;
        player.doorFrenzyAdvanceEnablePlayer = true;
        game.logicMode.doorFrenzyAdvanceEnableBall = player.doorFrenzyAdvanceEnablePlayer;
    }

    public void sendModeTotals(string modeStatus="MODE COMPLETE") {
        // Pays 500,000 × (doorFrenzyWinMux + 1) per ball hit off the magnet. Three hits at mux 1
        // give 3,000,000, which addModeScore then scales by doorMux without showing a record
        // splash.
        int incValue = ballsWhacked * (500000 * (game.logicMode.doorFrenzyWinMux + 1));

        addModeScore(incValue, 0.3, false);
        
        
        game.showTotalsMode.addModeTotal("DOOR FRENZY", "SPEED BONUS", game.convertScore(speedBonus), modeStatus);
        game.showTotalsMode.addModeTotal("DOOR FRENZY", "BALLS WHACKED", game.convertScore(incValue), modeStatus);
        game.showTotalsMode.addModeTotal("DOOR FRENZY", "JACKPOTS", game.convertScore(jackpotTotal), modeStatus);
        game.showTotalsMode.addModeTotal("DOOR FRENZY", "MODE TOTAL", game.convertScore(modeTotalScore), modeStatus);
    }

    /// <summary>
    /// Resets every piece of mode state shared with the base game: it stores a beaten record,
    /// cancels the mode's three delay groups, stops light shows, frees all arrows, restores combos
    /// and selection, and applies the deferred multiplier increase. Every end path runs it.
    /// </summary>
    public void endDoorModeBallThing(bool resetDisplay) {
        
        if (modeScoreBeatFlag) {
            highscoreHandler.setModeNewTopScore(modeScoreObject, game.getCurrentPlayerIndex(), player_name, modeTotalScore);
        }
        
        //this should also happen if you lose a ball...
        game.display.Text("Dummy Door Mode ENDED");
        pinAPI.led_disable("door_kill_square", 1, true);
        audioHelper.fadeAmbienceChannelOut();
        game.logicMode.backglass(true);
        game.logicMode.apronGI(true);
        delaySystem.cancel_delayed_mode("magPrompt");
        delaySystem.cancel_delayed_mode(Name);
        delaySystem.cancel_delayed_mode("music");
        
        lightShowManager.stop_all();

        audioHelper.playMusicChannel("base_ramp_1", 0.25f, 1, false);
        
        doorModeStarted = false;
        mistBallLocked = false;
        
        //standard
        superJackpotPhase = 0;
        
        doorModePhase = 0;

        // Clears killAfterHandler on all fourteen arrows so the handlers the mode installed do not
        // carry over.
        for (int i = 0; i < 14; i++) {
            game.arrows[i].modeHandlerOff(true);
            game.arrows[i].killAfterHandler = false;
        }

        game.logicMode.combo_settings(true, true);
        doorScoopAutoKick = true;

        if (MBstackedOnThis) {
            game.hookLockMode.resetHookLock(true, true);
        }
        
        //if tilted, dont try to switch to the next modes's display, wait for the end of the game to do that
        if (game.tiltmode.tilted == false) {
            game.basegamemode.LCDstate = basegameMode.gameStates.ending;
        }

        game.logicMode.defaultComboTimers();
        game.logicMode.unpauseSelection();
        game.logicMode.progressEnable();
        game.logicMode.update_lamps();

        // Adds the multiplier earned by a phase 1 split once, after sendModeTotals has already
        // used the old value.
        if (incMultiplierFlag) {
            incMultiplierFlag = false;
            game.logicMode.doorFrenzyMultipler++;
        }
    }

    /// <summary>
    /// A tilted run never counts as won. A won run also triggers modeCompletedCheck as a side
    /// effect, so this is called once per end path.
    /// </summary>
    public bool modeWasWon() {

        if (game.tiltmode.tilted)
        {
            return false;
        }
        
        if (modeWasWonFlag) {
            game.logicMode.modeCompletedCheck(false);
        }
        return modeWasWonFlag;
    }
    
    /// <summary>
    /// Win or loss, it scores the totals and resets. A loss arms a restart at progress 99 and skips
    /// the totals display when tilted.
    /// </summary>
    public void checkWinCondition() {
        
        if (modeWasWon()) {
            sendModeTotals("MODE COMPLETE");
            setWinState();
            game.showTotalsMode.runModeTotals(false);
            endDoorModeBallThing(false);
        }
        else {
            // setRestartState runs before sendModeTotals, but neither reads the other's values, so
            // the order does not change the totals.
            setRestartState();
            if (game.tiltmode.tilted == false) {
                sendModeTotals("MAKE JACKPOTS");
                game.showTotalsMode.runModeTotals(false);
            }
            endDoorModeBallThing(false);
        }
    }
        
    /// <summary>
    /// Multiball has ended while the mode was running. Any magnet hold or pending catch check is
    /// released first, so no timeout or check fires after the reset.
    /// </summary>
    public bool evt_MBover() {
        //if the base mode is shutdown due to lack of progress, do everything
        //and return instead of doing anything silly after
        if (!doorModeStarted) {
            return true;
        }
        
        //timeout, MB was over by timeout or drainage
        if (mistBallLocked) {
            // Cancelling mistTimeOut keeps magnetHoldTimeOut from running phase logic after the
            // mode has ended.
            game.display.Text("MODE ENDED with ball on magnet - releasing");
            mistBallLocked = false;
            coilControl.coils["magnet"].disable();
            delaySystem.cancel_delayed("mistTimeOut", Name);
        }

        // Cancelling checkCatch keeps checkForMagnetCapture from re-energising the magnet after
        // the mode has ended.
        if (waitForMistCheck) {
            game.display.Text("MODE ENDED while waiting for magnet catch verify - releasing");
            waitForMistCheck = false;
            coilControl.coils["magnet"].disable();
            delaySystem.cancel_delayed("checkCatch", Name);
        }


        checkWinCondition();
        
        return true;
    }

    /// <summary>
    /// Releases a held ball even when the mode is not running, then scores and resets a running
    /// mode the same way as checkWinCondition, but without running the totals display.
    /// </summary>
    public bool evt_ball_ending() {
        //handling this here so that the magnet doesnt restart at the end of ball when you slide off the left side bumper
        
        if (mistBallLocked) {
            mistBallLocked = false;
            coilControl.coils["magnet"].disable();
            delaySystem.cancel_delayed("mistTimeOut", Name);
        }
        
        if (doorModeStarted == false) {
            return true;
        }
        
        // A tilt makes modeWasWon return false, so a tilted ball end takes the restart path.
        if (modeWasWon()) {
            sendModeTotals("MODE COMPLETE");
            setWinState();
        }
        else {
            //fail
            setRestartState();
            sendModeTotals("MAKE JACKPOTS");
        }
        endDoorModeBallThing(false);

        return true;
    }

    /// <summary>
    /// Redraws the phase 2 prompt and alternates between two variants, choosing the hurry-up set or
    /// the normal set from superJackpotPhase. It reloads textTimer, which sets when mode_tick calls
    /// it next.
    /// </summary>
    public void updateMBprompt() {
        game.display.remove_chunky_text_by_name("text_2", true);
        game.display.clearArrowsLCD();

        // During the hurry-up the header shows the super value as the next jackpot.
        if (superJackpotPhase == 10) {
            game.display.baseTextChunky("jackpotIS", game.TCMyellow, game.TCMblack, -10, 0f, 8, "NEXT JACKPOT: " + game.convertScore(superJackpotValue), 640, 80);
            
            textTimer = 75;
            textType++;
            if (textType > 2) {
                textType = 1;
            }

            switch (textType) {
                case 1:
                    game.display.arrowLCD("yellowArrow", 490, 230, 5, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("yellowArrow", 790, 230, -5, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("yellowArrow", 340, 260, 10, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("yellowArrow", 940, 260, -10, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("yellowArrow", 190, 290, 20, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("yellowArrow", 1090, 290, -20, 2, 0, 100, "blackArrow");
                    game.display.baseTextChunky("text_2", game.TCMyellow, game.TCMred, -10, 0f, 9, "ARROWS BUILD VALUE", 640, 460);
                    game.display.addAnimatedText(new textAnimate(game, "text_2", "chunky", 635, 460, 645, 460, "hori", "single"), "base");
                    break;
                case 2:
                    game.display.arrowLCD("magentaArrow", 640, 305, 0, 2, 0, 100, "blackArrow");
                    game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0f, 9, "BALL COLLECTS SUPER", 640, 460);
                    game.display.addAnimatedText(new textAnimate(game, "text_2", "chunky", 640, 460, 450, 470, "vert", "single"), "base");
                    break;
            }
            
        }
        else {
            game.display.baseTextChunky("jackpotIS", game.TCMyellow, game.TCMblack, -10, 0f, 8, "NEXT JACKPOT: " + game.convertScore(jackpotBaseValue), 640, 80);
            
            textTimer = 100;
            textType++;
            if (textType > 2) {
                textType = 1;
            }

            switch (textType) {
                case 1:
                    game.display.arrowLCD("redArrow", 340, 295, 10, 2, 0, 100, "blackArrow");
                    game.display.arrowLCD("redArrow", 940, 295, -10, 2, 0, 100, "blackArrow");

                    // The two checks on standardJackpotArrows pick which pair of outer arrows is
                    // drawn. Only one pair appears.
                    if (standardJackpotArrows == false) {
                        game.display.arrowLCD("redArrow", 140, 375, 20, 2, 0, 100, "blackArrow");
                        game.display.arrowLCD("redArrow", 1140, 375, -20, 2, 0, 100, "blackArrow");
                    }
                    
                    if (standardJackpotArrows) {
                        game.display.arrowLCD("redArrow", 490, 335, 5, 2, 0, 100, "blackArrow");
                        game.display.arrowLCD("redArrow", 790, 335, -5, 2, 0, 100, "blackArrow");
                    }

                    game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0f, 8, "RED ARROWS SCORE JACKPOTS", 640, 480);
                    game.display.addAnimatedText(new textAnimate(game, "text_2", "chunky", 640, 480, 630, 650, "hori", "single"), "base");
                    break;
                case 2:
                    // In superJackpotPhase 2 (door closed) the prompt asks for knocks. In phase 1
                    // it asks for scoop passes.
                    if (superJackpotPhase == 2) {
                        game.display.baseTextChunky("text_2", game.TCMmagenta, game.TCMblack, -10, 0f, 10, "DOOR ADVANCES HURRY-UP", 640, 475);
                        game.display.addAnimatedText(new textAnimate(game, "text_2", "chunky", 640, 475, 470, 480, "vert", "single"), "base");
                        game.display.arrowLCD("magentaArrow", 640, 320, 0, 2, 0, 100, "blackArrow");

                    }
                    else {
                        game.display.baseTextChunky("text_2", game.TCMoffwhite, game.TCMred, -10, 0f, 8, "DOOR BUILDS HURRY-UP", 640, 475);
                        game.display.addAnimatedText(new textAnimate(game, "text_2", "chunky", 640, 475, 470, 480, "vert", "single"), "base");
                        game.display.arrowLCD("whiteArrow", 640, 320, 0, 2, 0, 100, "blackArrow");
                    }

                    
                    
                    break;
            }
        }
    }
    
    /// <summary>
    /// Updates only the text of the two timer labels. update_display must have created them in
    /// phase 1 or during the hurry-up.
    /// </summary>
    public void updateTimerText() {
        game.display.update_chunky_text("timer_left", secondsCounter.ToString());
        game.display.update_chunky_text("timer_right", secondsCounter.ToString());
    }

    /// <summary>
    /// Redraws the base LCD for the current phase. In phase 2 it resets the prompt cycle so
    /// updateMBprompt shows variant 1 first.
    /// </summary>
    public void update_display() {
        
        game.display.clearArrowsLCD();
        game.displayUpdateTimeCheck();
        
        switch (doorModePhase) {
            case 0:
                //ready, give instructions to shoot the door
                game.display.videoBase("doorMagnaReady");

                game.display.arrowLCD("whiteArrow", 620, 200, 0f, 0, 2, 100, "blackArrow");
                game.display.baseTextChunky("prompt2", game.TCMmagenta, game.TCMred, -10, 0f, 10, "SHOOT THE DOOR", 640, 350);
                game.display.addAnimatedText(new textAnimate(game, "prompt2", "chunky", 640, 355, 345, 355, "vert", "single"), "base");
                game.display.baseTextChunky("prompt1", game.TCMoffwhite, game.TCMred, -10, 0f, 10, "MAGNA-LOCK READY", 640, 460);
                break;
            case 1:
                //phase 1, hold the magnet alive
                game.display.videoBase("doorMagnaHoldPrompt");
                
                game.display.arrowLCD("redArrow", 640, 300, 0, 0, 2, 100, "blackArrow");
                
                game.display.baseTextChunky("promptRelease", game.TCMyellow, game.TCMred, -10, 0f, 8, "ACTION: RELEASE FOR SUPER BOOST", 640, 80);

                game.display.baseTextChunky("prompt2", game.TCMoffwhite, game.TCMred, -10, 0f, 10, "SHOOT MAGNET BALL", 640, 455);
                game.display.addAnimatedText(new textAnimate(game, "prompt2", "chunky", 640, 455, 450, 460, "vert", "single"), "base");
                
                game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 100, 460);
                game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1180, 460);
                break;
            case 2:
                if (superJackpotPhase == 10) {
                    game.display.videoBase("doorMagnaHoldHurryUpPrompt");
                    
                    game.display.baseTextChunky("timer_left", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 100, 460);
                    game.display.baseTextChunky("timer_right", game.TCMoffwhite, game.TCMred, -10, 0f, 8, secondsCounter.ToString(), 1180, 460);
                }
                else {
                    game.display.videoBase("doorMultiballPrompt");
                }

                textTimer = 100;
                textType = 2;
                updateMBprompt();

                break;
        }
        
        game.basegamemode.draw_base_scores();
    }
    
    // ################################ HELPER SCRIPTS ################################

    public bool evt_tilt() {
        // A tilt drops the magnet and ends the mode on the spot. modeWasWon returns false while
        // tilted, so this always takes the restart path.
        if (doorModeStarted) {
            coilControl.coils["magnet"].disable();
            checkWinCondition();
        }
        return true;
    }

    /// <summary>
    /// Energises the magnet at catch strength and checks after 1.5 s whether the ball is on it. The
    /// hold time is stored for checkForMagnetCapture, which uses it for the timeout and prompts.
    /// </summary>
    public void attemptMagnetCapture(double howLongHold = 10) {
        game.display.Text("Attemping capture for " + howLongHold + " seconds...");
        coilControl.coils["magnet"].configureCoilHold(1000, coilControl.magnetCatchDuty);
        coilControl.coils["magnet"].pulseAndHoldIndef();
        
        mistCaptureTime = howLongHold;
        waitForMistCheck = true;
        // The check sits in the mode's Name group, so end-of-mode cancels stop it.
        delaySystem.delay("checkCatch", Name, 1.5, () => checkForMagnetCapture());
    }
   
    /// <summary>
    /// Reads magnet_check once. On a catch it drops to hold strength, starts the timeout and then
    /// starts phase 1 or the super hurry-up. On a miss it releases the magnet and fires
    /// magnetCaptureFAIL. Returns whether the ball was caught.
    /// </summary>
    public bool checkForMagnetCapture() {
        waitForMistCheck = false;
        if (game.getSwitchState("magnet_check") == 1) {
            coilControl.coils["magnet"].configureCoilHold(1000, coilControl.magnetHoldDuty);
            coilControl.coils["magnet"].pulseAndHoldIndef();
            
            game.display.Text("MAG CAPTURE: SUCCESS");
            // Every catch pays 50,000 × doorPassesMBtarget, for example 150,000 at target 3.
            game.addScore(50000*doorPassesMBtarget);
            game.callEvent("magnetCaptureOK");
            mistBallLocked = true;

            // Cancelling the Name group here also removes any delays set in phase 1. The jerk
            // window and timeout scheduled next replace them.
            jerkWindowActive = true;
            delaySystem.cancel_delayed_mode(Name);
            delaySystem.cancel_delayed_mode("magPrompt");

            //ignore drain/outhole switch during a brief window when the ball can bounce back from the pinball hit
            delaySystem.delay("jerkWindow", Name, 0.75, () => jerkWindowActive = false);

            //start the timeout counter
            delaySystem.delay("mistTimeOut", Name, mistCaptureTime-0.5, () => magnetHoldTimeOut());

            // Progress 99 with modeProgress means this catch came from a door start, not from the
            // super chain.
            if (game.logicMode.modeProgress && game.logicMode.doorFrenzyProgress == 99) {
                startDummyDoorPhase1();
            }
            else {
                if (doorModePhase == 2) {
                    if (superJackpotPhase == 3) {
                        magnetHoldPrompts();

                        // Catch confirmed for the super chain. Phase 10 turns a hit on the held
                        // ball into a super collect and lets the countdown run.
                        superJackpotPhase = 10;

                        leatherfaceSentryStop();
                        game.doorMode.leatherfaceSentryAddPos(210);
                        game.doorMode.leatherfaceSentryAddPos(180);
                        game.doorMode.leatherfaceSentryAddPos(150);
                        game.doorMode.leatherfaceSentryAddPos(180);
                        game.doorMode.leatherfaceSentryStart(20);

                        rgbMode.setFade("speakers", 40, true, game.kitOrange, game.kitOff);
                        rgbMode.setFade("topper", 40, true, game.kitOff, game.kitMagenta);
                        game.trough.softBall = true;
                        audioHelper.playMusicChannel("leatherface_ramp_3", 1, 1, true);

                        game.display.videoSplash("doorMagnaCaught", 100);
                        game.display.splashTextChunky("prompt1", game.TCMoffwhite, game.TCMred, 0f, 14, "SUPER HURRY-UP", 640, 250, 0, 0, 1999, "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt1", "chunky", 640, 250, 5, 100, "zoom", "single"), "splash").setScaleTime(0.2);
                        game.display.splashTextChunky("prompt2", game.TCMoffwhite, game.TCMred, 0f, 20, "READY!", 640, 470, 2, 0, 1999, "center");
                        game.display.addAnimatedText(new textAnimate(game, "prompt2", "chunky", 640, 470, 5, 100, "zoom", "chainStart"), "splash").setScaleTime(0.3);
                        game.display.addAnimatedText(new textAnimate(game, "prompt2", "chunky", 640, 470, 8, 8, "shake", "chainEnd"), "splash");

                        audioHelper.speechRange("door_super_ball_prompt_", 5, false, true, true);


                        // timerActive is set only after the 1.5 s splash, so the countdown starts
                        // with the hurry-up screen.
                        delaySystem.delay("hurryUpBG", Name, 1.5, () => {
                            timerActive = true;
                            update_display();
                        });

                        spawnSuperJackpotArrows();
                        secondsCounter = hurryUpTime;
                    }
                }
            }
            return true;
        }
        
        
        // Reached only when the switch showed no ball. mistBallLocked is cleared so the leave and
        // button handlers ignore the magnet.
        coilControl.coils["magnet"].disable();
        game.display.Text("MAG CAPTURE: FAIL - reenabling...");
        mistBallLocked = false;
        game.callEvent("magnetCaptureFAIL");
        return false;

    }
    
    /// <summary>
    /// Drops the held ball. During the hurry-up it gives up the super attempt and goes back to pass
    /// counting with the door open; in phase 1 it starts multiball without the split bonus.
    /// wasManualRelease true swaps the timeout splash for a manual release boost.
    /// </summary>
    public void magnetHoldTimeOut(bool wasManualRelease = false) {
        //prompt the timeout
        game.display.Text("MAGNET HOLD TIMEOUT");
        game.trough.softBall = false;
        mistBallLocked = false;
        coilControl.coils["magnet"].disable();
        game.callEvent("mistTimeOut");
        if (doorModeStarted) {
            if (superJackpotPhase == 10) {
                //show timeout video
                pinAPI.led_disable("door_kill_square", 1, true);
                leatherfaceSentryStop();
                leatherfaceFind180();

                if (wasManualRelease == false) {
                    game.display.videoSplash("doorTimedOut", 100);
                }
                else {
                    manualRelease(250000);
                }
                audioHelper.playSFX("dummyTimeout");
                
                resetHurryUpEnable(true);

                audioHelper.speechRange("door_super_timeout_", 4, false, true, true);
                audioHelper.playMusicChannel("mb_1", 1, 1, true);
                timerActive = false;
                delaySystem.delay("updateBGunderX", Name, 0.5, () => update_display());
                spawnStandardJackpotArrows();
            }
            else {
                // Only phase 1 moves on here. A timeout in any other state has only the release
                // above.
                if (doorModePhase == 1) {
                    startDoorPhase2(false);
                }
            }
        }
    }

    /// <summary>
    /// Adds addValue to the super jackpot and shows the boost and the new super value: 500,000 from
    /// phase 1 and 250,000 from the hurry-up.
    /// </summary>
    public void manualRelease(int addValue) {
        game.display.videoSplash("door_manual", 100);
        game.display.splashTextChunky("manualReleaseA1", game.TCMwhite, game.TCMblack, 0f, 10, "MANUAL RELEASE", 640, 120, 4, 0, 1999, "center");
        superJackpotValue = superJackpotValue + addValue;
        game.display.splashTextChunky("manualReleaseB1", game.TCMyellow, game.TCMblack, 0f, 10, "BOOST: " + game.convertScore(addValue), 640, 360, 0, 0, 1999, "center");
        game.display.splashTextChunky("manualReleaseC1", game.TCMmagenta, game.TCMblack, 0f, 12, "NEXT SUPER: " + game.convertScore(superJackpotValue), 640, 600, 0, 0, 1999, "center");

        audioHelper.playSFX("double_tap");
    }

    public void slingIntoDoor(double time, bool whooshIt = true) {
        // Seconds become the hold in milliseconds at a duty of 20: 1.2 s gives 1200.
        int incValue = (int)(time * 1000.0);
        coilControl.coils["magnet"].configureCoilHold(incValue, 20);
        coilControl.coils["magnet"].pulse();
        double floatA = game.door_magnaSling_delta / 1000.0;


        game.display.Text("Door sling " + game.door_magnaSling_delta + "ms, gap: " + time + "s");
        
        if (whooshIt) {
            delaySystem.delay("slingbladeWhoosh", Name, time-0.6, () => audioHelper.playSFX("whoosh"));
        }
        // The follow-up pulse comes time + 0.1 s + door_magnaSling_delta ms later. With 1.2 s and
        // a delta of 50 that is 1.35 s, and the whoosh sounds at 0.6 s.
        delaySystem.delay("slingbladeXXY", Name, time+0.1+floatA, () => game.doorMode.magnaSling(50));
    }

    /// <summary>
    /// Holds the magnet at catch duty for the configured hold time, then magnaDoorSling2 drops it
    /// and pulses again after slingGap.
    /// </summary>
    public void magnaDoorSling() {
        game.display.Text("Magna-sling start");
        coilControl.coils["magnet"].manualPWM(coilControl.magnetCatchDuty);
        double holdTime = game.gameplay_settings.door_sling_hold_time.value;
        delaySystem.delay("slingblade_GAP1", Name, holdTime, () => magnaDoorSling2());
        // Set after scheduling, but before the delay fires and magnaDoorSling2 reads it, so the
        // gap uses the current setting: 200 gives 0.2 s.
        slingGap = game.gameplay_settings.door_sling_adjust.value / 1000.0;
    }

    /// <summary>
    /// Second step of magnaDoorSling. It releases the magnet, then pulses it once after slingGap
    /// seconds.
    /// </summary>
    public void magnaDoorSling2() {
        coilControl.coils["magnet"].disable();
        delaySystem.delay("slingblade_GAP2", Name, slingGap, () => coilControl.coils["magnet"].pulse());
    }

    
    /// <summary>
    /// Turns off the hold first so the pulse is a single kick and not a pulse-and-hold.
    /// </summary>
    public void magnaSlingSimple(int pulse=-1) {
        coilControl.coils["magnet"].disableCoilHold();
        coilControl.coils["magnet"].pulse(pulse);
    }
    
    public void magnaSling(int pulse=-1) {
        coilControl.coils["magnet"].pulse(-1);
    }
    
    /// <summary>
    /// Per-game setup. It reloads the servo values, empties every player's door queue and records
    /// the door as closed; ballStartedCalledFromLogicMode moves the servo later.
    /// </summary>
    public bool evt_game_started() {

        //"get servo settings" function
        getDoorServoSettings();
        
        //"doorModeInitialize" function
        doorModeList[0].Clear();
        doorModeList[1].Clear();
        doorModeList[2].Clear();
        doorModeList[3].Clear();
        //door is icky, ensure it is physically closed until we determine the ball started value
        doorState = 30;
        
        //door ball lock and scoop kickout
        doorModeStartEnable = false;
        doorScoopAutoKick = true;
        return true;
    }
    /// <summary>
    /// Copies the two stored servo values that updateDoor and doorManual use.
    /// </summary>
    public void getDoorServoSettings() {
        for (int i = 0; i < 2; i++) {
            doorServoPositions[i] = game.doorServoPositionsStored[i];
        }
    }
    
    /// <summary>
    /// Per-ball reset of the scoop and the mode phase. The door servo is driven only when the
    /// player has no queued modes; otherwise the door keeps the last requested state.
    /// </summary>
    public void ballStartedCalledFromLogicMode() {
        scoopLogicEnabled = true;
        if (doorModeList[game.getCurrentPlayerIndex()].Count == 0) {
            updateDoor();
        }
        
        //mode stuff
        doorModeStarted = false;
        mistBallLocked = false;
        doorModePhase = 0;

        update_lamps();
    }

    /// <summary>
    /// Hits on the door are ignored while the trough cannot drain. Only a closed door (doorPosition
    /// 1) scores, starts a queued closed-door mode or reports a knock.
    /// </summary>
    public bool sw_door_opto_active() {
        game.display.Text("DOOR OPTO ACTIVE");

        if (game.trough.canDrain == false) {
            return true;
        }

        if (doorPosition == 1) {
            if (game.bbqMode.superSkillShotLit) {
                game.display.Text("CLOSED DOOR OPTO: Super SS ignore");
                return true;
            }
            
            // Both flags are true only when doorModeStartCheck found the door frenzy key at the
            // head of the queue, or after a failed catch at progress 99.
            if (closedDoorStartEnable && doorModeStartEnable) {
                game.display.Text("CLOSED DOOR STAAAAAAAAAAAAAAAAAAAAAAAAAART!");
                doorModeStartBegin();
                return true;
            }
            
            
            audioHelper.playSFX("doorClosedGeneric");
            game.logicMode.standardShotCheck(10);
            if (game.riskyDoorBounceEnabled) {
                game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time);
            }
            game.logicMode.combo_deadend_check();
            game.callEvent("doorKnocked");
        }

        return true;
    }
    

    /// <summary>
    /// The ball leaving the magnet switch counts as a hit only while it is locked and outside the
    /// 0.75 s jerk window. It releases the magnet and adds the truncated remaining timeout to
    /// speedBonus before handing over to mistBallSmackReleaseDoorMoode.
    /// </summary>
    public bool sw_magnet_check_inactive() {
        if (game.trough.canDrain == false) {
            return true;
        }
        
        if (mistBallLocked == false) {
            return true;
        }

        if (jerkWindowActive) {
            return true;
        }

        //smack the ball with the metal pinball
        game.trough.softBall = false;
        mistBallLocked = false;

        delaySystem.cancel_delayed_mode("magPrompt");

        coilControl.coils["magnet"].disable();
        
        speedBonus += (int)(delaySystem.getRemainingTime("mistTimeOut", Name));
        delaySystem.cancel_delayed("mistTimeOut", Name);
        
        if (doorModeStarted) {
            mistBallSmackReleaseDoorMoode();
        }
        return true;
    }

    

    /// <summary>
    /// Action button during Door Frenzy while a ball is held. In phase 1 it needs another active
    /// ball, so releasing the held one cannot leave the table empty; during the hurry-up it gives
    /// up the super with a manual release boost.
    /// </summary>
    public bool sw_actionButton_active() {

        if (game.gameStarted == false || game.machinemode.gameEnded) {
            return true;
        }

        if (doorModeStarted == false || mistBallLocked == false) {
            return true;
        }

        if (doorModePhase == 1) {
            // The timeout and prompts are cancelled before phase 2 starts, so magnetHoldTimeOut
            // cannot run phase logic a second time.
            if (game.trough.activeBalls > 1) {
                delaySystem.cancel_delayed_mode("magPrompt");
                delaySystem.cancel_delayed("mistTimeOut", Name);
                game.display.Text("MAGNET HOLD MANUAL RELEASE");
                game.trough.softBall = false;
                mistBallLocked = false;
                coilControl.coils["magnet"].disable();
                startDoorPhase2(false, true);
                game.callEvent("mistTimeOut");
                return true;
            }
        }
        
        if (superJackpotPhase == 10) {

            delaySystem.cancel_delayed_mode("magPrompt");
            delaySystem.cancel_delayed("mistTimeOut", Name);
            magnetHoldTimeOut(true);
        }
        

        return true;
    }
    
    // ################################ DOOR SCOOP THINGY! ################################

    public bool sw_rear_door_scoop_active() {
        // Only starts the debounce. mode_tick calls rear_door_action after 15 ticks of continuous
        // activity.
        doorVUKtimerActive = true;
        doorVUKrampUpTimer = 0;
        
        return true;
    }
    
    public bool sw_rear_door_scoop_inactive() {
        doorVUKtimerActive = false;
        doorVUKrampUpTimer = 0;

        return true;
    }
    
    /// <summary>
    /// Handles a ball that has settled in the rear scoop. In priority order it ejects outside play,
    /// ejects for a super skill shot, counts the open-door shot, starts a queued scoop mode while
    /// holding the ball, and otherwise ejects or holds it and fires mode_door_scoop.
    /// </summary>
    public bool rear_door_action() {
        //kick the ball back into play
        if (!game.gameStarted || game.tiltmode.tilted) {
            // While a menu is open the ball stays in the scoop.
            if (!game.menuActive) {
                rearScoopTimer(0.75, true);
            }
            return true;
        }
        //jackpot check
        if (game.bbqMode.superSkillShotLit) {
            game.display.Text("DOOR SCOOP: Super SS kickout");
            audioHelper.playSFX("whoosh_land");
            rearScoopTimer(1, true);
            return true;
        }
        
        if (doorPosition == 0) {
            //open door, means more than just jackpot score, im putting mode here
            game.logicMode.standardShotCheck(10);
        }

        // A mode started from the scoop leaves auto kick off and schedules no eject, so the ball
        // waits until other code ejects it. mode_door_scoop is not fired.
        if (doorModeStartEnable && !closedDoorStartEnable) {
            doorModeStartBegin();
            doorScoopAutoKick = false;
            return true;
        }

        if (doorScoopAutoKick) {
            game.display.Text("DOOR SCOOP: Auto kickout");
            audioHelper.playSFX("whoosh_land");
            rearScoopTimer(0.75, true);
        }
        else {
            game.display.Text("DOOR SCOOP: Manual kickout, ball held");
        }
        
        game.callEvent("mode_door_scoop");
        return true;
    }
    
    
    public bool sw_rear_door_scoop_activeOld() {
        //kick the ball back into play
        //only do something like this if the game is started
        
        if (!game.gameStarted || game.tiltmode.tilted) {
            if (!game.menuActive) {
                rearScoopTimer(0.75, true);
            }
            return true;
        }

        if (!scoopLogicEnabled) {
            return true;
        }

        scoopLogicEnabled = false;
        
        //jackpot check
        if (game.bbqMode.superSkillShotLit) {
            game.display.Text("DOOR SCOOP: Super SS kickout");
            audioHelper.playSFX("whoosh_land");
            rearScoopTimer(1, true);
            return true;
        }
        
        if (doorPosition == 0) {
            //open door, means more than just jackpot score, im putting mode here
            game.logicMode.standardShotCheck(10);
        }

        if (doorModeStartEnable && !closedDoorStartEnable) {
            doorModeStartBegin();
            doorScoopAutoKick = false;
            return true;
        }

        if (doorScoopAutoKick) {
            game.display.Text("DOOR SCOOP: Auto kickout");
            audioHelper.playSFX("whoosh_land");
            rearScoopTimer(0.75, true);
        }
        else {
            game.display.Text("DOOR SCOOP: Manual kickout, ball held");
        }
        
        game.callEvent("mode_door_scoop");
        return true;
    }

    /// <summary>
    /// Schedules the eject after numSeconds with its sound 0.3 s earlier. For 0.75 s the sound
    /// plays at 0.45 s and the light show at once; for 1 s the light show starts at 0.3 s.
    /// </summary>
    public void rearScoopTimer(double numSeconds = 0.1, bool autoKick=true, bool quickBallSave=false, bool soundFX=true, bool lightShow=true) {
        reenableAutoKick = autoKick;

        if (soundFX) {
            delaySystem.delay("eject_door_scoopySOUND", Name, numSeconds-0.3, () => audioHelper.playSFX("door_scoop_eject_sound", -1, false, 0.75f, 0.5f, 1f));
        }

        if (lightShow) {
            if (numSeconds >= 0.8) {
                delaySystem.delay("eject_door_LS", Name, numSeconds-0.7, () => game.lightShows.doorEject.play(2));
            }
            else {
                game.lightShows.doorEject.play(2);
            }
        }
        
        // The eject and its retry check sit in the doorScoopCheck group, away from the mode's Name
        // group, so ending a mode does not stop a pending eject.
        delaySystem.delay("eject_door_scoopy", "doorScoopCheck", numSeconds, () => eject_scoop_rear());
    }

    /// <summary>
    /// Pulses the scoop and checks 1 s later that it emptied. left_loop_mask(0.5) is applied just
    /// before the kick.
    /// </summary>
    public void eject_scoop_rear() {
        //start balls from scoop behind the door
        game.logicMode.left_loop_mask(0.5);
        coilControl.coils["rear_door_scoop"].pulse();
        
        
        delaySystem.delay("scoopyLogicXYZ", "doorScoopCheck", 1, () => checkScoopStatus());
    }
    
    /// <summary>
    /// While the switch still shows a ball it pulses again, every second, with no limit on
    /// attempts. Once the switch reads empty it restores the auto-kick choice from rearScoopTimer.
    /// </summary>
    public void checkScoopStatus() {
        if (game.getSwitchState("rear_door_scoop") == 1) {
            game.display.Text(">>> DOOR SCOOP EJECT: FAIL, re-trying...");
            
            eject_scoop_rear();
            return;
        }
        
        game.display.Text(">>> DOOR SCOOP EJECT: COMPLETE");

        //scoop should be empty now, re-enable scoop logics
        scoopLogicEnabled = true;

        game.doorMode.doorScoopAutoKick = reenableAutoKick;
        if (game.riskyDoorEjectEnabled) {
            game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time + 2);
        }
    }
    
    // ################################ DOOR SERVO SETTING ################################
        
    public void changeDoor(string whatState, bool makeSound=true) {
        // Accepts open or opened and closed or close; any other string does nothing. The sound
        // plays only when the state actually changes.
        if (whatState == "open" || whatState == "opened") {
            if (makeSound && doorState != 31) {
                audioHelper.playSFX("doorOpened");
            }
            doorState = 31;
            updateDoor();
        }
        else if (whatState == "closed" || whatState == "close") {
            if (makeSound && doorState != 30) {
                audioHelper.playSFX("doorClosed");
            }
            doorState = 30;
            updateDoor();
        }
    }

    /// <summary>
    /// Drives servo 6 from doorState and records doorPosition. State 30 (closed) sends
    /// doorServoPositions[1] with doorPosition 1, and 31 (open) sends doorServoPositions[0] with
    /// doorPosition 0, matching how the opto and scoop handlers read doorPosition. Values must fit
    /// 0 to 255 for the byte casts.
    /// </summary>
    public void updateDoor() {
        byte doorClosedPosition = (byte)doorServoPositions[0];
        byte doorOpenPosition = (byte)doorServoPositions[1];
        
        switch (doorState) {
            case 0:
                pinAPI.setServo(6, doorOpenPosition);
                doorPosition = 1;
                break;
            case 1:
                pinAPI.setServo(6, doorClosedPosition);
                doorPosition = 0;
                break;
            case 10:
                pinAPI.setServo(6, doorOpenPosition);
                doorPosition = 1;
                break;
            case 11:
                pinAPI.setServo(6, doorClosedPosition);
                doorPosition = 0;
                break;    
            case 20:
                pinAPI.setServo(6, doorOpenPosition);
                doorPosition = 1;
                break;
            case 30:
                //closed
                pinAPI.setServo(6, doorOpenPosition);
                doorPosition = 1;
                break;
            case 31:
                //opened
                pinAPI.setServo(6, doorClosedPosition);
                doorPosition = 0;
                break;
        }
    }

    /// <summary>
    /// Moves the servo to doorServoPositions[1] minus 30 (145 with the default 175), then restores
    /// the servo from doorState after the given seconds.
    /// </summary>
    public void doorPartialOpen(double recloseInSeconds) {
        pinAPI.setServo(6, (byte)doorServoPositions[1] - 30);
        
        delaySystem.delay("doorRevert", Name, recloseInSeconds, () => updateDoor());
    }

    /// <summary>
    /// Drives the servo directly without changing doorState or doorPosition. Open uses
    /// doorServoPositions[0] as state 31 does, and closed uses doorServoPositions[1] as state 30
    /// does.
    /// </summary>
    public void doorManual(string which) {
        byte doorClosedPosition = (byte)doorServoPositions[0];
        byte doorOpenPosition = (byte)doorServoPositions[1];
        // The midpoint with integer division: with 10 and 175 it is 165 / 2 + 10 = 92.
        int doorHalfOpenPosition = (doorOpenPosition - doorClosedPosition) / 2 + doorClosedPosition;

        switch (which) {
            case "open":
            case "opened":
                pinAPI.setServo(6, doorClosedPosition);
                break;
            case "closed":
            case "close":
                pinAPI.setServo(6, doorOpenPosition);
                break;
            case "half":
            case "middle":
                pinAPI.setServo(6, doorHalfOpenPosition);
                break;
        }
    }
    
    // ################################ DOOR MODEs ################################

    //this is used during scoopy state3 and door knock when multiple modes are lit
    public bool addModeStart(string whichMode) {
        // Duplicates are refused with false, so a mode queues only once per player. A new key goes
        // to the front and becomes the mode the next door start launches.
        if (doorModeList[game.getCurrentPlayerIndex()].Contains(whichMode)) {
            return false;
        }

        game.display.Text(".......Adding doorModeList item: " + whichMode);
        doorModeList[game.getCurrentPlayerIndex()].Insert(0, whichMode);
        doorModeStartCheck();

        return true;
    }
    
    //this is handy for mode_end routines in other modes, in case 2 are lit
    public void removeModeStart(string whichMode) {
        // Removes the first match, if any, and refreshes doorModeCount. It does not re-run
        // doorModeStartCheck, so the door and start flags keep their old settings until the next
        // check.
        if (doorModeList[game.getCurrentPlayerIndex()].Contains(whichMode)) {
            game.display.Text("....Removing doorModeList item: " + whichMode);
            int removeIndex = doorModeList[game.getCurrentPlayerIndex()].IndexOf(whichMode);
            doorModeList[game.getCurrentPlayerIndex()].RemoveAt(removeIndex);
            doorModeCount = doorModeList[game.getCurrentPlayerIndex()].Count;
            doorModeListActive();
        }
    }
    
    //these are all supported door modes
        //subJ_dummydoor
        //subA_grave  
        //subB_hitch  
        //subC_woods  
        //subD_leatherface
        //subE_cook   
        //subF_family 
        //subI_dinner 
        //subS_kirk   
        //subT_pam    
        //subU_jerry  
        //subV_franklin
        //subY_sally    

    //this is what is used to determine what will load when the door is knocked
    public string doorModeGetCurrent() {
        
        // Maps the key at the head of the queue to its display title and caches the key in
        // doorModeWhich. Returns null for an empty queue or an unrecognised key.
        string tempReturn = null;

        
        
        doorModeCount = doorModeList[game.getCurrentPlayerIndex()].Count;
        if (doorModeCount == 0) {
            return null;
        }
        doorModeWhich = doorModeList[game.getCurrentPlayerIndex()][0];
        
        switch (doorModeWhich) {
            case "subA_grave":
                tempReturn = "GRAVE";
                break;
            case "subB_hitch":
                tempReturn = "HITCHHIKER";
                break;
            case "subC_woods":
                tempReturn = "WOODS CHASE";
                break;
            case "subD_leatherface":
                tempReturn = "LEATHERFACE";
                break;
            case "subE_cook":
                tempReturn = "THE COOK";
                break;
            case "subF_family":
                tempReturn = "THE FAMILY";
                break;
            case "subI_dinner":
                tempReturn = "DINNER";
                break;
            case "subJ_dummydoor":
                tempReturn = "DOOR FRENZY";
                break;
            case "subS_kirk":
                tempReturn = "KIRK";
                break;
            case "subT_pam":
                tempReturn = "PAM";
                break;
            case "subU_jerry":
                tempReturn = "JERRY";
                break;
            case "subV_franklin":
                tempReturn = "FRANKLIN";
                break;
            case "subY_sally":
                tempReturn = "SALLY";
                break;
        }

        return tempReturn;
    }

    //this is used by a mode to know if it's modeStarter is active
    public bool doorModeCheckFor(string lookingFor) {
        // Same result as a Contains check on the current player's queue; false when the queue is
        // empty.
        int tempCount = doorModeList[game.getCurrentPlayerIndex()].Count;
        if (tempCount == 0) {
            return false;
        }

        bool ourAnswer = false;
        
        for (int i = 0; i < tempCount; i++) {
            if (doorModeList[game.getCurrentPlayerIndex()][i] == lookingFor) {
                ourAnswer = true;
                break;
            }
        }

        return ourAnswer;
    }
    
    //this should be ran on any update tick that the door should be start-able
    public bool doorModeStartCheck(bool redrawDisplay = true) {
        // Sets both start flags and the door from the queue. Nothing starts while another mode
        // blocks progress, an empty queue closes the door, and the head entry decides between a
        // closed-door start and a scoop start.
        doorModeCount = doorModeList[game.getCurrentPlayerIndex()].Count;
        
        if (game.logicMode.modeProgress == false) {
            //sanity check requirment
            game.display.Text("doorModeStartCheck:....Cannot start door modes during other modes");

            doorModeStartEnable = false;
            closedDoorStartEnable = false;

            return false;
        }
        
        if (doorModeCount == 0) {
            game.display.Text("doorModeStartCheck:....No modes at door");
            
            doorModeStartEnable = false;
            closedDoorStartEnable = false;
            changeDoor("closed");

            return false;
        }
        
        //at least one mode lit at door
        doorModeStartEnable = true;
        
        // Door frenzy starts by hitting the closed door. Every other mode needs the door open so
        // the ball can reach the scoop.
        if (doorModeList[game.getCurrentPlayerIndex()][0] == "subJ_dummydoor") {
            changeDoor("closed");
            closedDoorStartEnable = true;
        }
        else {
            changeDoor("open");
            closedDoorStartEnable = false;
        }
        
        pinAPI.blinkLight("door_arrow", game.arrowColorModeActive, 4, 1);
        pinAPI.blinkLight("door_mode_square", game.arrowColorModeActive, 4, 1);
        
        // Lighting a door mode turns off door frenzy advancing for the rest of the ball.
        if (game.logicMode.doorFrenzyAdvanceEnableBall) {
            game.logicMode.doorFrenzyAdvanceEnableBall = false;
        }
        
        // The base screen is redrawn only in its standard state, so a running mode keeps its own
        // display.
        if (game.basegamemode.LCDstate == basegameMode.gameStates.standard) {
            if (redrawDisplay) {
                game.basegamemode.evt_update_display();
            }
        }

        return true;

    }

    /// <summary>
    /// Launches the mode at the head of the queue. Both start flags are cleared first so a second
    /// switch hit cannot launch it twice. The key stays in the queue; door frenzy's key is removed
    /// by setWinState when that mode is won.
    /// </summary>
    public void doorModeStartBegin() {
        if (doorModeList[game.getCurrentPlayerIndex()].Count == 0 || !doorModeStartEnable) {
            game.display.Text("doorModeStartBegin: No modes lit at door");
            return;
        }

        doorModeWhich = null;
        doorModeWhich = doorModeList[game.getCurrentPlayerIndex()][0];
        
        pinAPI.led_disable("door_arrow", 1, true);
        pinAPI.led_disable("door_mode_square", 1, true);
        
        doorModeStartEnable = false;
        closedDoorStartEnable = false;

        game.eobmode.addModeProgressBonus(3);
        game.display.Text("DOOR SCOOP:----------------------------MODE STARTED: " + doorModeWhich + " DoorScoopAutoKick: " + doorScoopAutoKick);
        
        bool playModeStartSFX = true;
        // Most keys clear their enable flag in logicMode and add a new mode object. Door frenzy
        // instead arms the magnet here and skips the shared start sound.
        switch (doorModeWhich) {
            case "subA_grave":
                game.logicMode.graveEnable = false;
                game.add_mode(new graveMode(game));
                break;
            case "subB_hitch":
                game.logicMode.hitchhikerEnable = false;
                game.add_mode(new hitchhikerMode(game));
                break;
            case "subC_woods":
                game.logicMode.woodsChaseEnable = false;
                game.add_mode(new woodsChaseMode(game));
                break;
            case "subD_leatherface":
                game.logicMode.leatherfaceEnable = false;
                game.add_mode(new leatherfaceMode(game));
                break;
            case "subE_cook":
                game.logicMode.theCookEnable = false;
                game.add_mode(new cookMode(game));
                break;
            case "subF_family":
                game.logicMode.familyEnable = false;
                game.add_mode(new familyMode(game));
                break;
            case "subI_dinner":
                game.add_mode(new dinnerMode(game));
                break;
            case "subJ_dummydoor":
                startDummyDoorMode();
                playModeStartSFX = false;
                break;
            case "subS_kirk":
                game.add_mode(new kirkMode(game));
                break;
            case "subT_pam":
                game.add_mode(new pamMode(game));
                break;
            case "subU_jerry":
                game.add_mode(new jerryMode(game));
                break;
            case "subV_franklin":
                game.add_mode(new franklinMode(game));
                break;
            case "subY_sally":
                game.add_mode(new sallyMode(game));
                break;
        }

        if (playModeStartSFX) {
            audioHelper.playSFX("mode_start_SFX");
        }
    }

    /// <summary>
    /// Prints the queue to the debug text from head (next to start) to tail.
    /// </summary>
    public void doorModeListActive() {
        if (doorModeList[game.getCurrentPlayerIndex()].Count == 0) {
            game.display.Text("............CURRENT DOOR MODE LIST: EMPTY");
            return;
        }

        game.display.Text("HIGH.^.....CURRENT DOOR MODE LIST:");
        foreach (var value in doorModeList[game.getCurrentPlayerIndex()]) {
            game.display.Text(value);
        }
        game.display.Text("LOW.V............................");
    }

    /// <summary>
    /// The select button rotates the queue when no other mode is running and at least two door
    /// modes are queued; with 0 or 1 it does nothing.
    /// </summary>
    public bool sw_right_select_active() {
        if (game.gameStarted == false || game.logicMode.modeProgress == false || game.machinemode.gameEnded || game.trough.canDrain == false) {
            return true;
        }
        
        int tempPly = game.getCurrentPlayerIndex();
        // Guards the array of four queues against an out-of-range player index.
        if (tempPly < 0 || tempPly > 3) {
            return true;
        }
        
        if (doorModeList[tempPly].Count == 0) {
            return true;
        }
        
        if (doorModeList[tempPly].Count <= 1) {
            return true;
        }
        game.logicMode.apronFlash(0.25, true);
        
        //have atleast 2 modes available to cycle, not going to trigger sound or do anything on 1
        
        doorModeCount = doorModeList[tempPly].Count;
        // Moves the last key to the front: [A, B, C] becomes [C, A, B]. Repeated presses go
        // through every queued mode.
        string moveString = doorModeList[tempPly][doorModeCount-1];
        doorModeList[tempPly].RemoveAt(doorModeCount-1);
        
        doorModeList[tempPly].Insert(0, moveString);

        audioHelper.playSFX("mode_select_SFX", 7, false, 1f, 0.5f, 1f);
        // Shows the new head title and re-runs the start check without a redraw, so the door moves
        // to suit the new head mode.
        game.display.update_flat_text("doorModeStartTextB", doorModeGetCurrent());
        doorModeStartCheck(false);
        return true;
    }
    // ################################ UNI UPDATE LAMPS #################################
    
    public override bool update_lamps() {
        return true;
    }
    
    // ################################ SCORE EVENT ################################
    public int addModeScore(int points, double theDelay = 0, bool canShowRecord = true) {

        // Scales the award by doorMux and truncates. For example, 950,000 at 1.6 gives 1,520,000.
        // The scaled value is what is added and returned.
        int newIncrementValue = (int)(points * doorMux);

        modeTotalScore += newIncrementValue;
        
        // The record splash shows once per run, the first time the total passes the top score.
        // After that modeTopScore follows the total under the name YOU.
        if (modeTotalScore > modeTopScore) {
            if (modeScoreBeatFlag == false) {
                if (canShowRecord) {
                    game.logicMode.scoreModeBeat(modeScoreObject.modeName, modeTotalScore, modeTopName, modeTopScore);
                }

                modeScoreBeatFlag = true;
                modeTopName = "YOU";
            }
            modeTopScore = modeTotalScore;
        }
        
        // Adds the scaled points to the game score after theDelay seconds; superDoorJackpotCollect
        // passes 0.25 so the award lands after its splash.
        game.addScore(newIncrementValue, theDelay, false);

        return newIncrementValue;
    }

    /// <summary>
    /// The door servo is driven again on resume even when no mode is running.
    /// </summary>
    public bool evt_resume_game() {
        if (doorModeStarted) {
            update_display();
        }
        updateDoor();
        return true;
    }

    /// <summary>
    /// Redraws the mode screen only while Door Frenzy runs; otherwise other code owns the display.
    /// </summary>
    public bool evt_update_all_displays() {
        if (doorModeStarted) {
            update_display();
        }

        return true;
    }

    /// <summary>
    /// Rebuilds the Door Frenzy status screen whenever the status screen asks, whether or not the
    /// mode is running.
    /// </summary>
    public bool evt_refresh_status_screen() {
        updateDoorInfoPhase1();
        return true;
    }
}
