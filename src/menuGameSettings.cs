/*
 * Runs the gameplay settings menu as a game mode that lists adjustable settings and lets the
 * player browse, edit, save or revert them. mode_started rebuilds the list from
 * game.gameplay_settings and game.coil_settings, and update_display draws up to ten rows starting
 * at the selected item. The flipper and volume buttons move the cursor, or change the current
 * value while editing. Start or menu toggles editing, and back either leaves editing or saves any
 * changes and returns to menuSystem. While DOOR SLING ADJUST is being edited outside a game, the
 * magnet check switch starts a timed sling test that endTest finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class menuGameSettings : Mode {

  public pinballController game;

  /// <summary>
  /// Settings in display order; mode_started rebuilds the list, and handlers pick out special
  /// entries by their display_string text rather than by position.
  /// </summary>
  public List<setting_options> items;
  /// <summary>
  /// Selected row, which is also the first row drawn; the flipper handlers keep it between 0 and
  /// items.Count - 1.
  /// </summary>
  public int index;
  /// <summary>
  /// Item count taken at the end of mode_started; update_display stops drawing rows when it reaches
  /// this value.
  /// </summary>
  public int count;
  public List<int> visible_items;
  /// <summary>
  /// When true, the flippers change the selected value; when false, they move the cursor.
  /// </summary>
  public bool isEditing;
  /// <summary>
  /// Set by any value change or revert; sw_backButton_active saves only when it is true.
  /// </summary>
  public bool values_changed;
  public string backgroundimage;

  public menuGameSettings(pinballController game, string backgroundimage="menu_base") : base(game, 9999, "menugamesettings", "system") {
    this.game = game;
    this.backgroundimage = backgroundimage;
    items = new List<setting_options>();
    visible_items = new List<int>();
    index = 0;
    isEditing = false;
    values_changed = false;
  }

  public override void mode_started() {

    // Clearing is required because a revert calls mode_started again, and without it every entry
    // would be added twice. Resetting index also returns the cursor to the top after a revert.
    items.Clear();
    index = 0;

    items.Add(game.gameplay_settings.balls_per_game);
    items.Add(game.gameplay_settings.tilt_warnings_max);
    items.Add(game.gameplay_settings.tilt_cooldown);
    items.Add(game.gameplay_settings.ball_save_timer);
    items.Add(game.gameplay_settings.MB_save_timer);
    items.Add(game.gameplay_settings.risk_save_timer);
    items.Add(game.gameplay_settings.superSkillShotTime);
    items.Add(game.gameplay_settings.ball_search_time);
    items.Add(game.gameplay_settings.ball_launch_hold);
    items.Add(game.gameplay_settings.allow_1_ball_missing);
    items.Add(game.gameplay_settings.door_sling_hold_time);
    items.Add(game.coil_settings.magnetCatchDuty);
    items.Add(game.gameplay_settings.door_sling_adjust);
    items.Add(game.coil_settings.magnet);
    items.Add(game.gameplay_settings.apron_brightness);
    items.Add(game.gameplay_settings.backglass_brightness);
    items.Add(game.gameplay_settings.backglass_flash);
    items.Add(game.gameplay_settings.deadbar_brightness);
    items.Add(game.gameplay_settings.deadbar_brightness_attract);
    items.Add(game.gameplay_settings.highScoreTimeout);
    items.Add(game.gameplay_settings.ballLaunchTimeout);
    items.Add(game.gameplay_settings.cookModeUnitsIndex);
    items.Add(game.gameplay_settings.grinderMaxGrindTime);
    items.Add(game.gameplay_settings.captiveBallSpotted);
    items.Add(game.gameplay_settings.pamShotsSpotted);
    
    
    items.Add(game.gameplay_settings.hookQuickStart);
    
    items.Add(game.gameplay_settings.countdownVoice);
    items.Add(game.gameplay_settings.countdownVoiceFrom);
    items.Add(game.gameplay_settings.speakerClock);
    items.Add(game.gameplay_settings.flipperDisableTimer);
    items.Add(game.gameplay_settings.flipperStatusAfter);
    items.Add(game.gameplay_settings.flipperStatusPerScreen);
    items.Add(game.gameplay_settings.modeScoreBeatShowFor);
    items.Add(game.gameplay_settings.combo_chain_time);
    items.Add(game.gameplay_settings.lightExtraBallModes);
    items.Add(game.gameplay_settings.combosToHoldMultiplier);
    items.Add(game.gameplay_settings.adult_mode);
    
    items.Add(game.gameplay_settings.tournamentModeSetting);
    
    items.Add(game.gameplay_settings.riskyBallEnabled);
    items.Add(game.gameplay_settings.riskyLeftScoop);
    items.Add(game.gameplay_settings.riskyDoor);
    items.Add(game.gameplay_settings.riskyDoorEject);
    items.Add(game.gameplay_settings.riskyCaptive);
    items.Add(game.gameplay_settings.reportSwitchFoundBall);
    
    items.Add(game.gameplay_settings.comboCountToEnableBonusBall);
    items.Add(game.gameplay_settings.bonusBallSeconds);
    items.Add(game.gameplay_settings.bonusBallSecondsPerExtraMux);
    items.Add(game.gameplay_settings.bonusBallAddSeconds);
    
    items.Add(game.gameplay_settings.flipperHighMaxTime);
    
    items.Add(game.gameplay_settings.laneSpotHitch);
    items.Add(game.gameplay_settings.laneSpotCook);
    items.Add(game.gameplay_settings.laneSpotGas);
    items.Add(game.gameplay_settings.laneSpotGrandpa);
    items.Add(game.gameplay_settings.laneSpotLF);
    items.Add(game.gameplay_settings.laneSpotFamily);
    items.Add(game.gameplay_settings.laneSpotGrave);
    items.Add(game.gameplay_settings.laneSpotWoods);
    
    items.Add(game.gameplay_settings.familyModeKillsNeeded);
    
    // Its display string, REVERT TO DEFAULTS, is matched by text in both sw_startButton_active and
    // update_display.
    items.Add(resetSettings);
    
    count = items.Count;
    Game.display.videoBase("menu_BG", -1);
    update_display();

    // Power is turned on only when no game is in progress, so coils can be tested from the menu;
    // sw_backButton_active turns it off again under the same condition.
    if (game.gameStarted == false) {
      pinAPI.enablePWM();
      pinAPI.enable_48Vcoil();
    }

    menuActive = true;
    slingTestActive = false;
  }

  /// <summary>
  /// Lets the first update_display skip empty_base_trashes, because nothing has been drawn yet.
  /// </summary>
  private bool firstDraw = true;

  /// <summary>
  /// Toggles editing. Entering edit mode on DOOR SLING ADJUST opens the door and blinks its lamp.
  /// Leaving edit mode on REVERT TO DEFAULTS reloads gameplay_settings from its JSON file and calls
  /// mode_started, so the list reads from the new object. Only gameplay settings are reloaded, not
  /// coil settings.
  /// </summary>
  public bool sw_startButton_active() {
    if (isEditing == false) {
      audioHelper.playSFX("selectForward", -1, false, 1f, 0.5f, 1f);
      isEditing = true;
      if (items[index].display_string == "DOOR SLING ADJUST") {
        game.doorMode.changeDoor("open", true);
        pinAPI.blinkLight("door_kill_square", game.arrowColorBlue, 2, 1, true);
      }
    } else if (isEditing == true) {
      audioHelper.playSFX("selectBack", -1, false, 1f, 0.5f, 1f);

      if (items[index].display_string == "REVERT TO DEFAULTS") {
        game.gameplay_settings = new gameplay_Settings("gameplay_settings.json");
        this.mode_started();
        audioHelper.playSFX("cash_register", -1, false, 1f, 0.5f, 1f);
        values_changed = true;
      }

      isEditing = false;
    }
    update_display();
    return false;
  }

  public bool sw_menuButton_active() {
    sw_startButton_active();
    return false;
  }

  public bool sw_volumeUp_active() {
    sw_rightFlipper_active();
    return false;
  }

  public bool sw_volumeDown_active() {
    sw_leftFlipper_active();
    return false;
  }

  /// <summary>
  /// While editing, lowers the value, redraws, applies brightness settings to the lamps at once,
  /// and returns early to skip the second redraw. Otherwise it moves the cursor up and stops at the
  /// first item.
  /// </summary>
  public bool sw_leftFlipper_active() {
    audioHelper.playSFX("clickLeft", -1, false, 1f, 0.5f, 1f);
    if (isEditing == true) {
      values_changed = true;
      items[index].dec(true);
      update_display();

      if (items[index].display_string == "APRON BRIGHTNESS") {
        int val = game.gameplay_settings.apron_brightness.value;
        lights.updateUserBrightnessApron(val);
        lights.apronOn(game.arrowWhite);
        // Scales a 0–100 style value to the GI range. For example, 50 gives 50*128/100 = 64, and
        // 100 gives 128.
        game.apronBrightness = val * 128 / 100;
        pinAPI.setGI(24, (byte) game.apronBrightness);
      }

      if (items[index].display_string == "BACKGLASS BRIGHTNESS") {
        int val = game.gameplay_settings.backglass_brightness.value;
        game.backglassBrightness = val * 128 / 100;
        pinAPI.setGI(31, (byte) game.backglassBrightness);
      }

      if (items[index].display_string == "DEADBAR BRIGHTNESS") {
        lights.updateUserBrightnessBackstrip(game.gameplay_settings.deadbar_brightness.value);
        lights.deadbarOn(game.arrowWhite);
      }

      if (items[index].display_string == "DEADBAR ATTRACT BRIGHTNESS") {
        lights.updateUserBrightnessBackstrip(game.gameplay_settings.deadbar_brightness_attract.value);
        lights.deadbarOn(game.arrowWhite);
      }
      return false;

    } else {
      if (index > 0) {
        index = index - 1;
      }
    }
    update_display();
    return false;
  }

  /// <summary>
  /// Mirrors sw_leftFlipper_active: raises the value while editing, otherwise moves down and stops
  /// at the last item.
  /// </summary>
  public bool sw_rightFlipper_active() {
    audioHelper.playSFX("clickRight", -1, false, 1f, 0.5f, 1f);
    if (isEditing == true) {
      values_changed = true;
      items[index].inc(true);
      update_display();

      if (items[index].display_string == "APRON BRIGHTNESS") {
        int val = game.gameplay_settings.apron_brightness.value;
        lights.updateUserBrightnessApron(val);
        lights.apronOn(game.arrowWhite);
        game.apronBrightness = val * 128 / 100;
        pinAPI.setGI(24, (byte) game.apronBrightness);
      }

      if (items[index].display_string == "BACKGLASS BRIGHTNESS") {
        int val = game.gameplay_settings.backglass_brightness.value;
        game.backglassBrightness = val * 128 / 100;
        pinAPI.setGI(31, (byte) game.backglassBrightness);
      }

      if (items[index].display_string == "DEADBAR BRIGHTNESS") {
        lights.updateUserBrightnessBackstrip(game.gameplay_settings.deadbar_brightness.value);
        lights.deadbarOn(game.arrowWhite);
      }

      if (items[index].display_string == "DEADBAR ATTRACT BRIGHTNESS") {
        lights.updateUserBrightnessBackstrip(game.gameplay_settings.deadbar_brightness_attract.value);
        lights.deadbarOn(game.arrowWhite);
      }
      return false;

    } else {
      if (index < items.Count - 1) {
        index = index + 1;
      }
    }

    update_display();
    return false;
  }

  /// <summary>
  /// Acts as back unless a skill shot is active. Unlike the other handlers, it always returns true.
  /// </summary>
  public bool sw_launchbutton_active() {
    if (game.bbqMode.skillShotActive == false) {
      sw_backButton_active();
    }
    return true;
  }

  /// <summary>
  /// The door lamp is switched off on every exit. If editing, this only leaves edit mode, and the
  /// changed value waits to be saved on a later back press.
  /// </summary>
  public bool sw_backButton_active() {
    pinAPI.led_disable("door_kill_square", 1, true);

    if (isEditing == true) {
      isEditing = false;
      update_display();
      return false;
    }

    // Saving happens only when values_changed is true. updateSettings then runs after the file
    // write.
    if (values_changed == true) {
      game.contextControls("SAVING", " ", " ");
      game.gameplay_settings.Save("","game_settings");
      game.updateSettings();
    }

    // Undoes the power-up from mode_started, and tells ball search to cut 48V after it finds a
    // ball.
    if (game.gameStarted == false) {
      pinAPI.disablePWM();
      pinAPI.disable_48Vcoil();
      game.ballsearch.disable48VafterFind = true;
    }
    // This mode is queued for termination before the main menu mode is added.
    game.addToTerminateList(this.Name, this);
    game.add_mode(new menuSystem(game, "menu_base"), true);
    return false;
  }

  /// <summary>
  /// True from the start of the magnet sling test until endTest runs.
  /// </summary>
  public bool slingTestActive;

  /// <summary>
  /// During a sling test, a scoop hit schedules a rear_door_scoop pulse through delaySystem with
  /// delay 2 under key slingTestSCOOPIEKICK. It always returns true.
  /// </summary>
  public bool sw_rear_door_scoop_active() {
    if (slingTestActive == true) {
      delaySystem.delay("slingTestSCOOPIEKICK", Name, 2, () => { coilControl.coils["rear_door_scoop"].pulse(-1); });
    }
    return true;
  }

  /// <summary>
  /// Called by the delay set in sw_magnet_check_active. If the cursor is still on DOOR SLING
  /// ADJUST, it re-blinks the lamp and powers coils again so another test can start; otherwise it
  /// turns the lamp off and lets ball search drop 48V.
  /// </summary>
  public void endTest() {
    slingTestActive = false;
    game.display.Text("MAGNET SLING TEST END");
    if (items[index].display_string == "DOOR SLING ADJUST") {
      pinAPI.blinkLight("door_kill_square", game.arrowColorBlue, 2, 1, true);
      pinAPI.enablePWM();
      pinAPI.enable_48Vcoil();
    } else {
      pinAPI.led_disable("door_kill_square", 1, true);

      game.ballsearch.disable48VafterFind = true;
    }
  }

  /// <summary>
  /// The test starts only when no test is running, editing is on, DOOR SLING ADJUST is selected and
  /// no game has started; every path returns true.
  /// </summary>
  public bool sw_magnet_check_active() {
    if (slingTestActive == true)
      return true;
    if (isEditing == false)
      return true;
    if (items[index].display_string != "DOOR SLING ADJUST")
      return true;
    if (game.gameStarted == true)
      return true;

    game.display.Text("MAGNET SLING TEST BEGIN");

    // Kept false for the test so ball search does not cut 48V mid-test; endTest sets it true only
    // when the selection has moved away.
    game.ballsearch.disable48VafterFind = false;
    // Pushes the current coil settings, including values edited in this menu, to the coils before
    // firing the sling.
    coilControl.apply_settings(game);
    slingTestActive = true;
    pinAPI.led_color("door_kill_square", game.arrowColorBlue, 1, true);
    game.doorMode.magnaDoorSling();
    // Ends the test after delay 4.500 under key slingbladeDISABLE.
    delaySystem.delay("slingbladeDISABLE", Name, 4.500, () => { endTest(); });
    return true;
  }

  public bool menuActive;

  /// <summary>
  /// Clears earlier drawings except on the first call, then draws the title and rows from index
  /// downward, 50 pixels apart from y 145, so the selected item is always the top row. For example,
  /// with index 55 and count 60, rows 55–59 are drawn and the loop stops.
  /// </summary>
  public void update_display() {

    if (firstDraw == false) {
      game.display.empty_base_trashes();
    } else {
      firstDraw = false;
    }

    game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0f, 8f, "GAMEPLAY SETTINGS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");

    // Both arrows are created off screen at x -640; the block at the end moves one of them next to
    // the top row.
    game.display.baseImage("menu_arrow_yellow", -640, 145, -2, 0f, 0, 65535, 0, 0);
    game.display.baseImage("menu_arrow_green", -640, 145, -2, 0f, 0, 65535, 0, 0);

    int i = index;
    int j = 145;
    for (int c = 0; c < 10; c++) {
      switch (items[i].display_string) {
        case "REVERT TO DEFAULTS":
          if (i == index) {
            if (isEditing == false) {
              game.drawItem(isEditing, j, items[i].display_string, "GAMEPLAY DEFAULTS", " ");
            } else {
              game.drawItem(isEditing, j, items[i].display_string, "CONFIRM", " ");
            }
          } else {
            game.drawItem(isEditing, j, items[i].display_string, " ", " ");
          }
          break;

        // A value of 0 is shown as NEVER instead of a number.
        case "HIGHSCORE ENTRY TIME OUT":
            if (items[i]._getValue().ToString() =="0") {
              game.drawItem(isEditing, j, items[i].display_string, "NEVER", " ");
            } else {
              game.drawItem(isEditing, j, items[i].display_string, items[i]._getValue().ToString(), items[i].value_type);
            }
          break;
        case "BALL LAUNCH TIME OUT":
            if (items[i]._getValue().ToString() =="0") {
              game.drawItem(isEditing, j, items[i].display_string, "NEVER", " ");
            } else {
              game.drawItem(isEditing, j, items[i].display_string, items[i]._getValue().ToString(), items[i].value_type);
            }
            break;

        // 0 shows KELVIN, 1 shows CELSIUS, and any other value keeps FAHRENHEIT.
        case "COOK MODE UNITS":
          {
            string item = "FAHRENHEIT";
            switch (items[i]._getValue().ToString()) {
              case "0":
                item = "KELVIN";
                break;
              case "1":
                item = "CELSIUS";
                break;
            }
            game.drawItem(isEditing, j, items[i].display_string, item, items[i].value_type);
          }
          break;

        // As with the time-out entries, 0 reads NEVER.
        case "FLIP HOLD PAUSES TIMERS AFTER":
          {
            if (items[i]._getValue().ToString() =="0") {
              game.drawItem(isEditing, j, items[i].display_string, "NEVER", " ");
            } else {
              game.drawItem(isEditing, j, items[i].display_string, items[i]._getValue().ToString(), items[i].value_type);
            }
          }
          break;
        default:
          game.drawItem(isEditing, j, items[i].display_string, items[i]._getValue().ToString(), items[i].value_type);
          break;
      }
      j = j + 50;

      // Stops before running past the last item when fewer than ten remain.
      i++; if (i == count)
        break;
    }

    // The yellow arrow marks the top row while browsing, and the green arrow, at x 50, marks it
    // while editing. The button hints change to match.
    if (isEditing == false) {
      game.contextControls("BACK TO MAIN MENU", "CHOOSE SETTING", "CHANGE SETTING");

      game.display.update_image("menu_arrow_yellow", 60, 145, 0);
      game.display.update_image("menu_arrow_green", -640, 145, 0);
    } else {

      game.contextControls("SAVE", "CHANGE SETTING", "SAVE");
      game.display.update_image("menu_arrow_yellow", -640, 145, 0);
      game.display.update_image("menu_arrow_green", 50, 145, 0);
    }
  }


}
