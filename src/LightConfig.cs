using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cabinet's LED wiring. The chain runs 0-75 inserts, 76-93 combo meter, 94-97 the rest of the
/// attract chase, 102-105 deadbars and 106/107 apron (LampBoardPositions). Lamps the code addresses
/// by number keep their numbers (windmill 24-27 and 34-38, scoop 6-8, skill shot 55); every lamp it
/// addresses by name has its own insert in the table below.
/// </summary>
public static class LightConfig
{
    /// <summary>
    /// Lines per lamp-show file, one per insert.
    /// </summary>
    public const int inserts_in_RGB_lampshow = 76;

    /// <summary>
    /// The cabinet's wiring: insert name to LED number.
    /// </summary>
    public static Dictionary<string, byte> lights = new Dictionary<string, byte>
    {
        { "back_left_eyeball", 0 },
        { "back_right_eyeball", 1 },
        { "charSelect", 2 },
        { "door_arrow", 3 },
        { "door_kill_square", 4 },
        { "door_mode_square", 5 },
        { "extra_ball", 9 },
        { "franklin_wizard", 10 },
        { "gas_1", 11 },
        { "gas_2", 12 },
        { "gas_3", 13 },
        { "gas_4", 14 },
        { "gas_5", 15 },
        { "gas_station", 16 },
        { "grandpa", 17 },
        { "grind_lamp", 18 },
        { "hitchhiker", 19 },
        { "hook_lock", 20 },
        { "hook_lock_1", 21 },
        { "hook_lock_2", 22 },
        { "hook_lock_3", 23 },
        { "jerry_wizard", 28 },
        { "kirk_wizard", 29 },
        { "launch_arrow", 30 },
        { "left_flipper_sneak", 31 },
        { "left_inlane", 32 },
        { "left_outlane", 33 },
        { "windmill_0", 34 },       // first step of the windmill dial (comboMode.windDial[0])
        { "mystery_scoop", 39 },
        { "pam_wizard", 40 },
        { "pass_thru", 41 },
        { "right_flipper_sneak", 42 },
        { "right_inlane", 43 },
        { "right_orbit_grave", 44 },
        { "right_outlane", 45 },
        { "right_ramp_2_leatherface", 46 },
        { "right_rear_VUK", 47 },
        { "right_target_1", 48 },
        { "right_target_2", 49 },
        { "right_target_3", 50 },
        { "right_woods_chase", 51 },
        { "sally_wizard", 52 },
        { "save_light", 53 },
        { "shop_light", 54 },
        { "super_spinner", 56 },
        { "the_cook", 57 },
        { "the_family", 58 },
        { "x_loop_arrow", 59 },
        // the cook's fire along the loops (cookMode.loopLights)
        { "loop_1", 60 }, { "loop_2", 61 }, { "loop_3", 62 }, { "loop_4", 63 }, { "loop_5", 64 }, { "loop_6", 65 },
        { "loop_7", 66 }, { "loop_8", 67 }, { "loop_9", 68 }, { "loop_10", 69 }, { "loop_11", 70 }, { "loop_12", 71 },
    };

    /// <summary>
    /// An unknown name is logged and reported as not found, so no LED is written.
    /// </summary>
    public static bool findLight(string name, out byte which)
    {
        if (lights.TryGetValue(name, out which))
            return true;
        Debug.LogError("LightConfig: no light named " + name);
        return false;
    }

    /// <summary>
    /// Visible label of an LED for the light test: the insert's name, else the part of the chain.
    /// </summary>
    public static string getLightLabel(byte n)
    {
        foreach (KeyValuePair<string, byte> light in lights)
        {
            if (light.Value == n)
                return light.Key.ToUpper().Replace('_', ' ');
        }
        if (n < inserts_in_RGB_lampshow)
            return "INSERT";
        if (n < 94)
            return "COMBO METER";
        if (n < 98)
            return "CHASE";
        if (n >= 102 && n < 106)
            return "DEADBAR";
        if (n == (byte)LampBoardPositions.Apron_Block_Red || n == (byte)LampBoardPositions.Apron_Block_Blue)
            return "APRON";
        return "LED";
    }
}
