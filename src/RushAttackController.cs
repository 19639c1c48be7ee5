/*
 * Drives a character's dash attack through fixed-step hooks. StartRushAttack aims the player,
 * turns off gravity and sets _isInvoke. __RB__FixedLateUpdate then waits for the animator to leave
 * AttackDashReady, and either launches a projectile or calls Rush. Once _startRush is set,
 * __RB__FixedUpdate moves the player along a quadratic arc from _originPos and applies at most one
 * melee hit per rush. SaveState and LoadState share one field order so that a stored frame
 * restores the same state.
 */
using UnityEngine;
using System.Collections.Generic;

public class RushAttackController : BaseAction {
	public bool IsRushAttack { get { return _isRushAttack; } }
	public bool IsRushing { get { return _startRush; } }

	/// <summary>
	/// This is the X plus Y distance from the bullet to the target's center. It returns 9999 when
	/// no bullet is flying.
	/// </summary>
	public float BulletHitDist {
		get {
			if (!_isBulletFlying)
			{
				return 9999f;
			}
			var hitDistance = _bulletPos - Player.Target.CenterPivot.position;
			return Mathf.Abs(hitDistance.x) + Mathf.Abs(hitDistance.y);
		}
	}

	/// <summary>
	/// The rush lasts RushDist / RushSpeed seconds. With the defaults that is 2.5 / 8 = 0.3125 s,
	/// and a charged rush advances time twice as fast, so it takes 0.15625 s.
	/// </summary>
	public float RushDist = 2.5f;
	public float RushSpeed = 8f;
	/// <summary>
	/// This is the height of the arc's control point. The curve's midpoint rises by half of it: at
	/// t = 0.5 the position is 0.25 × origin + 0.5 × control + 0.25 × end.
	/// </summary>
	public float RushAttackHeight;
	public float RushAttackStrength = 12f;
	public float RushAttackReachX = 1f;
	public float RushAttackReachY = 1f;
	public float RushAttackThrowHeight = 2f;
	public float RushAttackThrowDistance = 0.5f;
	public float RushAttackThrowSpeed = 10f;
	public float RushAttackCoolDown = 0.3f;

	public float RushHitStop = 0.3f;
	private Transform _self;
	private Transform _target;

	/// <summary>
	/// Set on the first hit so that a rush deals damage only once. Rush clears it.
	/// </summary>
	private bool _attacked;
	private bool _attackSubLine;
	private float _currentRushTime;
	private Vector3 _rushDir = Vector3.zero;
	private bool _startRush;
	private bool _isRushAttack;
	private bool _isInvoke;
	/// <summary>
	/// Recovery countdown for the shot variant. When it reaches zero, the attack ends and the fall
	/// begins.
	/// </summary>
	private float _invokeTime;
	/// <summary>
	/// While this is positive, __RB__FixedUpdate only counts it down and the rush does not move.
	/// </summary>
	private float _hitStop;
	/// <summary>
	/// Start position in local space with Z forced to 0. The arc's start point and end point are
	/// both built from it.
	/// </summary>
	private Vector3 _originPos;
	private GameObject _rushingEffect;
	private GameObject _chargedRushingEffect;

	//for rush shot.

	public bool RushAttackUseShot;

	public float RushShotSpeed = 6f;
	public float RushShotDistance = 5f;
	public float RushShotReachX = 1f;
	public float RushShotReachY = 1f;

	private GameObject _bulletWeak;
	private GameObject _bulletStrong;

	private ParticleSystem[] _peWeak;
	private ParticleSystem[] _peStrong;

	private bool _isStrongBullet;

	private bool _isBulletFlying;
	private Vector3 _bulletPos;
	private Vector3 _bulletDir;

	/// <summary>
	/// Distance the bullet has travelled. The bullet stops once this passes RushShotDistance, which
	/// with the defaults is 5 / 6 ≈ 0.83 s of flight.
	/// </summary>
	private float _currentBulletFlyingDist;

