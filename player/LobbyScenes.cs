// The scene table's lobby part: LobiScene and what the Launch scene holds for the lobby.
using UnityEngine;

public static partial class SceneTable
{
	static void RegisterLobby()
	{
		Engine.Scenes["LobiScene"] = Lobby;
		Engine.Scenes["ProfileWindow"] = LobbyProfileWindow;
		Engine.Scenes["SupportPoupWindow"] = LobbySupportWindow;
	}

	static void LaunchLobbyParts()
	{
		// One character model a name (CharaView and the fight take them from CacheManager by name).
		Transform models = Holder("CharaModels");
		var names = Object.FindObjectOfType<CharaMasterData>().NameList.Split(',');
		var loader = Add<CharaLoader>("CharaLoader");
		loader.CharaPrefabs = new GameObject[names.Length];
		for(int i = 0; i < names.Length; i++) loader.CharaPrefabs[i] = FighterModel(Add<Animator>(models, names[i]).gameObject);

		Add<WinningStreakMasterData>("WinningStreakMasterData");

		// Answers the quit question that the lobby's back key asks.
		Add<ApplicationEventListener>("ApplicationEventListener");

		// The camera the unlock effect is placed through.
		Object.FindObjectOfType<CameraManager>().EffectCamera = Add<Camera>("EffectCamera").gameObject;
	}

	// The profile: one number a stat, drawn with digit sprites.
	static void LobbyProfileWindow()
	{
		var window = Root<ProfileWindow>();
		GameObject digit = Digit(window.transform);
		foreach(var field in typeof(ProfileWindow).GetFields())
		{
			if(field.FieldType != typeof(NumberImage)) continue;
			var number = Add<NumberImage>(window.transform, field.Name);
			number.numberSpritePrefab = digit;
			field.SetValue(window, number);
		}
	}

	// The support mail: its text format, where the log goes at {0}.
	static void LobbySupportWindow()
	{
		Root<SupportPoupWindow>().TextFormat = Text("Datas/SupportMailFormat");
	}

