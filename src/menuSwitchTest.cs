/*
 * Live switch test screen that draws the playfield image and, for every switch with a known
 * position, a crosshair and number. Each marker is shown or hidden to match its switch. sw_any
 * handles a switch change: it toggles the marker, optionally speaks the switch number and edge,
 * and scrolls a ten-line event history with the newest line at the bottom. mode_started fills
 * switchnames before update_display, which creates the ten text slots that sw_any later rewrites
 * by name.
 */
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

public class menuSwitchTest : Mode {
    public pinballController game;
    public string backgroundimage;

    /// <summary>
    /// Indexed by switch number, 0 to 95, matching the loop in mode_started. A null crosshair slot
    /// means that switch has no marker.
    /// </summary>
    GameObject[] switchCrossHairs = new GameObject[96];
    GameObject[] switchNumbers = new GameObject[96];
    public int index;
    public double default_timer_delay;
    public double timer_delay;
    /// <summary>
    /// Rolling ten-line history. Entry i is shown in text object swname_i, and entry 9 is the
    /// newest, drawn larger in yellow beside the arrow.
    /// </summary>
    public List<string> switchnames;

    bool firstDraw = true;

    public menuSwitchTest(pinballController game, string backgroundimage = "menu_base") : base(game, 9999, "menuswitchtest", "system") {
        this.game = game;
        this.backgroundimage = backgroundimage;
        default_timer_delay = 4.25;
        timer_delay = 0;
    }

    public override void mode_started() {
        index = 0;
        // Ten single-space placeholders give the list its fixed size, so update_display creates
        // all ten slots and sw_any can rewrite them.
        switchnames = new List<string>() { " ", " ", " ", " ", " ", " ", " ", " ", " ", " " };

        game.display.videoBase("menu_BG", -1);
        update_display();

        for (int i = 0; i < 96; i++) {
            string name = SwitchConfig.getSwitchName((byte)i);
            (int switchX, int switchY) = SwitchConfig.getSwitchXY(name);
            // A coordinate equal to 999 gets no crosshair, and its slot is set to null so that
            // sw_any skips it.
            if (switchX != 999 && switchY != 999) {
                // The 920 x offset matches the x position of the tcm_playfield image drawn in
                // update_display, so markers line up with the picture.
                switchCrossHairs[i] = game.display.baseImage("crosshair_menu", "crosshair_" + i, switchX + 920, switchY, -5, 0f, 0, 65535, 0, 0.0f, false, false, 100.0f);
                switchCrossHairs[i].transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                switchNumbers[i] = game.display.baseTextFlat("switch_number_" + i, game.TCMoffwhite, -6, 0, 2.5f, i.ToString(), switchX + 920, switchY, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
                // Initial visibility follows the switch's current state, so a switch already
                // closed when the test starts shows its marker at once.
                if (game.getSwitchState(name) == 1) {
                    switchCrossHairs[i].SetActive(true);
                    switchNumbers[i].SetActive(true);
                } else {
                    switchCrossHairs[i].SetActive(false);
                    switchNumbers[i].SetActive(false);
                }
            } else {
                switchCrossHairs[i] = null;
            }
        }
    }

    public void sw_any(int sw, string name, int state) {
        // Drops the entry at position 0 before the new line is appended at the end, keeping the
        // history at ten lines in oldest-to-newest order.
        switchnames.PopAt(0);

        string theLabel = (string)SwitchConfig.switch_visible_label[name];

        // Switch 23 turning on with label L, for example, gives "SW 23 :L_ON".
        StringBuilder sb = new StringBuilder("SW ");
        sb.Append(sw.ToString());
        sb.Append(" :" + theLabel);

        // A state other than 0 or 1 still logs the line, but with no suffix, no sound and no
        // marker change.
        switch (state) {
            case 0:
                if (game.speakNswitchEnable) {
                    speakNswitcher(sw, false);
                }
                if (switchCrossHairs[sw] != null) {
                    switchCrossHairs[sw].SetActive(false);
                    switchNumbers[sw].SetActive(false);
                }
                sb.Append("_OFF");
                audioHelper.playSFX("clickLeft", -1, false, 1.0f, 0.5f, 1.0f);
                break;
            case 1:
                if (game.speakNswitchEnable) {
                    speakNswitcher(sw, true);
                }
                if (switchCrossHairs[sw] != null) {
                    switchCrossHairs[sw].SetActive(true);
                    switchNumbers[sw].SetActive(true);
                }
                sb.Append("_ON");
                audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
                break;
        }

        switchnames.Add(sb.ToString());

        // Rewrites all ten slots because every line moves up by one position.
        for (int i = 0; i < switchnames.Count; i++) {
            StringBuilder sb2 = new StringBuilder("swname_");
            sb2.Append(i.ToString());
            game.display.update_flat_text(sb2.ToString(), switchnames[i]);
        }
    }

    /// <summary>
    /// Splits the switch number into tens and units. For example, 47 gives digit1 4 and digit2 7,
    /// which produce the clip names "X4A" and "XB7". One of two edge clips follows, chosen by edge.
    /// </summary>
    public void speakNswitcher(int number, bool edge) {
        int digit1 = number / 10;
        int digit2 = number % 10;
        audioHelper.playVoice(("X" + digit1 + "A"), true, true);
        audioHelper.playVoice(("XB" + digit2), false, false);
        if (edge) {
            audioHelper.playVoice("ben_on", false, false);
        } else {
            audioHelper.playVoice("ben_off", false, false);
        }
    }

    /// <summary>
    /// Start and menu are logged as ON presses through sw_any instead of navigating, so they can be
    /// tested like any other switch.
    /// </summary>
    public bool sw_startButton_active() {
        sw_any(SwitchConfig.getSwitchNumber("startButton"), "startButton", 1);
        return false;
    }

    public bool sw_menuButton_active() {
        sw_any(SwitchConfig.getSwitchNumber("menuButton"), "menuButton", 1);
        return false;
    }

    public bool sw_launchbutton_active() {
        if (!game.bbqMode.skillShotActive) {
            sw_backButton_active();
        }
        return true;			
    }

    /// <summary>
    /// Cancels all pending delays before handing control back to a new menuSystem.
    /// </summary>
    public bool sw_backButton_active() {
        delaySystem.cancel_all_delays();
        game.addToTerminateList(Name, this);
        game.add_mode(new menuSystem(game, "menu_base"), true);
        return false;
    }

    public void update_display() {
        if (!firstDraw) {
            game.display.empty_base_trashes();
        } else {
            firstDraw = false;
        }

        //update
        game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8.0f, "SWITCH TEST", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
        game.display.baseImage("tcm_playfield", 920, 0, -4);

        for (int i = 0; i < switchnames.Count; i++) {
            StringBuilder sb = new StringBuilder("swname_");
            sb.Append(i.ToString());
            float multiplier = 3f;
            Color32 color = game.TCMoffwhite;
            if (i == 9) {
                multiplier = 4;
                color = game.TCMyellow;
            }
            // Each history slot starts as a single space. Rows are 50 pixels apart from y 145, so
            // slot 9 sits at y 595.
            game.display.baseTextFlat(sb.ToString(), color, -20, 0, multiplier, " ", 90, 145 + (i * 50), 0, 0, 1999, "left", "TCM_1", false, "appendText_DH_flat");
        }

        // Placed at y 595, level with history slot 9, the newest line.
        game.display.baseImage("menu_arrow_yellow", 60, 595, -2);
        game.contextControls("BACK TO MAIN MENU", " ", " ");
    }


}
