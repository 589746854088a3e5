/*
 * Runs a ball lock on the right side: a trap that holds one ball, a servo-driven door, and three
 * standup targets that first build an outlane save and then advance a per-player value. Switch
 * handlers change flags and the freezeSwitch array, then call update_lamps, which recomputes the
 * sneak lamp and the three target lamps from that state. mode_tick runs once per tick; it counts
 * down timers, steps the door servo and checks for a second ball behind a locked one. Release goes
 * through freezer_post_down, which schedules freezerCheck to retry the dump until both trap
 * switches read open. Timed work uses delaySystem entries keyed by Name, so handlers never wait.
 */
using UnityEngine;

public class freezerMode : Mode {
    pinballController game;

    /// <summary>
    /// Lockout counters in ticks, one per target index. A hit sets 10 on its own target and its
    /// neighbours, and mode_tick counts them down, so further hits on those targets within 10 ticks
    /// are ignored.
    /// </summary>
    int[] isolate = new int[3];

    public bool frozenBall;
    public bool freezerLoadLit;
    public bool buildValueEnable;
    public bool laneSaveCollectEnable;
    /// <summary>
    /// Index 0 is the bottom target, 1 the middle and 2 the top; index i drives lamp
    /// right_target_(i+1). A value of 0 means not hit in this phase, 1 means hit during lane save,
    /// and 10 means hit during value build.
    /// </summary>
    public int[] freezeSwitch = new int[3];
    public bool shatz;
    public bool freezerLoadColor;
    public int lastSwitch;

    /// <summary>
    /// Counted down in mode_tick, which clears shatz when it reaches 0. A bottom target hit sets
    /// shatz only while this is still above 0.
    /// </summary>
    public int shatzTimer;

    Color32 freezerColor;

    /// <summary>
    /// Ticks left before checking whether a second ball sits behind the held one; it is set to 50
    /// on lock and on each preload switch hit.
    /// </summary>
    int lockPreCheck;

    public bool freezerMovingForAdvance;

    /// <summary>
    /// freezerDoorAngle is the value last sent to servo 2, and freezerDoorTarget is where it is
    /// heading. The angle moves one unit each time freezerDoorTicks passes freezerDoorSpeed.
    /// </summary>
    public int freezerDoorSpeed;
    public int freezerDoorTicks;
    public bool freezerDoorActive;
    public int freezerDoorAngle;
    public int freezerDoorTarget;
    int p;

    public bool freezerRespondToMBover = true;

    public bool targetAltUse;
    public int targetAltTimer;

    public bool clearCheck;
    /// <summary>
    /// Counts failed dump checks in freezerCheck; it is reset on the fifth failure and in
    /// evt_game_started.
    /// </summary>
    public int clearTries;

    public bool handleDoubleBalls = true;

    public int monitorTicks;

    /// <summary>
    /// Chooses how the sneak lamp is painted and which event a pass-through fires.
    /// </summary>
    public states passThruDoes;

    /// <summary>
    /// Closes the door servo and syncs freezerDoorAngle, so the first freezerDoorMove steps from a
    /// known position.
    /// </summary>
    public freezerMode(pinballController game) : base(game, 100, "freezerMode", "game") {
        this.game = game;
        pinAPI.setServo(2, game.freezerPamClosed);
                        freezerDoorAngle    = game.freezerPamClosed;
                        freezerDoorActive   = false;
                        freezerMovingForAdvance = false;

    }



