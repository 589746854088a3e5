using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Lamp state for one shot arrow. Precedence when redrawn: rainbow, then the blue override, then
/// combo, then mode, then the BBQ state, else the lamp is turned off.
/// </summary>
public class arrow
{
    private pinballController game;
    public byte whichLight;
    public bool upLeftCombo;
    public bool upRightCombo;
    public bool lowLeftCombo;
    public bool lowRightCombo;
    public int comboPoints;

    // This is used during tick and update of combos for blinking.
    public int whichComboIndex = 99;

    // When using a mode to drive the arrow
    public bool modeUse;
    public bool BBQ;
    public bool bbqIsSolidOn;
    public string modeType;
    public byte modeSpeed;
    public byte comboSpeed;
    public bool comboOverride = false;
    public byte rColor;
    public byte gColor;
    public byte bColor;
    public int timer;
    private Mode parentMode;

    // Callback with three int parameters, for when the arrow handlers are inside the mode class.
    public arrowHandler localCallback;

    // Callback without parameters, invoked when the arrow is collected.
    public System.Delegate callback;
    /// <summary>
    /// 0 means no handler, 1 means the parameterless callback, 2 means localCallback with three
    /// ints. arrowHandler only invokes the callback that matches this value.
    /// </summary>
    private int callbackType = 0;

    // Handle showSplat
    public bool showSplat = false;
    public int whichSplatShow;

    // If collected, should the handler be killed after it is used/called?
    public bool killAfterHandler;

    // For light shows that might need an ID for the arrow.
    public int indexNumber;

    // param 0, 1 and 2 is used for the local custom function.
    private int param0;
    private int param1;
    private int param2;

    // Default is 25 frames.
    private int tempFlashTimeDefault = 25;

    // Should the arrow flash white, when the arrow has a handler and is collected?
    public int handlerFlashTime = 25;

    // Color for the arrow when flashing
    private Color32 handlerFlashColor = new Color32(255, 200, 255, 0);

    // Score multiplier
    public float shotMultiplier = 0.25f;

    // Allow or disallow combo's by the game?
    public bool comboAttached = false;
    public bool comboEnabled = true;

    // RAINBOW

    public bool rainbowMode;
    public int rainbowTimer;
    public bool franklinBlue;
    /// <summary>
    /// Index into rainbow. It always stays below rainbow.Count because arrowTick wraps it back to
    /// 0.
    /// </summary>
    public int rainbowIndex = 0;

    public List<Color32> rainbow = new List<Color32>()
    {
       new Color32(255, 0, 0, 0),
       new Color32(255, 127, 0, 0),
       new Color32(255, 255, 0, 0),
       new Color32(0, 255, 0, 0),
       new Color32(0, 0, 255, 0),
       new Color32(75, 0, 130, 0),
       new Color32(148, 0, 211, 0)
    };

    public bool isOverlay = true;
    private bool scoresBaseValue;

    // whichLight is the "test led" for now, it will be the number from the light table.
    // arrows is needed here, so we can access the "lamp" ID and get RGB values.
    public arrow(byte rgbNum, int whichIndex, float scoreMux, pinballController gameLink, int whichSplat = -1, bool canDoCombo = false)
    {
        game = gameLink;
        whichLight = rgbNum;
        indexNumber = whichIndex;
        shotMultiplier = scoreMux;
        upLeftCombo = false;
        upRightCombo = false;
        lowLeftCombo = false;
        lowRightCombo = false;
        modeUse = false;
        whichSplatShow = whichSplat;
        comboAttached = canDoCombo;
        timer = 0;
        modeType = "off";
        handlerFlashTime = tempFlashTimeDefault;
        handlerFlashColor = new Color32(255, 200, 255, 0);
        rainbowIndex = 0;
}

