/*
 * Runs the audio/video settings menu. On start it loads 23 entries into one list: 22 setting
 * objects from the game's A/V settings and a final revert-to-defaults entry. The flippers and
 * volume buttons either move the selection or, in edit mode, change the selected value. The start
 * and menu buttons switch edit mode on and off. Every handler ends by redrawing, and each redraw
 * also refreshes the camera when a camera row is selected. The back button saves the settings only
 * if something was edited, then replaces this mode with the system menu.
 */
using System.Collections.Generic;
using UnityEngine;


public class menuAVsettings : Mode
{
    public pinballController game;
    public List<setting_options> items;
    public int index;
    public int count;
    public List<int> visible_items;
    public bool isEditing;
    public bool values_changed;
    public string backgroundimage;

    /// <summary>
    /// Suppresses clearing on the first redraw, since nothing has been drawn yet; every later
    /// redraw clears the previous base elements before drawing again.
    /// </summary>
    private bool firstDraw = true;


    public menuAVsettings(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menustandardsettings", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        items = new List<setting_options>();
        visible_items = new List<int>();
        index = 0;
        isEditing = false;
        values_changed = false;
    }

    public override void mode_started()
    {
        // Clearing matters because reverting to defaults calls this method a second time; without
        // it the list would hold 46 entries, the old ones pointing at the discarded settings
        // object.
        items.Clear();
        index = 0;
        items.Add(game.AV_settings.attract_mode_music);
        items.Add(game.AV_settings.attract_mode_sounds);
        items.Add(game.AV_settings.attract_mode_dialog);
        items.Add(game.AV_settings.voice_level);
        items.Add(game.AV_settings.sfx_level);
        items.Add(game.AV_settings.music_level);
        items.Add(game.AV_settings.ambience_level);
        items.Add(game.AV_settings.music_voice_duck);
        items.Add(game.AV_settings.music_voice_duck_level);
        items.Add(game.AV_settings.video_mode_enable);
        items.Add(game.AV_settings.video_mode_count);
        items.Add(game.AV_settings.video_mode_seconds);
        items.Add(game.AV_settings.video_mode_misses); 
        items.Add(game.AV_settings.speakNswitch);
        items.Add(game.AV_settings.cameraXpos);
        items.Add(game.AV_settings.cameraYpos);
        items.Add(game.AV_settings.cameraZoom);
        items.Add(game.AV_settings.showCreditDot);
        items.Add(game.AV_settings.showErrorLog);
        items.Add(game.AV_settings.disable48VonError);
        items.Add(game.AV_settings.showWardenStatus);
        items.Add(game.AV_settings.vSyncEnabled);
        // As the last of the 23 entries it sits at index 22, so count becomes 23 and the selection
        // ranges from 0 to 22.
        items.Add(resetSettings);
        count = items.Count;

        Game.display.videoBase("menu_align", -1);
        update_display();
    }

