/*
 * Runs three kinds of ball search: a boot search that fires the ball-holding devices in an
 * eight-step sequence, an attract-mode check that tests one location per call, and a timed in-game
 * search in one of three phases. mode_tick clocks the in-game search. startGameModeSearch arms the
 * counters, and each phase method acts on the current searchWhich step, advances it and restarts
 * the count. The last step of a phase hands control back through endGameSearch to the shared
 * ballsearch object. The boot search reschedules itself through delaySystem until its last step,
 * or until evt_drainScanComplete sees enough balls in the trough and calls bootSearchStop.
 */
using UnityEngine;

public class myBallSearch : Mode {

	public pinballController game;
	/// <summary>
	/// True while an in-game search is running; mode_tick does nothing otherwise, and endGameSearch
	/// clears it.
	/// </summary>
	public bool searching;
	/// <summary>
	/// Set while the boot sequence is stepping; evt_drainScanComplete ignores drain scans unless it
	/// is true.
	/// </summary>
	public bool bootSearchActive;
    /// <summary>
    /// Next boot step, 0 to 7; it is reset to 0 when the sequence completes or is stopped.
    /// </summary>
    private int checkWhichBoot;
    /// <summary>
    /// Step of the current in-game phase, counted from 1.
    /// </summary>
    private int searchWhich;
    /// <summary>
    /// Location that attractModeSearch checks next, cycling from 0 through 8.
    /// </summary>
    private int checkWhich;
    /// <summary>
    /// Chooses the phase method mode_tick calls: 1, 2 or 3; any other value runs nothing.
    /// </summary>
    private int searchPhase;
	/// <summary>
	/// Ticks since the last step; a step fires when this reaches tickTarget, which phases set to
	/// 25, 20 or 15 to space their steps.
	/// </summary>
	private int tickCounter;
	private int tickTarget;

    /// <summary>
    /// When set at the end of a search, endGameSearch reports the result as found and uses no gap
    /// before the next search.
    /// </summary>
    public bool switchFoundFlag;

    public myBallSearch(pinballController game) : base(game, 9999, "myBallSearch", "system") {
        this.game = game;
        this.searching = false;
        this.checkWhich = 0;
    }

	public override void mode_tick() {
		if(this.searching) {
			this.tickCounter ++;
			// A step fires only when the count reaches the target exactly, and each phase method
			// then calls resetTimer so the next count starts from 0.
			if(this.tickCounter == this.tickTarget) {
				switch(this.searchPhase) {
				case 1:
					this.gameModeSearchPhase1();
					break;
				case 2:
					this.gameModeSearchPhase2();
					break;
				case 3:
					this.gameModeSearchPhase3();
					break;
				default:
					break;
				}
			}
		}
	}

