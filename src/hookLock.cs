/*
 * Runs the hook lock feature. Captive ball hits build lock progress. A lit lock lets balls kicked
 * from the right rear VUK drop into one of three hook slots, chosen by an indexer on servo 4. A
 * third locked ball starts a hookLockMB mode. The indexer angle lives in degreesCurrentFloat and
 * degreesCurrentInt; moveIndexer sets it at once, while setupHookSlowMove plans a gradual move
 * that mode_tick steps each tick until hookMoveComplete runs. Hook switches and VUK-to-slot
 * timeouts feed hookLockAction, which uses lockState and hookLockType to pick scoring, the next
 * slot, ball replacement and hand-offs through gotoNextLock and gotoNextLockPause, and
 * update_lamps repaints all lights from that shared state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class hookLock : Mode {

  pinballController game;

  //Hook Lock
  public bool modestarted;

  public int modeTotalScore;
  /// <summary>
  /// Balls locked in the current run, 1 to 3; reaching 3 sends gotoNextLockPause to the full-lock
  /// path, and the action button can force it to 3.
  /// </summary>
  public int lastLockedBallNumber;
  /// <summary>
  /// Balls physically held on the hooks; each lock reports one to the trough, and the dump methods
  /// hand them back and zero this count.
  /// </summary>
  public int lockedHookBalls;
  /// <summary>
  /// Indexer position for the next lock: 1 to 3 are hook slots and 4 is the pass-through position
  /// used when no slot is chosen.
  /// </summary>
  public int nextLock;

  public bool hookLockEnable;
  public Color32 hookLockColor;
  public byte hookLockBlinkSpeed;
  public bool hookLockPaused;
  /// <summary>
  /// 0 means no lock ball in flight, 1 means the VUK kicked while the lock was enabled, and 2 means
  /// the VUK good switch confirmed that kick and slot timing has started.
  /// </summary>
  public int lockLoading;
  /// <summary>
  /// Captive ball progress toward lighting the lock, 0 to 5; reaching 5 lights it.
  /// </summary>
  public int lockProgress;
  public bool diverterLoading;
  /// <summary>
  /// Per-player values loaded in resetHookLock, raised by advanceHookMBvalue and written back by
  /// storeDefaultMBvalues.
  /// </summary>
  public int baseMBvalue;
  public int nextHookLockValue;

  public bool lockRightVUKenabled;
  public bool lockRightVUKlocked;

  /// <summary>
  /// The float holds fractional slow-move steps; the int is the last angle sent to the servo, which
  /// evt_resume_game and revertIndexerPosition resend.
  /// </summary>
  public float degreesCurrentFloat;
  public int degreesCurrentInt;
  /// <summary>
  /// Angles for position 0 (dump), 1 to 3 (hook slots) and 4 (pass-through); getLockPositions
  /// replaces them with game.indexDegreesStored.
  /// </summary>
  public int[] indexDegrees = new int[] { 47, 60, 80, 100, 120 };
  /// <summary>
  /// Position last targeted; a slow move sets it at the start, before the indexer arrives.
  /// </summary>
  public int currentIndex;

  public bool lightPassThroughAfterMove;
  public int indexTest = 90;

  /// <summary>
  /// Timed-move state: hookMoveFutureTicks delays the start, hookSlowMove is set while stepping,
  /// hookMovingManual is set during a quick dump started by hookLockAction, and hookDegPerTick is
  /// the step size from setupHookSlowMove.
  /// </summary>
  public int hookMoveFutureTicks;
  public bool hookSlowMove;
  public bool hookMovingManual;
  public float hookTarget;
  public bool hookDirection;
  public float hookDegPerTick = 0.5f;
  public string sfxOnMove;
  public bool gotoNextLockAfterMove;
  public int nextLockBlink;

  /// <summary>
  /// Light show played by hookMoveComplete whenever it is set.
  /// </summary>
  public LightShow showOnHookMoved;
  public bool hookLockLightShowMoveComplete;

  public int indexPosition;

  public bool isHookLockFull;

  int revertPosition = 1;
  int revertTimer;

  /// <summary>
  /// Chooses how a lock is handled: standard, sally1, sally2, pam3, hookMBlockOn, hookMBlockOff or
  /// null; null shares the standard full-lock path in hookLockPostActionFull.
  /// </summary>
  public string hookLockType = "standard";
  /// <summary>
  /// Routing key for the captive ball handler; a value with no matching case gives the generic
  /// score.
  /// </summary>
  public string captiveBallAdvances;

  /// <summary>
  /// diverterNeedsToDrop is set while a drop is expected after opengate; diverterClearTries counts
  /// reopen attempts in checkDiverter.
  /// </summary>
  public bool diverterNeedsToDrop;
  public int diverterClearTries;

  public bool showAll5;

  public int freezeBonus;
  public int freezeBonusTimer = -1;

  /// <summary>
  /// While set, hookLockAction ignores every hook switch hit.
  /// </summary>
  public bool shakerIgnore;

  public List<string> gasLights = new List<string>();
  public List<string> hookLights = new List<string>();

  public bool ignoreHookSwitches;

  /// <summary>
  /// Position restored by postErrantDump.
  /// </summary>
  public int positionPreDump = 4;

  /// <summary>
  /// VUK kicks queued while the indexer was moving. hookMoveComplete runs the LOCKS kick in
  /// preference to the GENERIC one, and manualMoveComplete only runs the LOCKS kick.
  /// </summary>
  public bool vukKickAfterIndexerMoveLOCKS;
  public bool vukKickAfterIndexerMoveGENERIC;

  public bool tiltSuppressStatusBackup;

  public bool suppressLockPaint;

  /// <summary>
  /// Per-slot state read for indices 1 to 3: 0 empty, 1 armed for a ball, 10 holding a ball, 99
  /// blinking in the jackpot color.
  /// </summary>
  public int[] lockState = new int[4];
  /// <summary>
  /// Ticks since the VUK kicked a ball toward each slot; 299 means the slot is not being timed.
  /// </summary>
  public int[] lockTimer = new int[] { 299,  299,  299,  299};

  /// <summary>
  /// While set, moveIndexer stores the new angle but leaves the servo alone, so the dump angle
  /// holds until revertIndexerPosition.
  /// </summary>
  public bool hookQuickDump;

  bool quickStartEnabled;
  public int hookQuickDumpPositionAfter = 4;
  /// <summary>
  /// Quick start prompt window and its on-screen countdown from 3, advanced by mode_tick.
  /// </summary>
  bool quickStartActionWindow;
  int secondsTimer = 3;

  /// <summary>
  /// Locks skipped by pressing the action button during the window: 3 minus the balls already
  /// locked.
  /// </summary>
  public int quickStartAddBallDelta;
  int tickCounter = 0;

  /// <summary>
  /// When false, update_lamps leaves the gas lights to whatever handles draw_captive_lights.
  /// </summary>
  public bool hookLockCaptiveAdvance = true;


  /// <summary>
  /// Registers with the base Mode, fills the light-name tables and parks the indexer at
  /// pass-through using the stored angles.
  /// </summary>
  public hookLock(pinballController game)
    : base(game, 100, "hookLock", "game") {
    this.game = game;
    // Entries 1 to 5 are lit in order by lockProgress, so progress 1 lights gas_5 and progress 5
    // lights gas_1; update_lamps does not read entry 0.
    this.gasLights.Add("gas_1");
    this.gasLights.Add("gas_5");
    this.gasLights.Add("gas_4");
    this.gasLights.Add("gas_3");
    this.gasLights.Add("gas_2");
    this.gasLights.Add("gas_1");
    // Indices match slot numbers: 1 to 3 are the hook slot lamps and 4 is the pass-through lamp.
    this.hookLights.Add("right_rear_VUK");
    this.hookLights.Add("hook_lock_1");
    this.hookLights.Add("hook_lock_2");
    this.hookLights.Add("hook_lock_3");
    this.hookLights.Add("pass_thru");


    // Stored angles are loaded before the first move; otherwise moveIndexer would use the field
    // defaults.
    getLockPositions();
    moveIndexer(4);
  }

  /// <summary>
  /// Per-tick work. setupHookSlowMove counts 50 ticks per second, so the delays and speeds below
  /// are in those ticks.
  /// </summary>
  public override void mode_tick()
  {
    // When revertTimer counts down to zero, the indexer returns to revertPosition.
    if (revertTimer > 0)
    {
      revertTimer--;
      if (revertTimer == 0)
      {
        moveIndexer(revertPosition);
      }
    }

    // Delay before a slow move. When it runs out, stepping starts and the move sound plays once.
    if (hookMoveFutureTicks > 0)
    {
      hookMoveFutureTicks--;
      if (hookMoveFutureTicks == 0)
      {
        game.display.Text("hookMoveFutureTicks: OVER");
        hookSlowMove = true;
        if (sfxOnMove != null)
        {
          audioHelper.playSFX(sfxOnMove, -1, false, 1, .5f, 1);
        }
      }
    }
    // Steps the angle by hookDegPerTick toward hookTarget and sends the truncated value to the
    // servo. The step that reaches or passes the target calls hookMoveComplete, which snaps to the
    // exact angle. Example: 60 to 100 degrees over 2 seconds is 40 / 100 = 0.4 degrees per tick,
    // ending after about 100 ticks.
    if (hookSlowMove)
    {
      // Covers a move whose target equals the current angle. Neither branch below would step it,
      // so hookSlowMove would never clear.
      if (degreesCurrentFloat == hookTarget)
      {
        hookMoveComplete();
      }
      if (degreesCurrentFloat < hookTarget)
      {
        degreesCurrentFloat += hookDegPerTick;
        if (degreesCurrentFloat >= hookTarget)
        {
          hookMoveComplete();
        }
        else
        {
          moveIndexerDirect((int)degreesCurrentFloat);
        }
      }
      if (degreesCurrentFloat > hookTarget)
      {
        degreesCurrentFloat -= hookDegPerTick;
        if (degreesCurrentFloat <= hookTarget)
        {
          hookMoveComplete();
        }
        else
        {
          moveIndexerDirect((int)degreesCurrentFloat);
        }
      }
    }

    // Lock-load watchdog for slots 1 to 3. A running counter past twice the learned VUK-to-slot
    // average treats the ball as arrived, calling hookLockAction without logging a time. Example:
    // an average of 40 times out on tick 81. A counter that reaches 299 first stops without any
    // action.
    for (int i = 1; i < 4; i++)
    {
      if (lockTimer[i] < 299)
      {
        lockTimer[i]++;
        if (lockTimer[i] > game.logicMode.vukToLockAverage[i] * 2)
        {
          game.display.Text("TIMEOUT LOCK LOAD HOOK: " + i + "  ticks " + lockTimer[i] + "/" + game.logicMode.vukToLockAverage[i]);
          lockTimer[i] = 299;
          hookLockAction(i, false);
        }

      }
    }

    // Counts the prompt down about once a second (every 51 ticks), clamps it at 0 and rewrites
    // both side timers.
    if (quickStartActionWindow)
    {
      tickCounter++;
      if (tickCounter > 50)
      {
        tickCounter = 0;
        secondsTimer--;
        if (secondsTimer <= 0) secondsTimer = 0;
        game.display.update_chunky_text("hookQuickStartTimerL", secondsTimer.ToString());
        game.display.update_chunky_text("hookQuickStartTimerR", secondsTimer.ToString());
      }
    }



  }

  /// <summary>
  /// Reports whether the indexer is still. kickVUKforHookLock uses it to defer a kick until a slow
  /// move or quick dump has finished.
  /// </summary>
  public bool indexerReady()
  {
    if (hookMoveFutureTicks > 0 || hookSlowMove || hookMovingManual)
    {
      game.display.Text("INDEXER CHECK: NOT READY (MOVING)");
      return false;
    }

    game.display.Text("INDEXER CHECK: READY");
    return true;
  }

  /// <summary>
  /// moveIndexer calls this, so a direct move always overrides a pending or running slow move; the
  /// stored angles are left where stepping put them.
  /// </summary>
  public void killSlowMove()
  {
    hookMoveFutureTicks = 0;
    hookSlowMove = false;
    hookMovingManual = false;
  }
  /// <summary>
  /// Game start: reads the quick start setting, clears the slot timers and states, then checks the
  /// hook switches for balls already sitting in slots.
  /// </summary>
  public bool evt_game_started()
  {

    quickStartEnabled = (bool)game.gameplay_settings.hookQuickStart.value;

    lastLockedBallNumber = 0;
    lockTimer[1] = 299;
    lockTimer[2] = 299;
    lockTimer[3] = 299;
    lockState[1] = 0;
    lockState[2] = 0;
    lockState[3] = 0;
    // nextLock ends one past the highest occupied slot. A ball on hook_2 alone gives 3, a ball on
    // hook_3 gives 4 (pass-through), and empty hooks leave 4.
    nextLock = 4;
    if (game.getSwitchState("hook_1") == 1)
    {
      lockState[1] = 10;
      nextLock = 2;
    }
    if (game.getSwitchState("hook_2") == 1)
    {
      lockState[2] = 10;
      nextLock = 3;
    }
    if (game.getSwitchState("hook_3") == 1)
    {
      lockState[3] = 10;
      nextLock = 4;
    }
    if (nextLock != 4)
    {
      update_lamps();
    }

    moveIndexer(nextLock);

    return true;
  }

  public bool evt_ball_started()
  {
    // Each ball clears diverter retries and the quick start delta, reloads the angles, and reloads
    // the player's hook values through resetHookLock.
    diverterClearTries = 0;
    diverterNeedsToDrop = false;
    quickStartAddBallDelta = 0;
    getLockPositions();
    resetHookLock();

    update_lamps();

    return true;
  }

  public bool evt_ball_ended()
  {
    // Player numbers are 1-based, hence the minus one. Progress is saved so resetHookLock can
    // restore it on the player's next ball.
    game.players[game.getCurrentPlayer() - 1].hookLockProgress = lockProgress;

    quickStartAddBallDelta = 0;
    quickStartActionWindow = false;

    return true;
  }

  /// <summary>
  /// Clears pause and enable and reloads the player's values. If saved progress is already 5, the
  /// lock is relit at once without the lit video; otherwise the indexer parks at pass-through with
  /// no lock type.
  /// </summary>
  public void resetHookLock(bool resetProgress = false, bool checkTro = true)
  {
    game.display.Text("Hook Lock Reset");

    hookLockPaused = false;
    hookLockEnable = false;
    checkTro = false;
    if (!checkTro)
    {
      captiveBallAdvanceSet("hookLockEnable");
    }
    else
    {
      if (!game.trough.checkTroFull())
      {
        captiveBallAdvanceSet("hookLockEnable");
      }
      else
      {
        captiveBallAdvanceSet("null");
      }
    }
    int player = game.getCurrentPlayer() - 1;

    baseMBvalue = game.players[player].baseMBvalue;
    nextHookLockValue = game.players[player].nextHookLockValue;

    // resetProgress copies the player's spot value into their progress before it is read below.
    if (resetProgress)
    {      
      game.players[player].hookLockProgress = game.players[player].hookLockSpotPlayer;
    }

    lockProgress = game.players[player].hookLockProgress;
    lockLoading = 0;
    if (lockProgress == 5)
    {
      lightHookLock(false);
    }
    else
    {
      moveIndexer(4);
      hookLockType = null;
    }


    update_lamps();

  }

  /// <summary>
  /// Runs hookLockPostModeScan 2.5 seconds later under this mode's name.
  /// </summary>
  public void scheduleHookLockCheck()
  {
    delaySystem.delay("delayedHookDumpDoubleCheck", this.Name, 2.5f, delegate () { hookLockPostModeScan(); });
  }

  /// <summary>
  /// Any closed hook switch leads to one quick dump; the separate checks only log which hooks hold
  /// a ball.
  /// </summary>
  public void hookLockPostModeScan()
  {
    game.display.Text("Doing post-HOOK MB manual hook scan");
    bool foundHookBall = false;
    if (game.getSwitchState("hook_1") == 1)
    {
      foundHookBall = true;
      game.display.Text("--------HOOK 1 FOUND");
    }
    if (game.getSwitchState("hook_2") == 1)
    {
      foundHookBall = true;
      game.display.Text("--------HOOK 2 FOUND");
    }
    if (game.getSwitchState("hook_3") == 1)
    {
      foundHookBall = true;
      game.display.Text("--------HOOK 3 FOUND");
    }


    if (foundHookBall)
    {
      indexerQuickDump();
    }
  }

  /// <summary>
  /// Turns captive-ball lamp handling over to this mode or away from it, and repaints.
  /// </summary>
  public void captiveBallHookAdvance(bool state)
  {
    hookLockCaptiveAdvance = state;
    update_lamps();
  }

  public void captiveBallAdvanceSet(string which)
  {
    captiveBallAdvances = which;
  }

  /// <summary>
  /// Captive ball hit. It is ignored while the trough cannot drain or a bonus ball is active;
  /// otherwise captiveBallAdvances routes it.
  /// </summary>
  public bool sw_captive_ball_rollover_active()
  {

    if (!game.trough.canDrain || game.machinemode.bonusBallActive) return true;

    if (game.riskyCaptiveBounceEnabled)
    {
      game.ballsavemode.riskyBallSaveTime(game.standard_riskysave_time, false, true);
    }


    game.display.Text("-->>>>>>>>>>> CAPTIVE BALL HIT <<<<<<<<<<<<<<");

    game.logicMode.combo_deadend_check();

    switch (captiveBallAdvances)
    {
      // Each hit adds one progress step and scores 75,000 times the new progress, so the third hit
      // scores 225,000. The fifth hit lights the lock; earlier hits show the progress screen.
      case "hookLockEnable":
        if (!hookLockPaused)
        {
          lockProgress++;

          if (lockProgress >= 5)
          {
            lockProgress = 5;
            lightHookLock(true);
          }
          else
          {
            drawHookMBprogress();
          }


          lights.deadbarFlashLeft(game.arrowGreen, 1);

          delaySystem.delay("diverterClose", this.Name, 0.25f, delegate ()
          {
            lights.deadbarFlashRight(game.arrowGreen, 1);
          });


          audioHelper.playSFX("hook_captive_hit_" + lockProgress, -1, false, 1, .5f, 1);
          game.addScore(75000 * lockProgress, 0.1);

        }
        break;
      // Returns early, so lamps are not repainted on this path.
      case "hookLockValue":
        if (hookLockEnable && !hookLockPaused)
        {
          advanceHookMBvalue();
          return true;
        }
        break;
      case "hookMBactive":
        game.callEvent("hookMBcaptiveHit");
        break;
      case "sallyMode":
        game.callEvent("sally_captiveBall_hit");
        break;
      case "pump_gas":
        game.callEvent("pump_gas_captiveBall_hit");
        break;
      case "genericMode":
        game.callEvent("generic_captiveBall_hit");
        break;
      // Also taken when the key is null or the string "null".
      default:
        game.addScore(10100);
        audioHelper.playSFX("captiveBallGenericSFX", -1, false, 1, .5f, 1);
        break;
    }

    // While the hook lock is paused, the lamps are left as they are.
    if (!hookLockPaused)
    {
      update_lamps();
    }

    return true;
  }

  /// <summary>
  /// The video name uses progress clamped to 0 to 5. One red segment is drawn per point, starting
  /// at x 380 in 130-pixel steps, so progress 3 draws at 380, 510 and 640.
  /// </summary>
  public void drawHookMBprogress()
  {

    int prog = lockProgress;

    if (prog < 1) prog = 0;
    if (prog > 5) prog = 5;

    game.display.videoSplash("captive_ball_" + prog, 100);

    game.display.splashTextChunky("lockProgA",
    game.TCMoffwhite, game.TCMblack, 0, 12, "HOOK LOCK PROGRESS", 640, 80, 0, 0, 1999, "center", -5);

    game.display.splashImage("hook_progress_FG", 640, 225, -5);


    int xPos = 380;
    for (int i = 0; i < lockProgress; i++)
    {
      game.display.splashImage("hook_progress_red_BG", xPos, 225, -4, 0f, 0, 65535, 0, "hooky_" + i);
      xPos += 130;
    }
    game.display.splashImage("hook_progress_BG", 640, 225, -3);

    game.display.splashImage("greenArrow", 1125, 500, -5, -22, 0, 65535, 4);
    game.display.splashImage("blackArrow", 1125, 500, -4, -22);

    game.display.splashTextChunky("lockProgB",
    game.TCMoffwhite, game.TCMblack, 0, 8, "KEEP HITTING CAPTIVE BALL", 640, 648, 4, 0, 1999, "center", -5);
    game.display.addAnimatedText(new textAnimate(game, "lockProgB", "chunky", 640, 648, 635, 645, "hori", "single"), "splash");

    game.logicMode.bgDisplayUpdate();
  }

  /// <summary>
  /// Records the lock type and applies its side effects. Only the sally, pam3, hookMB and
  /// hookLockOff types change state here; standard and others only store the name.
  /// </summary>
  public void setHookLockType(string whatAction, Color32 color = default(Color32), byte lockBlinkSpeed = 4, bool doLightShow = true)
  {

    hookLockType = whatAction;
    game.display.Text("setHookLockType: " + whatAction);

    switch (hookLockType)
    {
      // Sally picks a start slot: pass-through becomes slot 1, a ball on slot 1 moves it to 2, and
      // a ball on slot 2 moves it to 3. The lock is then enabled without sound.
      case "sally1":
      case "sally2":
        if (nextLock == 4) nextLock = 1;
        if (lockState[1] == 10) nextLock = 2;
        if (lockState[2] == 10) nextLock = 3;
        enableHookLock(default(Color32), 4, true, false);
        break;
      case "pam3":
        if (nextLock == 4) nextLock = 1;
        enableHookLock(default(Color32), 4, true, false);
        break;
      // The hookMB and off types only toggle lock enable and whether orbits feed the VUK; the
      // indexer is not moved.
      case "hookMBlockOn":
        hookLockEnable = true;
        game.logicMode.orbitToVUK = true;
        break;
      case "hookMBlockOff":
        hookLockEnable = false;
        game.logicMode.orbitToVUK = false;
        break;
      case "hookLockOff":
        hookLockEnable = false;
        game.logicMode.orbitToVUK = false;
        break;

    }


  }

  /// <summary>
  /// Fills progress, aims at slot 1 if no slot was chosen, sets the standard type and enables the
  /// lock. showAll5 stays set until hookLockLitVideoDelayed clears it.
  /// </summary>
  public void lightHookLock(bool showVideo = true)
  {



    lockProgress = 5;

    if (nextLock == 4) nextLock = 1;

    showAll5 = true;

    if (showVideo)
    {
      delaySystem.delay("delayedHookVideo", this.Name, 0.5f, delegate ()
      {
        hookLockLitVideoDelayed();
      });
    }

    setHookLockType("standard");

    enableHookLock();

  }

  public void hookLockLitVideoDelayed()
  {
    // If the splash is refused, nothing is drawn and showAll5 stays set.
    if (!game.display.videoSplash("hook_lock_lit_" + nextLock, 100)) return;


    StringBuilder txt = new StringBuilder("HOOK SLOT ");
    txt.Append(nextLock);
    txt.Append(" LIT");
    game.display.splashTextChunky("lock#lit",
    game.TCMoffwhite, game.TCMblack, 0, 12, txt.ToString(), 570, 550, 0, 0, 1999, "center", -5);

    // The slot text zooms in, then shakes as a chain; the display refreshes half a second later.
    game.display.addAnimatedText(new textAnimate(game, "lock#lit", "chunky", 570, 550, 0, 100, "zoom", "chainStart"), "splash").setScaleTime(.3f);
    game.display.addAnimatedText(new textAnimate(game, "lock#lit", "chunky", 570, 550, 4, 4, "shake", "chainEnd"), "splash");

    game.display.splashImage("greenArrow", 1080, 550, -5, -10, 0, 65535, 4, "greenArrowHOOKSPLASH");
    game.display.splashImage("blackArrow", 1080, 550, -4, -10, 0, 65535, 0, "blackArrowHOOKSPLASH");
    showAll5 = false;

    delaySystem.delay("delayedHookVideoZ", this.Name, 0.5f, delegate ()
    {
      game.basegamemode.evt_update_display();
    });
  }

  /// <summary>
  /// Confirms a VUK kick. For a lock kick it moves lockLoading from 1 to 2 and starts the watchdog
  /// for the targeted slot; mode_tick advances that counter and hookLockAction reads it as the
  /// travel time.
  /// </summary>
  public bool sw_VUK_good_active()
  {
    if (!game.trough.canDrain) return true;

    switch (lockLoading)
    {
      case 0:
        game.display.Text("VUK launch GOOD (Pass-Thru)");
        break;
      case 1:
        game.display.Text("VUK launch GOOD (Hook Lock)");
        lockLoading = 2;


        if (currentIndex > 0 && currentIndex < 4)
        {
          lockTimer[currentIndex] = 0;
        }

        break;
    }
    return true;
  }

  /// <summary>
  /// Each hook switch passes its slot number to hookLockAction unless the trough cannot drain.
  /// </summary>
  public bool sw_hook_1_active()
  {
    if (!game.trough.canDrain) return true;

    hookLockAction(1);

    return true;
  }

  public bool sw_hook_2_active()
  {
    if (!game.trough.canDrain) return true;
    hookLockAction(2);

    return true;
  }

  public bool sw_hook_3_active()
  {
    if (!game.trough.canDrain) return true;

    hookLockAction(3);

    return true;

  }

  /// <summary>
  /// Handles a ball reaching a hook slot, from a switch or from the watchdog timeout. It first
  /// updates the slot from its prior state, then applies the lock type. Switch noise on a full slot
  /// returns before either step.
  /// </summary>
  public void hookLockAction(int whichLock, bool logTime = true)
  {
    if (shakerIgnore)
    {
      game.display.Text("Ignoring shaker noise...");
      return;
    }

    switch (lockState[whichLock])
    {
      // A ball landed in a slot that was not armed. If no slot is armed or full, it is dumped at
      // once, and hookMovingManual keeps indexerReady false until the dump reverts; otherwise the
      // ball counts as held.
      case 0: //Dump balls not active
        lockLoading = 0;
        int openslots = 0;
        for (int i = 1; i < 4; i++)
        {
          if (lockState[i] == 1 || lockState[i] == 10) openslots++;

        }

        if (openslots == 0)
        {
          game.display.Text("Hook lock " + whichLock + " not active, dumping");
          hookMovingManual = true;
          indexerQuickDump();
          return;
        }
        else
        {

          game.display.Text("Hook lock " + whichLock + " not active, adding to hook locks");

          lockState[whichLock] = 10;

          // A ball landing while hookMB locking is off selects that slot and turns locking on.
          if (hookLockType == "hookMBlockOff")
          {
            game.callEvent("force_selectLock" + whichLock);
            game.hookLockMode.setHookLockType("hookMBlockOn");

          }
        }

        break;
      // Expected ball. Unless this call came from the timeout, the watchdog count goes to
      // timerAccess, whose result becomes the slot's average; the timer is then set idle.
      case 1:
        if (lockLoading == 1)
        {
          // lockLoading still 1 means the VUK good switch never registered this kick.
          game.errorLogger("Check VUK good switch at ball indexer");
        }

        if (logTime)
        {
          switch (whichLock)
          {
            case 1:
              game.logicMode.vukToLockAverage[1] = game.logicMode.timerAccess("vuk-lock_1", lockTimer[1]);
              lockTimer[1] = 299;
              break;
            case 2:
              game.logicMode.vukToLockAverage[2] = game.logicMode.timerAccess("vuk-lock_2", lockTimer[2]);
              lockTimer[2] = 299;
              break;
            case 3:
              game.logicMode.vukToLockAverage[3] = game.logicMode.timerAccess("vuk-lock_3", lockTimer[3]);
              lockTimer[3] = 299;
              break;
          }
        }



        game.display.Text("Ball loaded into hook lock: " + whichLock);
        lockState[whichLock] = 10;
        lockLoading = 0;

        break;
      case 10:
        game.display.Text("Switch noise on hook lock: " + whichLock);
        return;
    }

    switch (hookLockType)
    {
      // nextLock is set one below the first open slot because gotoNextLock increments it: slots 1
      // and 2 full gives 2, which becomes 3. With all slots full, nextLock keeps its old value
      // before the increment.
      case "sally1":
      case "sally2":
        lastLockedBallNumber++;
        for (int i = 1; i < 4; i++)
        {
          if (lockState[i] != 10)
          {
            game.display.Text(">>>>>>>>>>>>----------------------SALLY  Open slot found: " + i + " for next lock");
            nextLock = i - 1;
            break;
          }
        }
        gotoNextLock();


        break;
      case "pam3":
        game.display.Text("PAM: GOTO next lock");
        gotoNextLock();
        break;
      case "hookMBlockOn":
        game.callEvent("hookMBlockdrop");
        break;
      // Standard lock: scores the current lock value, plays the lock effects and shows "BALL n
      // HOOK LOCKED" with the value.
      case "standard":
        game.addScore(nextHookLockValue, 0.25);

        game.logicMode.giFlash(2);

        game.lightShows.splats[4].play();

        audioHelper.playSFX("hook_ball_locked", -1, false, 1, .5f, 1);

        game.knockershakermode.shakeItBaby(400, 15);


        game.display.videoSplash("hook_ball_locked", 100);


        delaySystem.delay("addABall", this.Name, 0.5f, delegate ()
        {
          game.basegamemode.evt_update_display();
        });

        lastLockedBallNumber++;
        StringBuilder txt = new StringBuilder("BALL ");
        txt.Append(lastLockedBallNumber);
        txt.Append(" HOOK LOCKED");

        game.display.splashTextChunky("lock#",
        game.TCMoffwhite, game.TCMblack, 0, 10, txt.ToString(), 640, 470, 0, 0, 1999, "center", -5);

        game.display.addAnimatedText(new textAnimate(game, "lock#", "chunky", 640, 470, 10, 100, "zoom", "chainStart"), "splash").setScaleTime(.5f);
        game.display.addAnimatedText(new textAnimate(game, "lock#", "chunky", 640, 470, 4, 4, "shake", "chainEnd"), "splash");

        game.display.splashTextChunky("lockValue",
        game.TCMred, game.TCMblack, 0, 14, game.convertScore(nextHookLockValue), 640, 590, 2, 0, 1999, "center", -5);

        // First and second balls: choose the next open slot the same way and optionally open the
        // quick start window. Then, 4.7 seconds later, the indexer swings to pass-through over 2
        // seconds, and hookMoveComplete arms lockState[nextLock].
        if (lastLockedBallNumber < 3)
        {
          for (int i = 1; i < 4; i++)
          {
            if (lockState[i] != 10)
            {
              game.display.Text(">>>>>>>>>>>>----------------------HOOK MB  Open slot found: " + i + " for next lock");
              nextLock = i - 1;
              break;
            }
          }
          game.display.Text("Going to next lock");
          gotoNextLock();

          // The prompt shows only with quick start on, the progress check passing and the player's
          // one-shot unused. lockedHookBalls has already been raised by gotoNextLock when the
          // multiplier text is built.
          if (quickStartEnabled && game.logicMode.checkProgressState() && !game.logicMode.player.hookQuickStartOneShot)
          {
            game.display.splashTextChunky("hookQuickStartA",
            game.TCMoffwhite, game.TCMblack, 0, 8, "PRESS ACTION BUTTON", 640, 50+40, 2, 0, 1999, "center", -5);

            game.display.splashTextChunky("hookQuickStartB",
            game.TCMoffwhite, game.TCMblack, 0, 8, "TO START MULTIBALL", 640, 120+40, 0, 0, 1999, "center", -5);

            game.display.splashTextChunky("hookQuickStartC",
            game.TCMyellow, game.TCMblack, 0, 8, lockedHookBalls + "X SCORING", 640, 200+40, 0, 0, 1999, "center", -5);

            secondsTimer = 3;
            game.display.splashTextChunky("hookQuickStartTimerL",
            game.TCMoffwhite, game.TCMred, 0, 10, secondsTimer.ToString(), 85, 100, 0, 0, 1999, "center", -5);

            game.display.splashTextChunky("hookQuickStartTimerR",
            game.TCMoffwhite, game.TCMred, 0, 10, secondsTimer.ToString(), 1195, 100, 0, 0, 1999, "center", -5);

            quickStartActionWindow = true;
            tickCounter = 0;


          }



          setupHookSlowMove(4.7, 4, 2, "hook_move_revert");
          showOnHookMoved = null;
        }

        // Third ball: the slot 3 lamp goes solid and the lock lamp goes off. The indexer moves to
        // slot 1 over 4.7 seconds, starting next tick, and gotoNextLock runs only when that move
        // completes.
        if (lastLockedBallNumber == 3)
        {
          game.display.Text("Pre-MB, going to slot 1...");

          pinAPI.led_color(hookLights[3], game.arrowColorLock, 1, true);
          pinAPI.led_disable("hook_lock", 1);

          setupHookSlowMove(0, 1, 4.7, null, true);
          showOnHookMoved = null;
        }
        break;
    }
  }

  /// <summary>
  /// Records a held ball with the trough, resets progress to the player's spot value and advances
  /// nextLock. With quick start on, the rest waits 3 seconds so the action button can be pressed
  /// first.
  /// </summary>
  public void gotoNextLock(bool updateDisplay = false)
  {
    lockedHookBalls++;
    game.trough.physicalBallLocked("HOOK");
    lockProgress = game.players[game.getCurrentPlayer() - 1].hookLockSpotPlayer;
    if (updateDisplay) game.basegamemode.evt_update_display();


    nextLock++;
    game.display.Text("gotonextlock() next lock: " + nextLock + " lastLocked: " + lastLockedBallNumber + " update display: " + updateDisplay);

    if (quickStartEnabled)
    {
      delaySystem.delay("hookLockWindow", this.Name, 3, delegate ()
      {
        gotoNextLockPause();
      });
    }
    else
    {
      gotoNextLockPause();
    }

  }

  /// <summary>
  /// Closes the prompt, then runs either the full-lock handling (three balls, or forced by the
  /// action button) or the per-ball follow-up, which also restores the tilt suppression saved at
  /// the VUK.
  /// </summary>
  public void gotoNextLockPause()
  {
    if (quickStartActionWindow)
    {
      game.display.remove_chunky_text_by_name("hookQuickStartA");
      game.display.remove_chunky_text_by_name("hookQuickStartB");
      game.display.remove_chunky_text_by_name("hookQuickStartC");
      game.display.remove_chunky_text_by_name("hookQuickStartTimerL");
      game.display.remove_chunky_text_by_name("hookQuickStartTimerR");
    }
    quickStartActionWindow = false;

    if (lastLockedBallNumber == 3)
    {
      hookLockPostActionFull();
    }
    else
    {
      hookBallPostAction();

      game.hookLockMode.restoreTiltSuppressStatus();
    }


    update_lamps();
  }

  /// <summary>
  /// Follow-up after a non-final lock. Sally moves straight to nextLock, and sally1 also replaces
  /// the ball and feeds orbits to the VUK. Pam3 and standard turn the lock off; standard adds a
  /// multiball ball if multiball is running and otherwise replaces the locked ball.
  /// </summary>
  public void hookBallPostAction()
  {
    switch (hookLockType)
    {
      case "sally1":

        setupHookSlowMove(0, nextLock, 2, "hook_move_lock");
        showOnHookMoved = null;


        game.trough.replaceLockedBalls(1);


        game.logicMode.orbitToVUK = true;
        update_lamps();
        game.callEvent("sallyPhase1HookLocked");

        game.countSeconds = true;

        break;

      case "sally2":

        setupHookSlowMove(0, nextLock, 2, "hook_move_lock");
        showOnHookMoved = null;

        update_lamps();

        game.callEvent("sallyPhase2HookLocked");
        game.countSeconds = true;
        break;

      case "pam3":

        disableHookLock();
        game.callEvent("pamPhase3HookLocked");
        game.countSeconds = true;
        break;
      case "standard":

        if (game.trough.multiballActive)
        {
          game.trough.addMultiballs(1);
          game.countSeconds = true;
        }
        else
        {
          game.trough.replaceLockedBalls(1);
          game.countSeconds = true;
        }

        disableHookLock();
        break;

    }
  }

  /// <summary>
  /// Third lock. Standard or no type blinks all slot lamps, ignores hook switches and starts
  /// hookLockMB. Sally marks the lock full and parks at pass-through. Pam3 disables the lock. The
  /// hookMB types only restore counting and tilt suppression.
  /// </summary>
  public void hookLockPostActionFull()
  {
    switch (hookLockType)
    {
      case "standard":
      case null:

        for (int i = 1; i < 4; i++)
        {
          pinAPI.blinkLight(hookLights[i], game.arrowColorLock, 1, 1, true);
        }
        ignoreHookSwitches = true;

        game.lightShows.hook_MB_start.play();


        game.add_mode(new hookLockMB(game));
        break;

      case "hookMBlockOff":
      case "hookMBlockOn":
        {
          game.countSeconds = true;
          game.hookLockMode.restoreTiltSuppressStatus();
        }
        break;

      case "sally1":


        isHookLockFull = true;
        moveIndexer(4);

        game.callEvent("sallyPhase1HookLockFull");
        game.countSeconds = true;

        break;

      case "sally2":
        isHookLockFull = true;
        moveIndexer(4);

        game.callEvent("sallyPhase2HookLockFull");
        game.countSeconds = true;
        break;

      case "pam3":

        disableHookLock();
        game.callEvent("pamPhase3HookLockedFull");

        game.hookLockMode.restoreTiltSuppressStatus();

        game.countSeconds = true;

        break;
    }
  }

  /// <summary>
  /// After a ball search, returns the indexer to where the lock type expects it: the next slot for
  /// an enabled standard lock or for sally, and pass-through otherwise. The hookMB types leave it
  /// to the resetHookIndexerAfterSearch event.
  /// </summary>
  public void hookBallRevert()
  {
    game.display.Text("Reverting indexer after ball search, type: " + hookLockType);
    switch (hookLockType)
    {
      case "standard":
      {
        if (hookLockEnable)
        {
          moveIndexer(nextLock);
        }
        else
        {
          moveIndexer(4);
        }

      }
      break;

      case "sally1":
      {
        moveIndexer(nextLock);
      }
      break;

      case "sally2":
      {
        moveIndexer(nextLock);
      }
      break;

      case "pam3":
      {
        moveIndexer(4);
      }
      break;
      case "hookMBlockOff":
      case "hookMBlockOn":
        {
          game.callEvent("resetHookIndexerAfterSearch");
        }
        break;
    }
  }

  /// <summary>
  /// Empties all three slot states, repaints and turns off the pass-through lamp.
  /// </summary>
  public void clearHookLights123()
  {
    for (int i = 1; i < 4; i++)
    {
      lockState[i] = 0;
    }
    update_lamps();
    pinAPI.led_disable(hookLights[4]);
  }

  /// <summary>
  /// Plans a gradual move. Delay and duration are seconds converted to 50-per-second ticks, and a
  /// zero delay means one tick. Example: a 4.7 delay gives 235 ticks, and moving 40 degrees in 2
  /// seconds gives 0.4 degrees per tick. currentIndex changes immediately.
  /// </summary>
  public void setupHookSlowMove(double inFuture, int nextIndexPosition, double howLongToTarget = 2, string sfxToPlayOnMoveStart = null, bool nextLockAfterMove = false, bool lightPassThruAfter = false)
  {
    if (inFuture == 0)
    {
      inFuture = 1;
    }
    else
    {
      inFuture *= 50;
    }
    // The pass-through lamp lights after the move only when requested and the target is position
    // 4.
    if (nextIndexPosition == 4 && lightPassThruAfter != false)
    {
      lightPassThroughAfterMove = true;
    }
    else
    {
      lightPassThroughAfterMove = false;
    }
    hookMoveFutureTicks = (int)inFuture;
    gotoNextLockAfterMove = nextLockAfterMove;
    hookTarget = getIndex(nextIndexPosition);
    currentIndex = nextIndexPosition;

    float deg;
    if (hookTarget < degreesCurrentFloat)
    {
      hookDirection = false;
      deg = degreesCurrentFloat - hookTarget;

    }
    else
    {
      hookDirection = true;
      deg = hookTarget - degreesCurrentFloat;
    }


    howLongToTarget *= 50;
    hookDegPerTick = (float)(deg / howLongToTarget);


    sfxOnMove = sfxToPlayOnMoveStart;

  }

  /// <summary>
  /// Finishes a move. It snaps to the exact target, plays any set light show, sets the pass-through
  /// lamp and runs a VUK kick queued during the move. It then either continues with gotoNextLock or
  /// resends the angle and arms lockState[nextLock].
  /// </summary>
  public void hookMoveComplete()
  {
    degreesCurrentFloat = hookTarget;

    hookSlowMove = false;
    if (showOnHookMoved != null)
    {
      showOnHookMoved.play();
    }



    if (lightPassThroughAfterMove)
    {
      pinAPI.led_color(hookLights[4], game.TCMyellow, 1, true);
    }
    else
    {
      pinAPI.led_disable(hookLights[4], 1);
    }

    if (vukKickAfterIndexerMoveLOCKS)
    {
      game.display.Text("Indexer move complete to #" + currentIndex + " now kicking VUK for LOCK...");
      vukKickAfterIndexerMoveLOCKS = false;
      kickVUKforHookLock();
    }
    else
    {
      if (vukKickAfterIndexerMoveGENERIC)
      {


        game.display.Text("Indexer move complete to #" + currentIndex + " now kicking VUK for GENERIC...");
        vukKickAfterIndexerMoveGENERIC = false;
        game.logicMode.kickoutRearRightVUKgeneric();

      }
      else
      {
        game.display.Text("Indexer move complete to #" + currentIndex);
      }
    }

    if (gotoNextLockAfterMove)
    {
      gotoNextLockAfterMove = false;
      gotoNextLock();
    }
    else
    {

      // Stepping only ever sent truncated intermediate angles, so the exact target is sent here.
      moveIndexerDirect((int)(degreesCurrentFloat));


      lockState[nextLock] = 1;
      update_lamps();
    }
  }

  /// <summary>
  /// Ends a quick dump started by hookLockAction and runs a lock kick that was waiting on it.
  /// </summary>
  public void manualMoveComplete()
  {
    hookMovingManual = false;
    if (vukKickAfterIndexerMoveLOCKS)
    {
      vukKickAfterIndexerMoveLOCKS = false;
      kickVUKforHookLock();
    }
  }

  /// <summary>
  /// Opens the indexer to position 0, returns all held balls to the trough as active and clears the
  /// slots. Two seconds later it resets with the indexer at slot 1.
  /// </summary>
  public void dumpBallsSally(bool resetLocks = true)
  {

    moveIndexer(0);
    hookLockEnable = false;
    lastLockedBallNumber = 0;

    game.trough.lockedToActive(lockedHookBalls, "SALLY");

    lockedHookBalls = 0;

    isHookLockFull = false;


    for (int i = 1; i < 4; i++)
    {
      lockState[i] = 0;
    }

    if (resetLocks)
    {
      delaySystem.delay("resetLocks", this.Name, 2, delegate ()
      {
        this.resetLocks(1);
      });
    }
  }

  /// <summary>
  /// Works like the sally dump, with a caller-named source and reset position. It returns the count
  /// of balls held before the dump.
  /// </summary>
  public int dumpBallsGeneric(bool resetLock = true, string dumpVia = "null", int indexTo = 4)
  {

    moveIndexer(0);
    hookLockEnable = false;
    int locked = lockedHookBalls;
    lastLockedBallNumber = 0;


    game.trough.lockedToActive(lockedHookBalls, dumpVia);

    game.display.Text("-----------------HOOK LOCK GENERIC DUMP via " + dumpVia + " : " + locked + " balls");

    lockedHookBalls = 0;

    isHookLockFull = false;


    for (int i = 1; i < 4; i++)
    {
      lockState[i] = 0;
    }

    if (resetLock)
    {
      delaySystem.delay("resetLocksGeneric", this.Name, 1.5f, delegate ()
      {
        resetLocks(indexTo);
      });
    }

    return locked;
  }

  public int countHookBalls()
  {
    return lockedHookBalls;
  }

  /// <summary>
  /// Clears pause, enable and loading, and aims the next lock at slot 1 while the indexer goes to
  /// indexerTo.
  /// </summary>
  public void resetLocks(int indexerTo = 4)
  {
    hookLockPaused = false;
    hookLockEnable = false;
    lockLoading = 0;
    nextLock = 1;
    moveIndexer(indexerTo);
    update_lamps();
  }

  /// <summary>
  /// Pausing parks the indexer at pass-through and stops orbit-to-VUK. Resuming aims back at
  /// nextLock only if the lock is still enabled.
  /// </summary>
  public void hookLockPause(bool onOff)
  {
    hookLockPaused = onOff;

    if (hookLockPaused)
    {
      moveIndexer(4);
      game.logicMode.orbitToVUK = false;
    }
    else
    {
      if (hookLockEnable)
      {
        moveIndexer(nextLock);
        game.logicMode.orbitToVUK = true;
      }
      else
      {
        moveIndexer(4);
        game.logicMode.orbitToVUK = false;
      }

    }

    update_lamps();

  }

  /// <summary>
  /// Turns the lock on and aims at nextLock. If the trough settle timer is running, the indexer
  /// jumps there and completes at once; otherwise a slow move starts in 25 ticks and takes 2
  /// seconds. Either way lockState[nextLock] becomes 1, and captive hits now build the lock value.
  /// </summary>
  public bool enableHookLock(Color32 color = default(Color32), byte lockBlinkSpeed = 4, bool doLightShow = true, bool doSound = true)
  {
    hookLockEnable = true;
    game.logicMode.orbitToVUK = true;
    if (doSound) audioHelper.playSFX("woodsAdvance1_1", -1, false, 1, .5f, 1);

    if (getIndex(nextLock) != degreesCurrentInt)
    {
      if (game.trough.settleTimerTro > 0)
      {
        moveIndexer(nextLock);
        hookTarget = getIndex(nextLock);
        hookMoveComplete();
      }
      else
      {
        setupHookSlowMove(.5f, nextLock, 2, "hook_move_lock");
      }

    }


    if (doLightShow) showOnHookMoved = game.lightShows.hook_lock_ready;
    lockState[nextLock] = 1;
    // The default color value means the standard lock arrow color.
    if (color.Equals(default(Color32)))
    {
      hookLockColor = game.arrowColorLock;
    }
    else
    {
      hookLockColor = color;
    }
    hookLockBlinkSpeed = lockBlinkSpeed;
    captiveBallAdvanceSet("hookLockValue");
    update_lamps();
    return true;
  }

  /// <summary>
  /// Lock off; captive hits go back to building progress.
  /// </summary>
  public bool disableHookLock(bool resetIndexer = false)
  {
    hookLockEnable = false;
    game.logicMode.orbitToVUK = false;
    if (resetIndexer)
    {
      moveIndexer(4);
    }
    captiveBallAdvanceSet("hookLockEnable");
    update_lamps();
    return true;
  }

  /// <summary>
  /// Lights the lock lamp for a VUK lock with the indexer at pass-through.
  /// </summary>
  public bool enableVUKlock()
  {
    game.display.Text("VUK Lock enabled");
    game.logicMode.orbitToVUK = true;
    lockRightVUKenabled = true;
    lockRightVUKlocked = false;

    moveIndexer(4);
    update_lamps();
    return true;
  }

  public bool disableVUKlock()
  {
    game.display.Text("VUK Lock disabled");
    lockRightVUKenabled = false;
    game.logicMode.orbitToVUK = false;
    update_lamps();
    return true;
  }

  /// <summary>
  /// Pulses and holds the diverter: 0.75 seconds gives a 750 ms hold, capped at 2000 ms. Tilt is
  /// masked for the open time plus half a second, and seconds counting stops for 1.5 seconds. At
  /// half the time a drop is expected, and at twice the time checkDiverter tests it unless the down
  /// switch cancelled that check.
  /// </summary>
  public void opengate(double theTime = 0.75, bool makeSound = true)
  {

    int pulseMS = (int)(theTime * 1000);
    if (pulseMS > 2000) pulseMS = 2000;

    coilControl.coils["diverter"].configureCoilHold(pulseMS, 20);

    coilControl.coils["diverter"].pulse();
    if (makeSound) audioHelper.playSFX("diverter_open", -1, false, 1, .5f, 1);

    game.tiltmode.diverterMask = true;
    delaySystem.delay("diverterClose", this.Name, theTime + 0.5f, delegate ()
    {
      game.tiltmode.diverterMask = false;
    });


    game.countSeconds = false;
    delaySystem.delay("checkDiverterCountSeconds", "CountSeconds", 1.5f, delegate ()
    {
      game.countSeconds = true;
    });

    delaySystem.delay("checkDiverterDrop1", this.Name, theTime / 2, delegate ()
    {
      diverterNeedsToDrop = true;
    });
    delaySystem.delay("checkDiverterDrop2", this.Name, theTime * 2, delegate ()
    {
      checkDiverter();
    });



  }

  public void checkDiverter()
  {

    // If the diverter has not dropped, it reopens silently for longer each try: 1.5, 2.0, then 2.5
    // seconds, with the hold capped at 2000 ms. The fourth failure logs an error, resets the count
    // and stops retrying.
    if (diverterNeedsToDrop)
    {
      if (game.getSwitchState("diverter_down") == 0)
      {
        diverterClearTries++;
        if (diverterClearTries == 4)
        {
          game.errorLogger("Rear right diverter having issues clearing stuck balls");
          diverterClearTries = 0;
          return;
        }
        game.display.Text("WARNING:________________________Diverter stuck on a rock or something, re-trying # " + diverterClearTries);
        diverterNeedsToDrop = false;
        opengate(1 + (diverterClearTries * 0.5), false);
      }
    }
    else
    {
      diverterNeedsToDrop = false;
    }
  }

  /// <summary>
  /// The drop arrived in time, so the pending check is cancelled.
  /// </summary>
  public bool sw_diverter_down_active()
  {
    if (diverterNeedsToDrop)
    {
      audioHelper.playSFX("diverter_closed", -1, false, 1, .5f, 1);
      diverterNeedsToDrop = false;
      delaySystem.cancel_delayed("checkDiverterDrop2", this.Name);
    }
    return true;
  }

  /// <summary>
  /// Ball in the right rear VUK. Saves and sets tilt suppression, which restoreTiltSuppressStatus
  /// undoes later, plays per-type effects and schedules the kick: 1.25 seconds for standard, 1.5
  /// for pam3, 0.25 for hookMBlockOn, 0.5 otherwise.
  /// </summary>
  public void back_right_VUK_active_hookLock()
  {

    tiltSuppressStatusBackup = game.tiltmode.getTiltSuppressStatus();
    game.tiltmode.setTiltSuppress(true);

    game.display.Text("HOOK TYPE: " + hookLockType + " -------------- Right rear VUK KICK TIMER STARTED");

    double waitToKick = 0.5;
    switch (hookLockType)
    {
      case "standard":
        {
          game.display.videoSplash("hook_ball_VUK_pre", 80);

          // Random.Range(0, 10) returns 0 to 9, so values 6 to 9 choose true.
          game.doorMode.leatherfaceSpin(1, (Random.Range(0, 10) > 5));

          audioHelper.playSFX("hookMBintoVUK", -1, false, 1, .5f, 1);
          waitToKick = 1.25f;
          if (nextLock > 0 && nextLock < 4)
          {
            pinAPI.blinkLight(hookLights[nextLock], game.arrowColorLock, 1, 1, true);
          }
        }
        break;

      case "sally1":
        {
          audioHelper.playSFX("hookMBintoVUK", -1, false, 1, .5f, 1);
        }
        break;
      case "sally2":
        {
          audioHelper.playSFX("hookMBintoVUK", -1, false, 1, .5f, 1);
        }
        break;
      case "pam3":
        audioHelper.playSFX("hookMBintoVUK", -1, false, 1, .5f, 1);
        waitToKick = 1.5f;
        break;

      case "hookMBlockOn":

        game.display.videoSplash("bucketVUKit", 100);
        audioHelper.playSFX("hookMBintoVUK", -1, false, 1, .5f, 1);
        waitToKick = 0.25f;
        break;
    }
    delaySystem.delay("kickVUKforHookLock", this.Name, waitToKick, delegate ()
    {
      kickVUKforHookLock();
    });
  }

  /// <summary>
  /// While the indexer is moving, the kick is queued and replayed when the move completes.
  /// Otherwise it fires and sweeps the deadbar lamps from index 3 down to 0, restoring them after a
  /// second. lockLoading becomes 1 only when the lock is enabled, so sw_VUK_good_active starts slot
  /// timing.
  /// </summary>
  public void kickVUKforHookLock()
  {

    game.display.Text("---------------------kickVUKforHookLock: CALLED");
    if (!indexerReady()) {
      game.display.Text("Waiting for indexer to stop before kicking VUK");
      vukKickAfterIndexerMoveLOCKS = true;
      return;
    }

    game.lightShows.hookMBVUK.play();

    audioHelper.playSFX("right_VUK_kick", -1, false, 1, .5f, 1);
    game.logicMode.pulseRightRearVUK();
    lights.deadbarOffTemp();

    delaySystem.delay("deadbarAZZZ", this.Name, 0.1f, delegate ()
    {
      lights.deadbars[3].flash(game.arrowLightGreen, 1);
    });
    delaySystem.delay("deadbarBZZZ", this.Name, 0.3f, delegate ()
    {
      lights.deadbars[2].flash(game.arrowLightGreen, 1);
    });
    delaySystem.delay("deadbarCZZZ", this.Name, 0.5f, delegate ()
    {
      lights.deadbars[1].flash(game.arrowLightGreen, 1);
    });
    delaySystem.delay("deadbarDZZZ", this.Name, 0.7f, delegate ()
    {
      lights.deadbars[0].flash(game.arrowLightGreen, 1);
    });
    delaySystem.delay("deadbarEZZZ", this.Name, 1, delegate ()
    {
      lights.deadbarRevertState();
    });

    if (game.hookLockMode.hookLockEnable)
    {

      game.display.Text("-----------------------------------------------------------Right rear VUK KICKED for HOOK LOCK");
      lockLoading = 1;
    }
    else
    {

      game.display.Text("-----------------------------------------------------------Right rear VUK KICKED (null)");
      lockLoading = 0;
    }
  }

  public void restoreTiltSuppressStatus()
  {
    game.tiltmode.setTiltSuppress(tiltSuppressStatusBackup);
  }

  public void postErrantDump()
  {
    moveIndexer(positionPreDump);

  }


  /// <summary>
  /// Copies five stored angles; game.indexDegreesStored must hold at least five entries.
  /// </summary>
  public void getLockPositions()
  {
    for (int i = 0; i < 5; i++)
    {
      indexDegrees[i] = game.indexDegreesStored[i];
    }
  }

  /// <summary>
  /// Saves the current values to the player so resetHookLock reloads them next ball.
  /// </summary>
  public void storeDefaultMBvalues()
  {
    int player = game.getCurrentPlayer() - 1;


    game.players[player].baseMBvalue = baseMBvalue;
    game.players[player].nextHookLockValue = nextHookLockValue;
  }

  /// <summary>
  /// Each value hit adds 50,000 to the multiball base and 75,000 to the next lock value. The text
  /// appears only if the splash video is accepted.
  /// </summary>
  public void advanceHookMBvalue()
  {
    audioHelper.playSFX("captiveBallGenericSFX", -1, false, 1, .5f, 1);
    baseMBvalue += 50000;
    nextHookLockValue += 75000;

    if (game.display.videoSplash("hook_value_build", 80))
    {

    game.display.splashTextChunky("value_A",
    game.TCMoffwhite, game.TCMblack, 0, 8, "NEXT LOCK VALUE", 640, 150, 0, 0, 1999, "center", -5);

    game.display.splashTextChunky("value_B",
    game.TCMyellow, game.TCMblack, 0, 12, game.convertScore(nextHookLockValue), 640, 250, 0, 0, 1999, "center", -5);


    game.display.splashTextChunky("value_C",
    game.TCMoffwhite, game.TCMblack, 0, 7, "MULTIBALL BASE VALUE", 640, 450, 0, 0, 1999, "center", -5);

    game.display.splashTextChunky("value_D",
    game.TCMyellow, game.TCMblack, 0, 12, game.convertScore(baseMBvalue), 640, 550, 0, 0, 1999, "center", -5);
    }

  }

  /// <summary>
  /// Immediate move. The release sound plays for position 0 during a game, any slow move is
  /// cancelled and currentIndex is set. isTemp keeps the stored angle so a quick dump can return to
  /// it. During a quick dump the servo is left alone, but the new angle is stored, so
  /// revertIndexerPosition goes there instead.
  /// </summary>
  public void moveIndexer(int whereTo, bool isTemp = false)
  {

    if (whereTo == 0 && game.gameStarted)
    {
      audioHelper.playSFX("hook_release", -1, false, 1, .5f, 1);
    }

    killSlowMove();
    currentIndex = whereTo;
    if (!isTemp)
    {
      degreesCurrentFloat = indexDegrees[currentIndex];
      degreesCurrentInt = indexDegrees[currentIndex];
    }
    if (!hookQuickDump)
    {
      pinAPI.setServo(4, indexDegrees[currentIndex]);
    }
    else
    {

      game.display.Text("----> MOVE DELAYED, quick dump in progress, " + degreesCurrentInt + " after dump");
    }
  }

  /// <summary>
  /// moveIndexer runs before hookQuickDump is set, so the dump angle is actually sent; 1.5 seconds
  /// later the stored angle is restored.
  /// </summary>
  public void indexerQuickDump()
  {
    game.display.Text("----> STARTING QUICK DUMP 1.5 SECONDS");
    moveIndexer(0, true);

    hookQuickDump = true;
    delaySystem.delay("dumpReset", this.Name, 1.5f, delegate ()
    {
      revertIndexerPosition();
    });
  }

  /// <summary>
  /// Re-enables servo moves, sends the stored angle and runs any lock kick waiting on the dump.
  /// </summary>
  public void revertIndexerPosition()
  {
    hookQuickDump = false;
    moveIndexerDirect(degreesCurrentInt);
    manualMoveComplete();

  }

  /// <summary>
  /// Raw servo write that skips killSlowMove and currentIndex; used for slow-move steps and
  /// restores.
  /// </summary>
  public void moveIndexerDirect(int whatAngle)
  {
    degreesCurrentInt = whatAngle;
    pinAPI.setServo(4, whatAngle);
  }



  public int getIndex(int whichPosition)
  {
    return indexDegrees[whichPosition];
  }

  /// <summary>
  /// Marks all three slots 99 so update_lamps blinks them in the jackpot color.
  /// </summary>
  public void blinkHookLights(Color32 whatColor)
  {

    for (int i = 1; i < 4; i++)
    {
      lockState[i] = 99;
    }
    update_lamps();
  }

  /// <summary>
  /// Repaints from shared state. suppressLockPaint skips everything, and an active bonus ball only
  /// turns the gas lights off.
  /// </summary>
  public override bool update_lamps()
  {

    if (suppressLockPaint) return true;

    if (game.machinemode.bonusBallActive)
    {
      for (int i = 1; i < 6; i++)
      {
        pinAPI.led_disable(game.hookLockMode.gasLights[i]);
      }
      return true;
    }

    // Slot lamps: armed slots blink while the lock is enabled (dimmed when paused) and are off
    // otherwise. Held balls show solid, and state 99 blinks in the jackpot color.
    for (int i = 1; i < 4; i++)
    {
      switch (lockState[i])
      {
        case 1:
          if (hookLockEnable)
          {
            if (!hookLockPaused)
            {
              pinAPI.blinkLight(hookLights[i], game.arrowColorLock, 4, 1, true);
            }
            else
            {
              game.logicMode.dimModeProgress(hookLights[i], game.arrowColorLock);
            }
          }
          else
          {
            pinAPI.led_disable(hookLights[i], 1);
          }
          break;
        case 10:
          pinAPI.led_color(hookLights[i], game.arrowColorLock, 1, true);
          break;
        case 99:
          pinAPI.blinkLight(hookLights[i], game.arrowColorJackpot, 1, 1, true);
          break;
        default:
          pinAPI.led_disable(hookLights[i], 1);
          break;
      }
    }

    if (hookLockEnable || lockRightVUKenabled)
    {
      if (!hookLockPaused)
      {
        pinAPI.blinkLight("hook_lock", hookLockColor, hookLockBlinkSpeed, 1, true);
      }
      else
      {
        game.logicMode.dimModeProgress("hook_lock", hookLockColor);
      }
    }
    else
    {
      pinAPI.led_disable("hook_lock", 1);
    }

    // Gas lights 1 to lockProgress show solid (dimmed when paused) and the next one pulses.
    // Progress 2 lights gas_5 and gas_4 and pulses gas_3; at 5 nothing pulses.
    if (hookLockCaptiveAdvance)
    {
      for (int i = 1; i < 6; i++)
      {
        if (lockProgress >= i)
        {
          if (hookLockPaused)
          {
            game.logicMode.dimModeProgress(gasLights[i], game.arrowColorJackpot);
          }
          else
          {
            pinAPI.led_color(gasLights[i], game.arrowColorJackpot, 1, true);
          }
        }
        else
        {
          pinAPI.led_disable(gasLights[i], 1);
        }
      }

      if (lockProgress < 5)
      {
        if (!hookLockPaused)
        {
          pinAPI.pulseLight(gasLights[lockProgress + 1], game.arrowColorJackpot, 1, true);
        }
      }
    }
    else
    {
      game.callEvent("draw_captive_lights");
    }

    return true;
  }

  /// <summary>
  /// Reloads the angles and resends the held angle, unless a move is in progress that will drive
  /// the servo itself.
  /// </summary>
  public bool evt_resume_game()
  {
    getLockPositions();

    if (hookMoveFutureTicks > 0 || hookSlowMove || hookMovingManual) return true;

    moveIndexerDirect(degreesCurrentInt);
    return true;
  }

  /// <summary>
  /// During the quick start window, marks the player's one-shot used and forces
  /// lastLockedBallNumber to 3, so the delayed gotoNextLockPause takes the full-lock path. The
  /// skipped count is kept: after the first lock it is 3 - 1 = 2.
  /// </summary>
  public bool sw_actionButton_active()
  {

    if (!game.gameStarted || game.machinemode.gameEnded || !game.trough.canDrain) return true;

    if (quickStartActionWindow)
    {

      game.logicMode.player.hookQuickStartOneShot = true;
      quickStartActionWindow = false;
      quickStartAddBallDelta = 3 - lastLockedBallNumber;
      lastLockedBallNumber = 3;
    }
    return true;
  }


}
