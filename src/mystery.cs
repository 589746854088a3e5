/// <summary>
/// Runs a mystery award wheel as a timed pinball mode. The constructor takes over the display,
/// lamps and scoop and fills twelve slots with cash, point or feature awards. mode_tick then drives
/// a saw blade through a state machine that slides it in, spins it and winds it down. The player
/// stops the spin with the action button once all twelve labels are drawn, or it stops by itself
/// after a random timeout. The blade's final rotation picks the slot that giveAward pays out, after
/// which endMysteryMeat and endMysteryMeatB hand control back to the base game and queue the mode
/// for termination.
/// </summary>
public class mystery : Mode
{
	private pinballController game;

	private bool modestarted;

	private float[] slots = new float[] { 0f, 30f, 60f, 90f, 120f, 150f, 180f, -150f, -120f, -90f, -60f, -30f };

	/// <summary>
	/// Award kind per slot: 0 pays slotMoney, 1 pays slotPoints, and 2 or higher marks a feature
	/// award that findNextEmpty will not overwrite.
	/// </summary>
	private int[] slotAward = new int[12];

	private double[] slotMoney = new double[12];

	private int[] slotPoints = new int[12];

	/// <summary>
	/// Counts spinning ticks toward the auto-stop, then ticks after the ball eject; the constructor
	/// resets it to 0.
	/// </summary>
	private int tickTimer = 65535;

	/// <summary>
	/// Horizontal saw position, moved by mode_tick and used by moveSaw as the anchor for all three
	/// saw images.
	/// </summary>
	private float sawX = 900f;

	private int xPos = 900;

	private int xPosBG = 700;

	/// <summary>
	/// Accumulated blade angle in degrees; giveAward reads it modulo 360 to choose the winning
	/// slot.
	/// </summary>
	private float sawRotation;

	private int bloodSound;

	private int bloodCount;

	/// <summary>
	/// Ticks left until the next blood splash while spinning; -1 disables splashes.
	/// </summary>
	private int bloodTimer = -1;

	private UnityEngine.GameObject blade;

	/// <summary>
	/// Number of award labels already drawn on the blade; the action button only stops the saw once
	/// this reaches 12.
	/// </summary>
	private int index;

	/// <summary>
	/// Current step of the mode_tick state machine: 99 is the slide-in, 1 is free spinning and 10
	/// is the final wait.
	/// </summary>
	private int sawState = 99;

	/// <summary>
	/// Per-tick spin during wind-down, lowered by 0.25 each tick until it is exactly 0.
	/// </summary>
	private float windDownSpeed = 30f;

	private float finalRotation;

	/// <summary>
	/// Random extra ticks, 0 to 14, added to the 200-tick auto-stop.
	/// </summary>
	private int randoTimeout;

	private System.Collections.Generic.List<string> awards = new System.Collections.Generic.List<string>();

	private double moneyAward;

	private int copApronTimerSpeed = 5;

	private int copApronTimer = 1;

	private bool copApronActive;

	private float copApronBright = 1f;

	private bool copApronColor;