	/// <summary>
	/// Checks one location per call, in rotation, and triggers the device there when a ball is
	/// present, mostly after half a second. Returns the wait before the next check: 45 when nothing
	/// was found, 0 when a ball was acted on. For example, with checkWhich at 8 and an empty
	/// grinder it returns 45, and the next call checks the shooter.
	/// </summary>
	public int attractModeSearch() {
        int actionFlag = 0;
        string log = null;
        int gapTilNext = 0;
        switch (this.checkWhich) {
            case 0: if (this.game.getSwitchState("shooter") == 1) {
                    actionFlag = 1;
                    log = "shooter";
                    pinAPI.enable_48Vcoil();
                    delaySystem.delay("eject_1H", this.Name, 0.5, delegate {
                        coilControl.coils["autofire"].pulse(coilControl.launchLowest);
                    });
                }
                break;
            case 1: if (this.game.getSwitchState("rear_door_scoop") == 1) {
                    actionFlag = 1;
                    log = "rear_door_scoop";
                    this.game.doorMode.scoopLogicEnabled = true;
                    pinAPI.enable_48Vcoil();
                    delaySystem.delay("eject_2", this.Name, 0.5, delegate {
                        coilControl.coils["rear_door_scoop"].pulse(-1);
                    });
                }
                break;
            case 2: if (this.game.getSwitchState("left_front_scoop") == 1) {
                    // A ball in the front scoop ends any grinder dump in progress: the grinder is
                    // turned off, its flags are cleared and servo 5 is disabled before the eject
                    // is scheduled.
                    if (this.game.logicMode.grinderDumping) {
                        this.game.display.Text("ATTRACT: Grinder DUMP OVER");
                        this.game.logicMode.grinderOff(false);
                        this.game.logicMode.isGrinding = false;
                        pinAPI.disableServo(5);
                        this.game.logicMode.grinderDumping = false;
                        this.game.display.Text("Grinder dump complete");
                    }
                    actionFlag = 1;
                    log = "left_front_scoop";
                    pinAPI.enable_48Vcoil();
                    delaySystem.delay("eject_3", this.Name, 0.5, delegate {
                        coilControl.coils["left_front_scoop"].pulse(-1);
                    });
                }
                break;
            case 3: if (this.game.getSwitchState("left_middle_scoop") == 1) {
                    actionFlag = 1;
                    log = "left_middle_scoop";
                    pinAPI.enable_48Vcoil();
                    // The entry switch picks the pulse: the high pulse time when it is also
                    // closed, the default pulse otherwise.
                    if(this.game.getSwitchState("left_middle_scoop_entry") == 1) {
                        delaySystem.delay("eject_4H", this.Name, 0.5, delegate {
                            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
                        });
                    }
                    else {
                        delaySystem.delay("eject_4L", this.Name, 0.5, delegate {
                            coilControl.coils["left_middle_scoop"].pulse(-1);
                        });
                    }
                }

                break;
            case 4: if (this.game.getSwitchState("right_trap_ball") == 1) {
                    actionFlag = 1;
                    log = "right_trap_ball";
                    pinAPI.enable_48Vcoil();
                    // Lowers the freezer post rather than pulsing a coil; the lock counts are
                    // cleared at once, not after the delay.
                    delaySystem.delay("eject_4", this.Name, 0.5, delegate {
                        this.game.freezerMode.freezer_post_down();
                    });
                    this.game.trough.clearAllLockCounts();
                }

                break;
            case 5: if ( this.game.getSwitchState("back_right_VUK") == 1) {
                    actionFlag = 1;
                    log = "back_right_VUK";
                    pinAPI.enable_48Vcoil();
                    // The indexer moves to position 4 at once, and the VUK fires a full second
                    // later.
                    this.game.hookLockMode.moveIndexer(4);
                    delaySystem.delay("eject_5", this.Name, 1.0, delegate {
                        this.game.logicMode.pulseRightRearVUK();
                    });
                }
                break;
            // Any of the three hook switches counts. The indexer goes to 0 and back to 4 two
            // seconds later, and PWM is enabled here instead of the 48V coil supply.
            case 6: if(this.game.getSwitchState("hook_1") == 1 || this.game.getSwitchState("hook_2") == 1 || this.game.getSwitchState("hook_3") == 1) {
                    pinAPI.enablePWM();
                    actionFlag = 1;
                    log = "hook_locks";
                    this.game.trough.clearAllLockCounts();
                    this.game.hookLockMode.moveIndexer(0);
                    delaySystem.delay("indexReset", this.Name, 2.0, delegate {
                        this.game.hookLockMode.moveIndexer(4);
                    });
                }
                break;
            // This location counts as occupied when its switch reads 0, the reverse of the other
            // checks, and the response is opening the gate.
            case 7: if (this.game.getSwitchState("diverter_down") == 0) {
                    actionFlag = 1;
                    log = "diverter_down";
                    pinAPI.enable_48Vcoil();
                    delaySystem.delay("eject_7", this.Name, 0.5, delegate {
                        this.game.hookLockMode.opengate();
                    });
                }
                break;
            // Skipped while a dump is already running, so a dump is not restarted on each pass
            // through the rotation.
            case 8: if (this.game.getSwitchState("grinder_loaded") == 1 && !this.game.logicMode.grinderDumping)  {
                    actionFlag = 2;
                    log = "grinder_ball";
                    this.game.logicMode.dumpGrinder(false);
                }

                break;
			default:
				break;
		}
        // Flags 1 and 2 both mark balls to be returned and schedule the ballsearch coils off under
        // the same delay name; the grinder's flag 2 waits 5 seconds instead of 3.
        switch (actionFlag) {
            case 0: gapTilNext = 45; break;
            case 1: this.game.display.Text("BALL IN: [" + log + "] returning to trough...");
                this.game.ballsearch.returnBalls = true;
                delaySystem.delay("coils_off", this.Name, 3.0, () => { this.game.ballsearch.turn_off_coils_ballsearch(); });
                gapTilNext = 0; break;
            case 2: this.game.display.Text("BALL IN: [" + log + "] returning to trough...");
                this.game.ballsearch.returnBalls = true;
                delaySystem.delay("coils_off", this.Name, 5.0, () => { this.game.ballsearch.turn_off_coils_ballsearch(); });
                gapTilNext = 0; break;
            case 99: gapTilNext = 40; break;
        }
        // Advances even after a find, so the next call moves to the next location; after 8 it
        // wraps to 0.
        this.checkWhich = this.checkWhich + 1;
        if (this.checkWhich > 8) {
            this.checkWhich = 0;
        }
        return gapTilNext;
	}

