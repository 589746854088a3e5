/*
 * Presents an operator menu for pricing and replay options, built as a list of setting_options
 * taken from game.machine_pricing with a reset entry at the end. The flippers or volume buttons
 * move the highlighted row, or in edit mode step that row's value. Start or menu toggles edit
 * mode, and on the reset row the second press confirms restoring defaults. Every change sets
 * values_changed, and the back button writes and reapplies the settings only when that flag is
 * set, then hands control back to a new menuSystem.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Diagnostics;
using UnityEngine.PlayerLoop;
using uPromePinball;
using VPPAPI;
using static UnityEngine.EventSystems.EventTrigger;

public class menuPricing : Mode
{
    public pinballController game;
    public List<setting_options> items;
    /// <summary>
    /// Position of the highlighted entry in items; update_display always draws it on the top row,
    /// at y 145, level with the arrows.
    /// </summary>
    public int index;
    public bool isEditing;
    public bool values_changed;
    public string backgroundimage;
    /// <summary>
    /// Lets the first update_display skip clearing, since nothing has been drawn yet.
    /// </summary>
    bool firstDraw = true;

    public menuPricing(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuPricing", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;

        this.items = new List<setting_options>();
        this.index = 0;

        this.isEditing = false;
        this.values_changed = false;
    }

    public override void mode_started()
    {
        // The list is rebuilt on every start, including after a revert, so items refer to the
        // options of whatever machine_pricing object is current and the cursor returns to the top.
        items.Clear();
        index = 0;

        this.items.Add(game.machine_pricing.free_play);
        this.items.Add(game.machine_pricing.credit_type);
        this.items.Add(game.machine_pricing.coins_per_credit);
        this.items.Add(game.machine_pricing.pulses_per_coin);
        this.items.Add(game.machine_pricing.pulses_per_credit);
        this.items.Add(game.machine_pricing.bonus_highscore);
        this.items.Add(game.machine_pricing.match_boost);
        this.items.Add(game.machine_pricing.extra_balls_enabled);
        this.items.Add(game.machine_pricing.replay_award);
        this.items.Add(game.machine_pricing.replay_score);
        this.items.Add(game.machine_pricing.replay_type);
        this.items.Add(game.machine_pricing.replay_losing_streak_threshold);
        this.items.Add(game.machine_pricing.replay_minimum_score);
        this.items.Add(game.machine_pricing.replay_maximum_score);
        this.items.Add(game.machine_pricing.replay_backdown_amount);
        this.items.Add(game.machine_pricing.replay_increase_amount);
        this.items.Add(resetSettings);

        Game.display.videoBase("menu_BG", -1);
        this.update_display();
    }

    /// <summary>
    /// The first press enters edit mode. The second press leaves it, and on the REVERT TO DEFAULTS
    /// row that second press is the confirmation, so a single press never resets anything.
    /// </summary>
    public bool sw_startButton_active()
    {
        if (!this.isEditing)
        {
            audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
            this.isEditing = true;
        }
        else if (this.isEditing)
        {
            audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f, 1.0f);
            if (items[index].display_string == "REVERT TO DEFAULTS")
            {
                // Replaces the whole settings object from the JSON file, then calls mode_started
                // so items points at the new options; otherwise the menu would keep showing and
                // editing the old ones.
                this.game.machine_pricing = new price_replay_Settings("_machine_pricing.json");
                mode_started();
                audioHelper.playSFX("cash_register", -1, false, 1.0f, 0.5f, 1.0f);
                // Marking the menu dirty makes the next back press save the restored defaults.
                values_changed = true;
            }
            this.isEditing = false;
        }
        this.update_display();
        return false; ;
    }

    public bool sw_menuButton_active()
    {
        this.sw_startButton_active();
        return false; ;
    }

    /// <summary>
    /// The volume buttons mirror the flippers, so either pair can drive the menu.
    /// </summary>
    public bool sw_volumeUp_active()
    {
        this.sw_rightFlipper_active();
        return false; ;
    }

    public bool sw_volumeDown_active()
    {
        this.sw_leftFlipper_active();
        return false; ;
    }

    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f, 1.0f);
        // In edit mode a flipper changes the value and marks the menu dirty. Otherwise it moves
        // the cursor, which stops at 0 here and at the last item on the right, with no
        // wrap-around.
        if (this.isEditing)
        {
            values_changed = true;
            this.items[index].dec(true);
            this.update_display();
            return false;
        }
        else
        {
            if (index > 0)
            {
                index--;
            }
            this.update_display();
        }
        return false; ;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
        if (this.isEditing)
        {
            values_changed = true;
            this.items[index].inc(true);
            this.update_display();
            return false;
        }
        else
        {
            if (index < items.Count - 1)
            {
                index++;
            }
            this.update_display();
        }
        return false; ;
    }

    //This prevents back button from being an option while the game is running but still lets it work when test mode is entered from gameplay.
    public bool sw_launchbutton_active()
    {
        if (!game.bbqMode.skillShotActive)
        {
            this.sw_backButton_active();
        }
        return true;
    }
    public bool sw_backButton_active()
    {
        audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f, 1.0f);
        // Back from edit mode only leaves edit mode; the changed value stays in memory and is
        // saved on a later back press from navigation.
        if (this.isEditing)
        {
            this.isEditing = false;
            this.update_display();
            return false;
        }
        else
        {
            // When nothing changed, no save happens and the menu just exits.
            if (values_changed)
            {
                //We added this because saving takes a bit longer than we think.
                game.contextControls("SAVING", " ", " ");

                this.game.machine_pricing.Save("", "game_settings");
                this.game.updateSettings();
            }
            // This mode is queued for termination and a fresh main menu is added in its place.
            game.addToTerminateList(this.Name, this);
            game.add_mode(new menuSystem(game, "menu_base"), true);
        }
        return false; ;
    }

    public void update_display()
    {
        if (firstDraw == false)
        {
            // Clears the base items drawn by the previous call before everything is drawn again.
            game.display.empty_base_trashes();
        }
        else
        {
            firstDraw = false;
        }
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "PRICING/REPLAY", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0);
        game.display.baseImage("menu_arrow_green", -640, 145, -2, 0);

        // Up to 10 rows are drawn, 50 apart, starting at the cursor, and drawing stops at the end
        // of the list. For example, with 17 items and index 12, items 12 to 16 fill five rows.
        int cur_index = this.index;
        int x_pos = 145;
        for (int i = 0; i < 10; i++)
        {
            string each_string = this.items[cur_index].display_string;

            if (each_string == "REVERT TO DEFAULTS")
            {
                // Only the highlighted reset row shows a label, PRICING DEFAULTS before the first
                // press and CONFIRM while a second press is awaited.
                if (cur_index == this.index)
                {
                    if (this.isEditing == false)
                    {
                        game.drawItem(isEditing, x_pos, this.items[cur_index].display_string, "PRICING DEFAULTS", " ");
                    }
                    else
                    {
                        game.drawItem(isEditing, x_pos, this.items[cur_index].display_string, "CONFIRM", " ");
                    }
                }
                else
                {
                    game.drawItem(isEditing, x_pos, this.items[cur_index].display_string, " ", " ");
                }
            }
            else
            {
                // The value is read as dynamic because options return different types. Options
                // with increments above 0 use "N0", which adds group separators and drops
                // decimals, so 2500000 shows as "2,500,000" under an en-US culture; other options
                // use plain ToString.
                dynamic valueGet = items[cur_index]._getValue();
                string valueItem = "";

                if (items[cur_index].increments > 0)
                {
                    valueItem = valueGet.ToString("N0");
                }
                else
                {
                    valueItem = valueGet.ToString();
                }
                game.drawItem(isEditing, x_pos, this.items[cur_index].display_string, valueItem, items[cur_index].value_type);
            }

            x_pos += 50;

            // If we reached the end.
            cur_index += 1;
            if (cur_index == this.items.Count)
                break;
        }

        //Navigate the menu
        if (isEditing == false)
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");
            game.display.update_image("menu_arrow_yellow", 65- 5, 145, 0);
            game.display.update_image("menu_arrow_green", -640, 145, 0);
        }
        //Edit values
        else
        {
            game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
            game.display.update_image("menu_arrow_yellow", -640, 145, 0);
            game.display.update_image("menu_arrow_green", 50, 145, 0);
        }
    }
}