	public mystery(pinballController game) : base(game, 100, "mysteryMode", "game")
	{
		// Tilt and base game updates stay suppressed until endMysteryMeatB reverses these flags,
		// and the front scoop is held so the ball waits there during the mode.
		game.tiltmode.setTiltSuppress(suppress: true);
		game.basegamemode.suppressBaseUpdate = true;
		this.game = game;
		modestarted = true;
		game.logicMode.mysteryModeActive = true;
		game.countSeconds = false;
		game.logicMode.actionCashInEnable = false;
		game.logicMode.frontScoopHoldState(true);
		game.showTotalsMode.resetNextLit();
		game.combomode.endSlice(false);
		game.basegamemode.LCDstate = basegameMode.gameStates.modeActive;
		audioHelper.playMusicChannel("mystery_music", 0.5f, 1f, looping: true);
		game.display.videoSplash("mystery_meat_start", 100, 0.3, false, true);
		// The background video and saw images appear after short delays; mode_tick does nothing
		// until the second delay sets blade.
		delaySystem.delay("mysteryStart", Name, 0.5, (AnonDelayedHandler)delegate
		{
			game.display.videoBase("mystery_BG", -1.0);
		});
		delaySystem.delay("mysteryStart2", Name, 1.0, (AnonDelayedHandler)delegate
		{
			game.display.baseImage("machine_cover", xPos + 223, 360, -9);
			blade = game.display.baseImage("blade_2", xPos + 400, 360, -5);
			game.display.scale_image("blade_2", 122f);
			game.display.baseImage("machine_BG", xPos - 3, 360, -4);
			audioHelper.playSFX("sawEnters");
			moveSaw((int)sawX);
			copApronActive = true;
			copApronTimer = 20;
			copApronColor = false;
			UnityEngine.Color32 red = new UnityEngine.Color32((byte)(255f * copApronBright), 0, 0, byte.MaxValue);
			UnityEngine.Color32 yellow = new UnityEngine.Color32((byte)(255f * copApronBright), (byte)(255f * copApronBright), 0, byte.MaxValue);
			pinAPI.led_color(106, yellow, 1, immediate: false);
			pinAPI.led_color(107, red, 1, immediate: false);
		});
		tickTimer = 0;
		bloodTimer = 10 + UnityEngine.Random.Range(0, 15);
		randoTimeout = UnityEngine.Random.Range(0, 15);
		game.logicMode.scoopSelectionPaused = true;
		game.logicMode.update_lamps();
		pinAPI.led_color("mystery_scoop", game.arrowColorModeActive, 1, immediate: true);
		// Clamp the ball number to 1..3 so point awards scale by at most three.
		int ballNumber = game.ball;
		if (ballNumber < 1)
		{
			ballNumber = 1;
		}
		if (ballNumber > 3)
		{
			ballNumber = 3;
		}
		int slot;
		if (game.tournamentMode)
		{
			// Tournament play uses fixed values: slots 0-5 pay $1.00 to $2.25 in 0.25 steps, and
			// slots 6-11 pay 500000 times ball plus 250000 per slot, e.g. ball 2 gives 1,000,000
			// up to 2,250,000.
			double money = 1.0;
			for (int i = 0; i < 6; i++)
			{
				slotMoney[i] = money;
				slotAward[i] = 0;
				awards.Add("$" + slotMoney[i].ToString("0.00"));
				money += 0.25;
			}
			int points = 500000 * ballNumber;
			for (int j = 6; j < 12; j++)
			{
				slotAward[j] = 1;
				slotPoints[j] = points;
				awards.Add(game.convertScore(points));
				points += 250000;
			}
		}
		else
		{
			for (int l = 0; l < 6; l++)
			{
				// Integer Random.Range excludes its upper bound, so cash is a whole 1 to 4 dollars
				// and points below are 1 to 5 million, times ball and multiplier.
				slotMoney[l] = UnityEngine.Random.Range(1, 5);
				slotAward[l] = 0;
				awards.Add("$" + slotMoney[l].ToString("0.00"));
			}
			int pointsMultiplier = 1;
			// Player numbers are 1-based, matching whichPlayerHasLeastPoints, and the trailing
			// player gets doubled point awards.
			if (game.getPlayerCount() > 1 && whichPlayerHasLeastPoints() == game.getCurrentPlayer() && !game.tournamentMode)
			{
				pointsMultiplier = 2;
			}
			for (int m = 6; m < 12; m++)
			{
				int points = UnityEngine.Random.Range(1, 6) * 1000000;
				points *= ballNumber;
				points *= pointsMultiplier;
				slotAward[m] = 1;
				slotPoints[m] = points;
				awards.Add(game.convertScore(points));
			}
			// Each feature award below overwrites a random cash or points slot chosen by
			// findNextEmpty, so a later feature never replaces an earlier one.
			if (game.players[game.getCurrentPlayer() - 1].extra_ball_lit == 0 && game.ball > -1 && game.extra_balls_enabled)
			{
				int extraBallSlot = findNextEmpty();
				slotAward[extraBallSlot] = 2;
				awards[extraBallSlot] = "LITE\nEXTRA BALL";
			}
			if (game.logicMode.pamProgress < 99 && game.logicMode.pamProgressEnable && game.logicMode.pamWins == 0 && !game.doorMode.doorModeCheckFor("subT_pam"))
			{
				int pamSlot = findNextEmpty();
				slotAward[pamSlot] = 100;
				awards[pamSlot] = "LITE\nPAM";
			}
			if (game.logicMode.dinnerWins == 0 && !game.doorMode.doorModeCheckFor("subI_dinner"))
			{
				int dinnerSlot = findNextEmpty();
				slotAward[dinnerSlot] = 101;
				awards[dinnerSlot] = "LITE\nDINNER";
			}
			if (game.players[game.getCurrentPlayer() - 1].modesCompleted > 1)
			{
				// The slot is chosen before the random mode is checked; if that mode is already
				// won or started, the slot keeps its cash or points award.
				int modeSlot = findNextEmpty();
				int modePick = UnityEngine.Random.Range(0, 3);
				switch (modePick)
				{
				case 0:
					if (game.logicMode.kirkWins == 0 && !game.doorMode.doorModeCheckFor("subS_kirk"))
					{
						awards[modeSlot] = "LITE\nKIRK";
						slotAward[modeSlot] = 110;
					}
					break;
				case 1:
					if (game.logicMode.jerryWins == 0 && !game.doorMode.doorModeCheckFor("subU_jerry"))
					{
						awards[modeSlot] = "LITE\nJERRY";
						slotAward[modeSlot] = 111;
					}
					break;
				default:
					if (modePick == 2 && game.logicMode.franklinWins == 0 && !game.doorMode.doorModeCheckFor("subV_franklin"))
					{
						awards[modeSlot] = "LITE\nFRANKLIN";
						slotAward[modeSlot] = 112;
					}
					break;
				}
			}
			if (game.hookLockMode.captiveBallAdvances == "hookLockEnable")
			{
				int hookLockSlot = findNextEmpty();
				awards[hookLockSlot] = "LITE\nHOOK LOCK";
				slotAward[hookLockSlot] = 3;
			}
			if (game.logicMode.modBallSaver == 0 && !game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot)
			{
				int saverSlot = findNextEmpty();
				awards[saverSlot] = "MULTIBALL\nSAVE TIMER+";
				slotAward[saverSlot] = 4;
			}
			if (game.logicMode.modBallSaver == 0 && !game.players[game.getCurrentPlayer() - 1].fastAdvanceOneShot)
			{
				int fastAdvanceSlot = findNextEmpty();
				awards[fastAdvanceSlot] = "FAST ADVANCE\nNEXT LANE";
				slotAward[fastAdvanceSlot] = 5;
			}
			// The multiplier boost is placed in every non-tournament round.
			slot = findNextEmpty();
			awards[slot] = "MULTIPLIER\nBOOST";
			slotAward[slot] = 6;
			if (game.logicMode.comboBarPointer < 14)
			{
				slot = findNextEmpty();
				awards[slot] = "COMBO BAR\nADVANCE 3";
				slotAward[slot] = 7;
			}
			if (game.logicMode.comboBarPointer < 12)
			{
				slot = findNextEmpty();
				awards[slot] = "COMBO BAR\nADVANCE 5";
				slotAward[slot] = 8;
			}
			if (game.bbqMode.BBQinOrderCount == 0 && !game.logicMode.playfieldModifierShotLit)
			{
				slot = findNextEmpty();
				awards[slot] = "LITE PLAYFIELD\nMODIFIER";
				slotAward[slot] = 9;
			}
			if (game.playfieldMultiplierTimerStart == (int)game.gameplay_settings.pfMuxTimerMinimum.value)
			{
				slot = findNextEmpty();
				awards[slot] = "+5 PLAYFIELD\nMODIFIER TIME";
				slotAward[slot] = 10;
			}
		}
	}