	/// <summary>
	/// Runs one step per call, then schedules itself 0.75 seconds later until steps 0 to 7 are
	/// done. The 48V supply is enabled at every step and disabled only when the sequence completes,
	/// not by bootSearchStop.
	/// </summary>
	public void bootSearchStart() {
		pinAPI.enable_48Vcoil();
		this.bootSearchActive = true;
		switch(this.checkWhichBoot) {
			case 0:
				this.game.display.Text("Boot search starting...");
				this.game.hookLockMode.moveIndexer(0);
                coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
				break;
			case 1:
                coilControl.coils["rear_door_scoop"].pulse(-1);
                this.game.logicMode.dumpGrinder(false);
				break;
			case 2:
                this.game.hookLockMode.moveIndexer(1);
                coilControl.coils["left_front_scoop"].pulse(-1);
				break;
			case 3:
                coilControl.coils["autofire"].pulse(coilControl.launchLowest);
				break;
			case 4:
                this.game.freezerMode.freezer_post_down();
                this.game.hookLockMode.moveIndexer(0);
				break;
			case 5:
                this.game.hookLockMode.opengate();
				break;
			case 6:
                this.game.hookLockMode.moveIndexer(4);
				break;
			case 7:
                coilControl.coils["upper_PF_VUK"].pulse(-1);
                this.game.hookLockMode.opengate();
				break;
			default:
				break;
		}
		this.checkWhichBoot = this.checkWhichBoot + 1;
		// After step 7 the index reaches 8, so the else branch ends the sequence and resets the
		// index to 0.
		if(this.checkWhichBoot < 8) {
			delaySystem.delay("boot_search", this.Name, 0.75, delegate { this.bootSearchStart(); });
		}
		else {
			this.game.display.Text("Boot search complete");
			this.checkWhichBoot = 0;
			this.bootSearchActive = false;
			pinAPI.disable_48Vcoil();
		}
	}

	/// <summary>
	/// Cancelling the pending boot_search delay stops further steps. The grinder is turned off, the
	/// indexer is parked at 4, and the next start begins at step 0.
	/// </summary>
	public void bootSearchStop() {
		this.checkWhichBoot = 0;
		this.bootSearchActive = false;
        this.game.logicMode.grinderOff(false);
        this.game.hookLockMode.moveIndexer(4);
        delaySystem.cancel_delayed("boot_search", this.Name);
	}

	/// <summary>
	/// The counter starts one below the target of 20, so the first mode_tick after this call runs
	/// step 1 at once instead of waiting 20 ticks.
	/// </summary>
	public void startGameModeSearch(int whichPhase) {
		Debug.Log("Start game mode ball search Phase " + whichPhase);
		this.searching = true;
        this.searchWhich = 1;
		this.searchPhase = whichPhase;
		this.tickTarget = 20;
		this.tickCounter = this.tickTarget - 1;
	}

