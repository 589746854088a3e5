using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;
using Newtonsoft.Json;
using TMPro;


//-------------------------
// logic mode class
//-------------------------
public class basegameMode : Mode
{

	public enum gameStates
	{
		attract,
		skillShot,
		standard,
		bonusLaunch,
		modeActive,
		ending,
		drain
	}

	public enum scoreStates
	{
		standard,
		modifier,
		hurryup
	}

	//audio and video assets
	public audio_control grandchamp, highscore1, highscore2, highscore3, highscore, extraballadded;
	private List<int> playerVoiceList = new List<int>();
	private List<string> ballDrainVoice = new List<string>();
	private int ballDrainVoiceIndex;
	//frontend object
	public pinballController game;
	//others
	public bool modestarted;
	private bool arrowDir = true;
	private int multiModeArrowX = 795;
	public int countdown = 0;

	//score boxes
	private int activeY = 720;
	private int activeYtext = 93;
	private int inactiveY = 730;
	private int inactiveYtext = 75;

	private string currentBallSprite;
	private bool ballZoomDir = true;
	private int ballZoom = 100;
	private int zoomTick;
	private bool charZoomDir = true;
	private int charZoom = 100;
	private int charZoomTick;
	private int ballCredY = 585;
	public int comboShowTimer;
	public int comboInfoX = 255;
	public int localTicker;

	//universal thumbnail list
	private List<thumbnailObject> thumbs = new List<thumbnailObject>();
	//new spiffy progress bar columns
	private List<progressColumn> progressColumns = new List<progressColumn>();

	//used in predeath mode to prevent ball bumping at end of ball
	public bool drainSuppress;
	//used to stop base mode updates if another mode is covering the display
	public bool suppressBaseUpdate;
	//score box modifier
	public string scoreModifier = " ";
	//colors on the meter
	private string[] meterColorsFile = {"meter_block_red_small", "meter_block_yellow_small", "meter_block_white_small"};
	//pointer to the meter block for scaleable images
	private GameObject[] comboPez = new GameObject[18];
	//we use much larger text than chunky at full size so using TMPro
	private GameObject comboMuxText;
	//use to store display state
	public gameStates LCDstate;
	public scoreStates scoreState;

	//---------------------------
	// constructor
	//---------------------------
	public basegameMode(pinballController game) : base(game, 100, "basegamemode", "game")
	{
		grandchamp = new audio_control(new List<string> { "grandchamp_1", "grandchamp_2" }, true);
		highscore1 = new audio_control(new List<string> { "highscore1_1" }, true);
		highscore2 = new audio_control(new List<string> { "highscore2_1" }, true);
		highscore3 = new audio_control(new List<string> { "highscore3_1" }, true);
		highscore = new audio_control(new List<string> {
			"highscore_1",
			"highscore_2",
			"highscore_3",
			"highscore_4",
			"highscore_5",
			"highscore_6",
			"highscore_7",
			"highscore_8",
			"highscore_9",
			"highscore_10",
			"highscore_11",
			"highscore_12",
			"highscore_13",
			"highscore_14"
		}, true);
		extraballadded = new audio_control(new List<string> {
			"extraballadded_1",
			"extraballadded_2",
			"extraballadded_3",
			"extraballadded_4",
			"extraballadded_5",
			"extraballadded_6"
		}, true);

		//put pointer to logic mode on class (use in this class only)
		this.game = game;

		//set some vars
		modestarted = false;
		LCDstate = gameStates.attract;

		// These four voice variant indices are shuffled together in evt_player_added.
		playerVoiceList.Add(0);
		playerVoiceList.Add(1);
		playerVoiceList.Add(2);
		playerVoiceList.Add(3);

		//ball drained
		for(int j = 0; j < 20; j++)
		{
			// This builds the names balldrained_0 through balldrained_19.
			ballDrainVoice.Add("balldrained_" + j.ToString());
		}

		//create the 4 thumb objects
		thumbs.Add(new thumbnailObject(game));
		thumbs.Add(new thumbnailObject(game));
		thumbs.Add(new thumbnailObject(game));
		thumbs.Add(new thumbnailObject(game));
	}

	//------------------------
	// display update event
	//------------------------
	public bool evt_update_display()
	{
		//tell frontend clock
		game.displayUpdateTimeCheck();

		//logic states don't contain skillshot v. standard but base does!
		//by state gets priority over priority status in base mode
		switch(LCDstate)
		{
			// LCDstate has to be set before this call, as evt_ball_started does, so the right
			// screen is drawn.
			case gameStates.skillShot:
				//send to bbq mode because should be only one we want to run skillshot
				game.bbqMode.update_display();
				break;
			case gameStates.standard:
				//new enhanced base mode update
				build_progress_display_type3();
				break;
			case gameStates.bonusLaunch:
				//same as above really since bbq handles sequences globally
				game.bbqMode.update_display_bonus_launch();
				break;
			default:
				//kill the thumbnail states here in case something is missed elsewhere
				for(int j = 0; j < 4; j++)
				{
					thumbs[j].enableThumbnail(false);
				}
				break;
		}

		return true;
	}

