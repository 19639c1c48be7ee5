// The scene table: what the Unity editor's scenes and prefabs would hold, said in code. Each builder
// makes the scene's objects with the project's components and wires only what the code can't run
// without (arrays, values, references between objects); every other serialized reference is left
// null and gets a blank placeholder from the engine stand-in. Scenes with no builder here are made by
// the engine as one object holding the component of the scene's name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class SceneTable
{
	// Registers the scenes and the project settings, then loads the Launch scene (on the next frame).
	public static void BuildLaunch()
	{
		Register();
		Application.LoadLevel("Launch");
	}

	public static void Register()
	{
		Engine.Scenes["Launch"] = Launch;
		RegisterLobby();
		RegisterMatch();
		RegisterFight();
		RegisterShop();

		// Script execution order of the fixed step: the late pass of the previous step, rollback,
		// input caches, input, then the ordered actions.
		Type[] order = { typeof(FixedOrderFixedLateUpdate), typeof(RollbackManager), typeof(JoyAttack),
			typeof(AutoPlayer), typeof(InputSourceManager), typeof(RollbackHelper), typeof(FixedOrderFixedUpdate) };
		for(int i = 0; i < order.Length; i++) Engine.ExecutionOrder[order[i]] = i - order.Length;
	}

	// The first scene: the singletons that the code reaches through Instance, LaunchScene, and TopScene.
	static void Launch()
	{
		var camera = Add<Camera>("Main Camera");
		camera.tag = "MainCamera";

		Add<SceneManager>("SceneManager");
		Add<ShieldManager>("ShieldManager");
		Add<LoadingManager>("LoadingManager");
		Add<ApplicationLogic>("ApplicationLogic");
		Add<ApplicationDataLoader>("ApplicationDataLoader");
		Add<ApplicationVersion>("ApplicationVersion");
		Add<AppLogger>("AppLogger");
		Add<SoundManager>("SoundManager");
		Add<CameraManager>("CameraManager");
		Add<CacheManager>("CacheManager");

		var screens = Add<ResolutionProvider>("ResolutionProvider");
		screens.ScreenTypeDict = new List<ScreenSizeType> { Screen("16:9", 720, 16, 9, 16, 9) };

		var chara = Add<CharaMasterData>("CharaMasterData");
		chara.MasterDataText = Text("Datas/CharaMaster");
		chara.ModeCost = Text("Datas/ModeCost");
		Add<StaminaMasterData>("StaminaMasterData").StaminaText = Text("Datas/StaminaMaster");
		Add<PurchaseMasterData>("PurchaseMasterData").PurchaseText = Text("Datas/PurchaseMaster");
		Add<AchvMasterData>("AchvMasterData").UnlockDataText = Text("Datas/AchvMaster");

		// One material a costume: "<Mode>_<TexId>".
		var materials = Add<MaterialDataManager>("MaterialDataManager");
		materials.master = chara;
		materials.Materials = new List<Material>();
		foreach(string mode in chara.NameList.Split(','))
		{
			for(int tex = 0; tex < 3; tex++)
			{
				var material = new Material(Shader.Find("Chara"));
				material.name = mode + "_" + tex;
				material.SetFloat("_TexColorFactor", 1f);
				materials.Materials.Add(material);
			}
		}

		Add<StaminaManager>("StaminaManager");
		Add<PurchaseManager>("PurchaseManager");
		Add<ShopManager>("ShopManager");
		Add<AchvManager>("AchvManager");
		Add<RankingManager>("RankingManager");
		Add<InvitationManager>("InvitationManager");
		Add<BashSocket>("BashSocket");
		LaunchLobbyParts();
		LaunchFrameworkParts();

		Add<LaunchScene>("LaunchScene");
		Add<TopScene>("TopScene");
	}

	// A scene's or window's root, saved inactive, holding the component of the scene's name.
	static T Root<T>() where T : Component
	{
		var root = new GameObject(typeof(T).Name);
		root.SetActive(false);
		return root.AddComponent<T>();
	}

	static T Add<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	static TextAsset Text(string path)
	{
		return Resources.Load<TextAsset>(path);
	}

	static ScreenSizeType Screen(string name, int height, float minX, float minY, float maxX, float maxY)
	{
		var screen = new ScreenSizeType { Name = name, Height = height };
		Set(screen, "MinASpect", new Vector2(minX, minY));
		Set(screen, "MaxASpect", new Vector2(maxX, maxY));
		return screen;
	}

	// A private serialized field, as the editor would set it.
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