    public override void mode_tick() {
        int i;
        if (shatzTimer > 0) {
            shatzTimer--;
            if (shatzTimer == 0) {
                shatz = false;
            }
        }
        for (i = 0; i < 3; i++) {
            if (isolate[i] > 0) isolate[i]--;
        }

        // When both trap switches are closed as the 50-tick window runs out, two balls are
        // stacked. The extra one is scored 150000 and returned to play through lockedToActive and
        // freezer_post_down; otherwise the event is left for other code to handle.
        if ((frozenBall)&&(lockPreCheck > 0)) {
            lockPreCheck--;
            if ((lockPreCheck == 0)&&
                (game.getSwitchState("right_trap_ball_preload") == 1)&&
                (game.getSwitchState("right_trap_ball") == 1)) {
                if (handleDoubleBalls) {
                   
                    game.addScore(150000, 0, false);
                    frozenBall = false;
                    game.trough.lockedToActive(1, "FREEZER");
                    freezer_post_down(1);
                    update_lamps();
                }
                else {
                    game.callEvent("freezerDoubleLoaded");
                }
            }
            
        }

        if (freezerDoorActive) {
            freezerDoorTicks++;

            // Example: with speed 3 the tick counter must reach 4 before a step, so the angle
            // moves one unit every 4 ticks; with speed 0 it moves every tick. Going from 40 to 45
            // at speed 0 takes 5 ticks.
            if (freezerDoorTicks > freezerDoorSpeed) {
                freezerDoorTicks = 0;
                if (freezerDoorTarget > freezerDoorAngle) freezerDoorAngle++;
                if (freezerDoorTarget < freezerDoorAngle) freezerDoorAngle--;

                // The servo write comes after this check, so the final step is still sent to the
                // hardware in the same tick that reports freezerMoveDone.
                if (freezerDoorTarget == freezerDoorAngle) {
                    freezerDoorActive = false;
                    freezerMovingForAdvance = false;
                    game.callEvent("freezerMoveDone");
                    update_lamps();
                }

                pinAPI.setServo(2, freezerDoorAngle);
            }

        }


        // While alternate target use is on, the timer runs a 100-tick cycle. At 50 the lamps are
        // repainted if any target is marked, and at 100 targetAltModePaint fires and the cycle
        // restarts. update_lamps also jumps the timer to 50, so the paint event follows 50 ticks
        // after any lamp update.
        if (targetAltUse) {
            targetAltTimer++;
            if (targetAltTimer == 50) { //only do this read if needed
                int count = 0;
                for (i = 0; i < 3; i++) {
                    if (freezeSwitch[i] != 0) count++;
                }

                if (count > 0) update_lamps();
            }
            if (targetAltTimer == 100) {
                game.callEvent("targetAltModePaint");
                targetAltTimer = 0;
            }

        }

    }

    /// <summary>
    /// Turning this off repaints the lamps right away, so the target lamps go back to their normal
    /// state.
    /// </summary>
    public void  targetAltControl  ( bool state ) {
        targetAltTimer = 0;
        targetAltUse = state;
        if (!state) {
            update_lamps();
        }
    }

    /// <summary>
    /// Returns false without changing anything if a move is already running. startingTicks shortens
    /// the first step: with speed 5 and startingTicks 5, the first step comes on the next tick
    /// because 6 exceeds 5.
    /// </summary>
    public bool freezerDoorMove(int whereTo, int howFast = 0, int startingTicks = 0, bool forAdvance = false) {
        if (freezerDoorActive) return false;

        freezerMovingForAdvance = forAdvance;
        if (freezerMovingForAdvance) update_lamps();

        freezerDoorActive   = true;
        freezerDoorTarget   = whereTo;
        freezerDoorTicks    = startingTicks;
        freezerDoorSpeed    = howFast;
        pinAPI.setServo(2, freezerDoorAngle);
        return true;

    }

    /// <summary>
    /// Jumps the servo at once and cancels any move in progress. It fires no freezerMoveDone and
    /// leaves freezerMovingForAdvance unchanged.
    /// </summary>
    public void freezerDoorSet(int whatAngle) {
        if (freezerDoorActive) freezerDoorActive = false;
        freezerDoorAngle = whatAngle;
        pinAPI.setServo(2, freezerDoorAngle);

    }

    public void freezerSetPassThru (states toWhat )  {
        passThruDoes = toWhat;
        update_lamps();
    }

    /// <summary>
    /// The preload switch matters only while a ball is held; each hit restarts the 50-tick
    /// double-ball window.
    /// </summary>
    public bool sw_right_trap_ball_preload_active() {
        if (!frozenBall) return false;
        lockPreCheck = 50;
       
        return true;
    }

