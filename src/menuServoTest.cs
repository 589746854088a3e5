/*
 * Provides an operator menu for tuning servo positions. The positions come from
 * game.servo_settings as a list of setting_options, with a reset entry at the end. selectState
 * switches the flippers between scrolling the list (0) and stepping the highlighted angle (1). In
 * state 1, start sends the chosen angle to the matching servo channel through pinAPI, or restores
 * defaults on the reset entry. Servo PWM is turned on when the menu starts without a running game
 * and off again on exit. Back from scrolling saves any changes and has the hook-lock and door
 * modes reread their servo settings before returning to menuSystem.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using uPromePinball;
using VPPAPI;


public class menuServoTest : Mode
{
    public pinballController game;
    public string backgroundimage;
    public List<string> servoOptionText;
    public int index;
    public bool values_changed;
    public List<setting_options> items;
    /// <summary>
    /// Starts at 0, the field default, so the menu always opens in scroll mode.
    /// </summary>
    private int selectState; //0 = Scroll Items, 1 = Change Angle
    public bool isEditing;
    bool firstDraw = true;
    public menuServoTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuservotest", "system")
    {
        this.game = game;
        this.backgroundimage = backgroundimage;
        this.items = new List<setting_options>();
        this.values_changed = false;


    }
    /// <summary>
    /// Clearing and refilling items on each start lets a revert, which replaces servo_settings,
    /// rebuild the list from the new object and reset the cursor to 0.
    /// </summary>
    public override void mode_started()
    {
        items.Clear();
        index = 0;

        items.Add(game.servo_settings.indexRelease);
        items.Add(game.servo_settings.indexBall1Load);
        items.Add(game.servo_settings.indexBall2Load);
        items.Add(game.servo_settings.indexBall3Load);
        items.Add(game.servo_settings.indexBallPassThrough);
        items.Add(game.servo_settings.doorOpen);
        items.Add(game.servo_settings.doorClosed);
        items.Add(game.servo_settings.grinderStopped);
        items.Add(game.servo_settings.grinderMoveMin);
        items.Add(game.servo_settings.leatherfaceMoveMinCW);
        items.Add(game.servo_settings.leatherfaceStopped);
        items.Add(game.servo_settings.leatherfaceMoveMinCCW);
        items.Add(game.servo_settings.freezerClosed);
        items.Add(game.servo_settings.freezerOpen);
        items.Add(resetSettings);
        Game.display.videoBase("menu_BG", -1);
        this.update_display();
        // PWM is enabled only outside a game, matching the disablePWM on exit, so servos in use
        // during play are left as they are.
        if (!game.gameStarted)
        {
            pinAPI.enablePWM();
        }
    }
    public void update_servo()
    {
        // The same option value is taken both as an int and as a byte; only the door channel
        // receives the byte form.
        int value = (int)items[index].value;
        byte bvalue = (byte)items[index].value;

        // Adjust servo angle. - Params are Servo ID 1-8, and angle.
        switch (index)
        {
            //Divertors
            case 0: //release
                pinAPI.setServo(4, value);
                break;
            case 1: //1loader
                pinAPI.setServo(4, value);
                break;
            case 2: //2loader
                pinAPI.setServo(4, value);
                break;
            case 3: //3loader
                pinAPI.setServo(4, value);
                break;
            case 4: //opening when multiball loaded
                pinAPI.setServo(4, value);
                break;

            //Door
            case 5://Open servo
                pinAPI.setServo(6, bvalue);
                break;
            case 6://Closed servo
                pinAPI.setServo(6, bvalue);
                break;

            //Grinder PSU
            case 7:
                //Don't move, just toggle
                pinAPI.setServo(5, value);
                break;
            case 8:
                pinAPI.setServo(5, value);
                break;

            //Leatherface
            case 9:
                pinAPI.setServo(3, value);
                break;
            case 10:
                pinAPI.setServo(3, value);
                break;
            case 11:
                pinAPI.setServo(3, value);
                break;

            //Freezer
            case 12://on
                pinAPI.setServo(2, value);
                break;
            case 13://off
                pinAPI.setServo(2, value);
                break;
        }
        return;
    }

    public bool sw_volumeUp_active()
    {
        this.sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active()
    {
        this.sw_leftFlipper_active();
        return false;
    }
    public bool sw_leftFlipper_active()
    {
        audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f, 1.0f);
        switch (selectState)
        {
            // Scrolling wraps at both ends; with 15 items, left from 0 goes to 14 and right from
            // 14 goes to 0.
            case 0:
                //Scroll from the list of items and set their values
                index--;
                if (index < 0)
                {
                    index = items.Count - 1;
                }
                break;

            // Adjusting only changes the stored value. The servo does not move until start is
            // pressed.
            case 1:
                //decrease angle value
                items[index].dec(true);
                values_changed = true;
                break;
            default:
                break;
        }
        update_display();
        return false; ;
    }

    public bool sw_rightFlipper_active()
    {
        audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
        switch (selectState)
        {
            case 0:
                //Scroll from the list of items and set their values
                index++;
                if (index >= items.Count)
                {
                    index = 0;
                }
                break;

            case 1:
                //increase angle value
                items[index].inc(true);
                values_changed = true;
                break;
            default:
                break;
        }
        update_display();
        return false; ;
    }
    public bool sw_menuButton_active()
    {
        return sw_startButton_active();
    }
    public bool sw_startButton_active()
    {

        audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
        //Make adjustments
        switch (selectState)
        {
            case 0:
                // Select the item to edit
                selectState = 1;
                update_display();
                break;

            // In state 1 start does not leave edit mode, so each press sends the current angle
            // again, which lets the operator step and test repeatedly.
            case 1:
                // If we're on the reset menu item, set the values to resets. Otherwise move the servo to the selected value.
                if (this.items[index].display_string == "REVERT TO DEFAULTS")
                {
                    this.game.servo_settings = new Servo_Settings("_machine_servos.json");
                    // After a revert, mode_started resets index to 0 and redraws while selectState
                    // stays 1, so the first entry is then in adjust mode.
                    mode_started();
                    audioHelper.playSFX("cash_register", -1, false, 1.0f, 0.5f, 1.0f);
                    values_changed = true;

                }
                else
                {
                    this.update_servo();
                }
                break;
        }

        return false;
    }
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
        switch (selectState)
        {
            case 0:

                if (values_changed)
                {
                    //We added this because saving takes a bit longer than we think.
                    game.contextControls("SAVING", " ", " ");

                    // After saving, the hook-lock and door modes are asked to read their positions
                    // again, besides the general updateSettings.
                    game.servo_settings.Save("", "game_settings");
                    game.updateSettings();
                    game.hookLockMode.getLockPositions();
                    game.doorMode.getDoorServoSettings();
                }
                // Mirrors the enablePWM in mode_started: PWM is switched off only when no game is
                // running.
                if (!game.gameStarted)
                {
                    pinAPI.disablePWM();
                }
                game.addToTerminateList(Name, this);
                game.add_mode(new menuSystem(game, "menu_base"), true);
                break;
            // Leaving adjust mode also calls disableServo on channels 5 and 3, the ones driven by
            // entries 7 to 11.
            case 1:
                selectState = 0;
                pinAPI.disableServo(5);
                pinAPI.disableServo(3);
                update_display();
                break;
        }
        return false; ;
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
        //Menu Top Text
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "SERVO SETTINGS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0);
        game.display.baseImage("menu_arrow_green", -640, 145, -2, 0);

        int cur_index = this.index;
        int x_pos = 145;
        // Same paging as the pricing menu: up to 10 rows from the cursor, 50 apart from y 145,
        // stopping at the end of the list.
        for (int i = 0; i <= 9; i++)
        {
            string each_string = this.items[cur_index].display_string;

            if (each_string == "REVERT TO DEFAULTS")
            {
                if (cur_index == this.index)
                {
                    if (this.selectState == 0)
                    {
                        game.drawItem(isEditing, x_pos, this.items[cur_index].display_string, "SERVO DEFAULTS", " ");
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
                // For value rows the highlight follows selectState == 1, and values are shown with
                // plain ToString, with no number formatting.
                game.drawItem(selectState == 1, x_pos, this.items[cur_index].display_string, items[cur_index]._getValue().ToString(), items[cur_index].value_type);
            }
            x_pos += 50;

            // If we reached the end.
            cur_index += 1;
            if (cur_index == this.items.Count)
                break;
        }

        //Navigate the menu
        if (selectState == 0)
        {
            game.contextControls("BACK TO MAIN MENU", "CHOOSE SERVO", "ADJUST SERVO");
            game.display.update_image("menu_arrow_yellow", 65- 5, 145, 0);
            game.display.update_image("menu_arrow_green", -640, 145, 0);
        }
        //Edit values
        else
        {
            game.contextControls("SAVE", "ADJUST SERVO", "TEST ANGLE");
            game.display.update_image("menu_arrow_yellow", -640, 145, 0);
            game.display.update_image("menu_arrow_green", 50, 145, 0);
        }
    }
}
