/*
 * Runs the light-test menu as a Mode. mode_started builds the test list and darkens every output,
 * and the flippers and volume buttons move through the list. Start or menu applies the chosen test
 * through testLights or, for the insert test at index 2, lights one insert at a time. The shared
 * fields index, subOption, colorIndex and testInsert drive every handler and update_display, which
 * redraws after each input. Back leaves a sub-option first; otherwise it cancels "next_cycle",
 * blanks the LEDs and returns to menuSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class menuLightTest : Mode {
	public pinballController game;
	public string backgroundimage;
	public int index;
	public List<string> lightTest;
	public List<bool> isRGB;
	public int whichCycle;
	public int whichSubOption;
	public bool subOption;
	public bool autoCycle;
	public string autoCycleText;
	public List<string> light_names;
	public byte flasherOption;
	public bool testingFlasher;
	public List<string> flasherOptionText;
	/// <summary>
	/// Color names parallel to colors; colorIndex selects both, with index 4 meaning off.
	/// </summary>
	string[] colorString = { "RED", "GREEN", "BLUE", "WHITE", "OFF" };

	private Color32[] colors = new Color32[] {
			new Color32(255, 0, 0, 255),
			new Color32(0, 255, 0, 255),
			new Color32(0, 0, 255, 255),
			new Color32(128, 128, 128, 255),
			new Color32(0, 0, 0, 0)
			};

	/// <summary>
	/// Third control label per test, read as doesWhat[index], so it must keep lightTest's length
	/// and order.
	/// </summary>
	string[] doesWhat = new string[] {
			"TOGGLE COLOR",
			"TEST",
			"TEST",
			"TEST",
			"TEST",
			"TEST",
			"TEST",
			"TOGGLE COLOR",
			"TOGGLE COLOR",
			"TOGGLE COLOR",
			"TEST",
			"TEST",
			"TEST",
			"TOGGLE COLOR"
		};

	/// <summary>
	/// Not reset in mode_started; RGB tests step it 0 to 4, the insert test only 0 to 3.
	/// </summary>
	int colorIndex;
	/// <summary>
	/// Insert lit by the insert test; the flippers step it within 0 to 97, wrapping at both ends.
	/// </summary>
	byte testInsert = 15;
	bool extendedLEDon;
	bool firstDraw = true;

	/// <summary>
	/// The lists are built in mode_started, so the handlers and update_display rely on the mode
	/// having started.
	/// </summary>
	public menuLightTest(pinballController game, string backgroundimage="menu_base") : base(game, 9999, "menulighttest", "system") {
		this.game = game;
		this.backgroundimage = backgroundimage;
		index = 0;
		whichCycle = 0;
		whichSubOption = 0;
		subOption = false;
		autoCycle = false;
		autoCycleText = "";
		flasherOption = 0;
		testingFlasher = false;
		flasherOptionText = new List<string>();
	}

	public override void mode_started() {
		lightTest = new List<string>();
		isRGB = new List<bool>();
		light_names = new List<string>();

		autoCycle = false;
		autoCycleText = "";
		flasherOption = 0;
		// Each label gets its isRGB flag at the same position; index 2 is treated as the insert
		// test elsewhere.
		lightTest.Add("ALL INSERTS ON");
		isRGB.Add(true);
		lightTest.Add("ALL INSERTS OFF");
		isRGB.Add(false);
		lightTest.Add("INSERT TEST");
		isRGB.Add(true);
		lightTest.Add("ALL GI ON");
		isRGB.Add(false);
		lightTest.Add("ALL GI OFF");
		isRGB.Add(false);
		lightTest.Add("APRON ON");
		isRGB.Add(false);
		lightTest.Add("APRON OFF");
		isRGB.Add(false);
		lightTest.Add("RGB KIT BUTTON");
		isRGB.Add(true);
		lightTest.Add("RGB KIT SPEAKERS");
		isRGB.Add(true);
		lightTest.Add("RGB KIT TOPPER");
		isRGB.Add(true);
		lightTest.Add("RGB KIT ALL OFF");
		isRGB.Add(false);
		lightTest.Add("BACKGLASS ON");
		isRGB.Add(false);
		lightTest.Add("BACKGLASS OFF");
		isRGB.Add(false);
		lightTest.Add("TEST LIGHT CHAIN B");
		isRGB.Add(true);
		// Everything starts dark: LEDs are cleared for both flag values, then backglass, apron and
		// cabinet RGB are switched off.
		pinAPI.set_all_leds(0, 0, 0, true);
		pinAPI.set_all_leds(0, 0, 0, false);
		game.logicMode.backglass(false);
		game.logicMode.apronGI(false);
		rgbMode.setAllCabinet(new Color32(0, 0, 0, 0));
		pinAPI.enablePWM();
		Game.display.videoBase("menu_BG");
		update_display();
	}

	public void extendedLEDsetOn() {
		Warden.set_led_chain_length(0, 102);
		extendedLEDon = true;
	}

	/// <summary>
	/// Runs before back and flipper handling; if chain B was lengthened, it blanks the LEDs,
	/// reapplies setRGBbanks(75, 101) and blanks them again.
	/// </summary>
	public void checkExtendedLED() {
		if (extendedLEDon) {
			pinAPI.set_all_leds(0, 0, 0, true);
			pinAPI.set_all_leds(0, 0, 0, false);
			extendedLEDon = false;
			pinAPI.setRGBbanks(75, 101);
			pinAPI.set_all_leds(0, 0, 0, true);
			pinAPI.set_all_leds(0, 0, 0, false);
		}
	}

	/// <summary>
	/// Substrings are checked in this order and the first match wins; "ALL CYCLE (CYCLE)" has no
	/// color word and gives (1, 1, 0), and no match gives white.
	/// </summary>
	public (float, float, float) getColor(string s) {
		if (s.Contains("RED")) {
			return (1f, 0f, 0f);
		}
		if (s.Contains("GREEN")) {
			return (0f, 1f, 0f);
		}
		if (s.Contains("BLUE")) {
			return (0f, 0f, 1f);
		}
		if (s.Contains("WHITE")) {
			return (1f, 1f, 1f);
		}
		if (s.Contains("CYCLE")) {
			return (1f, 1f, 0f);
		}
		return (1f, 1f, 1f);
	}

	/// <summary>
	/// Acts as back only while skillShotActive is false, and returns true either way.
	/// </summary>
	public bool sw_launchbutton_active() {
		if (!game.bbqMode.skillShotActive)
			sw_backButton_active();
		return true;
	}

	public bool sw_backButton_active() {
		audioHelper.playSFX("selectBack", -1, false, 1.0f, 0.5f, 1.0f);
		checkExtendedLED();
		// In a sub-option, back only leaves it; the mode keeps running.
		if (subOption) {
			subOption = false;
			update_display();
			return false;
		}
		delaySystem.cancel_delayed("next_cycle", Name);
		pinAPI.set_all_leds(0, 0, 0, true);
		pinAPI.set_all_leds(0, 0, 0, false);
		game.addToTerminateList(Name, this);
		game.add_mode(new menuSystem(game), true);
		return false;
	}
	public bool sw_menuButton_active() {
		return sw_startButton_active();
	}

	public void toggleAutoCycle() {
		if (autoCycle) {
			autoCycle = false;
		}
		else {
			autoCycle = true;
		}
	}

	public void toggleSubSelection() {
		if (subOption) {
			subOption = false;
			if (index == 2) {
				delaySystem.cancel_delayed("next_cycle", Name);
				autoCycle = false;
				autoCycleText = "";
				pinAPI.set_all_leds(0, 0, 0, true);
				pinAPI.set_all_leds(0, 0, 0, false);
				update_display();
			}
			if (index == 3) {
				pinAPI.set_all_leds(0, 0, 0, true);
				pinAPI.set_all_leds(0, 0, 0, false);
				whichCycle = 3;
			}
		}
		else {
			// Entering at index 2 restarts option_2 from red with auto off; entering at index 3
			// starts option_3, which re-arms "next_cycle" every 0.5.
			subOption = true;
			if (index == 2) {
				delaySystem.cancel_delayed("next_cycle", Name);
				autoCycle = false;
				whichCycle = 0;
				option_2();
				update_display();
			}
			if (index == 3) {
				option_3();
			}
		}
	}

	public bool sw_startButton_active() {
		audioHelper.playSFX("selectForward", -1, false, 1.0f, 0.5f, 1.0f);
		// The first press here only enters the sub-option, resetting colorIndex to 0 if it was 4;
		// later presses step 0 to 3, so 3 wraps to red.
		if (index == 2) {
			if (subOption) {
				if (++colorIndex > 3) {
					colorIndex = 0;
				}
			} else {
				if (colorIndex > 3) {
					colorIndex  = 0;
				}
				subOption = true;
			}
			update_display();
			pinAPI.led_color(testInsert, colors[colorIndex]);
			return false;
		}
		// The test is applied and drawn before colorIndex advances, so the row names the color
		// just sent; 4 (OFF) wraps to 0.
		testLights();
		update_display();
		if (isRGB[index]) {
			if (++colorIndex > 4) {
				colorIndex  = 0;
			}
		}
		return false;
	}

	public void testLights() {
		// Cases must match the labels from mode_started exactly; INSERT TEST has no case because
		// the start handler takes index 2 itself.
		switch(lightTest[index]) {
			case "ALL INSERTS ON":
				pinAPI.set_all_leds(colors[colorIndex], true);
				pinAPI.set_all_leds(colors[colorIndex], false);
				break;
			case "ALL INSERTS OFF":
				pinAPI.set_all_leds(0, 0, 0, true);
				pinAPI.set_all_leds(0, 0, 0, false);
				break;
			case "ALL GI ON":
				game.logicMode.giBinaryControl(true);
				break;
			case "ALL GI OFF":
				game.logicMode.giBinaryControl(false);
				break;
			case "APRON ON":
				game.logicMode.apronGI(true);
				break;
			case "APRON OFF":
				game.logicMode.apronGI(false);
				break;
			case "RGB KIT BUTTON":
				rgbMode.setAll("buttons", colors[colorIndex]);
				break;
			case "RGB KIT SPEAKERS":
				rgbMode.setAll("speakers", colors[colorIndex]);
				break;
			case "RGB KIT TOPPER":
				rgbMode.setAll("topper", colors[colorIndex]);
				break;
			case "RGB KIT ALL OFF":
				rgbMode.setAllCabinet(new Color32(0, 0, 0, 0));
				break;
			case "BACKGLASS ON":
				game.logicMode.backglass(true);
				break;
			case "BACKGLASS OFF":
				game.logicMode.backglass(false);
				break;
			case "TEST LIGHT CHAIN B":
				if (!extendedLEDon) {
					extendedLEDsetOn();
				}
				pinAPI.set_all_leds(colors[colorIndex], true);
				pinAPI.set_all_leds(colors[colorIndex], false);
				break;
		}
	}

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
		checkExtendedLED();
		if (subOption) {
			// The current insert is switched off before stepping, and 0 wraps to 97.
			if (index == 2) {
				pinAPI.led_disable(testInsert);
				if (testInsert == 0) {
					testInsert = 97;
				}
				else {
					testInsert -= 1;
				}
				pinAPI.led_color(testInsert, colors[colorIndex]);
			}
		} else {	
			// Outside a sub-option the list does not wrap; index stops at 0.
			whichCycle = 0;
			index -= 1;
			if (index < 0) {
				index = 0;
			}
		}
		update_display();
		return false;
	}

	public bool sw_rightFlipper_active() {
		audioHelper.playSFX("clickRight", -1, false, 1.0f, 0.5f, 1.0f);
		checkExtendedLED();
		if (subOption) {
			if (index == 2) {
				pinAPI.led_disable(testInsert);
				// 97 becomes 98, exceeds 97 and wraps to insert 0.
				if (++testInsert > 97) {
					testInsert = 0;
				}
				pinAPI.led_color(testInsert, colors[colorIndex]);
			}
		} else {
			whichCycle = 0;
			index += 1;
			if (index == lightTest.Count) {
				index = lightTest.Count - 1;
			}
		}
		update_display();
		return false;
	}

	/// <summary>
	/// Steps all LEDs through red, green, blue and white. In manual mode each call shows one color,
	/// and at whichCycle 4 it turns auto on. In auto mode cycle resets whichCycle to 0, so each
	/// branch sets its next step afterwards and returns before update_display.
	/// </summary>
	public bool option_2() {  //cycle
		if (whichCycle == 0) {
			pinAPI.set_all_leds(255, 0, 0, true);
			pinAPI.set_all_leds(255, 0, 0, false);
			whichCycle = 1;
			if (!autoCycle) {
				autoCycleText = "ALL CYCLE (RED)";
			}
			else {
				cycle();
				whichCycle = 1;
				return true;
			}
		}
		else if (whichCycle == 1) {
			pinAPI.set_all_leds(0, 255, 0, true);
			pinAPI.set_all_leds(0, 255, 0, false);
			whichCycle = 2;
			if (!autoCycle) {
				autoCycleText = "ALL CYCLE (GREEN)";
			}
			else {
				cycle();
				whichCycle = 2;
				return true;
			}
		}
		else if (whichCycle == 2) {
			pinAPI.set_all_leds(0, 0, 255, true);
			pinAPI.set_all_leds(0, 0, 255, false);
			whichCycle = 3;
			if (!autoCycle) {
				autoCycleText = "ALL CYCLE (BLUE)";
			}
			else {
				cycle();
				whichCycle = 3;
				return true;
			}
		}
		else if (whichCycle == 3) {
			pinAPI.set_all_leds(128, 128, 128, true);
			pinAPI.set_all_leds(128, 128, 128, false);
			whichCycle = 4;
			if (!autoCycle) {
				autoCycleText = "ALL CYCLE (WHITE)";
			}
			else {
				cycle();
				whichCycle = 0;
				return true;
			}
		}
		else if (whichCycle == 4) {
			autoCycle = true;
		}
		cycle();
		update_display();
		return true;
	}

	/// <summary>
	/// Acts only in auto mode: schedules option_2 after a delay of 1 under "next_cycle", the key
	/// that back and toggleSubSelection cancel.
	/// </summary>
	public void cycle() {
		if (autoCycle) {
			whichCycle = 0;
			autoCycleText = "ALL CYCLE (CYCLE)";
			delaySystem.delay("next_cycle", Name, 1, delegate{option_2();});
		}
	}

	/// <summary>
	/// Sends each color to the single LED numbered by whichSubOption and re-arms itself every 0.5.
	/// </summary>
	public void option_3() {  //cycle
		if (whichCycle == 0) {
			pinAPI.led_color_send((byte)whichSubOption, 255, 0, 0);
			whichCycle = 1;
		}
		else if (whichCycle == 1) {
			pinAPI.led_color_send((byte)whichSubOption, 0, 255, 0);
			whichCycle = 2;
		}
		else if (whichCycle == 2) {
			pinAPI.led_color_send((byte)whichSubOption, 0, 0, 255);
			whichCycle = 3;
		}
		else if (whichCycle == 3) {
			pinAPI.led_color_send((byte)whichSubOption, 128, 128, 128);
			whichCycle = 0;
		}
		delaySystem.delay("next_cycle", Name, 0.5f, delegate{option_3();});
	}

	public bool flasherTest() {
		return true;
	}

	public void update_display() {
		// Items from the previous call are removed, except on the first call.
		if (!firstDraw) {
			game.display.empty_base_trashes();
		} else {
			firstDraw = false;
		}
		game.display.baseTextFlat("menu_title", game.TCMoffwhite, -20, 0, 8, "LIGHT TESTS", 640, 70, 0, 0, 1999, "center", "TCM_1", false, "appendText_DH_flat");
		game.display.baseImage("menu_arrow_yellow", -640, 145, -2);
		game.display.baseImage("menu_arrow_green", -640, 145, -2);

		// The selected entry is always the top row at y 145, with following entries 50 apart, at
		// most 10 rows. With index 12 of 14 entries, rows fall at 145 and 195; then tmpid reaches
		// 14 and the loop stops.
		int tmpid = index;
		while (true) {
			int j = 145;
			string color = "";
			string number = "";
			string effectString = "";
			for (int i = 0; i < 10; i++) {
				color = "";
				number = "";
				effectString = "";
				// Only the top row gets a color name and, for the insert test, the insert label
				// and number.
				if (j == 145) {
					if (isRGB[tmpid]) {
						color = colorString[colorIndex];
					}
					if (index == 2) {
						number = LightConfig.getLightLabel(testInsert) + " # " + testInsert.ToString();
						effectString = lightTest[tmpid] + " (" + color + ")";
					}
				}
				
				if (index == 2 && j == 145) {
					game.drawItemLight(subOption, j, effectString, number);
				}
				else {
					game.drawItem(subOption, j, lightTest[tmpid], color, number);
				}
				j += 50;
				tmpid += 1;
				if (tmpid == lightTest.Count) {
					break;
				}
			}
			break;
		}
		
		if (subOption) {
			// Range(0, 1000) yields 0 to 999, so 993 to 999 give the alternate label, 7 in 1000.
			if (UnityEngine.Random.Range(0, 1000) > 992) {
				game.contextControls("BACK", "SELECT INSERT", "THROW CRITTER");
			} else {
				game.contextControls("BACK", "SELECT INSERT", "TOGGLE COLORS");
			}
			game.display.update_image("menu_arrow_yellow", -640, 145);
			game.display.update_image("menu_arrow_green", 50, 145);
		} else {
			// Outside a sub-option the yellow arrow marks the top row; inside one, the green arrow
			// does.
			game.contextControls("BACK TO MAIN MENU", "CHOOSE TEST", doesWhat[index]);
			game.display.update_image("menu_arrow_yellow", 60, 145);
			game.display.update_image("menu_arrow_green", -640, 145);
		}
	}
}
