using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// pinAPI, coil and the lamp shows against the cabinet stand-in: each call must reach the board as
/// the Warden command that does its job.
/// </summary>
[Collection("cabinet")]
public class HardwareTests : IClassFixture<CabinetFixture>
{
    readonly CabinetFixture cab;

    public HardwareTests(CabinetFixture fixture)
    {
        cab = fixture;
        // The quit sequence of a test that ran the whole game shuts the board down for the process.
        Warden.emergency_shutdown = false;
        // The coil table is static, so it is built only once and later tests reuse it.
        if (coilControl.coils.Count == 0)
            coilControl.createCoils();
    }

    /// <summary>The first line the board prints from now on that matches.</summary>
    string next(Func<string, bool> match)
    {
        string got = null;
        // The assignment inside the predicate captures the matching line; for any non-null line
        // the comparison is true, so it never changes the match.
        Assert.True(cab.WaitPrinted(l => match(l) && (got = l) != null), "nothing matching printed");
        return got;
    }

    void printed(params string[] lines)
    {
        // Each expected line is awaited in turn, and a line that never appears fails with its own
        // text.
        foreach (string line in lines)
            Assert.True(cab.WaitPrinted(l => l == line), "not printed: " + line);
    }

    [Fact]
    public void LampCallsByNameAndByNumberReachTheBoard()
    {
        pinAPI.led_color("save_light", new Color32(255, 0, 0, 255), 1, true);
        pinAPI.led_color(106, new Color32(0, 0, 255, 255), 1);
        pinAPI.blinkLight("door_kill_square", new Color32(255, 255, 255, 255), 4, 1, true);
        pinAPI.pulseLight("grind_lamp", new Color32(0, 255, 0, 255), 1, true);
        pinAPI.led_disable(0, 76);
        // Blink and breathe print other rgb values than the Color32 passed in, so these lines pin
        // the colour the board actually receives.
        printed("WARDEN led_color_send led=53 count=1 r=255 g=0 b=0 overlay",
            "WARDEN led_color_send led=106 count=1 r=0 g=0 b=255",
            "WARDEN blink_led led=4 count=1 rgb=192,224,224 speed=4 overlay",
            "WARDEN breathe_led led=18 count=1 rgb=0,224,0 overlay",
            "WARDEN led_color_send led=0 count=76 r=0 g=0 b=0");

        // A name the cabinet's table does not hold writes no LED.
        pinAPI.led_disable("no_such_light");
        pinAPI.led_disable("grandpa", 1, true);
        // If the unknown name had written anything, that line would come first; getting grandpa's
        // line from a match-anything wait proves it wrote nothing.
        Assert.Equal("WARDEN led_color_send led=17 count=1 r=0 g=0 b=0 overlay", next(l => true));
    }

    [Fact]
    public void InsertWritesChangeLayerWhileAModeOwnsTheInserts()
    {
        pinAPI.swapInsertLayers = true;
        // The flag is reset in finally so it cannot leak into other tests of the collection.
        try
        {
            pinAPI.led_color(75, new Color32(255, 0, 0, 255), 1, true);
            pinAPI.led_disable("grandpa", 1, false);
            pinAPI.blinkLightSend(76, 255, 0, 0, 1, 1, true);
        }
        finally
        {
            pinAPI.swapInsertLayers = false;
        }
        // With the flag set, the colour and disable calls print the opposite overlay flag, while
        // the blink keeps its overlay.
        printed("WARDEN led_color_send led=75 count=1 r=255 g=0 b=0",
            "WARDEN led_color_send led=17 count=1 r=0 g=0 b=0 overlay",
            "WARDEN blink_led led=76 count=1 rgb=192,0,0 speed=1 overlay");
    }

