using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Beltelio;
using UnityEngine;
using Xunit;
using static Play;

// Hearts, coins and the coin shop, run from the lobby against the stand-in server and billing.
public class ShopTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	static UserData User { get { return Singleton<ApplicationDataLoader>.Instance.AppData.UserData; } }
	static SessionData Session { get { return Singleton<ApplicationDataLoader>.Instance.AppData.SessionData; } }
	static InfoHeart Hearts { get { return SingleInstance<TopbarView>.Instance.InfoHeart; } }

	// Saved hearts, coins and the time the heart clock counts from, as start-up loads them.
	static void Save(int freeHearts, int coins, double secondsAgo)
	{
		User.FreeHearts = freeHearts;
		User.FreeCoins = coins;
		// The clock's start is moved back secondsAgo from now, in ticks. With 650 seconds the next
		// run expects two hearts back and the timer showing 04:, the count to the third heart.
		Session.LastTimeInterval = (UTCTime.Now - TimeSpan.FromSeconds(secondsAgo)).Ticks;
		// Reloaded so the manager takes up the values just set, as a start-up would.
		Singleton<StaminaManager>.Instance.Load();
		bool saved = false;
		// Only a true result ends the wait, so a failed save runs on until Play.Until times out
		// after ten seconds.
		Singleton<ApplicationDataLoader>.Instance.Save(ok => saved = ok);
		Play.Until(() => saved);
	}

	// The lobby's Next button on the play select view, where VS World is the first mode.
	static void PlayVsWorld()
	{
		// The wait lets the view settle before the next tap. The first call moves from character
		// select to play select, and later calls start VS World.
		Play.Command("send LobiView OnNext");
		Play.Wait(1f);
	}

	static int HeartIcons()
	{
		// Only active icons count, so hearts beyond the icons show in ExtraNum: ten hearts show
		// five icons.
		return Hearts.HeartIcons.Count(icon => icon.gameObject.activeSelf);
	}

	// The billing stand-in's state, which only the tests change: paid, and the purchases it holds.
	static void Billing(bool paid, params string[] owned)
	{
		// The owned list is appended to, so purchases given in one call stay alongside those from
		// earlier calls in the same load.
		typeof(GoogleIAB).GetField("paid", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, paid);
		((List<string>)typeof(GoogleIAB).GetField("owned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).AddRange(owned);
	}

	[Fact]
	public void HeartsComeBackFromTheSavedTimeAcrossRunsAndAFinishedMatchUsesOne()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			// Three loads on one folder act as three runs. A new player has five hearts, and this
			// run saves none, with the clock 650 seconds back.
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(5, User.TotalHearts());
				Save(0, 0, 650);
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				StaminaManager stamina = Singleton<StaminaManager>.Instance;
				Assert.Equal(2, User.TotalHearts());
				Assert.Equal(2, HeartIcons());
				Assert.StartsWith("04:", Hearts.TimerLabel.text);

				bool used = false;
				// Using a heart leaves the timer at 04:, so the running count goes on. The second
				// use, which has no callback, empties the hearts and IsEnough turns false.
				stamina.OnEndGame(ok => used = ok);
				Play.Wait(0.5f);
				Assert.True(used);
				Assert.Equal(1, User.TotalHearts());
				Assert.Equal(1, HeartIcons());
				Assert.StartsWith("04:", Hearts.TimerLabel.text);
				stamina.OnEndGame();
				Play.Wait(0.5f);
				Assert.False(stamina.IsEnough);
				Assert.Equal(0, HeartIcons());
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(0, User.TotalHearts());
				Assert.StartsWith("04:", Hearts.TimerLabel.text);
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void WithoutHeartsVsWorldOpensTheCountdownWindowWhoseExchangeNeedsCoinsThenAddsAHeartThatStays()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				// No hearts, no coins and the clock 10 seconds back, so VS World opens the
				// countdown window.
				Save(0, 0, 10);
				PlayVsWorld(); // character select to play select
				PlayVsWorld();
				HeartInSufficientWindow window = Window<HeartInSufficientWindow>();
				Assert.StartsWith("04:", window.WaitForText.text);
				Play.Command("send HeartInSufficientWindow/item_1 OnItemClick");
				Closed<HeartInSufficientWindow>();
				Window<CoinInSufficientTempWindow>();
				Play.Command("send CoinInSufficientTempWindow OnOK");
				Closed<CoinInSufficientTempWindow>();

				// Set in memory only: item_1 takes 100 of the 150 coins for one heart.
				User.FreeCoins = 150;
				PlayVsWorld();
				Window<HeartInSufficientWindow>();
				Play.Command("send HeartInSufficientWindow/item_1 OnItemClick");
				Window<ExchangeHeartConfirmWindow>();
				Play.Wait(1f);
				Assert.Equal(50, User.TotalCoins());
				Assert.Equal(1, User.TotalHearts());
				Assert.Equal(1, HeartIcons());
				Assert.True(Singleton<StaminaManager>.Instance.IsEnough);

				// A bought heart is used before the clock moves: the free count comes back as before.
				Singleton<StaminaManager>.Instance.OnEndGame();
				Play.Wait(0.5f);
				Assert.Equal(0, User.TotalHearts());
				Assert.StartsWith("04:", Hearts.TimerLabel.text);
			}, server.Url, NewDataDir());
		}
	}

	[Fact]
	public void TheMenuExchangeIsRefusedOfflineThenSpendsCoinsAddsHeartsAndSavesTheSlot()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				// While the network is off, the exchange opens the network popup and spends
				// nothing.
				Save(5, 1000, 0);
				Play.Command("send MenuPanelView OnExchange");
				Window<ExchangeHeartWindow>();
				Play.Command("network off");
				Play.Command("send ExchangeHeartWindow/item_2 OnItemClick");
				Assert.Equal("error_network_not_avaiable_explain_text", Window<ErrorPoupWindow>().UILocalize.key);
				Assert.Equal(1000, User.TotalCoins());
				Play.Command("send ErrorPoupWindow Close");
				Closed<ErrorPoupWindow>();

				Play.Command("network on");
				// Online, item_2 takes 400 coins for five hearts: 1000 becomes 600, and ten hearts
				// show five icons plus the extra count.
				Play.Command("send ExchangeHeartWindow/item_2 OnItemClick");
				Window<ExchangeHeartConfirmWindow>();
				Assert.Equal(600, User.TotalCoins());
				Assert.Equal(10, User.TotalHearts());
				Assert.Equal(5, HeartIcons());
				Assert.True(Hearts.ExtraNum.gameObject.activeSelf);
				// The load ends only after the save succeeds, so the next run reads back 600 coins
				// and ten hearts.
				Play.Until(() => Singleton<ApplicationDataLoader>.Instance.IsSaveSuccess);
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(600, User.TotalCoins());
				Assert.Equal(10, User.TotalHearts());
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void BuyingCoinsUnpaidFailsAndKeepsTheCoinsWhileAPaidPurchaseCreditsSavesAndConsumes()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.True(Singleton<ShopManager>.Instance.IsInitSuccess);
				// The shortfall window is added directly, and its OK opens the coin shop. Unpaid,
				// item_1 ends in a popup and credits nothing.
				Scenes.AddScene<CoinInSufficientWindow>();
				Window<CoinInSufficientWindow>();
				Play.Command("send CoinInSufficientWindow OnOK");
				Window<BuyCoinWindow>();
				Assert.Equal("$0.99", Singleton<PurchaseManager>.Instance.Products["coin_1000"].TextPrice);
				Play.Command("send BuyCoinWindow/item_1 OnItemClick");
				Window<ErrorPoupWindow>();
				Assert.Equal(0, User.TotalCoins());
				Play.Command("send ErrorPoupWindow Close");
				Closed<ErrorPoupWindow>();

				Billing(true);
				// Paid, item_2 credits 5500 coins, and the empty owned list shows the purchase was
				// consumed.
				Play.Command("send BuyCoinWindow/item_2 OnItemClick");
				Window<BuyCoinConfirmWindow>();
				Assert.Equal(5500, User.TotalCoins());
				Assert.Empty((List<string>)typeof(GoogleIAB).GetField("owned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
				Play.Command("send BuyCoinConfirmWindow OnPrev");
				Closed<BuyCoinConfirmWindow>();
				Play.Command("send BuyCoinWindow OnPrev");
				Closed<BuyCoinWindow>();
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(5500, User.TotalCoins());
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void StartUpCreditsAndConsumesAPurchaseLeftInTheStoreThenEntersTheLobby()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(0, User.TotalCoins());
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				// Set before boot so the start-up finds coin_1000 still owned. The start-up
				// credits 1000 paid coins and consumes it, and the third run reads the 1000 back.
				Billing(false, "coin_1000");
				EnterLobby(args[0], args[1]);
				Assert.Equal(1000, User.PaidCoins);
				Assert.True(Singleton<ShopManager>.Instance.IsInitSuccess);
				Assert.Empty((List<string>)typeof(GoogleIAB).GetField("owned", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null));
			}, server.Url, dataDir);
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(1000, User.TotalCoins());
			}, server.Url, dataDir);
		}
	}
}