	//-------------------------
	// mode tick
	//-------------------------
	public override void mode_tick()
	{
		//we can override zoom ticks if balls saved
		int localZoomLimit = 2;
		// A standard or multiball save halves the pulse interval.
		if(game.ballsavemode.standardSaveActive || game.ballsavemode.multiballSaveActive)
		{
			localZoomLimit = 1;
		}

		//special base image updates
		if(++zoomTick >= localZoomLimit)
		{
			zoomTick = 0;

			//here we sync the ball scaling with the frame rate unlike the character scaler below
			if(ballZoomDir)
			{
				// The reversal happens after the step, so the zoom actually swings between 89 and
				// 111.
				if(++ballZoom > 110)
				{
					ballZoomDir = false;
				}
			}
			else
			{
				if(--ballZoom < 90)
				{
					ballZoomDir = true;
				}
			}

			//update zoom
			game.display.scale_image(currentBallSprite, ballZoom);
		}

		//hurry up countdown timer
		if(game.countSeconds && game.flipperAllowCounter)
		{
			//simple tick counter (should be 50 ticks per second)
			if(++localTicker == 50)
			{
				localTicker = 0;
				//process PF MUX timer
				if(game.playfieldMultiplierActive)
				{
					//update count
					if(--game.playfieldMultiplierTimer < 0)
					{
						game.logicMode.endPlayfieldModifierHurryUp();
						//play the buzzer
						audioHelper.playSFX("alarmbell", -1, false, 1f, 0.5f, 1f);
					}
					else
					{
						game.display.update_text("PF_MUX_TIMER", "HURRY UP " + game.playfieldMultiplierTimer.ToString());
						//tick tock (countdown speeds up at some point)
						if(game.tickerSoundPFmux == 0)
						{
							audioHelper.playSFX("tick", -1, false, 1f, 0.5f, 1f);
							game.tickerSoundPFmux = 1;
						}
						else
						{
							audioHelper.playSFX("tock", -1, false, 1f, 0.5f, 1f);
							game.tickerSoundPFmux = 0;
						}
					}
				}
			}
		}

		//only do when updating display
		if(LCDstate != gameStates.standard)
		{
			return;
		}

		//animate mode arrow position
		if(game.doorMode.doorModeCount > 1)
		{
			// The arrow swings between x 794 and 811, one pixel per tick. The builders reset it to
			// 795 each time they draw it.
			if(arrowDir)
			{
				if(++multiModeArrowX > 810)
				{
					arrowDir = false;
				}
			}
			else //left
			{
				if(--multiModeArrowX < 795)
				{
					arrowDir = true;
				}
			}
			game.display.update_image("mode_select_arrow", multiModeArrowX, 46);
		}

		//bars type3 tick update since not constantly updated (may move eventually)
		if(progressColumns.Count > 0)
		{
			foreach(progressColumn thiscol in progressColumns)
			{
				// modeNextSliceActive is passed to every column on each standard-state tick.
				thiscol.tick(game.showTotalsMode.modeNextSliceActive);
			}
		}

		//animate the character face
		if(++charZoomTick == 4)
		{
			charZoomTick = 0;

			if(charZoomDir)
			{
				if(++charZoom > 99)
				{
					charZoomDir = false;
				}
			}
			else
			{
				if(--charZoom < 90)
				{
					charZoomDir = true;
				}
			}

			//update zoom
			game.display.scale_image("currentChar", charZoom);
		}

		//combo mod display timer stuff
		comboShowTimer++;
		if(comboShowTimer == 150)
		{
			//update from combo count
			int thislevel = game.logicMode.meterMuxLevel[game.logicMode.meterMux];
			StringBuilder mod = new StringBuilder(thislevel.ToString());
			mod.Append("X");
			game.display.update_text("comboBar:", "COMBO CASH-IN");
			// A level of 1 shows "NONE" rather than "1X".
			if(thislevel == 1)
			{
				game.display.update_text("comboBarValue:", "NONE");
			}
			else
			{
				game.display.update_text("comboBarValue:", mod.ToString());
			}
		}
		if(comboShowTimer == 300)
		{
			//update from combo
			game.display.update_text("comboBar:", "COMBO BAR VALUE");
			game.display.update_text("comboBarValue:", game.convertScore(game.logicMode.killerCombosTotal));
		}
		if(comboShowTimer == 450)
		{
			comboShowTimer = 0;
			//update from switch
			game.display.update_text("comboBar:", "BONUS MODIFIER");
			game.display.update_text("comboBarValue:", game.getBonusMuxAsString());
		}
	}

