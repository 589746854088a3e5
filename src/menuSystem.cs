/*
 * Top level of the service menu: a wrapping carousel of thirteen categories that opens the chosen
 * submenu or, from the top, returns to the game. mode_started disables servos, stops audio and
 * clears overlays. When no game is in progress it also turns on lighting, calls
 * pinAPI.disable_48Vcoil and sets ball search's coil-test flag. It then builds the categories,
 * disables flippers and ball search, and draws. game.menuCategoryIndex is shared with submenus so
 * that returning reopens on the category last chosen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.Networking;
using UnityEngine.EventSystems;  //required for clicking on stuff...
using UnityEngine.SceneManagement;
using Cinemachine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class menuSystem : Mode {

    public pinballController game;
    
    /// <summary>
    /// Set true at the end of mode_started and false when back leaves the menu.
    /// </summary>
    public bool modeStarted;

    /// <summary>
    /// List order is both display order and index order for category_index and
    /// game.menuCategoryIndex.
    /// </summary>
    public List<menuCategory> categories;

    public int category_index;
    public int item_index;
    /// <summary>
    /// Only ever set true in this class. While it is false, the navigation handlers and
    /// update_display do nothing.
    /// </summary>
    public bool topMenu;
    
    public string backgroundimage;

    public menuCategory cat_Standardsettings;
    public menuCategory cat_switchTest;
    public menuCategory cat_stuckswitchTest;
    public menuCategory cat_lightTest;
    public menuCategory cat_Machinesettings;
    public menuCategory cat_GameSettings;
    public menuCategory cat_Coilsettings;
    public menuCategory cat_Coiltest;
    public menuCategory cat_ServoSettings;
    public menuCategory cat_ServoTest;
    public menuCategory cat_Audiosettings;
    public menuCategory cat_pricing;
    public menuCategory cat_replay;
    public menuCategory cat_Utilities;
    public menuCategory cat_audits;
    public menuCategory cat_TopperTest;
    public menuCategory cat_MusicTest;
    public menuCategory cat_SwitchReports;
    public menuCategory cat_BurnInTest;

    public bool firstDraw = true;

    public menuSystem(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuSystemTop", "system") {

        this.game = game;

        modeStarted = false;

        this.backgroundimage = backgroundimage;
        // The menu starts out inactive and is set inactive again when back leaves it.
        modeActive = false;
    }

    public override void mode_started() {
        category_index = 0;
        item_index = 0;
        topMenu = true;
        game.menuActive = true;
        // Restores the category saved by sw_startButton_active before a submenu opened;
        // sw_backButton_active resets it to 0 when leaving the menu.
        category_index = game.menuCategoryIndex;
        game.display.changeGUIstate(0);

        //disable servos
        for (byte i = 0; i < 6; i++) {
            pinAPI.disableServo(i);
        }

        audioHelper.stopAllSFX();
        audioHelper.stopVoice();

        game.display.murderOverlays();


        // These lighting, coil, music and delay changes run only when no game is in progress.
        if (!game.gameStarted) {

            game.logicMode.apronGI(true);
            game.logicMode.backglass(true);
            game.logicMode.giBinaryControl(true);
            pinAPI.disable_48Vcoil();
            audioHelper.stopMusic(0f);
            delaySystem.cancel_all_delays();
            game.ballsearch.disableSearchDuringCoilTest = true;
        }

        // select_category matches on these exact title strings. A title changed here must also
        // change its case there, or start will terminate the menu without opening anything.
        this.categories = new List<menuCategory>() {
            (cat_switchTest = new menuCategory(game, "SWITCH TEST")),
            (cat_stuckswitchTest = new menuCategory(game, "STUCK SWITCH TEST")),
            (cat_lightTest = new menuCategory(game, "LIGHT TEST")),
            (cat_GameSettings = new menuCategory(game, "GAMEPLAY SETTINGS")),
            (cat_Standardsettings = new menuCategory(game, "AUDIO/VIDEO SETTINGS")),
            (cat_Coilsettings = new menuCategory(game, "COIL SETTINGS")),
            (cat_Coiltest = new menuCategory(game, "COIL TEST")),
            (cat_ServoTest = new menuCategory(game, "SERVO SETTINGS")),
            (cat_pricing = new menuCategory(game, "PRICING/REPLAY")),
            (cat_Utilities = new menuCategory(game, "UTILITIES")),
            (cat_audits = new menuCategory(game, "AUDITS")),
            (cat_SwitchReports = new menuCategory(game, "SWITCH REPORTS")),
            (cat_BurnInTest = new menuCategory(game, "BURN-IN TESTS"))
        };

        game.flippermode.disable_flippers();
        game.ballsearch.disableSearch();
        modeStarted = true;
        // Reapplied after the list is built so the carousel opens on the saved category.
        category_index = game.menuCategoryIndex;
        item_index = 0;

        game.coindropmode.clearInfoSplashes();
        game.ignoreExcessSwitches = false;
        game.coindropmode.startLightOff();
        Warden.set_launch_light(false);

        game.callEvent("menusystem_started", 0);

        audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
        Game.display.videoBase("menu_BG", -1);
        update_display();
    }

    /// <summary>
    /// Aliases start but returns true, unlike the other navigation handlers.
    /// </summary>
    public bool sw_menuButton_active() {
        sw_startButton_active();
        return true;
    }

    public bool sw_launchbutton_active() {
        if (!game.bbqMode.skillShotActive) {
            sw_backButton_active();
        }
        return true;			
    }

    /// <summary>
    /// Acts only from the top menu. It restores lighting, the coin light and ball search, resets
    /// the saved category to 0, raises menusystem_ended and queues this mode for termination.
    /// </summary>
    public bool sw_backButton_active() {
        audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f, 1.0f);
        if (topMenu) {
            
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) {
                // On Linux runs the sync command, which flushes pending filesystem writes before
                // play resumes.
                game.Bash("sync");
            }
            
            game.logicMode.apronGI(true);
            game.logicMode.backglass(true);
            game.logicMode.giBinaryControl(true);
            game.coindropmode.startLightUpdate();
            game.ballsearch.disableSearchDuringCoilTest = false;
            modeStarted = false;
            game.menuCategoryIndex = 0;
            game.ignoreExcessSwitches = true;
            game.coindropmode.enable_coin_display();

            game.callEvent("menusystem_ended", 0);

            modeActive = false;
            game.addToTerminateList(Name, this);
        }
        return false;
    }

    public bool sw_startButton_active() {
        audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
        if (topMenu) {
            // Saving the index first lets the new menuSystem created when the submenu exits reopen
            // on this category.
            game.menuCategoryIndex = category_index;
            select_category();
        }
        return false;
    }

    /// <summary>
    /// Adds the submenu for the current title, then queues this mode for termination. The submenu
    /// must add a new menuSystem when it exits, as the switch test and switch report screens do.
    /// </summary>
    public void select_category() {
        switch (categories[category_index].title) {
          
            case "AUDIO/VIDEO SETTINGS":
                game.add_mode(new menuAVsettings(game, "menu_base"), true);
                break;
            case "LIGHT TEST":
                game.add_mode(new menuLightTest(game, "menu_base"), true);
                break;
            case "SWITCH TEST":
                game.add_mode(new menuSwitchTest(game, "menu_base"), true);
                break;
            case "STUCK SWITCH TEST":
                game.add_mode(new menuStuckswitchTest(game, "menu_base"), true);
                break;
            case "GAMEPLAY SETTINGS":
                game.add_mode(new menuGameSettings(game, "menu_base"), true);
                break;
            case "COIL SETTINGS":
                game.add_mode(new menuCoilSettings(game, "menu_base"), true);
                break;
            case "COIL TEST":
                game.add_mode(new menuCoilTest(game, "menu_base"), true);
                break;
            case "SERVO SETTINGS":
                game.add_mode(new menuServoTest(game, "menu_base"), true);
                break;
            case "PRICING/REPLAY":
                game.add_mode(new menuPricing(game, "menu_base"), true);
                break;
            case "UTILITIES":
                game.add_mode(new menuUtilities(game, "menu_base"), true);
                break;
            case "AUDITS":
                game.add_mode(new menuAudits(game, "menu_base"), true);
                break;
            case "SWITCH REPORTS":
                game.add_mode(new menuSwitchReports(game, "menu_base"), true);
                break;
            case "BURN-IN TESTS":
                game.add_mode(new menuBurnIn(game, "menu_base"), true);
                break;
        }
        game.addToTerminateList(Name, this);
    }

    /// <summary>
    /// Returns five indices centred on index and wrapping at both ends. With count 13: index 0
    /// gives 11, 12, 0, 1, 2; index 12 gives 10, 11, 12, 0, 1; index 6 gives 4 to 8. Distinct
    /// results need count of at least 5.
    /// </summary>
    public List<int> get_visible_items(int index, int count) {
        List<int> values = new List<int>();

        if (index == 0) {
            values.Add(count-2);
            values.Add(count-1);
            values.Add(0);
            values.Add(1);
            values.Add(2);
            return values;
        }

        if (index == 1) {
            values.Add(count-1);
            values.Add(0);
            values.Add(1);
            values.Add(2);
            values.Add(3);
            return values;
        }

        if (index == 2) {
            values.Add(0);
            values.Add(1);
            values.Add(2);
            values.Add(3);
            values.Add(4);
            return values;
        }

        if (index == count-1) {
            values.Add(count-3);
            values.Add(count-2);
            values.Add(count-1);
            values.Add(0);
            values.Add(1);
            return values;
        }

        if (index == count-2) {
            values.Add(count-4);
            values.Add(count-3);
            values.Add(count-2);
            values.Add(count-1);
            values.Add(0);
            return values;
        }

        for (int i = 0; i < 5; i++) {
            int num = index - 2 + i;
            values.Add(num);
        }
        return values;
    }

    public bool sw_volumeUp_active() {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active() {
        sw_leftFlipper_active();
        return false;
    }

    public bool sw_rightFlipper_active() {
        audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
        if (topMenu) {
            category_index++;
            // Wraps past the last category, so with 13 categories index 12 goes to 0.
            if (category_index > categories.Count() - 1) {
                category_index = 0;
            }
            update_display();
        }
        return false;
    }

    public bool sw_leftFlipper_active() {
        audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f, 1.0f);
        if (topMenu) {
            category_index--;
            // Wraps below zero, so index 0 goes to the last category (12 with 13 categories).
            if (category_index < 0) {
                category_index = categories.Count() - 1;
            }
            update_display();
        }
        return false;
    }

    public void update_display() {
        // Draws nothing outside the top menu.
        if (!topMenu) {
            return;
        }

        if (!firstDraw) {
            game.display.empty_base_trashes();
        } else {
            firstDraw = false;
        }

        //update

        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8.0f, categories[category_index].title, 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("menu_title0", game.TCMoffwhite, -20, 0, 8.0f, "GHOSTLIGHT GAMES CO", 640, 250, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        // The version is formatted with two decimals, for example 1.5 becomes "1.50".
        game.display.baseTextFlat("menu_title1", game.TCMoffwhite, -20, 0, 12.0f, "TCM VERSION " + game.currentVersion.ToString("0.00"), 640, 360, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("menu_title2", game.TCMoffwhite, -20, 0, 8.0f, "MENU SYSTEM", 640, 470, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        // The error notice is shown only while game.creditDotFlag is set.
        if (game.creditDotFlag) {
            game.display.baseTextFlat("menu_title_error", game.TCMoffwhite, -20, 0, 4.0f, "ERRORS LOGGED - SEE UTILITIES/READ ERROR LOG", 640, 560, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        }

        game.contextControls("BACK TO GAME", "CHANGE CATEGORY", "SELECT CATEGORY");

    }
}
