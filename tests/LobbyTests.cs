/*
 * Drives the lobby through text commands sent with Play.Command, each followed by a wait, against
 * a Server whose Url and a data folder from NewDataDir are passed into Play.Fresh. Tests that
 * check persistence run Play.Fresh twice on the same dataDir, quitting or saving in the first run
 * and reading state back after EnterLobby in the second. The static accessors fetch their
 * singletons on every call, so each points at the current run's objects. The cloud-conflict test
 * nests DeviceB's run inside DeviceA's, with GAME_CLOUD_DIR set for the whole test and cleared in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using Beltelio;
using UnityEngine;
using Xunit;
using static Play;

// The lobby as the player reaches it from the Launch scene, signed in against the stand-in server.
public class LobbyTests
{
	static SceneManager Scenes { get { return Singleton<SceneManager>.Instance; } }
	static UserData User { get { return Singleton<ApplicationDataLoader>.Instance.AppData.UserData; } }
	static SessionData Session { get { return Singleton<ApplicationDataLoader>.Instance.AppData.SessionData; } }
	static LobiView View { get { return SingleInstance<LobiView>.Instance; } }
	/// <summary>
	/// Takes a list index, not an id: Chara(4) is the fifth entry, the one shown as ItemView_4.
	/// </summary>
	static CharaData Chara(int index) { return CharaMasterData.Instance.DataList[index]; }

	/// <summary>
	/// Waits one second after each command by default; press and drag steps pass 0 because the
	/// release that follows carries the wait.
	/// </summary>
	static void Send(string line, float wait = 1f)
	{
		Play.Command(line);
		Play.Wait(wait);
	}

	/// <summary>
	/// The shop item's GameObject name, used to address a send command to its OnItemClick.
	/// </summary>
	static string ShopItem { get { return SingleInstance<NavBarShop>.Instance.ShopItem.name; } }

	[Fact]
	public void DraggingOrTappingACharacterSelectsItAndShowsItsBackgroundNameStatsAndCostumes()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("press ItemView_0", 0);
				// Press, drag 100 units left, release: the selection moves from entry 0 to entry
				// 1.
				Send("drag ItemView_0 -100 0", 0);
				Send("release ItemView_0");
				Assert.Equal(Chara(1).Id, Session.UsingCharaId);
				Send("send ItemView_2 OnClick");
				CharaData chara = Chara(2);
				Assert.Equal(chara.Id, Session.UsingCharaId);
				// The name sprite key uses Id + 1, so a character with id 5 is expected to show
				// name_6@sprite.
				Assert.Equal(string.Format("name_{0}@sprite", chara.Id + 1), SingleInstance<CharaInfoView>.Instance.InfoName.Value);
				Assert.Equal("bg_" + chara.BackGroundId, SingleInstance<BackgroundView>.Instance.Background.mainTexture.name);
				Assert.Equal(chara.Attack, SingleInstance<CharaInfoView>.Instance.AttackSlider.Value);
				Assert.Equal(chara.Speed, SingleInstance<CharaInfoView>.Instance.SpeedSlider.Value);
				Assert.Equal(chara.Id, SingleInstance<TexSelector>.Instance.TexViews[0].Data.Id);
				// The lobby model's material must start with the character's Mode followed by
				// costume 0.
				Assert.StartsWith(chara.Mode + "_0", Material());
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
				// The id of entry 4, which the player does not own at first.
				int paid = Chara(4).Id;
				Send("send ItemView_4 OnClick");
				Send("send " + ShopItem + " OnItemClick");
				Window<CoinInSufficientTempWindow>();
				Assert.False(User.IsHaveChara(paid));
				Send("key Escape");
				Closed<CoinInSufficientTempWindow>();

				// Coins are raised to 1500 before going offline, so the refusal below comes from
				// the network, and the total stays at 1500.
				User.FreeCoins = 1500;
				Send("network off");
				Send("send " + ShopItem + " OnItemClick");
				Assert.Equal("error_network_not_avaiable_explain_text", Window<ErrorPoupWindow>().UILocalize.key);
				Assert.Equal(1500, User.TotalCoins());
				Send("send ErrorPoupWindow Close");
				Send("network on");

				// The purchase gets 4 seconds; coins must drop by exactly the character's Price
				// and the output must report the first-unlock achievement.
				string output = Output(() => Send("send " + ShopItem + " OnItemClick", 4f));
				Assert.Equal(1500 - Chara(4).Price, User.TotalCoins());
				Assert.True(User.IsHaveChara(paid));
				Assert.Equal(paid, Session.UsingCharaId);
				Assert.Contains("[PlayGames] Achievement YOUR_ACHIEVEMENT_ID_FIRST_UNLOCK: unlocked", output);
				Assert.False(SingleInstance<CharaSelector>.Instance.ItemViews[4].IsLock);
			}, server.Url, dataDir);

			// A second run on the same dataDir reads the unlock and the coin total back from the
			// saved data.
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.True(User.IsHaveChara(Chara(4).Id));
				Assert.Equal(1500 - Chara(4).Price, User.TotalCoins());
			}, server.Url, dataDir);
		}
	}

	// The material the lobby model wears.
	static string Material()
	{
		// In Unity, renderer.material returns an instanced material whose name gains a suffix,
		// which is why callers compare it with StartsWith.
		return SingleInstance<CharaView>.Instance.CharacterPivot.GetComponentInChildren<SkinnedMeshRenderer>().material.name;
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
				// Costume 1 of entry 1 is not owned, so selecting it shows the buy button.
				Send("send TexView1 Select");
				Assert.True(SingleInstance<NavBarView>.Instance.BuyButton.gameObject.activeSelf);
				Send("send " + ShopItem + " OnItemClick");
				Window<CoinInSufficientTempWindow>();
				Assert.False(User.IsHaveTex(id, 1));
				Send("key Escape");
				Closed<CoinInSufficientTempWindow>();

				// 400 coins cover the costume, which costs the character's Price as the coin check
				// below shows.
				User.FreeCoins = 400;
				Send("send " + ShopItem + " OnItemClick", 4f);
				Assert.True(User.IsHaveTex(id, 1));
				Assert.Equal(400 - Chara(1).Price, User.TotalCoins());
				Assert.Equal(1, User.FindCharaById(id).TexId);
				Assert.StartsWith(Chara(1).Mode + "_1", Material());
				// Entry 2 is chosen before quitting through the confirmation alert, and the next
				// run must read it back as UsingCharaId.
				Send("send ItemView_2 OnClick");
				Send("key Escape");
				Play.Command("alert はい");
				Play.Until(() => Engine.QuitRequested);
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(Chara(2).Id, Session.UsingCharaId);
				// Selecting entry 1 again must show its saved costume 1 after two seconds.
				Send("send ItemView_1 OnClick", 2f);
				Assert.Equal(Chara(1).Id, View.CharaId);
				Assert.True(User.IsHaveTex(Chara(1).Id, 1));
				Assert.Equal(1, View.CharaData.TexId);
				Assert.StartsWith(Chara(1).Mode + "_1", Material());
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void ModesLeadFromPlaySelectToWaitingForAMatchOrToTrainingAndTheFight()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				// OnNext moves from CharaSelect to PlaySelect, where VS_World is the mode first
				// selected.
				Send("send LobiView OnNext");
				Assert.Equal(LobiViewStates.PlaySelect, View.ViewState);
				Assert.Equal(PlayModes.VS_World, View.PlayMode);
				Send("press PlaySelector", 0);
				// A 50-unit drag to the right moves the selection to VS_Friend; the third run's
				// -50 drag gives Traning instead.
				Send("drag PlaySelector 50 0", 0);
				Send("release PlaySelector");
				Assert.Equal(PlayModes.VS_Friend, View.PlayMode);
				Send("send PlaySelector OnItemClick");
				Assert.Equal(LobiViewStates.InvSelect, View.ViewState);
				Assert.True(SingleInstance<NavBarView>.Instance.VsFriendModeTextViews[0].activeSelf);
				Send("send LobiView OnPrev");
				Assert.Equal(LobiViewStates.PlaySelect, View.ViewState);
				Send("send LobiView OnPrev");
				Assert.Equal(LobiViewStates.CharaSelect, View.ViewState);
				Send("send LobiView OnNext");
				Send("send LobiView OnNext");
				// Two OnNext calls return to InvSelect, whose item click loads the WaitingScene
				// level.
				Send("send InvSelector OnItemClick", 0);
				Play.Until(() => Application.loadedLevelName == "WaitingScene");
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("send LobiView OnNext");
				// In this run the default VS_World goes straight to WaitingScene with no invite
				// step.
				Send("send PlaySelector OnItemClick", 0);
				Play.Until(() => Application.loadedLevelName == "WaitingScene");
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("send LobiView OnNext");
				Send("press PlaySelector", 0);
				Send("drag PlaySelector -50 0", 0);
				Send("release PlaySelector");
				Assert.Equal(PlayModes.Traning, View.PlayMode);
				Send("send PlaySelector OnItemClick", 0);
				// Training passes through TutorialScene before the GameScene level loads.
				Play.Until(() => Scenes.currentMainScene == typeof(TutorialScene));
				Play.Until(() => Application.loadedLevelName == "GameScene");
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void BackKeyClosesTheWindowThenTheMenuThenStepsBackThenAsksToQuitWhichSavesAndQuits()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				var menu = SingleInstance<MenuPanelView>.Instance;
				Send("send MenuPanelView OnMenuArrow");
				Assert.True(menu.IsFoldOut);
				Send("send MenuPanelView OnProfile");
				Window<ProfileWindow>();
				Send("key Escape");
				// Escape closes the profile window first while the menu stays folded out; the next
				// Escape folds the menu, and the one after steps back from PlaySelect to
				// CharaSelect.
				Closed<ProfileWindow>();
				Assert.True(menu.IsFoldOut);
				Send("key Escape");
				Assert.False(menu.IsFoldOut);
				Send("send LobiView OnNext");
				Send("key Escape");
				Assert.Equal(LobiViewStates.CharaSelect, View.ViewState);

				Send("send ItemView_2 OnClick");
				// From CharaSelect, Escape opens the quit alert; the first answer keeps the game
				// running, and the second, given after another Escape, quits.
				string output = Output(() => Send("key Escape"));
				Assert.Contains("Alert: ", output);
				Send("alert いいえ");
				Assert.False(Engine.QuitRequested);
				Send("key Escape");
				Play.Command("alert はい");
				Play.Until(() => Engine.QuitRequested);
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Assert.Equal(Chara(2).Id, Session.UsingCharaId);
			}, server.Url, dataDir);
		}
	}

	// The digits a NumberImage draws.
	static string Digits(NumberImage number)
	{
		// Joins the child sprite names with numberPrefixName removed, so two sprites named with
		// that prefix followed by 4 and then 3 read as 43.
		return string.Concat(number.GetComponentsInChildren<UISprite>().Select(d => d.spriteName.Replace(number.numberPrefixName, "")));
	}

	[Fact]
	public void SideMenuOpensProfileHelpGiftSupportMailTermsCommunityAchievementsAndLeaderboard()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				Send("send MenuPanelView OnMenuArrow");
				Send("send MenuPanelView OnProfile");
				var profile = Window<ProfileWindow>();
				Assert.Equal(User.UnlockCharas().ToString(), Digits(profile.NumberOfUnlockChara));
				// The unlocked character count and free coins are read as drawn digits; this new
				// data folder starts with 0 free coins.
				Assert.Equal("0", Digits(profile.NumberOfFreeCoin));
				Send("send ProfileWindow OnOK");
				Closed<ProfileWindow>();

				Send("send MenuPanelView OnHelp");
				Window<HelpWindow1>();
				Send("send HelpWindow1 OnOK");
				Closed<HelpWindow1>();
				Send("send MenuPanelView OnMenuArrow");
				Send("send MenuPanelView OnGift");
				Window<ShareWindow>();
				Send("send ShareWindow OnOK");
				Closed<ShareWindow>();

				Send("send MenuPanelView OnSupport");
				Window<SupportPoupWindow>();
				string output = Output(() => Send("send SupportPoupWindow OnSubmit"));
				Assert.Contains("Email composer: to support@mail.example", output);
				// The attached log file lies inside this run's data folder, args[1].
				Assert.Contains("Email attachment: " + Path.Combine(args[1], "LOG_TEMP_FILE.TXT"), output);
				Assert.Contains("User DisplayName\tplayer1", output);
				Closed<SupportPoupWindow>();

				output = Output(() =>
				{
					Send("send MenuPanelView OnTerm");
					Send("send MenuPanelView OnCommunity");
					Send("send MenuPanelView OnMission");
					Send("send MenuPanelView OnRanking");
				});
				Assert.Contains("OpenURL: http://game.example/terms.html", output);
				Assert.Contains("OpenURL: https://web.lobi.co/category/155566", output);
				Assert.Contains("[PlayGames] Achievements shown", output);
				Assert.Contains("[PlayGames] Leaderboards shown", output);
			}, server.Url, NewDataDir());
		}
	}

	[Fact]
	public void SettingsVolumesApplyToTheMusicPlayingAndAreKeptAcrossRunsAndSignOutReturnsToTheLoginButton()
	{
		using(var server = new Server())
		{
			string dataDir = NewDataDir();
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				// The music source is the one playing clip 1; Single throws unless exactly one
				// source matches.
				AudioSource music = Camera.main.GetComponents<AudioSource>().Single(a => a.isPlaying && a.clip.name == "1");
				Send("send MenuPanelView OnMenuArrow");
				Send("send MenuPanelView OnSetting");
				Window<SettingWindow>();
				Send("drag SettingWindow/BGMSlider -50 0");
				Send("drag SettingWindow/SESlider -70 0");
				// A -50 drag leaves BGM at 0.5 and a -70 drag leaves SE at 0.3, compared to three
				// decimals.
				Assert.Equal(0.5f, music.volume, 3);
				Send("key Escape");
				Closed<SettingWindow>();
				// Sources with no clip are taken as the effect sources, and each must carry the SE
				// volume.
				var effects = Camera.main.GetComponents<AudioSource>().Where(a => a.clip == null).ToList();
				Assert.NotEmpty(effects);
				Assert.All(effects, se => Assert.Equal(0.3f, se.volume, 3));

				Send("send MenuPanelView OnSignOut", 0);
				// Sign-out returns to TopScene; the wait ends once its login button is active as
				// well.
				Play.Until(() => Scenes.currentMainScene == typeof(TopScene) && Scenes.GetScene<TopScene>().LoginButton.activeSelf);
			}, server.Url, dataDir);

			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				// The second run reads both volumes back and applies the BGM volume to the playing
				// music source.
				Assert.Equal(0.5f, SingleInstance<SoundManager>.Instance.BGMVolume, 3);
				Assert.Equal(0.3f, SingleInstance<SoundManager>.Instance.SEVolume, 3);
				Assert.Equal(0.5f, Camera.main.GetComponents<AudioSource>().Single(a => a.isPlaying && a.clip.name == "1").volume, 3);
			}, server.Url, dataDir);
		}
	}

	[Fact]
	public void TheLobbyModelTurnsWhenDraggedAttacksWhenTappedAndJumpsWhenSwipedUp()
	{
		using(var server = new Server())
		{
			Play.Fresh(args =>
			{
				EnterLobby(args[0], args[1]);
				var anim = SingleInstance<CharaAnim>.Instance;
				Quaternion before = anim.Target.localRotation;
				Send("drag CharacterPivot 40 0");
				// A 40-unit horizontal drag turns the model by -20 degrees about y, half the drag
				// distance.
				Assert.Equal(before.eulerAngles.y - 20f, anim.Target.localRotation.eulerAngles.y, 2);

				Send("send CharacterPivot OnClick", 0.1f);
				// During a transition the next state is read, otherwise the current one, so the
				// check holds on either side of the blend.
				int state = anim.Animator.IsInTransition(0) ? anim.Animator.GetNextAnimatorStateInfo(0).nameHash : anim.Animator.GetCurrentAnimatorStateInfo(0).nameHash;
				Assert.True(state == AnimState.Attack || state == AnimState.AttackStrong);
				Play.Wait(2f);
				Send("press CharacterPivot", 0);
				// An upward 30-unit drag between press and release counts as the swipe that sets
				// Jump.
				Send("drag CharacterPivot 0 30", 0);
				Send("release CharacterPivot", 0.1f);
				Assert.True(anim.Animator.GetBool(AnimBool.Jump));
			}, server.Url, NewDataDir());
		}
	}

	// Two data folders (devices) signed in as the same player share the cloud slots: device A loads,
	// device B saves over the slot (coins got, every free heart spent), then A saves (quitting) and
	// its save is merged with B's.
	[Fact]
	public void ASaveOverASlotThatAnotherDeviceChangedIsMergedThroughOnStateConflict()
	{
		using(var server = new Server())
		{
			Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", NewDataDir());
			try
			{
				// DeviceA receives the server URL, its own data folder and, as args[2], the folder
				// DeviceB will use.
				Play.Fresh(DeviceA, server.Url, NewDataDir(), NewDataDir());
				// A third data folder shows the result: B's 500 coins and 0 hearts together with
				// A's choice of entry 2.
				Play.Fresh(args =>
				{
					EnterLobby(args[0], args[1]);
					Assert.Equal(500, User.FreeCoins);
					Assert.Equal(0, User.FreeHearts);
					Assert.Equal(Chara(2).Id, Session.UsingCharaId);
				}, server.Url, NewDataDir());
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", null);
			}
		}
	}

	static void DeviceA(string[] args)
	{
		EnterLobby(args[0], args[1]);
		// DeviceB runs to completion inside A's session after A has loaded, so A's later save
		// meets a slot changed since A read it.
		Play.Fresh(DeviceB, args[0], args[2]);
		Send("send ItemView_2 OnClick");
		string output = Output(() =>
		{
			Send("key Escape");
			Play.Command("alert はい");
			Play.Until(() => Engine.QuitRequested);
		});
		// The quitting save must report the slot changed on another device.
		Assert.Contains("[PlayGames] Cloud slot 0 changed on another device", output);
	}

	static void DeviceB(string[] args)
	{
		EnterLobby(args[0], args[1]);
		Assert.Equal("HERO", User.NickName);
		User.FreeCoins = 500;
		User.FreeHearts = 0; // the five free hearts spent: the next comes back 5 minutes from now
		Session.LastTimeInterval = UTCTime.Now.Ticks;
		bool saved = false;
		// Save reports through its callback; the run waits on that flag before ending.
		Singleton<ApplicationDataLoader>.Instance.Save(ok => saved = ok);
		Play.Until(() => saved);
	}
}
