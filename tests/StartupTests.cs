/*
 * Boots the game in fresh loads against a Server started with status settings and follows
 * TopScene's start-up. Each test goes through sign-in and the nickname, or through a popup whose
 * close quits. A second load on the same data folder checks what the first one saved.
 */
using System;
using System.IO;
using Beltelio;
using UnityEngine;
using Xunit;
using static Play;

// The start-up as TopScene runs it from the Launch scene, against the stand-in server.
public class StartupTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	static UserData User { get { return Singleton<ApplicationDataLoader>.Instance.AppData.UserData; } }

	// A first run up to the nickname window: silent sign-in fails, the login button signs in.
	static void SignIn()
	{
		Play.Until(() => Scenes.GetScene<TopScene>() != null && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
		Play.Command("send TopScene OnLoginButtonClick");
	}

	[Fact]
	public void FirstRunSignsInAsksTheNicknameAndEntersTheLobbyThenASecondRunReadsItBack()
	{
		// The matching time-out set on the server shows up in ApplicationVersion during the first
		// run.
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "40"))
		{
			string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Play.Fresh(FirstRun, server.Url, dataDir);
			Play.Fresh(SecondRun, server.Url, dataDir);
		}
	}

	static void FirstRun(string[] args)
	{
		Play.Boot(args[0], args[1]);
		SignIn();
		Window<NickNameSettingWindow>();
		Assert.Equal(40, Singleton<ApplicationVersion>.Instance.MatchingTimeOut);
		// A one-letter name leaves the nickname window open; "hero" is then stored as HERO.
		Play.Command("input NickNameSettingWindow/UserName a");
		Play.Command("send NickNameSettingWindow OnOK");
		Play.Wait(0.5f);
		Assert.NotNull(Scenes.GetActiveScene<NickNameSettingWindow>());
		Play.Command("input NickNameSettingWindow/UserName hero");
		Play.Command("send NickNameSettingWindow OnOK");
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene));
		Assert.Equal("HERO", User.NickName);
		Assert.NotEmpty(Singleton<CharaMasterData>.Instance.DataList);

		// The 500 extra coins are saved so the second run can check them against the default save
		// plus 500.
		User.FreeCoins += 500;
		bool saved = false;
		Singleton<ApplicationDataLoader>.Instance.Save(ok => saved = ok);
		Play.Until(() => saved);
	}

	static void SecondRun(string[] args)
	{
		Play.Boot(args[0], args[1]);
		// The second run must reach the lobby with no login tap or nickname window, or the wait
		// times out.
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene));
		Assert.Equal("HERO", User.NickName);
		Assert.Equal(AppData.CreateDefaultAppData().UserData.FreeCoins + 500, User.FreeCoins);
	}

	[Fact]
	public void AnUnreadableCloudSaveOpensTheSupportPopupWhoseCloseSignsOutAndQuits()
	{
		using(var server = new Server())
		{
			string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Play.Fresh(args =>
			{
				Play.Boot(args[0], args[1]);
				SignIn();
				Window<NickNameSettingWindow>().UserName.value = "HERO";
				Play.Command("send NickNameSettingWindow OnOK");
				Play.Until(() => Scenes.currentMainScene == typeof(LobiScene));
			}, server.Url, dataDir);
			// Every slot file under the folder is overwritten with text that cannot be read as a
			// save.
			foreach(string slot in Directory.GetFiles(dataDir, "slot*", SearchOption.AllDirectories))
				File.WriteAllText(slot, "not a save");

			Play.Fresh(args =>
			{
				Play.Boot(args[0], args[1]);
				Assert.Equal("error_data_resolve_failed_explain_text", Window<SupportPoupWindow>().UILocalize.key);
				Play.Command("send SupportPoupWindow Close");
				Play.Until(() => Engine.QuitRequested);
			}, server.Url, dataDir);
			// The third run waits for the login button, which shows that closing the support popup
			// signed the player out.
			Play.Fresh(args =>
			{
				Play.Boot(args[0], args[1]);
				SignIn();
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void AnotherVersionOpensTheDownloadWindowWhichOpensTheStoreAndQuits()
	{
		using(var server = new Server("--STATUS_VERSION", "1.0.1"))
		{
			// The game's printed output is captured around the whole load, so the store link
			// opened by OK can be matched.
			string output = Play.Output(() => Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				SignIn();
				Window<DownLoadWindow>();
				Play.Command("send DownLoadWindow OnOK");
				Play.Until(() => Engine.QuitRequested);
			}, server.Url));
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details", output);
		}
	}

	[Fact]
	public void MaintenanceOpensItsPopupAndClosingItQuits()
	{
		using(var server = new Server("--STATUS_MAINTENANCE", "1"))
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				SignIn();
				Assert.Equal("maintain_notice_explain_text", Window<ErrorPoupWindow>().UILocalize.key);
				Play.Command("send ErrorPoupWindow Close");
				Play.Until(() => Engine.QuitRequested);
			}, server.Url);
		}
	}

	[Fact]
	public void WithNoServerTheNetworkPopupOpensAndClosingItQuits()
	{
		Play.Fresh(_ =>
		{
			// The test expects no server on this address, so start-up stays on TopScene and shows
			// the network popup.
			Play.Boot("http://127.0.0.1:1");
			Assert.Equal("error_network_not_avaiable_explain_text", Window<ErrorPoupWindow>().UILocalize.key);
			Assert.Equal(typeof(TopScene), Scenes.currentMainScene);
			Play.Command("send ErrorPoupWindow Close");
			Play.Until(() => Engine.QuitRequested);
		});
	}
}
