/*
 * Configures, arms and disarms the four flippers (left, right, upper left, upper right) on
 * whichever IO board pinAPI reports by name. The constructor resolves the four end-of-stroke
 * switch numbers and leaves the flippers off and the 48V coils disabled. A starting ball enables
 * the flippers and an ending ball disables them. For "pinotaur" the full flipper setup is sent
 * once at game start and enabling only flips a flag. For "warden" the whole setup is resent on
 * every enable, and any other board name gets no flipper setup or enable here.
 */
using System;
using UnityEngine;
using System.IO.Ports;
using System.Linq.Expressions;
using System.Net.NetworkInformation;


public class flipperMode:Mode
{
	private pinballController game;

	/// <summary>
	/// Switch numbers are resolved once here and used only by the Pinotaur setup; the Warden setup
	/// looks the same names up again through SwitchConfig.
	/// </summary>
	public byte left_eos_num;
	public byte right_eos_num;
	public byte upper_left_eos_num;
	public byte upper_right_eos_num;
	public Boolean rightIn;
	public Boolean leftIn;
	public Boolean oktoskip = true;
	
	public flipperMode(pinballController game):base(game, priority:9999, name:"flippermode", modeType:"system"){		
		this.game = game;

		left_eos_num = this.game.getSwitchNumber("left_eos");

		right_eos_num = this.game.getSwitchNumber("right_eos");

		upper_left_eos_num = this.game.getSwitchNumber("upper_left_eos");

		upper_right_eos_num = this.game.getSwitchNumber("upper_right_eos");

		// Flippers stay dead from construction until a ball starts.
		disable_flippers();

		pinAPI.disable_48Vcoil();
	}

	
	//EVENTS
	//**************************************************
	public Boolean evt_ball_starting(){
		enable_flippers();
		return true;
	}



	public Boolean evt_ball_ending(){
		disable_flippers();
		return true;
	}

	public bool evt_game_started(){
		string systemname = pinAPI.getIOSystemName();

		// Only Pinotaur is configured at game start; the Warden board is configured inside
		// enable_flippers instead.
		switch (systemname)
		{
			case "pinotaur":
				create_flippers_pinotaur();
				break;
		}
		
		return true;
	}
	//**************************************************


	public void enable_flippers(){
		string systemname = pinAPI.getIOSystemName();

		switch (systemname)
		{
			case "pinotaur":
				// Relies on create_flippers_pinotaur having sent the button, EOS and coil settings
				// in evt_game_started.
				Pinotar.flipper_enable(1);
				break;
			case "warden":
				// The Warden path has no separate enable call, so rebuilding the configuration is
				// what turns the flippers on.
				create_flippers_warden();
				break;
			default:

				break;
		}
	}

	public void disable_flippers()
	{
		// Besides the board-level disable, the hold on each of the four low coils is released one
		// by one.
		pinAPI.disable_flippers();

		coilControl.coils["upperflipper_left_low"].disableCoilHold();
		coilControl.coils["upperflipper_right_low"].disableCoilHold();
		coilControl.coils["leftflipperlow"].disableCoilHold();
		coilControl.coils["rightflipperlow"].disableCoilHold();
		
	}