    /// <summary>
    /// Runs once per game tick. When a temporary timer set by modeTemp counts down to exactly 0,
    /// the lamp is redrawn from its lasting state.
    /// </summary>
    public void arrowTick()
    {
        // DO TIMERS
        if (timer > 0)
        {
            timer--;
            if (timer == 0)
            {
                arrowUpdate();
            }
        }

        // DO RAINBOW

        if (rainbowMode)
        {
            // rainbowTimer must be above 0 when rainbow starts (rainbowOn sets 25). Starting at 0
            // would go negative and never step to the next color.
            rainbowTimer--;
            if (rainbowTimer == 0)
            {
                rainbowIndex = rainbowIndex + 1;
                // if last color, reset index to 0.
                if(rainbowIndex == rainbow.Count)
                {
                    rainbowIndex = 0;
                }
                // This writes a fixed named lamp, not whichLight. Every arrow in rainbow mode
                // drives that same lamp.
                pinAPI.led_color("x_loop_arrow", rainbow[rainbowIndex], 1, true);
                // The next color comes 12 ticks later. The seven colors loop every 84 ticks.
                rainbowTimer = 12;
            }
        }
    }

    // This is used with a "Conductor" which features an outro delay, to prevent arrow combos from being used.
    // We turn them on, and off, here.
    public void enableCombo()
    {
        // An arrow built without combo support keeps comboEnabled unchanged.
        if (comboAttached)
        {
            comboEnabled = true;
        }
    }

    public void disableCombo()
    {
        if (comboAttached)
        {
            comboEnabled = false;
        }
    }

    // NEW V1.0 METHODS

    public void setHandlerFlash(Color32 theColor, int theTime = 0)
    {
        handlerFlashColor = theColor;
        handlerFlashTime = theTime;
    }

    public void setRGB(byte theR, byte theG, byte theB)
    {
        rColor = theR;
        gColor = theG;
        bColor = theB;
    }

    /// <summary>
    /// isCombo is only passed by combo callers. With false, combo flags are ignored and the mode
    /// state is drawn instead.
    /// </summary>
    public void arrowUpdate(bool isCombo = false)
    {
        // RAINBOW SPECIAL

        // When in a special rainbow mode, this could be used for modes like the Tesla Mode, etc.
        if (rainbowMode)
            return;

        // Franklin is the same as the rainbow, this will override the rainbow method.

        if (franklinBlue)
        {
            pinAPI.pulseLight(whichLight, 0, 0, 255, 1, 1, true);
            return;
        }

        // If light is in combo mode, then handle that first.

        if (isCombo)
        {
            // modeUse is true if modes attached scientist lights as well,.
            // This will make even the patient disk lights pulsate for example.

            if (modeUse)
            {
                // While a mode drives the arrow, a combo is shown only as a 50-tick blink. After
                // that, arrowTick redraws the mode state.
                modeTemp(game.combomode.comboColor, "blinking", comboSpeed, 50);
                return;
            }

            if (upLeftCombo)
            {
                lightComboType();
                return;
            }

            if (upRightCombo)
            {
                lightComboType();
                return;
            }

            if (lowLeftCombo)
            {
                lightComboType();
                return;
            }

            if (lowRightCombo)
            {
                lightComboType();
                return;
            }
        }

        // If light is not in combo mode, then continue with the other stuff.

        if (modeUse)
        {
            switch (modeType)
            {
                case "off":
                default:
                    // Unknown or null mode types, including "off", turn the lamp off.
                    pinAPI.led_disable(whichLight, 1, isOverlay);
                    break;
                case "solid":
                    pinAPI.led_color_send(whichLight, rColor, gColor, bColor, 1, isOverlay);
                    break;
                case "blinking":
                    pinAPI.blinkLightSend(whichLight, rColor, gColor, bColor, modeSpeed, 1, isOverlay);
                    break;
                case "pulsing":
                    pinAPI.pulseLight(whichLight, rColor, gColor, bColor, modeSpeed, 1, isOverlay);
                    break;
            }
        }
        else
        {
            if (BBQ)
            {
                if (!bbqIsSolidOn)
                {
                    pinAPI.pulseLight(whichLight, game.arrowBBQ, 1, 1, true);
                }
                else
                {
                    pinAPI.led_color(whichLight, game.arrowBBQ, 1, true);
                }
            }
            else
            {
                // 99 means no combo is assigned. If a combo index is still set, the lamp is left
                // alone so the combo blink is not cleared.
                if (whichComboIndex == 99)
                {
                    pinAPI.led_disable(whichLight, 1, true);
                }
            }
        }
    }

