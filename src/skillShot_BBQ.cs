/*
 * Runs the skill shot at the start of each ball and the B-B-Q letter targets for the rest of play.
 * startSkillShot arms the mode. From then on, mode_tick drains the award value and arrow
 * brightness, shakes the gauge and, once the launch button is held, swings the needle until
 * release or a countdown fires skillShotLaunch. After launch, the first of these that happens ends
 * the attempt through endSkillShot: a middle B drop target hit, a lit super arrow, the front
 * scoop, or the tick timeout. endSkillShot awards points, restores lamps and relights the letters.
 * Outside the skill shot the same switch handlers record letter hits in BBQ and BBQorder, and
 * checkBBQ raises the bonus multiplier when all three are in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp.RuntimeBinder;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Other code reaches this instance through game.bbqMode, which skillShotLaunch also uses to read
/// the needle.
/// </summary>
public class skillShot_BBQ : Mode {

	pinballController game;
	public bool relightBBQEnable = true;
	
	/// <summary>
	/// 0 means the launch button was already down when armed, 1 waits for a press, 2 means held
	/// with the needle swinging, 3 means launched, and 99 means idle or finished.
	/// </summary>
	public int skillShotState = 99;

	/// <summary>
	/// Kept between 0 and 115 while swinging; at 105 or more the launch uses full coil power.
	/// </summary>
	public float needle = 10f;

	public int maddenPower = 10;
	bool maddenDir = true;
	bool shakeDir = true;
	bool timerActive;
	/// <summary>
	/// Each tick the needle moves by this times (ball + 1), so it swings faster on later balls:
	/// with getCurrentBall() at 1 the step is 3.5.
	/// </summary>
	float needleSpeedAdjust = 1.75f;


	/// <summary>
	/// Offsets added to every gauge image position; xMax and yMax set the shake amplitude.
	/// </summary>
	float shakeX = 0;
	float shakeY = 0;
	float xMax = 2f;
	float yMax = 3f;

	/// <summary>
	/// The code counts 50 ticks as one second for this release countdown and for the launch
	/// timeout.
	/// </summary>
	int maddenReleaseTicks = 0;
	double maddenReleaseSeconds = 0;

	/// <summary>
	/// Ticks since launch, compared against the post-launch timeout.
	/// </summary>
	int secondsTick2 = 0;

	/// <summary>
	/// Holds "up", "down", "rising" or "manualDropping"; a drop is only reported while it is "up".
	/// </summary>
	public string dropTargetState;

	bool revUp = false;

	int[,] arrowLocSS = { { 901, 456 }, { 889, 329 }, { 876, 201 } };

	/// <summary>
	/// The displayed award swings between skillShotLowValue and skillShotMaxValue until the launch
	/// button locks it.
	/// </summary>
	int skillShotMaxValue;
	int skillShotCurrentValue;
	int skillShotLowValue;
	int skillShotChangeBy;

	int[] arrowValue = new int[3];

	GameObject skillShotArrow;
	float arrowAlpha = 1f;
	float changeSpeed = 0.02f;
	bool changeDirection;

	/// <summary>
	/// Failed coil attempts; the fifth failure logs an error and stops retrying.
	/// </summary>
	int dropTries = 0;
	int liftTries = 0;

	/// <summary>
	/// Counts down each tick and toggles the lamp once it passes -1, so the period is
	/// launchLightTimerStart + 2 ticks.
	/// </summary>
	int launchLightTimer;
	bool launchLight = true;
	int launchLightTimerStart = 20;

	public bool skillShotActive;
	public bool skillShotMoving;
	public bool skillShotLaunched;

	bool skillShotSuccess;

	public int franklinState = 0;


	/// <summary>
	/// Per letter, 1 means lit and collectable, 2 means collected, 10 means the set is complete and
	/// waiting for a reset, and 0 means cleared. Index 0 is the first B standup, 1 the middle B
	/// drop target, and 2 the Q standup.
	/// </summary>
	int[] BBQ = new int[3];
	/// <summary>
	/// BBQorder keeps the hit number (1 to 3) of each letter; BBQtoArrow maps letter index to arrow
	/// index.
	/// </summary>
	int[] BBQorder = new int[3];
	int BBQorderCounter = 0;
	int[] BBQtoArrow = { 6, 5, 4 };

	public bool BBQcompleteVideo = false;
	public bool BBQcompleteInOrder = false;
	/// <summary>
	/// In-order completions since the last startSkillShot; the third one lights the playfield
	/// modifier.
	/// </summary>
	public int BBQinOrderCount = 0;

	bool maddenKick = false;
	int[] skillShotSwitch = new int[3];
	public bool targetUpSuppress = false;

	//control variables
	public bool shooterIsLoaded = false;

	bool timeOutActive = false;
	int timeOutTicks = 0;
	int timeOutSeconds = 0;

	
	public bool superSkillShotLit = false;
	/// <summary>
	/// Arrow indexes from 0 to 3 that score a super skill shot while the left flipper is held.
	/// </summary>
	List<int> superSkillShots = new List<int>();
	/// <summary>
	/// Super skill shot timeout in ticks: the setting in seconds times 50.
	/// </summary>
	int superSkillShotTimerTicks = 0;

	public bool frontScoopSkillShotActive = false;

	int bonusBallSecondsStart = 0;

	/// <summary>
	/// resetBBQ(-1, false) marks all letters lit without touching arrow lamps, and the -1 stops it
	/// from scheduling a drop target raise.
	/// </summary>
	public skillShot_BBQ(pinballController game) : base(game, 100, "bbqMode", "game") {

		this.game = game;

		resetBBQ(-1, false);
		skillShotActive = false;
		skillShotMoving = false;
		skillShotState = 99;
		skillShotLaunched = false;
		skillShotSuccess = false;

		needle = 10f;

		maddenKick = false;
		maddenPower = 10;
		maddenDir = true;
		maddenReleaseTicks = 0;
		maddenReleaseSeconds = 0;
		shakeDir = true;
		shakeX = 0f;
		shakeY = 0f;
		revUp = false;
		xMax = 2f;
		yMax = 3f;

		skillShotMaxValue = 0;
		skillShotCurrentValue = 0;
		skillShotLowValue = 0;
		skillShotChangeBy = 0;
		arrowAlpha = 1f;
		changeSpeed = 0.02f;
		changeDirection = false;

		launchLight = true;
		launchLightTimer = 0;
		launchLightTimerStart = 20;

		timeOutActive = false;
		timeOutTicks = 0;
		timeOutSeconds = 0;

		franklinState = 0;

		superSkillShotLit = false;
		superSkillShots.Clear();
		superSkillShotTimerTicks = 0;
		frontScoopSkillShotActive = false;

		BBQcompleteVideo = false;

		BBQcompleteInOrder = false;
		BBQinOrderCount = 0;

		targetUpSuppress = false;

		//controls
		shooterIsLoaded = false;

		dropTries = 0;
		liftTries = 0;
		secondsTick2 = 0;

		skillShotSwitch = new int[3];



	}

	/// <summary>
	/// While no skill shot is active nothing here runs, including the gauge redraw at the end.
	/// </summary>
	public override void mode_tick() {
		if (!skillShotActive) return;

		//-- Needle Shake
		if (shakeDir) { //+
			shakeX += xMax / 3;
			shakeY += yMax / 2;

			if (shakeY > yMax) {
				shakeDir = false;
			}
		} else { //-
			shakeX -= xMax / 3;
			shakeY -= yMax / 2;
			if (shakeY < -yMax + 1) {
				shakeDir = true;
			}
		}

		// After a launch button press the amplitude starts at 8 and 10 and shrinks by 0.5 per
		// tick; after 12 ticks xMax reaches 2.5 and both are pinned at 2.5 and 3.5.
		if (revUp) {
			xMax -= .5f;
			yMax -= .5f;

			if (xMax <= 2.5f) {
				revUp = false;
				xMax = 2.5f;
				yMax = 3.5f;
			}
		}

		// The launch lamp blinks until launch: every 22 ticks at first, every 7 ticks once the
		// button is held.
		if (!skillShotLaunched) {
			launchLightTimer--;
			if (launchLightTimer < -1) {
				launchLightTimer = launchLightTimerStart;
				launchLight = !launchLight;

				Warden.set_launch_light(launchLight);
			}
		}

		// color and value effects
		if (timerActive) {
			// Alpha and value move together. While alpha fades to 0, the value drops by
			// skillShotChangeBy per tick down to the low floor; then both climb back to 1 and the
			// maximum, and so on. The swing stops when the launch button clears skillShotMoving or
			// a super shot is lit.
			if (skillShotMoving && !superSkillShotLit) {

				if (changeDirection) {
					arrowAlpha += changeSpeed;
					if (arrowAlpha > 1f) {
						arrowAlpha = 1f;
						changeDirection = false;
					}

					skillShotCurrentValue += skillShotChangeBy;
					if (skillShotCurrentValue > skillShotMaxValue) {
						skillShotCurrentValue = skillShotMaxValue;
					}
				} else {
					arrowAlpha -= changeSpeed;
					if (arrowAlpha < 0f) {
						arrowAlpha = 0f;
						changeDirection = true;
					}

					skillShotCurrentValue -= skillShotChangeBy;
					if (skillShotCurrentValue < skillShotLowValue) {
						skillShotCurrentValue = skillShotLowValue;
					}
				}

				// Truncates to a multiple of ten, e.g. 123457 becomes 123450.
				skillShotCurrentValue /= 10;
				skillShotCurrentValue *= 10;

				game.display.setImageAlpha(skillShotArrow, arrowAlpha);

				game.display.update_chunky_text("value_SS",
					game.convertScore(skillShotCurrentValue));

				//generate color and display it
				Color32 outerColor = Color32.Lerp(game.arrowBlack, game.arrowColorSuper, arrowAlpha);
				// LED 55 shows the arrow colour blended from black toward arrowColorSuper by the
				// same alpha.
				pinAPI.led_color(55, outerColor, 1);
			}

			// Without a scoring hit within 100 ticks (superSkillShotTimerTicks when super is lit),
			// the attempt ends as a fail.
			if (skillShotLaunched) {
				if (superSkillShotLit) {
					secondsTick2++;
					if (secondsTick2 > superSkillShotTimerTicks) {
						skillShotState = 99;
						game.display.Text("SKILL SHOT TIMEOUT");

						endSkillShot(false);
					}
				} else {
					secondsTick2++;
					if (secondsTick2 > 100) {
						skillShotState = 99;
						game.display.Text("SKILL SHOT TIMEOUT");

						endSkillShot(false);
					}
					
				}
				
			}
		}
		// madden stuff
		if (maddenKick) {
			// The needle bounces between 0 and 115 each tick while the launch button is held.
			float ball = game.getCurrentBall();
			if (maddenDir) { //+

				needle += needleSpeedAdjust + (ball * needleSpeedAdjust);
				if (needle > 115) {
					maddenDir = false;
					needle = 115;
				}
			} else { //-

				needle -= needleSpeedAdjust + (ball * needleSpeedAdjust);
				if (needle < 0) {
					maddenDir = true;
					needle = 0;
				}
			}

			// With the needle at 60 this gives 9, and at 115 it gives 13; skillShotLaunch reads
			// needle directly, not this value.
			maddenPower = (int)((needle / 14) + 5);
			// Countdown trace with a hold time of 3: after each 50 ticks it shows 2, 1, 0, and the
			// fourth pass goes below 0 and launches automatically.
			maddenReleaseTicks++;
			if (maddenReleaseTicks == 50) {
				maddenReleaseTicks = 0;
				maddenReleaseSeconds--;
				if (maddenReleaseSeconds < 0) {
					audioHelper.speechRange("shoot_prompt_", 6);
					// Passing -1 replaces the needle power with -1 for the pulse. Later, releasing
					// the button does nothing because skillShotLaunched is already set.
					skillShotLaunch(-1);
				} else {
					game.display.update_chunky_text("holdTimer", maddenReleaseSeconds.ToString());
				}
			}
		}

		// Moves the images that update_display created, by name; the needle angle is needle - 47,
		// from -47 at 0 to 68 at 115.
		game.display.update_image("skillshot_needle", 408 + (int)shakeX, (int)(261 + shakeY), (-47 + needle));
		game.display.update_image("skillshot_BG", 640 + (int)shakeX, 360 + (int)(-15 + shakeY), 0);
		game.display.update_image("skillshot_glass", (int)(0 + shakeX), (int)(-15 + shakeY), 0);

		// If the player waits in state 1 for ballLaunchTimeoutSeconds, a press and release are
		// simulated. That launches at the needle's starting position of 60.
		if (timeOutActive) {
			if (skillShotState == 1) {
				timeOutTicks++;
				if (timeOutTicks == 50) {
					timeOutTicks = 0;
					timeOutSeconds++;
					if (timeOutSeconds == game.ballLaunchTimeoutSeconds) {
						timeOutActive = false;
						sw_launchbutton_active();
						sw_launchbutton_inactive();
					}
				}
			}
		}
	}

	/// <summary>
	/// The needle position becomes coil power. Below 105 it maps onto the lower half of the coil
	/// range; at 105 or more it gives full power. The result is then clamped, possibly replaced by
	/// the override, and forced to minimum power when super is lit.
	/// </summary>
	public void skillShotLaunch(int powerOverride = 0) {
		int launchPower;

		// Midpoint of the coil range: with lowest 20 and highest 60 this is 40.
		int meanValue = ((coilControl.launchHighest - coilControl.launchLowest) / 2) + coilControl.launchLowest;

		// With lowest 20 and mean 40, a needle at 52.5 scales to 30 and one at 0 gives 20.
		if (game.bbqMode.needle < 105f) { // madden scaling
			launchPower = ScaleFloatToRange(game.bbqMode.needle, 0, 105, coilControl.launchLowest, meanValue);
			game.display.Text("SS: Fake Scaled Launch Value: " + launchPower.ToString());
		} else {
			launchPower = coilControl.launchHighest;
			game.display.Text("SS: Win launch power");
		}

		if (launchPower > coilControl.launchHighest) launchPower = coilControl.launchHighest;
		if (launchPower < coilControl.launchLowest) launchPower = coilControl.launchLowest;

		// Only -1 replaces the computed value; 0, the normal release path, keeps it.
		if (powerOverride == -1) {
			launchPower = powerOverride;
		}

		// A lit super skill shot always launches at the weakest setting, overriding everything
		// above.
		if (superSkillShotLit) {
			launchPower = coilControl.launchLowest;
		}

		coilControl.coils["autofire"].pulse(launchPower);
		game.trough.postLaunchChecks(.2);
		audioHelper.playSFX("ball_launched_SS");

		audioHelper.clearFades();
		skillShotStopNagging();
		audioHelper.stopSFX(7);
		audioHelper.fadeSFXChannelTo(8, 0, .5f);

		maddenKick = false;
		// Resetting secondsTick2 here starts the post-launch timeout in mode_tick from zero.
		secondsTick2 = 0;
		skillShotLaunched = true;
	}

	/// <summary>
	/// Always fires at the midpoint of the coil range, e.g. 40 for a range of 20 to 60, then starts
	/// bonusBallMode.
	/// </summary>
	public void bonusBallLaunch() { //bonus ball launch
		int launchPower = coilControl.launchHighest - coilControl.launchLowest;
		launchPower /= 2;
		launchPower += coilControl.launchLowest;

		coilControl.coils["autofire"].pulse(launchPower);
		game.trough.postLaunchChecks(.2);
		audioHelper.playSFX("ball_launched_SS");

		game.trough.replacedBallSave = false;
		game.add_mode(new bonusBallMode(game), false);
	}


	/// <summary>
	/// Clamps the input, normalises it to 0..1 and lerps into the output range; 52.5 in 0..105
	/// gives 0.5, which lands at 30 between 20 and 40.
	/// </summary>
	static int ScaleFloatToRange(float value, float minInput, float maxInput, int minOutput, int maxOutput) {
		value = Mathf.Clamp(value, minInput, maxInput); // Ensure the value is within the input range
		float normalizedValue = (value - minInput) / (maxInput - minInput); // Normalize to 0-1
		return Mathf.RoundToInt(Mathf.Lerp(minOutput, maxOutput, normalizedValue)); // Scale to output range
	}

	/// <summary>
	/// Reschedules itself after a random 20 to 59 seconds (Unity's int Range excludes the maximum).
	/// The timed call uses the default playIt of true, so only the first call can be silent.
	/// skillShotStopNagging breaks the chain.
	/// </summary>
	public void shootBallPrompt(bool playIt = true) {
		if (playIt) {
			audioHelper.speechRange("shoot_prompt_", 6, false, false);
		}

		double thisTime = UnityEngine.Random.Range(20, 60);

		delaySystem.delay("shootPrompt", Name, thisTime, delegate () {
			shootBallPrompt();
		}, null);
	}

	public void skillShotStopNagging() {
		delaySystem.cancel_delayed("shootPrompt", Name);
	}

	/// <summary>
	/// Shared wrap-up for a hit, a miss or a timeout. It clears the skill shot flags, shows the
	/// result, hands control back to logicMode, awards the value on success, and schedules the
	/// letter reset and the display restore.
	/// </summary>
	public void endSkillShot(bool success, int value = 0, bool isSuper = false) {
		Warden.set_launch_light(false);

		superSkillShotLit = false;

		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;

		// The front scoop lamp is turned off a tenth of a second later rather than at once.
		delaySystem.delay("skillShotDelay", Name, .1, delegate () {
			setFrontScoopSkillShot(false); //Disable any lit shots in front scoop
		}, null);

		if (success) {
			if (isSuper) {
				game.display.Text("SUPER SKILL SHOT SUCCESS");
			} else {
				game.display.Text("SKILL SHOT SUCCESS");
			}
		} else {
			game.display.Text("SKILL SHOT FAIL");
		}

		// For a super skill shot the logicMode refresh waits 0.5 seconds; otherwise it runs
		// immediately.
		if (isSuper) {
			game.display.Text("SUPER SKILL SHOT GET!");

			delaySystem.delay("progressDelay", Name, 0.5f, delegate () {
				game.logicMode.modeProgress = true;
				game.logicMode.checkDoorAndFrenzyMode();
				game.logicMode.updateFrontScoopInserts();
				game.logicMode.update_lamps();
			}, null);
		} else {
			game.logicMode.modeProgress = true;
			game.logicMode.checkDoorAndFrenzyMode();
			game.logicMode.updateFrontScoopInserts();
			game.logicMode.update_lamps();
		}

		// Arrows 4 to 6 are the BBQ letter lamps and arrows 0 to 3 carry the super skill shot
		// handlers set on the left flipper.
		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();

		game.arrows[0].modeHandlerOff(true);
		game.arrows[1].modeHandlerOff(true);
		game.arrows[2].modeHandlerOff(true);
		game.arrows[3].modeHandlerOff(true);

		if (success) {
			game.logicMode.backglassBlink(2);
			if (isSuper) {
				game.display.videoSplash("skillshot_get_super", 100, 0, false, true);
				audioHelper.playSFX("skillShotSuccessSuper");
			} else {
				game.display.videoSplash("skillshot_get", 100, 0, false, true);
				audioHelper.playSFX("skillShotSuccess");
			}

			game.display.splashTextFlat("skillshot_value", game.TCMblack, 3, 24,
				game.convertScore(value), 660, 507, 2, 0.4, 1999, "center");

			// value comes from the caller: the locked current value, the super base value, or
			// twice that for the scoop.
			game.addScore(value, 0.25);
			coilControl.coils["knocker"].pulse(coilControl.softKnockerPulse);
			game.knockershakermode.shakeItBaby(250, 15);
			game.logicMode.giFlash(1, 255, 1,255, true);
			rgbMode.setFlash("speakers", 1, 30, game.TCMwhite);

			delaySystem.delay("SSvoiceDelayA", Name, 1, delegate () {
				audioHelper.speechRange("skill_shot_", 6);
				game.logicMode.rgbKitMode0();
			}, null);
		} else {
			game.display.videoSplash("skillshot_missed", 100, 0, false, true);
			audioHelper.playSFX("skillShotMissed");

			delaySystem.delay("SSvoiceDelayB", Name, 0.5, delegate () {
				audioHelper.speechRange("skill_miss_", 7);
			}, null);
		}


		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		delaySystem.delay("stockBG", Name, .5, delegate () {
			game.basegamemode.evt_update_display();
		}, null);

		// One second later the letters relight, and resetBBQ(1) raises the drop target a further
		// second after that.
		delaySystem.delay("regularBBQ", Name, 1, delegate () {
			relightBBQEnable = true;
			resetBBQ(1, true);
		}, null);

		delaySystem.delay("showNextUp", Name, 2, delegate () {
			game.showTotalsMode.runNextLit();
		}, null);
	}

	/// <summary>
	/// Same state reset as endSkillShot but with no award, sound or display change, and the lamps
	/// update at once.
	/// </summary>
	public void endSkillShotSilent() {
		Warden.set_launch_light(false);

		superSkillShotLit = false;

		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;

		game.logicMode.modeProgress = true;
		game.logicMode.update_lamps();

		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();


		delaySystem.delay("regularBBQ", Name, 1, delegate () {
			relightBBQEnable = true;
			resetBBQ(1, true);
		}, null);
	}

	/// <summary>
	/// Only the display half of endSkillShot: returns the LCD to the standard state and queues the
	/// next-lit totals.
	/// </summary>
	public void endSkillShotResumeVideo() {
		game.basegamemode.LCDstate = basegameMode.gameStates.standard;
		delaySystem.delay("stockBG", Name, .5, delegate () {
			game.basegamemode.evt_update_display();
		}, null);

		delaySystem.delay("showNextUp", Name, 2, delegate () {
			game.showTotalsMode.runNextLit();
		}, null);
	}

	/// <summary>
	/// Stops the skill shot for a game end: the LCD goes to the ending state and all audio stops,
	/// with no award and no letter reset.
	/// </summary>
	public void endSkillShotManual() {
		Warden.set_launch_light(false);
		game.trough.firstlaunch = false;
		skillShotStopNagging();
		superSkillShotLit = false;

		skillShotActive = false;
		skillShotLaunched = false;
		timerActive = false;

		game.arrows[4].bbqOff();
		game.arrows[5].bbqOff();
		game.arrows[6].bbqOff();

		game.basegamemode.LCDstate = basegameMode.gameStates.ending;

		audioHelper.stopAllSFX();
		audioHelper.stopMusic(0);
	}


	/// <summary>
	/// Only 5, the middle B drop target, counts as a skill shot; the standups pass 6 and 4, which
	/// are ignored here.
	/// </summary>
	public void skillShotHit(int whichOne) {
		if ((whichOne == 5) && !superSkillShotLit) {

			game.display.Text("SKILL SHOT GOT!");
			skillShotSuccess = true;

			skillShotPostCheck();
		}
	}

	/// <summary>
	/// On success the player's base value goes up by 200000 for the next skill shot, and the award
	/// is the value locked when the button was pressed.
	/// </summary>
	public void skillShotPostCheck() {
		skillShotState = 99;

		if (skillShotSuccess) {
			player.skillShotBaseValue += 200000;

			game.lightShows.skillShotGet.play(2);
			endSkillShot(true, skillShotCurrentValue);
		} else {
			endSkillShot(false);
		}
	}

	/// <summary>
	/// Awards the current super base value, then raises it by 250000, so each later super is worth
	/// more.
	/// </summary>
	public void skillShotSuperGet(int which) {
		player.skillShotBaseValue += 250000;
		player.skillShotSupergets++;

		//any other stuff
		game.lightShows.skillShotGetSuper.play(2);
		endSkillShot(true, player.skillShotSuperBaseValue, true);

		player.skillShotSuperBaseValue += 250000;
	}

	//BBQ functions
	public void clearBBQ() {
		// Setting letters to 0 rather than 1 means hits are not collected until resetBBQ runs.
		BBQ[0] = 0;
		BBQ[1] = 0;
		BBQ[2] = 0;
		for (int i = 4; i < 7; i++) {
			game.arrows[i].bbqOff();
		}
	}

	/// <summary>
	/// Relights all three letters and restarts the order tracking. Any dropTargetLag except -1
	/// raises the drop target after that many seconds.
	/// </summary>
	public void resetBBQ(double dropTargetLag, bool arrowsOff = true) {
		BBQ[0] = 1;
		BBQ[1] = 1;
		BBQ[2] = 1;

		BBQorder[0] = 0;
		BBQorder[1] = 0;
		BBQorder[2] = 0;
		BBQorderCounter = 0;

		if (arrowsOff) {
			for (int i = 4; i < 7; i++) {
				game.arrows[i].bbqOff();
			}
		}

		if (dropTargetLag != -1) {
			delaySystem.delay("targetUpDog", Name, dropTargetLag, delegate () {
				targetUp();
			}, null);
		}
	}

	/// <summary>
	/// During a bonus ball it returns false and nothing happens. After a non-super launch the hit
	/// is passed to skillShotHit; otherwise a lit letter is collected.
	/// </summary>
	public bool sw_standup_B_active() {
		if (game.machinemode.bonusBallActive) return false;

		if (skillShotActive && skillShotLaunched && !superSkillShotLit) {
			skillShotHit(6);
		} else {
			game.logicMode.combo_deadend_check();

			if (BBQ[0] == 1) {
				// The counter gives each new letter its hit number, which checkBBQ later compares
				// for in-order play.
				BBQorderCounter += 1;

				BBQ[0] = 2;
				game.arrows[6].bbqOn();
				game.callEvent("BBQ_B1_hit");

				BBQorder[0] = BBQorderCounter;
				checkBBQ(0);
			}
		}

		//bonus logic stuff
		game.logicMode.standardShotCheck(6);
		game.callEvent("BBQ_B1_hit");

		return true;
	}

	public bool evt_drop_target_dropped() {
		if (game.machinemode.bonusBallActive) return false;

		checkMiddleB();
		return true;
	}

	/// <summary>
	/// Returns early before a game and a current player exist, since checkBBQ reads player data.
	/// </summary>
	public void checkMiddleB() {
		if (game == null || game.players == null || game.getCurrentPlayer() < 1) {
			return; // Don't process this callback yet
		}

		if (skillShotActive && skillShotLaunched && !superSkillShotLit) {
			skillShotHit(5);
		} else {

			game.logicMode.combo_deadend_check();
			if (BBQ[1] == 1) {
				BBQorderCounter += 1;

				BBQ[1] = 2;
				game.arrows[5].bbqOn();
				game.callEvent("BBQ_B2_hit");

				BBQorder[1] = BBQorderCounter;
				checkBBQ(1);
			}
		}

		//bonus logic stuff
		game.logicMode.standardShotCheck(5);
		game.callEvent("BBQ_B2_hit");
	}

	/// <summary>
	/// Same flow as sw_standup_B_active for the Q letter, which uses arrow 4.
	/// </summary>
	public bool sw_standup_Q_active() {
		if (game.machinemode.bonusBallActive) return false;

		if (skillShotActive && skillShotLaunched && !superSkillShotLit) {
			skillShotHit(4);
		} else {
			game.logicMode.combo_deadend_check();

			if (BBQ[2] == 1) {
				BBQorderCounter += 1;

				BBQ[2] = 2;
				game.arrows[4].bbqOn();
				game.callEvent("BBQ_Q_hit");

				BBQorder[2] = BBQorderCounter;
				checkBBQ(2);
			}
		}

		//bonus logic stuff
		game.logicMode.standardShotCheck(4);
		game.callEvent("BBQ_Q_hit");

		return true;
	}

	/// <summary>
	/// Decides the result of each letter hit. The first hit of a ball can light the franklin arrow;
	/// a third collected letter completes the set; otherwise it scores 25000 and shows progress.
	/// </summary>
	public void checkBBQ(int which) {
		if (!player.franklinStoryComplete && franklinState == 0 && !game.machinemode.bonusBallActive) {
			franklinState = 1;
			game.lightShows.franklinBBQlite.play(2);
			game.arrows[22].franklinOn();
		}

		// Splash positions for the letter arrows and letters, indexed like BBQ.
		int[,] arrowInsert = { { 27, 80 }, { 44, 292 }, { 60, 504 } };
		int[,] arrowPosition = { { 260, 23 }, { 277, 243 }, { 297, 456 } };

		int bbqSum = 0;
		for (int i = 0; i < 3; i++) {
			if (BBQ[i] == 2) bbqSum++;
		}

		// Setting the letters to 10 stops more hits from collecting until the relight delay calls
		// resetBBQ.
		if (bbqSum == 3) {
			BBQ[0] = 10;
			BBQ[1] = 10;
			BBQ[2] = 10;

			// Hitting B, then middle B, then Q gives orders 1, 2, 3 and adds 20 to the multiplier;
			// any other order adds 10.
			if ((BBQorder[0] == 1) && (BBQorder[1] == 2) && (BBQorder[2] == 3)) {//inorder
				BBQcomplete_InOrder(20);
			} else {
				BBQcomplete(10);
			}

			

			BBQorder[0] = 0;
			BBQorder[1] = 0;
			BBQorder[2] = 0;
			BBQorderCounter = 0;

			for (int i = 4; i < 7; i++) {
				game.arrows[i].bbqOff();
				game.arrows[i].modeTemp(255, 255, 255, "blinking", 1, 50);
			}

			// With relightBBQEnable false the letters stay at 10 until something else calls
			// resetBBQ.
			if (relightBBQEnable) {
				delaySystem.delay("relightBBQEnable_delay", Name, 1.5, delegate () {
					resetBBQ(.1, true);
				}, null);
			}

			delaySystem.delay("repaintBBQlights", Name, 1.5, delegate () {
				game.callEvent("BBQ_paintover");
			}, null);
		} else {
			game.addScore(25000);
			audioHelper.playSFX("BBQ_letter");

			bool sa = false;
			// The overlay text is drawn only if the splash started; standupMaskSwitch suppresses
			// the splash entirely.
			if (!game.logicMode.standupMaskSwitch) sa = game.display.videoSplash("advance_BBQ", 70);
			if (sa) {
				var bonusMuxFullStr = new System.Text.StringBuilder("CURRENT MULTIPLIER: ");
				bonusMuxFullStr.Append(game.getBonusMuxAsString());

				game.display.splashTextChunky("current%", game.TCMoffwhite, game.TCMblack, 0, 6,
					bonusMuxFullStr.ToString(),
					862, 465, 0, 0.4, 1999, "center", -5);


				for (int i = 0; i < 3; i++) {
					if (BBQ[i] == 2) {
						game.display.splashImage("BBQ_arrow", arrowInsert[i, 0], arrowInsert[i, 1], -5,0,0, ushort.MaxValue);

						int flashColor = 0;
						// The letter just hit is drawn with flash colour 4 so it stands out from
						// the letters already collected.
						if (which == i) flashColor = 4;
						if (i == 2) {
							game.display.splashImage("BBQ_Q", arrowPosition[i, 0], arrowPosition[i, 1], -5, 0, 0, ushort.MaxValue, flashColor);
						} else {
							game.display.splashImage("BBQ_B", arrowPosition[i, 0], arrowPosition[i, 1], -5, 0, 0, ushort.MaxValue, flashColor);
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Adds theIncrease to the multiplier and shows the new value when the splash plays;
	/// BBQcompleteVideo reports whether it did.
	/// </summary>
	public bool BBQcomplete(int theIncrease) {
		audioHelper.playSFX("BBQ_collected");
		BBQcompleteInOrder = false;

		game.lightShows.BBQget.play(2);

		var theIncreaseStr = new System.Text.StringBuilder("+" + theIncrease.ToString() + "% PER COMPLETION");

		game.bonusMultiplier += theIncrease;
		BBQcompleteVideo = false;
		bool sa = false;
		if (!game.logicMode.standupMaskSwitch) { sa = game.display.videoSplash("collected_BBQ", 80); }
		if (sa) {

			game.display.splashTextChunky("mod_prompt0", game.TCMoffwhite, game.TCMblack, 0, 10,
				"NEW", 862, 100, 0, 0.0, 1999, "center", -5);

			game.display.splashTextChunky("mod_prompt1", game.TCMoffwhite, game.TCMblack, 0, 10,
				"BONUS MODIFIER", 862, 200, 0, 0.0, 1999, "center", -5);

			game.display.splashTextChunky("mod_prompt2", game.TCMoffwhite, game.TCMblack, 0, 20,
				game.getBonusMuxAsString(), 862, 385, 0, 0.0, 1999, "center", -5);

			game.display.addAnimatedText(new textAnimate(game, "mod_prompt2", "chunky",
				862, 380, 4, 4, "shake", "single"), "splash");

			game.display.splashTextChunky("mod_prompt3", game.TCMoffwhite, game.TCMblack, 0, 7,
				theIncreaseStr.ToString(), 862, 570, 0, 0.0, 1999, "center", -5);

			BBQcompleteVideo = true;
		}

		game.callEvent("BBQ_complete");
		return true;
	}

	/// <summary>
	/// Beyond the multiplier, in-order sets build toward the playfield modifier. The third one
	/// lights it; once lit, each further one lengthens its timer by 5 seconds up to 60, or scores
	/// 1000000 when the timer is already at 60 or more.
	/// </summary>
	public bool BBQcomplete_InOrder(int theIncrease) {
		audioHelper.playSFX("BBQ_collected");

		game.lightShows.BBQgetINORDER.play(2);

		BBQcompleteInOrder = true;
		BBQinOrderCount += 1;

		game.bonusMultiplier += theIncrease;

		bool sa = false;
		if (!game.logicMode.standupMaskSwitch) { sa = game.display.videoSplash("collected_BBQ_order", 80); }
		if (sa) {
			game.display.splashTextChunky("mod_prompt0", game.TCMoffwhite, game.TCMblack, 0, 10,
				"NEW", 862, 100, 0, 0.0, 1999, "center", -5);

			game.display.splashTextChunky("mod_prompt1", game.TCMoffwhite, game.TCMblack, 0, 10,
				"BONUS MODIFIER", 862, 200, 0, 0.0, 1999, "center", -5);

			game.display.splashTextChunky("mod_prompt2", game.TCMoffwhite, game.TCMblack, 0, 20,
				game.getBonusMuxAsString(), 862, 385, 0, 0.0, 1999, "center", -5);

			game.display.addAnimatedText(new textAnimate(game, "mod_prompt2", "chunky",
				862, 380, 4, 4, "shake", "single"), "splash");

			if (game.logicMode.playfieldModifierShotLit) {
				game.display.splashTextChunky("mod_prompt3", game.TCMoffwhite, game.TCMblack, 0, 7,
				"PLAYFIELD MODIFIER", 862, 555, 0, 0.0, 1999, "center", -5);

				// The text is computed before the timer is raised at 868, so it shows the
				// resulting length: 55 shows 60.
				game.display.splashTextChunky("mod_prompt4", game.TCMoffwhite, game.TCMblack, 0, 7,
					"NOW " + (game.playfieldMultiplierTimerStart < 60 ? game.playfieldMultiplierTimerStart + 5 : game.playfieldMultiplierTimerStart) + " SECONDS", 862, 625, 0, 0.0, 1999, "center", -5);
		
			} else if (BBQinOrderCount == 3) {
				game.display.splashTextChunky("mod_prompt3", game.TCMoffwhite, game.TCMblack, 0, 8,
				"PLAYFIELD MODIFIER", 862, 550, 0, 0.0, 1999, "center", -5);

				game.display.splashTextChunky("mod_prompt4", game.TCMoffwhite, game.TCMblack, 0, 8,
					"IS LIT", 862, 635, 5, 0.0, 1999, "center", -5);
			} else if (BBQinOrderCount < 3) {
				int addLeft = 3 - BBQinOrderCount;
				game.display.splashTextChunky("mod_prompt3", game.TCMoffwhite, game.TCMblack, 0, 7,
					addLeft + " MORE TO LITE", 862, 555, 0, 0.0, 1999, "center", -5);

				game.display.splashTextChunky("mod_prompt4", game.TCMoffwhite, game.TCMblack, 0, 7,
					"PLAYFIELD MODIFIER", 862, 625, 0, 0.0, 1999, "center", -5);
			}

			BBQcompleteVideo = true;
		}

		if (game.logicMode.playfieldModifierShotLit) {
			if (game.playfieldMultiplierTimerStart < 60) {
				game.playfieldMultiplierTimerStart += 5;
			} else {
				game.addScore(1000000);
			}
		} else if (BBQinOrderCount == 3) {
			game.arrows[22].rainbowOn();
			game.logicMode.playfieldModifierShotLit = true;
		}

		game.callEvent("BBQ_complete");
		return true;
	}

	/// <summary>
	/// Unlike the BBQ completions, the splash is always played, and the letters are relit with the
	/// drop target raised 0.1 seconds later.
	/// </summary>
	public bool muxManualIncrease(int theIncrease) {//doors
		audioHelper.playSFX("BBQ_collected");
		game.bonusMultiplier += theIncrease;

		game.display.videoSplash("collected_BBQ", 100);

		game.display.splashTextChunky("mod_prompt0", game.TCMoffwhite, game.TCMblack, 0, 10,
				"NEW", 862, 100, 4, 0.0, 1999, "center", -5);

		game.display.splashTextChunky("mod_prompt1", game.TCMoffwhite, game.TCMblack, 0, 10,
			"SCORE MODIFIER", 862, 200, 0, 0.0, 1999, "center", -5);

		game.display.splashTextChunky("mod_prompt2", game.TCMoffwhite, game.TCMblack, 0, 20,
			game.getBonusMuxAsString(), 862, 380, 0, 0.0, 1999, "center", -5);

		game.display.addAnimatedText(new textAnimate(game, "mod_prompt2", "chunky",
			862, 380, 4, 4, "shake", "single"), "splash");

		resetBBQ(.1, true);
		return true;
	}
	//Drop targets
	public bool sw_drop_target_active() {//DT is down 56
		// Drops seen while the target is rising, being knocked down or already down are not
		// reported.
		if (dropTargetState != "up") return true;
		dropTargetState = "down";

		game.callEvent("drop_target_dropped");
		return true;
	}

	/// <summary>
	/// Returns true once a raise has started or when targetUpSuppress blocks it. A switch value of
	/// 1 means the target is down.
	/// </summary>
	public bool targetUp() {
		if (targetUpSuppress) return true;

		if (game.getSwitchState("drop_target") == 1) {
			delaySystem.cancel_delayed("targetDownCheck", Name);
			delaySystem.cancel_delayed("targetUpCheck", Name);
			delaySystem.cancel_delayed("targetDownReTry", Name);
			delaySystem.cancel_delayed("targetUpReTry", Name);
			targetPulseUp();
			return true;
		}

		// A target already standing is marked up, unless a coil move is still in progress.
		if (dropTargetState != "rising" && dropTargetState != "manualDropping") dropTargetState = "up";
		return false;
	}

	/// <summary>
	/// Fires the coil, then checks the switch 0.75 seconds later.
	/// </summary>
	public void targetPulseUp() {
		dropTargetState = "rising";
		coilControl.coils["drop_reset_up"].pulse(-1);

		delaySystem.delay("targetUpCheck", Name, .75, delegate () {
			targetUpCheck();
		}, null);
	}

	/// <summary>
	/// While the target is still down it retries every second; the fifth failure logs an error and
	/// leaves the state "down". liftTries is cleared only there or in startSkillShot.
	/// </summary>
	public void targetUpCheck() {
		if (game.getSwitchState("drop_target") == 1) {
			liftTries++;
			if (liftTries == 5) {
				game.errorLogger("Drop target RESET UP FAIL, check coil power and switch");
				dropTargetState = "down";
				liftTries = 0;
				return;
			}

			game.display.Text("Drop target still down, trying lift again #" + liftTries);

			delaySystem.delay("targetUpReTry", Name, 1, delegate () {
				targetPulseUp();
			}, null);
		} else {
			dropTargetState = "up";
		}
	}

	/// <summary>
	/// Cancels every pending check and retry so an earlier raise cannot undo this knock-down.
	/// </summary>
	public bool targetDown() { //DT is up 55
		delaySystem.cancel_delayed("targetDownCheck", Name);
		delaySystem.cancel_delayed("targetUpCheck", Name);
		delaySystem.cancel_delayed("targetDownReTry", Name);
		delaySystem.cancel_delayed("targetUpReTry", Name);

		if (game.getSwitchState("drop_target") == 1) {
			game.display.Text("Drop target already down, taking no action");
			dropTargetState = "down";
			return true;
		}

		targetPulseDown();
		return true;
	}

	public void targetPulseDown() {
		dropTargetState = "manualDropping";
		coilControl.coils["drop_knock_down"].pulse(-1);

		delaySystem.delay("targetDownCheck", Name, .75, delegate () {
			targetDownCheck();
		}, null);
	}

	/// <summary>
	/// Mirror of targetUpCheck: a switch value of 0 means still up, and five failures leave the
	/// state "up".
	/// </summary>
	public void targetDownCheck() {
		if (game.getSwitchState("drop_target") == 0) {
			dropTries += 1;
			if (dropTries == 5) {
				game.errorLogger("Drop target KNOCK DOWN FAIL, check coil power and switch");
				dropTargetState = "up";
				dropTries = 0;
				return;
			}

			game.display.Text("Drop target not down, trying drop again #" + dropTries);

			delaySystem.delay("targetDownReTry", Name, 1, delegate () {
				targetPulseDown();
			}, null);
		} else {
			dropTargetState = "down";
		}
	}

	/// <summary>
	/// Turns the lamps back on for collected letters, mapping through BBQtoArrow.
	/// </summary>
	public void redrawCollectedBBQletters() {
		for (int i = 0; i < 3; i++) {
			if (BBQ[i] == 2) {
				game.arrows[BBQtoArrow[i]].bbqOn();
			}
		}
	}

	//ball launch button and skillshot
	public bool sw_launchbutton_active() {
		// Presses are ignored until shooterLoaded or startSkillShot has seen a ball in the shooter
		// lane.
		if (!shooterIsLoaded) {
			return true;
		}

		if (game.machinemode.bonusBallActive) {
			bonusBallLaunchButton();
			return true;
		}

		// Only a press in state 1 starts the kick: it locks the award value, starts the rev-up
		// shake and begins the needle swing from 60 with the release countdown.
		if (skillShotState == 1) {
			//manual or be ready
			skillShotState = 2;

			if (skillShotMoving) {
				skillShotMoving = false;
			}

			//change launch arrow color speed to 5 for rev up
			launchLightTimerStart = 5;
			launchLightTimer = launchLightTimerStart;

			game.display.murderOverlays();
			game.display.remove_chunky_text_by_name("launch_do1", true);
			game.display.remove_chunky_text_by_name("launch_do2", true);

			//robotic rev up
			pinAPI.blinkLight(55, game.arrowColorSuper, 1, 1);
			//exh control
			revUp = true;
			xMax = 8;
			yMax = 10;
			//start madden kick
			maddenKick = true;
			maddenDir = true;
			needle = 60f;
			maddenPower = 10;
			maddenReleaseSeconds = game.ball_launch_SS_holdTime;
			maddenReleaseTicks = 0;

			game.display.baseTextChunky("holdTimerZ", game.TCMoffwhite, game.TCMblack, -10, 0f, 12,
								"RELEASE", 1027, 215, 0, "TCM_1", "center");

			game.display.baseTextChunky("holdTimer", game.TCMoffwhite, game.TCMblack, -10, 0f, 12,
				maddenReleaseSeconds.ToString(), 1027, 337, 0, "TCM_1", "center");

			game.display.addAnimatedText(new textAnimate(game, "holdTimer", "chunky",
				1027, 337, 4, 4, "shake", "single"), "base");

			audioHelper.playSFX("chainsaw_button_rev");
			audioHelper.clearFades();
			audioHelper.stopSFX(7);
			audioHelper.playSFX("chainsaw_idle_louder", 8, true, 0f);
			audioHelper.fadeSFXChannelTo(8, 0.75f, .25f);
		}
		return true;
	}

	public bool sw_launchbutton_inactive() {
		if (!skillShotActive) {
			return true;
		}

		if (skillShotLaunched) {
			return true;
		}

		// A button already held when the mode was armed must first be released; that release only
		// moves the state to 1.
		if (skillShotState == 0) { //(double launch get)
			skillShotState = 1;
			return true;
		}

		// Releasing in state 2 launches with the needle's power, since 0 does not override it.
		if (skillShotState == 2) {
			skillShotState = 3;
			skillShotLaunch(0);
			Warden.set_launch_light(true);
		}
		return true;
	}

	public void bonusBallLaunchButton() {
		game.display.Text("--- BONUS BALL LAUNCH BUTTON ---");
		skillShotState = 3;

		bonusBallLaunch();
		Warden.set_launch_light(true);
	}

	/// <summary>
	/// Holding the left flipper before the launch button is pressed lights the super skill shot
	/// arrows.
	/// </summary>
	public bool sw_leftFlipper_active() {
		if (!skillShotActive) {
			return true;
		}

		if (skillShotLaunched) {
			return true;
		}

		if (maddenKick) {
			return true;
		}

		//explicit superSkillShotLit support
		superSkillShotLit = true;

		// Each listed arrow blinks, and its hit calls skillShotSuperGet with the arrow index as
		// p0.
		foreach (int thisArrow in superSkillShots) {
			game.arrows[thisArrow].modeHandler(game.arrowColorJackpot, "blinking", 1, delegate (int p0, int p1, int p2) {
				skillShotSuperGet(p0);
			}, true, thisArrow);
			
		}

		game.display.update_chunky_text("launch_do1", "RED SHOTS");
		game.display.update_chunky_color("launch_do1", game.TCMred);

		game.display.update_chunky_text("launch_do2", "SCORE SUPER");
		game.display.update_chunky_text("value_SS",
			game.convertScore(player.skillShotSuperBaseValue));

		setFrontScoopSkillShot(false);
		return true;
	}

	/// <summary>
	/// Releasing the flipper before the launch button press removes the super handlers, restores
	/// the normal prompt and value, and relights the front scoop.
	/// </summary>
	public bool sw_leftFlipper_inactive() {
		if (!skillShotActive) {
			return true;
		}

		if (skillShotLaunched) {
			return true;
		}

		if (maddenKick) {
			return true;
		}

		superSkillShotLit = false;

		game.arrows[0].modeHandlerOff(true);
		game.arrows[1].modeHandlerOff(true);
		game.arrows[2].modeHandlerOff(true);
		game.arrows[3].modeHandlerOff(true);

		game.display.update_chunky_text("launch_do1", "HOLD LAUNCH");
		game.display.update_chunky_color("launch_do1", game.TCMoffwhite);

		game.display.update_chunky_text("launch_do2", "LOCKS VALUE");
		game.display.update_chunky_text("value_SS", game.convertScore(skillShotCurrentValue));

		setFrontScoopSkillShot(true);
		return true;
	}

	/// <summary>
	/// After launch, the right flipper turns the front scoop skill shot off.
	/// </summary>
	public bool sw_rightFlipper_active() {
		if (!skillShotActive) {
			return true;
		}

		if (skillShotLaunched) {
			setFrontScoopSkillShot(false);
		}
		return true;
	}

	public void setFrontScoopSkillShot(bool state) {
		frontScoopSkillShotActive = state;

		if (frontScoopSkillShotActive) {
			pinAPI.blinkLight("mystery_scoop", game.arrowColorSuper, 1, 1);
		} else {
			pinAPI.led_disable("mystery_scoop", 1);
		}
	}

	/// <summary>
	/// Returns true when no skill shot is active. Otherwise it always returns false and ejects the
	/// scoop. With super lit the scoop is a fail worth 5000; with the scoop lit it scores a super
	/// award worth twice the super base value.
	/// </summary>
	public bool front_scoop_action_skillshot() {
		if (!skillShotActive) {
			return true;
		}

		if (superSkillShotLit) {
			game.addScore(5000);
			endSkillShot(false);
			game.logicMode.eject_front_scoop_warning(1);
			return false;
		}

		if (frontScoopSkillShotActive) {
			player.skillShotBaseValue += 250000;
			player.skillShotSupergets++;

			//any other stuff
			game.lightShows.skillShotGetSuper.play(2);
			endSkillShot(true, player.skillShotSuperBaseValue * 2, true);
			game.logicMode.eject_front_scoop_warning(1);

			player.skillShotSuperBaseValue += 250000;
			return false;
		}

		game.logicMode.eject_front_scoop_warning(1);
		return false;
	}


	//-- SkillShot_Startup and Loaded Check to block launch until ball is in
	public void startSkillShot() {

		// Arms a skill shot for the current player. The order of steps matters: player must be set
		// before reading supergets and base value, and skillShotActive is set last because
		// mode_tick and the handlers check it.
		BBQinOrderCount = 0;

		superSkillShotLit = false;
		// The setting is in seconds; multiplied by 50 it matches the tick counting in mode_tick.
		superSkillShotTimerTicks = (int)game.gameplay_settings.superSkillShotTime.value * 50;

		player = game.players[game.getCurrentPlayer() - 1];

		franklinState = 0;

		if (game.ballLaunchTimeoutSeconds > 0) {
			timeOutActive = true;
			timeOutTicks = 0;
			timeOutSeconds = 0;
		} else {
			timeOutActive = false;
		}

		dropTries = 0;
		liftTries = 0;

		// If the ball is already in the shooter lane the launch button works at once; otherwise
		// shooterLoaded enables it later.
		if (game.getSwitchState("shooter") == 1) {
			shooterIsLoaded = true;
		} else {
			shooterIsLoaded = false;
		}

		game.display.Text("Setting up SKILL SHOT");

		needle = 60f;

		//-- set up arrows and skillshot arrow variations
		targetUp();

		skillShotSwitch[0] = 0;
		skillShotSwitch[1] = 0;
		skillShotSwitch[2] = 0;

		launchLightTimerStart = 20;
		launchLightTimer = launchLightTimerStart;
		launchLight = true;

		Warden.set_launch_light(true);


		skillShotMoving = true;
		skillShotLaunched = false;
		skillShotSuccess = false;

		shakeDir = true;
		shakeX = 0;
		shakeY = 0;
		revUp = false;
		xMax = 1.5f;
		yMax = 2f;

		//set up SS arrow table
		superSkillShots.Clear();

		// One arrow is removed per earlier superget, at most 3, so a player with 2 supergets has 2
		// random arrows left.
		superSkillShots.Add(0);
		superSkillShots.Add(1);
		superSkillShots.Add(2);
		superSkillShots.Add(3);

		superSkillShots.Shuffle();

		int totalSupergets = player.skillShotSupergets;
		if (totalSupergets > 3) totalSupergets = 3;
		totalSupergets = Mathf.Min(totalSupergets, superSkillShots.Count);
		for (int i = 0; i < totalSupergets; i++) {
			superSkillShots.RemoveAt(superSkillShots.Count - 1);
		}

		timerActive = true;

		audioHelper.playSFX("chainsaw_idle", 7, true, 0f);
		audioHelper.fadeSFXChannelTo(7, .5f, .25f);

		shootBallPrompt(false);

		//decrementing value
		skillShotMaxValue = game.players[game.getCurrentPlayer() - 1].skillShotBaseValue;
		skillShotLowValue = (int)(skillShotMaxValue * .10f);
		// With a maximum of 1000000 and ball 1, the low value is 100000 and the divisor is 43.
		// That gives a step of 20930, and an alpha step of about 0.023, so one full fade takes
		// about 43 ticks.
		skillShotChangeBy = (skillShotMaxValue - skillShotLowValue) / (50 - (game.ball * 7));
		arrowAlpha = 1f;
		changeSpeed = (1.0f / (50 - (game.ball * 7)));
		changeDirection = false;

		pinAPI.led_disable("mystery_scoop", 1);
		setFrontScoopSkillShot(true);

		// A launch button already down starts in state 0 so that release does not launch.
		if (game.getSwitchState("launchbutton") == 1) {
			skillShotState = 0;
		} else {
			skillShotState = 1;
		}

		skillShotActive = true;
	}

	/// <summary>
	/// Skipped once the button has been pressed (state 2 or more), so a ball returning to the lane
	/// after launch does not re-arm the button.
	/// </summary>
	public void shooterLoaded() {

		if (game.machinemode.bonusBallActive) {
			shooterIsLoaded = true;
			return;
		}

		if (skillShotState < 2) { //control SS launch, 
			shooterIsLoaded = true;
		}
	}

	//-- ball end
	public bool evt_ball_ending() {
		return true;
	}

	//-- display
	public void update_display() {
		// Builds the layers that mode_tick later moves by name. It also keeps the coloured arrow
		// image whose alpha mode_tick fades.
		game.display.videoBase("red_map_BG");

		game.display.baseImage("skillshot_BG", "skillshot_BG",
			640, 360, -1, 0, 0, ushort.MaxValue, 0, 0, false, false, 100);

		//needle
		game.display.baseImage("skillshot_needle", "skillshot_needle",
			408, 261, -2, needle, 0, ushort.MaxValue, 0, 0, false, false, 100);

		//glass
		game.display.baseImage("skillshot_glass", "skillshot_glass",
			0, -15, -3, 0, 0, ushort.MaxValue, 0, 0, false, false, 100);

		//arrows
		game.display.baseTextChunky("letta_B", game.TCMoffwhite, game.TCMblack, -7, 3, 6,
			"B", 854, 468, 0, "TCM_1", "center", 0f);

		//arrow colors
		skillShotArrow = game.display.baseImage("skillshot_arrow_color", "skillShotArrow",
			818, 469, -6, 0, 0, ushort.MaxValue, 0, 0, false, false, 100);

		//arrow black
		game.display.baseImage("skillShotArrowBlack", "skillShotArrowBlack_",
			818, 469, -5, 0, 0, ushort.MaxValue, 0, 0, false, false, 100);

		//skillshot value
		game.display.baseTextChunky("value_SS", game.TCMoffwhite, game.TCMblack, -5, 3, 8,
			game.convertScore(skillShotCurrentValue), 917, 462, 0, "TCM_1", "left");

		game.display.baseTextChunky("skillshot", game.TCMoffwhite, game.TCMblack, -10, 0f, 10,
									"SKILL SHOT", 1010, 72, 0, "TCM_1", "center");

		game.display.addAnimatedText(new textAnimate(game, "skillshot", "chunky",
			1000, 72, 5, 5, "shake", "single"), "base");

		game.display.baseTextChunky("launch_do1", game.TCMoffwhite, game.TCMblack, -10, 0f, 8,
									"HOLD LAUNCH", 1027, 247, 0, "TCM_1", "center");

		game.display.baseTextChunky("launch_do2", game.TCMoffwhite, game.TCMblack, -10, 0f, 8,
			"LOCKS VALUE", 1027, 332, 0, "TCM_1", "center");

		game.display.baseTextChunky("launch_do-Y", game.TCMoffwhite, game.TCMblack, -10, 0f, 6,
			"HOLD LEFT FOR", 250, 70, 0, "TCM_1", "center");

		game.display.baseTextChunky("launch_do-Z", game.TCMoffwhite, game.TCMblack, -10, 0f, 6,
			"SUPER SKILLSHOT", 250, 130, 0, "TCM_1", "center");

		game.basegamemode.draw_base_scores();
	}

	/// <summary>
	/// Extra mux hits above the bonus ball target add seconds: a 30 second base with 5 hits, a
	/// target of 3 and 10 seconds each gives 50.
	/// </summary>
	public void setupBonusBallTime() {
		bonusBallSecondsStart = (int)game.gameplay_settings.bonusBallSeconds.value;

		int bonusMux = game.logicMode.player.hurryUpMuxCount -
			game.logicMode.player.hurryUpMuxTargetForBonusBall;

		int secondsPerMux = (int)game.gameplay_settings.bonusBallSecondsPerExtraMux.value;

		if (bonusMux > 0) {
			bonusBallSecondsStart += (bonusMux * secondsPerMux);
		}
	}

	/// <summary>
	/// Shows bonusBallSecondsStart, so setupBonusBallTime must run first; it also relights the
	/// letters and raises the drop target after one second.
	/// </summary>
	public void update_display_bonus_launch() {
		game.display.videoBase("bonus_launch_BG");
		resetBBQ(1, true);

		string playerBonusBallText;

		playerBonusBallText = "PLAYER " + game.getCurrentPlayer() + " BONUS BALL";
		playerBonusBallText = game.letterVerticalOffset(playerBonusBallText, 0.025f);

		game.display.baseTextChunky("bonus_ball", game.TCMoffwhite, game.TCMblack, -10, 0f, 12,
									playerBonusBallText, 640, 80, 0, "TCM_1", "center");

		game.display.baseTextChunky("bonus_seconds", game.TCMoffwhite, game.TCMblack, -10, 0f, 25,
									bonusBallSecondsStart.ToString(), 640, 360, 0, "TCM_1", "center");

		game.display.baseTextChunky("bonus_seconds_text", game.TCMoffwhite, game.TCMblack, -10, 0f, 6,
									"SECONDS", 640, 506, 0, "TCM_1", "center");

		game.display.baseTextChunky("launch_do1", game.TCMoffwhite, game.TCMblack, -10, 0f, 7,
									"LAUNCH\nTO START\nTIMER", 1099, 429, 5, "TCM_1", "center", -35);

		game.basegamemode.draw_base_scores();
	}
}
