/*
 * Shows a scrolling read-only list of 20 game audit counters and can export them to a CSV file.
 * The entries are collected once when the mode starts, and so is whether USB media is mounted. The
 * mounted flag controls both the export on the start or menu button and the label shown for it.
 * The flippers and volume buttons only move the selection, and each move triggers a full redraw.
 * The back button, and the launch button outside a skill shot, return to the system menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public class menuAudits : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<string> servoOptionText;
    public int index;
    public bool values_changed;
    public List<setting_options> items;
    private int selectState;
    public bool isEditing = false;
    /// <summary>
    /// Read only when the mode starts, so media inserted or removed afterwards has no effect until
    /// the menu is reopened.
    /// </summary>
    private bool isUSBMediaMounted;
    private bool firstDraw = true;

    public menuAudits(pinballController game, string backgroundimage = "menu_base")
    : base(game, 9999, "menuAudits", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        this.index = 0;
        this.items = new List<setting_options>();
        this.values_changed = false;
    }

    public override void mode_started()
    {
        items.Add(game.game_audits.coins_inserted);
        items.Add(game.game_audits.games_played);
        items.Add(game.game_audits.total_seconds_played);
        items.Add(game.game_audits.average_game_length);
        items.Add(game.game_audits.total_modes_started);
        items.Add(game.game_audits.average_modes_started);
        items.Add(game.game_audits.total_modes_completed);
        items.Add(game.game_audits.average_modes_completed);
        items.Add(game.game_audits.total_hook_multiballs_started);
        items.Add(game.game_audits.average_hook_multiballs_started);
        items.Add(game.game_audits.total_hook_multiballs_completed);
        items.Add(game.game_audits.average_hook_multiballs_completed);
        items.Add(game.game_audits.left_lane_drains);
        items.Add(game.game_audits.right_lane_drains);
        items.Add(game.game_audits.extra_balls_lit);
        items.Add(game.game_audits.extra_balls_awarded);
        items.Add(game.game_audits.replaysAwarded);
        items.Add(game.game_audits.replayBackdowns);
        items.Add(game.game_audits.replayIncreases);
        items.Add(game.game_audits.highscore_credits_awards);

        // Checked once here; the start button handler and the display both rely on this cached
        // result.
        this.isUSBMediaMounted = game.checkForUSBMediaMounted();

        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    /// <summary>
    /// Writes a dated header line, a separator line, then one name,value row per audit entry,
    /// joined with the platform's newline. Linux gets one fixed folder and every other OS a Windows
    /// path. The file name carries only the date, and File.WriteAllText replaces an existing file,
    /// so a second export on the same day overwrites the first.
    /// </summary>
    public void exportAsCSV()
    {
        // Append today's date to the filename
        string csvFileName = "TCM_audit_" + DateTime.Now.ToString("MM-dd-yy") + ".csv";

        List<string> csvLines = new List<string>();

        csvLines.Add("TCM AUDIT," + DateTime.Now.ToString("MM-dd-yy"));
        csvLines.Add(" , ");

        foreach (var item in items)
        {
            csvLines.Add(item.display_string + "," + item._getValue().ToString());
        }

        string csvContent = string.Join(Environment.NewLine, csvLines);

        // Determine the OS and set the file path accordingly
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // Linux or Raspberry Pi
            File.WriteAllText("/game/media/" + csvFileName, csvContent);
        }
        else
        {
            // Any other platform is treated as Windows
            File.WriteAllText(@"c:\TCM_game\media\" + csvFileName, csvContent);
        }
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

    #region FLIPPERS
    /// <summary>
    /// Moves the selection up one row, stopping at 0; this menu has no edit mode.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");

        if (index > 0)
        {
                index--;
        }
        update_display();
        return false;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight");

        // Stops at the last entry, index 19 of the 20 audits.
        if (index < (items.Count - 1))
        {
                index++;
        }

        update_display();
        return false;
    }
    #endregion

    public bool sw_menuButton_active()
    {
        return sw_startButton_active();
    }

    /// <summary>
    /// Always plays the select sound but exports only when media was found at start, which matches
    /// the empty third label the display shows otherwise.
    /// </summary>
    public bool sw_startButton_active()
    {

        audioHelper.playSFX("selectForward");

        if(isUSBMediaMounted)
        exportAsCSV();
        return false;
    }

    #region LAUNCHER BUTTON

    public bool sw_launchbutton_active()
    {
        if (!game.bbqMode.skillShotActive)
        {
            sw_backButton_active();
        }
        return true;
    }
    #endregion

    /// <summary>
    /// Leaves the audits without saving anything, since this menu never changes values.
    /// </summary>
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        
        game.add_mode(new menuSystem(game, "menu_base"), clearModes: true);
        game.addToTerminateList(Name, this);
        return false;
    }

    public void update_display()
    {
        if (!firstDraw)
            game.display.empty_base_trashes();
        else
            firstDraw = false;

        game.display.baseTextFlat(
            "menu_title",
            game.TCMoffwhite,
            -20,
            0f,
            8f,
            "AUDITS",
            640,
            70,
            0,
            0,
            1999,
            "center",
            "TCM_1",
            false,
            "appendText_DH_flat"
        );

        game.display.baseImage("menu_arrow_yellow", 60, 145, -2, 0f, 0, 65535, 0, 0f);

        // As in the settings menu, the selected item is drawn on the top row and up to 10 rows
        // follow, 50 pixels apart, stopping after the last item.
        int index2 = index;
        int y = 145;

        for (int i = 0; i < 10; i++)
        {
            
            string campaignTime = "";

            // Positions 2 and 3 hold total play time and average game length in seconds, so they
            // are shown as hours:minutes:seconds; every other entry shows its raw value.
            switch (index2)
            {
                case 2: //time played in seconds to time played in hours
                    campaignTime = ConvertSecondsToTimeStringHours((int)items[index2].value);
                    break;
                case 3: //average game length in seconds to hours
                    campaignTime = ConvertSecondsToTimeStringHours((int)items[index2].value);
                    break;
                default:
                    campaignTime = items[index2]._getValue().ToString();
                    break;
            }

            game.drawItem(
                selectState == 1,
                y,
                items[index2].display_string,
                campaignTime,
                items[index2].value_type
            );

            y += 50;
            index2++;
            if (index2 == items.Count)
            {
                break;
            }
        }

        if(isUSBMediaMounted)
        game.contextControls("BACK TO MAIN MENU", "SCROLL DATA", "EXPORT TO USB");
        else
        game.contextControls("BACK TO MAIN MENU", "SCROLL DATA", " ");
    }

    /// <summary>
    /// Hours are not wrapped into days. For example, 3725 seconds gives 1 hour with 125 left over,
    /// which is 2 minutes and 5 seconds, so "1:02:05"; 90000 seconds gives "25:00:00".
    /// </summary>
    public string ConvertSecondsToTimeStringHours(int totalSeconds)
    {
        int hours = totalSeconds / 3600;
        int remainder = totalSeconds % 3600;

        int minutes = remainder / 60;
        int seconds = remainder % 60;

        // Format into string as "hours:minutes:seconds"
        return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
    }
}
