using UnityEngine;

/// <summary>
/// Caches the special camera at Start and exposes the private in-skill flag. DebugState reports the
/// player's own status flags.
/// </summary>
public class SkillController : BaseAction {
	public float SkillAttack = 30f;

	private SpecialCamera sCamera;

	private bool _isInSkill;
	public bool IsInSkill { get { return _isInSkill; } }

	private int sCameraState;
	private float sCameraTime;
	Vector3 fromPos, toPos;

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		sCamera = SpecialCamera.instance;
		sCameraState = 0;
	}

	internal override void __RB__FixedUpdate()
	{
		base.__RB__FixedUpdate();
	}
		
	void AttackStrongImpact()
	{
		if(!_isInSkill)
		{
			return;
		}
	}

	public override void DebugState(System.Collections.Generic.List<object> list)
	{
		// These values are read from Player and its target rather than from this controller, in a
		// fixed order.
		list.Add(Player.IsCoolDown);
		list.Add(Player.Dizziness);
		list.Add(Player.IsInSkill);
		list.Add(Player.Target.IsInSkill);
		list.Add(Player.IsThrowing);
		list.Add(Player.IsDownLand);
		list.Add(Player.IsAttacking);
		list.Add(Player.IsRushAttack);
		list.Add(Player.IsJumpAttack);
		list.Add(Player.IsFallAttack);
		list.Add(Player.IsGuard);
		list.Add(Player.IsAttackRecovery);
	}
}