    public void modeOff()
    {
        scoresBaseValue = true;
        modeUse = false;
        parentMode = null;
        comboOverride = false;
        timer = 0;
        showSplat = false;
        // The redraw passes true so any combo that is still lit gets drawn again once the mode is
        // released.
        arrowUpdate(true);
    }

    // This is a fairly fixed method, so it will not set overlays. It is meant to be a general arrow mode.
    public void modeSet(Mode whatMode, Color32 theColor, string whatType = "blinking", byte whatSpeed = 1, bool overrideCombo = false, bool setScoreBaseValue = false)
    {
        scoresBaseValue = setScoreBaseValue;
        comboOverride = true;
        parentMode = whatMode;
        modeUse = true;
        modeSpeed = whatSpeed;
        setRGB(theColor.r, theColor.g, theColor.b);
        modeType = whatType;
        arrowUpdate();
    }

    // Based in SetMode, but for temp things that should not break the mode handler.
   // Use cases: ball save blinking, extra ball lit, special scope/mission hit things.
   public void modeTemp(Color32 theColor, string tempWhatType = "blinking", byte whatSpeed = 1, int timerInFrames = 50)
    {
        modeTemp(theColor.r, theColor.g, theColor.b, tempWhatType, whatSpeed, timerInFrames);
    }

    /// <summary>
    /// The temporary effect draws over the lamp with the overlay flag set. Setting timer makes
    /// arrowTick restore the lasting state after timerInFrames ticks. A value of 0 or less means no
    /// automatic restore.
    /// </summary>
    public void modeTemp(byte theR, byte theG, byte theB, string tempWhatType = "blinking", byte whatSpeed = 1, int timerInFrames = 50)
    {
        switch (tempWhatType)
        {
            case "off":
                pinAPI.led_disable(whichLight, 1, true);
                break;
            case "solid":
                pinAPI.led_color_send(whichLight, theR, theG, theB, 1, true);
                break;
            case "blinking":
                pinAPI.blinkLightSend(whichLight, theR, theG, theB, whatSpeed, 1, true);
                break;
            case "pulsing":
                pinAPI.pulseLight(whichLight, theR, theG, theB, whatSpeed, 1, true);
                break;
        }
        timer = timerInFrames;
    }


    // New V1.0 modeHandler, it can add callback to the class inside the InfiniteFalls script.
    // This way, we can access variables inside the class if we need to do that.
    // You MUST not declare any variables that has not been declared at the top of the script, from the scoreHandler.
    public void modeHandler(Color32 theColor, string whatType, byte whatSpeed, arrowHandler callback, bool killAfterCollect = false, int p0 = 0, int p1 = 0, int p2 = 0)
    {
        // Setting this replaces any parameterless callback as the one that arrowHandler fires. The
        // other callback field is kept but not invoked.
        callbackType = 2;

        // If the current "call this function when arrow is collected" handler is null, do not save it.
        // You should REALLY call a callback function. But if you don't, well -
        // you are wasting space on the calling light object.
        if (callback != null)
        {
            localCallback = callback;
        }
        else
        {
            localCallback = null;
        }

        // Get the signed integers, which can differ in values
        param0 = p0;
        param1 = p1;
        param2 = p2;

        modeUse = true;
        modeSpeed = whatSpeed;
        setRGB(theColor.r, theColor.g, theColor.b);
        modeType = null;
        modeType = whatType;
        killAfterHandler = killAfterCollect;
        handlerFlashTime = tempFlashTimeDefault;
        // Handlers always reset the collect flash to the default length. A custom flash set before
        // this call is lost.
        handlerFlashColor = game.arrowColorModeActive;
        arrowUpdate();
    }

