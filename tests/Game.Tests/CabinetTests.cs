using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the cabinet stand-in (stubs/Cabinet) and connects the game's own Warden and rgbMode code
/// to it, as the controller does: Warden.Connect, then Warden.getThreadMessage polled each frame.
/// </summary>
public sealed class CabinetFixture : IDisposable
{
    readonly Process cabinet;
    readonly List<string> printed = new List<string>();
    public readonly List<string> logged = new List<string>();
    public readonly pinballController game;

    public CabinetFixture()
    {
        string host = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
        ProcessStartInfo start = new ProcessStartInfo(host, Path.Combine(AppContext.BaseDirectory, "Cabinet.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        cabinet = Process.Start(start);
        cabinet.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null) return;
            lock (printed) { printed.Add(e.Data); Monitor.PulseAll(printed); }
        };
        cabinet.BeginOutputReadLine();
        Assert.True(WaitPrinted(l => l == "READY", 30), "the cabinet stand-in did not print READY");

        Application.logMessageReceived += (text, stack, type) => { lock (logged) logged.Add(text); };
        Engine.Frame(0); // this thread delivers the log, as the engine's main thread

        // The game's controller, without its start-up: only the flags Warden reads are set.
        game = (pinballController)RuntimeHelpers.GetUninitializedObject(typeof(pinballController));
        game.hardware_connected = true;
        game.switchStatusCreatesEdges = true; // as after the two boot scans
        game.logScript = new GameObject("loggerX").AddComponent<logoutput>(); // the WARDEN->UNITY panel
        Assert.True(Warden.Connect(game));
        if (!Warden.threadHexDebugToggle())
            Warden.threadHexDebugToggle();
    }

    /// <summary>Sends one line to the stand-in's standard input.</summary>
    public void Send(string line)
    {
        cabinet.StandardInput.WriteLine(line);
        cabinet.StandardInput.Flush();
    }

    public bool WaitPrinted(Func<string, bool> match, double seconds = 5)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        lock (printed)
        {
            while (true)
            {
                int i = printed.FindIndex(l => match(l));
                if (i >= 0) { printed.RemoveRange(0, i + 1); return true; }
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero) return false;
                Monitor.Wait(printed, left);
            }
        }
    }

    /// <summary>Polls Warden and runs a frame, as the game loop does, until match holds for the events got.</summary>
    public List<(string, int)> Poll(Func<List<(string, int)>, bool> match, double seconds = 5)
    {
        List<(string, int)> events = new List<(string, int)>();
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (DateTime.UtcNow < end)
        {
            List<(string, int)> got = Warden.getThreadMessage();
            if (got != null) events.AddRange(got);
            Engine.Frame(0);
            if (match(events)) break;
            Thread.Sleep(20);
        }
        return events;
    }

    public bool Logged(string text)
    {
        lock (logged) return logged.Any(l => l.Contains(text));
    }

    public void Dispose()
    {
        Warden.threadHexDebugToggle();
        // Stop the board link, and end the reconnect loop its threads start on the closed port, so
        // no old link reads /dev/WARDEN when the next test starts the stand-in again.
        object manager = typeof(Warden).GetField("serialManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        FieldInfo reconnecting = manager.GetType().GetField("isReconnecting", BindingFlags.NonPublic | BindingFlags.Instance);
        ((Warden.SerialCommunicationManager)manager).Stop();
        for (int i = 0; i < 100 && !(bool)reconnecting.GetValue(manager); i++)
            Thread.Sleep(20);
        reconnecting.SetValue(manager, false);
        Send("quit");
        if (!cabinet.WaitForExit(5000))
            cabinet.Kill();
        Thread.Sleep(2500); // the reconnect loop's last pass fails and sees the flag
    }
}

[Collection("cabinet")]
public class CabinetTests : IClassFixture<CabinetFixture>
{
    readonly CabinetFixture cab;

    public CabinetTests(CabinetFixture fixture)
    {
        cab = fixture;
    }

    [Fact]
    public void BoardAnswersTheVersionRequestWithWarden()
    {
        Warden.get_hardware_info();

        Assert.True(cab.WaitPrinted(l => l == "WARDEN get_hardware_info -> WARDEN"));
        cab.Poll(e => cab.Logged("THREAD->UNITY: 97-"));
        Assert.True(cab.Logged("THREAD->UNITY: 97-57-41-52-44-45-4E-00"));
        Assert.False(cab.Logged("Warden Error"));
    }

    [Fact]
    public void CloseAndOpenArriveAsSwitchEdges()
    {
        cab.Send("close 21");
        List<(string, int)> events = cab.Poll(e => e.Contains(("_active", 21)));
        Assert.Equal(new[] { ("_active", 21) }, events);
        Assert.Equal(1, Warden.keystates[21]);

        cab.Send("open 21");
        events = cab.Poll(e => e.Contains(("_inactive", 21)));
        Assert.Equal(new[] { ("_inactive", 21) }, events);
        Assert.Equal(0, Warden.keystates[21]);
    }

    [Fact]
    public void SwitchReadReportsTheClosedStateAndOnlyAChangeMakesAnEdge()
    {
        cab.Send("close 20");
        cab.Poll(e => e.Contains(("_active", 20)));
        Warden.keystates[20] = 0; // the state lost, as across a reconnect

        Warden.get_switch_state(20);
        List<(string, int)> events = cab.Poll(e => e.Count > 0);
        Assert.Equal(new[] { ("_active", 20) }, events);
        Assert.Equal(1, Warden.keystates[20]);
        Assert.True(cab.WaitPrinted(l => l == "WARDEN get_switch_state switch=20 -> 1"));

        // A read that finds the state unchanged makes no edge.
        Warden.get_switch_state(20);
        Assert.True(cab.WaitPrinted(l => l == "WARDEN get_switch_state switch=20 -> 1"));
        Assert.Empty(cab.Poll(e => false, 0.5));

        cab.Send("open 20");
        cab.Poll(e => e.Contains(("_inactive", 20)));
    }

    [Fact]
    public void CommandsTheGameSendsReachTheBoardAndTheLightKit()
    {
        Warden.led_color_send(5, 255, 0, 0);
        Warden.configure_coil(3, 30, 255, 10, 40);
        Warden.get_coil_config(3);

        Assert.True(cab.WaitPrinted(l => l == "WARDEN led_color_send led=5 count=1 r=255 g=0 b=0"));
        cab.Poll(e => cab.Logged("COIL CONFIGURATION"));
        Assert.True(cab.Logged("### COIL CONFIGURATION ###\nCOIL: 3\nPULSE ms: 1E\nPULSE PWM: FF\nHOLD ms: 0A\nHOLD PWM: 28"));

        Assert.True(rgbMode.connectRGB());
        rgbMode.rgb_send(rgbMode.OPCODE_SET_ALL, 0xFF, 0, 0, 0);
        Assert.True(cab.WaitPrinted(l => l == "JALTEREN AA 55 11 FF 00 00 00 0F ok"));
        rgbMode.shutdown();
    }
}
