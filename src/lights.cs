/*
 * Drives six RGB lights: two apron lights and four deadbar lights, each a floodGI bound to one LED
 * index and written through pinAPI. The static lights class fans single calls out to those six
 * lights in same, mirrored or crossed colour patterns, and sequences timed effects through
 * delaySystem under the mode tag "lights". Each floodGI keeps a base state plus a temporary state
 * that overrides it, and on each update writes the interpolated colour of flashes and fades. All
 * timing reads the shared frame counter that lights.update advances, and durations in seconds are
 * converted at 50 update calls per second. setupDeadbar must run before update or any deadbar
 * call, because the deadbar list is empty and game is unset until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class lights
{
    /// <summary>
    /// Supplies arrowWhite, arrowRed and arrowOff, used as default colours and for overlays; it is
    /// null until setupDeadbar, so any method that reads it fails before then.
    /// </summary>
    static pinballController game;
    public static floodGI apronLeft;
    public static floodGI apronRight;
    /// <summary>
    /// Holds four lights once setupDeadbar has run; every method indexes 0 to 3 directly, and the
    /// cross and left/right methods treat 0–1 and 2–3 as the two halves.
    /// </summary>
    public static List<floodGI> deadbars;
    /// <summary>
    /// Passed as the speed argument of every blink call in this class, for aprons and deadbars
    /// alike.
    /// </summary>
    public static byte apronFlashFrames = 1;
    
    // Frame counter system
    private static int frameCounter = 0;
    
    // Effect tracking
    private static bool effectActive = false;
    
    // Chainsaw cycle tracking
    private static int cycleCount = 0;
    /// <summary>
    /// startChainsaw overwrites this, so 99 only applies if a loop method is called before any
    /// startChainsaw.
    /// </summary>
    private static int cycleTarget = 99;
    /// <summary>
    /// Colour of the moving light, set by startChainsaw and read by every step of both loops.
    /// </summary>
    private static Color32 cycleColor = new Color32(255, 0, 0, 0);

    /// <summary>
    /// The aprons get LED indices 107 and 106 here, while the deadbars are only created in
    /// setupDeadbar. A new floodGI has user brightness 0, so a colour set on an apron before
    /// setupDeadbar scales to black.
    /// </summary>
    static lights()
    {

        apronLeft = new floodGI(107);
        apronRight = new floodGI(106);

        deadbars = new List<floodGI>();
    }

    /// <summary>
    /// While effectActive is set, the deadbars are not stepped: their fades, flashes and blink
    /// countdowns stop. Elapsed time is measured from the shared counter, though, so a fade that
    /// was running resumes at the point the counter now gives, and may complete on its first step.
    /// </summary>
    public static void update()
    {
        // Increment frame counter
        frameCounter++;
        
        // Always update apron (not affected by effects)
        apronLeft.update();
        apronRight.update();

        // Only update deadbars if no effect is running
        if (!effectActive)
        {
            deadbars[0].update();
            deadbars[1].update();
            deadbars[2].update();
            deadbars[3].update();
        }
    }

    // Get current frame count for timing
    public static int GetCurrentFrame()
    {
        // Every floodGI takes its start frames and elapsed time from this value, so all six lights
        // share one clock.
        return frameCounter;
    }

    /// <summary>
    /// Stores the controller, rebuilds the four deadbars for LED indices 102 to 105, and sets all
    /// six lights to brightness 100 (a factor of 1.0) before turning them on. The brightness must
    /// come first because on() scales the colour by the stored factor, which is zero on a new
    /// floodGI. Clearing the list first means a second call replaces the deadbars instead of
    /// appending, so the count stays at four.
    /// </summary>
    public static void setupDeadbar(pinballController gameIn)
    {
        game = gameIn;
        //Setup all left and rights
        deadbars.Clear();


        deadbars.Add(new floodGI(102, true));
        deadbars.Add(new floodGI(103, true));
        deadbars.Add(new floodGI(104, true));
        deadbars.Add(new floodGI(105, true));

        foreach (var v in deadbars)
        {
            v.setUserBrightness(100);
            v.on(new Color32(255, 255, 0, 0));
        }

        apronLeft.setUserBrightness(100);
        apronRight.setUserBrightness(100);
        apronLeft.on(new Color32(0, 255, 255, 0));
        apronRight.on(new Color32(0, 255, 255, 0));
    }

    /// <summary>
    /// Only colours applied after this call are scaled by the new factor; the colour already shown
    /// on each deadbar is not recomputed.
    /// </summary>
    public static void updateUserBrightnessBackstrip(int whatBrightnessStrip)
    {
        foreach(var v in deadbars)
        {
            v.setUserBrightness(whatBrightnessStrip);
        }
    }

    /// <summary>
    /// Same for the two aprons; their current colour keeps its old scaling until the next call that
    /// sets a colour.
    /// </summary>
    public static void updateUserBrightnessApron(int whatBrightnessApron)
    {
        apronLeft.setUserBrightness(whatBrightnessApron);
        apronRight.setUserBrightness(whatBrightnessApron);
    }

    /// <summary>
    /// An all-zero Color32 stands for an omitted colour: whatColor then becomes game.arrowWhite,
    /// and rearColor copies whatColor. The deadbars blink .3 longer, so the default blinkTime of 1
    /// gives the aprons a 50-frame countdown and the deadbars 65 frames.
    /// </summary>
    public static void blink(Color32 whatColor = new Color32(), double blinkTime = 1, Color32 rearColor = new Color32())
    {

        if (whatColor.Equals(new Color32()))
        {
            whatColor = game.arrowWhite;
        }
        apronLeft.blink(whatColor, apronFlashFrames, true, blinkTime);
        apronRight.blink(whatColor, apronFlashFrames, true, blinkTime);
        if (rearColor.Equals(new Color32())) { rearColor = whatColor; };
        deadbars[0].blink(rearColor, apronFlashFrames, true, blinkTime + .3);
        deadbars[1].blink(rearColor, apronFlashFrames, true, blinkTime + .3);
        deadbars[2].blink(rearColor, apronFlashFrames, true, blinkTime + .3);
        deadbars[3].blink(rearColor, apronFlashFrames, true, blinkTime + .3);


    }

    /// <summary>
    /// Crosses the colours between front and back: the left apron's colour goes to deadbars 2 and
    /// 3, and the right apron's goes to 0 and 1. The deadbars run .2 longer, so a blinkTime of 1
    /// gives 50 and 60 frames.
    /// </summary>
    public static void blinkCross(Color32 colorLeft, Color32 colorRight, double blinkTime = 1)
    {
        apronLeft.blink(colorLeft, apronFlashFrames, true, blinkTime);
        apronRight.blink(colorRight, apronFlashFrames, true, blinkTime);

        deadbars[0].blink(colorRight, apronFlashFrames, true, blinkTime+.2);
        deadbars[1].blink(colorRight, apronFlashFrames, true, blinkTime + .2);
        deadbars[2].blink(colorLeft, apronFlashFrames, true, blinkTime + .2);
        deadbars[3].blink(colorLeft, apronFlashFrames, true, blinkTime + .2);


    }

    /// <summary>
    /// Both groups start on the same frame in either branch; only their lengths differ. With
    /// noDelay set, all six run flashTime. Otherwise the deadbars run .5 longer, so a flashTime of
    /// 1 gives 50 apron frames and 75 deadbar frames.
    /// </summary>
    public static void flash(Color32 whatColor, double flashTime, Color32 rearColor = new Color32(), bool noDelay = false)
    {

        if (noDelay)
        {
            if (rearColor.Equals(new Color32()))
            {
                rearColor = whatColor;
            }
            //Apron
            apronLeft.flash(whatColor, flashTime);
            apronRight.flash(whatColor, flashTime);
            //Deadbars
            deadbars[0].flash(rearColor, flashTime);
            deadbars[1].flash(rearColor, flashTime);
            deadbars[2].flash(rearColor, flashTime);
            deadbars[3].flash(rearColor, flashTime);
        } 
        else
        {
            if (rearColor.Equals(new Color32())) { rearColor = whatColor; };

            apronLeft.flash(whatColor, flashTime);
            apronRight.flash(whatColor, flashTime);
            deadbars[0].flash(rearColor, flashTime+.5);
            deadbars[1].flash(rearColor, flashTime+.5);
            deadbars[2].flash(rearColor, flashTime+.5);
            deadbars[3].flash(rearColor, flashTime+.5);
        }

    }


    /// <summary>
    /// The aprons flash now, and the deadbar flash is queued through delaySystem at .3 under the
    /// "lights" tag, the same tag startChainsaw and stopChainsaw pass to cancel_delayed_mode. The
    /// lambda captures rearColor after the default has been resolved.
    /// </summary>
    public static void flashDelay(Color32 whatColor, double flashTime, Color32 rearColor = new Color32())
    {
            if (rearColor.Equals(new Color32()))
            {
                rearColor = whatColor;
            }
            //Apron
            apronLeft.flash(whatColor, flashTime);
            apronRight.flash(whatColor, flashTime);
            //Deadbars
            delaySystem.delay("deadbarFlashDelay", "lights", .3, delegate ()
            {
                deadbars[0].flash(rearColor, flashTime);
                deadbars[1].flash(rearColor, flashTime);
                deadbars[2].flash(rearColor, flashTime);
                deadbars[3].flash(rearColor, flashTime);
            });
    }

    /// <summary>
    /// Each light fades from whatever it shows at this frame, so starting a fade during another
    /// fade does not jump.
    /// </summary>
    public static void fadeTo(Color32 whatColor, double fadeTime)
    {
        apronFadeTo(whatColor, fadeTime);
        deadbarFadeTo(whatColor, fadeTime);
    }


    /// <summary>
    /// The right apron copies the left colour when its own argument is the all-zero default.
    /// </summary>
    public static void apronOn(Color32 colorLeft, Color32 colorRight = new Color32())
    {
        if (colorRight.Equals(new Color32())) { colorRight = colorLeft; };
        apronLeft.on(colorLeft);
        apronRight.on(colorRight);
    }
    public static void apronFlash(Color32 whatColor, double flashTime = 1)
    {
        apronLeft.flash(whatColor, flashTime);
        apronRight.flash(whatColor, flashTime);
    }

    /// <summary>
    /// Caps the blink at 2, which is at most a 100-frame countdown on each apron.
    /// </summary>
    public static void apronBlink(Color32 whatColor, double blinkTime = 1)
    {
        if (blinkTime > 2) { blinkTime = 2; }
        apronLeft.blink(whatColor, apronFlashFrames, true, blinkTime);
        apronRight.blink(whatColor, apronFlashFrames, true, blinkTime);
    }
    public static void apronFadeTo(Color32 whatColor, double fadeTime)
    {
        apronLeft.fadeTo(whatColor, fadeTime);
        apronRight.fadeTo(whatColor, fadeTime);
    }
    /// <summary>
    /// Both aprons ping-pong between colorA and colorB in step, as their base state, until another
    /// call replaces that state.
    /// </summary>
    public static void apronFadeBetween(Color32 colorA, Color32 colorB, double fadeTimeSeconds)
    {
        apronLeft.fadeBetween(colorA, colorB, fadeTimeSeconds);
        apronRight.fadeBetween(colorA, colorB, fadeTimeSeconds);
    }


    /// <summary>
    /// Deadbars 0 and 1 start at colorA while 2 and 3 start at colorB, so the two halves stay in
    /// opposite phase through every swap.
    /// </summary>
    public static void backstripFadeBetweenCross(Color32 colorA, Color32 colorB, double fadeTimeSeconds)
    {
        deadbars[0].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[1].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[2].fadeBetween(colorB, colorA, fadeTimeSeconds);
        deadbars[3].fadeBetween(colorB, colorA, fadeTimeSeconds);
    }

    /// <summary>
    /// Does the same as deadbarOn.
    /// </summary>
    public static void backstripSolidOn(Color32 whatColor)
    {
        deadbars[0].on(whatColor);
        deadbars[1].on(whatColor);
        deadbars[2].on(whatColor);
        deadbars[3].on(whatColor);
    }
    public static void backstripOff()
    {
        deadbars[0].off();
        deadbars[1].off();
        deadbars[2].off();
        deadbars[3].off();
    }

    /// <summary>
    /// Drives the deadbars as well as the aprons. The left apron and deadbars 0–1 go from A to B,
    /// while the right apron and deadbars 2–3 go from B to A.
    /// </summary>
    public static void apronFadeBetweenCross(Color32 colorA, Color32 colorB, double fadeTimeSeconds = 1)
    {
        apronLeft.fadeBetween(colorA, colorB, fadeTimeSeconds);
        apronRight.fadeBetween(colorB, colorA, fadeTimeSeconds);
        deadbars[0].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[1].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[2].fadeBetween(colorB, colorA, fadeTimeSeconds);
        deadbars[3].fadeBetween(colorB, colorA, fadeTimeSeconds);
    }
    /// <summary>
    /// Turns off all six lights, the deadbars included.
    /// </summary>
    public static void apronOff()
    {
        apronLeft.off();
        apronRight.off();
        deadbars[0].off();
        deadbars[1].off();
        deadbars[2].off();
        deadbars[3].off();
    }

    public static void deadbarOn(Color32 whatColor)
    {
        deadbars[0].on(whatColor);
        deadbars[1].on(whatColor);
        deadbars[2].on(whatColor);
        deadbars[3].on(whatColor);
    }


    public static void deadbarOff()
    {
        deadbars[0].off();
        deadbars[1].off();
        deadbars[2].off();
        deadbars[3].off();
    }

    /// <summary>
    /// Shows game.arrowOff as a temporary overlay and leaves each deadbar's base state and colour
    /// untouched, so deadbarRevertState can restore them. A temporary on has no frame countdown; it
    /// lasts until a revert or a call that replaces the temporary state.
    /// </summary>
    public static void deadbarOffTemp()
    {
        deadbars[0].onTemp(game.arrowOff);
        deadbars[1].onTemp(game.arrowOff);
        deadbars[2].onTemp(game.arrowOff);
        deadbars[3].onTemp(game.arrowOff);
    }

    public static void deadbarFlash(Color32 whatColor, double flashTime)
    {
        deadbars[0].flash(whatColor, flashTime);
        deadbars[1].flash(whatColor, flashTime);
        deadbars[2].flash(whatColor, flashTime);
        deadbars[3].flash(whatColor, flashTime);
    }

    /// <summary>
    /// Takes deadbars 0 and 1; deadbarFlashRight takes 2 and 3.
    /// </summary>
    public static void deadbarFlashLeft(Color32 whatColor, double flashTime = 1)
    {
        deadbars[0].flash(whatColor, flashTime);
        deadbars[1].flash(whatColor, flashTime);

    }

    public static void deadbarFlashRight(Color32 whatColor, double flashTime = 1)
    {
        deadbars[2].flash(whatColor, flashTime);
        deadbars[3].flash(whatColor, flashTime);
    }

    /// <summary>
    /// Same as backstripFadeBetweenCross apart from the default fade time of 1.
    /// </summary>
    public static void deadbarFadeBetweenCross(Color32 colorA, Color32 colorB, double fadeTimeSeconds = 1)
    {
        deadbars[0].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[1].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[2].fadeBetween(colorB, colorA, fadeTimeSeconds);
        deadbars[3].fadeBetween(colorB, colorA, fadeTimeSeconds);

    }

    /// <summary>
    /// All four deadbars run the same A-to-B loop in phase, unlike the cross variants.
    /// </summary>
    public static void deadbarFadeBetween(Color32 colorA, Color32 colorB, double fadeTimeSeconds)
    {
        deadbars[0].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[1].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[2].fadeBetween(colorA, colorB, fadeTimeSeconds);
        deadbars[3].fadeBetween(colorA, colorB, fadeTimeSeconds);
    }



    /// <summary>
    /// The default of 2 gives a 100-frame fade.
    /// </summary>
    public static void deadbarFadeTo(Color32 whatColor, double fadeTime = 2)
    {
        deadbars[0].fadeTo(whatColor, fadeTime);
        deadbars[1].fadeTo(whatColor, fadeTime);
        deadbars[2].fadeTo(whatColor, fadeTime);
        deadbars[3].fadeTo(whatColor, fadeTime);
    }

    public static void deadbarBlink(Color32 whatColor, double blinkTime = 1)
    {
        deadbars[0].blink(whatColor, apronFlashFrames, true, blinkTime);
        deadbars[1].blink(whatColor, apronFlashFrames, true, blinkTime);
        deadbars[2].blink(whatColor, apronFlashFrames, true, blinkTime);
        deadbars[3].blink(whatColor, apronFlashFrames, true, blinkTime);
    }


    /// <summary>
    /// Checks the index against the list size and logs and returns instead of throwing. The colour
    /// parameter is a Color, which Unity converts implicitly to the Color32 that floodGI.blink
    /// takes.
    /// </summary>
    public static void deadbarBlinkSingle(int which, Color whatColor, double blinkTime = 1)
    {
        if (which < 0 || which >= deadbars.Count)
        {
            Debug.LogError($"Invalid deadbar index: {which}. Valid range is 0 to {deadbars.Count - 1}.");
            return;
        }

        deadbars[which].blink(whatColor, apronFlashFrames, true, blinkTime);
    }


    /// <summary>
    /// Ends any temporary overlay on each deadbar and re-sends its base state, then clears
    /// effectActive so update steps the deadbars again. The door effects, both chainsaw loops and
    /// stopChainsaw all finish through here.
    /// </summary>
    public static void deadbarRevertState()
    {
        deadbars[0].revertState();
        deadbars[1].revertState();
        deadbars[2].revertState();
        deadbars[3].revertState();
        
        effectActive = false;
    }

    /// <summary>
    /// Blanks the deadbars as overlays, then lights them red one at a time from index 3 down to 0
    /// at .2, .3, .4 and .5, and restores the base states at 1.5. effectActive stays set
    /// throughout, so update does not step the deadbars in between.
    /// </summary>
    public static void deadbarDoorClose()
    {
        effectActive = true;
        
        deadbarOffTemp();
        delaySystem.delay("deadbarA", "lights", .2, () => deadbars[3].onTemp(game.arrowRed));

        delaySystem.delay("deadbarB", "lights", .3, () => deadbars[2].onTemp(game.arrowRed));

        delaySystem.delay("deadbarC", "lights", .4, () => deadbars[1].onTemp(game.arrowRed));

        delaySystem.delay("deadbarD", "lights", .5, () => deadbars[0].onTemp(game.arrowRed));

        delaySystem.delay("deadbarE", "lights", 1.5, () => deadbarRevertState());
    }

    /// <summary>
    /// The reverse pattern: all four go red at once, then go dark from index 0 up to 3 at .2 to .5,
    /// with the restore at 1.5.
    /// </summary>
    public static void deadbarDoorOpen()
    {
        effectActive = true;
        
        deadbars[3].onTemp(game.arrowRed);
        deadbars[2].onTemp(game.arrowRed);
        deadbars[1].onTemp(game.arrowRed);
        deadbars[0].onTemp(game.arrowRed);

        delaySystem.delay("deadbarA", "lights", .2, () => deadbars[0].onTemp(game.arrowOff));

        delaySystem.delay("deadbarB", "lights", .3, () => deadbars[1].onTemp(game.arrowOff));

        delaySystem.delay("deadbarC", "lights", .4, () => deadbars[2].onTemp(game.arrowOff));

        delaySystem.delay("deadbarD", "lights", .5, () => deadbars[3].onTemp(game.arrowOff));

        delaySystem.delay("deadbarE", "lights", 1.5, () => deadbarRevertState());
    }

    /// <summary>
    /// When an effect is already marked active, cancel_delayed_mode is called for the "lights" tag
    /// that every sequence here uses. The method then resets the pass counter and stores the pass
    /// count and colour, using game.arrowRed for the all-zero default. It starts the first pass:
    /// dir false moves from deadbar 3 to 0, and true from 0 to 3.
    /// </summary>
    public static void startChainsaw(int loops = 3, Boolean dir = false, Color32 colorIn = new Color32())
    {
        if(effectActive)
        {
            delaySystem.cancel_delayed_mode("lights");
        }
        cycleCount = 0;
        cycleTarget = loops;

        effectActive = true;

        if (colorIn.Equals(new Color32()))
        {
            cycleColor = game.arrowRed;
        }
        else
        {
            cycleColor = colorIn;
        }
        if (dir==false) {
            chainsawLoopRightToLeft();
        } else {
            chainsawLoopLeftToRight();
        }
    }

    /// <summary>
    /// Acts whenever effectActive is set, which the door effects also set, so it applies during
    /// those sequences too. When nothing is marked active, it returns without touching the lights.
    /// </summary>
    public static void stopChainsaw()
    {
        if(!effectActive) 
            return;

        delaySystem.cancel_delayed_mode("lights");
        effectActive = false;

        deadbarRevertState();
    }

    /// <summary>
    /// Runs one pass and schedules the next: the lit deadbar moves 3, 2, 1, 0 at .1 intervals, and
    /// at .4 the counter rises and the method calls itself. With loops of 3, passes run with counts
    /// 0, 1 and 2, and the call at 1.2 sees 3 and restores the base states. With loops of 0, the
    /// first call restores at once.
    /// </summary>
    public static void chainsawLoopRightToLeft()
    {
        if(cycleCount >= cycleTarget) {
            // Loop completed, revert to previous state
            effectActive = false;
            deadbarRevertState();
            return;
        }
        
        // Blanks all four first, because the previous pass ends with deadbar 0 still lit.
        deadbarOffTemp();

        deadbars[3].onTemp(cycleColor);

        delaySystem.delay("deadbarCHAINBR", "lights", .1, () => {
            deadbars[3].onTemp(game.arrowOff);
            deadbars[2].onTemp(cycleColor); 
        });

        delaySystem.delay("deadbarCHAINCR", "lights", .2, () => {
            deadbars[2].onTemp(game.arrowOff); 
            deadbars[1].onTemp(cycleColor);
        });

        delaySystem.delay("deadbarCHAINDR", "lights", .3, () => {
            deadbars[1].onTemp(game.arrowOff);
            deadbars[0].onTemp(cycleColor);
        });

        //Continue cycle
        delaySystem.delay("deadbarCHAINER", "lights", .4, () => {
            cycleCount++; 
            chainsawLoopRightToLeft();
        });
    }

    /// <summary>
    /// Mirror of chainsawLoopRightToLeft, moving 0, 1, 2, 3 under its own delay names.
    /// </summary>
    public static void chainsawLoopLeftToRight()
    {
        if(cycleCount >= cycleTarget) {
            // Loop completed, revert to previous state
            effectActive = false;
            deadbarRevertState();
            return;
        }
        
        // The previous pass ends with deadbar 3 still lit, hence the blanking.
        deadbarOffTemp();

        deadbars[0].onTemp(cycleColor);

        delaySystem.delay("deadbarCHAINBL", "lights", .1, () => {
            deadbars[0].onTemp(game.arrowOff);
            deadbars[1].onTemp(cycleColor); 
        });

        delaySystem.delay("deadbarCHAINCL", "lights", .2, () => {
            deadbars[1].onTemp(game.arrowOff); 
            deadbars[2].onTemp(cycleColor);
        });

        delaySystem.delay("deadbarCHAINDL", "lights", .3, () => {
            deadbars[2].onTemp(game.arrowOff); 
            deadbars[3].onTemp(cycleColor);
        });

        //Continue cycle
        delaySystem.delay("deadbarCHAINEL", "lights", .4, () => {
            cycleCount++;
            chainsawLoopLeftToRight();
        });
    }
}

/// <summary>
/// One RGB light at a fixed pinAPI LED index. It keeps a base state (currentState with
/// currentColor) and a temporary state that overrides it whenever it is not off; revertState drops
/// the temporary state and re-sends the base one. Colours are scaled by userBrightness as they are
/// set, except the flash colour.
/// </summary>
public class floodGI
{

    ///Off stops any state
    private enum states { off, on, flash, fadeTo, fadeLoop, blink, pulse };

    /// <summary>
    /// When false, on, onTemp, off, blink, pulse, revertState and tempOffForLightShow do nothing.
    /// </summary>
    public Boolean active;

    public Color32 flashStart = new Color32();
    public Color32 flashTarget = new Color32();

    public Color32 currentColor = new Color32();
    public Color32 startColor = new Color32();
    public Color32 targetColor = new Color32();
    public Color32 tempColor = new Color32();
    /// <summary>
    /// Frames left for a temporary blink or pulse; update counts it down and reverts at zero, and
    /// other temporary states ignore it.
    /// </summary>
    public int tempFrames = 0;
    /// <summary>
    /// The factor from setUserBrightness; it is 0 until that is called, so colours set earlier
    /// scale to black.
    /// </summary>
    private float userBrightness;
    private states currentState = states.off;
    private states tempState = states.off;

    // Frame-based timing variables
    private int fadeStartFrame;
    /// <summary>
    /// Fade length in frames at 50 per second; a value of zero or less makes the fade finish on its
    /// first update.
    /// </summary>
    private int fadeDurationFrames;
    private int flashStartFrame;
    private int flashDurationFrames;

    private byte blinkSpeed;
    private byte pulseSpeed;
    

    private byte whichRGBthisGI;

    public floodGI(byte index, Boolean activeIn = true)
    {
        whichRGBthisGI = index;
        active = activeIn;
    }


    /// <summary>
    /// Writes a colour only in the flash, fadeTo and fadeLoop states. For on and off the LED
    /// already holds its colour, and for blink and pulse the colour was handed to pinAPI.blinkLight
    /// or pulseLight when set, so only the countdown below is needed.
    /// </summary>
    public void update()
    {
        //Determine Current State
        //Temp State overrides normal state
        states mixedState = currentState;
        if (tempState != states.off) { mixedState = tempState; }


        switch (mixedState)
        {
            case states.flash:

                // Use frame-based timing for flash effects
                int elapsedFramesFlash = lights.GetCurrentFrame() - flashStartFrame;
                // Progress is elapsed frames over duration, clamped to 0..1. A 1-second flash is
                // 50 frames, so 25 frames in, the colour sits halfway from flashStart to
                // flashTarget.
                float tFlash = flashDurationFrames > 0 ? Mathf.Clamp01((float)elapsedFramesFlash / (float)flashDurationFrames) : 1f;

                pinAPI.led_color(whichRGBthisGI, Color32.Lerp(flashStart, flashTarget, tFlash), 1);
                // When flash completes, revert to previous state
                if ((double)tFlash >= 1.0)
                {
                    // flashTarget was the colour shown when the flash began, so the last frame
                    // already matches what revertState re-sends for an on base state.
                    revertState();
                }
                break;
            case states.fadeTo:

                int elapsedFramesFadeTo = lights.GetCurrentFrame() - fadeStartFrame;
                float tFadeTo = fadeDurationFrames > 0 ? Mathf.Clamp01((float)elapsedFramesFadeTo / (float)fadeDurationFrames) : 1f;
                
                pinAPI.led_color(whichRGBthisGI, Color32.Lerp(startColor, targetColor, tFadeTo), 1);
                // When fadeTo completes, make it the current color and revert to normal state
                if ((double)tFadeTo >= 1.0)
                {
                    currentColor = targetColor; // Make the target the new normal color
                    currentState = states.on; // Set to on state with new color
                    // Because tempState is still fadeTo, revertState clears it and sends
                    // currentColor, which is now the target.
                    revertState();
                }

                break;
            case states.fadeLoop:

                int elapsedFramesFadeLoop = lights.GetCurrentFrame() - fadeStartFrame;
                float tFadeLoop = fadeDurationFrames > 0 ? Mathf.Clamp01((float)elapsedFramesFadeLoop / (float)fadeDurationFrames) : 1f;
                
                pinAPI.led_color(whichRGBthisGI, Color32.Lerp(startColor, targetColor, tFadeLoop), 1);

                // Switch the values when fade completes. Swap A and B colors and reset frame counter for next loop.
                if ((double)tFadeLoop >= 1.0)
                {
                    // Swapping the ends and restarting the clock makes the loop ping-pong without
                    // end: for example, 2 seconds from A to B, then 2 seconds from B to A. Because
                    // fadeLoop is a base state, it carries on after any temporary effect.
                    Color32 temp = startColor;
                    startColor = targetColor;
                    targetColor = temp;
                    fadeStartFrame = lights.GetCurrentFrame(); // Reset frame counter for next loop
                }
                break;

        }

        // Runs after the switch, so a tempFrames of 1 reverts on the next update; a temporary
        // flash, fade or on never touches this count.
        if (tempFrames > 0 && (tempState == states.blink || tempState == states.pulse)) { if (--tempFrames == 0) { revertState(); }; }



    }

    /// <summary>
    /// Acts only when the light is active and a temporary state is set. For flash, fadeTo and
    /// fadeLoop base states it sends nothing, because update writes those every frame.
    /// </summary>
    public void revertState()
    {
        if (active && tempState != states.off)
        {
            tempState = states.off; // Clear temp state first

            switch (currentState)
            {

                case states.blink:
                    // Resumes the base blink with the speed kept by the last persistent blink
                    // call.
                    pinAPI.blinkLight(whichRGBthisGI, this.currentColor, this.blinkSpeed, 1);
                    break;

                case states.pulse:
                    pinAPI.pulseLight(whichRGBthisGI, this.currentColor, this.pulseSpeed, 1);
                    break;

                case states.off:
                    pinAPI.led_disable(whichRGBthisGI, 1);
                    break;

                case states.on:
                    pinAPI.led_color(whichRGBthisGI, currentColor, 1);
                    break;

                case states.flash:
                    break;

                case states.fadeTo:
                    break;

                case states.fadeLoop:
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces both states; startColor and targetColor are set to the new colour so no old fade
    /// range is left behind.
    /// </summary>
    public void on(Color32 whatColor)
    {
        if (active)
        {
            currentColor = scaleColorBrightness(whatColor, userBrightness);
            startColor = currentColor;
            targetColor = currentColor;
            currentState = states.on;
            tempState = states.off;
            pinAPI.led_color(whichRGBthisGI, currentColor, 1);
        }
    }

    /// <summary>
    /// Overlays a colour without changing the base state or currentColor. With no countdown, it
    /// lasts until revertState or another call resets tempState.
    /// </summary>
    public void onTemp(Color32 whatColor)
    {
        if (active)
        {
            whatColor = scaleColorBrightness(whatColor, userBrightness);
            tempState = states.on;
            pinAPI.led_color(whichRGBthisGI, whatColor, 1);
        }
    }
    /// <summary>
    /// Blanks the LED but changes no state field, so a running flash or fade rewrites it on the
    /// next update, and revertState can still bring back the base colour.
    /// </summary>
    public void tempOffForLightShow()
    {
        if (active)
        {
            pinAPI.led_disable(whichRGBthisGI, 1);
        }
    }

    /// <summary>
    /// Runs as a temporary state starting from the colour shown now; a fadeTime of 0.5 gives 25
    /// frames. On completion, update commits the target as the base colour.
    /// </summary>
    public void fadeTo(Color32 whatColor, double fadeTime)
    {

        startColor = getCurrentFromLerp();
        targetColor = scaleColorBrightness(whatColor, userBrightness);
        fadeDurationFrames = (int)(fadeTime * 50f);
        fadeStartFrame = lights.GetCurrentFrame();
        tempState = states.fadeTo;
    }

    /// <summary>
    /// Sets the loop as the base state and clears any temporary one, so it shows at once and
    /// survives later temporary effects.
    /// </summary>
    public void fadeBetween(Color32 colorA, Color32 colorB, double fadeTime)
    {
        startColor = scaleColorBrightness(colorA, userBrightness);
        targetColor = scaleColorBrightness(colorB, userBrightness);
        fadeDurationFrames = (int)(fadeTime * 50f);
        fadeStartFrame = lights.GetCurrentFrame();
        currentState = states.fadeLoop;
        tempState = states.off;

    }

    public void flash(Color32 flashColor, double flashDuration)
    {
        // The flash colour is scaled by 1, so it ignores userBrightness.
        flashStart = scaleColorBrightness(flashColor, 1);
        // The flash runs from the flash colour back to the colour shown now, or to the target of a
        // running fadeTo, which is committed. When it ends, the light is already at the colour
        // revertState restores.
        if (tempState == states.fadeTo)
        {
            currentColor = targetColor;
            currentState = states.on;
            tempState = states.off;
        }
        flashTarget = getCurrentFromLerp();
        flashDurationFrames = (int)(flashDuration * 50f);
        flashStartFrame = lights.GetCurrentFrame(); // Reset frame counter for flash
        tempState = states.flash;
    }

    /// <summary>
    /// During a fade, returns the colour showing at this frame, using the same clamped progress as
    /// update. In every other state it returns currentColor, even while a temporary blink or on
    /// overlay shows a different colour.
    /// </summary>
    public Color32 getCurrentFromLerp()
    {

        Color32 whatColor = new Color32();


        states mixedState = currentState;
        if (tempState != states.off) { mixedState = tempState; }
        if (mixedState == states.fadeTo || mixedState == states.fadeLoop)
        {

            int elapsedFramesFade = lights.GetCurrentFrame() - fadeStartFrame;
            float t = fadeDurationFrames > 0 ? Mathf.Clamp01((float)elapsedFramesFade / (float)fadeDurationFrames) : 1f;

            whatColor = Color32.Lerp(startColor, targetColor, t);

        }
        else
        {
            whatColor = currentColor;
        }

        return whatColor;
    }
    /// <summary>
    /// A temporary blink stores its colour and a countdown of blinkTime × 50 frames (1.3 gives 65)
    /// and leaves the base state alone. A persistent blink replaces the base colour and keeps its
    /// speed for revertState.
    /// </summary>
    public void blink(Color32 whatColor, byte speed, bool isTemp = true, double blinkTime = 1)
    {
        if (active)
        {
            whatColor = scaleColorBrightness(whatColor, userBrightness);

            if (isTemp)
            {
                tempColor = whatColor;
                tempFrames = (int)(blinkTime * 50f);
                tempState = states.blink;
                pinAPI.blinkLight(whichRGBthisGI, this.tempColor, speed, 1);
            }
            else
            {
                currentColor = whatColor;
                currentState = states.blink;
                blinkSpeed = speed;
                pinAPI.blinkLight(whichRGBthisGI, this.currentColor, speed, 1);
            }
        }

    }


    /// <summary>
    /// Works like blink but through pinAPI.pulseLight. isTemp defaults to false here, so by default
    /// the pulse becomes the base state.
    /// </summary>
    public void pulse(Color32 whatColor, byte speed, Boolean isTemp = false, double pulseTime = 1)
    {
        if (active)
        {
            whatColor = scaleColorBrightness(whatColor, userBrightness);

            if (isTemp)
            {
                tempColor = whatColor;
                tempFrames = (int)(pulseTime * 50f);
                tempState = states.pulse;
                pinAPI.pulseLight(whichRGBthisGI, this.tempColor, speed, 1);
            }
            else
            {

                currentColor = whatColor;
                currentState = states.pulse;
                pulseSpeed = speed;
                pinAPI.pulseLight(whichRGBthisGI, this.currentColor, speed, 1);
            }
        }
    }



    public void tempStop()
    {
        tempState = states.off;
        revertState();
    }
    /// <summary>
    /// Clears both states and sends an all-zero colour through led_color, whereas revertState's off
    /// case calls led_disable.
    /// </summary>
    public void off()
    {
        if (active)
        {
            currentState = states.off;
            tempState = states.off;
            currentColor = new Color32();
            pinAPI.led_color(whichRGBthisGI, currentColor, 1);
        }
    }

    /// <summary>
    /// Multiplies r, g and b by the factor and truncates, leaving alpha as it is; a factor of 0.5
    /// turns 255 into 127 (127.5 truncated).
    /// </summary>
    public Color32 scaleColorBrightness(Color32 whatColor, float whatBrightness)
    {
        whatColor.r = (byte)((float)whatColor.r * whatBrightness);
        whatColor.g = (byte)((float)whatColor.g * whatBrightness);
        whatColor.b = (byte)((float)whatColor.b * whatBrightness);
        return whatColor;

    }

    /// <summary>
    /// Takes a percentage: 100 gives 1.0 and 40 gives 0.4. Only colours set after the call are
    /// affected.
    /// </summary>
    public void setUserBrightness(int whatBrightness)
    {
        userBrightness = (float)whatBrightness / 100f;
    }



}