	public override void mode_tick()
	{
		if (!modestarted || blade == null)
		{
			return;
		}
		moveSaw((int)sawX);
		switch (sawState)
		{
		// Slide-in: starting at x 900, the saw moves 8 per tick and stops at 604 after 37 ticks;
		// state 98 then eases it back 1 per tick to 615.
		case 99:
			if (sawX > 610f)
			{
				sawX -= 8f;
				xPosBG -= 2;
				game.display.update_image("diamond", xPosBG, 360);
				break;
			}
			sawState = 98;
			audioHelper.playSFX("saw_start", 7);
			lights.startChainsaw(99);
			game.knockershakermode.shakeItBaby(200, 15);
			game.logicMode.giFade(50, 255, -1.0);
			break;
		case 98:
			if (sawX < 615f)
			{
				sawX += 1f;
				break;
			}
			game.display.splashTextChunky("actionSawStop", game.TCMoffwhite, game.TCMblack, 0f, 8, "ACTION STOPS SAW", 640, 640, 2);
			sawState = 1;
			break;
		// Spinning: each tick adds one label and turns the blade exactly one 30-degree slot.
		case 1:
			if (index < 12)
			{
				addItem(index, awards[index]);
				index++;
			}
			sawRotation += 30f;
			if (bloodTimer > -1 && --bloodTimer == 0)
			{
				splashBlood();
				bloodTimer = 10 + UnityEngine.Random.Range(0, 15);
			}
			// tickTimer starts at 0 from the constructor and only counts here, so the saw stops by
			// itself after 201 + randoTimeout spinning ticks.
			if (++tickTimer > 200 + randoTimeout)
			{
				stopSaw();
				game.display.splashTextChunky("actionSawStop", game.TCMoffwhite, game.TCMblack, 0f, 8, "SAW AUTO-STOPPED", 640, 640, 0);
			}
			break;
		case 2:
			// Winding down from 30 in 0.25 steps takes 120 ticks and adds 1815 degrees; 0.25 is
			// exact in float, so the equality test is reached.
			sawRotation += windDownSpeed;
			windDownSpeed -= 0.25f;
			if (windDownSpeed == 0f)
			{
				sawState = 5;
				finalRotation = 30f;
			}
			break;
		// States 5, 6 and 7 turn the blade back 15, back 1 and forward 1 degree. That leaves a net
		// 1800 degrees after state 1, exactly five turns, so the winning slot equals the spinning
		// tick count modulo 12.
		case 5:
			if (finalRotation > 0f)
			{
				finalRotation -= 1f;
				sawRotation -= 0.5f;
			}
			else
			{
				finalRotation = 2f;
				sawState = 6;
			}
			break;
		case 6:
			if (finalRotation > 0f)
			{
				finalRotation -= 0.5f;
				sawRotation -= 0.25f;
			}
			else
			{
				finalRotation = 2f;
				sawState = 7;
				game.knockershakermode.shakeItBaby(200, 13);
			}
			break;
		case 7:
			if (finalRotation > 0f)
			{
				finalRotation -= 0.25f;
				sawRotation += 0.125f;
			}
			else
			{
				// Release the held ball with a warning, then wait 75 ticks in state 10 before
				// paying out.
				audioHelper.playSFX("cash_register");
				game.logicMode.giBinaryControl(true);
				sawState = 10;
				tickTimer = 0;
				game.logicMode.frontScoopHoldState(false);
				game.logicMode.eject_front_scoop_warning(1.5);
			}
			break;
		case 10:
			if (++tickTimer == 75)
			{
				endMysteryMeat();
			}
			break;
		}
	}

