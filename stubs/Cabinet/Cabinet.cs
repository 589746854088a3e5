// Stand-in for the cabinet hardware (not the game's code): the Warden controller board at
// /dev/WARDEN and the RGB light kit at /dev/jalteren, each a pseudo-terminal. The board side
// answers what src/Warden.cs asks (version, switch reads, coil configuration) and prints every
// other command it gets; the light-kit side prints each frame. Standard input drives the switches:
// close N, open N, hit N, wait S, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace Cabinet
{
    internal static class Program
    {
        static Pty warden, lightKit;
        static readonly object outLock = new object();

        // Board state. An input starts at rest (open) under the inversion the game first gives it;
        // a later change of inversion flips what a read reports, as a board inverting a steady level.
        static readonly int[] level = new int[96];
        static readonly int[] inverted = new int[96];
        static readonly byte[][] coilConfig = new byte[256][];

        static int Main()
        {
            for (int i = 0; i < 96; i++)
                level[i] = -1;
            for (int i = 0; i < 256; i++)
                coilConfig[i] = new byte[4];
            try
            {
                warden = new Pty("/dev/WARDEN");
                lightKit = new Pty("/dev/jalteren");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cabinet: " + e.Message);
                Cleanup();
                return 1;
            }
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Cleanup();
            foreach (PosixSignal sig in new[] { PosixSignal.SIGINT, PosixSignal.SIGTERM, PosixSignal.SIGHUP })
                PosixSignalRegistration.Create(sig, ctx => Cleanup());

            new Thread(WardenThread) { IsBackground = true }.Start();
            new Thread(LightKitThread) { IsBackground = true }.Start();
            Print(warden.Link + " -> " + warden.SlavePath + ", " + lightKit.Link + " -> " + lightKit.SlavePath);
            Print("READY");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Command(line.Trim()))
                    return 0;
            }
            // End of input keeps the devices up until quit by a signal, so the stand-in can run in
            // the background with nothing to read.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Cleanup()
        {
            warden?.RemoveLink();
            lightKit?.RemoveLink();
        }

        static void Print(string text)
        {
            lock (outLock)
                Console.WriteLine(text);
        }

        // --- standard input ---

        /// <summary>Runs one input line; false on quit.</summary>
        static bool Command(string line)
        {
            string[] word = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0 || word[0].StartsWith("#"))
                return true;
            int n;
            switch (word[0])
            {
                case "quit":
                    return false;
                case "wait":
                    double seconds;
                    if (word.Length == 2 && double.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0)
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    else
                        Print("ERROR wait needs seconds: " + line);
                    return true;
                case "close":
                case "open":
                case "hit":
                    if (word.Length != 2 || !int.TryParse(word[1], out n) || n < 0 || n > 95)
                    {
                        Print("ERROR switch number 0-95 needed: " + line);
                        return true;
                    }
                    if (word[0] == "open")
                        SetSwitch(n, false);
                    else
                        SetSwitch(n, true);
                    if (word[0] == "hit")
                    {
                        Thread.Sleep(100);
                        SetSwitch(n, false);
                    }
                    return true;
                default:
                    Print("ERROR unknown command: " + line);
                    return true;
            }
        }

        /// <summary>Sends 3C 01 n (closed) or 3C 00 n (opened) and keeps the state for later reads.</summary>
        static void SetSwitch(int n, bool closed)
        {
            lock (level)
                level[n] = (closed ? 1 : 0) ^ inverted[n];
            warden.Write(0x3C, (byte)(closed ? 0x01 : 0x00), (byte)n);
            Print("SWITCH " + n + (closed ? " closed" : " opened"));
        }

        // --- board side ---

        delegate string Decode(byte[] p);

        sealed class Op
        {
            public string Name;
            public int Length;
            public Decode Args;
            public Op(string name, int length, Decode args) { Name = name; Length = length; Args = args; }
        }

        static string Rgb(byte packed) // RRGGGBBB as Warden.cs packs a colour
        {
            return (packed & 0xC0) + "," + ((packed & 0x38) << 2) + "," + ((packed & 0x07) << 5);
        }

        static string Hex(byte b) { return "0x" + b.ToString("X2"); }

        const string OV = " overlay";

        // Each opcode src/Warden.cs sends, named as its send function, with its payload length.
        static readonly Dictionary<byte, Op> ops = new Dictionary<byte, Op>
        {
            { 0x83, new Op("set_pwm", 2, p => "coil=" + p[0] + " pwm=" + p[1]) },
            { 0x84, new Op("pulse_for_ms", 2, p => "coil=" + p[0] + " ms=" + p[1]) },
            { 0x85, new Op("pulse", 1, p => "coil=" + p[0]) },
            { 0x89, new Op("enable_pwm", 0, p => "") },
            { 0x8A, new Op("disable_pwm", 0, p => "") },
            { 0x8B, new Op("enable_48V", 0, p => "") },
            { 0x8C, new Op("disable_48V", 0, p => "") },
            { 0x8E, new Op("disable_flippers", 0, p => "") },
            { 0x8F, new Op("configure_coil", 5, p => "coil=" + p[0] + " pulse_ms=" + p[1] + " pulse_pwm=" + p[2] + " hold_ms=" + p[3] + " hold_pwm=" + p[4]) },
            { 0x90, new Op("configure_flipper", 4, p => "button=" + p[0] + " high_coil=" + p[1] + " low_coil=" + p[2] + " eos=" + p[3]) },
            { 0x92, new Op("add_autoaction", 3, p => "switch=" + p[0] + " coil=" + p[1] + " delay=" + p[2]) },
            { 0x93, new Op("clear_autoactions", 0, p => "") },
            { 0x95, new Op("pulse_for_ms_pwm", 3, p => "coil=" + p[0] + " ms=" + p[1] + " pwm=" + p[2]) },
            { 0x96, new Op("get_firmware_info", 0, p => "") },
            { 0x97, new Op("get_hardware_info", 0, p => "") },
            { 0x98, new Op("get_switch_state", 1, p => "switch=" + p[0]) },
            { 0x99, new Op("set_servo_degrees", 2, p => "servo=" + p[0] + " angle=" + p[1]) },
            { 0x9A, new Op("set_led_chain_length", 2, p => "bank=" + p[0] + " leds=" + p[1]) },
            { 0x9B, new Op("set_all_leds", 1, p => "rgb=" + Rgb(p[0])) },
            { 0xAE, new Op("set_all_leds", 1, p => "rgb=" + Rgb(p[0]) + OV) },
            { 0xA0, new Op("palette_blink_led", 3, p => "led=" + p[0] + " value=" + Hex(p[1]) + " speed=" + p[2]) },
            { 0xB1, new Op("palette_blink_led", 3, p => "led=" + p[0] + " value=" + Hex(p[1]) + " speed=" + p[2] + OV) },
            { 0xA1, new Op("invert_switch", 2, p => "switch=" + p[0] + " inverted=" + p[1]) },
            { 0xA3, new Op("chirp_led", 2, p => "led=" + p[0] + " rgb=" + Rgb(p[1])) },
            { 0xB3, new Op("chirp_led", 2, p => "led=" + p[0] + " rgb=" + Rgb(p[1]) + OV) },
            { 0xA4, new Op("palette_chirp_led", 2, p => "led=" + p[0] + " value=" + Hex(p[1])) },
            { 0xB2, new Op("palette_chirp_led", 2, p => "led=" + p[0] + " value=" + Hex(p[1]) + OV) },
            { 0xA5, new Op("set_switch_debounce", 2, p => "switch=" + p[0] + " ms=" + p[1]) },
            { 0xA6, new Op("pulse_for_ms", 3, p => "coil=" + p[0] + " ms=" + (p[1] << 8 | p[2])) },
            { 0xA8, new Op("get_coil_config", 1, p => "coil=" + p[0]) },
            { 0xAA, new Op("rainbow_led", 1, p => "led=" + p[0]) },
            { 0xAC, new Op("rainbow_led", 1, p => "led=" + p[0] + OV) },
            { 0xB6, new Op("breathe_led_full_color", 4, p => "led=" + p[0] + " r=" + p[1] + " g=" + p[2] + " b=" + p[3] + OV) },
            { 0xB7, new Op("breathe_led_full_color", 4, p => "led=" + p[0] + " r=" + p[1] + " g=" + p[2] + " b=" + p[3]) },
            { 0xB8, new Op("crossfade_led", 3, p => "led=" + p[0] + " rgb_a=" + Rgb(p[1]) + " rgb_b=" + Rgb(p[2])) },
            { 0xB9, new Op("crossfade_led", 3, p => "led=" + p[0] + " rgb_a=" + Rgb(p[1]) + " rgb_b=" + Rgb(p[2]) + OV) },
            { 0xBA, new Op("pulse_and_hold", 1, p => "coil=" + p[0]) },
            { 0xBB, new Op("pulse_and_hold_indef", 1, p => "coil=" + p[0]) },
            { 0xBC, new Op("set_cabinet_lights", 1, p => "start=" + ((p[0] & 1) == 0 ? "on" : "off") + " launch=" + ((p[0] & 2) == 0 ? "on" : "off")) },
            { 0xBD, new Op("set_switch_output", 2, p => "switch=" + p[0] + " high_low=" + p[1]) },
            // Sent by flipperMode.create_flippers_warden ("set the hold time"), not by Warden.cs.
            { 0xBE, new Op("create_flippers_warden", 1, p => "high_max_ms=" + p[0]) },
            // One opcode for two send functions: the coil or servo number tells them apart.
            { 0xBF, new Op("pulse_and_hold_extended/set_servo_degrees_360", 3, p => "which=" + p[0] + " value=" + (p[1] << 8 | p[2])) },
            { 0xC2, new Op("blink_led", 4, p => "led=" + p[0] + " count=" + p[1] + " rgb=" + Rgb(p[2]) + " speed=" + p[3]) },
            { 0xC3, new Op("blink_led", 4, p => "led=" + p[0] + " count=" + p[1] + " rgb=" + Rgb(p[2]) + " speed=" + p[3] + OV) },
            { 0xC4, new Op("breathe_led", 3, p => "led=" + p[0] + " count=" + p[1] + " rgb=" + Rgb(p[2])) },
            { 0xC5, new Op("breathe_led", 3, p => "led=" + p[0] + " count=" + p[1] + " rgb=" + Rgb(p[2]) + OV) },
            { 0xC6, new Op("led_color_send", 5, p => "led=" + p[0] + " count=" + p[1] + " r=" + p[2] + " g=" + p[3] + " b=" + p[4]) },
            { 0xC7, new Op("led_color_send", 5, p => "led=" + p[0] + " count=" + p[1] + " r=" + p[2] + " g=" + p[3] + " b=" + p[4] + OV) },
        };

        /// <summary>Parses 3E opcode payload frames; an unknown opcode is printed and skipped up to the next 3E.</summary>
        static void WardenThread()
        {
            byte[] buf = new byte[256];
            Op op = null;
            int opcode = -2;
            List<byte> payload = new List<byte>();
            while (true)
            {
                int count = warden.Read(buf);
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                for (int i = 0; i < count; i++)
                {
                    byte b = buf[i];
                    if (opcode == -2) // waiting for the start byte
                    {
                        if (b == 0x3E)
                            opcode = -1;
                    }
                    else if (opcode == -1)
                    {
                        if (ops.TryGetValue(b, out op))
                        {
                            opcode = b;
                            payload.Clear();
                        }
                        else
                        {
                            Print("WARDEN UNKNOWN opcode=" + Hex(b));
                            opcode = -2;
                            continue;
                        }
                    }
                    else
                        payload.Add(b);

                    if (opcode >= 0 && payload.Count == op.Length)
                    {
                        Handle((byte)opcode, op, payload.ToArray());
                        opcode = -2;
                    }
                }
            }
        }

        static void Handle(byte opcode, Op op, byte[] p)
        {
            string line = ("WARDEN " + op.Name + " " + op.Args(p)).TrimEnd();
            // Only opcodes 0x97, 0x98, 0xA1, 0x8F and 0xA8 answer or keep state here. Every other
            // frame is only printed, coil pulses and add_autoaction included. So no coil fires,
            // and closing a sling switch with close or hit kicks nothing. slingMode never pulses
            // the sling coils itself; it leaves that to the board's autoaction.
            switch (opcode)
            {
                case 0x97:
                    warden.Write(0x3C, 0x97, (byte)'W', (byte)'A', (byte)'R', (byte)'D', (byte)'E', (byte)'N', 0x00);
                    line += " -> WARDEN";
                    break;
                case 0x98:
                    if (p[0] > 95)
                    {
                        line += " -> no such switch";
                        break;
                    }
                    int state;
                    lock (level)
                        state = (level[p[0]] < 0 ? 0 : level[p[0]]) ^ inverted[p[0]];
                    warden.Write(0x3C, 0x98, p[0], (byte)state);
                    line += " -> " + state;
                    break;
                case 0xA1:
                    if (p[0] > 95)
                        break;
                    lock (level)
                    {
                        int inv = p[1] != 0 ? 1 : 0;
                        if (level[p[0]] < 0)
                            level[p[0]] = inv;
                        inverted[p[0]] = inv;
                    }
                    break;
                case 0x8F:
                    lock (coilConfig)
                        Array.Copy(p, 1, coilConfig[p[0]], 0, 4);
                    break;
                case 0xA8:
                    byte[] c;
                    lock (coilConfig)
                        c = (byte[])coilConfig[p[0]].Clone();
                    warden.Write(0x3C, 0xA8, p[0], c[0], c[1], c[2], c[3]);
                    line += " -> pulse_ms=" + c[0] + " pulse_pwm=" + c[1] + " hold_ms=" + c[2] + " hold_pwm=" + c[3];
                    break;
            }
            Print(line);
        }

        // --- light-kit side ---

        /// <summary>Prints each AA 55 frame (five payload bytes and a checksum, as rgbMode.rgb_send builds them).</summary>
        static void LightKitThread()
        {
            byte[] buf = new byte[256];
            List<byte> frame = new List<byte>();
            while (true)
            {
                int count = lightKit.Read(buf);
                if (count <= 0)
                {
                    Thread.Sleep(10);
                    continue;
                }
                for (int i = 0; i < count; i++)
                {
                    byte b = buf[i];
                    if ((frame.Count == 0 && b != 0xAA) || (frame.Count == 1 && b != 0x55))
                    {
                        frame.Clear();
                        if (b == 0xAA)
                            frame.Add(b);
                        continue;
                    }
                    frame.Add(b);
                    if (frame.Count < 8)
                        continue;
                    int sum = 0xFF;
                    for (int k = 2; k < 7; k++)
                        sum += frame[k];
                    Print("JALTEREN " + BitConverter.ToString(frame.ToArray()).Replace('-', ' ')
                        + ((sum & 0xFF) == frame[7] ? " ok" : " bad-checksum"));
                    frame.Clear();
                }
            }
        }
    }
}
