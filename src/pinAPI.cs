using UnityEngine;

/// <summary>
/// Static front end that the modes use for lamps, GI, servos, coil power, flippers and switch
/// counters. Each call is handed to the Warden command that does the same job; the name overloads
/// look the LED up in LightConfig, the cabinet's lamp table.
/// </summary>
public static class pinAPI
{
    public static pinballController game;

    /// <summary>
    /// Cleared by modes that draw the inserts themselves (grandpa, dinner, kirk), so LightShow.play
    /// starts no lamp show meanwhile.
    /// </summary>
    public static bool lightShowEnable = true;

    /// <summary>
    /// While set, every write to an insert (LED 0 to 75) goes to the other layer: the mode's base
    /// layer drawing lands on the overlay, above the arrows, and the arrows' overlay writes land
    /// underneath it.
    /// </summary>
    public static bool swapInsertLayers = false;

    /// <summary>
    /// 10 means the cabinet has no lamp-show capable LED hardware.
    /// </summary>
    public static int RGBsystem = 0;

    /// <summary>
    /// Windows port of the RGB light kit; on Linux rgbMode opens /dev/jalteren.
    /// </summary>
    public static string RGBsystemCOM = "COM5";

    /// <summary>
    /// Row of coilControl.coilMapping (the coil wiring); coilControl reads it in its static
    /// constructor, so it must be set before coilControl is first used.
    /// </summary>
    public static int systemWhichArray = 0;

    // Boot counters: the audio loaders add the files they will load, then one per folder done.
    public static int audioFilesToLoad = 0;
    public static int audioLoadProgress = 0;

    public static string getIOSystemName()
    {
        return "warden";
    }

    /// <summary>
    /// Base/overlay flag for a write starting at LED which, after the insert layer swap.
    /// </summary>
    static bool layer(byte which, bool is_overlay)
    {
        if (swapInsertLayers && which < LightConfig.inserts_in_RGB_lampshow)
            return !is_overlay;
        return is_overlay;
    }

    //
    // Lamps. howMany is the number of consecutive LEDs from which; the last flag picks the
    // overlay layer (true) or the base layer (false).
    //
    public static void led_color_send(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        Warden.led_color_send(which, r, g, b, howMany, layer(which, is_overlay));
    }

    public static void led_color(byte which, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        led_color_send(which, r, g, b, howMany, is_overlay);
    }

    public static void led_color(string name, byte r, byte g, byte b, byte howMany = 1, bool is_overlay = false)
    {
        if (LightConfig.findLight(name, out byte which))
            led_color_send(which, r, g, b, howMany, is_overlay);
    }

    public static void led_color(byte which, Color32 c, byte howMany = 1, bool immediate = false)
    {
        led_color_send(which, c.r, c.g, c.b, howMany, immediate);
    }

    public static void led_color(string name, Color32 c, byte howMany = 1, bool immediate = false)
    {
        led_color(name, c.r, c.g, c.b, howMany, immediate);
    }

    /// <summary>
    /// Warden has no LED-off command; the nearest is its colour command with black, which the code
    /// itself uses as "all off" (comboMode).
    /// </summary>
    public static void led_disable(byte which, byte howMany = 1, bool is_overlay = false)
    {
        led_color_send(which, 0, 0, 0, howMany, is_overlay);
    }

    public static void led_disable(string name, byte howMany = 1, bool is_overlay = false)
    {
        led_color(name, 0, 0, 0, howMany, is_overlay);
    }

    public static void blinkLightSend(byte which, byte r, byte g, byte b, byte speed = Warden.medium, byte howMany = 1, bool is_overlay = false)
    {
        Warden.blink_led(which, r, g, b, speed, howMany, layer(which, is_overlay));
    }

    public static void blinkLight(string name, byte r, byte g, byte b, byte speed = Warden.medium, byte howMany = 1, bool is_overlay = false)
    {
        if (LightConfig.findLight(name, out byte which))
            blinkLightSend(which, r, g, b, speed, howMany, is_overlay);
    }

