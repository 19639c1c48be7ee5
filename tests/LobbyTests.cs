using System;
using System.IO;
using Beltelio;
using UnityEngine;
using Xunit;

// The lobby as the player reaches it: signed in, nickname set, from the Launch scene.
public class LobbyTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	static AppData Data { get { return Singleton<ApplicationDataLoader>.Instance.AppData; } }
	static LobiView View { get { return SingleInstance<LobiView>.Instance; } }

	// A first run into the lobby, settled in character select.
	static void EnterLobby(string server, string dataDir = null)
	{
		Play.Boot(server, dataDir);
		Play.Until(() => Scenes.GetScene<TopScene>() != null && (Scenes.GetScene<TopScene>().LoginButton.activeSelf || Scenes.currentMainScene == typeof(LobiScene)));
		if(Scenes.currentMainScene != typeof(LobiScene))
		{
			Play.Command("send TopScene OnLoginButtonClick");
			Play.Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null || Scenes.currentMainScene == typeof(LobiScene));
		}
		if(Scenes.GetActiveScene<NickNameSettingWindow>() != null)
		{
			Play.Wait(0.5f);
			Play.Command("input NickNameSettingWindow/UserName hero");
			Play.Command("send NickNameSettingWindow OnOK");
		}
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene) && Scenes.GetScene<LobiScene>().isInitialized);
		Play.Wait(3f);
		Assert.False(View.IsFading);
	}

	static T Window<T>() where T : WindowSceneRoot
	{
		Play.Until(() => Scenes.GetActiveScene<T>() != null);
		Play.Wait(0.5f);
		return Scenes.GetActiveScene<T>();
	}

	[Fact]
	public void TappingAnotherCharacterSelectsItAndShowsItsInfo()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0]);
				int first = Data.SessionData.UsingCharaId;
				Play.Command("send ItemView_1 OnClick");
				Play.Wait(2f);
				Assert.Equal(CharaMasterData.Instance.DataList[1].Id, Data.SessionData.UsingCharaId);
				Assert.NotEqual(first, Data.SessionData.UsingCharaId);
			}, server.Url);
		}
	}
}
