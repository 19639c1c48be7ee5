// Test helper: boots the game as the player does (the same scene table) on a fresh data folder,
// steps the frame loop without sleeping, and walks the start-up into the lobby.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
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
		Engine.Step(Frame);
		return dataDir;
	}

	public static void Wait(float seconds)
	{
		for(float t = 0; t < seconds && !Engine.QuitRequested; t += Frame) Engine.Step(Frame);
	}

	// Runs frames until the condition holds; fails once both the game's time and the real time
	// (which web requests take) pass the limit.
	public static void Until(Func<bool> condition, float seconds = 10f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for(float t = 0; !condition(); t += Frame)
		{
			Assert.True(t < seconds || clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(Frame);
		}
	}

	// Runs body (a static method or a lambda that captures nothing) with the game loaded anew, as at a
	// new start of the player: the scripts' static fields start over.
	public static void Fresh(Action<string[]> body, params string[] args)
	{
		Assembly tests = new FreshStart().LoadFromAssemblyPath(typeof(Play).Assembly.Location);
		var method = (MethodInfo)tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
		object target = body.Target == null ? null : method.DeclaringType.GetField("<>9").GetValue(null);
		try
		{
			method.Invoke(target, new object[] { args });
		}
		catch(TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	class FreshStart : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			if(name.Name != "Game" && name.Name != "Player") return null;
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	static SceneManager Scenes { get { return Beltelio.Singleton<SceneManager>.Instance; } }

	public static string NewDataDir()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	// Boots on the data folder (a new one if none is given) and enters the lobby.
	public static void EnterLobby(string server, string dataDir = null)
	{
		Boot(server, dataDir);
		ToLobby();
	}

	// From the Launch scene into the lobby (signing in and naming the player on a first run), until
	// character select has faded in.
	public static void ToLobby()
	{
		Until(() => Scenes.currentMainScene == typeof(LobiScene) || Scenes.GetScene<TopScene>() != null && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
		if(Scenes.currentMainScene != typeof(LobiScene))
		{
			Command("send TopScene OnLoginButtonClick");
			Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null || Scenes.currentMainScene == typeof(LobiScene));
		}
		if(Scenes.GetActiveScene<NickNameSettingWindow>() != null)
		{
			Wait(0.5f);
			Command("input NickNameSettingWindow/UserName hero");
			Command("send NickNameSettingWindow OnOK");
		}
		Until(() => Scenes.currentMainScene == typeof(LobiScene) && Scenes.GetScene<LobiScene>().isInitialized);
		Until(() => SingleInstance<CharaSelector>.Instance.gameObject.activeSelf && !SingleInstance<LobiView>.Instance.IsFading);
		Wait(2f); // the list springs to the character in use
	}

	// Runs frames until the window T is open (popped up).
	public static T Window<T>() where T : WindowSceneRoot
	{
		Until(() => Scenes.GetActiveScene<T>() != null);
		Wait(0.5f);
		return Scenes.GetActiveScene<T>();
	}

	public static void Closed<T>() where T : WindowSceneRoot
	{
		Until(() => Scenes.GetActiveScene<T>() == null);
	}

	// What the game prints while body runs.
	public static string Output(Action body)
	{
		var output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			body();
		}
		finally
		{
			Console.SetOut(console);
		}
		return output.ToString();
	}

	public static void Command(string line)
	{
		Commands.Run(line.Split(new[] { ' ' }, 3));
	}
}

// The stand-in server (stubs/server), started on a free port of 127.0.0.1 with the given settings.
public sealed class Server : IDisposable
{
	public readonly string Url;
	readonly System.Diagnostics.Process process;

	public Server(params string[] settings)
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Url = "http://127.0.0.1:" + port;

		string root = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(root, "Game.csproj"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
		var start = new System.Diagnostics.ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine(root, "stubs/server/bin/Debug/net10.0/Server.dll"));
		start.ArgumentList.Add("--port");
		start.ArgumentList.Add(port.ToString());
		foreach(string s in settings) start.ArgumentList.Add(s);
		process = System.Diagnostics.Process.Start(start);
		string line;
		while((line = process.StandardOutput.ReadLine()) != null && !line.Contains("Now listening")) {}
	}

	public void Dispose()
	{
		process.Kill();
		process.WaitForExit();
	}
}