    // New V1.0 modeHandler, it can set a Callback in the game class (pinballController).
    // A callback with no parameters, called "fooFunc();" WITHOUT the content in these arguments.
    public void modeHandler(Color32 theColor, string whatType = "blinking", byte whatSpeed = 1, System.Delegate callback = null, bool killAfterCollect = false)
    {
        modeHandler(theColor.r, theColor.g, theColor.b, whatType, whatSpeed, callback, killAfterCollect);
    }

    public void modeHandler(byte theR, byte theG, byte theB, string whatType = "blinking", byte whatSpeed = 1, System.Delegate callback = null, bool killAfterCollect = false)
    {
        // Setting this makes the parameterless callback the one that fires on collect.
        callbackType = 1;

        // If the current "call this function when arrow is collected" handler is null, do not save it.
        // You should REALLY call a callback function. But if you don't, well -
        // you are wasting space on the calling light object.
        if (callback != null)
        {
            this.callback = callback;
        }
        else
        {
            this.callback = null;
        }

        modeUse = true;
        modeSpeed = whatSpeed;
        setRGB(theR, theG, theB);
        modeType = null;
        modeType = whatType;
        killAfterHandler = killAfterCollect;
        handlerFlashTime = tempFlashTimeDefault;
        handlerFlashColor = game.arrowColorModeActive;
        arrowUpdate();
    }

    /// <summary>
    /// Clears both callbacks but leaves callbackType as it is. arrowHandler then finds a null
    /// callback and returns false.
    /// </summary>
    public void modeHandlerOff(bool alsoEraseLight = true)
    {
        scoresBaseValue = true;
        // Kill off the local handler.
        callback = null;
        localCallback = null;
        parentMode = null;

        // Should the color things also be turned off?
        if (alsoEraseLight)
        {
            modeOff();
        }
    }

    // This method is used to check if an arrow has a handler or not.
    // Use in combination with doesScoreBaseValueIfNoHandler();
    public bool doesArrowHaveHandler()
    {
        if (callback != null || localCallback != null)
        {
            return true;
        }
        return false;
    }

    // This method is used if the arrow has no handler attached.
    // Should that arrow be used to add a base value to the "atom score" if so?
    public bool doesScoreBaseValueIfNoHandler()
    {
        return scoresBaseValue;
    }

    /// <summary>
    /// Runs on a shot to this arrow. It returns true only if a handler was invoked. The splat plays
    /// even when there is no handler.
    /// </summary>
    public bool arrowHandler()
    {
        // Should the arrow handler play a splat?
        if ((showSplat) && (whichSplatShow != -1))
        {
            game.lightShows.splats[whichSplatShow].play(2, false, null);
        }

        // The arrow callback handler can be called / executed.
        switch (callbackType)
        {
            case 1:
                if (callback != null)
                {
                    // Execute the callback function in the pinball controller?
                    if (killAfterHandler)
                    {
                        // DynamicInvoke wraps exceptions thrown by the callback. If it throws, the
                        // clearing below does not run.
                        callback.DynamicInvoke();
                        callback = null; // Remove this function, so it can be set again by another mode.
                        callbackType = 0;
                        // After a kill-after-collect, modeUse is false but the lamp is not redrawn
                        // here. The white flash timer then restores the non-mode state.
                        modeUse = false;
                    }
                    else
                    {
                        callback.DynamicInvoke();
                    }

                    // Should the light blink shortly after being collected?
                    if (handlerFlashTime > 0)
                    {
                        // The flash is always white at speed 1. handlerFlashColor is not used for
                        // it.
                        modeTemp(255, 255, 255, "blinking", 1, handlerFlashTime);
                    }

                    return true;
                }
                break;
            case 2:
                if (localCallback != null)
                {
                    // Execute the local callback function (from inside the running script class).
                    if (killAfterHandler)
                    {
                        localCallback(param0, param1, param2);
                        localCallback = null; // Remove this function, so it can be set again by another mode.
                        callbackType = 0;
                        modeUse = false;
                    }
                    else
                    {
                        localCallback(param0, param1, param2);
                    }

                    // Should the light blink shortly after being collected?
                    if (handlerFlashTime > 0)
                    {
                        modeTemp(255, 255, 255, "blinking", 1, handlerFlashTime);
                    }
                    return true;
                }
                break;
        }

        return false;
    }