    public bool sw_right_trap_ball_active() {
        if (frozenBall) return true;

        // While a dump is being verified, the ball passing over this switch must not be taken for
        // a new lock.
        if (clearCheck) return true;

        // If the lock is not lit, or no ball may drain, the ball is scored 75000 and let through.
        // The post drops after a 1-second delay, and an event picked by passThruDoes fires only
        // when canDrain is true.
        if ((!freezerLoadLit) || (!game.trough.canDrain)) {
            game.display.Text("------------------------------Freezer Pass Through");
            game.addScore(75000);
            delaySystem.delay("freezerNotLit", Name, 1, delegate { freezer_post_down(); });
            if (game.trough.canDrain) {
                switch (passThruDoes) {
                    case states.pam:
                        game.callEvent("freezePassThroughPam");
                        
                        break;

                    case states.jackpotBuild:
                        game.callEvent("freezePassThroughHookMB");
                        break;

                }
            }
            return true;
        }

        // Locks the ball: the lit state is used up, the trough counts a physical lock, and the
        // double-ball window starts.
        freezerLoadLit  = false;
        frozenBall      = true;
       
        //holds on ball 
        lockPreCheck = 50;
        game.trough.physicalBallLocked("FREEZER");
        game.callEvent("freezeBallLocked");
        update_lamps();
        return true;
    }

    public bool evt_game_started() {
        freezerLoadLit = false;
        shatz = false;
        shatzTimer = 0;
        freezeSwitch[0] = 0;
        freezeSwitch[1] = 0;
        freezeSwitch[2] = 0;

        clearTries = 0;

        pinAPI.setServo(2, game.freezerPamClosed);
        freezerDoorAngle    = game.freezerPamClosed;
        freezerDoorActive   = false;
        freezerMovingForAdvance = false;
        return true;
    }

    public bool evt_player_added() {
        // getCurrentPlayer is one-based, so p is the zero-based index into game.players, and it is
        // kept for the other methods.
        p = game.getCurrentPlayer() - 1;
        game.players[p].pamSwitchIncrease = 1100;
        return true;
    }

    public bool evt_ball_started() {
        p = game.getCurrentPlayer() - 1;
        // Every ball starts in the lane-save phase with all three targets unmarked.
        freezerLightsClear();
        laneSaveCollectEnable = true;
        buildValueEnable = false;
       
        passThruDoes = states.pam;

        return true;
    }


    public bool evt_ball_ending() {
        int p = game.getCurrentPlayer();

        return true;
    }

    public void enable_freezer_lock( Color32 whatColor) {
        // Ignored while already lit or holding a ball, so the color of an active lock is not
        // overwritten.
        if ((freezerLoadLit)||(frozenBall)) return;

        freezerColor = whatColor;
        freezerLoadLit = true;
        update_lamps();
    }

    public bool disable_freezer_lock() {
        // Refuses while a ball is held, so a held ball keeps its lit state cleared as set on lock.
        if (frozenBall) return false;

        freezerLoadLit = false;
        update_lamps();
        return true;

    }

