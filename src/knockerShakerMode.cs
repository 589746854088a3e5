/*
 * Fires the knocker coil and runs the shaker motor as feedback. knockerCounts stores its settings
 * in fields that knockerKnock reads each time it runs, and knockerKnock re-arms itself through a
 * named delay until the count is used up. shakeItBaby holds the shaker for a set time and duty.
 * During the run it raises hookLockMode.shakerIgnore for the run plus half a second and
 * shakerActive for the run alone. The fixed-length helpers and chainsawChop are built from it.
 */
using System;
using UnityEngine;
using System.IO.Ports;
using System.Linq.Expressions;
using System.Net.NetworkInformation;

using UnityEngine.Events;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class knockerShakerMode : Mode
{
	public pinballController game;

	//knocker variables
	public int knockerhits;

	//shaker variables
	public Boolean shakerActive;
	

	public knockerShakerMode(pinballController game):base(game, 100, "knockerShakerMode", "system"){
		this.game = game;
	}


	Boolean flashBackglass = false;
	int customPower;
	double knockSpacing = 0.8;
	//knocker functions
	public void knockerCounts(int count = 1, int customPowerIn = -1, double knockSpacingIn = 0.8, Boolean flashBGin = false){
		// Pending delayed knocks read these fields, so a new call changes the count and spacing of
		// a sequence still in progress.
		knockerhits = count;
		customPower = customPowerIn;
		knockSpacing = knockSpacingIn;
		flashBackglass = flashBGin;
		knockerKnock();
	}

	void knockerKnock(){
		if(customPower == -1){
			coilControl.coils["knocker"].pulse();
		}
		else{
			coilControl.coils["knocker"].pulse(customPower);
		}

		if(flashBackglass){
			// Flashes last 0.05 s less than the spacing, e.g. 0.75 s at the default 0.8, so each
			// ends before the next knock.
			game.logicMode.apronFlash(knockSpacing - 0.05);
			game.logicMode.backglassFlash(knockSpacing - 0.05);
		}

		// Example for count 3: knock with hits 2 and schedule, knock with hits 1 and schedule,
		// knock with hits 0 and stop. The else branch runs only when hits is already 0 or less on
		// entry.
		if(knockerhits > 0){
			knockerhits--;
			if(knockerhits > 0){
				delaySystem.delay(
					Name: "execute_knocker",
					modeName: Name,
					Delay: knockSpacing,
					Handler: delegate () {
						knockerKnock();
				});
			}
		}else{

			//back to default time
			knockSpacing = 0.8;
			customPower = -1;
		}
	}

	//shaker functions


	public void shakeItBaby(int time_ms = 250, int duty = 25){
		// Example for 250 ms: 0.25 + 0.5 gives a 0.75 s hook-lock mask.
		double fadeTime = ((double)time_ms)/1000.0;
		fadeTime = fadeTime + 0.5;

		//hookLock config

		game.hookLockMode.shakerIgnore = true;

		delaySystem.delay(
			Name: "shakerMask",
			modeName: Name,
			Delay: fadeTime,
			Handler: delegate () {
				game.hookLockMode.shakerIgnore = false;
			});


		//shaker config
		//time_ms is the length and total amount of time that the shaker should be active
		shakerActive = true;
		delaySystem.delay(
			Name: "shakerMaskOff",
			modeName: Name,
			Delay: time_ms / 1000.0,
			Handler: delegate () {
				shakerActive = false;
			});

		// The coil is disabled first, then its hold is set to the new time and duty before the
		// pulse starts it.
		pinAPI.disableCoil(coilControl.getNumber("shaker"));
		coilControl.coils["shaker"].configureCoilHold(time_ms, (byte)duty);
		coilControl.coils["shaker"].pulse();
	}



	public void shake_1_sec(){
		shakeItBaby(1000);
	}


	public void shake_1p5_sec(){
		shakeItBaby(1500);
	}


	public void shake_2_sec()
	{
		shakeItBaby(2000);
	}


	public void shake_3_sec()
	{
		shakeItBaby(3000);
	}

	/// <summary>
	/// Runs 400 ms at duty 22. The second run, 1500 ms at duty 12, starts 0.5 s after the call,
	/// about 0.1 s after the first ends.
	/// </summary>
	public void chainsawChop(){
		//short chomp
		shakeItBaby(400, 22);

		//gap time
		delaySystem.delay(
			Name: "chainsawChop_gap",
			modeName: Name,
			Delay: .5,
			Handler: delegate () {
				//longer chomp
				shakeItBaby(1500, 12);
			});
	}
}