	void UpdateBullet()
	{
		if (_isBulletFlying)
		{
			// A hit needs the offset on both X and Y to be inside the reach box. A guarding target
			// gets a guard effect instead of damage, and a strong bullet scales every damage term
			// by 1.5.
			var speed = RushShotSpeed;
			var reachX = RushShotReachX;
			var reachY = RushShotReachY;
			var distance = RushShotDistance;
			_bulletPos += _bulletDir * speed * Global.fixedDeltaTime;

			if (_isStrongBullet)
			{
				_bulletStrong.transform.position = _bulletPos;
				_bulletStrong.transform.LookAt(_bulletPos + _bulletDir);
				_bulletStrong.SetActive(true);
			}
			else
			{
				_bulletWeak.transform.position = _bulletPos;
				_bulletWeak.transform.LookAt(_bulletPos + _bulletDir);
				_bulletWeak.SetActive(true);
			}

			var hitDistance = _bulletPos - Player.Target.CenterPivot.position;
			if (Mathf.Abs(hitDistance.x) < reachX &&
				Mathf.Abs(hitDistance.y) < reachY &&
				Player.Target.CanBeShotHit)
			{
				_isBulletFlying = false;
				_bulletWeak.SetActive(false);
				_bulletStrong.SetActive(false);
				if (!Player.Target.IsGuard)
				{
					Player.Target.DamageController.ApplyDamage(true,
						RushAttackStrength * (_isStrongBullet ? 1.5f : 1f),
						(RushAttackThrowHeight) * (_isStrongBullet ? 1.5f : 1f),
						RushAttackThrowDistance * (_isStrongBullet ? 1.5f : 1f),
						RushAttackThrowSpeed * (_isStrongBullet ? 1.5f : 1f), 0f);
				}
				else
				{
					var guardPivot = Player.Target.GuardPivot;
					EffectManager.ImpactGuardEffect(Player.Target.transform,
						guardPivot.forward, Player.Target);
				}

			}

			// Distance is still added on the frame of a hit. Because _isBulletFlying is already
			// false by then, the flight ends either way.
			_currentBulletFlyingDist += speed * Global.fixedDeltaTime;
			if (_currentBulletFlyingDist > distance)
			{
				_isBulletFlying = false;
				_bulletStrong.SetActive(false);
				_bulletWeak.SetActive(false);
			}
		}
	}

	void LookAtTargetXZ() {
		// Both positions are flattened onto XZ, so the body only turns around the vertical axis.
		Vector3 selfPositionXZ = new Vector3(_self.position.x, 0f, _self.position.z);
		Vector3 targetPositionXZ = new Vector3(_target.position.x, 0f, _target.position.z);
		Player.bodyTransform.rotation = Quaternion.LookRotation(targetPositionXZ - selfPositionXZ);
	}

	void OnModelLoaded () {
		// The effect set is loaded from Resources by Player.data.Mode. Each effect is parented at
		// this object's origin and starts hidden.
		CharaEffect chara = Resources.Load("CharaEffects/" + Player.data.Mode, typeof(CharaEffect)) as CharaEffect;
		_rushingEffect = Instantiate(chara.normalDashAttack) as GameObject;
		_rushingEffect.SetActive(false);
		_rushingEffect.transform.parent = transform;
		_rushingEffect.transform.localPosition = Vector3.zero;

		_chargedRushingEffect = Instantiate(chara.chargeDashAttack) as GameObject;
		_chargedRushingEffect.SetActive(false);
		_chargedRushingEffect.transform.parent = transform;
		_chargedRushingEffect.transform.localPosition = Vector3.zero;

		if (RushAttackUseShot)
		{
			// Dash-specific shot prefabs are used when they are assigned, and the general shot
			// prefabs otherwise. Passing true includes inactive children, so particles can be
			// found while the bullet is hidden.
			_bulletWeak = Instantiate(chara.dashShot ? chara.dashShot : chara.shot) as GameObject;
			_bulletWeak.SetActive(false);
			_peWeak = _bulletWeak.GetComponentsInChildren<ParticleSystem>(
				true);

			_bulletStrong = Instantiate(chara.chargeDashShot ? chara.chargeDashShot : chara.chargeShot) as GameObject;
			_bulletStrong.SetActive(false);
			_peStrong = _bulletStrong.GetComponentsInChildren<ParticleSystem>(
				true);
		}
	}

	internal override void __RB__FixedLateUpdate()
	{
		base.__RB__FixedLateUpdate();
		if (_isInvoke)
		{
			if (!Player.IsCharged)
			{
				Player.ChargeEffect.Clear();
			}

			// Nothing launches until the dash-ready animation state has been left, which holds the
			// wind-up for as long as the animator stays there.
			if (Player.Animator.CurrentStateHash != AnimState.AttackDashReady)
			{
				_isInvoke = false;

				if (RushAttackUseShot)
				{
					// A new bullet is fired only when none is in flight. Its direction is the rush
					// direction, which is already a unit left or right vector.
					if (!_isBulletFlying)
					{
						_currentBulletFlyingDist = 0f;
						_isBulletFlying = true;
						_bulletPos = Player.CenterPivot.position;
						_bulletDir = _rushDir;
						_bulletDir = _bulletDir.normalized;
						_isStrongBullet = Player.IsCharged;

						if(Player.IsCharged)
						{
							// Clearing the particles stops trails left from an earlier shot from
							// appearing at the new firing point.
							foreach (var pe in _peStrong)
							{
								pe.Clear();
							}
						}
						else
						{
							foreach (var pe in _peWeak)
							{
								pe.Clear();
							}
						}
						
					}

					Player.KiraEffect.StopKira();
					Player.ChargeEffect.Clear();
					Player.SetCoolDown(RushAttackCoolDown + 0.1f);
					Player.SE.dashAttack();
					Player.PlayerPhysics.useGravity = true;
					// The early return skips both the countdown and UpdateBullet this tick, so the
					// new bullet takes its first step on the next tick.
					_invokeTime = RushAttackCoolDown;
					return;
				}

				Rush();
			}
		}
		// Only the shot variant sets this countdown in the code shown.
		if(_invokeTime > 0f)
		{
			_invokeTime -= Global.fixedDeltaTime;
			if(_invokeTime <= 0f)
			{
				_isRushAttack = false;
				_startRush = false;
				Player.Animator.SetTrigger(AnimBool.AttackRecovery);
				Player.MoveController.JumpFall();
			}
		}

		UpdateBullet();
	}