	/// <summary>
	/// A seven-step phase: each call does one step, then sets a 25-tick wait. A switch mask is
	/// added just before a device fires at that location and cleared on a later step. Step 7
	/// restores the hook ball and door state and ends the search with a gap of 3.
	/// </summary>
	public int gameModeSearchPhase1() {
		switch(this.searchWhich) {
		case 1:
            this.game.logicMode.dumpGrinder(false);
            this.game.hookLockMode.moveIndexer(1);
            coilControl.coils["meat_grinder_divert"].pulse();
			break;
		case 2:
            this.game.hookLockMode.moveIndexer(4);
            this.game.ballsearch.addSwitchMask("left_middle_scoop");
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
			break;
		case 3:
			this.game.ballsearch.clearSwitchMask();
			// The back right VUK is masked and kicked only when its hook lock is not holding a
			// ball.
			if(!this.game.hookLockMode.lockRightVUKlocked) {
				this.game.ballsearch.addSwitchMask("back_right_VUK");
				this.game.hookLockMode.kickVUKforHookLock();
			}
            coilControl.coils["meat_grinder_divert"].pulse();
			this.game.doorMode.doorManual("half");
			break;
		case 4:
            this.game.doorMode.updateDoor();
			this.game.ballsearch.clearSwitchMask();
			// The freezer post is lowered only when no ball is frozen there.
			if(!this.game.freezerMode.frozenBall) {
                this.game.freezerMode.freezer_post_down();
			}
			break;
		case 5:
			// Calls doorManual with close when doorPosition is 0, and with open for any other
			// value.
			if(this.game.doorMode.doorPosition == 0) {
				this.game.doorMode.doorManual("close");
			}
			else {
				this.game.doorMode.doorManual("open");
			}
            coilControl.coils["autofire"].pulse(coilControl.launchLowest); 
			break;
		case 6:
			coilControl.coils["rear_door_scoop"].pulse();
            this.game.hookLockMode.opengate(0.5f);
			break;
		case 7:
			this.game.hookLockMode.hookBallRevert();
			this.game.doorMode.updateDoor();
			this.endGameSearch("timeout", 3);
			break;
		default:
			break;
		}
		this.searchWhich ++;
		this.tickTarget = 25;
		this.resetTimer();
		return 0;
	}
	/// <summary>
	/// An eight-step phase at 20 ticks per step. It opens the gate with 0.2, 0.5 and default
	/// durations on different steps, and step 8 ends the search with a gap of 3.
	/// </summary>
	public int gameModeSearchPhase2() {
		switch(this.searchWhich) {
		case 1:
            this.game.logicMode.dumpGrinder(false);
            this.game.hookLockMode.opengate(0.2);
			break;
		case 2:
			if(!this.game.hookLockMode.lockRightVUKlocked) {
				this.game.ballsearch.addSwitchMask("back_right_VUK");
                this.game.hookLockMode.kickVUKforHookLock();
			}
			break;
		case 3:
			this.game.hookLockMode.opengate(0.5f);
			break;
		case 4:
			this.game.ballsearch.clearSwitchMask();
			coilControl.coils["rear_door_scoop"].pulse();
			this.game.doorMode.doorManual("half");
			break;
		case 5:
			this.game.logicMode.eject_scoop_front();
			this.game.ballsearch.addSwitchMask("left_middle_scoop");
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
			break;
		case 6:
            this.game.doorMode.updateDoor();
            this.game.hookLockMode.opengate();
			coilControl.coils["rear_door_scoop"].pulse();
			break;
		case 7:
			this.game.ballsearch.clearSwitchMask();
            coilControl.coils["meat_grinder_divert"].pulse();
			break;
		case 8:
			this.endGameSearch("timeout", 3);
			break;
		default:
			break;
		}
		this.tickTarget = 20;
		this.searchWhich ++;
		this.resetTimer();
		return 0;
	}
	/// <summary>
	/// An eight-step phase at the shortest spacing, 15 ticks. The front scoop is ejected on two
	/// steps, and step 8 ends the search with a gap of 5.
	/// </summary>
	public int gameModeSearchPhase3() {
		switch(this.searchWhich) {
		case 1:
			this.game.ballsearch.clearSwitchMask();
            this.game.logicMode.dumpGrinder(false);
            this.game.hookLockMode.moveIndexer(4);
            coilControl.coils["rear_door_scoop"].pulse();
			break;
		case 2:
            this.game.logicMode.eject_scoop_front();
			if(!this.game.hookLockMode.lockRightVUKlocked) {
				this.game.ballsearch.addSwitchMask("back_right_VUK");
                this.game.hookLockMode.kickVUKforHookLock();
			}
			break;
		case 3:
			this.game.ballsearch.clearSwitchMask();
			this.game.ballsearch.addSwitchMask("left_middle_scoop");
            coilControl.coils["left_middle_scoop"].pulse(coilControl.left_middle_scoop_high_pulse_time);
			break;
		case 4:
            this.game.logicMode.eject_scoop_front();
            this.game.doorMode.doorManual("half");
			break;
		case 5:
            coilControl.coils["meat_grinder_divert"].pulse();
			break;
		case 6:
			this.game.doorMode.updateDoor();
			if(!this.game.freezerMode.frozenBall) {
                this.game.freezerMode.freezer_post_down();
			}
			break;
		case 7:
			coilControl.coils["rear_door_scoop"].pulse();
			break;
		case 8:
			this.endGameSearch("timeout", 5);
			break;
		default:
			break;
		}
		this.tickTarget = 15;
		this.searchWhich ++;
		this.resetTimer();
		return 0;
	}

