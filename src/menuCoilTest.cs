/*
 * A service menu whose rows are every coil in coilControl.coils, followed by the three cycle-test
 * settings, all walked by one wrapping index; start acts on whichever kind of row the index points
 * at. Entering turns coil power on and the flippers off. Leaving saves changed coil settings,
 * turns power off unless a game is running, and hands control back to menuSystem. The cycle test
 * drives itself through the delay system, one pending "coilCycle" delay at a time under this
 * mode's name, so cancelling that one delay stops it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// COIL TEST: the flippers choose a coil and start pulses it at its configured power. The last rows
/// are the cycle test from the coil settings: CYCLE TEST ALL COILS pulses every coil in turn, GAP PER
/// COIL apart, CYCLES PER TEST times (start again stops it); start on the other two toggles editing
/// their values, which back saves. Coil power is on while inside and the flippers are off.
/// </summary>
public class menuCoilTest : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<string> coilNames;
    public List<setting_options> cycleItems;
    public int index;
    public bool isEditing;
    public bool values_changed;
    public bool cycleRunning;
    /// <summary>
    /// Pulses fired since startCycle: cycleStep % coilNames.Count picks the coil, and cycleStep /
    /// coilNames.Count counts the finished cycles.
    /// </summary>
    private int cycleStep;
    /// <summary>
    /// The coil row whose name matches shows PULSED instead of its number.
    /// </summary>
    private string lastPulsed = "";
    private bool firstDraw = true;

    public menuCoilTest(pinballController game, string backgroundimage = "menu_base") :
        base(game, 9999, "menuCoilTest", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        coilNames = new List<string>();
        cycleItems = new List<setting_options>();
        index = 0;
        isEditing = false;
        values_changed = false;
    }

    public override void mode_started()
    {
        coilNames.Clear();
        coilNames.AddRange(coilControl.coils.Keys);
        cycleItems.Clear();
        cycleItems.Add(game.coil_settings.cycleTest);
        cycleItems.Add(game.coil_settings.cycleTestCount);
        cycleItems.Add(game.coil_settings.cycleTestGap);
        // Row layout: coils at 0 to coilNames.Count-1, the cycle start row at coilNames.Count,
        // then count and gap; with 12 coils the last three rows are 12, 13 and 14.
        index = 0;
        pinAPI.enable_48Vcoil();
        pinAPI.disable_flippers();
        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    int rowCount
    {
        get { return coilNames.Count + cycleItems.Count; }
    }

    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward");
        if (index < coilNames.Count)
        {
            pulseCoil(coilNames[index]);
        }
        else if (index == coilNames.Count)
        {
            if (cycleRunning) stopCycle(); else startCycle();
        }
        else
        {
            // Only the count and gap rows get here; while isEditing the flippers change that
            // setting instead of moving index, so the row stays selected until start or back ends
            // editing.
            isEditing = !isEditing;
        }
        update_display();
        return false;
    }

    public bool sw_menuButton_active()
    {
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
        if (isEditing)
        {
            values_changed = true;
            // index - coilNames.Count is 1 or 2 here (count or gap); values_changed makes back
            // save coil_settings.
            cycleItems[index - coilNames.Count].dec(true);
        }
        else if (--index < 0)
        {
            // Wraps round, so left on the first coil goes to the last setting row.
            index = rowCount - 1;
        }
        update_display();
        return false;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");
        if (isEditing)
        {
            values_changed = true;
            cycleItems[index - coilNames.Count].inc(true);
        }
        else if (++index >= rowCount)
        {
            index = 0;
        }
        update_display();
        return false;
    }

    public bool sw_launchbutton_active()
    {
        if (!game.bbqMode.skillShotActive)
        {
            // Returns true so the edge still reaches lower-priority modes, as dispatch stops only
            // on false.
            sw_backButton_active();
        }
        return true;
    }

    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        if (isEditing)
        {
            isEditing = false;
            update_display();
            return false;
        }
        // Stopped first so no pending coilCycle delay pulses a coil after the mode has left.
        stopCycle();
        if (values_changed)
        {
            game.contextControls("SAVING", " ", " ");
            game.coil_settings.Save();
        }
        // During a game the coil power stays on for play.
        if (!game.gameStarted)
        {
            pinAPI.disable_48Vcoil();
        }
        game.addToTerminateList(this.Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), true);
        return false;
    }

    public void pulseCoil(string coilName)
    {
        Debug.Log("COIL TEST: " + coilName);
        coilControl.coils[coilName].pulse();
        lastPulsed = coilName;
    }

    public void startCycle()
    {
        cycleRunning = true;
        cycleStep = 0;
        cycleNext();
    }

    public void stopCycle()
    {
        cycleRunning = false;
        delaySystem.cancel_delayed("coilCycle", Name);
    }

    void cycleNext()
    {
        int cycles = game.coil_settings.cycleTestCount.value;
        // Ends after cycles × coils pulses, e.g. 3 cycles of 12 coils end at cycleStep 36; with no
        // coils 0 >= 0 ends at once, so the modulo below never divides by zero.
        if (cycleStep >= cycles * coilNames.Count)
        {
            stopCycle();
            update_display();
            return;
        }
        pulseCoil(coilNames[cycleStep % coilNames.Count]);
        cycleStep++;
        update_display();
        // The gap setting is in milliseconds and the delay takes seconds, e.g. 250 becomes 0.25.
        double gap = game.coil_settings.cycleTestGap.value / 1000.0;
        // Each pulse schedules the next, so the chain lasts only while this delay is pending.
        delaySystem.delay("coilCycle", Name, gap, delegate () { cycleNext(); });
    }

    public void update_display()
    {
        if (!firstDraw)
        {
            game.display.empty_base_trashes();
        }
        else
        {
            firstDraw = false;
        }

        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "COIL TEST", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("menu_arrow_yellow", 60, 145, -2);

        // As in the other menus, the selected row is on top and up to 10 rows follow it.
        int y = 145;
        for (int i = index, c = 0; i < rowCount && c < 10; i++, c++)
        {
            if (i < coilNames.Count)
            {
                string value = coilNames[i] == lastPulsed ? "PULSED" : "#" + coilControl.getNumber(coilNames[i]);
                game.drawItem(false, y, coilNames[i].Replace("_", " ").ToUpper(), value, " ");
            }
            else if (i == coilNames.Count)
            {
                // The current cycle counted from 1: cycleStep 13 with 12 coils and 3 cycles shows
                // RUNNING 2/3.
                string value = cycleRunning ? "RUNNING " + (cycleStep / coilNames.Count + 1) + "/" + game.coil_settings.cycleTestCount.value : "START";
                game.drawItem(false, y, cycleItems[0].display_string, value, " ");
            }
            else
            {
                setting_options item = cycleItems[i - coilNames.Count];
                // The selected row is always drawn at y 145, which is the only row drawItem turns
                // green while editing.
                game.drawItem(isEditing && i == index, y, item.display_string, item._getValue().ToString(), item.value_type);
            }
            y += 50;
        }

        if (isEditing)
        {
            game.contextControls("BACK", "CHANGE VALUE", "DONE");
        }
        else
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE COIL", "PULSE COIL");
        }
    }
}
