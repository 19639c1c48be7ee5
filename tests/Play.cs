// Test helper: boots the game as the player does (the same scene table) on a fresh data folder and
// steps the frame loop without sleeping.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public const float Frame = 1f / 60f;

	// A new data folder, settings set, the engine reset and the Launch scene built.
	public static string Boot(string server = null, string dataDir = null)
	{
		dataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Environment.SetEnvironmentVariable("GAME_SERVER", server);
		Engine.Reset();
		SceneTable.BuildLaunch();
		return dataDir;
	}

	public static void Wait(float seconds)
	{
		for(float t = 0; t < seconds && !Engine.QuitRequested; t += Frame) Engine.Step(Frame);
	}

	// Runs frames until the condition holds; fails after the time limit.
	public static void Until(Func<bool> condition, float seconds = 10f)
	{
		for(float t = 0; !condition(); t += Frame)
		{
			Assert.True(t < seconds, "timed out");
			Engine.Step(Frame);
		}
	}

	public static void Command(string line)
	{
		Commands.Run(line.Split(new[] { ' ' }, 3));
	}
}
