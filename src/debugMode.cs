/*
 * Drives an on-screen diagnostic panel that, once toggled on, shows which ball-holding switches
 * are closed, trough and hold totals, the last switch event, servo readings and a board
 * temperature. toggleDebug builds the panel through setupDebug on its first activation only, then
 * moves the curtain object in or out along z. While the panel is active, mode_tick polls servo
 * positions and the temperature on tick counters. sw_any reacts to each switch change by updating
 * the event line, recoloring any matching hold label and recounting. ballHoldObjects is keyed by
 * switch number, and sw_any and updateSwitches both use that key to find the label to recolor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
public class debugMode : Mode{
    public pinballController game;
    private bool firstDebug = true;
    private GameObject debugCurtain;
    private bool debugActive;
    /// <summary>
    /// Holds the last servo readings and is replaced whole on every refresh. Only indexes 2 to 6
    /// are displayed, so the returned array must have at least seven entries.
    /// </summary>
    private byte[] servoPositions = {255, 255, 255, 255, 255, 255, 255, 255};
    /// <summary>
    /// Maps switch numbers to their label objects. sw_any and updateSwitches look labels up by
    /// switch, so each key must be the switch that the label reflects.
    /// </summary>
    public Dictionary<int, GameObject> ballHoldObjects = new Dictionary<int, GameObject>();
    /// <summary>
    /// Maps a servo index (2 to 6) to the value label that mode_tick rewrites.
    /// </summary>
    public Dictionary<int, GameObject> servoObjects = new Dictionary<int, GameObject>();
    private GameObject lastSwitchEvent = new GameObject();
    private GameObject tempText = new GameObject();
    private GameObject troTotal;
    private GameObject vukTotal;
    /// <summary>
    /// Tick counters that throttle the servo and temperature refreshes in mode_tick. They only
    /// advance while debug is active.
    /// </summary>
    private int servoTicks;
    private int tempTicks;
    /// <summary>
    /// Switches counted toward HOLD TOTAL in updateCounts. The same numbers are the lock and scoop
    /// keys in ballHoldObjects, so adding a hold means updating both.
    /// </summary>
    private List<int> holdSwitches = new List<int>(){19,16,24,32,63,62,61};
    private Color32 LCDwhite = new Color32(255, 255, 255, 255);
    private Color32 LCDdarkGray = new Color32(75, 75, 75, 255);
    private Color32 LCDyellow = new Color32(255, 255, 0, 255);
    public debugMode(pinballController game) : base (game, 9999, "debugMode", "system"){
        this.game = game;
    }

    /// <summary>
    /// Builds every label as a child of the curtain. It must run only once, because Dictionary.Add
    /// throws on a duplicate key; toggleDebug ensures this with firstDebug. The curtain is parked
    /// at z 150, the same position used when debug is off.
    /// </summary>
    public void setupDebug(){
        debugCurtain = GameObject.Find("debug_curtain");
        debugCurtain.transform.position = new Vector3(0, 0, 150);
        game.display.debugTextChild(debugCurtain, "trough:", "TROUGH:", 37, 62, -5, 7f, 0, LCDwhite, true, "left");
        // Trough slots are spaced 75 apart starting at 335, giving x = 335, 410, 485, 560, 635,
        // 710 and 785 for labels 7 down to 1. Hold labels start with a default color that
        // updateSwitches replaces as soon as debug is turned on.
        int padEven = 335;
        ballHoldObjects.Add(1, game.display.debugTextChild(debugCurtain, "trough7:", "7", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(2, game.display.debugTextChild(debugCurtain, "trough6:", "6", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(3, game.display.debugTextChild(debugCurtain, "trough5:", "5", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(4, game.display.debugTextChild(debugCurtain, "trough4:", "4", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(5, game.display.debugTextChild(debugCurtain, "trough3:", "3", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(6, game.display.debugTextChild(debugCurtain, "trough2:", "2", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
        padEven += 75;
        ballHoldObjects.Add(49, game.display.debugTextChild(debugCurtain, "trough1:", "1", padEven, 62, -5, 8f, 0, new Color32(), true, "center"));
       
        ballHoldObjects.Add(48, game.display.debugTextChild(debugCurtain, "JAM:", "JAM", 925, 62, -5, 7f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(7, game.display.debugTextChild(debugCurtain, "LEFT:", "LANE", 1120, 62, -5, 7f, 0, new Color32(), true, "center"));
        game.display.debugTextChild(debugCurtain, "SHOOTER:", "SHOOTER", 1120, 120, -5, 4.5f, 0, LCDwhite, true, "center");
        game.display.debugTextChild(debugCurtain, "troughTotal:", "TROUGH TOTAL:", 37, 140, -5, 7f, 0, LCDwhite, true, "left");
        troTotal = game.display.debugTextChild(debugCurtain, "troughTotalCount:", "0", 538, 140, -5, 8f, 0, LCDwhite, true, "center");

        int vukOffset = 275;
        ballHoldObjects.Add(63, game.display.debugTextChild(debugCurtain, "vuk:63", "LOCK\nLEFT", 480, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(62, game.display.debugTextChild(debugCurtain, "vuk:62", "LOCK\nCENTER", 640, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(61, game.display.debugTextChild(debugCurtain, "vuk:61", "LOCK\nRIGHT", 800, vukOffset, -5, 5f, 0, new Color32(), true, "center"));

        ballHoldObjects.Add(19, game.display.debugTextChild(debugCurtain, "vuk:19", "FRONT\nSCOOP", 110, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(16, game.display.debugTextChild(debugCurtain, "vuk:16", "MIDDLE\nSCOOP", 290, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(24, game.display.debugTextChild(debugCurtain, "vuk:24", "DOOR\nSCOOP", 990, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        ballHoldObjects.Add(32, game.display.debugTextChild(debugCurtain, "vuk:32", "UPPER\nVUK", 1170, vukOffset, -5, 5f, 0, new Color32(), true, "center"));
        game.display.debugTextChild(debugCurtain, "vukTotal:", "HOLD TOTAL:", 37, 420, -5, 7f, 0, LCDwhite, true, "left");
        vukTotal = game.display.debugTextChild(debugCurtain, "vukTotalCount:", "0", 440, 420, -5, 8f, 0, LCDwhite, true, "center");
        // Servo columns sit at multiples of 213 (213, 426, 639, 852, 1065). Each column has a
        // value label stored under its servo index and an unstored name label below it.
        int servoSpacer = 213;
        int slot = servoSpacer;
        servoObjects.Add(2, game.display.debugTextChild(debugCurtain, "servoV:" + slot, "90", slot, 510, -5, 5f, 0, LCDwhite, true, "center"));
        game.display.debugTextChild(debugCurtain, "servoN:" + slot, "FREEZER", slot, 560, -5, 4f, 0, LCDwhite, true, "center");
        slot += servoSpacer;
        servoObjects.Add(3, game.display.debugTextChild(debugCurtain, "servoV:" + slot, "90", slot, 510, -5, 5f, 0, LCDwhite, true, "center"));
        game.display.debugTextChild(debugCurtain, "servoN:" + slot, "LEATHERFACE", slot, 560, -5, 3.5f, 0, LCDwhite, true, "center");
        slot += servoSpacer;
        servoObjects.Add(4, game.display.debugTextChild(debugCurtain, "servoV:" + slot, "90", slot, 510, -5, 5f, 0, LCDwhite, true, "center"));
        game.display.debugTextChild(debugCurtain, "servoN:" + slot, "HOOK LOCK", slot, 560, -5, 4f, 0, LCDwhite, true, "center");
        slot += servoSpacer;
        servoObjects.Add(5, game.display.debugTextChild(debugCurtain, "servoV:" + slot, "90", slot, 510, -5, 5f, 0, LCDwhite, true, "center"));
        game.display.debugTextChild(debugCurtain, "servoN:" + slot, "GRINDER", slot, 560, -5, 4f, 0, LCDwhite, true, "center");
        slot += servoSpacer;
        servoObjects.Add(6, game.display.debugTextChild(debugCurtain, "servoV:" + slot, "90", slot, 510, -5, 5f, 0, LCDwhite, true, "center"));
        game.display.debugTextChild(debugCurtain, "servoN:" + slot, "DOOR", slot, 560, -5, 4f, 0, LCDwhite, true, "center");
            
        // Overwrites the empty objects created by the field initializers, so these fields only
        // point at real labels after setup has run.
        lastSwitchEvent = game.display.debugTextChild(debugCurtain, "last_switch_debug", " ", 37, 655, -5, 7f, 0, LCDwhite, true, "left");
        tempText = game.display.debugTextChild(debugCurtain, "temp_debug", "-", 800, 420, -5, 5f, 0, LCDwhite, true, "left");
    }
    /// <summary>
    /// Flips the debug state and returns the new state. Turning on runs setup the first time only,
    /// refreshes all hold labels and counts from the current switch states, then moves the curtain
    /// to z -150. Turning off moves it back to z 150, and a text message reports the change either
    /// way.
    /// </summary>
    public bool toggleDebug(){
        switch(debugActive){
            case true:
                debugActive = false;
                debugCurtain.transform.position = new Vector3(0, 0, 150);
                game.display.Text("DEBUG MODE: OFF");
                break;
            case false:
                if(firstDebug){
                    firstDebug = false;
                    setupDebug();
                }
                debugActive = true;
                game.display.Text("DEBUG MODE: ON");
                game.display.update_text(lastSwitchEvent, "LAST SWITCH EVENT");
                updateSwitches();
                debugCurtain.transform.position = new Vector3(0, 0, -150);
                break;
        }
        return debugActive;
    }

    /// <summary>
    /// Runs every tick but returns at once when inactive. Pre-increment with a strict greater-than
    /// means servos refresh on every 11th tick and temperature on every 151st, with each counter
    /// then reset to zero.
    /// </summary>
    public override void mode_tick(){
        if(!debugActive){
            return;
        }
        if(++servoTicks > 10){
            servoTicks = 0;
            servoPositions = Warden.getServoLastPositions();
            // Only servos 2 to 6 have labels, and the ContainsKey check skips any index missing
            // from servoObjects.
            for(int x = 2; x < 7; x++){
                if(servoObjects.ContainsKey(x)){
                    game.display.update_text(servoObjects[x], servoPositions[x].ToString());
                }
            }
        }
        if(++tempTicks > 150){
            tempTicks = 0;
            updateTemperature();
        }
    }

    /// <summary>
    /// Handles each switch change while active: plays a sound, writes SW, the number, the visible
    /// label and _ON or _OFF to the event line, recolors the hold label if this switch has one,
    /// then recounts the totals. For example, switch 63 turning on shows its label in yellow. A
    /// state other than 0 or 1 adds no suffix and leaves the color unchanged.
    /// </summary>
    public void sw_any(int sw, string name, int state){
        if(!debugActive){
            return;
        }
        audioHelper.playSFX("selectForward", -1, false, 1f, 0.5f, 1f);
        StringBuilder sb = new StringBuilder("SW ");
        sb.Append(sw.ToString());
        sb.Append(" ");
        sb.Append((string)SwitchConfig.switch_visible_label[name]);
        switch(state){
            case 0:
                sb.Append("_OFF");
                break;
            case 1:
                sb.Append("_ON");
                break;
        }
        game.display.update_text(lastSwitchEvent, sb.ToString());
        if(ballHoldObjects.ContainsKey(sw)){
            switch(state){
                case 0:
                    game.display.update_text_color(ballHoldObjects[sw], LCDdarkGray);
                    break;
                case 1:
                    game.display.update_text_color(ballHoldObjects[sw], LCDyellow);
                    break;
            }
        }
        updateCounts();
    }
    /// <summary>
    /// The trough total comes from the trough object. The hold total counts the switches in
    /// holdSwitches whose state is above zero, so it ranges from 0 to 7.
    /// </summary>
    public void updateCounts(){
        game.display.update_text(troTotal, game.trough.countTroughBalls().ToString());
        int vukBalls = 0;
        foreach(int vuk in holdSwitches){
            if(game.getSwitchState((byte)vuk) > 0){
                vukBalls++;
            }
        }
        game.display.update_text(vukTotal, vukBalls.ToString());
    }
    /// <summary>
    /// Resyncs every hold label with the current switch states, then recounts the totals. Only a
    /// state of exactly 1 shows yellow; anything else shows dark gray.
    /// </summary>
    public void updateSwitches(){
        foreach (KeyValuePair<int, GameObject> entry in ballHoldObjects) {
            switch (game.getSwitchState((byte)entry.Key) == 1){
                case false:
                    game.display.update_text_color(entry.Value, LCDdarkGray);
                    break;
                case true:
                    game.display.update_text_color(entry.Value, LCDyellow);
                    break;
            }
        }
        updateCounts();
    }

    /// <summary>
    /// Reads a board temperature in stages and writes it to tempText, showing N/A if nothing
    /// parses. An outer catch also shows N/A on any exception.
    /// </summary>
    public void updateTemperature() {
        try {
            string raw = string.Empty;
            string hwmonDir = "/sys/class/hwmon/hwmon1/";
            int sum = 0, count = 0;

            // The first stage averages hwmon1 channels temp2 to temp5, skipping missing,
            // unreadable or unparsable ones. Values are millidegrees: readings 45000 and 47000
            // give sum 92000, count 2 and average 46000, so 46C and 46*9/5+32 = 114.8, rounded to
            // 115F.
            for (int ch = 2; ch <= 5; ch++) {
                string p = Path.Combine(hwmonDir, string.Format("temp{0}_input", ch));
                if (File.Exists(p)) {
                    try { int v; if (int.TryParse(File.ReadAllText(p).Trim(), out v)) { sum += v; count++; } }
                    catch { }
                }
            }

            if (count > 0) {
                // Integer division truncates twice, so the Celsius value loses its fraction before
                // the Fahrenheit conversion.
                int avgC = (sum / count) / 1000;
                int avgF = (int)Math.Round(avgC * 9.0 / 5.0 + 32.0);
                game.display.update_text(tempText, avgC + "C - " + avgF + "F");
                return;
            }

            // The second stage is reached only if no channel parsed. It reads thermal_zone0
            // directly if that file exists; otherwise it tries a shell cat of hwmon1 temp2 and
            // then of thermal_zone0, keeping the first non-blank output.
            string sysThermal = "/sys/class/thermal/thermal_zone0/temp";
            if (File.Exists(sysThermal)) {
                try { raw = File.ReadAllText(sysThermal).Trim(); }
                catch { raw = string.Empty; }
            } else {
                try { raw = this.game.Bash("cat " + hwmonDir + "temp2_input"); }
                catch { raw = string.Empty; }
                if (string.IsNullOrWhiteSpace(raw)) {
                    try { raw = this.game.Bash("cat " + sysThermal); }
                    catch { raw = string.Empty; }
                }
            }

            if (string.IsNullOrWhiteSpace(raw)) { this.game.display.update_text(tempText, "N/A"); return; }

            int milliDeg;
            // The single reading is also in millidegrees: 52300 becomes 52c and 126f (125.6
            // rounded).
            if (int.TryParse(raw.Trim(), out milliDeg)) {
                int celsius = milliDeg / 1000;
                int fahrenheit = (int)Math.Round(celsius * 9.0 / 5.0 + 32.0);
                this.game.display.update_text(tempText, celsius + "c - " + fahrenheit + "f");
            } else {
                this.game.display.update_text(tempText, "N/A");
            }
        } catch {
            this.game.display.update_text(tempText, "N/A");
        }
    }
}