	//--------------------
	//progress bars type2
	//--------------------
	public void build_progress_display_type2()
	{
		//write red map with progress bar text and blanks
		//ground coordinate = 0, 439 , -3
		//foreground coordinate = 0, 0, -2
		//foreground coordinate2 = 1280, 0, -2
		game.display.videoBase("red_map_BG", -1);

		//build from current door if active
		string modfile = game.doorMode.doorModeGetCurrent();
		// A null modfile means no door mode is lit, so the lane hint is shown instead.
		if(modfile != null)
		{
			//ground coordinate = 688, 59 , -5
			//foreground coord = 1280, 0, -2
			game.display.baseImage("door_mode_start_slip", 640, 0, -2);
			game.display.baseTextFlat("doorModeStartTextA", game.TCMblack, -5, 0, 4, "DOOR STARTS", 640, 46, 0, 0, 1999, "center");
			game.display.baseTextFlat("doorModeStartTextB", game.TCMblack, -5, 0, 6, modfile, 640, 92, 4, 0, 1999, "center");
			if(game.doorMode.doorModeCount > 1)
			{
				// The arrow is drawn at x -50. mode_tick moves it on screen starting from 795.
				game.display.baseImage("mode_select_arrow", -50, 45, -5);
				multiModeArrowX = 795;
			}
		}
		else
		{
		game.display.baseTextFlat("doorModeStartTextX", game.TCMoffwhite, -5, 0, 5, "ADVANCE LANES", 640, 46, 4, 0, 1999, "center");
		game.display.baseTextFlat("doorModeStartTextY", game.TCMoffwhite, -5, 0, 5, "TO LITE MODES", 640, 92, 0, 0, 1999, "center");
		}

		//boxes
		game.display.baseImage("upper_left_slip", 0, 0, -2);
		game.display.baseImage("upper_right_slip", 1280, 0, -2);

		//hook and locks
		StringBuilder temp;
		if(game.hookLockMode.hookLockCaptiveAdvance)
		{
			// With all 5 locks done and showAll5 off, the box shows the next slot as ready.
			// Otherwise it shows the "hook_" sprite for the count, such as "hook_3".
			if(game.hookLockMode.lockProgress == 5 && !(game.hookLockMode.showAll5))
			{
				game.display.baseTextFlat("hookLockProgress_B", game.TCMblack , -5, 0 , 4 , "HOOK SLOT " + game.hookLockMode.nextLock, 1030 , 46 , 0, 0 , 1999 , "center");
				game.display.baseTextFlat("hookLockProgress_C", game.TCMblack , -5, 0 , 6 , "READY", 1030 , 97 , 4, 0 , 1999 , "center");
				game.display.baseImage("greenArrow", "hookLockArrowFG", 1190, 77, -5, -10, 0, 65535, 4, 0, false, false, 50f);
				game.display.baseImage("blackArrow", "hookLockArrowBG", 1190, 77, -4, -10, 0, 65535, 0, 0, false, false, 50f);
			}
			else
			{
				game.display.baseTextFlat("hookLockProgress_A", game.TCMblack , -5, 0 , 4 , "HOOK LOCK PROGRESS", 1070 , 46 , 0, 0 , 1999 , "center");
				temp = new StringBuilder("hook_");
				temp.Append(game.hookLockMode.lockProgress.ToString());
				game.display.baseImage(temp.ToString(), 1070, 97, -5);
			}
		}

		//mode and combo info
		comboInfoX = 255;
		//custom character images on the left
		string whichChar = game.logicMode.getCharacter();
		// Unknown characters get no head image, and the combo text shifts left to x 210.
		switch(whichChar)
		{
			case "cook":
				game.display.baseImage("head_cook", "currentChar", 72, 68, -5);
				break;
			case "grandpa":
				game.display.baseImage("head_grandpa", "currentChar", 72, 68, -5);
				break;
			case "hitchhiker":
				game.display.baseImage("head_hitch", "currentChar", 72, 68, -5);
				break;
			case "leatherface":
				game.display.baseImage("head_leatherface", "currentChar", 72, 68, -5);
				break;
			default:
				comboInfoX = 210;
				break;
		}
		// These resets make the face restart shrinking from full size and the combo panel cycle
		// restart from the bar value just drawn.
		charZoomDir = false;
		charZoom = 100;
		comboShowTimer = 0;
		game.display.baseTextFlat("comboBar:", game.TCMblack, -3, 0, 3.5f, "COMBO BAR VALUE", comboInfoX, 46, 0, 0, 1999, "center");
		game.display.baseTextFlat("comboBarValue:", game.TCMblack, -3, 0, 5, game.convertScore(game.logicMode.killerCombosTotal), comboInfoX, 90, 0, 0, 1999, "center");
		game.display.baseImage("meter_background_small", 50, 338, -7);
		int blockY = 508;
		for(int i = 0; i < 18 ; i++)
		{
			// Blocks 0-5 use the red file, 6-11 yellow and 12-17 white. meterColorsFile has three
			// entries, which limits the meter to 18 blocks.
			int colorBand = i / 6;
			// The block objects are kept in comboPez so updateComboBarMode0 can toggle them
			// without redrawing. Each block sits 20 px above the previous one, from y 508 up to
			// 508 - 17 * 20 = 168, and all start hidden.
			comboPez[i] = game.display.baseImage(meterColorsFile[colorBand], "small_block_" + i, 50, blockY, -8, 0, 0, 65535, 0, 0, false, false, 100f);
			comboPez[i].SetActive(false);
			blockY -= 20;
		}
		// The combo text starts blank at y -200, off screen, until updateComboBarMode0 places it.
		comboMuxText = game.display.baseTextChunky("combo_super_shot_mux", game.TCMoffwhite, game.TCMblack, -8, 0, 4, " ", 100, -200, 0);
		updateComboBarMode0();


		//per family progress bars
		int xPosLocal = 245;
		int xOffset = 285;

		//map row 0
		if(game.logicMode.hitchhikerEnable)
		{
			drawProgressBar(0, xPosLocal, 480, "HITCHHIKER", game.logicMode.hitchhikerProgress, "map_hitch");
		}
		else
		{
			if(game.logicMode.theCookEnable)
			{
				drawProgressBar(0, xPosLocal, 480, "THE COOK", game.logicMode.theCookProgress, "map_cook");
			}
		}
		xPosLocal += xOffset;

		//map row 1
		if(game.logicMode.gasStationEnable)
		{
			drawProgressBar(1, xPosLocal, 500, "GAS STATION", game.logicMode.gasStationProgress, "map_gasStation");
		}
		else
		{
			if(game.logicMode.grandpaEnable)
			{
				drawProgressBar(1, xPosLocal, 500, "GRANDPA", game.logicMode.grandpaProgress, "map_grandpa");
			}
			else if(game.logicMode.gasChaseEnable)
			{
				drawProgressBar(1, xPosLocal, 500, "NIGHT CHASE", game.logicMode.gasChaseProgress, "map_nightChase");
			}
		}
		xPosLocal += xOffset;

		//map row 2
		if(game.logicMode.leatherfaceEnable)
		{
			drawProgressBar(2, xPosLocal, 480, "LEATHERFACE", game.logicMode.leatherfaceProgress, "map_leatherface");
		}
		else
		{
			if(game.logicMode.familyEnable)
			{
				drawProgressBar(2, xPosLocal, 480, "THE FAMILY", game.logicMode.familyProgress, "map_family");
			}
		}
		xPosLocal += xOffset;

		//map row 3
		if(game.logicMode.woodsChaseEnable)
		{
			drawProgressBar(3, xPosLocal, 500, "WOODS CHASE", game.logicMode.woodsChaseProgress, "map_woods");
		}
		else
		{
			if(game.logicMode.graveEnable)
			{
				drawProgressBar(3, xPosLocal, 500, "GRAVE ROB", game.logicMode.graveProgress, "map_graveyard");
			}
		}

		//lower scores
		draw_base_scores();
	}

