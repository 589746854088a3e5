/*
 * Shows a scrollable, sortable table of per-switch statistics in the service menu. mode_started
 * reads the switch count, resets the scroll position and sort order, builds a sorted copy of
 * SwitchConfig.switchData and draws it. The start or menu button steps through nine sort orders,
 * re-sorting and redrawing each time. The flippers or volume buttons move the first visible row.
 * Back, or launch when no skill shot is active, queues this mode for termination and adds a fresh
 * menuSystem.
 */
using System;
using System.Collections.Generic;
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
using System.Text;


public class menuSwitchReports : Mode {

    public pinballController game;
    public string backgroundimage;

    /// <summary>
    /// Static, so every instance shares one sorted copy. sortLocalCopy replaces it with a new list
    /// before sorting, so SwitchConfig.switchData itself is never reordered.
    /// </summary>
    static List<switch_log_structure> sortedSwitchData = new List<switch_log_structure>();

    /// <summary>
    /// Captured once in mode_started and used by update_display to stop drawing rows at the end of
    /// the list.
    /// </summary>
    int switchCount;
    /// <summary>
    /// Position in sortedSwitchData of the top visible row; it is not a switch number once a
    /// non-index sort is chosen.
    /// </summary>
    int index;
    /// <summary>
    /// Ranges 0 to 8 and picks both the comparator in sortLocalCopy and the label in
    /// update_display, so the two switch statements must keep the same case numbers.
    /// </summary>
    int sortType;

    /// <summary>
    /// Lets the first update_display skip empty_base_trashes, since nothing has been drawn yet.
    /// </summary>
    bool firstDraw = true;


    public menuSwitchReports(pinballController game, string backgroundimage = "menu_base") : base (game,9999, "menuAudits", "system") {

        this.game = game;
        this.backgroundimage = backgroundimage;

        // Starts the menu_BG video at construction, so it is already running when mode_started
        // draws the text over it.
        Game.display.videoBase("menu_BG", -1);
    }

    /// <summary>
    /// Runs on every entry, so re-entering always shows the top of the table in switch-index order.
    /// sortLocalCopy must run before update_display, because drawing reads sortedSwitchData.
    /// </summary>
    public override void mode_started() {
        switchCount = SwitchConfig.switchData.Count;
        index = 0;
        sortType = 0;
        sortLocalCopy();
        update_display();
    }



    /// <summary>
    /// Acts as back only when no skill shot is active; either way it returns true, unlike the other
    /// handlers here.
    /// </summary>
    public bool sw_launchbutton_active() {
        if (!game.bbqMode.skillShotActive) {
            sw_backButton_active();
        }
        return true;			
    }

