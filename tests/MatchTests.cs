using System;
using System.IO;
using Beltelio;
using UnityEngine;
using Xunit;

// Fights against the CPU: the waiting room's fallback, the VS screen, the fight and the result screen.
public class MatchTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }

	// A first run up to the lobby, signed in and named.
	static void EnterLobby(string server)
	{
		Play.Boot(server);
		Play.Until(() => Scenes.GetScene<TopScene>() != null && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
		Play.Command("send TopScene OnLoginButtonClick");
		Play.Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null);
		Play.Wait(0.5f);
		Play.Command("input NickNameSettingWindow/UserName hero");
		Play.Command("send NickNameSettingWindow OnOK");
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene) && !SingleInstance<LobiView>.Instance.IsFading);
	}

	// What the lobby's VS World button starts: a quick match with the selected character.
	static void VsWorld()
	{
		var lobby = SingleInstance<LobiView>.Instance;
		var data = Singleton<ApplicationDataLoader>.Instance.AppData;
		lobby.SendMessage("PlayGame", new NewGameParams { NewGameType = NewGameTypes.QuickMatch, NickName = data.UserData.NickName,
			CharaData = lobby.CharaData, Win = data.SessionData.WorldWins, HighScore = data.SessionData.WHighScore });
	}

	// With no second player, VS World falls back to the CPU at the matching timeout (the server's
	// setting) and the VS screen shows both sides: names, wins, high scores and models.
	[Fact]
	public void VsWorldWithNoPeerFallsBackToTheCpuOnTheVsScreen()
	{
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "1"))
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0]);
				VsWorld();
				Play.Until(() => Scenes.GetActiveScene<MatchingScene>() != null, 20);
				var vs = Scenes.GetActiveScene<MatchingScene>().GetComponent<MatchingAnim>();
				Play.Wait(0.5f);
				Assert.Equal("HERO", vs.SelfName.text);
				Assert.NotEqual("", vs.RivalName.text);
				Assert.Equal(0, vs.SelfWin.number);
				Assert.InRange(vs.RivalWin.number, 10, 100);
				Assert.InRange(vs.RivalHighScore.number, 4000, 8000);
				Assert.Equal(2, vs.Pivot.childCount);
			}, server.Url);
		}
	}
}
