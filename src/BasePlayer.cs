/*
 * Gathers a fighter's sibling components in Awake and exposes their flags through read-only
 * properties. It combines those flags with the opponent's state (Target) to decide whether the
 * fighter may act, can be hit, and how far its head reach overlaps the opponent. Awake disables
 * the sibling BaseAction components and picks Target from the two Global references. LoadModel
 * later parents the model, re-enables those actions, broadcasts OnModelLoaded and only then finds
 * the AnimatorEventFowarder. The distance properties and HeadPosition read that forwarder, so they
 * need LoadModel to have run.
 */
using UnityEngine;

public class BasePlayer : MonoBehaviour {
	private Transform _transformCache;

	/// <summary>
	/// Hides Component.transform with the reference cached in Awake, so it returns null until Awake
	/// has run.
	/// </summary>
	public new Transform transform {
		get { return _transformCache; }
	 }

	public bool IsItSelf = true;
	AnimatorEventFowarder _animatorEventFwd;
	public BasePlayer Target { get; private set; }
	public Transform bodyTransform { get; private set; }
	public Transform HandTransform { get; private set; }
	public Transform Pivots { get; private set; }					///< 座標軸
	public Transform CenterPivot { get; private set; }				///< キャラ中央

	string HandName = "metarig/arm_IK_R";

	/// <summary>
	/// Like HitXDistance, but it also returns 0 when the opponent's centre and head lie on opposite
	/// sides of this fighter's centre. It returns 99999 when bodyTransform faces away from the
	/// opponent along x. Example: my head x=1, opponent head x=4, opponent centre x=3, my centre
	/// x=0, facing +x gives me_head 3, ta_head 2, between 3, and a result of 2.
	/// </summary>
	public float HitXDistanceRestrict {
		get {
			float me_head = Target._animatorEventFwd.HeadOriginPos.x - _animatorEventFwd.HeadOriginPos.x; // 自分の左右
			float ta_head = Target.CenterPivot.position.x - _animatorEventFwd.HeadOriginPos.x; // 相手の左右
			float between = Target.CenterPivot.position.x - CenterPivot.position.x;
			if (me_head * ta_head <= 0) return 0;
			if (ta_head * between <= 0) return 0;
			if (bodyTransform.forward.x * between < 0) return 99999;

			return (float)System.Math.Round((decimal)Mathf.Min(Mathf.Abs(me_head), Mathf.Abs(ta_head)), 4, System.MidpointRounding.AwayFromZero);
		}
	}
	/// <summary>
	/// Both the opponent's head and its centre must lie on the same side of my head, or the result
	/// is 0. Otherwise it is the nearer of the two gaps, rounded to 4 decimals away from zero
	/// through decimal. Example: gaps of 3 and -1 give a negative product, so the result is 0.
	/// </summary>
	public float HitXDistance {
		get {
			float me_head = Target._animatorEventFwd.HeadOriginPos.x - _animatorEventFwd.HeadOriginPos.x; // 自分の左右
			float ta_head = Target.CenterPivot.position.x - _animatorEventFwd.HeadOriginPos.x; // 相手の左右
			if (me_head * ta_head <= 0) return 0;

			return (float)System.Math.Round((decimal)Mathf.Min(Mathf.Abs(me_head), Mathf.Abs(ta_head)), 4, System.MidpointRounding.AwayFromZero);
		}
	}
	public float HitXDistanceBoth {
		get {
			// Gaps are measured from my centre minus my head's own offset from it, and negative
			// results clamp to 0. Example: centre 0, my head 0.5, opponent head 3, opponent centre
			// 2 gives min(2.5, 1.5) = 1.5.
			float me_head = Mathf.Abs(_animatorEventFwd.HeadOriginPos.x - CenterPivot.position.x);
			float between = Target._animatorEventFwd.HeadOriginPos.x - CenterPivot.position.x;
			float ta_head = Target.CenterPivot.position.x - CenterPivot.position.x;
			if (between * ta_head <= 0) return 0;
			float min = Mathf.Min(Mathf.Abs(between) - me_head, Mathf.Abs(ta_head) - me_head);
			return (float)System.Math.Round((decimal)Mathf.Max(min, 0), 4, System.MidpointRounding.AwayFromZero);
		}
	}
	public float HitYDistance {
		get {
			// Same test as HitXDistance, applied on the y axis.
			float me_head = Target._animatorEventFwd.HeadOriginPos.y - _animatorEventFwd.HeadOriginPos.y;
			float ta_head = Target.CenterPivot.position.y - _animatorEventFwd.HeadOriginPos.y;
			if (me_head * ta_head <= 0) return 0;
			return (float)System.Math.Round((decimal)Mathf.Min(Mathf.Abs(me_head), Mathf.Abs(ta_head)), 4, System.MidpointRounding.AwayFromZero);
		}
	}