	public void StartRushAttack()
	{
		_isRushAttack = true;
		if(Player.IsInasi)
		{
			// A player with IsInasi starts halfway through the rush time. With the defaults that
			// is 0.15625 s, so t begins at 0.5 and skips the rising half of the arc.
			_currentRushTime = RushDist / RushSpeed / 2;
		}
		else
		{
			_currentRushTime = 0;
		}
		_startRush = false;
		if(!Player.IsCharged)
		{
			Player.ChargeEffect.Clear();
		}
		_isInvoke = true;
		_hitStop = 0;
		_originPos = transform.localPosition.SetZ(0);
		LookAtTargetXZ();
		Player.ChargeEffect.Emit();
		Player.PlayerPhysics.useGravity = false;
		Player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
		Player.KiraEffect.StartKira();
		Player.Animator.ResetTrigger(AnimBool.AttackRecovery);
		Player.Animator.SetTrigger(AnimBool.AttackDash);
		// The side is chosen by local X. When the two positions are equal, the player rushes left.
		if(_target.localPosition.x > _self.localPosition.x)
		{
			_rushDir = Vector3.right;
		}
		else
		{
			_rushDir = Vector3.left;
		}
	}

	/// <summary>
	/// Setting _startRush is what lets __RB__FixedUpdate begin moving the player. Clearing
	/// _attacked allows a new hit.
	/// </summary>
	private void Rush()
	{
		BashCamera.instance.Shake (0.1f, 0.2f);
		_startRush = true;
		_attacked = false;
		if(Player.IsCharged)
		{
			_chargedRushingEffect.SetActive(true);
			_chargedRushingEffect.transform.rotation = Quaternion.LookRotation(_rushDir);
		}
		else
		{
			_rushingEffect.SetActive(true);
			_rushingEffect.transform.rotation = Quaternion.LookRotation(_rushDir);
		}
		Player.SE.dashAttack();
		Player.KiraEffect.StopKira();
	}

	protected override void Start () {
		base.Start();
		// Player.Target must already be assigned when Start runs.
		_self = Player.transform;
		_target = Player.Target.transform;
		_invokeTime = 0;
	}
		
	internal override void __RB__FixedUpdate () {
		base.__RB__FixedUpdate ();		
		if (!_isRushAttack) {
			return;
		}
		if (!_startRush) {
			return;
		}
		if (!_attacked
			&& Player.HitXDistanceRestrict < RushAttackReachX
			&& Player.HitYDistance < RushAttackReachY
			&& Player.Target.CanBeHit) {
			_attacked = true;
			BashCamera.instance.Shake (0.2f, 0.3f);
			if(Player.Target.IsGuard)
			{
				// With the default strength of 12, a guarded hit pauses for 0.6 s and a damaging
				// hit passes 0.3 s to ApplyDamage. ApplyDamage's return value then replaces the
				// pause.
				_hitStop = RushAttackStrength * 0.05f;
				var guardPivot = Player.Target.GuardPivot;
				EffectManager.ImpactGuardEffect(Player.Target.transform,
					guardPivot.forward, Player.Target);
			}
			else
			{
				_hitStop = RushAttackStrength * 0.025f;
				Player.SE.dashAttackHit(Player.IsCharged);
				_hitStop = Player.Target.DamageController.ApplyDamage (true,
					RushAttackStrength * (Player.IsCharged ? 1.5f : 1f),
					RushAttackThrowHeight * (Player.IsCharged ? 1.5f : 1f),
					RushAttackThrowDistance * (Player.IsCharged ? 1.5f : 1f),
					RushAttackThrowSpeed * (Player.IsCharged ? 1.5f : 1f), _hitStop);
			}
		}

		if(_hitStop > 0f)
		{
			_hitStop -= Global.fixedDeltaTime;
			return;
		}

		if(Player.IsCharged)
		{
			_chargedRushingEffect.SetActive(true);		
		}
		else
		{
			_rushingEffect.SetActive(true);
		}

		var endPos = _originPos + _rushDir * RushDist;
		var controlPos = _originPos + _rushDir * RushDist / 2 + Vector3.up * RushAttackHeight;

		// Position is taken on a quadratic Bezier curve at t = elapsed time / duration. Clamp01
		// holds the final frame exactly at endPos.
		_currentRushTime += Global.deltaTime * (Player.IsCharged ? 2f : 1);
		float t = _currentRushTime / (RushDist / RushSpeed);
		t = Mathf.Clamp01(t);
		// quadratic
		Vector3 thisPos = (1 - t) * (1 - t) * _originPos
			+ 2 * t * (1 - t) * controlPos + t * t * endPos;
		// The position is left as it was only when the point dips below the ground inside the ±6 X
		// range. In every other case it is applied.
		if(thisPos.y < -0.01f 
				&& (thisPos.x > -6f)
				&& (thisPos.x < 6f))
		{

		}
		else {
			_self.localPosition = thisPos;
		}

		// On finishing, the rush restores gravity, starts the cooldown and triggers recovery.
		if (_currentRushTime > RushDist / RushSpeed) {
			_isRushAttack = false;
			_startRush = false;
			Player.PlayerPhysics.useGravity = true;
			Player.SetCoolDown(RushAttackCoolDown);
			Player.Animator.SetTrigger(AnimBool.AttackRecovery);
			_rushingEffect.SetActive(false);
			_chargedRushingEffect.SetActive(false);
			Player.ChargeEffect.Clear();
		}
	}

