// The start: what the Unity player does for this project, and no more. It builds the Launch scene
// through the scene table, runs the frame loop at real-time pace and reads one typed command a line
// from standard input (they stand for the touch screen and the hardware keys), until `quit`, the end
// of input, or Application.Quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		var commands = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while((line = Console.In.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true };

		SceneTable.BuildLaunch();
		reader.Start();

		var clock = Stopwatch.StartNew();
		double next = 0, waitUntil = 0;
		while(!Engine.QuitRequested)
		{
			if(clock.Elapsed.TotalSeconds >= waitUntil)
			{
				string command;
				if(commands.TryTake(out command))
				{
					Console.WriteLine("> " + command);
					waitUntil = Run(command, clock.Elapsed.TotalSeconds);
					continue;
				}
				if(commands.IsCompleted) Application.Quit();
			}
			Engine.Step(FrameTime);
			next += FrameTime;
			double ahead = next - clock.Elapsed.TotalSeconds;
			if(ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		}
		return 0;
	}

	// Carries out one command; returns the time until which frames run before the next one.
	static double Run(string line, double now)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if(w.Length == 0) return now;
		try
		{
			switch(w[0])
			{
			case "wait": return now + double.Parse(w[1], CultureInfo.InvariantCulture);
			case "quit": Application.Quit(); break;
			default: Commands.Run(w); break;
			}
		}
		catch(Exception e)
		{
			Console.WriteLine("Error: " + line + ": " + e.Message);
		}
		return now;
	}
}
