/*
 * Drives a serial-attached RGB light controller for the cabinet's topper, speakers and buttons.
 * connectRGB opens the port and sets the connected flag. The effect methods build a few command
 * bytes and pass them to rgb_send, which wraps them in a fixed eight-byte frame with a header and
 * a checksum. getObjectIndex maps a target name to a base byte (16, 32 or 48), and several effect
 * methods OR their effect bits into it. Sends made before a successful connectRGB are logged and
 * dropped.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;

public static class rgbMode
{
    public enum flashPriority { low, medium, high } // flash speeds for setFlash (0-3)

    public static pinballController game;

    public static SerialPort lightKit;
    public static bool serialOpen;
    public static string portname;

    public const byte OPCODE_LIGHTSHOW = 16;
    public const byte OPCODE_SET_ALL = 17;

    public const byte OPCODE_SET_LED_TOPPER = 21;
    public const byte OPCODE_SET_LED_SPEAKERS = 22;
    public const byte OPCODE_SET_LED_BUTTONS = 23;
    public const byte OPCODE_SET_TOPPER_TYPE = 24;

    public const byte OPCODE_BUTTONS_ALL = 240;
    public const byte OPCODE_BUTTONS_BLINK = 0xf1;
    public const byte OPCODE_BUTTONS_PULSE = 0xf2;

    public const byte OPCODE_SPEAKERS_ALL = 0xe0;
    public const byte OPCODE_SPEAKERS_TIMER = 0xef;

    public const byte OPCODE_TOPPER_ALL = 0xd0;

    private static string lightKitPortNameWindows;

    /// <summary>
    /// Set only when connectRGB opens a port, and rgb_send refuses to write while it is false. A
    /// failed attempt leaves it unchanged.
    /// </summary>
    private static bool connected = false;

    /// <summary>
    /// Both platform branches apply the same port settings and differ only in the port name: a
    /// fixed device path on Linux, and pinAPI.RGBsystemCOM on Windows. Both buffers are emptied
    /// right after opening so that no leftover bytes are read or sent. Any exception from Open or
    /// the discards is logged and returns false.
    /// </summary>
    public static bool connectRGB()
    {
        lightKitPortNameWindows = pinAPI.RGBsystemCOM;     // refers to com port for the lightkit

        lightKit = new SerialPort();
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            try
            {
                lightKit.PortName = "/dev/jalteren";
                lightKit.ReadBufferSize = 4096;
                lightKit.WriteBufferSize = 4096;
                lightKit.BaudRate = 19200;
                lightKit.ReadTimeout = 20;
                lightKit.WriteTimeout = 20;
                lightKit.DtrEnable = false;
                lightKit.Open();
                lightKit.DiscardInBuffer();
                lightKit.DiscardOutBuffer();
                UnityEngine.Debug.Log("RGB Lightkit Linux connection on port " + lightKit.PortName + " SUCCESS");
                connected = true;
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("RGB Lightkit Linux connection on port " + lightKit.PortName + " FAIL: " + e);
                return false;
            }
        } else if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) {
            try
            {
                lightKit.PortName = lightKitPortNameWindows;
                lightKit.ReadBufferSize = 4096;
                lightKit.WriteBufferSize = 4096;
                lightKit.BaudRate = 19200;
                lightKit.ReadTimeout = 20;
                lightKit.WriteTimeout = 20;
                lightKit.DtrEnable = false;
                lightKit.Open();
                lightKit.DiscardInBuffer();
                lightKit.DiscardOutBuffer();
                UnityEngine.Debug.Log("RGB Lightkit Windows connection on port " + lightKit.PortName + " SUCCESS");
                connected = true;
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("RGB Lightkit Windows connection on port " + lightKit.PortName + " FAIL: " + e);
                return false;
            }
        }
        return false;       // can't do this outside Windows and Linux
    }

    public static void setAllCabinet(Color32 theColor)
    {
        setAll("topper", theColor);
        setAll("speakers", theColor);
        setAll("buttons", theColor);
    }

    /// <summary>
    /// setAll sends 0xFF in the pixel slot, where setPixel sends its own pixel byte. Both send the
    /// bare base byte, with its low bits zero.
    /// </summary>
    public static void setAll(string which, Color32 theColor)
    {
        byte ret = getObjectIndex(which);
		rgb_send(ret, 0xff, theColor.r, theColor.g, theColor.b);
    }

    public static void setPixel(string which, byte pixel, Color32 theColor)
    {
        byte ret = getObjectIndex(which);
        rgb_send(ret, pixel, theColor.r, theColor.g, theColor.b);
    }

    /// <summary>
    /// One fade is split across two frames. base|1 carries the step size and the start colour, and
    /// base|2 carries the repeat flag and the end colour. For speakers these are 33 and 34.
    /// </summary>
    public static void setFade(string which, byte changePerFrame, bool repeat, Color32 colorA, Color32 colorB)
    {
        byte ret = getObjectIndex(which);
        byte ret2 = ret;
		ret |= 0x01;
		ret2 |= 0x02;
		byte repeatByte;
		if (repeat) repeatByte = 0x01;
		else repeatByte = 0x00;
        rgb_send(ret, changePerFrame, colorA.r, colorA.g, colorA.b);
        rgb_send(ret2, repeatByte, colorB.r, colorB.g, colorB.b);

    }

	/// <summary>
	/// Speed and frame count share one byte. Speed is clamped to 0-3 and moved into the top two
	/// bits, and frames is clamped to 0-63 and fills the low six bits. Example: speed 2 and frames
	/// 20 give 128|20 = 148, sent under 16|3 = 19 for the topper.
	/// </summary>
	public static void setFlash(string which, byte speed, byte frames, Color32 whatColor)
	{
		if (frames > 63) frames = 63;
		byte ret = getObjectIndex(which);
		ret |= 0x03;
		if (speed > 3) speed = 3;
		speed <<= 6;
		speed |= frames;
		rgb_send(ret, speed, whatColor.r, whatColor.g, whatColor.b);
	}

    /// <summary>
    /// Uses the fixed command byte 0x2D instead of a getObjectIndex base. speakerClockKill sends
    /// 0xFF with black on the same command.
    /// </summary>
    public static void speakerClock(byte whichNumber, Color32 whatColor)
    {
        rgb_send(0x2D, whichNumber, whatColor.r, whatColor.g, whatColor.b);
    }

    public static void speakerClockKill()
    {
        rgb_send(0x2D, 0xFF, 0, 0, 0);
    }

    /// <summary>
    /// Command frames use base|0x0E with a single argument byte, so only two command bytes reach
    /// rgb_send and the frame's other slots stay zero. An unrecognised word sends argument 0x00.
    /// </summary>
    public static void sendCommand(string which, string commandWord)
    {
        byte ret = getObjectIndex(which);
        ret |= 0x0E;
        byte argument = 0x00;

        switch (commandWord)
        {
            case "pause":
                argument = 0x10;
                break;
            case "unpause":
            case "resume":
                argument = 0x11;
                break;
            case "killpaused":
                argument = 0x20;
                break;
            case "previous":
                argument = 0x21;
                break;
            case "kill":
            case "killall":
                argument = 0xff;
                break;
            default:
                break;
        }
		rgb_send(ret, argument);
	}

    /// <summary>
    /// The show byte holds the show number, clamped to 63, in its low six bits. Bit 64 means
    /// repeat, and bit 128 means hold, which applies only when repeat is false. Each colour flag
    /// picks either its fixed mask byte or zero. Example: runShow(5) sends 15, 69, 0xE0, 0x1C,
    /// 0x03.
    /// </summary>
    public static void runShow(byte whichShow, bool repeat = true, bool oneShotHold = false, bool red = true, bool green = true, bool blue = true)
    {
        if (whichShow > 63) whichShow = 63;
        if (repeat)
        {
            whichShow |= 64;
        }
        else
        {
            if (oneShotHold)
            {
                whichShow |= 128;
            }
        }
        byte red2 = 0xE0;
        byte green2 = 0x1C;
        byte blue2 = 0x03;
        if (!red) red2 = 0x00;
        if (!green) green2 = 0x00;
        if (!blue) blue2 = 0x00;
		rgb_send(15, whichShow, red2, green2, blue2);
    }

    /// <summary>
    /// Matching ignores case, and any unknown name falls back to the topper value 16. The three
    /// bases differ only in the upper nibble, which leaves the low nibble free for the effect bits
    /// that callers OR in.
    /// </summary>
    public static byte getObjectIndex(string which)
    {
        which = which.ToLower();
        switch (which)
        {
            case "t":
            case "top":
            case "topper":
                return 16;
            case "s":
            case "speaker":
            case "speakers":
                return 32;
            case "b":
            case "button":
            case "buttons":
                return 48;
            default:
                return 16;
        }
    }

    /// <summary>
    /// The frame is 0xAA, 0x55, then the command bytes from index 2 (unused slots stay zero), then
    /// a checksum at index 7. The checksum is 0xFF plus the sum of the command bytes, masked to one
    /// byte. Example: setAll("buttons", red) sends 48, 255, 255, 0, 0, so 255+48+255+255 = 813 and
    /// 813 &amp; 0xFF = 45. Seven or more command bytes run past the array, and the exception is
    /// caught and logged before anything is written.
    /// </summary>
    public static void rgb_send(params byte[] cmd)
    {
        if (!connected) { Debug.LogError("RGB lightkit: hardware not connected"); return; }
        if (cmd == null) { Debug.LogError("RGB lightkit: null command not sent"); return; }
        if (lightKit == null) { Debug.LogError("RGB lightkit: Cannot send to a null serial device"); return; }
        if (lightKit.IsOpen)
        {
            try
            {
                byte[] msg = new byte[] { 0xAA, 0x55, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                int checksum = 0xFF;
                for (int i = 0; i < cmd.Length; ++i)
                {
                    msg[i + 2] = cmd[i];
                    checksum += cmd[i];
                }
                checksum = checksum & 0xFF;
                msg[7] = (byte)checksum;
                lightKit.Write(msg, 0, msg.Length);
            }
            catch (Exception e)
            {
                Debug.LogError("RGB lightkit: Serial send error: " + e);
            }

        }
        else
        {
            Debug.LogError("RGB lightkit: Serial port not open");
        }
    }

    /// <summary>
    /// connectRGB must have run first, since lightKit is only created there.
    /// </summary>
    public static void shutdown()
    {
        lightKit.Close();
    }

    public static void updateStuffOld()
    {
    }
}
