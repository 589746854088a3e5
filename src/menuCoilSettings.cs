/*
 * Runs a menu mode for adjusting coil settings. On start it turns on 48V coil power, disables the
 * flippers and fills items with the game's coil setting objects, ending with a revert entry.
 * Flipper and volume buttons either move the selection or, while editing, step the selected value;
 * start and menu toggle editing, and back leaves editing or exits. Most handlers finish by calling
 * update_display, which redraws up to ten entries beginning at the selection. Exiting saves
 * changed values, reapplies settings to the coils and returns to the menuSystem mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class menuCoilSettings : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<setting_options> items;
    /// <summary>
    /// Position of the selected entry in items, kept between 0 and items.Count - 1 by the flipper
    /// handlers' wraparound.
    /// </summary>
    public int index;
    public List<int> visible_items;
    public bool isEditing;
    /// <summary>
    /// Set by any value step or a confirmed revert; sw_backButton_active saves only when it is
    /// true.
    /// </summary>
    public bool values_changed;
    private List<string> coilStrings;  //CASE SENSITIVE!!
    private int currentValue = -1;
    /// <summary>
    /// Lets update_display skip emptying the base trashes on its first call.
    /// </summary>
    private bool firstDraw = true;


    public menuCoilSettings(pinballController game, string backgroundimage = "menu_base") :
        base(game, 9999, "menuCoilSettings", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        items = new List<setting_options> { };
        visible_items = new List<int> { };
        index = 0;
        isEditing = false;
        values_changed = false;
        coilStrings = new List<string> { };
    }

    public override void mode_started()
    {
        // Clearing items and resetting index lets the revert path call mode_started again and
        // rebuild the list from the newly created coil_settings object.
        items.Clear();
        index = 0;
        // Coil power stays on for the whole menu; sw_backButton_active turns it off again only
        // when no game has started.
        pinAPI.enable_48Vcoil();
        pinAPI.disable_flippers();

        //add coil settings
        items.Add(game.coil_settings.leftflipperhigh);
        coilStrings.Add("leftflipperhigh");
        items.Add(game.coil_settings.rightflipperhigh);
        coilStrings.Add("rightflipperhigh");

        items.Add(game.coil_settings.upperflipper_left_high);        
        coilStrings.Add("upperflipper_left");
        items.Add(game.coil_settings.upperflipper_right_high);
        coilStrings.Add("upperflipper_right");
        items.Add(game.coil_settings.leftsling);
        coilStrings.Add("left_sling_coil");
        items.Add(game.coil_settings.rightsling);
        coilStrings.Add("right_sling_coil");
        items.Add(game.coil_settings.trough);
        coilStrings.Add("trough");
        items.Add(game.coil_settings.autofire);
        coilStrings.Add("autofire");
        items.Add(game.coil_settings.launchLowest);        
        coilStrings.Add("autofire");
        items.Add(game.coil_settings.launchHighest);        
        coilStrings.Add("autofire");
        items.Add(game.coil_settings.right_stop_post);
        coilStrings.Add("right_stop_post");
        items.Add(game.coil_settings.diverter);
        coilStrings.Add("diverter");
        items.Add(game.coil_settings.upper_PF_VUK);
        coilStrings.Add("upper_PF_VUK");
        items.Add(game.coil_settings.rear_door_scoop);
        coilStrings.Add("rear_door_scoop");
        items.Add(game.coil_settings.magnet);
        coilStrings.Add("magnet");

        items.Add(game.coil_settings.magnetCatchDuty);
        coilStrings.Add("magnet");
        items.Add(game.coil_settings.magnetHoldDuty);       // have to include the PWM value coils for each corresponding on/off coil setting
        coilStrings.Add("magnet");

        items.Add(game.coil_settings.left_middle_scoop);
        coilStrings.Add("left_middle_scoop");
        items.Add(game.coil_settings.left_middle_scoop_high);
        coilStrings.Add("left_middle_scoop");
        items.Add(game.coil_settings.drop_knock_down);
        coilStrings.Add("drop_knock_down");
        items.Add(game.coil_settings.drop_reset_up);
        coilStrings.Add("drop_reset_up");
        items.Add(game.coil_settings.meat_grinder_divert);
        coilStrings.Add("meat_grinder_divert");
        items.Add(game.coil_settings.left_front_scoop);
        coilStrings.Add("left_front_scoop");

        items.Add(game.coil_settings.knockerSoft);
        coilStrings.Add("knocker");
        items.Add(game.coil_settings.knocker);
        coilStrings.Add("knocker");
        items.Add(game.coil_settings.shaker);
        coilStrings.Add("shaker");

        
        //revert to default settings:
        items.Add(resetSettings);


        //set the background image
        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    /// <summary>
    /// The first press enters editing; a second press leaves it, and if the selected entry is the
    /// revert entry it also performs the revert.
    /// </summary>
    public bool sw_startButton_active()
    {
        if (!isEditing)
        {
            isEditing = true;
            audioHelper.playSFX("selectForward");
        }
        else
        {
            audioHelper.playSFX("selectBack");
            // The revert entry is recognised by its display text rather than its position.
            // Confirming it builds a fresh Coil_Settings from the json file name, saves it,
            // applies it to the coils and restarts the mode.
            if (items[index].display_string == "REVERT TO DEFAULTS")
            {
                //reset settings file and info and reload it all
                
                game.coil_settings = new Coil_Settings("_machine_coil_settings.json");
                game.coil_settings.Save();
                coilControl.apply_settings(game);
                audioHelper.playSFX("cash_register");
                mode_started();
                values_changed = true;
            }

            // Cleared after a revert as well, so a confirmed revert leaves the menu browsing from
            // the first entry.
            isEditing = false;
        }
        update_display();
        return false;
    }
    public bool sw_menuButton_active()
    {
        //same as start
        sw_startButton_active();
        return false;
    }

    public bool sw_volumeUp_active()
    {
        //same as rightFlip
        sw_rightFlipper_active();
        return false;
    }
    public bool sw_volumeDown_active()
    {
        //same as leftFlip
        sw_leftFlipper_active();
        return false;
    }

    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft");
        if (isEditing)
        {
            values_changed = true;
            items[index].dec(true);
            update_display();
            return false; //don't change index
        }
        // Wraps around: with the 27 entries added in mode_started, index 0 moves to 26.
        index--;
        if (index < 0)
        {
            index = items.Count - 1;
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
            items[index].inc(true);
            update_display();
            return false; //don't change index
        }
        // Wraps the other way, so index 26 of 27 moves back to 0.
        index++;
        if (index >= items.Count)
        {
            index = 0;
        }
        update_display();
        return false;
    }

    public bool sw_launchbutton_active()
    {
        // Acts as back only while bbqMode.skillShotActive is false. Unlike the other handlers, it
        // returns true.
        if (!game.bbqMode.skillShotActive)
        {
            sw_backButton_active();
        }
        return true;
    }


    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack");

        // While editing, back only leaves editing, so a second press is needed to exit the menu.
        if (isEditing)
        {
            isEditing = false;
            update_display();
            return false;
        }

        // Saving happens only after a change, but apply_settings runs on every exit, so the coils
        // reflect the values currently held in coil_settings.
        if (values_changed)
        {
            game.contextControls("SAVING", " ", " ");
            game.coil_settings.Save();
            game.updateSettings();
        }
        coilControl.apply_settings(game);
        if (!game.gameStarted)
        {
            pinAPI.disable_48Vcoil();
        }

        // This mode is queued for termination before the main menu mode is added in its place.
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

        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "COIL SETTINGS", 640, 70, 0, 0, 1999, "center", "TCM_1",false,"appendText_DH_flat");


        int c;

        float get_img_offset;

        get_img_offset = 0f;
        //draw arrows

        game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
        game.display.baseImage("menu_arrow_green", -640, 145, -2);
        // Drawing starts at the selection, so the selected entry is always the top row at offset
        // 145, level with the arrow. Each later row is 50 lower. For example, with index 24 of 27,
        // entries 24, 25 and 26 are drawn at 145, 195 and 245, and the loop stops when i reaches
        // items.Count, without wrapping.
        var i = index;
        get_img_offset = 145;
        for (c = 0; c < 10; c++)//10 per screen
        {
            string display_string = items[i].display_string;
            if (display_string == "REVERT TO DEFAULTS")
            {
                // When the revert entry is highlighted, its value column shows "COIL DEFAULTS"
                // while browsing and "CONFIRM" while editing, prompting the second start press.
                if (i == index) //param 3&4
                {
                    if (!isEditing)
                    {
                        game.drawItem(isEditing, (int)get_img_offset, items[i].display_string, "COIL DEFAULTS", " ");
                    }
                    else
                    {
                        game.drawItem(isEditing, (int)get_img_offset, items[i].display_string, "CONFIRM", " ");
                    }
                }
                else
                {
                    game.drawItem(isEditing, (int)get_img_offset, items[i].display_string, " ", " ");
                }
            }
            else
            {
                game.drawItem(isEditing, (int)get_img_offset, items[i].display_string, items[i]._getValue().ToString(), items[i].value_type);

                // Row 0 is the selected entry, so currentValue holds that entry's value cast to
                // int.
                if (c==0) currentValue = (int)items[i]._getValue();

            }
            if (c==0) currentValue = (int)items[i]._getValue();
            get_img_offset += 50;
            i++;
            // did we run out?
            if (i == items.Count)
            {
                break;
            }
        }

        // The on-screen button labels switch between the browsing and editing controls.
        if (isEditing)
        {
            game.contextControls("BACK", "CHANGE VALUE", "ADJUST COIL");
        }
        else
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE COIL", "CHANGE VALUE");
        }

        // Both arrows are created at x -640; only the yellow one is moved to x 60 on the top row,
        // while the green one stays where it was created.
        game.display.update_image("menu_arrow_yellow", (int)60, 145);
        game.display.update_image("menu_arrow_green", (int)-640, 145);

    }
}
