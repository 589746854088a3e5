// The start (not the game's code): builds the scene and runs the engine stand-in's loop in real time
// until Application.Quit or --seconds N. Standard input, one command a line: key K, down K, up K,
// wait S, screen, quit. Debug.Log lines go to standard output.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class hostMain
{
	public static int Main(string[] args)
	{
		double seconds = double.PositiveInfinity;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--seconds")
			{
				seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
			}
		}
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				commands.Add(line.Trim());
			}
		});
		reader.IsBackground = true;
		reader.Start();

		hostScene.build();
		// The engine's loop in real time, as Engine.Run, with the commands read between frames.
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0d;
		double resumeAt = 0d;
		while (!Engine.quitRequested && clock.Elapsed.TotalSeconds < seconds)
		{
			double now = clock.Elapsed.TotalSeconds;
			while (now >= resumeAt && commands.TryTake(out string command))
			{
				resumeAt = run(command, now);
			}
			Engine.Frame((float)(now - last));
			last = now;
			double period = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			double wait = last + period - clock.Elapsed.TotalSeconds;
			if (wait > 0d)
			{
				Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}
		Engine.Shutdown();
		return 0;
	}

	// Runs one command line; returns the time from which the next command may run.
	static double run(string command, double now)
	{
		string[] word = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string arg = word.Length > 1 ? word[1].Trim() : "";
		KeyCode key = KeyCode.None;
		switch (word.Length == 0 ? "" : word[0])
		{
			case "":
				break;
			case "key":
			case "down":
			case "up":
				if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(key))
				{
					Console.WriteLine("unknown key: " + arg);
				}
				else if (word[0] == "key")
				{
					Engine.PressKey(key);
				}
				else
				{
					Engine.SetKey(key, word[0] == "down");
				}
				break;
			case "wait":
				if (double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out double s))
				{
					return now + s;
				}
				Console.WriteLine("wait needs seconds: " + command);
				break;
			case "screen":
				Console.WriteLine("--- screen");
				foreach (string item in hostScene.screen())
				{
					Console.WriteLine(item);
				}
				Console.WriteLine("---");
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
		return now;
	}
}