    public bool sw_freeze_target_top_active() {

        // Target hits do nothing while no ball may drain or a bonus ball is active.
        if ((!game.trough.canDrain) || (game.machinemode.bonusBallActive))
            return true;

        if (isolate[0] > 0) {
            return true;
        }

        isolate[0] = 10;
        isolate[1] = 10;
        lastSwitch = 1;
        game.callEvent("anyFreezerSwitch");

        game.logicMode.standardShotCheck(14);

        // Only the first hit on a target in a phase scores; later hits still run the shot check
        // and the lamp update.
        if (freezeSwitch[2] == 0) {

            if (laneSaveCollectEnable) {
                audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                freezeSwitch[2] = 1;
                checkForLaneSave(2, 75000);
            }

            // Checked after the lane-save block, so the hit that completes lane save, which turns
            // this flag on, also enters here in the same call.
            if (buildValueEnable) {
                audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                freezeSwitch[2] = 10;
                checkForTargetsGeneric(2, 20000);
            }

        }

        update_lamps();
        return true;
    }
    public bool sw_freeze_target_middle_active() {

        if ((!game.trough.canDrain) || (game.machinemode.bonusBallActive))
            return true;

        if (isolate[1] > 0) {
            return true;
        }

        isolate[0] = 10;
        isolate[1] = 10;
        isolate[2] = 10;
        lastSwitch = 2;
        game.callEvent("anyFreezerSwitch");

        game.logicMode.standardShotCheck(15);

        if (freezeSwitch[1] == 0) {

            if (laneSaveCollectEnable) {
                audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                freezeSwitch[1] = 1;
                checkForLaneSave(1, 50000);
            }

            if (buildValueEnable) {
                audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                freezeSwitch[1] = 10;
                checkForTargetsGeneric(1, 10000);
            }

        }

        update_lamps();
        return true;
    }
    public bool sw_freeze_target_bottom_active() {

        if ((!game.trough.canDrain) || (game.machinemode.bonusBallActive))
            return true;

        if (isolate[2] > 0) {
            return true;
        }

        isolate[1] = 10;
        isolate[2] = 10;

        // Example: a bottom hit while shatzTimer is running scores 150000 toward lane save instead
        // of 100000. If that hit completes the set, checkForLaneSave doubles it to 300000.
        if (shatzTimer > 0) {
            shatz = true;
            game.display.Text("---------SHATZED!--------");
           
        }

        lastSwitch = 3;
        game.callEvent("anyFreezerSwitch");

        game.logicMode.standardShotCheck(16);

        if (freezeSwitch[0] == 0) {
            if (laneSaveCollectEnable) {
                freezeSwitch[0] = 1;
                if (shatz) {
                    audioHelper.playSFX("freezer_lane_target_SHATZ", -1, false, 1f, 0.5f, 1f);
                    checkForLaneSave(0, 150000);
                }
                else {
                    audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                    checkForLaneSave(0, 100000);
                }
            }

            if (buildValueEnable) {
                if (shatz) {
                    audioHelper.playSFX("freezer_lane_target_SHATZ", -1, false, 1f, 0.5f, 1f);
                    freezeSwitch[0] = 10;
                    checkForTargetsGeneric(0, 40000);
                }
                else {
                    audioHelper.playSFX("freezer_lane_target", -1, false, 1f, 0.5f, 1f);
                    freezeSwitch[0] = 10;
                    checkForTargetsGeneric(0, 20000);
                }

            }

        }
        update_lamps();
        return true;
    }

    public void clearShatz () {
        shatz = false;
        shatzTimer = 0;
    }


    
 
    /// <summary>
    /// True only when the lock is lit and no ball is held yet.
    /// </summary>
    public bool isFreezerLockLit() {
        if (freezerLoadLit && !frozenBall)
            return true;
        else
            return false;
    }

    public bool isFreezerLoaded() {
        return frozenBall;
    }

    public void releaseFrozenBall() {
        // Only the main trap switch is checked; with it open there is nothing to release, and
        // frozenBall stays as it was.
        if (game.getSwitchState("right_trap_ball") == 0) {
            game.display.Text("FREEZER: No freezer ball to release");
            return;
        }
        game.display.Text("FREEZER: Releasing ball...");
        frozenBall = false;
        game.trough.lockedToActive(1, "FREEZER");
        freezer_post_down(1);
     
    }
  
    public bool evt_MBover() {
        // Setting freezerRespondToMBover to false leaves all freezer state untouched when the
        // event fires.
        if (!freezerRespondToMBover) return true;

        freezerLoadLit = false;

        shatz = false;
        freezeSwitch[0] = 0;
        freezeSwitch[1] = 0;
        freezeSwitch[2] = 0;
        if (frozenBall) {
            frozenBall = false;
            freezer_post_down(1);
        }
        update_lamps();
        return true;
    }

    /// <summary>
    /// Pulses the stop post to drop the ball, gives a 4-second ball save in case it drains, and
    /// schedules freezerCheck to verify the dump. The arrow combo starts only when no ball is
    /// locked in the trough logic, the game is not tilted and combos[1] is not already running.
    /// </summary>
    public bool freezer_post_down(double checkAfterSeconds = 1) {
        coilControl.coils["right_stop_post"].pulse();
        //failsafe:  if the dump happens, ball is safe by the next switch hit at least
        game.ballsavemode.riskyBallSaveTime(4);
        clearCheck = true;
        delaySystem.delay("freezerCheck", Name, checkAfterSeconds, delegate { freezerCheck(); });
        if (game.trough.canDrain && !game.tiltmode.tilted && !game.combos[1].check()) {
            game.combos[1].addArrow(0, 3);
            game.combos[1].addArrow(1, 1);
            game.combos[1].addArrow(9, 2);
            game.combos[1].addArrow(11, 4);

            game.combos[1].start();
        }

        return true;
    }

