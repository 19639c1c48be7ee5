using System;
using Beltelio;
using UnityEngine;
using Xunit;
using static Play;

// Fights against the CPU: the waiting room's fallback, the VS screen, the fight and the result screen.
public class MatchTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }

	// The lobby's Next button twice: to the play modes, then VS World (the first mode).
	static void VsWorld()
	{
		Play.Command("send LobiView OnNext");
		Play.Until(() => InLobby);
		Play.Command("send LobiView OnNext");
	}

	// With no second player, VS World falls back to the CPU at the matching timeout (the server's
	// setting) and the VS screen shows both sides: names, wins, high scores and models. The CPU may
	// take the player's character (it does with this seed) in another costume: the player's stays.
	[Fact]
	public void VsWorldWithNoPeerFallsBackToTheCpuOnTheVsScreen()
	{
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "1"))
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0]);
				CharaData self = SingleInstance<LobiView>.Instance.CharaData;
				UnityEngine.Random.seed = 1;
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
				Assert.Equal(0, self.TexId);
			}, server.Url);
		}
	}

	// Runs a VS World match with no second player up to the fight against the CPU.
	static void FightCpu()
	{
		VsWorld();
		Play.Until(() => Scenes.currentMainScene == typeof(GameScene), 20);
	}

	static bool InLobby { get { return Scenes.currentMainScene == typeof(LobiScene) && SingleInstance<LobiView>.Instance != null && !SingleInstance<LobiView>.Instance.IsFading; } }

	static bool Over { get { return GameScene.currentState == GameState.WIN || GameScene.currentState == GameState.LOSE; } }

	// The CPU (at the level of the AI data's row for a new player) moves and attacks on its own
	// until the round ends in a win or a loss, which the result screen then counts. Stopped in its
	// defensive routine (IDLE02) and started again, it still does.
	[Fact]
	public void TheCpuFightsOnItsOwnUntilTheRoundEndsInAWinOrALoss()
	{
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "1"))
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0]);
				FightCpu();
				Play.Until(() => GameScene.currentState == GameState.BATTLE, 10);
				Vector3 start = Global.enemy.transform.position;
				Play.Until(() => Global.enemy.GetComponent<AutoPlayer>() != null);
				Assert.Equal(2, Global.enemy.GetComponent<AutoPlayer>().Level);
				Play.Wait(0.1f);
				Global.enemy.GetComponent<AutoPlayer>().StartCoroutine("IDLE02");
				GameScene.StopEnemyAI();
				GameScene.UseEnemyAI();
				Play.Until(() => Over, 70);
				Assert.NotEqual(start, Global.enemy.transform.position);
				Assert.True(Global.player.HPController.HP < 100);
				Play.Until(() => InLobby, 20);
				Assert.Equal(1, Singleton<ApplicationDataLoader>.Instance.AppData.SessionData.WordBattles);
			}, server.Url);
		}
	}

	// At time up the side with more HP left wins; even HP is a loss.
	[Fact]
	public void TimeUpWithEvenHpIsALoss()
	{
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "1"))
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0]);
				FightCpu();
				UnityEngine.Object.FindObjectOfType<TimerController>().TimeLimit = 0.05f;
				Play.Until(() => Over, 3);
				Assert.Equal(GameState.LOSE, GameScene.currentState);
				Assert.Equal(Global.player.HPController.HP, Global.enemy.HPController.HP);
			}, server.Url);
		}
	}

	// A win's result: points counted up, the VS World record, coins, leaderboard and achievements,
	// a heart used and the slot saved to the cloud (read back on the next run). Change goes back to
	// character select; Retry replays the last set-up.
	[Fact]
	public void AWinsResultIsCountedSavedAndReadBackThenChangeAndRetry()
	{
		using(var server = new Server("--STATUS_MATCHINGTIMEOUT", "1"))
		{
			string dataDir = NewDataDir();
			string output = Play.Output(() => Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				var data = Singleton<ApplicationDataLoader>.Instance.AppData;
				int coins = data.UserData.FreeCoins, hearts = data.UserData.TotalHearts();
				FightCpu();
				GameScene.Win(1500, 800, 2000);
				Play.Until(() => InLobby, 20);
				var result = SingleInstance<ResultView>.Instance;
				Assert.Equal(4300, result.TotalPoint.Number);
				Assert.Equal(43, result.TotalCoin.Number);
				Assert.Equal(coins + 43, data.UserData.FreeCoins);
				Assert.Equal(new[] { 1, 1, 1, 4300, 0 }, new[] { data.SessionData.WordBattles, data.SessionData.WorldWins,
					data.SessionData.WStreakWins, data.SessionData.WHighScore, data.SessionData.FriendBattles });
				Assert.Equal(hearts - 1, data.UserData.TotalHearts());
				Play.Command("send LobiView OnChange");
				Play.Until(() => InLobby);
				Assert.False(result.gameObject.activeSelf);
				Assert.True(SingleInstance<CharaSelector>.Instance.gameObject.activeSelf);
			}, server.Url, dataDir));
			Assert.Contains("[PlayGames] Score 4300 posted", output);
			Assert.Contains("[PlayGames] Achievement", output);
			Assert.Contains("[ResultView]: Save data to clound success=True", output);

			Play.Fresh(args =>
			{
				Play.Boot(args[0], args[1]);
				Play.Until(() => InLobby, 20);
				var data = Singleton<ApplicationDataLoader>.Instance.AppData;
				Assert.Equal(AppData.CreateDefaultAppData().UserData.FreeCoins + 43, data.UserData.FreeCoins);
				Assert.Equal(1, data.SessionData.WorldWins);
				FightCpu();
				GameScene.Lose(0, 0, 0);
				Play.Until(() => InLobby, 20);
				Assert.Equal(new[] { 2, 1, 0 }, new[] { data.SessionData.WordBattles, data.SessionData.WorldWins, data.SessionData.WStreakWins });
				Assert.Equal("score_num_0", SingleInstance<ResultView>.Instance.TotalCoin.GetComponentInChildren<UISprite>().spriteName);
				Play.Command("send LobiView OnRetry");
				Play.Until(() => Scenes.currentMainScene == typeof(WaitingScene));
			}, server.Url, dataDir);
		}
	}
}
