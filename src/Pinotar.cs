using System;
using UnityEngine;

/// <summary>
/// Driver for the other IO board, "pinotaur" (see pinAPI.getIOSystemName). This cabinet is fitted
/// with Warden, so no pinotaur board is connected: each flipper rule flipperMode gives is logged as
/// the board would be told it.
/// </summary>
public static class Pinotar
{
    /// <summary>
    /// Pure colour conversion from three channel values; no board traffic.
    /// </summary>
    public static Color32 colorConvert(byte r, byte g, byte b)
    {
        return new Color32(r, g, b, 255);
    }

    static void send(string rule)
    {
        Debug.Log("PINOTAUR (not fitted): " + rule);
    }

    public static void flipper_enable(int on)
    {
        send("flipper_enable " + on);
    }

    /// <summary>
    /// type 32 is a main flipper, 64 an upper flipper.
    /// </summary>
    public static void setCoilFlipperType(byte coil, byte type)
    {
        send("coil " + coil + " flipper type " + type);
    }

    public static void attachFlipperButton(byte sw, byte coil, UInt32 mask0, UInt32 mask1, UInt32 mask2)
    {
        send("coil " + coil + " button " + sw + " masks " + mask0 + "," + mask1 + "," + mask2);
    }

    public static void setUpEOSswitch(byte eosSwitch, byte coil, int mode)
    {
        send("coil " + coil + " EOS switch " + eosSwitch + " mode " + mode);
    }

    public static void set_coil_pulse_time(byte coil, byte ms)
    {
        send("coil " + coil + " pulse " + ms + " ms");
    }

    public static void set_coil_hold_pwm(byte coil, int on, int off)
    {
        send("coil " + coil + " hold PWM " + on + "/" + off);
    }
}
