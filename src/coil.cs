using System;
using UnityEngine;

/// <summary>
/// One solenoid driver output on the Warden board: its output number and its pulse and hold
/// configuration. PWM values are given in percent and sent as 0-255, scaled as coilControl scales
/// the flipper power (value * 255 / 100).
/// </summary>
public class coil
{
    public byte index;
    public byte mainPulse;      // ms
    public byte mainPWM;        // 0-255
    public int holdPulse;       // ms, 0 = no hold phase
    public byte holdPWM;        // 0-255
    public bool showInSettings = true;

    public coil(byte index)
    {
        this.index = index;
    }

    static byte scale(byte percent)
    {
        return (byte)(percent * 255 / 100);
    }

    /// <summary>
    /// The board's configuration holds the hold time in one byte; a longer hold is sent with each
    /// pulse instead (pulse_and_hold_extended).
    /// </summary>
    void send()
    {
        Warden.configure_coil(index, mainPulse, mainPWM, (byte)Math.Min(holdPulse, 255), holdPWM);
    }

    public void configureCoil(byte startPulse, byte startPWM = 100, int holdPulse = 0, byte holdPWM = 0)
    {
        mainPulse = startPulse;
        mainPWM = scale(startPWM);
        this.holdPulse = holdPulse;
        this.holdPWM = scale(holdPWM);
        send();
    }

    /// <summary>
    /// Sets the hold phase that the next pulse() or pulseAndHoldIndef() runs after the pulse.
    /// </summary>
    public void configureCoilHold(int holdMs, byte holdPWM)
    {
        holdPulse = holdMs;
        this.holdPWM = scale(holdPWM);
        send();
    }

    /// <summary>
    /// -1 fires the configured pulse, followed by the configured hold if there is one; any other
    /// value is a plain pulse of that many ms.
    /// </summary>
    public void pulse(int ms = -1)
    {
        if (ms >= 0)
            Warden.pulse_for_ms(index, (uint)ms);
        else if (holdPulse > 255)
            Warden.pulse_and_hold_extended(index, (ushort)holdPulse);
        else if (holdPulse > 0)
            Warden.pulse_and_hold(index);
        else
            Warden.pulse(index);
    }

    public void pulseAndHoldIndef()
    {
        Warden.pulse_and_hold_indef(index);
    }

    public void manualPWM(byte duty)
    {
        Warden.set_pwm(index, scale(duty));
    }

    /// <summary>
    /// Warden has no coil-off command; the nearest is its PWM command with duty 0, which ends any
    /// pulse, hold or manual PWM on the output.
    /// </summary>
    public void disable()
    {
        Warden.set_pwm(index, 0);
    }

    /// <summary>
    /// Drops the hold phase from the configuration and releases a hold in progress.
    /// </summary>
    public void disableCoilHold()
    {
        holdPulse = 0;
        holdPWM = 0;
        send();
        disable();
    }
}