	public float FootHitXDistance {
		get {
			// Measures from this object's root position instead of the head, here on x and in
			// FootHitYDistance on y.
			float me_head = Target._animatorEventFwd.HeadOriginPos.x - transform.position.x; // 自分の足の左右
			float ta_head = Target.CenterPivot.position.x - transform.position.x; // 相手の左右
			if (me_head * ta_head <= 0) return 0;
			return (float)System.Math.Round((decimal)Mathf.Min(Mathf.Abs(me_head), Mathf.Abs(ta_head)), 4, System.MidpointRounding.AwayFromZero);
		}
	}
	public float FootHitYDistance {
		get {
			float me_head = Target._animatorEventFwd.HeadOriginPos.y - transform.position.y; // 自分の足の新地点
			float ta_head = Target.CenterPivot.position.y - transform.position.y; // 相手の足の新地点
			if (me_head * ta_head <= 0) return 0;
			return (float)System.Math.Round((decimal)Mathf.Min(Mathf.Abs(me_head), Mathf.Abs(ta_head)), 4, System.MidpointRounding.AwayFromZero);
		}
	}

	public Transform GuardPivot { get; private set; }					///< カメラ用ピポット
	public Transform HitPivot { get; private set; }

	public bool IsSelf { get; private set; }							///< 操作キャラかどうか
	public InputSource Input { get; private set; }						///< 入力

	public GuardController GuardController { get; private set; }
	public float GuardPoint {
		get { return GuardController.GuardLimitTime; }
	}
	public bool IsGuard {
		get { return GuardController.IsGuard; }
	}
	public bool IsInasi {
		get { return GuardController.IsInasi; }
	}
	public bool Dizziness {
		get { return GuardController.IsDizziness; }
	}
	public bool IsDie {
		get { return DamageController.IsDie; }
	}

	public MoveController MoveController { get; private set; }
	public bool IsRunning {
		get { return MoveController.IsRunning; }
	}
	public bool IsJumping {
		get { return MoveController.IsJumping; }
	}
	public bool IsGrounded {
		get { return PlayerPhysics.IsGround; }
	}
	public bool IsDownLand {
		get {
			return Animator.CurrentStateHash == AnimState.DownLand;
		}
	}

	//ボブりから
	public bool IsAttackRecovery {
		get {
			return Animator.CurrentStateHash == AnimState.AttackRecovery;
		}
	}

	public PlayerPhysics PlayerPhysics { get; private set; }
	public AttackController AttackController { get; private set; }
	public DamageController DamageController { get; private set; }
	public bool IsThrowing {
		get { return DamageController.IsThrowing; }
	}
	public bool IsAttacking {
		get { return AttackController.IsAttacking || AttackController.IsShooting; }
	}

	public AnimatorRollback Animator { get; private set; }
	public BaseAction[] Actions { get; private set; }

	public KiraEffect KiraEffect { get; private set; }
	public RushAttackController RushAttackController { get; private set; }
	public bool IsRushAttack {
		get { return RushAttackController.IsRushAttack; }
	}
	public JumpAttackController JumpAttackController { get; private set; }
	public bool IsJumpAttack {
		get { return JumpAttackController.IsJumpAttack; }
	}

	public FallAttackController FallAttackController { get; private set; }
	public bool IsFallAttack {
		get { return FallAttackController.IsFallAttack;  }
	}

	public SkillController SkillController { get; private set; }
	public bool IsInSkill {
		get { return SkillController.IsInSkill;  }
	}

	public ChargeEffect ChargeEffect { get; private set; }
	public bool IsCharged {
		get { return ChargeEffect.IsCharged; }
	}

	public HPController HPController { get; private set; }
	public BashPointController BashPointController { get; private set; }

	/// <summary>
	/// 攻撃を行っているか判定
	/// </summary>
	public bool CanAction {
		get {
			// True only when none of these states holds. The opponent being in a skill also blocks
			// this fighter. IsCoolDown comes from the AnimatorRollback timer set through
			// SetCoolDown.
			return (!IsCoolDown && 
					!Dizziness && 
			        !IsInSkill && 
					!Target.IsInSkill && 
			        !IsThrowing && 
			        !IsDownLand && 
			        !IsAttacking && 
			        !IsRushAttack && 
			        !IsJumpAttack && 
			        !IsFallAttack && 
			        !IsGuard && 
			        !IsAttackRecovery);
		}
	}

	/// <summary>
	/// 攻撃優先度
	/// </summary>
	public int ActionPriority {
		get {
			// The checks run in this order, so a normal attack reports 1 even if a later flag is
			// also set. 0 means no attacking state.
			if (AttackController.IsNormalAttack) return 1;
			if (FallAttackController.IsFalling) return 10;
			if (RushAttackController.IsRushing) return 20;
			if (JumpAttackController.IsJumping) return 30;
			if (AttackController.IsChargedAttack) return 40;

			return 0;
		}
	}