	//--------------------
	//progress bars type3
	//--------------------
	public void build_progress_display_type3()
	{
		//write red map with progress bar text and blanks
		game.display.videoBase("red_map_BG", -1);

		//build from current door if active
		string modfile = game.doorMode.doorModeGetCurrent();
		// A null modfile means no door mode is lit, so the lane hint is shown instead.
		if(modfile != null)
		{
			game.display.baseImage("door_mode_start_slip", 640, 0, -5);
			game.display.baseTextFlat("doorModeStartTextA", game.TCMblack, -6, 0, 4, "DOOR STARTS", 640, 46, 0, 0, 1999, "center");
			game.display.baseTextFlat("doorModeStartTextB", game.TCMblack, -6, 0, 6, modfile, 640, 92, 4, 0, 1999, "center");
			if(game.doorMode.doorModeCount > 1)
			{
				// The arrow is drawn at x -50. mode_tick moves it on screen starting from 795.
				game.display.baseImage("mode_select_arrow", -50, 45, -6);
				multiModeArrowX = 795;
			}
		}
		else
		{
		game.display.baseTextFlat("doorModeStartTextX", game.TCMoffwhite, -5, 0, 5, "ADVANCE LANES", 640, 46, 4, 0, 1999, "center");
		game.display.baseTextFlat("doorModeStartTextY", game.TCMoffwhite, -5, 0, 5, "TO LITE MODES", 640, 92, 0, 0, 1999, "center");
		}

		//boxes
		game.display.baseImage("upper_left_slip", 0, 0, -5);
		game.display.baseImage("upper_right_slip", 1280, 0, -5);

		//hook and locks
		StringBuilder temp;
		if(game.hookLockMode.hookLockCaptiveAdvance)
		{
			if(game.hookLockMode.lockProgress == 5 && !(game.hookLockMode.showAll5))
			{
				game.display.baseTextFlat("hookLockProgress_B", game.TCMblack , -6, 0 , 4 , "HOOK SLOT " + game.hookLockMode.nextLock, 1030 , 46 , 0, 0 , 1999 , "center");
				game.display.baseTextFlat("hookLockProgress_C", game.TCMblack , -6, 0 , 6 , "READY", 1030 , 97 , 4, 0 , 1999 , "center");
				game.display.baseImage("greenArrow", "hookLockArrowFG", 1190, 77, -7, -10, 0, 65535, 4, 0, false, false, 50f);
				game.display.baseImage("blackArrow", "hookLockArrowBG", 1190, 77, -6, -10, 0, 65535, 0, 0, false, false, 50f);
			}
			else
			{
				game.display.baseTextFlat("hookLockProgress_A", game.TCMblack , -6, 0 , 4 , "HOOK LOCK PROGRESS", 1070 , 46 , 0, 0 , 1999 , "center");
				temp = new StringBuilder("hook_");
				temp.Append(game.hookLockMode.lockProgress.ToString());
				game.display.baseImage(temp.ToString(), 1070, 97, -6);
			}
		}

		//mode and combo info
		comboInfoX = 255;
		//custom character images on the left
		string whichChar = game.logicMode.getCharacter();
		switch(whichChar)
		{
			case "cook":
				game.display.baseImage("head_cook", "currentChar", 72, 68, -5);
				break;
			case "grandpa":
				game.display.baseImage("head_grandpa", "currentChar", 72, 68, -5);
				break;
			case "hitchhiker":
				game.display.baseImage("head_hitch", "currentChar", 72, 68, -5);
				break;
			case "leatherface":
				game.display.baseImage("head_leatherface", "currentChar", 72, 68, -5);
				break;
			default:
				comboInfoX = 210;
				break;
		}
		charZoomDir = false;
		charZoom = 100;
		comboShowTimer = 0;
		game.display.baseTextFlat("comboBar:", game.TCMblack, -6, 0, 3.5f, "COMBO BAR VALUE", comboInfoX, 46, 0, 0, 1999, "center");
		game.display.baseTextFlat("comboBarValue:", game.TCMblack, -6, 0, 5, game.convertScore(game.logicMode.killerCombosTotal), comboInfoX, 90, 0, 0, 1999, "center");
		game.display.baseImage("meter_background_small", 50, 338, -7);
		int blockY = 508;
		for(int i = 0; i < 18 ; i++)
		{
			int colorBand = i / 6;
			comboPez[i] = game.display.baseImage(meterColorsFile[colorBand], "small_block_" + i, 50, blockY, -8, 0, 0, 65535, 0, 0, false, false, 100f);
			comboPez[i].SetActive(false);
			blockY -= 20;
		}
		comboMuxText = game.display.baseTextChunky("combo_super_shot_mux", game.TCMoffwhite, game.TCMblack, -8, 0, 4, " ", 100, -200, 0);
		updateComboBarMode0();

		//per family progress bars create class and draw new bars  replacing old mid-game stats
		//bar 0
		progressColumns[0].updateProgressObject(0, game.logicMode.hitchhikerEnable, game.logicMode.hitchhikerProgress, game.logicMode.hitchhikerWins);
		progressColumns[0].updateProgressObject(1, game.logicMode.theCookEnable, game.logicMode.theCookProgress, game.logicMode.theCookWins);
		//bar 1
		progressColumns[1].updateProgressObject(0, game.logicMode.gasStationEnable, game.logicMode.gasStationProgress, game.logicMode.gasStationWins);
		progressColumns[1].updateProgressObject(1, game.logicMode.grandpaEnable, game.logicMode.grandpaProgress, game.logicMode.grandpaWins);
		progressColumns[1].updateProgressObject(2, game.logicMode.gasChaseEnable, game.logicMode.gasChaseProgress, game.logicMode.gasChaseWins);
		//bar 2
		progressColumns[2].updateProgressObject(0, game.logicMode.leatherfaceEnable, game.logicMode.leatherfaceProgress, game.logicMode.leatherfaceWins);
		progressColumns[2].updateProgressObject(1, game.logicMode.familyEnable, game.logicMode.familyProgress, game.logicMode.familyWins);
		//bar 3
		progressColumns[3].updateProgressObject(0, game.logicMode.woodsChaseEnable, game.logicMode.woodsChaseProgress, game.logicMode.woodsChaseWins);
		progressColumns[3].updateProgressObject(1, game.logicMode.graveEnable, game.logicMode.graveProgress, game.logicMode.graveWins);

		//attach column screen objects to the base backdrop
		GameObject mainBackdrop = game.display.getBaseParentGO();
		foreach(progressColumn thiscol in progressColumns)
		{
			// Columns are attached to the base backdrop before drawing. They are then snapped to
			// whichever entry is enabled.
			thiscol.attachColumnToBaseLayer(mainBackdrop);
			thiscol.drawProgressObjects();
			thiscol.snapToCurrentEnabled();
		}

		//lower scores
		draw_base_scores();
	}

	//-----------------------------------------------
	// set the mode just completed tag-lite style
	//-----------------------------------------------
	public void setModeJustCompleted(string name)
	{
		// Every column gets the name, and each one decides whether it owns that mode.
		foreach(progressColumn thiscol in progressColumns)
		{
			thiscol.setModeCompletedByName(name);
		}
	}

	//-----------------------------------------------
	// tied to getting killer combos data
	//-----------------------------------------------
	public void updateComboBarMode0()
	{
		//blank out if we have only dummy images (overkill WOD interaction)
		if(comboMuxText == null)
		{
			return;
		}
		//light up active values on combo bar
		int startingPos = 528;
		for(int i = 0; i < 18 ; i++)
		{
			comboPez[i].GetComponent<appendImage>().setBlink(0);
			if(game.logicMode.killerCombosValue[i] > 0)
			{
				// startingPos counts lit blocks rather than reading their positions. With 3 lit
				// blocks it ends at 528 - 60 = 468, which is the y of block 2. It only matches the
				// top lit block when the lit blocks are the lowest ones.
				startingPos -= 20;
				comboPez[i].SetActive(true);
			}
			else
			{
				comboPez[i].SetActive(false);
			}
		}

		//update super shot box at top
		int smallValue = game.logicMode.meterMuxLevel[game.logicMode.meterMux];
		// Below 528 means at least one block is lit.
		if(startingPos < 528)
		{
			//display position variable
			game.display.update_chunky_text("combo_super_shot_mux", smallValue + "X");
			game.display.update_chunky_text_pos("combo_super_shot_mux", 100, startingPos);
		}
		else
		{
			//Blank out and move off screen
			game.display.update_chunky_text("combo_super_shot_mux", " ");
			game.display.update_chunky_text_pos("combo_super_shot_mux", 100, -200);
		}
		// Each rebuild cancels any blink set by updateComboBarMode0Blink.
		game.display.update_chunky_text_blink("combo_super_shot_mux", false);
	}

