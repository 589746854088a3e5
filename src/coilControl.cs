/*
 * Keeps a registry of the machine's 24 coils by name and pushes their pulse and hold settings to
 * each coil object. createCoils fixes the names, and each name's hardware number comes from one
 * column of coilMapping, with the row chosen by pinAPI.systemWhichArray. apply_settings then reads
 * the game's coil_settings and configures each coil through updateCoilSettings, which turns a
 * hardware number back into a name by scanning the dictionary. createCoils must run before
 * apply_settings or the lookup helpers, and apply_settings must run before troPulse or troHold,
 * because those read the stored game reference.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class coilControl {

	/// <summary>
	/// Set only by apply_settings; troPulse and troHold dereference it, so they throw
	/// NullReferenceException if called before it.
	/// </summary>
	static pinballController game;
	/// <summary>
	/// Keyed by coil name; each coil carries its hardware number in index, which the reverse
	/// lookups below search linearly.
	/// </summary>
	public static Dictionary<string, coil> coils = new Dictionary<string, coil>();

	/// <summary>
	/// The four flipper power fields hold the high setting rescaled from percent to 0-255 by
	/// apply_settings; they stay 0 until then.
	/// </summary>
	public static int leftFlipperPower   = 0;
	public static int rightFlipperPower  = 0;
	public static int upperLeftFlipperPower   = 0;
	public static int upperRightFlipperPower  = 0;

	/// <summary>
	/// Stored as read from settings; this class does not send it to any coil.
	/// </summary>
	public static byte left_middle_scoop_high_pulse_time;
	public static byte softKnockerPulse = 0;
	/// <summary>
	/// The defaults of 5 and 13 hold only until apply_settings overwrites them from settings.
	/// </summary>
	public static byte launchLowest = 5;
	public static byte launchHighest = 13;
	public static byte magnetHoldDuty = 0;
	public static byte magnetCatchDuty = 0;

	/// <summary>
	/// Row selector for coilMapping; only 0 and 1 are valid rows, and any other value makes every
	/// mapping access throw IndexOutOfRangeException.
	/// </summary>
	static int coilWiring = 0;

	// A mapping of coil numbers, mapping coil names to numbers,
	// one row for each hardware wiring
	static int[,] coilMapping =  { 
		{ 0, 1, 2, 3, 19, 20, 14, 15, 16, 9, 4, 5, 6, 7, 8, 10, 11, 12, 13, 17, 18, 21, 22, 23 },
		{ 16, 23, 20, 18, 1, 2, 8, 10, 0, 13, 19, 6, 22, 21, 3, 17, 9, 12, 15, 4, 7, 5, 14, 11 }
	};
	
	static coilControl() {
		// The dictionary is still empty at this point; createCoils fills it.
		coils.Clear();
		coilWiring = pinAPI.systemWhichArray;
		Debug.Log ("Coil mapping to " + coilWiring + " system");
	}

	// Coils can be referenced either by a string (the names of the coil, such as "trough")
	// or by an int (number of the coil).
	public static void createCoils() {
		// Each name has a fixed column, and the value comes from the wiring row: leftflipperhigh
		// uses column 4, giving hardware coil 19 on row 0 and 1 on row 1. Each row holds every
		// number from 0 to 23 once, so the reverse lookups find exactly one name. Calling this a
		// second time throws ArgumentException from Dictionary.Add on the first duplicate key.
		coils.Add ("upperflipper_left", new coil(		(byte)coilMapping[coilWiring,           0] ) );
		coils.Add ("upperflipper_left_low", new coil(	(byte)coilMapping[coilWiring,           1] ) );
		coils.Add ("upperflipper_right", new coil(		(byte)coilMapping[coilWiring,           2] ) );
		coils.Add ("upperflipper_right_low", new coil(	(byte)coilMapping[coilWiring,           3] ) );
		coils.Add ("leftflipperhigh", new coil(			(byte)coilMapping[coilWiring,           4] ) );
		coils.Add ("leftflipperlow", new coil(			(byte)coilMapping[coilWiring,           5] ) );
		coils.Add ("rightflipperhigh", new coil(		(byte)coilMapping[coilWiring,           6] ) );
		coils.Add ("rightflipperlow", new coil(			(byte)coilMapping[coilWiring,           7] ) );
		coils.Add ("left_sling_coil", new coil(			(byte)coilMapping[coilWiring,           8] ) );
		coils.Add ("right_sling_coil", new coil(		(byte)coilMapping[coilWiring,           9] ) );
		coils.Add ("upper_PF_VUK", new coil(			(byte)coilMapping[coilWiring,          10] ) );
		coils.Add ("drop_reset_up", new coil(			(byte)coilMapping[coilWiring,          11] ) );
		coils.Add ("diverter", new coil(				(byte)coilMapping[coilWiring,          12] ) );
		coils.Add ("rear_door_scoop", new coil(			(byte)coilMapping[coilWiring,          13] ) );
		coils.Add ("drop_knock_down", new coil(			(byte)coilMapping[coilWiring,          14] ) );
		coils.Add ("magnet", new coil(					(byte)coilMapping[coilWiring,          15] ) );
		coils.Add ("autofire", new coil(				(byte)coilMapping[coilWiring,          16] ) );
		coils.Add ("trough", new coil(					(byte)coilMapping[coilWiring,          17] ) );
		coils.Add ("right_stop_post", new coil(			(byte)coilMapping[coilWiring,          18] ) );
		coils.Add ("meat_grinder_divert", new coil(		(byte)coilMapping[coilWiring,          19] ) );
		coils.Add ("left_middle_scoop", new coil(		(byte)coilMapping[coilWiring,          20] ) );
		coils.Add ("left_front_scoop", new coil(		(byte)coilMapping[coilWiring,          21] ) );
		coils.Add ("knocker", new coil(					(byte)coilMapping[coilWiring,          22] ) );
		coils.Add ("shaker", new coil(					(byte)coilMapping[coilWiring,          23] ) );
	}

	public static void apply_settings(pinballController gameLink) {

		// Re-reads the wiring row in case it changed after the static constructor ran; the coils
		// themselves keep the numbers createCoils gave them.
		coilWiring = pinAPI.systemWhichArray;
		game = gameLink;
		updateCoilSettings ( (byte)coilMapping[coilWiring, 0], (byte)game.coil_settings.upperflipper_left_high.value);
		// Converts percent to 0-255 in integer math: a setting of 60 gives 60*255 = 15300, then
		// /100 = 153, and 100 gives 255. The byte cast limits the input to 0-255, so inputs above
		// 100 give results above 255.
		upperLeftFlipperPower = (byte)game.coil_settings.upperflipper_left_high.value;
		upperLeftFlipperPower *= 255;
		upperLeftFlipperPower /= 100;
		updateCoilSettings ( (byte)coilMapping[coilWiring, 1], (byte)game.coil_settings.upperflipper_left_low.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring, 2], (byte)game.coil_settings.upperflipper_right_high.value);
		upperRightFlipperPower =(byte)game.coil_settings.upperflipper_right_high.value;
		upperRightFlipperPower *= 255;
		upperRightFlipperPower /= 100;
		updateCoilSettings ( (byte)coilMapping[coilWiring, 3], (byte)game.coil_settings.upperflipper_right_low.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring, 4], (byte)game.coil_settings.leftflipperhigh.value);
		leftFlipperPower = (byte)game.coil_settings.leftflipperhigh.value;
		leftFlipperPower *= 255;
		leftFlipperPower /= 100;
		updateCoilSettings ( (byte)coilMapping[coilWiring, 5], (byte)game.coil_settings.leftflipperlow.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring, 6], (byte)game.coil_settings.rightflipperhigh.value);
		rightFlipperPower = (byte)game.coil_settings.rightflipperhigh.value;
		rightFlipperPower *= 255;
		rightFlipperPower /= 100;
		updateCoilSettings ( (byte)coilMapping[coilWiring, 7], (byte)game.coil_settings.rightflipperlow.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring, 8], (byte)game.coil_settings.leftsling.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring, 9], (byte)game.coil_settings.rightsling.value);

		updateCoilSettings ( (byte)coilMapping[coilWiring,    10], (byte)game.coil_settings.upper_PF_VUK.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    11], (byte)game.coil_settings.drop_reset_up.value);
		// These coils get a hold pulse and hold PWM after the start pulse; the others take the
		// defaults of 100 start PWM and no hold.
		updateCoilSettings ( (byte)coilMapping[coilWiring,    12], (byte)game.coil_settings.diverter.value, 100, 700, (byte)30);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    13], (byte)game.coil_settings.rear_door_scoop.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    14], (byte)game.coil_settings.drop_knock_down.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    15], (byte)game.coil_settings.magnet.value, 100, 0, (byte)20);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    16], (byte)game.coil_settings.autofire.value);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    17], (byte)game.coil_settings.trough.value, 100, 750, (byte)30);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    18], (byte)game.coil_settings.right_stop_post.value, 100, 700, (byte)20);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    19], (byte)game.coil_settings.meat_grinder_divert.value, 100, 2000, (byte)30);
		updateCoilSettings ( (byte)coilMapping[coilWiring,    20], (byte)game.coil_settings.left_middle_scoop.value);
		left_middle_scoop_high_pulse_time = (byte)game.coil_settings.left_middle_scoop_high.value;
		updateCoilSettings ( (byte)coilMapping[coilWiring,    21], (byte)game.coil_settings.left_front_scoop.value);
		softKnockerPulse = (byte)game.coil_settings.knockerSoft.value;
		updateCoilSettings ( (byte)coilMapping[coilWiring,    22], (byte)game.coil_settings.knocker.value);
		// The shaker is the only coil here with a start PWM below 100.
		updateCoilSettings ( (byte)coilMapping[coilWiring,    23], (byte)game.coil_settings.shaker.value, (byte)50, 250, (byte)25);
		
		// These four values are stored for use elsewhere and are not sent to a coil here.
		launchLowest = (byte)(game.coil_settings.launchLowest.value);
		launchHighest = (byte)(game.coil_settings.launchHighest.value);
		magnetHoldDuty = (byte)(game.coil_settings.magnetHoldDuty.value);
		magnetCatchDuty = (byte)(game.coil_settings.magnetCatchDuty.value);
	}

	/// <summary>
	/// Resolves the hardware number to a name with getCoilStringByIndex, then configures that coil.
	/// If createCoils has not run, the name is null and the dictionary indexer throws
	/// ArgumentNullException.
	/// </summary>
	static void updateCoilSettings(byte coilNum, byte coilStartPulse, byte coilStartPWM = 100, int coilHoldPulse = 0, byte coilHoldPWM = 0) {
		coils[getCoilStringByIndex(coilNum)].configureCoil(coilStartPulse, coilStartPWM, coilHoldPulse, coilHoldPWM);
	}

	/// <summary>
	/// Reconfigures the trough with only its start pulse, dropping the 750/30 hold that
	/// apply_settings and troHold give it.
	/// </summary>
	public static void troPulse() {
		// Pulse trough coil
		updateCoilSettings ( (byte)coilMapping[coilWiring, 17], (byte)game.coil_settings.trough.value);
	}

	public static void troHold() {
		// Restores the same hold values that apply_settings uses for the trough.
		updateCoilSettings ( (byte)coilMapping[coilWiring, 17], (byte)game.coil_settings.trough.value, 100, 750, 30);
	}

	/// <summary>
	/// Returns the showInSettings flag of the coil with this hardware number, or false when no coil
	/// has it.
	/// </summary>
	public static bool showSetting(byte findIndex) {
		foreach (KeyValuePair<string, coil> keypair in coils) {
			if (keypair.Value.index == findIndex)
				return keypair.Value.showInSettings;
		}
		return false;
	}

	/// <summary>
	/// Scans every entry in turn and returns null when no coil has this number.
	/// </summary>
	public static string getCoilStringByIndex(byte index) {
		foreach (KeyValuePair<string, coil> keypair in coils) {
			if (keypair.Value.index == index)
				return keypair.Key;
		}
		return null;
	}

	// Used to display coil names in the settings
	public static string[] get_coil_names() {
		List<string> coil_names = new List<string>();
		foreach (KeyValuePair<string, coil> keypair in coils) {
			coil_names.Add(keypair.Key);
		}
		return coil_names.ToArray();
	}

	/// <summary>
	/// Both name lookups throw KeyNotFoundException for a name that createCoils did not add.
	/// </summary>
	public static byte getPulse(string coilName) {
		return coils[coilName].mainPulse;
	}

	public static byte getNumber(string coilName) {
		return coils[coilName].index;
	}

	public static coil getCoil(byte coilNum) {
		// Numbers above 23 are rejected before the search; a number in range returns null only if
		// createCoils has not added that coil.
		if (coilNum > 23)
			throw new ArgumentException("Coil number must be betwee 0 and 23");
		foreach (KeyValuePair<string, coil> keypair in coils) {
			// The match is returned through a second lookup by key, which yields the same object
			// as keypair.Value.
			if (keypair.Value.index == coilNum)
				return coils[keypair.Key];
		}
		return null;
	}

	/// <summary>
	/// Calls disable on every registered coil and leaves the stored settings fields unchanged.
	/// </summary>
	public static void turnOffAllCoilsAndHolds() {
		foreach (KeyValuePair<string, coil> keypair in coils) {
			keypair.Value.disable();
		}
	}

}
