/*
 * Runs the burn-in tests from the service menu. startTest arms self-repeating delays (burnInCoil,
 * burnInLight, burnInClock); each handler does one step and queues itself again. stopTest cancels
 * all three and turns the coils, LEDs and GI back to their idle state. The field running is shared
 * by these loops and by the display to know which test is active and which loop counts rounds.
 * mode_started fills the coil list, so it must run before a coil test starts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// BURN-IN TESTS: runs the machine's coils, its lights, or both, over and over until stopped, to
/// shake out faults before shipping. Start starts or stops the chosen test; the row shows the
/// running time and the completed rounds. The coils fire in turn, GAP PER COIL (coil settings)
/// apart; the lights step all LEDs through red, green, blue and white with the GI blinking, one step
/// a second. Back stops everything and returns to the menu.
/// </summary>
public class menuBurnIn : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<string> tests = new List<string>() { "COIL BURN-IN", "LIGHT BURN-IN", "FULL BURN-IN" };
    public int index;
    /// <summary>
    /// -1 means no test is running; otherwise it is an index into tests: 0 coils, 1 lights, 2 both.
    /// </summary>
    public int running = -1;
    private List<string> coilNames = new List<string>();
    private int coilStep;
    private int lightStep;
    private int rounds;
    private int seconds;
    private bool firstDraw = true;

    /// <summary>
    /// One entry per light step; the last one uses 128 on each channel rather than full white.
    /// </summary>
    private Color32[] colors = new Color32[] {
            new Color32(255, 0, 0, 255),
            new Color32(0, 255, 0, 255),
            new Color32(0, 0, 255, 255),
            new Color32(128, 128, 128, 255)
            };

    public menuBurnIn(pinballController game, string backgroundimage = "menu_base") :
        base(game, 9999, "menuBurnIn", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        index = 0;
    }

    public override void mode_started()
    {
        coilNames.Clear();
        coilNames.AddRange(coilControl.coils.Keys);
        index = 0;
        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward");
        // Start on the running test only stops it. Start on another test stops the running one and
        // starts the chosen one instead.
        bool wasRunning = running == index;
        stopTest();
        if (!wasRunning)
        {
            startTest(index);
        }
        update_display();
        return false;
    }

    public bool sw_menuButton_active()
    {
        // The menu button behaves exactly like start.
        sw_startButton_active();
        return false;
    }

    public bool sw_volumeUp_active()
    {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active()
    {
        sw_leftFlipper_active();
        return false;
    }

    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");
        if (--index < 0) index = tests.Count - 1;
        update_display();
        return false;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");
        if (++index >= tests.Count) index = 0;
        update_display();
        return false;
    }

    public bool sw_launchbutton_active()
    {
        // Leaves the menu only while no skill shot is active. It returns true so the press still
        // reaches other modes.
        if (!game.bbqMode.skillShotActive)
        {
            sw_backButton_active();
        }
        return true;
    }

    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        stopTest();
        game.addToTerminateList(this.Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), true);
        return false;
    }

    public void startTest(int which)
    {
        Debug.Log("BURN-IN START: " + tests[which]);
        running = which;
        coilStep = 0;
        lightStep = 0;
        rounds = 0;
        seconds = 0;
        // Tests 0 and 2 fire coils and tests 1 and 2 run the lights, so the full burn-in arms both
        // loops.
        if (which != 1)
        {
            pinAPI.enable_48Vcoil();
            coilNext();
        }
        if (which != 0)
        {
            pinAPI.enablePWM();
            lightNext();
        }
        delaySystem.delay("burnInClock", Name, 1, delegate () { clockTick(); });
    }

    public void stopTest()
    {
        if (running < 0) return;
        Debug.Log("BURN-IN STOP: " + tests[running] + " after " + rounds + " rounds");
        running = -1;
        delaySystem.cancel_delayed("burnInCoil", Name);
        delaySystem.cancel_delayed("burnInLight", Name);
        delaySystem.cancel_delayed("burnInClock", Name);
        coilControl.turnOffAllCoilsAndHolds();
        // The 48V supply stays on if a game is in progress, since that game still needs its coils.
        if (!game.gameStarted)
        {
            pinAPI.disable_48Vcoil();
        }
        pinAPI.set_all_leds(0, 0, 0, true);
        pinAPI.set_all_leds(0, 0, 0, false);
        game.logicMode.giBinaryControl(true);
    }

    void coilNext()
    {
        // Relies on coilNames filled by mode_started. The step wraps to 0 after the last coil and
        // counts one round.
        coilControl.coils[coilNames[coilStep]].pulse();
        if (++coilStep >= coilNames.Count)
        {
            coilStep = 0;
            rounds++;
        }
        // The setting is in milliseconds, so a value of 250 gives a 0.25 s delay between pulses.
        double gap = game.coil_settings.cycleTestGap.value / 1000.0;
        delaySystem.delay("burnInCoil", Name, gap, delegate () { coilNext(); });
    }

    void lightNext()
    {
        pinAPI.set_all_leds(colors[lightStep], true);
        pinAPI.set_all_leds(colors[lightStep], false);
        // The GI is on at steps 0 and 2 and off at steps 1 and 3, so it blinks once a second.
        game.logicMode.giBinaryControl(lightStep % 2 == 0);
        if (++lightStep >= colors.Length)
        {
            lightStep = 0;
            // Only the light-only test counts rounds here. In the full burn-in the coil loop
            // counts them, so a round is not counted twice.
            if (running == 1) rounds++;
        }
        delaySystem.delay("burnInLight", Name, 1, delegate () { lightNext(); });
    }

    void clockTick()
    {
        seconds++;
        update_display();
        delaySystem.delay("burnInClock", Name, 1, delegate () { clockTick(); });
    }

    public void update_display()
    {
        // The first draw has no earlier base text to clear.
        if (!firstDraw)
        {
            game.display.empty_base_trashes();
        }
        else
        {
            firstDraw = false;
        }

        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "BURN-IN TESTS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("menu_arrow_yellow", 60, 145 + index * 50, -2);

        for (int i = 0; i < tests.Count; i++)
        {
            string value = "STOPPED";
            if (running == i)
            {
                // With seconds = 3725 this shows 1:02:05. rounds + 1 shows the round in progress,
                // so a fresh start reads ROUND 1.
                value = string.Format("{0}:{1:00}:{2:00} ROUND {3}", seconds / 3600, seconds / 60 % 60, seconds % 60, rounds + 1);
            }
            game.drawItem(false, 145 + i * 50, tests[i], value, " ");
        }

        if (running > -1)
        {
            game.contextControls("STOP AND EXIT", "CHOOSE TEST", "STOP TEST");
        }
        else
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE TEST", "START TEST");
        }
    }
}