    public void bbqOn(bool solid = false)
    {
        BBQ = true;
        bbqIsSolidOn = solid;
        arrowUpdate();
    }

    public void bbqOff()
    {
        BBQ = false;
        arrowUpdate();
    }

    public void rainbowOn()
    {
        rainbowMode = true;
        rainbowTimer = 25;
    }

    public void rainbowOff()
    {
        rainbowMode = false;
        arrowUpdate();
    }

    public void franklinOn()
    {
        franklinBlue = true;
        pinAPI.pulseLight(whichLight, 0, 0, 255, 1, 1, true);
    }

    public void franklinOff()
    {
        franklinBlue = false;
        arrowUpdate();
    }

    public void setOverlay(bool what)
    {
        isOverlay = what;
    }

    public void comboOn(string whichCombo, int pointValue, byte whatSpeed)
    {
        // An unrecognised name leaves the index at 99, so the arrow draws as having no combo.
        whichComboIndex = 99;
        comboPoints = pointValue;
        comboSpeed = whatSpeed;
        switch (whichCombo)
        {
            case "upLeftCombo":
                upLeftCombo = true;
                // Index values 0 to 3 identify the combo slot. comboCheck returns them, and 99
                // means none.
                whichComboIndex = 2;
                break;
            case "upRightCombo":
                upRightCombo = true;
                whichComboIndex = 3;
                break;
            case "lowLeftCombo":
                lowLeftCombo = true;
                whichComboIndex = 0;
                break;
            case "lowRightCombo":
                lowRightCombo = true;
                whichComboIndex = 1;
                break;
        }
        arrowUpdate(true);
    }

    /// <summary>
    /// This does not reset whichComboIndex. After it runs, the lamp stays untouched by the
    /// non-combo path until comboOn or comboOffNew clears the index.
    /// </summary>
    public void comboOff(string whichCombo)
    {
        switch (whichCombo)
        {
            case "upLeftCombo":
                upLeftCombo = false;
                break;
            case "upRightCombo":
                upRightCombo = false;
                break;
            case "lowLeftCombo":
                lowLeftCombo = false;
                break;
            case "lowRightCombo":
                lowRightCombo = false;
                break;
        }
        arrowUpdate();
    }

    /// <summary>
    /// Like comboOff, but resets the index to 99 once no combo flag is left. Without that reset,
    /// arrowUpdate would never turn the lamp off.
    /// </summary>
    public void comboOffNew(string whichCombo)
    {
        switch (whichCombo)
        {
            case "upLeftCombo":
                upLeftCombo = false;
                break;
            case "upRightCombo":
                upRightCombo = false;
                break;
            case "lowLeftCombo":
                lowLeftCombo = false;
                break;
            case "lowRightCombo":
                lowRightCombo = false;
                break;
        }

        bool comboStillLit = false;
        if (upLeftCombo)
            comboStillLit = true;
        if (upRightCombo)
            comboStillLit = true;
        if (lowLeftCombo)
            comboStillLit = true;
        if (lowRightCombo)
            comboStillLit = true;

        if(!comboStillLit)
        {
            whichComboIndex = 99;
        }

        arrowUpdate();
    }

    public int comboCheck()
    {
        return whichComboIndex;
    }

    public void comboChangeSpeed(byte newSpeed)
    {
        comboSpeed = newSpeed;
        arrowUpdate(true);
    }

    public void lightComboType()
    {
        pinAPI.blinkLight(whichLight, game.combomode.comboColor, comboSpeed, 1, true);
    }

    public bool hasModeAttached()
    {
        if(parentMode == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