	public int whichPlayerHasLeastPoints()
	{
		// Strict less-than gives ties to the lowest-numbered player; the result is converted to a
		// 1-based player number.
		int result = 0;
		long leastScore = 99999999999999L;
		for (int i = 0; i < game.getPlayerCount(); i++)
		{
			if (game.players[i].score < leastScore)
			{
				leastScore = game.players[i].score;
				result = i;
			}
		}
		return result + 1;
	}

	public int findNextEmpty()
	{
		// Starts at a random slot and walks forward with wraparound, returning the first slot that
		// still holds cash or points (code below 2); returns -1 when all twelve hold features.
		int slot = UnityEngine.Random.Range(0, 12);
		for (int i = 0; i < 12; i++)
		{
			if (slotAward[slot] < 2)
			{
				return slot;
			}
			if (++slot > 11)
			{
				slot = 0;
			}
		}
		return -1;
	}

	public bool addItem(int index, string theAward)
	{
		// Labels are attached to the blade object and named AWARDNAME_ plus the slot index.
		return game.display.baseTextSaw(blade, (int)(sawX - 20f), 340, 0, 0f, -1, 5, "AWARDNAME_" + index, "center", game.TCMoffwhite, theAward, "TCM_1", 0, 65535, false, false, false, 0);
	}

	public void splashBlood()
	{
		// Each splat gets a unique name from bloodCount and lands 100 to 299 px left of the saw at
		// a random height and angle; the sound alternates between two variants.
		float rotation = UnityEngine.Random.Range(-180f, 180f);
		int xOffset = UnityEngine.Random.Range(100, 300);
		int yPos = UnityEngine.Random.Range(300, 700);
		game.display.baseImage("blood_splatter", "blood" + bloodCount, (int)sawX - xOffset, yPos, -3, rotation);
		audioHelper.playSFX("bloodSplat" + bloodSound);
		bloodCount++;
		bloodSound++;
		if (bloodSound > 1)
		{
			bloodSound = 0;
		}
	}

	public void moveSaw(int whereTo)
	{
		// The cover, blade and backing images keep fixed offsets from whereTo, and only the blade
		// takes sawRotation.
		game.display.update_image("machine_cover", whereTo + 223, 360);
		game.display.update_image("blade_2", whereTo + 400, 318, sawRotation);
		game.display.update_image("machine_BG", whereTo - 3, 360);
	}

	public void stopSaw()
	{
		// Switches to wind-down state 2, and reuses sound channel 7 so the stop sound replaces the
		// running saw sound.
		lights.stopChainsaw();
		game.display.remove_chunky_text_by_name("actionSawStop", true);
		sawState = 2;
		audioHelper.stopSFX(7);
		audioHelper.playSFX("saw_stop", 7);
		copApronActive = false;
		game.logicMode.setModeColor(game.arrowWhite, true);
		game.logicMode.apronGI(true);
		game.logicMode.apronFlash(1.0, true);
		delaySystem.delay("shakersHauntedCigarBar", Name, 0.25, (AnonDelayedHandler)delegate
		{
			game.knockershakermode.shakeItBaby(250, 20);
		});
	}

