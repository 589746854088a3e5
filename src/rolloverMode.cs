/*
 * Runs a four-lane rollover feature. Rolling over an unlit lane lights it, the fourth lane lit
 * flashes, and rolling over the flashing lane lights the mystery award and resets the set.
 * meatLights holds one state per slot (0 unlit, 1 lit, 10 flashing), and slot i shows on lane
 * (rollPointer + i) mod 4, so flipper presses rotate the pattern across the lanes. Lane switches
 * feed fillRollover, which updates the state, plays sounds and video, and calls paintRollovers to
 * drive the lights. Per-player state is saved in evt_ball_ending and restored in
 * ball_started_direct_call.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class rolloverMode : Mode
{
    private pinballController game;
    public bool modestarted;

    /// <summary>
    /// This is the offset from slot to lane, kept in 0-3 by the flipper handlers. With a value of
    /// 1, slot 0 shows on left_inlane and slot 3 wraps to left_outlane.
    /// </summary>
    public int rollPointer;
    /// <summary>
    /// The index here is the lane number 0-3 that fillRollover's whichOne and the lane switch
    /// handlers use. The rotation and the bit flags depend on this order.
    /// </summary>
    public List<string> rolloverLights = new List<string>();

    public int rollCount;

    public byte[] meatLights = new byte[4];

    public bool mysteryLit;
    public int whichLit;

    bool lanesCompleted;

    private int whichSpeech;

    public bool rolloverShowVideo = true;

    public bool outlaneSave;
    public bool anySwitchSuppress;

    public bool repaintSuppressed;
    public bool repaintLeftScoop;

    public int scaleLetter;
    public string scaleLetterImage;

    /// <summary>
    /// rolloverLights must be filled before clearMeatRollovers runs, because the clear ends in
    /// paintRollovers, which looks lanes up by index.
    /// </summary>
    public rolloverMode(pinballController game) : base(game, 100, "rolloverMode", "game")
    {
        this.game = game;
        modestarted = false;

        rolloverLights.Add("left_outlane");
        rolloverLights.Add("left_inlane");
        rolloverLights.Add("right_inlane");
        rolloverLights.Add("right_outlane");

        clearMeatRollovers();
    }

    /// <summary>
    /// Shrinks the splashed letter by 12 per tick until it rests at 100. Starting from 400 this
    /// takes 25 ticks, since 400 - 25×12 = 100.
    /// </summary>
    public override void mode_tick()
    {
        if (!modestarted) return;
        if (scaleLetter > 100)
        {
            scaleLetter -= 12;
            if (scaleLetter <= 100) scaleLetter = 100;
            game.display.scale_image(scaleLetterImage, scaleLetter);
        }
    }

    /// <summary>
    /// whichOne is the physical lane that was hit. The loop walks the slots in order while counter
    /// tracks the lane each slot shows on. flag collects the lanes lit before the hit and flag2 the
    /// lanes lit after it, each lane as bit 8 &gt;&gt; lane (lane 0 = 8, lane 3 = 1). masterFlag is
    /// set only when an unlit lane is hit, so hitting a lane that is already lit goes no further
    /// than the loop and the completed-set prompt.
    /// </summary>
    public void fillRollover(int whichOne)
	{			
		int counter = rollPointer;
		int flag = 0;
		int flag2 = 0;
		bool masterFlag = false;
		for (int i = 0; i < 4; ++i)
        {
            switch (meatLights[i])
            {
                case 0:										// unlit lane
					if (counter == whichOne)				// hitting unlit
					{
						flag2 |= 8 >> counter;
						++rollCount;
						// The lane that completes the set is stored as 10 so that it flashes,
						// while earlier lanes get 1.
						if (rollCount == 4)
						{
							meatLights[i] = 10;
						}
						else
						{
							meatLights[i] = 1;
						}
						if (rollCount > 0 && rollCount < 5)
						{
							StringBuilder rollSound = new StringBuilder("roll_" + rollCount);
							rolloverSFX(rollSound.ToString());
						}
						masterFlag = true;
					}
					break;
				case 1:										// lit
					lights.deadbarBlink(game.arrowYellow, 1);
					pinAPI.led_color(rolloverLights[counter], game.arrowColorBuild, 1, true);
					flag |= 8 >> counter;
					flag2 |= 8 >> counter;
					break;
				case 10:									// flashing - yes, this is supposedto be 10
					pinAPI.blinkLight(rolloverLights[counter], game.arrowColorModeActive, 2, 1, true);
					whichLit = counter;
					flag |= (8 >> counter);
					flag2 |= (8 >> counter);
					// Hitting the flashing lane awards the mystery and returns at once.
					// lightMysteryBox runs before clearMeatRollovers so that the repaintLeftScoop
					// flag it sets is acted on by the repaint that the clear triggers.
					if (counter == whichOne)				// after we hit the flashing one
					{
						lights.deadbarBlink(game.arrowWhite, 2);
						lightMysteryBox();
						clearMeatRollovers();
						return;
					}
					break;
			}
			++counter;
			if (counter > 3)
            {
				counter = 0;
            }
		}
		// This flag was set by an earlier hit that completed the set, so once all four lanes are
		// lit, any later hit on a non-flashing lane only shows the prompt.
		if (lanesCompleted)
        {
			whiteRolloverPrompt();
			return;
		}
		if (!masterFlag) return;
		if (rollCount == 4)
		{
			lanesCompleted = true;
		}
		else
		{
            whichSpeech = whichOne;
            delaySystem.delay("delayedLetterSpeak", Name, 0.75, new AnonDelayedHandler(() => delayedLetterSpeak()), null);
        }
        // The clip names come from the bit flags: beef uses 97 + flag and meat uses 96 + flag2.
        // Example: with left_inlane already lit (flag 4) and right_outlane hit (flag2 4|1 = 5),
        // the names are beef_e and meat_e.
        StringBuilder rolloverShot = new StringBuilder("beef_" + (char)(97 + flag));
		StringBuilder rolloverMeat = new StringBuilder("meat_" + (char)(96 + flag2));
        if (!rolloverShowVideo) return;
        // The letter overlay and its zoom start only when videoSplash returns true. The delayed
        // meatZoomOut then plays the second clip 0.7 s later.
        if (game.display.videoSplash(rolloverShot.ToString(), 70, 0, false, true))
		{
			switch (whichOne)
            {
                case 0:
					game.display.splashImage("meat_letter_m", 333, 470, -5, 0, 0, 65535, 1, null);
					scaleLetterImage = "meat_letter_m";
					break;
				case 1:
					game.display.splashImage("meat_letter_e", 574, 429, -5, 0, 0, 65535, 1, null);
					scaleLetterImage = "meat_letter_e";
					break;
				case 2:
					game.display.splashImage("meat_letter_a", 796, 396, -5, 0, 0, 65535, 1, null);
					scaleLetterImage = "meat_letter_a";
					break;
				default:
					game.display.splashImage("meat_letter_t", 981, 355, -5, 0, 0, 65535, 1, null);
					scaleLetterImage = "meat_letter_t";
					break;
            }
			scaleLetter = 400;
            delaySystem.delay("meatHalf", Name, 0.7, new AnonDelayedHandler(() => meatZoomOut(rolloverMeat.ToString())), null);
		}
		paintRollovers();
	}

	public void rolloverSFX(string which)
    {
        if (anySwitchSuppress) return;
        audioHelper.playSFX(which);
    }

    public void delayedLetterSpeak()
    {
        switch (whichSpeech)
        {
            case 0:
                audioHelper.speechRange("hitch_M_", 2);
                break;
            case 1:
                audioHelper.speechRange("hitch_E_", 6);
                break;
            case 2:
                audioHelper.speechRange("hitch_A_", 2);
                break;
            case 3:
                audioHelper.speechRange("hitch_T_", 3);
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// rollCount is read when this runs after the delay, so the text shows whether the set is
	/// complete at that moment.
	/// </summary>
	public void meatZoomOut(string theFile)
    {
		if (game.display.videoSplash(theFile, 74, 0, false, true))
		{
			if (rollCount == 4)
            {
				game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0, 10, "WHITE ROLLOVER", 50, 450, 2, 0.6f, 1999.0f);
                game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0, 12, "LITES MYSTERY", 50, 575, 0, 0.6f, 1999.0f);
            }
			else
            {
                game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0, 10, "LANES ENABLE", 50, 450, 0, 0.6f, 1999.0f);
                game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0, 12, "MYSTERY MEAT", 50, 575, 0, 0.6f, 1999.0f);
            }
        }
	}

	/// <summary>
	/// Uses the same slot-to-lane walk as fillRollover. While outlaneSave is set, lane 3
	/// (right_outlane) pulses in its state's colour, and when it is unlit it pulses in the jackpot
	/// colour instead of going dark. repaintLeftScoop is cleared only after the scoop inserts are
	/// refreshed, so a request waits while repaintSuppressed is set or no game is running.
	/// </summary>
	public void paintRollovers()
	{
		int counter = rollPointer;
		for (int i = 0; i < 4; ++i)
        {
            switch (meatLights[i])
            {
                case 0:
                    {

                        if (counter == 3 && outlaneSave)
                        {
                            pinAPI.pulseLight(rolloverLights[counter], game.arrowColorJackpot);
                        }
                        else
                        {
                            pinAPI.led_disable(rolloverLights[counter]);
                        }
						
						break;
                    }
                case 1:
                    {

                        if (counter == 3 && outlaneSave)
                        {
                            pinAPI.pulseLight(rolloverLights[counter], game.arrowColorBuild);
                        }
                        else
                        {
                            pinAPI.led_color(rolloverLights[counter], game.arrowColorBuild);
                        }
						
						break;
                    }

                case 10:
                    {
                        if (counter == 3 && outlaneSave)
                        {
                            pinAPI.pulseLight(rolloverLights[counter], game.arrowColorModeActive);
                        }
                        else
                        {
                            pinAPI.blinkLight(rolloverLights[counter], game.arrowColorModeActive, 2);
                        }

						break;
                    }
            }
			++counter;
			if (counter > 3)
            {
				counter = 0;
            }
		}
		if (game.gameStarted && !repaintSuppressed && repaintLeftScoop) { game.logicMode.updateFrontScoopInserts(); repaintLeftScoop = false; }
	}

	public void whiteRolloverPrompt()
    {
        if (game.display.videoSplash("meat_white_prompt", 90, 0, false, true))
        {
			game.display.splashTextChunky("prompt_1m", game.TCMoffwhite, game.TCMblack, 0, 10, "WHITE ROLLOVER", 50, 450, 2, 0, 1999.0f);
            game.display.splashTextChunky("prompt_2m", game.TCMoffwhite, game.TCMblack, 0, 12, "LITES MYSTERY", 50, 575, 0, 0, 1999.0f);
        }
	}

	/// <summary>
	/// Scores 100000 and adds the mystery to the scoop features. The speech line chosen depends on
	/// logicMode.modeProgress.
	/// </summary>
	public void lightMysteryBox()
	{
		if (game.display.videoSplash("meat_white_prompt", 90, 0, false, true))
        {
			game.display.splashTextChunky("prompt_1mX", game.TCMoffwhite, game.TCMblack, 0, 10, "MYSTERY MEAT", 50, 450, 0, 0, 1999.0f);
            game.display.splashTextChunky("prompt_2mX", game.TCMoffwhite, game.TCMblack, 0, 12, "IS LIT", 50, 575, 4, 0, 1999.0f);
        }
        repaintLeftScoop = true;
        audioHelper.playSFX("mystery_lit");
        if (!game.logicMode.modeProgress)
        {
            audioHelper.speechRange("mystery_meat_", 1);
        }
        else
        {
            audioHelper.speechRange("mystery_meat_now_", 1);
        }
        game.lightShows.mystery_lit.play(2, false);
        game.addScore(100000, 0.25f);
        mysteryLit = true;
        game.logicMode.addScoopFeature("MYSTERY");
    }
		
	/// <summary>
	/// Resets the lights, the count, the pointer and lanesCompleted, but leaves mysteryLit as it
	/// is.
	/// </summary>
	public void clearMeatRollovers()
	{
        for (int i = 0; i < 4; ++i)
        {
            meatLights[i] = 0;
        }
		lanesCompleted = false;
		rollPointer = 0;
		rollCount = 0;
		paintRollovers();
    }

	public void lightFreeRollover()
	{		
		// Lights the first unlit slot. rollCount is advanced, so this lane counts toward
		// completing the set.
		for (int i = 0; i < 4; ++i)
		{
			// The choice is the first unlit slot, not the first unlit lane, so which lane lights
			// depends on rollPointer. When all four slots are lit, nothing changes.
			if (meatLights[i] == 0)
			{
				++rollCount;
				meatLights[i] = (byte)(rollCount == 4 ? 10 : 1);
				break;
			}
		}
		paintRollovers();
	}

	/// <summary>
	/// The flippers rotate the pattern only while trough.canDrain is true. The left flipper steps
	/// the pointer down and wraps 0 to 3, and the right flipper steps it up and wraps 3 to 0.
	/// </summary>
	public bool sw_leftFlipper_active()
	{
		if (!game.trough.canDrain) return true;
		--rollPointer;
		if (rollPointer < 0)
        {
			rollPointer = 3;
        }
        paintRollovers();
		return true;
	}
	
	public bool sw_rightFlipper_active()
	{
		if (!game.trough.canDrain) return true;
        ++rollPointer;
		if (rollPointer > 3)
        {
			rollPointer = 0;
        }
        paintRollovers();
		return true;
	}
	
	/// <summary>
	/// A lane counts toward the set only outside bonus balls, but the audit count and
	/// outlaneDrainLogic run in either case.
	/// </summary>
	public bool sw_left_outlane_active()
	{

		if (!game.gameStarted || !game.trough.canDrain) return true;
		game.game_audits.left_lane_drains.which++;

		if (!game.machinemode.bonusBallActive)
        {
			fillRollover(0);
			game.addScore(10000);
		}
		game.trough.outlaneDrainLogic();
        return true;
	}
	
	public bool sw_left_inlane_active()
	{
		if (!game.gameStarted || !game.trough.canDrain) return true;
		game.logicMode.leftRamp2inlaneCheck();
		if (!game.machinemode.bonusBallActive)
        {
			fillRollover(1);
			game.addScore(5000, 0, true);
		}
        return true;
	}

	public bool sw_right_inlane_active()
	{
		if (!game.gameStarted || !game.trough.canDrain) return true;
		game.logicMode.rightRamp1inlaneCheck();
		game.freezerMode.shatzTimer = 30;
		if (!game.machinemode.bonusBallActive)
        {
			fillRollover(2); 
			game.addScore(5000,0,true); }
		return true;
	}
	
	/// <summary>
	/// fillRollover(3) runs before the save is spent, so the lane still counts. Spending the save
	/// clears outlaneSave and repaints so lane 3 stops pulsing, calls riskyBallSaveTime(4), and
	/// scores 20000 instead of 10000.
	/// </summary>
	public bool sw_right_outlane_active()
	{	
		if (!game.gameStarted || !game.trough.canDrain) return true;

		game.game_audits.right_lane_drains.which++;
		if (!game.machinemode.bonusBallActive)
        {
			fillRollover(3);
			if (outlaneSave)
			{
				outlaneSave = false;
				paintRollovers();
				game.ballsavemode.riskyBallSaveTime(4);
				game.freezerMode.freezerLightsClear();
				game.addScore(20000, 0, true);
			}
			else
            {
				game.addScore(10000);
			}
		}
		game.trough.outlaneDrainLogic();
        return true;
	}

	/// <summary>
	/// Subtracting one turns getCurrentPlayer's value into an index into players. That record
	/// starts with no lanes lit, the pointer at 0 and no mystery lit.
	/// </summary>
	public bool evt_player_added()
	{
		int cp = game.getCurrentPlayer() - 1;
		game.players[cp].meatRollover0 = 0;
		game.players[cp].meatRollover1 = 0;
		game.players[cp].meatRollover2 = 0;
		game.players[cp].meatRollover3 = 0;
		game.players[cp].rollCount = 0;
		game.players[cp].rollPointer = 0;
		game.players[cp].mysteryLit = false;
		return true;
	}
	
	/// <summary>
	/// A bonus ball starts with cleared lanes and does not restore the player's saved state,
	/// including mysteryLit.
	/// </summary>
	public void ball_started_direct_call()
	{
		modestarted = true;
		if (game.machinemode.bonusBallActive)
		{
			clearMeatRollovers();
			return;
		}
		int cp = game.getCurrentPlayer() - 1;
		meatLights[0] = game.players[cp].meatRollover0;
		meatLights[1] = game.players[cp].meatRollover1;
		meatLights[2] = game.players[cp].meatRollover2;
		meatLights[3] = game.players[cp].meatRollover3;
		rollCount = game.players[cp].rollCount;
		rollPointer = game.players[cp].rollPointer;
		mysteryLit = game.players[cp].mysteryLit;
		paintRollovers();
	}

	/// <summary>
	/// Copies the live state back into the player's record and stops mode_tick. outlaneSave is
	/// dropped rather than saved.
	/// </summary>
	public bool evt_ball_ending() // fires upon ball draining
	{
		outlaneSave = false;
		int cp = game.getCurrentPlayer()-1;
		game.players[cp].meatRollover0 = meatLights[0];
		game.players[cp].meatRollover1 = meatLights[1];
		game.players[cp].meatRollover2 = meatLights[2];
		game.players[cp].meatRollover3 = meatLights[3];
		game.players[cp].rollCount = rollCount;
		game.players[cp].rollPointer = rollPointer;
		game.players[cp].mysteryLit = mysteryLit;
		modestarted = false;
		return true;
	}
}