	public bool IsBreaking {
		get {
			// True whenever the opponent is in any state that ActionPriority counts.
			return Target.ActionPriority > 0;
		}
	}

	public bool CanBeHit {
		get {
			if (IsDownLand)
				return false;

			if (IsInSkill)
				return false;

			if (IsInasi)
				return false;

			if (AttackController.IsChargedAttack)
				return false;

			if (GuardController.IsDownLandInvincible)
				return false;

			// Example: rushing (20) against an opponent's normal attack (1) is not hittable. Equal
			// priorities, including both 0, still allow the hit.
			if (ActionPriority > Target.ActionPriority)
				return false;

			return true;
		}
	}

	public bool CanBeShotHit {
		get {
			// Same checks as CanBeHit except the priority comparison, so shots land whatever
			// attack is in progress.
			if (IsDownLand)
				return false;

			if (IsInSkill)
				return false;

			if (IsInasi)
				return false;

			if (AttackController.IsChargedAttack)
				return false;

			if (GuardController.IsDownLandInvincible)
				return false;

			return true;
		}
	}

	public float BulletHitDist {
		get {
			return Mathf.Min(AttackController.BulletHitDist, RushAttackController.BulletHitDist);
		}
	}

	public Vector3 HeadPosition {
		get { return _animatorEventFwd.HeadOriginPos; }
	}

	virtual public void Awake() {
		// Each reference is looked up once here. A component that is not found leaves its property
		// null, and the properties that forward to it then fail when read.
		_transformCache = gameObject.GetComponent<Transform>();
		Input = InputSource.GetComponentFor(gameObject);
		AttackController = GetComponent<AttackController>();
		MoveController = GetComponent<MoveController>();
		PlayerPhysics = GetComponent<PlayerPhysics>();
		GuardController = GetComponent<GuardController>();
		DamageController = GetComponent<DamageController>();
		Animator = GetComponent<AnimatorRollback>();
		KiraEffect = GetComponent<KiraEffect>();

		SkillController = GetComponent<SkillController>();
		RushAttackController = GetComponent<RushAttackController>();
		ChargeEffect = GetComponent<ChargeEffect>();
		JumpAttackController = GetComponent<JumpAttackController>();
		FallAttackController = GetComponent<FallAttackController>();
		HPController = GetComponent<HPController> ();
		BashPointController = GetComponent<BashPointController>();

		Actions = GetComponents<BaseAction>();

		// These actions stay disabled until LoadModel re-enables them, so none of them runs before
		// a model is attached.
		foreach (var a in Actions) {
			if (a != this) {
				a.enabled = false;
			}
		}

		Pivots = transform.Find("Pivots");
		CenterPivot = transform.Find("CenterPivot");
		GuardPivot = transform.Find("Pivots/GuardPivot");
		HitPivot = transform.Find("Pivots/HitPivot");

		// Copies the inspector value; Setup can override it later.
		IsSelf = IsItSelf;

		// ターゲット作る
		if (Global.Instance.playerReference == this) {
			// Target is taken once at Awake time and never updated. Both Global references must
			// already be assigned, or Target stays null and every Target-based property fails.
			Target = Global.Instance.enemyReference;
		}
		else {
			Target = Global.Instance.playerReference;
		}

	}

	/// <summary>
	/// モデルをロードした時呼ばれる
	/// </summary>
	/// <param name="model">Model.</param>
	public void LoadModel(GameObject model) {
		model.transform.parent = transform;
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		bodyTransform = model.transform;
		bodyTransform.localScale = Vector3.one;
		// Relies on Target from Awake; turns the model to face the opponent.
		bodyTransform.LookAt(Target.transform);

		ChargeEffect.Setup(transform);

		// モデル読み込み完了待ち
		foreach (var a in Actions) {
			// Re-enables the actions disabled in Awake before OnModelLoaded is broadcast.
			a.enabled = true;
		}

		gameObject.SendMessage("OnModelLoaded", SendMessageOptions.DontRequireReceiver);

		// The forwarder sits inside the loaded model, so it can only be found after parenting. The
		// Hit* distances and HeadPosition read it.
		_animatorEventFwd = GetComponentInChildren<AnimatorEventFowarder>();

	}

	public CharaData data {
		get;
		set;
	}

	public CharaSE SE {
		get;
		set;
	}

	public void Setup(bool isSelf) {
		IsSelf = isSelf;
	}

	public bool IsCoolDown { get { return Animator.IsCoolDown; } }

	public void SetCoolDown(float t) {
		Animator.SetCoolDown(t);
	}
}
