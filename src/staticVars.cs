/*
 * Static lookup tables that turn string keys into asset descriptions for the display code.
 * Animations passes a per-key literal of the form key:path, with extra colon fields for some
 * entries, to vpapi.game.parserData and returns what that produces as a dynamic value. getVideoURL
 * maps a video key to the string that vplayer assigns to a VideoPlayer url. Both methods are plain
 * switches and keep no state of their own. vplayer reaches them through its getURL and Animations
 * wrappers and reads members such as filename, x_loc, persistant and sprite_ from the Animations
 * result.
 */
using System;

#region global static vars

/// <summary>
/// store all your static vars for your mods in this class
/// </summary>
/// 
public static class staticVars
{
	//set this to true at beginning of each game, its set false at specific points for recovery handling
	public static Boolean firstBoot = true;

	/* ****************************************************************************************
	 animations use a key followed by a set of strings separated by colons, eg animations("key")
	strings are
	path: path to folder where files are location, relative to the Assets/Resources folder
	isSequence: "1" or ""
	frameRate: frame rate in format "XXfps"
	anchorXY: x and y anchor eg: "25x30"
	
	if isSequence, loopPoint is the last frame of animation, "196" is last frame
	
	numSeqZeros: the amount of leading zeros in the file name - eg: 000 numZeros = 3, 00000 = 5
    seqStartFrame: the frame number of the first frame in sequence
    
    if NOT isSequence, then specify the file name without an extension
     */
    
    
	static public dynamic Animations(string key)
	{
		// Starts as a one-element string array so the default branch can store the NO_DATA marker
		// in slot 0; every other branch replaces it with the parserData result. Because the
		// variable is dynamic, a caller that reads members such as filename or x_loc from the
		// NO_DATA array gets a run-time binder exception rather than a compile error, so an
		// unknown key must not reach those reads.
		dynamic data = new string[1];
		
		// Each branch resets i to 0 and passes it with a postfix increment, so parserData receives
		// 0 every time: i = 0; f(i++) passes 0 and leaves i at 1 when the method returns.
		int i = 0;
		// Matching is exact and case-sensitive on the whole key. A null key matches no constant
		// label and also fails the string type pattern further down, so it falls through to
		// default.
		switch (key)
		{
            
            // detachball (right outlane)
		case "file1":
			// Each literal repeats its own key before the first colon and puts the path after it.
			// file1, file9 to file13, file16 and file17 all name the same Full_Ball image, so they
			// give the same asset under different keys.
			i = 0; data = vpapi.game.parserData("file1:Full_Ball_A022_.png", i++);
			break;
            
            //!!!active rollover: Amy/priority rollovers, main rollovers (center lanes) amy_rollover amy_box amy_paint amy_lineup
		case "file2":
			// Shares its folder pattern with file3, file4, file7 and file8, which differ only in
			// the number before _p0(Loop).
			i = 0; data = vpapi.game.parserData("file2:Box_p0(Loop)_A/Comp 1_", i++);
			break;
            
            //!!!left spinner: amy_spinner
		case "file3":
			i = 0; data = vpapi.game.parserData("file3:7_p0(Loop)_A/Comp 1_", i++);
			break;
            
            //rocket left/right shots:
		case "file4":
			i = 0; data = vpapi.game.parserData("file4:8_p0(Loop)_A/Comp 1_", i++);
			break;
            
		case "file5":
			// file5 and file6 name a single numbered frame with its .png extension rather than a
			// prefix ending in an underscore, so each points at one fixed file.
			i = 0; data = vpapi.game.parserData("file5:079-Left_Side_A/Comp 1.00000.png", i++);
			break;

		case "file6":
			i = 0; data = vpapi.game.parserData("file6:080-Right_Side_A/Comp 1.00000.png", i++);
			break;

		case "file7":
			i = 0; data = vpapi.game.parserData("file7:9_p0(Loop)_A/Comp 1_", i++);
			break;

		case "file8":
			i = 0; data = vpapi.game.parserData("file8:10_p0(Loop)_A/Comp 1_", i++);
			break;

		case "file9":
			i = 0; data = vpapi.game.parserData("file9:Full_Ball_A022_.png", i++);
			break;

		case "file10":
			i = 0; data = vpapi.game.parserData("file10:Full_Ball_A022_.png", i++);
			break;

		case "file11":
			i = 0; data = vpapi.game.parserData("file11:Full_Ball_A022_.png", i++);
			break;

		case "file12":
			i = 0; data = vpapi.game.parserData("file12:Full_Ball_A022_.png", i++);
			break;

		case "file13":
			i = 0; data = vpapi.game.parserData("file13:Full_Ball_A022_.png", i++);
			break;

		case "file14":
			 // The only entry with a third colon field: a video file name followed by its frame
			 // rate, here 25.0fps.
			 i = 0; data = vpapi.game.parserData("file14:elements.mp4:25.0fps", i++);
			break;

		case "file15":
			 // A bare prefix with no folder part, unlike the entries ending in A/Comp 1_.
			 i = 0; data = vpapi.game.parserData("file15:Comp 5_", i++);
			break;

		case "file16":
			i = 0; data = vpapi.game.parserData("file16:Full_Ball_A022_.png", i++);
			break;

		case "file17":
			i = 0; data = vpapi.game.parserData("file17:Full_Ball_A022_.png", i++);
			break;
            
            //no voice popup female
		case "file18":
			// file18 and file19 hold identical paths, so both popups resolve to the same art and
			// differ only in the key written into the literal.
			i = 0; data = vpapi.game.parserData("file18:modeAward_p0_A/Comp 1_", i++);
			break;
            //no voice popup male
		case "file19":
			i = 0; data = vpapi.game.parserData("file19:modeAward_p0_A/Comp 1_", i++);
			break;

		// The keys the modes use; a prefix stands for the numbered keys built from it. Their art is
		// missing, so each is the blank placeholder image.
		case "balance_strip": case "BBQ_arrow": case "BBQ_B": case "BBQ_Q": case "blackArrow":
		case "blackBall": case "blade_2": case "blood_splatter": case "blueArrow": case "bottom_stripe":
		case "chase_thumb": case "cook_card": case "cook_thumb": case "crosshair_menu":
		case "dinner_thumb": case "door_mode_start_slip": case "EB_thumb": case "family_thumb":
		case "franklin_BG": case "franklin_black": case "franklin_FG": case "franklin_thumb":
		case "grandpa_card": case "grandpa_thumb": case "grave_thumb": case "greenArrow": case "head_cook":
		case "head_grandpa": case "head_hitch": case "head_leatherface": case "hitch_thumb":
		case "hitchhiker_card": case "hook_progress_BG": case "hook_progress_FG":
		case "hook_progress_red_BG": case "info_slice": case "item_selector": case "itemSoldout":
		case "jerry_thumb": case "kirk_thumb": case "leatherface_card": case "leatherface_thumb":
		case "lower_slice": case "lower_slice_money": case "lower_slice_shot": case "machine_BG":
		case "machine_cover": case "magentaArrow": case "map_cook": case "map_family":
		case "map_gasStation": case "map_grandpa": case "map_graveyard": case "map_hitch":
		case "map_leatherface": case "map_nightChase": case "map_woods": case "meat_BG":
		case "meat_letter_a": case "meat_letter_e": case "meat_letter_m": case "meat_letter_t":
		case "menu_arrow_green": case "menu_arrow_yellow": case "meter_background_small":
		case "meter_block_red": case "meter_block_red_small": case "meter_block_white":
		case "meter_block_white_small": case "meter_block_yellow": case "meter_block_yellow_small":
		case "meter_lines": case "mode_select_arrow": case "order_check": case "pam_graph_BG":
		case "pam_graph_FG": case "player_1-2_active": case "player_1-2_inactive":
		case "player_3-4_active": case "player_3_inactive": case "player_4_inactive":
		case "progress_bar_BG": case "redArrow": case "sale_strip": case "sally_thumb": case "silverBall":
		case "skillshot_arrow_color": case "skillshot_BG": case "skillshot_glass": case "skillshot_needle":
		case "skillShotArrowBlack": case "skull_off": case "skull_on": case "store_left":
		case "store_right": case "store_select": case "store_thumb": case "tcm_playfield":
		case "tempBottom": case "tempNeedle": case "tempTop": case "upper_left_slip":
		case "upper_right_slip": case "whiteArrow": case "woods_thumb": case "x_out": case "yellowArrow":
		// Array.Exists runs key.StartsWith, bound as a predicate, over the prefix list, so any key
		// beginning with one of the prefixes, such as hook_3 or temp_12, joins this section. Keys
		// also listed by name above, such as hook_progress_BG, land in the same section either
		// way. The shared literal is built as key plus a colon, so the key embedded in it always
		// matches the key that was asked for.
		case string _ when Array.Exists(new[] { "hook_", "progress_bar_", "build_arrow_", "freeze_arrow_",
			"meat_slice_", "item_", "temp_" }, key.StartsWith):
			i = 0; data = vpapi.game.parserData(key + ":images/blank.png", i++);
			break;

		default:
			// Unknown keys never call parserData; the caller gets back the array with NO_DATA in
			// slot 0.
			data[0] = "NO_DATA";
			break;
		}
		
		// Returned as dynamic, so each caller binds member names at run time against whatever
		// parserData produced.
		return data;
	}
	
	
	/// <summary>
	/// Matching is exact and case-sensitive. A null key matches no constant and fails the string
	/// type pattern, so it returns off.
	/// </summary>
	static public string getVideoURL(String whichVideo)
	{
		switch (whichVideo)
		{
		// video1 to video15 return names with no folder or extension, unlike the placeholder
		// below, which is a full path ending in .mp4.
		case "video1":
			return "cosmicOpen";

		case "video2":
			return "elements_p04";

		case "video3":
			return "elements_p45";

		case "video4":
			return "elements_p56";

		case "video5":
			return "elements_p60";

		case "video6":
			return "elements_p58";

		case "video7":
			return "launchBuild";

		case "video8":
			return "BdropDown";

		case "video9":
			return "Bdeadend";

		case "video10":
			return "balls123";

		case "video11":
			return "detachAmy";

		case "video12":
			return "tagTeam";

		case "video13":
			return "timeWarp";

		case "video14":
			return "multiball";

		case "video15":
			return "superjets";

		// game_over maps to itself.
		case "game_over":
			return "game_over";
				
		// The keys the modes use; a prefix stands for the numbered keys built from it. Their video is
		// missing, so each plays the blank placeholder.
		case "advance_BBQ": case "attract_dialog": case "attract_ford": case "attract_grand":
		case "attract_lastgame_long": case "attract_lastgame_short": case "attract_roadkill":
		case "attract_swing": case "attract_top5": case "ball_saved_m": case "blackVideo":
		case "bonus_ball_ending": case "bonus_ball_scare": case "bonus_BG_1_A": case "bonus_BG_1_B":
		case "bonus_BG_2_A": case "bonus_BG_2_B": case "bonus_BG_3_A": case "bonus_BG_3_B":
		case "bonus_combo_timeout": case "bonus_final_lock_made": case "bonus_launch_BG":
		case "bonus_lock_made": case "bonus_made_combo": case "bonus_start_combo": case "bucketIncrease":
		case "bucketVUKit": case "build_cook_A": case "build_cook_B": case "burnt":
		case "character_select_start": case "charSelect_BG": case "chaseJackpotBuild": case "chaseMBstart":
		case "collected_BBQ": case "collected_BBQ_order": case "combo_prompt_BG": case "cook_hurry_up_BG":
		case "cook_phase2_start": case "cook_select": case "cook_spinner_prompt_BG": case "cop_slowed":
		case "customerLured": case "customerMontage": case "dinner_C1_A": case "dinner_C1_B":
		case "dinner_C2_A": case "dinner_C2_B": case "dinner_C3_A": case "dinner_C3_B":
		case "dinner_door_A": case "dinner_door_B": case "dinner_MB_prompt_A": case "dinner_MB_prompt_B":
		case "dinner_MB_prompt_C": case "dinner_MB_prompt_D": case "dinnerCourseComplete":
		case "dinnerMBstartX": case "dinnerModeStart": case "dinnerServed": case "dinnerShutdownWait":
		case "door_manual": case "door_timeout_MB": case "doorAddABallLit": case "doorMagnaCaught":
		case "doorMagnaHoldHurryUpPrompt": case "doorMagnaHoldPrompt": case "doorMagnaReady":
		case "doorModeAdvance": case "doorMultiballPrompt": case "doorReleased": case "doorSuperAdvance":
		case "doorTimedOut": case "doorValueSplashBG": case "dropHurryUpBG": case "dummyBuild":
		case "eatingMeat": case "eternalMBover": case "extra_ball_collected": case "eyeballCollectLeft":
		case "eyeballCollectRight": case "eyeballLeft": case "eyeballRight": case "family_phase_1_A":
		case "family_phase_1_B": case "family_phase_2_A": case "family_phase_2_B": case "familyEscape":
		case "familyFound": case "familyModeStart": case "familyNothing": case "familyProgress1":
		case "familyProgress2": case "familyProgress3": case "familyTimeout": case "fangclub":
		case "franklin_ball_added": case "franklin_chase_0": case "franklin_chase_1":
		case "franklin_chase_2": case "franklin_chopping_DOOR": case "franklin_chopping_DOOR_PROMPT":
		case "franklin_chopping_SLICE": case "franklin_search_A": case "franklin_search_B":
		case "franklinMBstart": case "franklinModeStart": case "franklinNewPath": case "franklinShutdown":
		case "freezerShotBuild": case "freezerShotsCollected": case "frenzy_super_jackpot":
		case "gasBallDecrement": case "gasChase_MB_prompt_A": case "gasChase_MB_prompt_B":
		case "gasChase_MB_prompt_C": case "gasChase_MB_prompt_D": case "gasChaseModeStart":
		case "gasChasePhase1_makeShot": case "gasChasePhase1_makeShotLast": case "gasChasePhase1_promptA":
		case "gasChasePhase1_promptA_D": case "gasChasePhase1_promptB": case "gasChasePhase1_promptB_D":
		case "gasChasePhase2_promptA": case "gasChasePhase2_promptA_D": case "gasChasePhase2_promptB":
		case "gasChasePhase2_promptB_D": case "gasChasePhase2Start": case "gasChasePhase3Start":
		case "gasChaseProgress1": case "gasChaseProgress2": case "gasProgress1": case "gasProgress2":
		case "gasProgressSell": case "gasStartLure": case "general": case "generatorFound":
		case "grandpa_bad_switch": case "grandpa_bonus_BG": case "grandpa_build_suck":
		case "grandpa_chase_caught": case "grandpa_chase_prompt": case "grandpa_door_A":
		case "grandpa_door_B": case "grandpa_select": case "grandpa_sneak_bonus":
		case "grandpa_switches_BG": case "grandpaBloodSuckedDry": case "grandpaBloodSuckedFinal":
		case "grandpaModeStart": case "grandpaProgress1": case "grandpaProgress2":
		case "grandpaShutdownWait": case "grave_busted": case "grave_complete_0": case "grave_complete_1":
		case "grave_complete_last": case "grave_danger": case "grave_select": case "graveModeStart":
		case "graveProgress1": case "graveProgress2": case "graveProgress3": case "grinderDivertedMB":
		case "grinderSuperMB": case "hitch_select": case "hitch_start_B": case "hitchBuild":
		case "hitchFlag_A": case "hitchFlag_B": case "hitchMB_A": case "hitchMB_B": case "hitchMBstartNew":
		case "hitchProgress1": case "hitchProgress2": case "hitchProgress3": case "hitchRideA":
		case "hitchRideB": case "hitchRideHitched": case "hook_ball_locked": case "hook_ball_VUK_pre":
		case "hook_MB_paper": case "hook_MB_start": case "hook_value_build": case "jerry_combo_ready":
		case "jerry_ComboTimeout": case "jerry_freezer": case "jerry_hunt_1": case "jerry_hunt_2":
		case "jerry_hunt_3": case "jerryEscaped": case "jerryFreezerJackpot": case "jerryHouseFound":
		case "jerryKilled": case "jerryPrompt1_A": case "jerryPrompt1_B": case "jerryPrompt1_C":
		case "jerryPrompt1_D": case "jerryStart": case "kirk_JP_build": case "kirk_MB_prompt_A":
		case "kirk_MB_prompt_B": case "kirk_slice_done": case "kirk_slice_left": case "kirk_slice_right":
		case "kirkChainsawStart": case "kirkEnterDoor_A": case "kirkEnterDoor_B": case "kirkEnterDoor_C":
		case "kirkJackpotPlusHurryUp": case "kirkJackpotPlusOver": case "kirkMBstart": case "kirkSearch_A":
		case "kirkSearch_B": case "kirkModeStart": case "laneSaveBuild": case "laneSaveCollected": case "lastShot_A":
		case "lastShot_B": case "leatherface_phase_1_A": case "leatherface_phase_1_B":
		case "leatherface_phase_1_C": case "leatherface_phase_2_A": case "leatherface_phase_2_B":
		case "leatherface_wait_1": case "leatherface_wait_2": case "leatherface_wait_3":
		case "leatherfaceBuild": case "leatherfaceCashOut": case "leatherfaceChopFinal":
		case "leatherfaceChopHuman": case "leatherfaceCycleRepeat": case "leatherfaceModeStart":
		case "leatherfaceProgress1": case "leatherfaceProgress2": case "leatherfaceProgress3":
		case "leatherfaceStats": case "lf_select": case "lookWhatBrother": case "matchStart":
		case "meat_white_prompt": case "meatZoom": case "menu_align": case "menu_BG": case "mode_total":
		case "multiball_saved_m": case "multiplierHeld": case "mystery_BG": case "mystery_meat_start":
		case "newCookValueLeft": case "newCookValueRight": case "pam_freezer_release": case "pamAdvance":
		case "pamBuild": case "pamDoorPrompt": case "pamDoubleBonus": case "pamDoublePrompt":
		case "pamFreezerLocked": case "pamGrinderLoad": case "pamJackpot": case "pamJackpotGotAll":
		case "pamMBprompt_A": case "pamMBprompt_B": case "pamMBstartX": case "pamModeStart": case "pamShutdownWait":
		case "pamTormented": case "pamTormentSwitches": case "pfMuxEnd": case "pfMuxStart": case "plateA":
		case "plateB": case "playerAdd_1": case "red_map_BG": case "right_orbit_MB_prompt":
		case "sallyBallLost": case "sallyBuildJackpot": case "sallyChase_P2_A": case "sallyChase_P2_B":
		case "sallyEscapeBigShow": case "sallyFinale_A": case "sallyFinale_B":
		case "sallyFinaleBattleStart": case "sallyFinalPhaseStart": case "sallyHammer3":
		case "sallyJackpot": case "sallyLockBallsPrompt1": case "sallyLockBallsPrompt2":
		case "sallyLockBallsPrompt3": case "sallyMuxBuild": case "sallyStart5balls":
		case "sallySuperJackpot": case "sellBBQ": case "sellSoda": case "sellSouvenir": case "sellTank":
		case "skillshot_get": case "skillshot_get_super": case "skillshot_missed": case "statusBG":
		case "storeBG": case "storeModeEnd": case "storeModeStart": case "suckStartX":
		case "superDinnerEyeball": case "superSpinner": case "superSpinnerMux": case "theCookProgress1":
		case "theCookProgress2": case "theCookProgress3": case "cookModeStart": case "theEndA": case "theEndB": case "tilted":
		case "tiltWarning": case "wait4customer": case "woods_combo_active_BG":
		case "woods_combo_chain_BG": case "woods_combo_lit": case "woods_combo_made":
		case "woods_combo_promptA": case "woods_combo_promptB": case "woods_combo_timeout":
		case "woods_final_A": case "woods_final_B": case "woodsDoorCollect": case "woodsModeStart":
		case "woodsPhaseTotals": case "woodsProgress1": case "woodsProgress2": case "woodsProgress3":
		case "wrongPath":
		// The prefix test is a plain StartsWith, so short prefixes catch more than one family:
		// match also takes matchStart, door_ takes door_manual and door_timeout_MB, meat_ takes
		// meat_white_prompt, and grave_complete_ takes grave_complete_0 and grave_complete_last.
		// All of these end up in this same section, so the overlap changes nothing at present. A
		// new key that starts with one of these prefixes but belongs to another section needs a
		// label placed before this one.
		case string _ when Array.Exists(new[] { "bonus_jackpot_", "dinner_jackpot_build_", "familyKill",
			"franklinJackpot", "sally_tie_", "frenzy_jackpot_", "grandpa_chased", "grave_found_",
			"dig_progress_", "hitchhiker_build_", "hitchRideAdvance", "hitchJackpot", "captive_ball_",
			"hook_lock_lit_", "door_", "jerry_hunt_", "jerryKIRK_", "kirkChoppedJackpot", "correctPath",
			"leatherfaceChop", "leatherfaceKill", "franklin_prog_", "playerAdd_", "match", "beef_",
			"meat_", "sallyHammer", "pam_bone_", "grave_complete_" }, whichVideo.StartsWith):
			return "/game/code/assets/video/blank.mp4";

		// Any other key returns off, which vplayer.getURL hands unchanged to VideoPlayer.url.
		default:
			return "off";
		}
	}
}
#endregion