    [Fact]
    public void CoilPulseOfMinusOneFiresTheConfiguredPulse()
    {
        coil knocker = coilControl.coils["knocker"];
        knocker.configureCoil(20);
        // A length of -1 sends a plain pulse that uses the configured 20 ms; an explicit 2 is sent
        // as pulse_for_ms.
        knocker.pulse(-1);
        knocker.pulse(2);
        printed("WARDEN configure_coil coil=22 pulse_ms=20 pulse_pwm=255 hold_ms=0 hold_pwm=0",
            "WARDEN pulse coil=22",
            "WARDEN pulse_for_ms coil=22 ms=2");
    }

    [Fact]
    public void ConfiguredHoldFollowsThePulseUntilDropped()
    {
        coil magnet = coilControl.coils["magnet"];
        magnet.configureCoil(30, 100, 0, 20);
        magnet.configureCoilHold(200, 50);
        magnet.pulse();
        magnet.configureCoilHold(1000, 20);
        magnet.pulse(-1);
        magnet.pulse(300);
        magnet.disableCoilHold();
        magnet.pulse();
        // Hold percentages scale to 255: 20% gives 51 and 50% gives 127. A 1000 ms hold prints
        // hold_ms=255 and then fires through the extended command with value=1000.
        printed("WARDEN configure_coil coil=10 pulse_ms=30 pulse_pwm=255 hold_ms=0 hold_pwm=51",
            "WARDEN configure_coil coil=10 pulse_ms=30 pulse_pwm=255 hold_ms=200 hold_pwm=127",
            "WARDEN pulse_and_hold coil=10",
            "WARDEN configure_coil coil=10 pulse_ms=30 pulse_pwm=255 hold_ms=255 hold_pwm=51",
            "WARDEN pulse_and_hold_extended/set_servo_degrees_360 which=10 value=1000",
            "WARDEN pulse_for_ms coil=10 ms=300",
            "WARDEN configure_coil coil=10 pulse_ms=30 pulse_pwm=255 hold_ms=0 hold_pwm=0",
            "WARDEN set_pwm coil=10 pwm=0",
            "WARDEN pulse coil=10");
    }

    [Fact]
    public void ServoCallsUseTheBoardServoNumber()
    {
        pinAPI.setServo(6, 120);
        pinAPI.disableServo(5);
        // Servo 6 is sent as board servo 46 and servo 5 as coil 45, while the last position is
        // kept under the API's own index 6.
        printed("WARDEN set_servo_degrees servo=46 angle=120", "WARDEN set_pwm coil=45 pwm=0");
        Assert.Equal(120, Warden.getServoLastPositions()[6]);
    }

    [Fact]
    public void LampShowPlaysItsFramesAndStops()
    {
        // Two frames: insert 0 red then green, the other inserts black. LightShow reads under the
        // cabinet's lampshow folder, so the file is reached from there.
        string file = Path.Combine(Path.GetTempPath(), "hw_two_frames.lampshow");
        // Each line is one insert, 0 to 75, holding two six-digit frames; only insert 0 carries
        // colour.
        File.WriteAllLines(file, new[] { "0|FF000000FF00" }.Concat(Enumerable.Repeat("|000000000000", 75)));
        LightShow show = new LightShow("../../../.." + file);
        lightShowManager.stop_all();
        bool ended = false;
        show.play(2, false, (Action)(() => ended = true));

        // Three ticks are enough for both frames and the stop.
        for (int tick = 0; tick < 3; tick++)
            lightShowManager.tick_();

        printed("WARDEN led_color_send led=0 count=1 r=255 g=0 b=0", "WARDEN led_color_send led=75 count=1 r=0 g=0 b=0");
        Assert.Equal("WARDEN led_color_send led=0 count=1 r=0 g=255 b=0", next(l => l.Contains("led_color_send")));
        // Stopping blanks all 76 inserts in one command before the end callback runs.
        Assert.Equal("WARDEN led_color_send led=0 count=76 r=0 g=0 b=0", next(l => l.Contains("led_color_send")));
        Assert.True(ended);
        Assert.False(lightShowManager.isShowRunning);
        File.Delete(file);
    }
}