	private void CancelAction()
	{
		// This ends the rush at once, without setting a cooldown or triggering recovery. A bullet
		// already in flight is left to continue.
		if(_isRushAttack)
		{
			_isRushAttack = false;
			_startRush = false;
			Player.ChargeEffect.Clear();
			Player.PlayerPhysics.useGravity = true;
			_rushingEffect.SetActive(false);
			_chargedRushingEffect.SetActive(false);
			Player.KiraEffect.StopKira();
			_isInvoke = false;
		}
	}

	public override void SaveState(ByteStream writeOnlyData)
	{
		// The base state is written first. The fields that follow take 7 bool bytes, 4 floats (16
		// bytes) and 4 Vector3s (48 bytes), which is 71 bytes, and must be read back in exactly
		// this order.
		base.SaveState(writeOnlyData);
		writeOnlyData.Write(ref _attacked);
		writeOnlyData.Write(ref _attackSubLine);
		writeOnlyData.Write(ref _currentRushTime);
		writeOnlyData.Write(ref _rushDir); // Write Vector 3
		writeOnlyData.Write(ref _startRush);
		writeOnlyData.Write(ref _isRushAttack);
		writeOnlyData.Write(ref _isInvoke);
		writeOnlyData.Write(ref _invokeTime);
		writeOnlyData.Write(ref _hitStop);
		writeOnlyData.Write(ref _originPos);
		writeOnlyData.Write(ref _isStrongBullet);
		writeOnlyData.Write(ref _isBulletFlying);
		writeOnlyData.Write(ref _currentBulletFlyingDist);
		writeOnlyData.Write(ref _bulletPos);
		writeOnlyData.Write(ref _bulletDir); // Write Vector 3
	}

	public override void LoadState(ByteStream readOnlyData)
	{
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _attacked);
		readOnlyData.Read(ref _attackSubLine);
		readOnlyData.Read(ref _currentRushTime);
		readOnlyData.Read(ref _rushDir); // Read Vector 3
		readOnlyData.Read(ref _startRush);
		readOnlyData.Read(ref _isRushAttack);
		readOnlyData.Read(ref _isInvoke);
		readOnlyData.Read(ref _invokeTime);
		readOnlyData.Read(ref _hitStop);
		readOnlyData.Read(ref _originPos);
		readOnlyData.Read(ref _isStrongBullet);
		readOnlyData.Read(ref _isBulletFlying);
		readOnlyData.Read(ref _currentBulletFlyingDist);
		readOnlyData.Read(ref _bulletPos);
		readOnlyData.Read(ref _bulletDir); // Read Vector 3
	}

	public override void DebugState(List<object> list)
	{
		// Follows the save order, with the two hit distances added at the front.
		list.Add(Player.HitXDistance);
		list.Add(Player.HitYDistance);
		list.Add(_attacked);
		list.Add(_attackSubLine);
		list.Add(_currentRushTime);
		list.Add(_rushDir);
		list.Add(_startRush);
		list.Add(_isRushAttack);
		list.Add(_isInvoke);
		list.Add(_invokeTime);
		list.Add(_hitStop);
		list.Add(_originPos);
		list.Add(_isStrongBullet);
		list.Add(_isBulletFlying);
		list.Add(_currentBulletFlyingDist);
		list.Add(_bulletPos);
		list.Add(_bulletDir);
	}
}
