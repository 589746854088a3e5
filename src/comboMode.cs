/*
 * Drives two displays used by combo scoring: a lower-third slice banner that slides in, pauses and
 * slides out, and the windmill dial lamps that count the combo chain. mode_tick advances the slice
 * state machine and steps the dial animation every fourth tick. The show methods draw a slice only
 * when none is active, while slices added with enqueueSlice run one at a time as each slice ends.
 * resetWindmill redraws the dial from the current player's multiplier progress, so
 * evt_ball_started must set player before calling it. sliceObject holds the text and timing of one
 * queued slice.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class comboMode : Mode
{
    public pinballController game;

    /// <summary>
    /// Set by windmillControl and its companions; windmillDrawAnimate reads windmillColor,
    /// windmillDir and windmillAnimation.
    /// </summary>
    public bool windmillActive = false;
    public bool windmillDir = true;
    public Color32 windmillColor;
    public int windmillTicks;
    public int windmillTickTarget;
    public int windmillAnimation;
    public Color32 comboColor = Pinotar.colorConvert(0, 175, 255);
    public Color32 windmillMuxColor = new Color32(30, 255, 0, 255);
    public bool sliceActive;
    int sliceXpos = -640;
    int sliceYpos = 360;
    /// <summary>
    /// 0 is idle, 1 is waiting and then sliding in, 2 is paused at centre, and 3 is sliding out.
    /// </summary>
    int sliceState;
    int slicePauseDefault = 50;
    int slicePauseTime = 50;
    int sliceTimer;
    /// <summary>
    /// Dial lamp numbers indexed by dial step, in the order the constructor adds them; the reset
    /// and blink loops read entries 1 to 8.
    /// </summary>
    List<byte> windDial = new List<byte>();
    int dialCurrent;
    /// <summary>
    /// dialRotate is the step the moving light is on, dialCurrent is the step it stops at (the
    /// chain count), and dialTicks paces the steps.
    /// </summary>
    int dialRotate;
    bool dialActive;
    int dialTicks;
    public bool comboSFX = true;

    public comboMode(pinballController game) : base(game, 100, "comboMode", "game")
    {
        this.game = game;
        windDial.Add(34);
        windDial.Add(34);
        windDial.Add(36);
        windDial.Add(37);
        windDial.Add(38);
        windDial.Add(24);
        windDial.Add(25);
        windDial.Add(26);
        windDial.Add(27);
        windDial.Add(27);
        windDial.Add(27);
        windDial.Add(27);
    }
    public override void mode_tick()
    {
        // State 1 waits sliceTimer ticks (15 from startSlice) and then moves 110 pixels a tick.
        // From -790, 13 steps reach exactly 640, where the position is clamped and the pause
        // begins.
        if (sliceActive)
        {
            switch (sliceState)
            {
                case 1:
                    if (sliceTimer > 0)
                    {
                        sliceTimer--;
                    }
                    else
                    {
                        if (sliceXpos < 640)
                        {
                            sliceXpos = sliceXpos + 110;
                        }
                        else
                        {
                            sliceXpos = 640;
                            sliceState = 2;
                            sliceTimer = slicePauseTime;
                        }
                    }
                    break;
                // The pause counts down only while no splash video plays, so a splash holds the
                // banner at centre.
                case 2:
                    if (!game.display.isSplashPlaying())
                    {
                        if (--sliceTimer == 0) //50 is a measuremnet of ticks
                        {
                            sliceXpos = 635;
                            sliceState = 3;
                        }
                    }
                    break;
                // From 635, 14 steps of 110 reach 2175, past 2100, and the next tick ends the
                // slice.
                case 3:
                    if (sliceXpos < 2100)
                    {
                        sliceXpos = sliceXpos + 110;
                    }
                    else
                    {
                        endSlice();
                    }
                    break;
            }
            //slicePosition
            game.display.slicePosition(sliceXpos, sliceYpos, -18);
        }
        // Every fourth tick the lit step moves down one from 8, turning off the step above, until
        // it reaches dialCurrent. For chainCount 5 the sequence is: light 8; light 7 with 8 off;
        // light 6 with 7 off; then 6 off and a stop on 5, which blinks and then turns solid.
        if (dialActive)
        {
            if (++dialTicks == 4)
            {
                dialTicks = 0;
                if (dialRotate < 8)
                {
                    pinAPI.led_disable(windDial[dialRotate + 1], 1, true);
                }
                if (dialRotate == dialCurrent)
                {
                    dialActive = false;
                    audioHelper.playSFX("wind_ding_high", 7, false, 1f);
                    // A chain of 8 stops at once, because dialRotate starts at 8.
                    // superSpinnerEnable is called with arguments that depend on whether
                    // superSpinner is already on, the whole dial blinks, the chain count clears,
                    // and the dial resets after 4 seconds unless showCombo cancels that delay.
                    if (dialCurrent == 8)
                    {
                        if (!game.logicMode.superSpinner)
                        {
                            game.logicMode.superSpinnerEnable(0, true);
                        }
                        else
                        {
                            game.logicMode.superSpinnerEnable(2, false);
                        }
                        windmillBlink(1);
                        game.logicMode.comboChainCounter = 0;
                        delaySystem.delay("resetWindmillWhenFull", Name, 4f, () => { resetWindmill(); });
                    }
                    else
                    {
                        pinAPI.blinkLight(windDial[dialRotate], game.arrowColorModeActive, 1, 1, true);
                        // The lambda reads the dialRotate field when it fires half a second later,
                        // not its value when it was scheduled.
                        delaySystem.delay("dialEndSolid", Name, 0.5f, () => { pinAPI.led_color(windDial[dialRotate], game.arrowColorCombo, 1, true); });
                    }
                }
                else
                {
                    audioHelper.playSFX("wind_ding", 7, false, 0.5f);
                    pinAPI.led_color(windDial[dialRotate], game.arrowColorCombo, 1, true);
                    dialRotate--;
                }
            }
        }
    }
    /// <summary>
    /// Redraws the dial as progress toward the player's bonus-ball multiplier target, in windows of
    /// 8 steps.
    /// </summary>
    public void resetWindmill()
    {
        game.display.Text("----WINDMILL RESET CALLED----");
        windmillActive = false;
        int muxCount = 0;
        if (player != null)
        {
            muxCount = player.hurryUpMuxCount;
        }
        int stepsToTarget = 8;  // Note: implies 8 steps toward the target
        // dialFloor is the start of the current 8-step window, capped at the window that holds the
        // target, and dialMux is the count within it. For target 12 and count 10: targetMod1 =
        // 11/8 = 1, floor 8, dialMux 2, so steps 1-2 pulse, 3-4 are dim and 5-8 (counts 12 and up)
        // go dark.
        int targetMod1 = (player.hurryUpMuxTargetForBonusBall - 1) / stepsToTarget;
        int dialFloor = Mathf.Min(muxCount / stepsToTarget, targetMod1) * stepsToTarget;
        int dialMux = muxCount - dialFloor;
        pinAPI.led_color_send(24, 0, 0, 0, 4, true);//all off
        pinAPI.led_color_send(34, 0, 0, 0, 5, true);//all off
        for (int i = 1; i <= stepsToTarget; i++)
        {//Show progress toward the goal within the active step
            // Step i stands for multiplier count dialFloor + i - 1; steps at or past the target
            // are turned off.
            if (dialFloor + i - 1 < player.hurryUpMuxTargetForBonusBall)
            {
                if (i <= dialMux)
                {
                    // Once the target is reached, for example count 14 with target 12, the floor
                    // stays 8 and dialMux 6 covers all four live steps, so they blink instead of
                    // pulsing.
                    if (player.hurryUpMuxCount >= player.hurryUpMuxTargetForBonusBall)
                    {//Blink to indicate goal step access
                        pinAPI.blinkLight(windDial[i], game.getDimmedColor(windmillMuxColor, 0.3f), 3, 1, true);
                    }
                    else
                    {//Pulse to indicate increment on current step toward goal
                        pinAPI.pulseLight(windDial[i], windmillMuxColor, 1, 1, true);
                    }
                }
                else
                {//Dim light for dials below step or equal to step if incomplete
                    pinAPI.led_color(windDial[i], game.getDimmedColor(windmillMuxColor, 0.1f), 1, true);
                }
            }
            else
            {//This step is past the current multiplier max
                pinAPI.led_disable(windDial[i], 1, true);
            }
        }
        //Simple blink to indicate a multiplier target achieved and walk is now reset
        if (player.hurryUpMuxCount >= player.hurryUpMuxTargetForBonusBall)
        {
            pinAPI.blinkLight("windmill_0", new Color32(255, 255, 255, 255), 2, 1, true);
        }
        // Leaves the dial animation idle and ready for showCombo to start from step 8.
        dialRotate = 8;
        dialCurrent = 0;
        dialActive = false;
        dialTicks = 0;
    }
    /// <summary>
    /// Clears both dial lamp groups and turns off the mode on arrows[21]; evt_ball_ending calls
    /// this.
    /// </summary>
    public void eraseWindmill()
    {
        pinAPI.led_color_send(24, 0, 0, 0, 4, true);//out
        pinAPI.led_color_send(34, 0, 0, 0, 5, true);//inner
        game.arrows[21].modeOff();
    }
    /// <summary>
    /// Blinks steps 1 to dialCurrent at the given speed.
    /// </summary>
    public void windmillBlink(byte speed)
    {
        for (int i = 1; i <= dialCurrent; i++)
        {
            pinAPI.blinkLight(windDial[i], game.arrowColorCombo, speed, 1, true);
        }
    }
    /// <summary>
    /// When a slice is already showing, this returns false and changes nothing, so callers drop
    /// their banner rather than queue it. Otherwise the slice starts at -790 with a 15-tick wait
    /// and the given centre pause.
    /// </summary>
    public bool startSlice(int pauseTime = 50)
    {
        if (sliceActive)
        {
            return false;
        }
        sliceActive = true;
        sliceState = 1;
        sliceTimer = 15;
        sliceXpos = -790;
        slicePauseTime = pauseTime;
        game.display.slicePosition(640, sliceYpos, 100);//forceDisplay until transition is adjusted
        return true;
    }
    /// <summary>
    /// With becauseDrain true the banner is cleared quietly: no sliceEnded event is raised and the
    /// queue is not run.
    /// </summary>
    public void endSlice(bool becauseDrain = false)
    {
        if (sliceActive)
        {
            sliceActive = false;
            sliceState = 0;
            sliceTimer = 0;
            sliceXpos = -675;
            slicePauseTime = slicePauseDefault;
            game.display.slicePosition(sliceXpos, sliceYpos, 100);//forceDisplay until transition is adjusted
            game.display.empty_slice_trash();
            if (!becauseDrain)
            {
                game.callEvent("sliceEnded");
                // sliceActive is already false here, so the startSlice inside runQueuedSlice
                // succeeds.
                runQueuedSlice();
            }
        }
    }
    List<sliceObject> sliceQueue = new List<sliceObject>();
    /// <summary>
    /// Queued slices start only when an active slice ends without a drain; adding one does not
    /// start it.
    /// </summary>
    public void enqueueSlice(string theText, int theSize = 10, int thePause = 50, int blinkSpeed = 0)
    {
        sliceQueue.Add(new sliceObject(theText, theSize, thePause, blinkSpeed));
    }
    /// <summary>
    /// Takes the oldest entry first; a positive blinkSpeed also turns on the text's blink flag.
    /// </summary>
    public void runQueuedSlice()
    {
        if (sliceQueue.Count == 0)
        {
            return;
        }
        sliceObject s = sliceQueue[0];
        sliceQueue.RemoveAt(0);
        startSlice(s.pauseTime);
        game.display.sliceImage("lower_slice_shot", 640, 520, 0);
        game.display.sliceText(640, 620, 0f, -1, s.textSize, "combo_q", "center", game.TCMblack, s.sliceText, "TCM_1", 0, 65535, (s.blinkSpeed > 0), false, false, s.blinkSpeed);
    }
    public void clearSliceQueue()
    {
        sliceQueue.Clear();
    }
    /// <summary>
    /// Ends the slice without starting a queued one, then empties the queue.
    /// </summary>
    public bool evt_ball_ending()
    {
        endSlice(true);
        eraseWindmill();
        clearSliceQueue();
        return true;
    }
    /// <summary>
    /// Lamps up to the previous dialCurrent are set solid first. A new dial run starts only when
    /// none is in progress, so a chain count that arrives mid-run does not reach the dial. The
    /// slice text is skipped if another slice is active.
    /// </summary>
    public void showCombo(int chainCount, int whatValue,bool showDial = true)
    {
        if (showDial)
        {
            for (int i = 1; i <= dialCurrent; i++)
            {
                pinAPI.led_color(windDial[i], game.arrowColorCombo, 1, true);
            }
            if (!dialActive)
            {
                dialRotate = 8;
                dialCurrent = chainCount;
                dialActive = true;
                delaySystem.cancel_delayed("resetWindmillWhenFull", Name);
                dialTicks = 0;
            }
        }
        if (!startSlice(100))
        {
            return;
        }
        game.display.sliceImage("lower_slice", 640, 520, 0);
        game.display.sliceText(360, 620, 0f, -1, 9, "COMBO_TEXT", "center", game.TCMblack, chainCount + " COMBO CHAIN", "TCM_1", 0, 65535, false, false, false, 5);
        game.display.sliceText(920, 620, 0f, -1, 12, "COMBO_VALUE", "center", game.TCMblack, game.convertScore(whatValue), "TCM_1", 0, 65535, true, false, false, 4);
    }
    public void showCashedOutCombo(int whatValue)
    {
        if (!startSlice(100))
        {
            return;
        }
        game.display.sliceImage("lower_slice_money", 640, 520, 0);
        game.display.sliceText(370, 620, 0f, -1, 12, "COMBO_TEXT", "center", game.TCMblack, "CASH OUT", "TCM_1", 0, 65535, false, false, false, 3);
        game.display.sliceText(910, 620, 0f, -1, 12, "COMBO_VALUE", "center", game.TCMblack, game.convertScore(whatValue), "TCM_1", 0, 65535, true, false, false, 3);
    }
    public void showShotCashedCombo(int whatMux, int whatValue)
    {
        if (!startSlice(100))
        {
            return;
        }
        game.display.sliceImage("lower_slice_shot", 640, 520, 0);
        // The text reads as the multiplier, then "X SCORE ", then the formatted score, for example
        // 3X SCORE followed by the value.
        StringBuilder sb = new StringBuilder(whatMux.ToString());
        sb.Append("X SCORE ");
        sb.Append(game.convertScore(whatValue));
        game.display.sliceText(640, 620, 0f, -1, 13, "COMBO_VALUE", "center", game.TCMblack, sb.ToString(), "TCM_1", 0, 65535, true, false, false, 2);
    }
    public void showTopModeScoreSlice(string theMode, string theName, long theScore)
    {
        if (!startSlice(150))
        {
            return;
        }
        game.display.sliceImage("lower_slice_shot", 640, 520, 0);
        game.display.sliceText(640, 585, 0f, -1, 7, "theModeText", "center", game.TCMblack, "TOP " + theMode + " SCORE", "TCM_1", 0, 65535, false, false, false, 5);
        game.display.sliceText(80, 655, 0f, -1, 7, "tophero", "left", game.TCMblack, theName, "TCM_1", 0, 65535, false, false, false, 0);
        game.display.sliceText(1200, 655, 0f, -1, 7, "topscore", "right", game.TCMblack, game.convertScore(theScore), "TCM_1", 0, 65535, false, false, false, 0);
    }
    public override bool update_lamps()
    {
        return true;
    }
    /// <summary>
    /// speed becomes windmillTickTarget, and windmillTicks is set one below it.
    /// </summary>
    public void windmillControl(Color32 theColor, bool dir, int speed = 15)
    {
        windmillActive = true;
        windmillColor = theColor;
        windmillTickTarget = speed;
        windmillTicks = windmillTickTarget - 1;
        windmillDir = dir;
    }
    /// <summary>
    /// Acts only while the windmill is active; it works like windmillControl but flips the current
    /// direction instead of setting it.
    /// </summary>
    public void windmillReverse(Color32 theColor, int speed = 15)
    {
        if (!windmillActive)
        {
            return;
        }
        windmillActive = true;
        windmillColor = theColor;
        windmillTickTarget = speed;
        windmillTicks = windmillTickTarget - 1;
        windmillDir = !windmillDir;
    }
    public void windmillChangeSpeed(int newSpeed = 15)
    {
        if (!windmillActive)
        {
            return;
        }
        windmillTickTarget = newSpeed;
    }
    /// <summary>
    /// Each call clears both lamp groups, lights the three lamps for frame 0 to 7, then steps the
    /// frame forward or backward with wrap-around, so repeated calls rotate the pattern.
    /// </summary>
    public void windmillDrawAnimate()
    {
        pinAPI.led_disable(24, 4, true);//out off
        pinAPI.led_disable(34, 5, true);//in    off
        switch (windmillAnimation)
        {
            case 0:
                pinAPI.led_color(27, windmillColor, 1, true);
                pinAPI.led_color(37, windmillColor, 1, true);
                pinAPI.led_color(24, windmillColor, 1, true);
                break;

            case 1:
                pinAPI.led_color(34, windmillColor, 1, true);
                pinAPI.led_color(38, windmillColor, 1, true);
                pinAPI.led_color(25, windmillColor, 1, true);
                break;

            case 2:
                pinAPI.led_color(36, windmillColor, 1, true);
                pinAPI.led_color(24, windmillColor, 1, true);
                pinAPI.led_color(26, windmillColor, 1, true);
                break;

            case 3:
                pinAPI.led_color(37, windmillColor, 1, true);
                pinAPI.led_color(25, windmillColor, 1, true);
                pinAPI.led_color(27, windmillColor, 1, true);
                break;

            case 4:
                pinAPI.led_color(38, windmillColor, 1, true);
                pinAPI.led_color(26, windmillColor, 1, true);
                pinAPI.led_color(34, windmillColor, 1, true);
                break;

            case 5:
                pinAPI.led_color(24, windmillColor, 1, true);
                pinAPI.led_color(27, windmillColor, 1, true);
                pinAPI.led_color(36, windmillColor, 1, true);
                break;

            case 6:
                pinAPI.led_color(25, windmillColor, 1, true);
                pinAPI.led_color(34, windmillColor, 1, true);
                pinAPI.led_color(37, windmillColor, 1, true);
                break;

            case 7:
                pinAPI.led_color(26, windmillColor, 1, true);
                pinAPI.led_color(36, windmillColor, 1, true);
                pinAPI.led_color(38, windmillColor, 1, true);
                break;


        }
        if (windmillDir)
        {
            if (++windmillAnimation > 7)
            {
                windmillAnimation = 0;
            }
        }
        else
        {
            if (--windmillAnimation < 0)
            {
                windmillAnimation = 7;
            }
        }
    }
    public bool evt_ball_started()
    {
        // getCurrentPlayer is treated as 1-based here; player must be set before resetWindmill
        // reads it.
        player = game.players[game.getCurrentPlayer() - 1];
        resetWindmill();
        return true;
    }
}
/// <summary>
/// One queued slice: runQueuedSlice passes pauseTime to startSlice and uses textSize and blinkSpeed
/// for the text.
/// </summary>
public class sliceObject
{
    public string sliceText;
    public int textSize;
    public int pauseTime;
    public int blinkSpeed;

    public sliceObject(string theText, int theSize, int thePause,int blinkSpeedIn = 0)
    {
        sliceText = theText;
        textSize = theSize;
        pauseTime = thePause;
        blinkSpeed = blinkSpeedIn;
    }
}
