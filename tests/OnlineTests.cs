using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Beltelio;
using UnityEngine;
using Xunit;

// Two copies of the game against one stand-in server, each in a load of its own (its own statics),
// stepped a frame in turn.
public class OnlineTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }

	// Starts script (a static method of this class) in a new load of the game; each step runs a frame.
	static IEnumerator Load(Func<object[], IEnumerable<bool>> script, params object[] args)
	{
		Assembly tests = new Loaded().LoadFromAssemblyPath(typeof(OnlineTests).Assembly.Location);
		var method = (MethodInfo)tests.ManifestModule.ResolveMethod(script.Method.MetadataToken);
		return ((IEnumerable<bool>)method.Invoke(null, new object[] { args })).GetEnumerator();
	}

	class Loaded : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			if(name.Name != "Game" && name.Name != "Player") return null;
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	// Runs the copies a frame each in turn. Their messages cross the server in real time, so the game
	// time runs at most Speed times as fast as the clock: a packet then takes a few frames, as on a device.
	const double Speed = 4;

	static void Run(params IEnumerator[] players)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		bool running = true;
		for(double time = 0; running; time += Play.Frame)
		{
			while(time > clock.Elapsed.TotalSeconds * Speed) System.Threading.Thread.Sleep(1);
			running = false;
			foreach(IEnumerator player in players) running |= player.MoveNext();
		}
	}

	static IEnumerable<bool> Until(Func<bool> condition, float seconds = 20f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for(float t = 0; !condition(); t += Play.Frame)
		{
			Assert.True(t < seconds || clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(Play.Frame);
			yield return true;
		}
	}

	static IEnumerable<bool> Wait(float seconds)
	{
		for(float t = 0; t < seconds; t += Play.Frame)
		{
			Engine.Step(Play.Frame);
			yield return true;
		}
	}

	// A new player (args: server, name), signed in to Play Games before, names itself and enters the lobby.
	static IEnumerable<bool> Lobby(object[] args)
	{
		string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		File.WriteAllText(Path.Combine(dataDir, "PlayGamesSignIn.txt"), (string)args[1]);
		Play.Boot((string)args[0], dataDir);
		foreach(var s in Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null)) yield return s;
		foreach(var s in Wait(0.5f)) yield return s;
		Play.Command("input NickNameSettingWindow/UserName " + args[1]);
		Play.Command("send NickNameSettingWindow OnOK");
		foreach(var s in Until(() => Scenes.currentMainScene == typeof(LobiScene))) yield return s;
		foreach(var s in Wait(2f)) yield return s;
	}

	static void PlayGame(NewGameTypes type)
	{
		var user = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
		var p = new NewGameParams { NewGameType = type, NickName = user.NickName, CharaData = UnityEngine.Object.FindObjectOfType<LobiView>().CharaData };
		Scenes.ChangeScene<WaitingScene>(p);
	}

	// Both choose VS World; alice walks right on the pad; each side notes where alice's fighter stands.
	static IEnumerable<bool> QuickMatch(object[] args)
	{
		var seen = (Dictionary<string, float>)args[2];
		foreach(var s in Lobby(args)) yield return s;
		PlayGame(NewGameTypes.QuickMatch);
		foreach(var s in Until(() => GameScene.currentState == GameState.BATTLE, 40)) yield return s;
		Assert.Null(Global.enemy.GetComponent<AutoPlayer>());
		bool alice = (string)args[1] == "alice";
		foreach(var s in Wait(1f)) yield return s;
		if(alice)
		{
			Play.Command("press JoyMove");
			Play.Command("drag JoyMove 30 0");
		}
		foreach(var s in Wait(1f)) yield return s;
		if(alice) Play.Command("release JoyMove");
		foreach(var s in Wait(2f)) yield return s;
		BasePlayer fighter = alice ? Global.player : Global.enemy;
		lock(seen) seen[(string)args[1]] = fighter.transform.position.x;
	}

	// Both choose VS World; once the fight runs, bob quits the game and alice goes on against the CPU.
	static IEnumerable<bool> Quitting(object[] args)
	{
		foreach(var s in Lobby(args)) yield return s;
		PlayGame(NewGameTypes.QuickMatch);
		foreach(var s in Until(() => GameScene.currentState == GameState.BATTLE, 40)) yield return s;
		Assert.Null(Global.enemy.GetComponent<AutoPlayer>());
		foreach(var s in Wait(1f)) yield return s;
		if((string)args[1] == "bob")
		{
			Application.Quit();
			Engine.Reset();
			yield break;
		}
		foreach(var s in Until(() => Global.enemy.GetComponent<AutoPlayer>() != null)) yield return s;
		Assert.Equal(GameState.BATTLE, GameScene.currentState);
	}

	static IEnumerable<bool> Inviter(object[] args)
	{
		foreach(var s in Lobby(args)) yield return s;
		PlayGame(NewGameTypes.Invite);
		foreach(var s in Until(() => Scenes.GetActiveScene<ErrorPoupWindow>() != null)) yield return s;
		foreach(var s in Wait(1f)) yield return s;
		Play.Command("send ErrorPoupWindow Close");
		foreach(var s in Until(() => Scenes.currentMainScene == typeof(LobiScene))) yield return s;
		foreach(var s in Wait(2f)) yield return s;
		PlayGame(NewGameTypes.Invite);
		foreach(var s in Until(() => Scenes.currentMainScene == typeof(GameScene), 40)) yield return s;
	}

	static IEnumerable<bool> Invited(object[] args)
	{
		foreach(var s in Lobby(args)) yield return s;
		foreach(var s in Until(() => Scenes.GetActiveScene<InvArrivedWindow>() != null)) yield return s;
		foreach(var s in Wait(1f)) yield return s;
		Assert.Equal("from alice", Scenes.GetActiveScene<InvArrivedWindow>().InviterName.text);
		Play.Command("send InvArrivedWindow Close");
		foreach(var s in Until(() => Scenes.GetActiveScene<InvArrivedWindow>() == null)) yield return s;
		foreach(var s in Until(() => Scenes.GetActiveScene<InvArrivedWindow>() != null)) yield return s;
		foreach(var s in Wait(1f)) yield return s;
		Play.Command("send InvArrivedWindow OnOK");
		foreach(var s in Wait(3f)) yield return s;
		Play.Command("send LobiView OnNext");
		foreach(var s in Until(() => Scenes.currentMainScene == typeof(GameScene), 40)) yield return s;
	}

	[Fact]
	public void WhenThePeerQuitsMidFightTheCpuTakesOver()
	{
		using(var server = new Server())
		{
			Run(Load(Quitting, server.Url, "alice"), Load(Quitting, server.Url, "bob"));
		}
	}

	[Fact]
	public void Invitation()
	{
		using(var server = new Server())
		{
			Run(Load(Inviter, server.Url, "alice"), Load(Invited, server.Url, "bob"));
		}
	}

	[Fact]
	public void TwoPlayersMeetThroughTheRelayAndFight()
	{
		using(var server = new Server())
		{
			var seen = new Dictionary<string, float>();
			Run(Load(QuickMatch, server.Url, "alice", seen), Load(QuickMatch, server.Url, "bob", seen));
			Assert.Equal(seen["alice"], seen["bob"], 2);
		}
	}
}