	public void endMysteryMeat()
	{
		// The award is paid before the delayed teardown, which restores the display, seconds
		// counter, tilt and mode flag and then queues this mode for termination.
		game.logicMode.actionCashInEnable = true;
		game.logicMode.scoopSelectionPaused = false;
		giveAward();
		game.logicMode.setMode0music("zero_0");
		delaySystem.delay("shakersHauntedCigarBar", Name, 0.3, (AnonDelayedHandler)delegate
		{
			endMysteryMeatB();
		});
	}

	public void endMysteryMeatB()
	{
		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		game.basegamemode.evt_update_display();
		game.countSeconds = true;
		game.showTotalsMode.runNextLit();
		game.tiltmode.setTiltSuppress(suppress: false);
		game.logicMode.mysteryModeActive = false;
		modestarted = false;
		game.addToTerminateList(Name, this);
	}

	public bool sw_actionButton_active()
	{
		// Outside an active game the press is passed through as true; stopping only works while
		// spinning with all labels drawn, so later presses do nothing.
		if (!modestarted || !game.gameStarted || game.machinemode.gameEnded)
		{
			return true;
		}
		if (sawState == 1 && index == 12)
		{
			coilControl.coils["knocker"].pulse(5);
			audioHelper.playSFX("sawSlap");
			game.logicMode.apronFlash(0.5, true);
			pinAPI.led_disable("mystery_scoop", 1, true);
			game.lightShows.sawStop.play(2);
			stopSaw();
			game.logicMode.giFade(10, 255, -1.0);
		}
		return true;
	}

	public void giveAward()
	{
		// The cast applies to sawRotation before the modulo: 205 spinning ticks give 6150 + 1800 =
		// 7950, 7950 % 360 = 30, and 30 / 30 = slot 1.
		int slot = (int)sawRotation % 360 / 30;
		game.display.Text("Giving random award : " + slot);
		// Codes 0 and 1 pay cash or points, and the higher codes match the feature awards placed
		// by the constructor.
		switch (slotAward[slot])
		{
		case 0:
			game.logicMode.cashMoney += slotMoney[slot];
			break;
		case 1:
			game.addScore(slotPoints[slot]);
			break;
		case 2:
			game.machinemode.lightExtraBall(true);
			break;
		case 3:
			game.hookLockMode.lightHookLock(true);
			game.hookLockMode.update_lamps();
			break;
		case 4:
			game.players[game.getCurrentPlayer() - 1].modBallSaverOneShot = true;
			break;
		case 5:
			game.players[game.getCurrentPlayer() - 1].fastAdvanceOneShot = true;
			break;
		case 6:
			game.bbqMode.muxManualIncrease(10);
			break;
		case 7:
			game.logicMode.awardFreeCombos(3);
			break;
		case 8:
			game.logicMode.awardFreeCombos(5);
			break;
		case 9:
			game.arrows[22].rainbowOn();
			game.logicMode.playfieldModifierShotLit = true;
			break;
		case 10:
			game.playfieldMultiplierTimerStart += 5;
			break;
		case 100:
			game.logicMode.pamProgressEnable = false;
			game.logicMode.pamProgress = 99;
			game.doorMode.addModeStart("subT_pam");
			game.display.videoSplash("pamAdvance", 100, 0.0, false, true);
			game.display.splashTextFlat("pamAdvanceReady", game.TCMblack, 0f, 20, "READY", 330, 525, 0, 0.5);
			break;
		case 101:
			game.doorMode.addModeStart("subI_dinner");
			game.showTotalsMode.addNextLit("DINNER", "dinner_thumb", "dinnerModeStartPrompt");
			break;
		case 110:
			game.doorMode.addModeStart("subS_kirk");
			game.showTotalsMode.addNextLit("KIRK", "kirk_thumb", "kirkModeStartPrompt");
			break;
		case 111:
			game.doorMode.addModeStart("subU_jerry");
			game.showTotalsMode.addNextLit("JERRY SEARCH", "jerry_thumb", "jerryModeStartPrompt");
			break;
		case 112:
			game.doorMode.addModeStart("subV_franklin");
			game.showTotalsMode.addNextLit("FRANKLIN", "franklin_thumb", "franklinModeStartPrompt");
			break;
		}
	}
}