    /// <summary>
    /// Handles the event without acting and reports true.
    /// </summary>
    public bool evt_vuk_load_good_search() {
        return true;
    }

	public void resetTimer() {
		this.tickCounter = 0;
	}

	/// <summary>
	/// A found switch overrides the type the caller passed: endGameSearch("timeout", 5) with
	/// switchFoundFlag set logs found and passes a gap of 0. Only cancel passes false to
	/// reset_search. Every ending then clears searching and the step state, removes switch masks
	/// and restores hook and door state.
	/// </summary>
	public void endGameSearch(string type, int gapTilNext = 0) {
        bool resetFlag = true;
        if (this.switchFoundFlag) {
            type = "found";
            this.switchFoundFlag = false;
            gapTilNext = 0;
        }
        switch (type) {
            case "found":
                Debug.Log("Game ball search: BALL FOUND");
                break;
            case "timeout":
                Debug.Log("Game ball search: TIMEOUT");
                break;
            case "cancel":
                this.game.display.Text("Game ball search: CANCELLED");
                resetFlag = false;
                break;
            default:
                break;
        }
        this.searching = false;
        this.searchWhich = 1;
		this.tickCounter = 0;
        this.game.ballsearch.clearSwitchMask();
        this.game.hookLockMode.hookBallRevert();
        this.game.doorMode.updateDoor();
        this.game.ballsearch.reset_search(resetFlag, gapTilNext);
	}

    /// <summary>
    /// Missing balls start the boot search from the step in checkWhichBoot, which is 0 unless a
    /// sequence is already under way.
    /// </summary>
    public override void balls_missing() {
        this.bootSearchStart();
    }
        
    /// <summary>
    /// Ends the boot search early once the trough holds every ball, or one fewer when
    /// allowGameStartWith1BallMissing is set. With num_balls_total of 4, for example, 3 balls are
    /// enough only with that flag. Returns true in every case.
    /// </summary>
    public bool evt_drainScanComplete() {
        if (!this.bootSearchActive) {
            return true;
        }
        if (this.game.trough.countTroughBalls() == this.game.num_balls_total) {
            this.game.display.Text("Game ball search: ALL BALLS FOUND");
            this.bootSearchStop();
        } else if (this.game.allowGameStartWith1BallMissing && this.game.trough.countTroughBalls() == this.game.num_balls_total - 1) {
            this.game.display.Text("Game ball search: ALL BALLS FOUND");
            this.bootSearchStop();
        }
        return true;
    }
}
