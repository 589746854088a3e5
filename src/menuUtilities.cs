/*
 * A three-row menu where a wrapping index picks the utility and start runs it. The log window acts
 * as a modal state: while logShowing is set, start and back only close it and the flippers do
 * nothing. The two USB rows depend on the mount check made in mode_started, so media plugged in
 * later is seen only after leaving and re-entering. status holds the result line for the selected
 * row and is blanked whenever the selection moves.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UTILITIES: READ ERROR LOG opens the log window under its "TCM ERROR LOG" header (start or back
/// closes it). With USB media mounted on entry, EXPORT LOGS TO USB archives the game logs onto it
/// and UPDATE SOFTWARE FROM USB loads the update found there (updateMode).
/// </summary>
public class menuUtilities : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<string> utilities = new List<string>() { "READ ERROR LOG", "EXPORT LOGS TO USB", "UPDATE SOFTWARE FROM USB" };
    public int index;
    /// <summary>
    /// Set by showLog; while set, start and back close the log before doing anything else.
    /// </summary>
    private bool logShowing;
    private bool isUSBMediaMounted;
    /// <summary>
    /// A single space draws a blank value.
    /// </summary>
    private string status = " ";
    private bool firstDraw = true;

    public menuUtilities(pinballController game, string backgroundimage = "menu_base") :
        base(game, 9999, "menuUtilities", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        index = 0;
    }

    public override void mode_started()
    {
        index = 0;
        // Checked once on entry, as in AUDITS.
        isUSBMediaMounted = game.checkForUSBMediaMounted();
        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward");
        if (logShowing)
        {
            showLog(false);
            return false;
        }
        // The switch matches the row's label, so the texts in utilities and the case strings must
        // stay identical.
        switch (utilities[index])
        {
            case "READ ERROR LOG":
                showLog(true);
                break;
            case "EXPORT LOGS TO USB":
                // Without media both USB rows only redraw, and their value already reads NO USB
                // MEDIA.
                if (!isUSBMediaMounted) break;
                game.updatemode.get_log_files();
                status = "LOGS EXPORTED";
                break;
            case "UPDATE SOFTWARE FROM USB":
                // Not started again while machinemode reports an update in progress.
                if (!isUSBMediaMounted || game.machinemode.game_updating) break;
                game.machinemode.machine_update_starting();
                status = "UPDATING";
                break;
        }
        update_display();
        return false;
    }

    void showLog(bool show)
    {
        logShowing = show;
        // guiState 1 shows the log window, 0 hides it.
        game.logScript.guiState(show ? 1 : 0);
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
        // Ignored while the log is open so the selection cannot change behind it.
        if (logShowing) return false;
        if (--index < 0) index = utilities.Count - 1;
        status = " ";
        update_display();
        return false;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");
        if (logShowing) return false;
        if (++index >= utilities.Count) index = 0;
        status = " ";
        update_display();
        return false;
    }

    public bool sw_launchbutton_active()
    {
        if (!game.bbqMode.skillShotActive)
        {
            sw_backButton_active();
        }
        return true;
    }

    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        if (logShowing)
        {
            showLog(false);
            return false;
        }
        game.addToTerminateList(this.Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), true);
        return false;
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

        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "UTILITIES", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        // The arrow moves 50 px per row with the index, since all three rows fit and the list does
        // not scroll.
        game.display.baseImage("menu_arrow_yellow", 60, 145 + index * 50, -2);

        for (int i = 0; i < utilities.Count; i++)
        {
            string value = " ";
            // Rows after the first are the USB ones; without media they show NO USB MEDIA in place
            // of status.
            if (i > 0 && !isUSBMediaMounted)
            {
                value = "NO USB MEDIA";
            }
            else if (i == index)
            {
                value = status;
            }
            game.drawItem(false, 145 + i * 50, utilities[i], value, " ");
        }

        game.contextControls("BACK TO MAIN MENU", "CHOOSE UTILITY", "SELECT");
    }
}