	/// <summary>
	/// Each flipper gets the same steps in order: flipper type on its high coil, its button bound
	/// to that coil, its EOS switch bound to it, pulse times, then hold PWM. The main flippers use
	/// type 32 and the upper ones use type 64.
	/// </summary>
	public void create_flippers_pinotaur(){
		//***************
		//Set the flipper type
		//***************

		//leftFlipper
		Pinotar.setCoilFlipperType(coilControl.getNumber("leftflipperhigh"), (byte)32);

		//***************
		//Associate the flipper with the buttons
		//***************
		Pinotar.attachFlipperButton(game.getSwitchNumber("leftFlipper"), coilControl.getNumber("leftflipperhigh"), (UInt32)255, (UInt32)255, (UInt32)255);

		//***************
		//Setup the EOS switches
		//***************
		Pinotar.setUpEOSswitch(left_eos_num, coilControl.getNumber("leftflipperhigh"), 1);
	
		// The high-coil pulse comes from the tunable power setting, while the low coil is fixed at
		// 30.
		Pinotar.set_coil_pulse_time(coilControl.getNumber("leftflipperhigh"), (byte)coilControl.leftFlipperPower);
		Pinotar.set_coil_pulse_time(coilControl.getNumber("leftflipperlow"), (byte)30);

		// On the main flippers hold PWM is set on both coils, 2/14 on the high coil and 7/14 on
		// the low.
		Pinotar.set_coil_hold_pwm(coilControl.getNumber("leftflipperhigh"), 2, 14);
		Pinotar.set_coil_hold_pwm(coilControl.getNumber("leftflipperlow"), 7, 14);


		//rightFlipper
		Pinotar.setCoilFlipperType(coilControl.getNumber("rightflipperhigh"), (byte)32);

		//***************
		//Associate the flipper with the buttons
		//***************
		Pinotar.attachFlipperButton(game.getSwitchNumber("rightFlipper"), coilControl.getNumber("rightflipperhigh"), (UInt32)255, (UInt32)255, (UInt32)255);

		//***************
		//Setup the EOS switches
		//***************
		Pinotar.setUpEOSswitch(right_eos_num, coilControl.getNumber("rightflipperhigh"), 1);

		Pinotar.set_coil_pulse_time(coilControl.getNumber("rightflipperhigh"), (byte)coilControl.rightFlipperPower);
		Pinotar.set_coil_pulse_time(coilControl.getNumber("rightflipperlow"), (byte)30);

		Pinotar.set_coil_hold_pwm(coilControl.getNumber("rightflipperhigh"), 2, 14);
		Pinotar.set_coil_hold_pwm(coilControl.getNumber("rightflipperlow"), 7, 14);


		//upperLeftFlipper
		Pinotar.setCoilFlipperType(coilControl.getNumber("upperflipper_left"), (byte)64);

		//***************
		//Associate the flipper with the buttons
		//***************
		Pinotar.attachFlipperButton(game.getSwitchNumber("leftUpperFlipper"), coilControl.getNumber("upperflipper_left"), (UInt32)255, (UInt32)255, (UInt32)255);

		//***************
		//Setup the EOS switches
		//***************
		Pinotar.setUpEOSswitch(upper_left_eos_num, coilControl.getNumber("upperflipper_left"), 1);

		Pinotar.set_coil_pulse_time(coilControl.getNumber("upperflipper_left"), (byte)coilControl.upperLeftFlipperPower);
		Pinotar.set_coil_pulse_time(coilControl.getNumber("upperflipper_left_low"), (byte)30);

		// The upper flippers set hold PWM only on the low coil, at 5/10.
		Pinotar.set_coil_hold_pwm(coilControl.getNumber("upperflipper_left_low"), 5, 10);

		//upperRightFlipper
		Pinotar.setCoilFlipperType(coilControl.getNumber("upperflipper_right"), (byte)64);

		//***************
		//Associate the flipper with the buttons
		//***************
		Pinotar.attachFlipperButton(game.getSwitchNumber("rightUpperFlipper"), coilControl.getNumber("upperflipper_right"),(UInt32)255, (UInt32)255, (UInt32)255);

		//***************
		//Setup the EOS switches
		//***************
		Pinotar.setUpEOSswitch(upper_right_eos_num, coilControl.getNumber("upperflipper_right"), 1);

		Pinotar.set_coil_pulse_time(coilControl.getNumber("upperflipper_right"), (byte)coilControl.upperRightFlipperPower);
		Pinotar.set_coil_pulse_time(coilControl.getNumber("upperflipper_right_low"), (byte)30);

		Pinotar.set_coil_hold_pwm(coilControl.getNumber("upperflipper_right_low"), 5, 10);
	}

	/// <summary>
	/// The hold time goes out first as a raw three-byte message. Each flipper is then bound to its
	/// button, high coil, low coil and EOS switch, and its two coils are configured. The array
	/// initializer requires game.flipperHighMaxTimeMS to fit in a byte, so it is limited to 0–255.
	/// </summary>
	public void create_flippers_warden()
	{
		//set the hold time
		Warden.warden_send(new byte[] { 62, 190, game.flipperHighMaxTimeMS });

		//left flipper
		Warden.configure_flipper(
			SwitchConfig.getSwitchNumber("leftFlipper"),
			coilControl.getNumber("leftflipperhigh"),
			coilControl.getNumber("leftflipperlow"),
			SwitchConfig.getSwitchNumber("left_eos"));

		// The high coil takes the tunable power in its third argument; the low coil uses 255 in
		// its third and fifth.
		Warden.configure_coil(coilControl.getNumber("leftflipperhigh"), 0, (byte)coilControl.leftFlipperPower, 0, 0);
		Warden.configure_coil(coilControl.getNumber("leftflipperlow"), 0, 255, 0, 255);

		//right flipper
		Warden.configure_flipper(
			SwitchConfig.getSwitchNumber("rightFlipper"), 
			coilControl.getNumber("rightflipperhigh"), 
			coilControl.getNumber("rightflipperlow"), 
			SwitchConfig.getSwitchNumber("right_eos"));

		Warden.configure_coil(coilControl.getNumber("rightflipperhigh"), 0, (byte)coilControl.rightFlipperPower, 0, 0);
		Warden.configure_coil(coilControl.getNumber("rightflipperlow"), 0, 255, 0, 255);

		//upper left
		Warden.configure_flipper(
			SwitchConfig.getSwitchNumber("leftUpperFlipper"),
			coilControl.getNumber("upperflipper_left"),
			coilControl.getNumber("upperflipper_left_low"),
			SwitchConfig.getSwitchNumber("upper_left_eos"));

		Warden.configure_coil(coilControl.getNumber("upperflipper_left"), 0, (byte)coilControl.upperLeftFlipperPower, 0, 0);
		Warden.configure_coil(coilControl.getNumber("upperflipper_left_low"), 0, 255, 0, 255);

		//upper right
		Warden.configure_flipper(
			SwitchConfig.getSwitchNumber("rightUpperFlipper"),
			coilControl.getNumber("upperflipper_right"),
			coilControl.getNumber("upperflipper_right_low"),
			SwitchConfig.getSwitchNumber("upper_right_eos"));

		Warden.configure_coil(coilControl.getNumber("upperflipper_right"), 0, (byte)coilControl.upperRightFlipperPower, 0, 0);
		Warden.configure_coil(coilControl.getNumber("upperflipper_right_low"), 0, 255, 0, 255);


	}
}