    /// <summary>
    /// The start button toggles edit mode; the selected row is only saved when leaving this menu,
    /// not here.
    /// </summary>
    public bool sw_startButton_active()
    {
        if (!isEditing)
        {
            audioHelper.playSFX("selectForward");
            isEditing = true;
        }
        else if (isEditing)
        {
            audioHelper.playSFX("selectBack");

            // The revert entry is recognised only by its display text, so it keeps that exact
            // string. Confirming it replaces the whole settings object and rebuilds the list so
            // that the rows point at the new values. It also sets the selection back to 0 and
            // marks the settings as changed so that leaving saves them.
            if (items[index].display_string == "REVERT TO DEFAULTS")
            {
                game.AV_settings = new AV_Settings("AV_settings.json");
                mode_started();
                audioHelper.playSFX("cash_register");
                values_changed = true;
            }
            
            isEditing = false;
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


    /// <summary>
    /// In edit mode this lowers the selected value and marks the settings dirty. Otherwise it moves
    /// the selection up one row and stops at 0.
    /// </summary>
    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");

        if (isEditing)
        {
            values_changed = true;
            items[index].dec(adjusting: true);

            checkForSpeakNswitch();

            update_display();
            return false;
        }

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
        

        if (isEditing)
        {
            values_changed = true;
            items[index].inc(adjusting: true);
            checkForSpeakNswitch();
            update_display();
            return false;
        }

        // Stops at the last entry: with 23 items the index never passes 22.
        if (index < (items.Count - 1))
            {
                index++;
            }
                
            update_display();

        return false;
    }

    /// <summary>
    /// Indexes 14 to 16 are the camera X, camera Y and zoom entries, so camera changes show live
    /// while one of those rows is selected.
    /// </summary>
    public void checkForCamera()
    {
        if(index > 13 && index < 17)
        {
            game.updateCamera();
        }

    }

    /// <summary>
    /// Index 13 is the speak-on-switch entry; after each adjustment the matching voice line
    /// announces its new on or off state.
    /// </summary>
    public void checkForSpeakNswitch()
    {
        bool b = true;
        if (index == 13)
        {
            bool valOption = game.AV_settings.speakNswitch.value;
            if (valOption)
            {
                if (valOption == b)
                {
                    audioHelper.playVoice("speak_on");
                }
            }
            else
            {
                audioHelper.playVoice("speak_off");
            }
        }
    }

    #region LAUNCHER BUTTON

    /// <summary>
    /// Acts as the back button except while the skill shot is active; unlike the other handlers it
    /// returns true.
    /// </summary>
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
    /// The first press while editing only leaves edit mode. A second press leaves the menu.
    /// </summary>
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");
        if (isEditing)
        {
            isEditing = false;
            update_display();
            return false;
        }

        // The settings are written only when at least one value was adjusted or reset; otherwise
        // leaving skips the save.
        if (values_changed)
        {
            game.contextControls("SAVING", " ", " ");
            game.AV_settings.Save("", "game_settings");
            game.updateSettings();
        }

        game.addToTerminateList(Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), clearModes: true);
        return false;
    }

    /// <summary>
    /// Redraws the whole menu from the current selection and edit state; every input handler calls
    /// it after changing either.
    /// </summary>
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
            "AUDIO/VIDEO SETTINGS",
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

        game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0f, 0, 65535, 0, 0f);
        game.display.baseImage("menu_arrow_green", -640, 145, -2, 0f, 0, 65535, 0, 0f);

        // The list scrolls so that the selected item is always on the top row at y 145, and rows
        // follow 50 pixels apart. For example, index 20 draws items 20, 21 and 22 at y 145, 195
        // and 245, then stops at count.
        int index2 = index;
        int y = 145;

        // Run on every redraw, so moving onto or adjusting a camera row refreshes the camera.
        checkForCamera();

        for (int i = 0; i < 10; i++)
        {

            

            if (items[index2].display_string == "REVERT TO DEFAULTS")
            {
                if (index2 == index)
                {
                    if (!isEditing)
                    {
                        game.drawItem(isEditing,y, items[index2].display_string, "A/V DEFAULTS", " ");
                    }
                    else
                    {
                        game.drawItem(isEditing, y, items[index2].display_string, "CONFIRM", " ");
                    }
                }
                else
                {
                    game.drawItem(isEditing, y, items[index2].display_string, " ", " ");
                }
            }
            else
            {
                game.drawItem(isEditing, y, items[index2].display_string, items[index2]._getValue().ToString(), items[index2].value_type);
            }

            y += 50;
            index2++;
            if (index2 == count)
            {
                break;
            }
        }

        // Shows one arrow at the top row and parks the other at x -640: yellow when browsing,
        // green when editing.
        if (!isEditing)
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");

            game.display.update_image("menu_arrow_yellow", 60, 145, 0);
            game.display.update_image("menu_arrow_green", -640, 145, 0);
        }
        else
        {
            game.contextControls("SAVE", "CHANGE SETTING", "SAVE");

            game.display.update_image("menu_arrow_yellow", -640, 145, 0);
            game.display.update_image("menu_arrow_green", 50, 145, 0);
        }

    }
}