	//-----------------------------------------------
	// tied to getting killer combos data
	//-----------------------------------------------
	public void updateComboBarMode0Blink(int blinkSpeed)
	{
		//blank out if we have only dummy images (overkill WOD interaction)
		if(comboMuxText == null)
		{
			return;
		}

		//blink lights in combo bar
		for(int i = 0; i < 18 ; i++)
		{
			comboPez[i].GetComponent<appendImage>().setBlink(blinkSpeed);
		}

		//update super shot box at top
		game.display.update_chunky_text_blink("combo_super_shot_mux", true, blinkSpeed);
	}

	//---------------------------------------------
	// draw the proper base mode scores on screen
	//---------------------------------------------
	public void draw_base_scores()
	{
		// The hurry-up state reuses the standard boxes.
		switch(scoreState)
		{
			case scoreStates.standard:
				draw_standard_scores();
				break;
			case scoreStates.modifier:
				draw_modifier_scores();
				break;
			case scoreStates.hurryup:
				draw_standard_scores();
				break;
		}
	}

	//---------------------------------------------
	// draw standard four box style score boxes
	//---------------------------------------------
	public void draw_standard_scores()
	{
		int creditLocal = 0;
		int ballLocal = 0;

		//bottom base credit panel
		game.display.baseImage("bottom_stripe", 620, 640, -6);

		//build the per player image/score stacks
		StringBuilder[] buildScores = new StringBuilder[4];
		bool[] doBonus = new bool[4];
		// The buildScores and doBonus arrays hold four slots, so more than four players would
		// overflow them. Players are numbered from 1, hence i + 1.
		for(int i = 0; i < game.getPlayerCount(); i++)
		{
			//add score
			buildScores[i] = new StringBuilder(Game.convertScore(game.getPlayerScore(i + 1)));
			doBonus[i] = game.getPlayerBonusBall(i + 1);
		}

		//ball count and order of operations
		ballCredY = 585;

		//choose how to display based on player count
		switch(game.getPlayerCount())
		{
			//show in player 1 spot
			case 1:
				//active player box with scaling and score modifier
				game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 408);
				game.display.baseImage("player_1-2_active", 408, activeY, -7);
				// Active score text sits at 720 - 93 = 627, and inactive text at 730 - 75 = 655.
				// Three- and four-player active boxes use y 725 instead of activeY, but their text
				// still uses 627.
				game.display.baseScoreScale(1, 0, -9, buildScores[0].ToString(), 408, activeY - activeYtext);

				//bonus ball info
				if(doBonus[0])
				{
					game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 408, 700, 0, 0, 1999, "center");
				}

				//set other misc numbers
				ballLocal = 795;
				creditLocal = 1240;
				ballCredY = 660;
				break;
			//just like 1P mode but inactive player replaces active player position later
			case 2:
				switch(game.getCurrentPlayer())
				{
					//going to replace first player score with current score if we push start
					//player previously on is in position two
					case 1:
						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 408);

