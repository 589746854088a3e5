/*
 * Lists every switch that does not currently read INACTIVE, so switches stuck closed can be
 * spotted. It redraws whenever any switch changes. Start or menu cycles through five exclusion
 * filters, and each filter hides switches by name and by switch-number range. Back cancels pending
 * delays and returns to menuSystem.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Diagnostics;
using System.Diagnostics;
using UnityEngine.PlayerLoop;
using uPromePinball;
using VPPAPI;
using HSDMDAPI;
using static UnityEngine.EventSystems.EventTrigger;

public class menuStuckswitchTest : Mode
{
    public pinballController game;
    public string backgroundimage;
    public int index;
    public double default_timer_delay;
    public double timer_delay;

    /// <summary>
    /// Index into filterText, kept between 0 and 4 by sw_startButton_active; 0 (NONE) is the
    /// starting filter.
    /// </summary>
    private int filterWhich;
    private List<string> filterText = new List<string> { "NONE", "OPTOS", "TROUGH", "CABINET", "NON-OPTOS" };
    private bool firstDraw = true;
    public menuStuckswitchTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuStuckswitchTest", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;

    }
    public override void mode_started()
    {
        index = 0;
        Game.display.videoBase("menu_BG", -1);
        this.update_display();
    }

    public bool sw_startButton_active()
    {
        audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
        // Cycles 0→1→2→3→4→0.
        this.filterWhich++;
        if (this.filterWhich > 4)
        {
            this.filterWhich = 0;
        }
        this.update_display();
        return false;
    }

    public bool sw_menuButton_active()
    {
        this.sw_startButton_active();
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
        // Pending delays are cancelled before the mode is terminated, so none of them runs after
        // the menu has closed.
        delaySystem.cancel_all_delays();
        game.addToTerminateList(this.Name, this);
        game.add_mode(new menuSystem(game,"menu_base"), true);
        return false;
    }

    /// <summary>
    /// Every switch event triggers a full redraw, so the list follows live switch states.
    /// </summary>
    public void sw_any(int sw, string name, int state)
    {
        this.update_display();
    }

    public void update_display()
    {
        if (firstDraw == false)
        {
            game.display.empty_base_trashes();
        }
        else
        {
            firstDraw = false;
        }
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "STUCK SWITCH TEST", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("sort_byAS", game.TCMoffwhite, -20, 0, 4, "EXCLUDE:", 1125, 50, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("sort_byBS", game.TCMoffwhite, -20, 0, 4, this.filterText[this.filterWhich], 1125, 90, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        int column1 = 50;
        int nexTop = 145;
        int textindex = 0;
        for (int i = 0, end = pinAPI.getSwitchCount(); i < end; i++)
        {
            // Rows are 50 apart from y 145, so a column holds 10 entries (145 to 595). Columns sit
            // at x 50 and 700; a third would be at 1350, past 1200, so the loop stops after 20
            // shown switches.
            if (nexTop > 595)
            {
                column1 += 650;
                nexTop = 145;
                if (column1 > 1200)
                {
                    break;
                }
            }
            // Get the name of the switch
            var status = SwitchConfig.getState((byte)i);
            string display_name = status.Item1;
            string value = status.Item2;

            int switch_number = SwitchConfig.getSwitchNumber(display_name);

            // Names containing no_switch are skipped, as are names containing the lower-cased
            // filter text, for example "trough" when filterWhich is 2. With filter 0 this hides
            // names containing "none".
            if (!display_name.Contains("no_switch") && !display_name.Contains(this.filterText[this.filterWhich].ToLower()))
            {

            // Get "friendly" name shown to players
            string display_name_visible = (string)SwitchConfig.switch_visible_label[display_name];

            // Only draw options if applicable.


            // Non-opto Switch
            if (!(this.filterWhich == 1 && switch_number > 39 && switch_number < 56))
            {

                // Cabinet Switch
                if (!(this.filterWhich == 3 && switch_number > 79))
                {


                    // Only Opto switches
                    if (this.filterWhich != 4 || (switch_number >= 40 && switch_number <= 55))
                    {
                        // Only switches whose state text lacks INACTIVE are drawn, so an empty
                        // list means nothing is being held closed.
                        if (!value.Contains("INACTIVE"))
                            {
                                game.display.baseTextFlat((this.Name + "_switch_" + textindex), this.game.TCMoffwhite, -20, 0, 3, display_name_visible, column1, nexTop, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
                                game.display.baseTextFlat((this.Name + "_state_" + textindex), this.game.TCMoffwhite, -20, 0, 3, value.ToUpper(), column1 + 420, nexTop, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
                                // textindex counts only drawn rows, giving each row's name and
                                // state texts unique ids; empty_base_trashes removes them on the
                                // next redraw.
                                textindex++;
                                nexTop += 50;
                            }
                        }
                    }
                }
            }
        }

        game.contextControls("BACK TO MAIN MENU", "UNUSED", "CHANGE EXCLUSION");
    }
}
