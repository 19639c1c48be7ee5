using System;
using System.IO;
using System.Linq;
using Beltelio;
using UnityEngine;
using Xunit;

// The lobby as the player reaches it from the Launch scene, signed in against the stand-in server.
public class LobbyTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	static UserData User { get { return Singleton<ApplicationDataLoader>.Instance.AppData.UserData; } }
	static SessionData Session { get { return Singleton<ApplicationDataLoader>.Instance.AppData.SessionData; } }
	static LobiView View { get { return SingleInstance<LobiView>.Instance; } }
	static CharaData Chara(int index) { return CharaMasterData.Instance.DataList[index]; }

	static string NewDataDir()
	{
		return Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	}

	// Boots on the data folder and enters the lobby (signing in and naming the player on a first
	// run), until character select has faded in.
	static void EnterLobby(string server, string dataDir)
	{
		Play.Boot(server, dataDir);
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene) || Scenes.GetScene<TopScene>() != null && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
		if(Scenes.currentMainScene != typeof(LobiScene))
		{
			Play.Command("send TopScene OnLoginButtonClick");
			Play.Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null);
			Play.Wait(0.5f);
			Play.Command("input NickNameSettingWindow/UserName hero");
			Play.Command("send NickNameSettingWindow OnOK");
		}
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene) && Scenes.GetScene<LobiScene>().isInitialized);
		Play.Until(() => SingleInstance<CharaSelector>.Instance.gameObject.activeSelf && !View.IsFading);
		Play.Wait(1f);
	}

	static T Window<T>() where T : WindowSceneRoot
	{
		Play.Until(() => Scenes.GetActiveScene<T>() != null);
		Play.Wait(0.5f);
		return Scenes.GetActiveScene<T>();
	}

	static void Closed<T>() where T : WindowSceneRoot
	{
		Play.Until(() => Scenes.GetActiveScene<T>() == null);
	}

	static void Send(string line, float wait = 1f)
	{
		Play.Command(line);
		Play.Wait(wait);
	}

	static string ShopItem { get { return SingleInstance<NavBarShop>.Instance.ShopItem.name; } }

	// What the game prints while body runs.
	static string Output(Action body)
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

	[Fact]
	public void TappingACharacterSelectsItAndShowsItsBackgroundNameStatsAndCostumes()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("send ItemView_2 OnClick");
				CharaData chara = Chara(2);
				Assert.Equal(chara.Id, Session.UsingCharaId);
				Assert.Equal(string.Format("name_{0}@sprite", chara.Id + 1), SingleInstance<CharaInfoView>.Instance.InfoName.Value);
				Assert.Equal("bg_" + chara.BackGroundId, SingleInstance<BackgroundView>.Instance.Background.mainTexture.name);
				Assert.Equal(chara.Attack, SingleInstance<CharaInfoView>.Instance.AttackSlider.Value);
				Assert.Equal(chara.Speed, SingleInstance<CharaInfoView>.Instance.SpeedSlider.Value);
				Assert.Equal(chara.Id, SingleInstance<TexSelector>.Instance.TexViews[0].Data.Id);
				Assert.False(SingleInstance<NavBarView>.Instance.BuyButton.gameObject.activeSelf);

				// A character not owned: shown locked with "buy", and not taken into play.
				Send("send ItemView_4 OnClick");
				Assert.NotEqual(Chara(4).Id, Session.UsingCharaId);
				Assert.True(SingleInstance<NavBarView>.Instance.BuyButton.gameObject.activeSelf);
				Assert.True(SingleInstance<CharaSelector>.Instance.ItemViews[4].IsLock);
			}, server.Url, NewDataDir());
		}
	}

	[Fact]
	public void UnlockingACharacterIsRefusedShortOfCoinsOrOfflineElseSpendsCoinsSavesAndReportsTheAchievement()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				int paid = Chara(4).Id;
				Send("send ItemView_4 OnClick");
				Send("send " + ShopItem + " OnItemClick");
				Window<CoinInSufficientTempWindow>();
				Assert.False(User.IsHaveChara(paid));
				Send("key Escape");
				Closed<CoinInSufficientTempWindow>();

				User.FreeCoins = 1500;
				Send("network off");
				Send("send " + ShopItem + " OnItemClick");
				Assert.Equal("error_network_not_avaiable_explain_text", Window<ErrorPoupWindow>().UILocalize.key);
				Assert.Equal(1500, User.TotalCoins());
				Send("send ErrorPoupWindow Close");
				Send("network on");

				string output = Output(() => Send("send " + ShopItem + " OnItemClick", 4f));
				Assert.Equal(1500 - Chara(4).Price, User.TotalCoins());
				Assert.True(User.IsHaveChara(paid));
				Assert.Equal(paid, Session.UsingCharaId);
				Assert.Contains("[PlayGames] Achievement YOUR_ACHIEVEMENT_ID_FIRST_UNLOCK: unlocked", output);
				Assert.False(SingleInstance<CharaSelector>.Instance.ItemViews[4].IsLock);
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.True(User.IsHaveChara(Chara(4).Id));
				Assert.Equal(1500 - Chara(4).Price, User.TotalCoins());
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void AnOwnedCostumeIsChosenAndAnotherBoughtWithCoinsAndBothAreReadBackOnTheNextRun()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("send ItemView_1 OnClick");
				int id = Chara(1).Id;
				Send("send TexView1 Select");
				Assert.True(SingleInstance<NavBarView>.Instance.BuyButton.gameObject.activeSelf);
				Send("send " + ShopItem + " OnItemClick");
				Window<CoinInSufficientTempWindow>();
				Assert.False(User.IsHaveTex(id, 1));
				Send("key Escape");
				Closed<CoinInSufficientTempWindow>();

				User.FreeCoins = 400;
				Send("send " + ShopItem + " OnItemClick", 4f);
				Assert.True(User.IsHaveTex(id, 1));
				Assert.Equal(400 - Chara(1).Price, User.TotalCoins());
				Assert.Equal(1, User.FindCharaById(id).TexId);
				Assert.StartsWith(Chara(1).Mode + "_1", SingleInstance<CharaView>.Instance.CharacterPivot.GetComponentInChildren<SkinnedMeshRenderer>().material.name);
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				int id = Chara(1).Id;
				Assert.Equal(id, Session.UsingCharaId);
				Assert.True(User.IsHaveTex(id, 1));
				Assert.Equal(1, View.CharaData.TexId);
			}, server.Url, dataDir);
		}
	}
}