	// The lobby: its views, each reached through SingleInstance, under the scene root (saved inactive).
	static void Lobby()
	{
		Transform r = Root<LobiScene>().transform;
		GameObject digit = Digit(r);
		Transform prefabs = digit.transform.parent;

		Add<LobiView>(r, "LobiView");
		Add<MenuPanelView>(r, "MenuPanelView");
		Add<BackgroundView>(r, "BackgroundView");
		var result = Add<ResultView>(r, "ResultView");
		result.gameObject.AddComponent<UIPanel>();
		Result(result, digit);
		Add<CharaTextAnim>(r, "CharaTextAnim");
		Add<EffectUI>(r, "EffectUI");
		var shop = Add<NavBarShop>(r, "NavBarShop");
		shop.ShopItem = Add<ShopItem>(shop.transform, "ShopItem");
		(shop.ShopItem.Price = Add<NumberImage>(shop.ShopItem.transform, "Price")).numberSpritePrefab = digit;

		var topbar = Add<TopbarView>(r, "TopbarView");
		topbar.InfoBar = Point(topbar.transform, "InfoBar", Vector3.zero);
		topbar.InfoCoin = Add<InfoCoint>(topbar.InfoBar, "InfoCoin");
		var heart = topbar.InfoHeart = Add<InfoHeart>(topbar.InfoBar, "InfoHeart");
		heart.HeartIcons = new UISprite[5];
		for(int i = 0; i < 5; i++) heart.HeartIcons[i] = Add<UISprite>(heart.transform, "Heart" + i);
		(heart.ExtraNum = Add<NumberImage>(heart.transform, "ExtraNum")).numberSpritePrefab = digit;

		var navbar = Add<NavBarView>(r, "NavBarView");
		navbar.PlayModeTextViews = Texts(navbar.transform, "PlayModeText", 3);
		navbar.VsFriendModeTextViews = Texts(navbar.transform, "VsFriendModeText", 2);

		// The 3D character preview: the camera looks from a fixed point a build.
		var camera = Add<CharaCamera>(r, "CharaCamera");
		camera.gameObject.AddComponent<Camera>();
		camera.FixTargets = new CharaCamera.LookData[4];
		for(int i = 0; i < 4; i++)
			camera.FixTargets[i] = new CharaCamera.LookData { CharaType = (CharaType)i, FixTarget = Point(camera.transform, "Fix" + (CharaType)i, Vector3.zero) };
		var chara = Add<CharaView>(r, "CharaView");
		chara.CharacterPivot = Add<CharaRotator>(chara.transform, "CharacterPivot").transform;
		chara.CharacterPivot.gameObject.AddComponent<CharaAnim>();

		var info = Panel<CharaInfoView>(r, "CharaInfoView");
		info.AttackSlider = Add<FillSlider>(info.transform, "AttackSlider");
		info.SpeedSlider = Add<FillSlider>(info.transform, "SpeedSlider");
		info.DefenseSlider = Add<FillSlider>(info.transform, "DefenseSlider");
		info.PointSlider = Add<FillSlider>(info.transform, "PointSlider");

		var tex = Panel<TexSelector>(r, "TexSelector");
		tex.TexViews = new TexView[3];
		for(int i = 0; i < 3; i++) tex.TexViews[i] = Add<TexView>(tex.transform, "TexView" + i);

		// The character list: a panel scrolled by dragging an item, whose row loops and centres; the ray
		// from RayStart to RayEnd picks the item (layer 11, tag "charaItemView") at the centre of the view.
		var selector = Panel<CharaSelector>(r, "CharaSelector");
		var item = Add<CharaItemView>(prefabs, "ItemView");
		item.gameObject.AddComponent<UICenterOnClickEx>();
		item.gameObject.AddComponent<UIDragScrollView>();
		item.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		item.gameObject.layer = 11;
		item.tag = "charaItemView";
		selector.ItemPrefab = item.gameObject;
		var scroll = Add<UIPanel>(selector.transform, "ScrollView");
		scroll.gameObject.AddComponent<UIScrollView>();
		var grid = Add<UIWrapContentEx>(scroll.transform, "Grid");
		grid.gameObject.AddComponent<UICenterOnChildEx>();
		selector.RayStart = Point(selector.transform, "RayStart", new Vector3(0, 0, -10));
		selector.RayEnd = Point(selector.transform, "RayEnd", new Vector3(0, 0, 10));

		// The mode wheels: one ModeView a mode, ViewId = the mode's value.
		Modes(Panel<PlaySelector>(r, "PlaySelector"), 3);
		Modes(Panel<InvSelector>(r, "InvSelector"), 2);
	}

	static T Add<T>(Transform parent, string name) where T : Component
	{
		T c = Add<T>(name);
		c.transform.parent = parent;
		return c;
	}

	static T Panel<T>(Transform parent, string name) where T : Component
	{
		T c = Add<T>(parent, name);
		c.gameObject.AddComponent<UIPanel>();
		return c;
	}

	// An inactive object that keeps the templates (prefabs) below it out of the running scene.
	static Transform Holder(string name)
	{
		var holder = new GameObject(name);
		holder.SetActive(false);
		return holder.transform;
	}

	static Transform Point(Transform parent, string name, Vector3 at)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.localPosition = at;
		return t;
	}

	static GameObject[] Texts(Transform parent, string name, int count)
	{
		var texts = new GameObject[count];
		for(int i = 0; i < count; i++) texts[i] = Add<UILabel>(parent, name + i).gameObject;
		return texts;
	}

	static void Modes(Component selector, int count)
	{
		selector.gameObject.AddComponent<ModeSelector>();
		for(int i = 0; i < count; i++) Add<ModeView>(selector.transform, "ModeView" + i).ViewId = i;
	}
}
