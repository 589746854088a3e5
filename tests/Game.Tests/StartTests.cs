// The start as the README gives it: the cabinet stand-in, then the host's scene and loop.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("cabinet")]
public class StartTests
{
	// trough1 .. trough7 (SwitchConfig.initializeSwitches2024production).
	static readonly int[] trough = { 49, 6, 5, 4, 3, 2, 1 };
	const int coin = 90, startButton = 87;

	[Fact]
	public void boots_into_attract_and_a_coin_and_start_begin_a_game()
	{
		using Harness h = Harness.Start(true, trough[0], trough[1], trough[2], trough[3]);

		// Boot: the board answers, the loading screen shows, the boot ball search runs, attract starts.
		Assert.True(h.realTimeUntil(() => h.shows("LOADING AUDIO"), 10), h.report());
		Assert.True(h.realTimeUntil(() => h.game.basegamemode.LCDstate == basegameMode.gameStates.attract, 60), h.report());
		Assert.False(h.shows("HARDWARE CONNECTION ISSUE"), h.report());
		// Attract turns its screens: the grand champion follows the 12 s opening video.
		Assert.True(h.ticksUntil(() => h.shows("GRAND CHAMPION"), 50 * 20), h.report());

		h.hit(coin);
		h.hit(startButton);
		Assert.True(h.realTimeUntil(() => h.game.gameStarted == true, 5), h.report());
		// The ball is served from the trough to the shooter lane and the score screen shows player 1.
		Assert.True(h.realTimeUntil(() => h.cabinetSaid("trough"), 5), h.report());
		Assert.True(h.ticksUntil(() => h.game.basegamemode.LCDstate != basegameMode.gameStates.attract, 50), h.report());
	}

	[Fact]
	public void without_the_cabinet_the_boot_screen_says_hardware_connection_issue()
	{
		Assert.False(File.Exists("/dev/WARDEN"), "a cabinet stand-in is running");
		// The host program itself, as the README starts it, asked for its screen once a second.
		ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
		start.ArgumentList.Add("--seconds");
		start.ArgumentList.Add("30");
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.UseShellExecute = false;
		StringBuilder output = new StringBuilder();
		bool shown = false;
		using (Process host = Process.Start(start))
		{
			host.OutputDataReceived += (s, e) =>
			{
				lock (output)
				{
					output.AppendLine(e.Data);
					shown |= e.Data != null && e.Data.StartsWith("text text_boot_statusA") && e.Data.EndsWith("HARDWARE CONNECTION ISSUE");
				}
			};
			host.BeginOutputReadLine();
			for (int i = 0; i < 20 && !shown; i++)
			{
				host.StandardInput.WriteLine("wait 1");
				host.StandardInput.WriteLine("screen");
				host.StandardInput.Flush();
				Thread.Sleep(1000);
			}
			host.StandardInput.WriteLine("quit");
			host.StandardInput.Flush();
			Assert.True(host.WaitForExit(10000), "the host did not quit");
			host.WaitForExit();
		}
		lock (output)
		{
			Assert.True(shown, output.ToString());
		}
	}
}