    public static void blinkLight(byte which, Color32 c, byte speed = Warden.medium, byte howMany = 1, bool immediate = false)
    {
        blinkLightSend(which, c.r, c.g, c.b, speed, howMany, immediate);
    }

    public static void blinkLight(string name, Color32 c, byte speed = Warden.medium, byte howMany = 1, bool immediate = false)
    {
        blinkLight(name, c.r, c.g, c.b, speed, howMany, immediate);
    }

    /// <summary>
    /// Warden's breathe command has no speed byte, so speed is not sent.
    /// </summary>
    public static void pulseLight(byte which, byte r, byte g, byte b, byte speed = Warden.medium, byte howMany = 1, bool is_overlay = false)
    {
        Warden.breathe_led(which, r, g, b, howMany, layer(which, is_overlay));
    }

    public static void pulseLight(byte which, Color32 c, byte speed = Warden.medium, byte howMany = 1, bool immediate = false)
    {
        pulseLight(which, c.r, c.g, c.b, speed, howMany, immediate);
    }

    public static void pulseLight(string name, Color32 c, byte speed = Warden.medium, bool immediate = false)
    {
        if (LightConfig.findLight(name, out byte which))
            pulseLight(which, c.r, c.g, c.b, speed, 1, immediate);
    }

    public static void set_all_leds(byte r, byte g, byte b, bool is_overlay = false)
    {
        Warden.set_all_leds(r, g, b, is_overlay);
    }

    public static void set_all_leds(Color32 c, bool immediate = false)
    {
        Warden.set_all_leds(c.r, c.g, c.b, immediate);
    }

    public static void setRGBbanks(byte bank0, byte bank1)
    {
        Warden.set_led_chain_length(bank0, bank1);
    }

    //
    // GI, power, flippers, coils, servos
    //

    /// <summary>
    /// PWM lamp channels: 24 apron, 25 GI, 31 backglass.
    /// </summary>
    public static void setGI(byte channel, byte level)
    {
        Warden.set_pwm(channel, level);
    }

    public static void enable_48Vcoil()
    {
        Warden.enable_48V();
    }

    public static void disable_48Vcoil()
    {
        Warden.disable_48V();
    }

    public static void enablePWM()
    {
        Warden.enable_pwm();
    }

    public static void disablePWM()
    {
        Warden.disable_pwm();
    }

    public static void disable_flippers()
    {
        Warden.disable_flippers();
    }

    public static void disableCoil(byte coilNum)
    {
        coilControl.getCoil(coilNum).disable();
    }

    /// <summary>
    /// Servo ids 2 freezer, 3 Leatherface, 4 hook, 5 grinder, 6 door; the board numbers its servo
    /// outputs from 40.
    /// </summary>
    public static void setServo(byte servo, int value)
    {
        Warden.set_servo_degrees((byte)(40 + servo), (byte)value);
    }

    /// <summary>
    /// Warden has no servo-off command; the nearest is its PWM command with duty 0 on the servo's
    /// output, which stops the drive pulses.
    /// </summary>
    public static void disableServo(byte servo)
    {
        Warden.set_pwm((byte)(40 + servo), 0);
    }

    //
    // Switches and lifecycle
    //
    public static void setCountStatus(bool toWhat)
    {
        Warden.setCountStatus(toWhat);
    }

    public static void resetSwitchCounters()
    {
        Warden.resetSwitchCounters();
    }

    public static (bool exists, int rising, int falling) getLastGameSwitchEdges(int sw)
    {
        return (Warden.switchExists[sw], Warden.switchRising[sw], Warden.switchFalling[sw]);
    }

    public static int getSwitchCount()
    {
        return SwitchConfig.switchNumKey.Count;
    }

    public static void disconnect()
    {
        Warden.shutdown();
    }
}
