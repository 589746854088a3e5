// The shared test harness: starts the cabinet stand-in, builds the host's scene in this process,
// steps the engine loop (50 ticks = 1 s of game time, no real-time waiting unless asked), sends
// switch lines, reads the screen and the log, and shuts everything down. Tests that use it are in
// [Collection("cabinet")] and run one at a time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public sealed class Harness : IDisposable
{
	readonly List<string> log = new List<string>();
	readonly List<string> cabinetOut = new List<string>();
	Process cabinet;
	static Harness current;
	bool disposed;
	readonly HashSet<int> closeWhenConfigured = new HashSet<int>();
	const string setpriv = "/usr/bin/setpriv";

	/// <summary>The object carrying vplayer; vp.game is the controller once Start has run.</summary>
	public vplayer vp { get; private set; }
	public pinballController game => vp.game;

	/// <summary>
	/// Does the README's install step for this checkout, starts the cabinet stand-in (unless
	/// withCabinet is false) and waits for its READY, then builds the host's scene. Nothing runs until
	/// the loop is stepped; the first frame's vplayer.Start creates the controller (game). The closed
	/// switches (balls resting on them at power-on) are closed as soon as the game has configured
	/// each on the board: a switch closed before the board knows its inversion would read open.
	/// </summary>
	public static Harness Start(bool withCabinet = true, params int[] closed)
	{
		// One at a time: a harness that a failed test left undisposed ends here.
		current?.Dispose();
		Harness h = current = new Harness();
		try
		{
			install();
			if (withCabinet)
			{
				h.closeWhenConfigured.UnionWith(closed);
				h.startCabinet();
			}
			Engine.consoleLog = Environment.GetEnvironmentVariable("HARNESS_LOG") == "1";
			Application.logMessageReceived += h.onLog;
			h.vp = hostScene.build();
		}
		catch
		{
			h.Dispose();
			throw;
		}
		return h;
	}

	/// <summary>trough1 .. trough7, where the seven balls rest (SwitchConfig.initializeSwitches2024production).</summary>
	public static readonly int[] trough = { 49, 6, 5, 4, 3, 2, 1 };
	const int shooter = 7, launch = 85;

	/// <summary>
	/// Start with the cabinet, booted into attract; then the seven balls come to rest in the trough
	/// and the boot's ball search ends (start is taken after that sweep).
	/// </summary>
	public static Harness InAttract(params int[] closed)
	{
		Harness h = Start(true, closed);
		Xunit.Assert.True(h.realTimeUntil(() => h.game != null && h.game.attractmode.modestarted, 60), h.report());
		foreach (int sw in trough)
		{
			h.send("close " + sw);
		}
		Xunit.Assert.True(h.ticksUntil(() => h.game.trough.countTroughBalls() == 7 && !h.game.myballsearch.bootSearchActive, 50 * 30), h.report());
		return h;
	}

	/// <summary>
	/// The trough kicks a ball: the top ball of the stack leaves its switch and lands in the shooter
	/// lane; once it is loaded, the launch button plunges it and the lane's switch opens.
	/// </summary>
	public void serveAndPlunge()
	{
		Xunit.Assert.True(realTimeUntil(() => game.trough.launch_lifecycle == 4, 10), report());
		send("open " + trough[game.trough.drainSwitch_number - 2]);
		send("close " + shooter);
		Xunit.Assert.True(ticksUntil(() => game.bbqMode.shooterIsLoaded && game.scoring_enabled, 100), report());
		send("close " + launch);
		ticks(10);
		send("open " + launch);
		send("open " + shooter);
	}

	/// <summary>A combo: the lower right ramp lights the combo shots, the upper left ramp makes it.</summary>
	public void combo()
	{
		hit(41);
		Xunit.Assert.True(ticksUntil(() => game.logicMode.countCombos() > 0, 25), report());
		hit(46);
		ticks(50 * 2);
	}

	/// <summary>The repository's root: the folder above src/ (Application.dataPath).</summary>
	public static string root => Path.GetDirectoryName(Path.GetFullPath(Application.dataPath).TrimEnd('/'));

	/// <summary>
	/// The README's install step: the folders under /game and the assets link to this checkout (left
	/// alone when it is a real folder, which an installed cabinet has).
	/// </summary>
	public static void install()
	{
		foreach (string dir in new[] { "/game/code", "/game/game_settings", "/game/audits", "/game/logs", "/game/media" })
		{
			Directory.CreateDirectory(dir);
		}
		string assets = Path.Combine(root, "assets");
		FileInfo link = new FileInfo("/game/code/assets");
		if (Directory.Exists(assets) && (link.LinkTarget != null || !Directory.Exists(link.FullName)))
		{
			if (link.LinkTarget != assets)
			{
				if (link.LinkTarget != null)
				{
					link.Delete();
				}
				File.CreateSymbolicLink(link.FullName, assets);
			}
		}
	}

	void startCabinet()
	{
		string dotnet = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
		ProcessStartInfo start = new ProcessStartInfo(File.Exists(setpriv) ? setpriv : dotnet);
		if (File.Exists(setpriv))
		{
			// The stand-in outlives a closed standard input; the parent-death signal ends it (and
			// removes its device links) when this test process dies without disposing the harness.
			start.ArgumentList.Add("--pdeathsig");
			start.ArgumentList.Add("TERM");
			start.ArgumentList.Add("--");
			start.ArgumentList.Add(dotnet);
		}
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Cabinet.dll"));
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		start.RedirectStandardError = true;
		start.UseShellExecute = false;
		// The signal follows the thread that started the child, so that thread lives as long as the child.
		ManualResetEventSlim started = new ManualResetEventSlim();
		Exception failed = null;
		Thread owner = new Thread(() =>
		{
			try
			{
				cabinet = Process.Start(start);
			}
			catch (Exception e)
			{
				failed = e;
			}
			started.Set();
			cabinet?.WaitForExit();
		});
		owner.IsBackground = true;
		owner.Start();
		started.Wait();
		if (failed != null)
		{
			throw failed;
		}
		cabinet.OutputDataReceived += (s, e) =>
		{
			if (e.Data == null)
			{
				return;
			}
			lock (cabinetOut)
			{
				cabinetOut.Add(e.Data);
			}
			Match configured = Regex.Match(e.Data, @"^WARDEN invert_switch switch=(\d+) ");
			if (configured.Success && closeWhenConfigured.Remove(int.Parse(configured.Groups[1].Value)))
			{
				write("close " + configured.Groups[1].Value);
			}
		};
		cabinet.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (cabinetOut) cabinetOut.Add("stderr: " + e.Data); };
		cabinet.BeginOutputReadLine();
		cabinet.BeginErrorReadLine();
		waitCabinet(() => cabinetSaid("READY"), "READY");
	}

	void waitCabinet(Func<bool> done, string what)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (cabinet.HasExited || clock.Elapsed.TotalSeconds > 20)
			{
				throw new InvalidOperationException("the cabinet stand-in did not answer " + what + ":\n" + string.Join("\n", cabinetLines()));
			}
			Thread.Sleep(20);
		}
	}

	void onLog(string message, string stack, LogType type)
	{
		lock (log)
		{
			log.Add(type == LogType.Exception ? message + "\n" + stack : message);
		}
	}

	/// <summary>Steps the loop n fixed ticks (1/50 s of game time each) without waiting.</summary>
	public void ticks(int n)
	{
		Engine.Ticks(n);
	}

	/// <summary>Steps the loop without waiting until done() holds; false after maxTicks.</summary>
	public bool ticksUntil(Func<bool> done, int maxTicks)
	{
		for (int i = 0; i < maxTicks; i++)
		{
			if (done())
			{
				return true;
			}
			Engine.Ticks(1);
		}
		return done();
	}

	/// <summary>
	/// Runs the loop in real time (frames of 1/30 s) until done() holds; false after maxSeconds. For
	/// waits on the board, whose answers cross the serial link in real time.
	/// </summary>
	public bool realTimeUntil(Func<bool> done, double maxSeconds)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > maxSeconds || Engine.quitRequested)
			{
				return false;
			}
			Engine.Frame();
			Thread.Sleep(TimeSpan.FromSeconds(Engine.frameTime));
		}
		return true;
	}

	/// <summary>Runs the loop in real time for this many seconds.</summary>
	public void realTime(double seconds)
	{
		realTimeUntil(() => false, seconds);
	}

	/// <summary>
	/// Sends one line to the cabinet stand-in (close N, open N, hit N, wait S); for a switch line, runs
	/// the loop in real time until the cabinet has sent it and a few frames more, so the game has read it.
	/// </summary>
	public void send(string line)
	{
		int before = cabinetLines().Count;
		write(line);
		string[] word = line.Split(' ');
		if (word[0] == "close" || word[0] == "open" || word[0] == "hit")
		{
			string ack = "SWITCH " + word[1] + (word[0] == "close" ? " closed" : " opened");
			realTimeUntil(() => cabinetLines().Skip(before).Any(l => l == ack), 5);
			realTime(0.1);
		}
	}

	void write(string line)
	{
		lock (cabinet)
		{
			cabinet.StandardInput.WriteLine(line);
			cabinet.StandardInput.Flush();
		}
	}

	/// <summary>Closes and opens a switch with this many game ticks between (a hit).</summary>
	public void hit(int sw, int holdTicks = 5)
	{
		send("close " + sw);
		ticks(holdTicks);
		send("open " + sw);
	}

	/// <summary>Presses and releases a key on the keyboard (a frame down, then up).</summary>
	public void key(KeyCode k)
	{
		Engine.PressKey(k);
		Engine.Frame();
		Engine.Frame();
	}

	/// <summary>Every text now shown ("text name: value") and every image ("image name").</summary>
	public List<string> screen()
	{
		return hostScene.screen();
	}

	/// <summary>True when a text now shown contains s.</summary>
	public bool shows(string s)
	{
		return hostScene.texts().Any(t => t.Contains(s));
	}

	/// <summary>The Debug.Log lines so far (exceptions with their stack).</summary>
	public List<string> logLines()
	{
		lock (log)
		{
			return log.ToList();
		}
	}

	public bool logged(string s)
	{
		return logLines().Any(l => l.Contains(s));
	}

	/// <summary>The lines the cabinet stand-in printed so far (one per board command).</summary>
	public List<string> cabinetLines()
	{
		lock (cabinetOut)
		{
			return cabinetOut.ToList();
		}
	}

	public bool cabinetSaid(string s)
	{
		return cabinetLines().Any(l => l.Contains(s));
	}

	/// <summary>
	/// The board commands from line `from` on that pulse the coil ("WARDEN pulse coil=N", "WARDEN
	/// pulse_for_ms coil=N ms=P", "WARDEN pulse_and_hold_extended... which=N value=H", ...).
	/// </summary>
	public List<string> pulses(string coil, int from = 0)
	{
		string n = "=" + coilControl.getNumber(coil);
		return cabinetLines().Skip(from).ToList().FindAll(l => l.StartsWith("WARDEN pulse") && (l.Contains(" coil" + n) || l.Contains(" which" + n)) && (l.EndsWith(n) || l.Contains(n + " ")));
	}

	/// <summary>The screen, the last log lines and the cabinet's last lines, for a failed assertion.</summary>
	public string report(int lines = 40)
	{
		List<string> l = logLines();
		List<string> c = cabinetLines();
		return "screen:\n" + string.Join("\n", screen()) + "\nlog:\n" + string.Join("\n", l.Skip(Math.Max(0, l.Count - lines)))
			+ "\ncabinet:\n" + string.Join("\n", c.Skip(Math.Max(0, c.Count - lines)));
	}

	/// <summary>Runs the quit sequence (OnApplicationQuit, OnDisable), clears the scene and ends the cabinet.</summary>
	public void Dispose()
	{
		if (disposed)
		{
			return;
		}
		disposed = true;
		if (current == this)
		{
			current = null;
		}
		Application.logMessageReceived -= onLog;
		Engine.Shutdown();
		Engine.consoleLog = true;
		if (cabinet != null)
		{
			try
			{
				cabinet.StandardInput.WriteLine("quit");
				cabinet.StandardInput.Flush();
				if (!cabinet.WaitForExit(5000))
				{
					cabinet.Kill();
				}
			}
			catch (InvalidOperationException)
			{
			}
			catch (IOException)
			{
			}
			cabinet.Dispose();
			cabinet = null;
		}
	}
}
