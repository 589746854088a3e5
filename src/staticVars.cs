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
    
    
	static public String[] Animations(string key)
	{
		// Returned when the key matches no case, so callers can test data[0] against "NO_DATA".
		string[] data = new string[1];
		
		int i = 0;
		// Each case resets i to 0 and passes it post-incremented, so parserData always receives 0
		// here.
		switch (key)
		{
            
            // detachball (right outlane)
		case "file1":
			// The entry string starts with the key and a colon, matching the "key:..." layout in
			// the comment above.
			i = 0; data = vpapi.game.parserData("file1:Full_Ball_A022_.png", i++);
			break;
            
            //!!!active rollover: Amy/priority rollovers, main rollovers (center lanes) amy_rollover amy_box amy_paint amy_lineup
		case "file2":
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
			 // This entry adds a third colon field carrying a frame rate, unlike the two-field
			 // entries around it.
			 i = 0; data = vpapi.game.parserData("file14:elements.mp4:25.0fps", i++);
			break;

		case "file15":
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
			i = 0; data = vpapi.game.parserData("file18:modeAward_p0_A/Comp 1_", i++);
			break;
            //no voice popup male
		case "file19":
			i = 0; data = vpapi.game.parserData("file19:modeAward_p0_A/Comp 1_", i++);
			break;

		default:
			data[0] = "NO_DATA";
			break;
		}
		
		return data;
	}
	
	
	/// <summary>
	/// Maps a logical video key to the name assigned to VideoPlayer.url; an unknown key yields
	/// "off".
	/// </summary>
	static public string getVideoURL(String whichVideo)
	{
		switch (whichVideo)
		{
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

		case "game_over":
			return "game_over";
				
		// Callers get "off" for unknown keys, which is also the idle value stored in
		// whatSplashVideoPlaying.
		default:
			return "off";
		}
	}
}
#endregion
