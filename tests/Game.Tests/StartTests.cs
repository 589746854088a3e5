// The start as the README gives it: the cabinet stand-in, then the host's scene and loop.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[Collection("cabinet")]
public class StartTests
{
	static readonly int[] trough = Harness.trough;
	const int shooter = 7, coin = 90, startButton = 87;

	[Fact]
	public void boots_into_attract_and_a_coin_and_start_begin_a_game()
	{
		// A first start: the audits are written with their defaults in their own folder.
		Harness.install();
		File.Delete("/game/audits/_machine_audits.json");
		// All the machine's balls (pinballController.num_balls_total) rest in the trough at power-on.
		using Harness h = Harness.Start(true, trough);

		// Boot: the board answers, the loading screen shows, the boot ball search runs, attract starts.
		Assert.True(h.realTimeUntil(() => h.shows("LOADING AUDIO"), 10), h.report());
		Assert.True(h.realTimeUntil(() => h.logged("Starting ATTRACT MODE"), 60), h.report());
		Assert.False(h.shows("HARDWARE CONNECTION ISSUE"), h.report());
		Assert.True(File.Exists("/game/audits/_machine_audits.json"));
		// Attract turns its screens: the grand champion follows the 12 s opening video.
		Assert.True(h.ticksUntil(() => h.shows("GRAND CHAMPION"), 50 * 20), h.report());

		h.hit(coin);
		h.hit(startButton);
		Assert.True(h.realTimeUntil(() => h.game.gameStarted, 5), h.report());
		// The trough serves the ball; it leaves trough1 and lands in the shooter lane, where the
		// skill shot waits for the launch.
		Assert.True(h.realTimeUntil(() => h.logged("LOADING BALL TO SHOOTER LANE"), 5), h.report());
		h.send("open " + trough[0]);
		h.send("close " + shooter);
		Assert.True(h.ticksUntil(() => h.game.bbqMode.shooterIsLoaded && h.shows("SKILL SHOT"), 100), h.report());
	}

	[Fact]
	public void without_the_cabinet_the_boot_screen_says_hardware_connection_issue()
	{
		Assert.False(File.Exists("/dev/WARDEN"), "a cabinet stand-in is running");
		Harness.install();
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