						//active player box with scaling and score modifier
						game.display.baseImage("player_1-2_active", "player_1_BG", 408, activeY, -7);
						game.display.baseScoreScale(1, 0, -9, buildScores[0].ToString(), 408, activeY - activeYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 408, 700, 0, 0, 1999, "center");
						}

						//inactives score states to the original active score state on the previous player
						game.display.baseImage("player_1-2_inactive", "player_2_BG", 1017, inactiveY, -7);
						game.display.baseScoreScale(2, 2, -9, buildScores[1].ToString(), 1017, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1017, 700, 0, 0, 1999, "center");
						}
						//set numbers on right
						ballLocal = 795;
						creditLocal = 1240;
						break;

					case 2:
						//going to move current player score to player on left
						//remember active score state is hidden with p2

						//move original left score into player 1 box
						game.display.baseImage("player_1-2_inactive", "player_1_BG", 263, inactiveY, -7);
						game.display.baseScoreScale(1, 2, -9, buildScores[0].ToString(), 263, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 263, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 872);

						//animate in second player score
						game.display.baseImage("player_1-2_active", "player_2_BG", 872, activeY, -7);
						game.display.baseScoreScale(2, 0, -9, buildScores[1].ToString(), 872, activeY - activeYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 872, 700, 0, 0, 1999, "center");
						}
						//set numbers on left
						ballLocal = 40;
						creditLocal = 478;

						break;
				}
				break;

				//three players
				case 3:
				switch(game.getCurrentPlayer())
				{
					//player one is up first and currently active - replace his box
					case 1:
						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 263);

						//active player box
						game.display.baseImage("player_3-4_active", "player_1_BG", 263, 725, -7);
						game.display.baseScoreScale(1, 1, -9, buildScores[0].ToString(), 263, activeY - activeYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 263, 700, 0, 0, 1999, "center");
						}

						//inactive players
						game.display.baseImage("player_3_inactive", "player_2_BG", 684, inactiveY, -7);
						game.display.baseScoreScale(2, 3, -9 , buildScores[1].ToString(), 684, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 684, 700, 0, 0, 1999, "center");
						}

						game.display.baseImage("player_3_inactive", "player_3_BG", 1061, inactiveY, -7);
						game.display.baseScoreScale(3, 3, -9 , buildScores[2].ToString(), 1061, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1061, 700, 0, 0, 1999, "center");
						}

						//set numbers on right
						ballLocal = 518;
						creditLocal = 1240;
						break;

					//second player just hit start
					case 2:

						//player one always shws whereclse
						game.display.baseImage("player_3_inactive", "player_1_BG", 218, inactiveY, -7);
						game.display.baseScoreScale(1, 3, -9, buildScores[0].ToString(), 218, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 218, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 640);

						//active player on
						game.display.baseImage("player_3-4_active", "player_2_BG", 640, 725, -7);
						game.display.baseScoreScale(2, 1, -9, buildScores[1].ToString(), 640, activeY - activeYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 640, 700, 0, 0, 1999, "center");
						}

						//next player
						game.display.baseImage("player_3_inactive", "player_3_BG", 1061, inactiveY, -7);
						game.display.baseScoreScale(3, 3, -9 , buildScores[2].ToString(), 1061, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1061, 700, 0, 0, 1999, "center");
						}

						//set numbers on left
						ballLocal = 42;
						creditLocal = 1240;

						break;

					//player three just hit start
					case 3:

						//player one always shows here
						game.display.baseImage("player_3_inactive", "player_1_BG", 218, inactiveY, -7);
						game.display.baseScoreScale(1, 3, -9, buildScores[0].ToString(), 218, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 218, 700, 0, 0, 1999, "center");
						}

						//player2 always shows here
						game.display.baseImage("player_3_inactive", "player_2_BG", 595, inactiveY, -7);
						game.display.baseScoreScale(2, 3, -9 , buildScores[1].ToString(), 595, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 595, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 1017);

						//player three active
						game.display.baseImage("player_3-4_active", "player_3_BG", 1017, 725, -7);
						game.display.baseScoreScale(3, 1, -9, buildScores[2].ToString(), 1017, activeY - activeYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1017, 700, 0, 0, 1999, "center");
						}

						//set numbers on left
						ballLocal = 40;
						creditLocal = 764;

						break;
				}
				break;

				//four players
			case 4:
				switch(game.getCurrentPlayer())
				{
					//player one is up first and currently active - replace his box
					case 1:
						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 263);

						//active player box
						game.display.baseImage("player_3-4_active", "player_1_BG", 263, 725, -7);
						game.display.baseScoreScale(1, 1, -9, buildScores[0].ToString(), 263, activeY - activeYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 263, 700, 0, 0, 1999, "center");
						}

						//inactive players
						game.display.baseImage("player_4_inactive", "player_2_BG", 622, inactiveY, -7);
						game.display.baseScoreScale(2, 4, -9 , buildScores[1].ToString(), 622, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 622, 700, 0, 0, 1999, "center");
						}

						game.display.baseImage("player_4_inactive", "player_3_BG", 873, inactiveY, -7);
						game.display.baseScoreScale(3, 4, -9 , buildScores[2].ToString(), 873, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 873, 700, 0, 0, 1999, "center");
						}

						game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
						game.display.baseScoreScale(4, 4, -9 , buildScores[3].ToString(), 1124, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[3])
						{
							game.display.baseTextFlat("bonusBall_3", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1124, 700, 0, 0, 1999, "center");
						}

						//ball count position
						ballLocal = 513;
						creditLocal = 1240;
						break;

					//second player just hit start
					case 2:
						game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
						game.display.baseScoreScale(1, 4, -9, buildScores[0].ToString(), 156, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 156, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 513);

						//active player on
						game.display.baseImage("player_3-4_active", "player_2_BG", 513, 725, -7);
						game.display.baseScoreScale(2, 1, -9, buildScores[1].ToString(), 513, activeY - activeYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 513, 700, 0, 0, 1999, "center");
						}

						//next player
						game.display.baseImage("player_4_inactive", "player_3_BG", 873, inactiveY, -7);
						game.display.baseScoreScale(3, 4, -9, buildScores[2].ToString(), 873, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 873, 700, 0, 0, 1999, "center");
						}

						game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
						game.display.baseScoreScale(4, 4, -9 , buildScores[3].ToString(), 1124, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[3])
						{
							game.display.baseTextFlat("bonusBall_3", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1124, 700, 0, 0, 1999, "center");
						}

						//ball count position
						ballLocal = 40;
						creditLocal = 1240;
						break;

					//player three just hit start
					case 3:

						//player one always shows here
						game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
						game.display.baseScoreScale(1, 4, -9, buildScores[0].ToString(), 156, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 156, 700, 0, 0, 1999, "center");
						}

						//player2 next up
						game.display.baseImage("player_4_inactive", "player_2_BG", 407, inactiveY, -7);
						game.display.baseScoreScale(2, 4, -9 , buildScores[1].ToString(), 407, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 407, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 765);

						//player three active
						game.display.baseImage("player_3-4_active", "player_3_BG", 765, 725, -7);
						game.display.baseScoreScale(3, 1, -9, buildScores[2].ToString(), 765, activeY - activeYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 765, 700, 0, 0, 1999, "center");
						}

						game.display.baseImage("player_4_inactive", "player_4_BG", 1124, inactiveY, -7);
						game.display.baseScoreScale(4, 4, -9 , buildScores[3].ToString(), 1124, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[3])
						{
							game.display.baseTextFlat("bonusBall_3", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1124, 700, 0, 0, 1999, "center");
						}

						//ball count position
						ballLocal = 40;
						creditLocal = 1240;
						break;

					//player four just hit start
					case 4:

						//player one always shows here
						game.display.baseImage("player_4_inactive", "player_1_BG", 156, inactiveY, -7);
						game.display.baseScoreScale(1, 4, -9, buildScores[0].ToString(), 156, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[0])
						{
							game.display.baseTextFlat("bonusBall_0", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 156, 700, 0, 0, 1999, "center");
						}

						//player2 always shows here
						game.display.baseImage("player_4_inactive", "player_2_BG", 407, inactiveY, -7);
						game.display.baseScoreScale(2, 4, -9 , buildScores[1].ToString(), 407, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[1])
						{
							game.display.baseTextFlat("bonusBall_1", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 407, 700, 0, 0, 1999, "center");
						}

						//player3 always shows here
						game.display.baseImage("player_4_inactive", "player_3_BG", 653, inactiveY, -7);
						game.display.baseScoreScale(3, 4, -9 , buildScores[2].ToString(), 653, inactiveY - inactiveYtext);

						//bonus ball info
						if(doBonus[2])
						{
							game.display.baseTextFlat("bonusBall_2", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 653, 700, 0, 0, 1999, "center");
						}

						//cause always show state box
						game.display.baseTextScoreMod("modifier", -10, 3, scoreModifier, 1014);

						//player four active here
						game.display.baseImage("player_3-4_active", "player_4_BG", 1014, 725, -7);
						game.display.baseScoreScale(4, 1, -9 , buildScores[3].ToString(), 1014, activeY - activeYtext);

						//bonus ball info
						if(doBonus[3])
						{
							game.display.baseTextFlat("bonusBall_3", game.TCMdarkRed, -8, 0, 4, "BONUS BALL", 1014, 700, 0, 0, 1999, "center");
						}

						//ball count position
						ballLocal = 40;
						creditLocal = 765;
						break;
				}
				break;
		}

		//start by adding for base mode with game over offset pretty much always true here
		ballLocal += 20;

		//build skull stack
		for(int i = 0; i < game.balls_per_game; i++)
		{
			// Balls already played, including the current one, show as lit skulls. If game.ball is
			// 0, currentBallSprite keeps its previous value.
			if(game.ball > i)
			{
				//skull on
				game.display.baseImage("skull_on", "skull_" + i, (ballLocal + i * 45), (ballCredY - 5), -9);
				//if this is the current ball
				if((game.ball - 1) == i)
				{
					currentBallSprite = "skull_" + i;
				}
			}
			else
			{
				//skull off
				game.display.baseImage("skull_off", "skull_" + i, (ballLocal + i * 45), (ballCredY - 5), -9);
			}
		}

		//credit display
		game.display.baseTextFlat("CREDIT#", game.TCMblack, -9, 0, 4, game.coindropmode.showCredits() , creditLocal, ballCredY, 0, 0, 1999, "right");
	}

	//---------------------------------------------
	// draw the score boxes for playfield mult mode
	//---------------------------------------------
	public void draw_modifier_scores()
	{
		//bottom base credit panel
		game.display.baseImage("bottom_stripe", 620, 640, -6);

		//active player box with score
		game.display.baseImage("player_1-2_active", 408, activeY, -7);
		// This layout shows only the current player's score, in the single-player slot.
		game.display.baseScoreScale(1, 0, -9, game.convertScore(game.getPlayerScore(game.getCurrentPlayer())), 408, activeY - activeYtext);

		//draw this player scores
		game.display.baseTextFlat("PF_MUX", game.TCMblack , -9, 0 , 4 , "PLAYFIELD MODIFIER " + game.getPlayfieldMuxAsString(), 1020 , 595 , 5 ,0 , 1999 , "center");
		// mode_tick rewrites this same PF_MUX_TIMER text each second.
		game.display.baseTextFlat("PF_MUX_TIMER", game.TCMblack , -9, 0 , 8 , "HURRY UP " + game.playfieldMultiplierTimer.ToString(), 1020 , 660 , 0 ,0 , 1999 , "center");

	}

	//---------------------------------------------
	// draw the score boxes for hurry up mode
	//---------------------------------------------
	public void draw_hurryup_scores()
	{
		//not ready yet
	}

	//--------------------------------------------
	// new draw progress bar with text feature
	// whichBar is the row 0-3
	// xPos is x coord
	// yPos is y coord
	// theText is the text in the box
	// theProgress is the 0-33 percentage
	// imageFile is the sprite name
	//---------------------------------------------
	public void drawProgressBar(int whichBar, int xPos, int yPos, string theText, int theProgress, string imageFile)
	{
		game.display.baseImage(imageFile, "bar_image_" + whichBar, xPos, yPos - 160, -2, 0);

		StringBuilder imageName = new StringBuilder("progress_bar_");
		int temp = theProgress;
		int flip = 0;
		// Progress values 99 and 90 both reuse the "progress_bar_3" sprite with flip argument 4.
		// Any other value picks its own sprite by number, so 33 gives "progress_bar_33", and that
		// sprite has to exist.
		if(temp == 99 || temp == 90)
		{
			temp = 3;
			flip = 4;
		}
		imageName.Append(temp.ToString());
		game.display.baseImage("progress_bar_BG", "bar_BG_" + whichBar , xPos, yPos, -3, 0);
		game.display.baseImage(imageName.ToString(), "bar_" + whichBar , xPos, yPos, -4, 0, 0, 65535, flip);

		//put in text
		game.display.baseTextFlat("bar_text_" + whichBar, game.TCMwhite, -5, 0, 3, theText, xPos, yPos, 0, 0, 1999, "center");

		//now add all the interactions
		bool directionStart = true;
		// Odd rows (1 and 3) start their thumbnail with directionStart false, and even rows (0 and
		// 2) with true.
		if((whichBar & 1) == 1)
		{
			directionStart = false;
		}
		// thumbs holds exactly four entries from the constructor, so whichBar must be 0-3.
		thumbs[whichBar].attach("bar_image_" + whichBar, "bar_text_" + whichBar, "bar_" + whichBar, "bar_BG_" + whichBar, xPos , yPos , directionStart);

	}

	//--------------------------------------------
	// changes the score modifier for things like
	// playfield mux or hurry up
	//--------------------------------------------
	public void changeScoreModifier(string toWhat = " ")
	{
		// The default is a single space rather than an empty string, and it is drawn as is in the
		// modifier box.
		scoreModifier = toWhat;
	}

	//---------------------------------------------------------------
	// draw current player score
	//---------------------------------------------------------------
	public bool evt_update_scores()
	{
		int player = Game.getCurrentPlayer();
		StringBuilder thisscore = new StringBuilder("score");
		thisscore.Append(player);

		string scoreToDisplay = Game.convertScore(Game.getPlayerScore(player));

		//try dynamically sizing fonts with score size
		float whatsize = game.players[player - 1].scoreSize2;

		int textLength = scoreToDisplay.Length;

		//set a limit to the font size modification based on score size
		if(textLength > 11)
		{
			//allow overscore value to be a percentage of the score size
			whatsize *= (1 - (0.07f * (textLength - 11)));
		}

		//th string, size, height, xoffset
		update_score_text(thisscore.ToString(), scoreToDisplay, whatsize, game.players[player - 1].xPos, game.players[player - 1].yPos);

		return true;
	}

	//--------------------------------------------------------
	// just update text plus fake drop shadow
	// should be used to update the score
	//--------------------------------------------------------
	public void update_score_text(string name, string text, float fontSize, int xPos, int yPos)
	{
		//calculate drop shaddow at a percent of the fontSize
		int cutSize = (int)fontSize / 3;
		if(cutSize < 2)
		{
			cutSize = 2;
		}

		//top layer
		game.display.update_textXYfontsize(name + "_top", text, fontSize, xPos, yPos);

		//bottom layer
		game.display.update_textXYfontsize(name + "_drop", text, fontSize, xPos + cutSize, yPos + cutSize);
	}

	//---------------------------------------------------------------
	// respond to player added event
	//---------------------------------------------------------------
	public bool evt_player_added()
	{
		//player added

		//add "2 player add sound"
		switch(game.getPlayerCount())
		{
			case 2:
				// The shuffle happens only when the second player joins. Players 3 and 4 take the
				// next slots of that same order, so the three announcements are always different
				// variants. Index 3 is never used.
				playerVoiceList.Shuffle();
				audioHelper.speechWhich("player_2_added_", playerVoiceList[0]);
				break;
			case 3:
				audioHelper.speechWhich("player_3_added_", playerVoiceList[1]);
				break;
			case 4:
				audioHelper.speechWhich("player_4_added_", playerVoiceList[2]);
				break;
		}

		// Redrawing here relays the score boxes for the new player count.
		if(game.getPlayerCount() > 1)
		{
			game.basegamemode.evt_update_display();
		}

		return true;
	}

	//---------------------------------------------------------------
	// respond to game started event
	//---------------------------------------------------------------
	public bool evt_game_started()
	{
		//set the LEDs
		modestarted = true;
		lights.updateUserBrightnessApron(game.apronRGBbrightness);
		game.logicMode.setModeColor(game.arrowWhite);
		game.logicMode.apronGI(false);
		lights.apronOff();
		game.logicMode.backglass(true);
		game.logicMode.giBinaryControl(true);
		lights.updateUserBrightnessBackstrip(game.deadbarBrightness);

		//setup progress columns
		progressColumns.Clear();
		//four maps with one column each
		progressColumns.Add(new progressColumn(game, 0));
		progressColumns.Add(new progressColumn(game, 1));
		progressColumns.Add(new progressColumn(game, 2));
		progressColumns.Add(new progressColumn(game, 3));
		//attach column text to write too in order displayed
		progressColumns[0].addProgressObject("map_hitch", "HITCHHIKER");
		progressColumns[0].addProgressObject("map_cook", "THE COOK");
		progressColumns[1].addProgressObject("map_gasStation", "GAS STATION");
		progressColumns[1].addProgressObject("map_grandpa", "GRANDPA");
		progressColumns[1].addProgressObject("map_nightChase", "NIGHT CHASE");
		progressColumns[2].addProgressObject("map_leatherface", "LEATHERFACE");
		progressColumns[2].addProgressObject("map_family", "THE FAMILY");
		progressColumns[3].addProgressObject("map_woods", "WOODS CHASE");
		progressColumns[3].addProgressObject("map_graveyard", "GRAVE ROB");

		return true;
	}

	//---------------------------------------------------------------
	// respond to ball drained request
	// shut scoring off
	//---------------------------------------------------------------
	public bool ballDrainCheck()
	{
		//check suppression
		if(drainSuppress)
		{
			// drainSuppress routes the drain to a separate event, so the regular drain handling is
			// skipped.
			game.callEvent("ball_drained_suppressed");
		}
		else
		{
			game.callEvent("ball_drained");
		}
		return true;
	}

	//---------------------------------------------------------------
	// respond to ball drained event
	//---------------------------------------------------------------
	public bool evt_ball_drained()
	{
		//check for extra ball to override "you're up again"
		if(game.players[game.getCurrentPlayer() - 1].extra_balls > 0)
		{
			//add extra ball into audio
			String tempString = "player_" + game.getCurrentPlayer() + "_stay_";
			// The extra-ball line also clears modeEndSpeechOverride, so the override does not
			// carry into the next drain.
			audioHelper.speechRange(tempString, 2, false, false, false);
			game.modeEndSpeechOverride = false;
		}
		else
		{
			//random stupid supression voice bit -- maybe switch to consecutive within a game
			if(game.modeEndSpeechOverride)
			{
				// A set override swallows exactly one drain line and then resets.
				game.modeEndSpeechOverride = false;
			}
			else
			{
				//base mode message
				audioHelper.playVoice_noduck(ballDrainVoice[ballDrainVoiceIndex]);
				// This walks the 20 clips in order and reshuffles after a full pass, so no clip
				// repeats within a pass. The first pass plays the clips in creation order, since
				// the list is only shuffled on wrap. The limit of 19 must match the 20 clips built
				// in the constructor.
				if(++ballDrainVoiceIndex > 19)
				{
					ballDrainVoiceIndex = 0;
					ballDrainVoice.Shuffle();
				}
			}
		}
		return true;
	}

	//---------------------------------------------------------------
	// respond to ball start event
	//---------------------------------------------------------------
	public bool evt_ball_started()
	{
		//stop video
		game.display.unload_assets();

		//scoring!
		game.scoring_enabled = true;

		//supression of player added sound after ball in play
		game.machinemode.playerAddSuppress = false;

		//skill shot or normal updates
		if(game.machinemode.bonusBallActive == false)
		{
			// The skill shot runs only when no bonus ball is active. The state is set before the
			// redraw so evt_update_display picks the matching bbq screen.
			game.bbqMode.startSkillShot();
			LCDstate = gameStates.skillShot;
			game.basegamemode.evt_update_display();
		}
		else
		{
			game.bbqMode.setupBonusBallTime();
			LCDstate = gameStates.bonusLaunch;
			game.basegamemode.evt_update_display();
		}

		//update LEDs for ball start
		game.logicMode.setModeColor(game.arrowWhite, true);
		game.logicMode.apronGI(true);

		//start apron at "black" color for fade up to normal after ball launch
		lights.apronOn(game.arrowVeryDarkRed);

		game.logicMode.backglass(true);
		game.logicMode.giBinaryControl(true);
		lights.deadbarOn(game.arrowVeryDarkRed);
		delaySystem.delay("deadbarfadeup", Name, 0.5, delegate{
			lights.apronFadeTo(game.arrowWhite, 1.5);
			lights.deadbarFadeTo(game.arrowWhite, 2);
		});

		return true;
	}

	//---------------------------------------------------------------
	// respond to ball ending event
	//---------------------------------------------------------------
	public bool evt_ball_ending()
	{
		//unload any vids or images
		game.display.unload_assets();

		//kill scoring
		game.scoring_enabled = false;

		//clear LEDs on ball end
		game.logicMode.apronGI(false);
		lights.apronFadeTo(game.arrowVeryDarkRed, 0.75f);
		game.logicMode.giBinaryControl(false);
		lights.deadbarFadeTo(game.arrowVeryDarkRed, 1f);

		//clear any active thumbnails here
		foreach(progressColumn thiscol in progressColumns)
		{
			// Each column's mode marker is cleared at ball end.
			thiscol.clearMode();
		}

		return true;
	}

	//---------------------------------------------------------------
	// respond to game ended event
	//---------------------------------------------------------------
	public bool evt_game_ended()
	{
		//unset flag
		modestarted = false;

		//clear LEDs on game end
		game.logicMode.apronGI(false);
		game.logicMode.giBinaryControl(false);

		//clear out bar class instances if they exist
		foreach(progressColumn thiscol in progressColumns)
		{
			// Screen objects are destroyed before the list is cleared, so nothing leaves them
			// behind.
			thiscol.destroyColumn();
		}
		progressColumns.Clear();

		return true;
	}

	//---------------------------------------------
	// handler for "general" video asset loop
	//---------------------------------------------
	public override bool loop_display()
	{
		game.display.videoBase("general", -1);
		return true;

	}

	//--------------------------------------------
	// base mode should run all the time!
	//--------------------------------------------
	public override bool update_lamps()
	{
		// This always reports true, so lamp updates never stop this mode.
		return true;
	}

}