    /// <summary>
    /// Leaving opens a new menuSystem, whose mode_started restores game.menuCategoryIndex. That
    /// value was saved when this report was chosen, so the main menu reopens on SWITCH REPORTS.
    /// </summary>
    public bool sw_backButton_active() {
        audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f, 1.0f);
        game.addToTerminateList(Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), true);
        return false;
    }

    /// <summary>
    /// Aliases start, so the menu button also cycles the sort.
    /// </summary>
    public bool sw_menuButton_active() {
        sw_startButton_active();
        return false;
    }

    public bool sw_startButton_active() {
        audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
        // Wraps after the last order, for example 8 becomes 9 and is reset to 0 (SWITCH INDEX).
        // The list is then re-sorted and redrawn.
        sortType++;
        if (sortType > 8) {
            sortType = 0;
        }
        sortLocalCopy();
        update_display();
        return false;
    }

    /// <summary>
    /// Volume buttons reuse the flipper scrolling, with up moving the view down the list like the
    /// right flipper.
    /// </summary>
    public bool sw_volumeUp_active() {
        sw_rightFlipper_active();
        return false;
    }

    public bool sw_volumeDown_active() {
        sw_leftFlipper_active();
        return false;
    }

    public bool sw_leftFlipper_active() {
        audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f, 1.0f);
        // The view stops at the first row instead of wrapping.
        if (index > 0) { 
            index -= 1;
        }
        update_display();
        return false;
    }

    public bool sw_rightFlipper_active() {
        audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
        // The top row is capped at 54. At index 54 the view shows rows 54 to 68 if the list is
        // that long, otherwise rows up to the last one.
        if (index < 54) {
            index += 1;
        }
        update_display();
        return false;
    }

    public void update_display() {
        // Later redraws clear the previous base items first, so old row text is not left under the
        // new rows.
        if (!firstDraw) {
            game.display.empty_base_trashes();
        } else {
            firstDraw = false;
        }

        //update
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8.0f, "SWITCH REPORTS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        // LOW and DELTA - match ascending sorts, and HIGH and DELTA + match descending sorts in
        // sortLocalCopy.
        string sorting = "";
        switch (sortType) {
            case 0:
                sorting = "SWITCH INDEX";
                break;
            case 1:
                sorting = "RISING LOW";
                break;
            case 2:
                sorting = "RISING HIGH";
                break;
            case 3:
                sorting = "FALLING LOW";
                break;
            case 4:
                sorting = "FALLING HIGH";
                break;
            case 5:
                sorting = "AVERAGE LOW";
                break;
            case 6:
                sorting = "AVERAGE HIGH";
                break;
            case 7:
                sorting = "DELTA -";
                break;
            case 8:
                sorting = "DELTA +";
                break;
        }

        game.display.baseTextFlat("sort_byA", game.TCMoffwhite, -20, 0, 3.0f, "SORT BY:", 1125, 55, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("sort_byB", game.TCMoffwhite, -20, 0, 3.0f, sorting, 1125, 85, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        //headers
        game.display.baseTextFlat("sw#", game.TCMoffwhite, -5, 0, 2, "#", 50, 145, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("swName", game.TCMoffwhite, -5, 0, 2, "SWITCH NAME", 100, 145, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("swRising", game.TCMoffwhite, -5, 0, 2, "RISING", 600, 145, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("swFalling", game.TCMoffwhite, -5, 0, 2, "FALLING", 750, 145, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("swDelta", game.TCMoffwhite, -5, 0, 2, "EDGE DELTA", 900, 145, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("swAverage", game.TCMoffwhite, -5, 0, 2, "AVERAGE/GAME", 1050, 145, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("swLast", game.TCMoffwhite, -5, 0, 2, "LAST GAME", 1200, 145, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

        //show all values in list
        int theIndex = index; //starting point
        // Rows are 30 pixels apart starting at 180, so a full page of 15 rows ends at y 600 (180 +
        // 14 × 30).
        int theY = 180; //where to paste up
        for (int i = 0;i<15;i++) {

            drawSwitchReportLine(theY, theIndex);
            theY += 30;

            theIndex ++;            
            // Stops early at the end of the list. For example, with 60 switches and index 50, only
            // rows 50 to 59 are drawn.
            if (theIndex == switchCount) {
                break;
            }
        }
        game.contextControls("BACK TO MAIN MENU", "SCROLL", "CHANGE SORTING");
    }

    /// <summary>
    /// Draws one table row of seven cells for the entry at theIndex in the sorted list, placed at
    /// yPos under the matching header columns.
    /// </summary>
    public void drawSwitchReportLine(int yPos, int theIndex) {

        StringBuilder sb = new StringBuilder();
        sb.Append("name_");
        // The element key combines the row's y position and list index, for example "name_210 4".
        // The 0_ to 6_ prefixes below then give each of the seven cells a distinct name.
        sb.Append(yPos.ToString() + " " + theIndex);

        game.display.baseTextFlat("0_" + sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].switchIndex.ToString(), 50, yPos, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
        // The name column looks up the visible label by the entry's switchName in
        // SwitchConfig.switch_visible_label, rather than showing the raw name.
        game.display.baseTextFlat("1_"+sb.ToString(), game.TCMoffwhite, -5, 0, 3, (string)SwitchConfig.switch_visible_label[sortedSwitchData[theIndex].switchName], 100, yPos, 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");

        game.display.baseTextFlat("2_"+sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].risingEdges.ToString(), 600, yPos, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("3_" + sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].fallingEdges.ToString(), 750, yPos, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("4_" + sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].edgeDelta.ToString(), 900, yPos, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("5_" + sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].gameAverage.ToString(), 1050, yPos, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseTextFlat("6_" + sb.ToString(), game.TCMoffwhite, -5, 0, 3, sortedSwitchData[theIndex].lastGame.ToString(), 1200, yPos, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");        

    }

    /// <summary>
    /// Each call works on a fresh copy, so the previous order never affects the next one. List.Sort
    /// is not stable, so switches with equal values may appear in any order among themselves.
    /// </summary>
    public void sortLocalCopy() {
        sortedSwitchData = new List<switch_log_structure>(SwitchConfig.switchData); //getting a fresh copy of the switch data to sort

        switch (sortType) {
            case 0:
                // Odd cases sort ascending with x compared to y. The following even cases swap the
                // operands to sort the same field descending.
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return x.switchIndex.CompareTo(y.switchIndex);
                });
                break;
            case 1:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return x.risingEdges.CompareTo(y.risingEdges);
                });
                break;
            case 2:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    // Swapping the operands reverses the order, so the largest rising-edge count
                    // comes first.
                    return y.risingEdges.CompareTo(x.risingEdges);
                });
                break;
            case 3:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return x.fallingEdges.CompareTo(y.fallingEdges);
                });
                break;
            case 4:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return y.fallingEdges.CompareTo(x.fallingEdges);
                });
                break;
            case 5:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return x.gameAverage.CompareTo(y.gameAverage);
                });
                break;
            case 6:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return y.gameAverage.CompareTo(x.gameAverage);
                });
                break;
            case 7:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return x.edgeDelta.CompareTo(y.edgeDelta);
                });
                break;
            case 8:
                sortedSwitchData.Sort(delegate (switch_log_structure x, switch_log_structure y) {
                    return y.edgeDelta.CompareTo(x.edgeDelta);
                });
                break;
        }
    }



}
