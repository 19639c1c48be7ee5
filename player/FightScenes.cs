// The scene table's fight part: GameScene (the same for training, CPU and online fights), the
// fighters, the touch pad, the overlays, the effect prefabs, "CharaSE/<Mode>" and "CharaEffects/<Mode>",
// and what the character models need in a fight.
using UnityEngine;

public static partial class SceneTable
{
	// The controller whose states and transitions src/Resources/MecanimTransitionInfo.json holds.
	const string FighterController = "Fighter";

	static void RegisterFight()
	{
		Engine.Scenes["GameScene"] = Game;
		Engine.Scenes["TutorialScene"] = Tutorial;
	}

	// Training's way in: a tutorial page over the character's background, then GameScene.
	static void Tutorial()
	{
		Add<TutorialAnim>(Root<TutorialScene>().transform, "TutorialAnim");
	}

	// A character model as the fight takes it: the Animator runs the fighters' controller, the bones
	// that AnimatorEventFowarder and the hand effects look for, a skinned renderer for KiraEffect.
	// The character's "CharaSE/<Mode>" and "CharaEffects/<Mode>" prefabs go with it.
	static GameObject FighterModel(GameObject model)
	{
		string mode = model.name;
		Engine.Prefabs["CharaSE/" + mode] = () => CharaSounds(mode);
		Engine.Prefabs["CharaEffects/" + mode] = () => CharaEffects(mode);
		model.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = FighterController };
		Transform chest = Point(Point(Point(Point(model.transform, "metarig", Vector3.zero), "hips_main", Vector3.zero), "hips", new Vector3(0, 1f, 0)), "spine", Vector3.zero);
		chest = Point(chest, "chest", new Vector3(0, 0.3f, 0));
		Point(Point(Point(chest, "neck", new Vector3(0, 0.2f, 0)), "head", Vector3.zero), "face", Vector3.zero);
		Point(Point(Point(Point(chest, "shoulder_R", new Vector3(0.2f, 0, 0)), "upper_arm_R", Vector3.zero), "forearm_R", Vector3.zero), "hand_R", Vector3.zero);
		Add<SkinnedMeshRenderer>(model.transform, "body");
		model.AddComponent<AnimatorEventFowarder>();
		return model;
	}

	static void Game()
	{
		var scene = Root<GameScene>();
		Transform r = scene.transform;
		Transform prefabs = Holder("Prefabs");
		prefabs.parent = r;

		var ground = Add<BoxCollider>(Add<StageController>(r, "StageController").transform, "Ground");
		ground.gameObject.layer = 8;
		ground.center = new Vector3(0, -0.5f, 0);
		ground.size = new Vector3(12, 1, 4);

		var global = Add<Global>(r, "Global");
		global.playerReference = Fighter(r, "Player", new Vector3(-2, 0, 0), true, InputSourceManager.InputType.OSD);
		global.enemyReference = Fighter(r, "Enemy", new Vector3(2, 0, 0), false, InputSourceManager.InputType.NETWORK);

		// Started by ReallyStartGame: disabled components on active objects, so that Awake runs.
		scene.rollbackManager = Add<RollbackManager>(r, "RollbackManager");
		scene.rollbackManager.enabled = false;
		scene.rollbackManager.rollbackPlayers = new[] { global.playerReference, global.enemyReference };
		scene.inputSourceManager = Add<InputSourceManager>(r, "InputSourceManager");
		scene.inputSourceManager.enabled = false;
		Add<FixedOrderFixedUpdate>(r, "FixedOrderFixedUpdate").enabled = false;
		Add<FixedOrderFixedLateUpdate>(r, "FixedOrderFixedLateUpdate").enabled = false;
		Add<RollbackHelper>(r, "RollbackHelper");
		Add<ResultSync>(r, "ResultSync");
		Add<TimeSyncManager>(r, "TimeSyncManager");
		Add<TimerController>(r, "TimerController").TimeLabel = Add<UILabel>(r, "TimeLabel");

		var effects = Add<EffectManager>(r, "EffectManager");
		effects.textPrefab = new GameObject[3];
		for(int i = 0; i < 3; i++) effects.textPrefab[i] = Effect(prefabs, "ImpactText" + i, 1f, true);
		effects.impactGuard = Effect(prefabs, "ImpactGuard", 0.5f);
		effects.chargeFullTextEffect = Effect(prefabs, "ChargeFullText", 1f, true);
		effects.chargeFullTextEffect.AddComponent<BillBoard>();
		effects.impactHit = Effect(prefabs, "ImpactHit", 0.5f);
		effects.impactHitStrong = Effect(prefabs, "ImpactHitStrong", 0.5f);
		effects.impactLastHit = Effect(prefabs, "ImpactLastHit", 1f);
		effects.landEffect = Effect(prefabs, "Land", 0.5f);
		effects.jumpLandEffect = Effect(prefabs, "JumpLand", 0.5f);
		effects.jumpAirEffect = Effect(prefabs, "JumpAir", 0.5f);
		effects.dashEffect = Effect(prefabs, "Dash", 0.5f);
		effects.swoopLandEffect = Effect(prefabs, "SwoopLand", 0.5f);
		effects.guardEffect = Effect(prefabs, "Guard", 1f);
		effects.dizzEffect = Effect(prefabs, "Dizz", 1f);
		effects.Sway = Effect(prefabs, "Sway", 0.5f);
		effects.HitSmoke = Effect(prefabs, "HitSmoke", 0.5f);
		effects.DashTurn = Effect(prefabs, "DashTurn", 0.5f);
		effects.Run = Effect(prefabs, "Run", 0.5f);
		scene.rollbackManager.rollbackActions = new BaseAction[] { effects, Add<RollbackAudio>(r, "RollbackAudio") };

		// The camera shakes by moving its parent.
		var camera = Add<BashCamera>(Point(r, "CameraRig", Vector3.zero), "BashCamera");
		camera.gameObject.AddComponent<Camera>();
		camera.target = global.playerReference.transform;
		camera.enemy = global.enemyReference.transform;
		camera.Distance = 6f;
		camera.Height = 1f;

		// The top bar (its menu button leaves a training fight) and the overlays.
		var topbar = Add<TopbarUIController>(r, "TopbarUIController");
		topbar.playerBar = Add<UISlider>(topbar.transform, "PlayerBar");
		topbar.enemyBar = Add<UISlider>(topbar.transform, "EnemyBar");
		topbar.menuButton = Add<UISprite>(topbar.transform, "MenuButton").gameObject;
		Add<ReadyGoEffect>(r, "ReadyGoEffect");
		Add<WinEffect>(r, "WinEffect");
		Add<LoseEffect>(r, "LoseEffect");
		Add<TimeUpEffect>(r, "TimeUpEffect");

		// The touch pad: the stick on the left moves, the button on the right attacks (tap or hold)
		// and flicks (up, down, toward or away from the rival).
		var pad = Add<GamePadManager>(r, "GamePad");
		var stick = Add<TouchStick>(pad.transform, "JoyMove");
		stick.thumb = Point(stick.transform, "Thumb", Vector3.zero);
		stick.onMove = v => InputSourceManager.Instance.OnOSDAxisPress(v.x, v.y);
		stick.onRelease = () => InputSourceManager.Instance.OnOSDAxisRelease();
		var button = Add<TouchStick>(pad.transform, "JoyAttack");
		var attack = button.gameObject.AddComponent<JoyAttack>();
		attack.button = button.thumb = Point(button.transform, "Thumb", Vector3.zero);
		attack.Manager = scene.inputSourceManager;

		if(DevTool("RollbackTester")) Add<RollbackTester>(r, "RollbackTester");
	}

	// A fighter: the player's own components with its tuning (the inspector values), the pivots the
	// code finds by name, and its shadow.
	static BasePlayer Fighter(Transform parent, string name, Vector3 at, bool self, InputSourceManager.InputType input)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = at;
		go.AddComponent<InputSource>().inputType = new[] { input };
		var player = go.AddComponent<BasePlayer>();
		player.IsItSelf = self;
		go.AddComponent<AnimatorRollback>();
		go.AddComponent<PlayerPhysics>();
		go.AddComponent<MoveController>();
		go.AddComponent<AttackController>();
		var guard = go.AddComponent<GuardController>();
		guard.GuardLimitTime = 3f;
		guard.DizzinessTime = 2f;
		go.AddComponent<DamageController>();
		go.AddComponent<HPController>();
		go.AddComponent<JumpAttackController>().JumpAttackSpeedX = 2f;
		go.AddComponent<RushAttackController>().RushAttackHeight = 0.5f;
		go.AddComponent<FallAttackController>();
		go.AddComponent<SkillController>();
		go.AddComponent<ChargeEffect>();
		go.AddComponent<BashPointController>();
		go.AddComponent<KiraEffect>();
		go.AddComponent<LoadMasterData>();

		Transform pivots = Point(go.transform, "Pivots", Vector3.zero);
		Point(pivots, "GuardPivot", new Vector3(0, 1f, 0));
		Point(pivots, "HitPivot", new Vector3(0, 1f, 0));
		Point(go.transform, "CenterPivot", new Vector3(0, 1f, 0));
		Add<ShadowController>(go.transform, "Shadow").gameObject.AddComponent<SpriteRenderer>();
		return player;
	}

	// An effect prefab: it lives for its dead time (BashDeadTime), with a particle child; text
	// effects play a legacy Animation.
	static GameObject Effect(Transform parent, string name, float deadTime, bool animated = false)
	{
		var effect = Add<BashDeadTime>(parent, name);
		effect.deadTime = deadTime;
		Add<ParticleSystem>(effect.transform, "Particle");
		if(animated) effect.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = name };
		return effect.gameObject;
	}

	// "CharaSE/<Mode>": named after the character, whose column of Datas/SE.json it reads.
	static GameObject CharaSounds(string mode)
	{
		var se = new GameObject(mode).AddComponent<CharaSE>();
		se.readySE = Resources.Load<AudioClip>("Sounds/BTSE/ready");
		se.goSE = Resources.Load<AudioClip>("Sounds/BTSE/go");
		se.koSE = Resources.Load<AudioClip>("Sounds/BTSE/ko");
		se.winSE = Resources.Load<AudioClip>("Sounds/BTSE/win");
		se.loseSE = Resources.Load<AudioClip>("Sounds/BTSE/lose");
		return se.gameObject;
	}

	// "CharaEffects/<Mode>": the character's effects. The attack effects are spawned a swing and
	// live for their dead time; the others are made once a fight and shown or hidden by the code.
	static GameObject CharaEffects(string mode)
	{
		var ce = new GameObject(mode).AddComponent<CharaEffect>();
		Transform t = ce.transform;
		foreach(var field in typeof(CharaEffect).GetFields())
		{
			if(field.FieldType != typeof(GameObject)) continue;
			GameObject effect = field.Name.StartsWith("normalAttack") || field.Name.StartsWith("chargeAttack")
				? Effect(t, field.Name, 0.5f) : new GameObject(field.Name);
			effect.transform.parent = t;
			if(effect.transform.childCount == 0) Add<ParticleSystem>(effect.transform, "Particle");
			field.SetValue(ce, effect);
		}
		return ce.gameObject;
	}
}