    public void freezerCheck() {
        // A closed switch on either trap position means the dump failed. It is retried about once
        // a second until the fifth failure, which logs an error and stops retrying.
        if ((game.getSwitchState("right_trap_ball_preload") == 1)||(game.getSwitchState("right_trap_ball") == 1)) {
            if (++clearTries == 5) {
                game.errorLogger("Freezer not dumping, check coil post and switches");
                clearCheck = false;
                clearTries = 0;
            } else {
                game.display.Text("Freezer still loaded, re-trying...");
                freezer_post_down();//call to post up/down is delayed by at least a second
            }           
            
        }
        else clearCheck = false;
    }

    /// <summary>
    /// Counts targets marked 10. When all three are built, the player value rises, the lamps blink,
    /// and freezeSwitch is cleared 2 seconds later; otherwise the built arrows are shown. The
    /// points are added either way.
    /// </summary>
    public void checkForTargetsGeneric(int which, int points) {
        int i;
        int[,] targetPos = { { 964, 440 }, { 873, 281 }, { 964, 32 } };

        int count = 0;

        for (i = 0; i < 3; i++) {
            if (freezeSwitch[i] == 10) count++;
        }

        if (count == 3) {
            game.players[p].pamSwitchIncrease += 1100; //only needed for display, values are handled in switches module
            // Splashes are skipped while standupMaskSwitch is set, but the value increase and
            // scoring still happen.
            if (!game.logicMode.standupMaskSwitch)
                if (game.display.videoSplash("freezerShotsCollected", 90)) {
                    game.display.splashTextChunky("pambuildA", game.TCMyellow, game.TCMblack, 0, 12, "PAM VALUE", 443, 176);
                    game.display.splashTextChunky("pambuildB", game.TCMoffwhite, game.TCMblack, 0, 17, "ADVANCED", 443, 360, 0);
                    game.display.addAnimatedText(new textAnimate(game, "pambuildB", "chunky", 443, 360, 4, 4, "shake"));
                    game.display.splashTextChunky("pambuildC", game.TCMyellow, game.TCMblack, 0, 13, game.convertScore(game.players[p].pamSwitchIncrease), 443, 529, 4);


                }

            for (i=0; i<3; i++) {
                pinAPI.blinkLight("right_target_" + (i + 1), game.arrowColorBuild);
            }
            game.players[p].pamSwitchIncrease += 1100; //only needed for display, values are handled in switches module

            // While this delay is pending, update_lamps leaves the target lamps alone, so the
            // blink shows for the full 2 seconds.
            delaySystem.delay("saveLightsOut", Name, 2, delegate { freezerLightsClear(); });
        }
        else {
            if (!game.logicMode.standupMaskSwitch) {
                if (game.display.videoSplash("freezerShotBuild", 80)) {
                    for (i = 0; i < 3; i++) {
                        int imgFlags = 0;
                        if (which == i) imgFlags = 4;

                        // targetPos rows follow freezeSwitch indexes. Flag value 4 is passed for
                        // the target just hit and 0 for the others.
                        if (freezeSwitch[i] == 10) game.display.splashImage("build_arrow_" + i, targetPos[i, 0], targetPos[i, 1], -5, 0, 0, 65535, imgFlags);
                    }
                }

            }

        }



        game.addScore(points);

    }

    public int getPamSwitchIncrease() {
        return  game.players[p].pamSwitchIncrease;
    }

