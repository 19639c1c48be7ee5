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

	// Runs the copies a frame each in turn. Their messages cross the server in real time: while one of
	// them runs the ping test or the fight, where the game times the packets, the frames keep the
	// clock's pace; elsewhere they run four times as fast.
	static void Run(params IEnumerator[] players)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		double due = 0;
		for(bool running = true, paced = false; running; )
		{
			while(due > clock.Elapsed.TotalSeconds) System.Threading.Thread.Sleep(1);
			running = paced = false;
			foreach(IEnumerator player in players) if(player.MoveNext()) { running = true; paced |= (bool)player.Current; }
			due = Math.Max(due, clock.Elapsed.TotalSeconds) + (paced ? Play.Frame : Play.Frame / 4);
		}
	}

	static bool Paced { get { return Scenes.currentMainScene == typeof(WaitingScene) || GameScene.currentState == GameState.BATTLE; } }

	static IEnumerable<bool> Until(Func<bool> condition, float seconds = 20f)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for(float t = 0; !condition(); t += Play.Frame)
		{
			Assert.True(t < seconds || clock.Elapsed.TotalSeconds < seconds, "timed out");
			Engine.Step(Play.Frame);
			yield return Paced;
		}
	}

	static IEnumerable<bool> Wait(float seconds)
	{
		for(float t = 0; t < seconds; t += Play.Frame)
		{
			Engine.Step(Play.Frame);
			yield return Paced;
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
	}

	static bool Ready { get { return SingleInstance<LobiView>.Instance != null && !SingleInstance<LobiView>.Instance.IsFading; } }

	// Taps the lobby's next button once the view stands still: from character select to the play
	// modes, then on to the mode in front (VS World; VS Friend's Invite).
	static IEnumerable<bool> Next(int times)
	{
		for(int i = 0; i < times; i++)
		{
			foreach(var s in Until(() => Ready)) yield return s;
			Play.Command("send LobiView OnNext");
		}
	}

	// The VS screen, with the other's nickname as the data sync brought it.
	static IEnumerable<bool> VsScreen(string rival)
	{
		foreach(var s in Until(() => Scenes.GetActiveScene<MatchingScene>() != null)) yield return s;
		foreach(var s in Wait(0.5f)) yield return s;
		Assert.Equal(rival, Scenes.GetActiveScene<MatchingScene>().GetComponent<MatchingAnim>().RivalName.text);
	}

	// Both choose VS World (the same character, bob in costume 1), or alice invites bob to a friend
	// match and bob accepts, and they reach the fight against each other.
	static IEnumerable<bool> Fight(object[] args, bool friend = false)
	{
		bool alice = (string)args[1] == "alice";
		foreach(var s in Lobby(args)) yield return s;
		if(!alice && !friend) SingleInstance<LobiView>.Instance.CharaData.TexId = 1;
		if(!friend) foreach(var s in Next(2)) yield return s;
		else if(alice) { foreach(var s in Until(() => Ready)) yield return s; Invite(); }
		else
		{
			foreach(var s in Answer("OnOK")) yield return s;
			foreach(var s in Next(1)) yield return s;
		}
		foreach(var s in VsScreen(alice ? "BOB" : "ALICE")) yield return s;
		if(!friend)
		{
			var worn = new List<string>();
			var models = Scenes.GetActiveScene<MatchingScene>().GetComponent<MatchingAnim>().Pivot;
			foreach(var model in models.GetComponentsInChildren<SkinnedMeshRenderer>()) worn.Add(model.material.name);
			Assert.Contains(worn, name => name.Contains("_0"));
			Assert.Contains(worn, name => name.Contains("_1"));
		}
		foreach(var s in Until(() => GameScene.currentState == GameState.BATTLE)) yield return s;
		Assert.Null(Global.enemy.GetComponent<AutoPlayer>());
		foreach(var s in Wait(0.5f)) yield return s;
	}

	// alice walks right on the pad; each side notes where alice's fighter stands.
	static IEnumerable<bool> QuickMatch(object[] args)
	{
		var seen = (Dictionary<string, float>)args[2];
		foreach(var s in Fight(args)) yield return s;
		bool alice = (string)args[1] == "alice";
		if(alice)
		{
			Play.Command("press JoyMove");
			Play.Command("drag JoyMove 30 0");
		}
		foreach(var s in Wait(0.5f)) yield return s;
		if(alice) Play.Command("release JoyMove");
		foreach(var s in Wait(1f)) yield return s;
		BasePlayer fighter = alice ? Global.player : Global.enemy;
		lock(seen) seen[(string)args[1]] = fighter.transform.position.x;
	}

	// bob quits the game mid-fight. In VS World alice fights on against the CPU; a friend match
	// (args[2]) ends with the disconnection popup, and after it the lobby goes on to the mode select.
	static IEnumerable<bool> Quitting(object[] args)
	{
		bool friend = (bool)args[2];
		foreach(var s in Fight(args, friend)) yield return s;
		if((string)args[1] == "bob")
		{
			Application.Quit();
			Engine.Reset();
			yield break;
		}
		if(friend)
		{
			foreach(var s in ClosePopup()) yield return s;
			foreach(var s in Next(1)) yield return s;
			foreach(var s in Until(() => Ready)) yield return s;
			Assert.Equal(LobiViewStates.PlaySelect, SingleInstance<LobiView>.Instance.ViewState);
			yield break;
		}
		foreach(var s in Until(() => Global.enemy.GetComponent<AutoPlayer>() != null)) yield return s;
		Assert.Equal(GameState.BATTLE, GameScene.currentState);
	}

	// The disconnection popup, closed once it has popped up.
	static IEnumerable<bool> ClosePopup()
	{
		foreach(var s in Until(() => Scenes.GetActiveScene<ErrorPoupWindow>() != null)) yield return s;
		foreach(var s in Wait(0.5f)) yield return s;
		Play.Command("send ErrorPoupWindow Close");
	}

	// bob's answer to alice's invitation (the window's button Close or OnOK), once it shows who invites.
	static IEnumerable<bool> Answer(string button)
	{
		foreach(var s in Until(() => Scenes.GetActiveScene<InvArrivedWindow>() != null)) yield return s;
		foreach(var s in Wait(0.5f)) yield return s;
		Assert.Equal("from alice", Scenes.GetActiveScene<InvArrivedWindow>().InviterName.text);
		Play.Command("send InvArrivedWindow " + button);
		foreach(var s in Until(() => Scenes.GetActiveScene<InvArrivedWindow>() == null)) yield return s;
	}

	// What the lobby's Invite button starts: a friend match with the selected character.
	static void Invite()
	{
		var lobby = SingleInstance<LobiView>.Instance;
		var user = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
		lobby.SendMessage("PlayGame", new NewGameParams { NewGameType = NewGameTypes.Invite, NickName = user.NickName, CharaData = lobby.CharaData });
	}

	// alice invites bob twice: bob declines the first invitation, which ends alice's wait with the
	// disconnection popup, and accepts the second.
	static IEnumerable<bool> Inviter(object[] args)
	{
		foreach(var s in Lobby(args)) yield return s;
		foreach(var s in Until(() => Ready)) yield return s;
		Invite();
		foreach(var s in ClosePopup()) yield return s;
		foreach(var s in Until(() => Scenes.currentMainScene == typeof(LobiScene) && Ready)) yield return s;
		Invite();
		foreach(var s in VsScreen("BOB")) yield return s;
	}

	static IEnumerable<bool> Invited(object[] args)
	{
		foreach(var s in Lobby(args)) yield return s;
		foreach(var s in Answer("Close")) yield return s;
		foreach(var s in Answer("OnOK")) yield return s;
		foreach(var s in Next(1)) yield return s;
		foreach(var s in VsScreen("ALICE")) yield return s;
	}

	[Fact]
	public void TwoPlayersMeetThroughTheRelayAndAWalkOnOneSideIsSeenOnTheOther()
	{
		using(var server = new Server())
		{
			var seen = new Dictionary<string, float>();
			Run(Load(QuickMatch, server.Url, "alice", seen), Load(QuickMatch, server.Url, "bob", seen));
			Assert.Equal(seen["alice"], seen["bob"], 3);
		}
	}

	[Fact]
	public void WhenThePeerQuitsMidFightTheCpuTakesOver()
	{
		using(var server = new Server())
		{
			Run(Load(Quitting, server.Url, "alice", false), Load(Quitting, server.Url, "bob", false));
		}
		using(var server = new Server())
		{
			Run(Load(Quitting, server.Url, "alice", true), Load(Quitting, server.Url, "bob", true));
		}
	}

	[Fact]
	public void AFriendsInvitationIsShownDeclinedThenAccepted()
	{
		using(var server = new Server())
		{
			Run(Load(Inviter, server.Url, "alice"), Load(Invited, server.Url, "bob"));
		}
	}

	// A session's unreliable packets each carry the last (up to six) payloads; here each payload is
	// its packet's number, on the input channel.
	class Peer : ConnectionHandler, IMessageListener
	{
		public List<int> Got = new List<int>();
		public int Lost;
		public void OnInitConnect() {}
		public void SetupProcess(float progress) {}
		public void OnConnected() {}
		public void OnConnectAbord() {}
		public void OnLeftRoom() {}
		public NetworkMessageChannel Channel { get { return NetworkMessageChannel.INPUT; } }
		public void OnMessageReceived(byte[] data) { Got.Add(data[0]); }
		public void OnMessageLost() { Lost++; }
	}

	static byte[] Packet(int seq)
	{
		int history = Math.Min(seq, 6);
		var packet = new List<byte> { 0, (byte)seq, (byte)history };
		for(int i = seq - history + 1; i <= seq; i++) packet.AddRange(new byte[] { (byte)NetworkMessageChannel.INPUT, 1, (byte)i });
		return packet.ToArray();
	}

	// Packets 4 to 11 are lost, more than a packet's history holds: the loss is told once, and the
	// session goes on from packet 12 with what its history still holds.
	[Fact]
	public void AfterALossLongerThanTheHistoryTheSessionTakesTheNextPackets()
	{
		var peer = new Peer();
		var session = new RealtimeSession(peer, null);
		session.RegisterListener(peer);
		foreach(int seq in new[] { 1, 2, 3, 12, 13, 14 }) session.OnRealTimeMessageReceived(false, "2", Packet(seq));
		Assert.Equal(new[] { 1, 2, 3, 7, 8, 9, 10, 11, 12, 13, 14 }, peer.Got);
		Assert.Equal(1, peer.Lost);
	}
}
