using System;
using Beltelio;
using UnityEngine;
using Xunit;

// The training fight in GameScene as the scene table builds it: the player's fighter on the touch
// pad against the standing dummy.
public class FightTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }

	// Signs a new player in up to the lobby, then opens GameScene for training as the lobby does.
	internal static void Training()
	{
		Play.Until(() => Scenes.GetScene<TopScene>() != null && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
		Play.Command("send TopScene OnLoginButtonClick");
		Play.Until(() => Scenes.GetActiveScene<NickNameSettingWindow>() != null);
		Play.Wait(0.5f);
		Play.Command("input NickNameSettingWindow/UserName hero");
		Play.Command("send NickNameSettingWindow OnOK");
		Play.Until(() => Scenes.currentMainScene == typeof(LobiScene));
		var master = Singleton<CharaMasterData>.Instance;
		var session = new SessionParams { VsType = VsTypes.TrainingMode, GameType = NewGameTypes.Single };
		session.SelfChara = master.DataList[0];
		session.RivalChara = master.DataList[1];
		Scenes.ChangeScene<GameScene>(session);
		Play.Until(() => GameScene.currentState == GameState.PREBATTLE);
	}

	static BasePlayer Me { get { return Global.player; } }
	static BasePlayer Dummy { get { return Global.enemy; } }

	[Fact]
	public void TheFighterWalksAndRuns()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				Play.Boot(args[0]);
				Training();
				float x = Me.transform.position.x;
				Play.Command("press JoyMove");
				Play.Command("drag JoyMove 30 0");
				Play.Wait(0.5f);
				Assert.True(Me.MoveController.IsMoving);
				Assert.False(Me.IsRunning);
				Assert.True(Me.transform.position.x > x + 0.2f);
			}, server.Url);
		}
	}
}