    /// <summary>
    /// Counts targets marked 1. When all three are set, the outlane save is granted and the phase
    /// switches from lane save to value build; otherwise the marked arrows are shown.
    /// </summary>
    public void checkForLaneSave(int which, int points) {
        int i;
        int[,] targetPos = { { 964, 440 }, { 873, 281 }, { 964, 32 } };
        int count = 0;
        for (i = 0; i < 3; i++) {
            if (freezeSwitch[i] == 1) count++;
        }
        if (count == 3) {
            // With shatz on, the completing hit pays double, so a bottom hit worth 100000 pays
            // 200000.
            if (shatz) points = points * 2;
            if (!game.logicMode.standupMaskSwitch) game.display.videoSplash("laneSaveCollected", 100, 0, false);
            audioHelper.playSFX("freezer_lane_complete", -1, false, 1f, 0.5f, 1f);
            for (i = 0; i < 3; i++) {
                pinAPI.blinkLight("right_target_" + (i + 1), game.arrowColorJackpot);
            }

            delaySystem.delay("saveLightsOut", Name, 2, delegate { freezerLightsClear(); });

            game.rolloverMode.outlaneSave = true;
            laneSaveCollectEnable = false;
            buildValueEnable = true;
            game.rolloverMode.paintRollovers();

        }
        else {
            if (!game.logicMode.standupMaskSwitch) {
                if (game.display.videoSplash("laneSaveBuild", 80)) {
                    for (i = 0; i < 3; i++) {
                        int imgFlags = 0;
                        if (which == i) imgFlags = 4;
                        if (freezeSwitch[i] != 0) game.display.splashImage("freeze_arrow_" + i, targetPos[i, 0], targetPos[i, 1], -5, 0, 0, 65535, imgFlags);
                    }
                }

            }
        }
        game.addScore(points);


    }


    /// <summary>
    /// Clearing the marks is enough, because update_lamps turns off every target lamp whose mark is
    /// not set for the current phase.
    /// </summary>
    public void freezerLightsClear () {
        //don't need to turn off the lamps in question, update_lamps takes action based on what we clear

        int i;
        for (i = 0; i<3; i++) {
            freezeSwitch[i] = 0;
        }

        update_lamps();
    }


    public override bool update_lamps() {
        // Moves the alternate cycle to its midpoint, which puts the next targetAltModePaint 50
        // ticks away.
        if (targetAltUse) targetAltTimer = 50;

        // The off state has no case here, so the sneak lamp is left as it was.
        switch (passThruDoes) {
            case states.pam:
                //sneak light: right_flipper_sneak (TC buildup/freeze meter light under flipper
                if (freezerMovingForAdvance) {
                    pinAPI.blinkLight("right_flipper_sneak", game.TCMyellow);
                }
                else if (freezerLoadLit) {
                    pinAPI.blinkLight("right_flipper_sneak", freezerColor, 4);
                }
                else if (frozenBall) {
                    game.logicMode.dimModeProgress("right_flipper_sneak", freezerColor);
                }
                else {

                    pinAPI.led_disable("right_flipper_sneak");
                }
                break;


            case states.jackpotBuild:
                pinAPI.blinkLight("right_flipper_sneak", game.TCMyellow, 3);
                break;

        }
        // Returns early while the completion blink from checkForLaneSave or checkForTargetsGeneric
        // is still pending.
        if (delaySystem.getRemainingTime("saveLightsOut", Name) > 0) return true;

        int i;

        // Lane save takes priority over build. Only marks matching the active phase light, so
        // marks left from the other phase show as off.
        if (laneSaveCollectEnable) {
            for (i = 0; i < 3; i++) {
                if (freezeSwitch[i] == 1) pinAPI.led_color("right_target_" + (i + 1), game.arrowColorJackpot);

                else pinAPI.led_disable("right_target_" + (i + 1));
            }
            return true;
        }
        if (buildValueEnable) {
            for (i = 0; i < 3; i++) {
                if (freezeSwitch[i] == 10) pinAPI.led_color("right_target_" + (i + 1), game.arrowColorBuild);

                else pinAPI.led_disable("right_target_" + (i + 1));
            }
            return true;
        }

        for (i = 0; i < 3; i++) {
            pinAPI.led_disable("right_target_" + (i + 1));

        }
        return true;
    }


    /// <summary>
    /// off has no case in update_lamps or in the pass-through switch, so it fires no event and does
    /// not paint the sneak lamp.
    /// </summary>
    public enum states {
        off             = 0,
        pam             = 1,
        jackpotBuild    = 2,
    }
    

}
