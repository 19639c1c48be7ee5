/*
 * Drives a character's attack button in fixed steps, either as a melee strike or, when UseShot is
 * set, as a bullet that this class moves and hit-tests itself. __RB__FixedUpdate starts an action
 * when the button is released with nothing in progress, and picks normal or charged from
 * Player.IsCharged. __RB__FixedLateUpdate then follows the animator state. It plays effects in the
 * windup state, lands the hit or launches the bullet in the impact state, and counts
 * _actionImpactTime down to set the cooldown and end the action. UpdateBullet runs on every late
 * step, and SaveState and LoadState carry the per-action fields so a rollback can restore them.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AttackController : BaseAction {
	/// <summary>
	/// Both are cached in Start and read by LookAtTargetXZ to turn the body toward the opponent.
	/// </summary>
	private Transform _transform;
	private Transform _target;

	/// <summary>
	/// __RB__FixedUpdate sets _isAttacking only for melee and _isShooting only for shots, and
	/// starts neither while one is true.
	/// </summary>
	private bool _isAttacking;
	private bool _isShooting;

	public float AttackMaxThrowSpeed = 10.0f;
	public float AttackMaxThrowHeight = 1.5f;
	public float AttackMaxThrowDistance = 3.0f;
	public float ChargeAttackMaxThrowSpeed = 15.0f;
	public float ChargeAttackMaxThrowHeight = 1.5f;
	public float ChargeAttackMaxThrowDistance = 3.0f;
	public float ComboAttackThrowSpeed = 7.0f;
	public float ComboAttackThrowHeight = 3.0f;
	public float ComboAttackThrowDistance = 3.0f;
	public float AttackRadius = 4.0f;
	public float AttackReachX = 1.5f;
	public float AttackReachY = 1.5f;
	public float ChargeAttackReachX = 1.8f;
	public float ChargeAttackReachY = 1.8f;
	/// <summary>
	/// Attack and ChargeAttack also set the pause after a hit: times 0.025 for a clean hit, or
	/// times 0.05 when the target guards.
	/// </summary>
	public float Attack = 3f;
	public float AttackCombo01 = 3f;
	public float AttackCombo02 = 3f;
	public float AttackCombo03 = 5f;
	public float ChargeAttack = 50f;
	public float AttackCoolDown = 0.2f;
	public float ChargeAttackCoolDown = 0.4f;
	/// <summary>
	/// These preset the countdown only for shots; a melee action starts its countdown at zero.
	/// </summary>
	public float AttackImpactTime = 0.3f;
	public float ChargeAttackImpactTime = 0.6f;
	public float AttackChargeTime = 0.25f;
	public bool UseShot = false;
	public bool ChargedAttackBothSide = false;

	public float ShotMaxThrowSpeed = 20.0f;
	public float ShotMaxThrowHeight = 1.5f;
	public float ShotMaxThrowDistance = 3.0f;
	public float ShotChargeMaxThrowSpeed = 20.0f;
	public float ShotChargeMaxThrowHeight = 1.5f;
	public float ShotChargeMaxThrowDistance = 3.0f;
	public float Shot = 25f;
	public float ShotCoolDown = 0.2f;
	public float ChargeShot = 50f;
	public float ChargeShotCoolDown = 0.7f;
	public float ShotSpeed = 6f;
	public float ChargedShotSpeed = 6f;
	public float ShotDistance = 5f;
	public float ChargedShotDistance = 5f;
	public float ShotReachX = 1f;
	public float ShotReachY = 1f; 
	public float ChargedShotReachX = 1f;
	public float ChargedShotReachY = 1f;
	
	/// <summary>
	/// True only while a melee action is in the normal windup or normal impact animator state.
	/// </summary>
	public bool IsNormalAttack{
		get{
			return (AnimState.Attack == Player.Animator.CurrentStateHash || 
				AnimState.AttackImpact == Player.Animator.CurrentStateHash) && 
					_isAttacking;
		}
	}

	public bool IsChargedAttack{
		get{
			return (AnimState.AttackStrong == Player.Animator.CurrentStateHash || 
				AnimState.AttackStrongImpact == Player.Animator.CurrentStateHash) && 
					_isAttacking;
		}
	}
	
	// Hit Check Property
	public bool IsAttacking{
		get{return _isAttacking;}
		private set{_isAttacking = value;}
	} 
	public bool IsShooting{
		get{return _isShooting;}
		private set{_isShooting = value;}
	}
	/// <summary>
	/// Returns the x plus y distance between the bullet and the target's centre; with the bullet at
	/// (2,1) and the target at (1,3), that is 1 + 2 = 3. With no bullet in flight it returns 9999,
	/// so any reach comparison fails.
	/// </summary>
	public float BulletHitDist
	{
		get
		{
			if(_isBulletFlying == false) return 9999.0f;

			Vector3 p = _bulletPos - Player.Target.CenterPivot.position;
			return Mathf.Abs(p.x)+Mathf.Abs(p.y);
		}
	}
	
	protected override void Start() {
		base.Start();
		_transform = transform;
		// Player.Target must already be assigned when Start runs.
		_target = Player.Target.transform;
	}
	
	/// <summary>
	/// Loads the effect asset for the player's mode from Resources. AttackingStrong reads ef for
	/// the charged hit-stop interval, so this must run before a charged melee hit. Both bullets are
	/// created once through BaseAction's pooled Instantiate and kept inactive until UpdateBullet
	/// places and shows them.
	/// </summary>
	private void OnModelLoaded(){
		ef = Resources.Load("CharaEffects/" + Player.data.Mode, typeof(CharaEffect)) as CharaEffect;
		
		if (UseShot)
		{
			_bulletWeak = Instantiate(ef.shot) as GameObject;
			_bulletWeak.SetActive(false);
			_peWeak = _bulletWeak.GetComponentsInChildren<ParticleSystem>(true);
			
			_bulletStrong = Instantiate(ef.chargeShot) as GameObject;
			_bulletStrong.SetActive(false);
			_peStrong = _bulletStrong.GetComponentsInChildren<ParticleSystem>(true);
		}
	}
	
	internal override void __RB__FixedLateUpdate() {
		// Windup phase: on the first step in the Attack or AttackStrong state, the effect and
		// sound play once, guarded by _startEffect.
		if(IsAttacking || IsShooting){
			if(AnimState.Attack == Player.Animator.CurrentStateHash || 
				AnimState.AttackStrong == Player.Animator.CurrentStateHash){
					if(_startEffect == false){
							EffectManager.AttackEffect(transform, Player.bodyTransform.forward,
										Player.data.Mode, Player.IsCharged);
							// A charged melee can already connect during windup; the _attacked
							// check in AttackingStrong keeps it to one hit.
							if(Player.IsCharged)
							{
								Player.SE.attack(true);
								if(IsAttacking)
									AttackingStrong();
							}
							else
								Player.SE.attack(false);
						}
						_startEffect = true;
			}
			// Impact phase: starts the countdown. Melee retries the hit on every step until it
			// lands, while a shot launches its bullet once from the player's centre, guarded by
			// _attacked.
			if(AnimState.AttackImpact == Player.Animator.CurrentStateHash || 
						AnimState.AttackStrongImpact == Player.Animator.CurrentStateHash){
				_startCountDown = true;
				
				if(IsAttacking){
					if (Player.IsCharged) {
						Player.Target.DamageController.ResetSpecialHitStop();
						AttackingStrong();
					}
					else
						Attacking();
				}else if(_attacked == false){
						_attacked = true;
						_isBulletFlying = true;
						_isStrongBullet = Player.IsCharged;
						_bulletPos = Player.CenterPivot.position;
						_currentBulletFlyingDist = 0;
				}
			}
		}

		// A melee action that never hit still has _actionImpactTime 0, so it ends on its first
		// impact step. A clean normal hit with Attack 3 sets 0.075 in the same step, unless
		// ApplyDamage returns another value.
		if(_startCountDown)
		{
			_actionImpactTime -= Global.fixedDeltaTime;

			// A charged shot restores gravity as soon as its countdown starts; a charged melee
			// waits until the countdown ends.
			if(IsAttacking == false && Player.IsCharged == true)
			{
				Player.PlayerPhysics.useGravity = true;
				Player.ChargeEffect.Clear();
			}
			
			if(_actionImpactTime < 0.0f)
			{
				if(IsAttacking)
				{
					Player.SetCoolDown(Player.IsCharged? ChargeAttackCoolDown: AttackCoolDown);

					if (Player.IsCharged) {
						Player.PlayerPhysics.useGravity = true;
						Player.ChargeEffect.Clear();
					}
				}
				else
					Player.SetCoolDown(Player.IsCharged? ChargeShotCoolDown: ShotCoolDown);

				Player.Target.DamageController.SpecialLastHit();
				
				// The recovery trigger plus the cleared flags let the next button release start a
				// new action.
				Player.Animator.SetTrigger(AnimBool.AttackRecovery);
				ActionFinishedFunc();
			}
		}

		// The bullet can outlive its action, so it is stepped every late update.
		UpdateBullet();

	}

	internal override void __RB__FixedUpdate() {
		base.__RB__FixedUpdate ();

		// On a step where AttackDown or AttackUp is set, the method returns before AttackButtonUp
		// is checked, so no action starts on that step.
		if(Player.Input.AttackDown || Player.Input.AttackUp)
		{
			if(!Player.IsCharged)
				Player.ChargeEffect.Clear();
			return;
		}

		if(Player.Input.AttackButtonUp && !IsAttacking && !IsShooting)
		{
			if(!Player.CanAction)
			{
				Player.ChargeEffect.Clear();
				return ;
			}
			if(!Player.IsCharged)
				Player.ChargeEffect.Clear();
			else
			{
				// A charged action hovers: gravity stays off and velocity is zeroed until the
				// countdown restores them.
				Player.PlayerPhysics.useGravity = false;
				Player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
			}
			if(!UseShot)
			{
				IsAttacking = true;
				_actionImpactTime = 0;
				_attacked = false;
				_startCountDown = false;
				_startEffect = false;
				
				LookAtTargetXZ();

				if(Player.IsCharged)
					Player.Animator.SetTrigger(AnimBool.AttackStrong);
				else
					Player.Animator.SetTrigger(AnimBool.Attack);
			}
			else if(!_isBulletFlying)
			{
				IsShooting = true;
				_attacked = false;
				_startCountDown = false;
				_startEffect = false;
				_actionImpactTime = Player.IsCharged ?
									ChargeAttackImpactTime :
									AttackImpactTime;
				
				LookAtTargetXZ();

				// Bullets travel only along x, toward the side the target is on; equal x sends the
				// bullet left.
				if(Player.Target.transform.position.x > transform.position.x)
					_bulletDir = Vector3.right;
				else
					_bulletDir = Vector3.left;

				if(Player.IsCharged)
				{
					Player.Animator.SetTrigger(AnimBool.AttackStrong);

					// Clearing the particles of the reused bullet drops any trail left from its
					// previous flight.
					foreach(ParticleSystem p in _peStrong)
					{
						p.Clear();
					}
				}
				else
				{
					Player.Animator.SetTrigger(AnimBool.Attack);
					foreach(ParticleSystem p in _peWeak)
					{
						p.Clear();
					}
				}
				
			}
		}
	}
	
	#region Shot


	private GameObject _bulletWeak;
	private GameObject _bulletStrong;
	
	private ParticleSystem[] _peWeak;
	private ParticleSystem[] _peStrong;
	
	private bool _isBulletFlying = false;
	private bool _isStrongBullet = false;
	private Vector3 _bulletPos;
	private Vector3 _bulletDir;
	private float _currentBulletFlyingDist = 0;

	private CharaEffect ef;
	
	/// <summary>
	/// Moves the bullet by speed times the fixed step along x, then tests a box of plus or minus
	/// reach around the target's centre. With ShotSpeed 6 and ShotDistance 5, a weak bullet that
	/// hits nothing expires after about 5/6 of a second of fixed steps.
	/// </summary>
	private void UpdateBullet()
	{
		if(_isBulletFlying)
		{
			float _speed;
			float _reachX;
			float _reachY;
			float _maxDist;
			
			if(_isStrongBullet == false)
			{
				_speed = ShotSpeed;
				_reachX = ShotReachX;
				_reachY = ShotReachY;
				_maxDist = ShotDistance;
			}
			else
			{
				_speed = ChargedShotSpeed;
				_reachX = ChargedShotReachX;
				_reachY = ChargedShotReachY;
				_maxDist = ChargedShotDistance;
			}
				
			_bulletPos += _bulletDir * _speed * Global.fixedDeltaTime;
		
			if(_isStrongBullet)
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

			Vector3 hitPosition = _bulletPos - Player.Target.CenterPivot.position;
			if(Mathf.Abs(hitPosition.x) < _reachX &&
				Mathf.Abs(hitPosition.y) < _reachY &&
				Player.Target.CanBeShotHit)
			{
				// A hit stops the bullet and hides both bullet objects; a guarding target takes no
				// damage and shows the guard effect instead.
				_isBulletFlying = false;
				_bulletStrong.SetActive(false);
				_bulletWeak.SetActive(false);

				if(!Player.Target.IsGuard)
				{
					// The arguments follow the same order as the melee calls: strong flag, damage,
					// throw height, throw distance, throw speed, and a zero pause for shots.
					Player.Target.DamageController.ApplyDamage(
						_isStrongBullet,
						_isStrongBullet ? ChargeShot : Shot,
						_isStrongBullet ? ShotChargeMaxThrowHeight : ShotMaxThrowHeight,
						_isStrongBullet ? ShotChargeMaxThrowDistance : ShotMaxThrowDistance,
						_isStrongBullet ? ShotChargeMaxThrowSpeed : ShotMaxThrowSpeed,
						0f
					);
				}
				else
				{
					Transform guardTransform = Player.Target.GuardPivot;
					EffectManager.ImpactGuardEffect(Player.Target.transform, guardTransform.forward, Player.Target);
				}
			}

			_currentBulletFlyingDist += _speed * Global.fixedDeltaTime;
			if(_currentBulletFlyingDist > _maxDist)
			{
				_isBulletFlying = false;
				_bulletStrong.SetActive(false);
				_bulletWeak.SetActive(false);
			}

		}
	}

	#endregion
	

	private bool IsTargetGuarding{
		get{return Player.Target.IsGuard;}
	}
	private bool _attackSubLine = false;
	/// <summary>
	/// _actionImpactTime holds the seconds left before the action ends. _attacked records that this
	/// action's hit or launch already happened. _startCountDown and _startEffect gate the countdown
	/// and the one-time windup effect.
	/// </summary>
	private float _actionImpactTime = 0; 
	private bool _attacked = false;
	private bool _startCountDown = false;
	private bool _startEffect = false;
	
	/// <summary>
	/// The field order here must match LoadState exactly, after the base state.
	/// </summary>
	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		writeOnlyData.Write<bool>(ref _isAttacking);
		writeOnlyData.Write<bool>(ref _isShooting);
		writeOnlyData.Write<bool>(ref _attackSubLine);
		
		writeOnlyData.Write<bool>(ref _isBulletFlying);
		writeOnlyData.Write<bool>(ref _isStrongBullet);
		writeOnlyData.Write<Vector3>(ref _bulletPos);
		writeOnlyData.Write<Vector3>(ref _bulletDir);
		writeOnlyData.Write<float>(ref _currentBulletFlyingDist);
		
		writeOnlyData.Write<float>(ref _actionImpactTime);
		writeOnlyData.Write<bool>(ref _attacked);
		writeOnlyData.Write<bool>(ref _startCountDown);
		writeOnlyData.Write<bool>(ref _startEffect);
	}
	
	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read<bool>(ref _isAttacking);
		readOnlyData.Read<bool>(ref _isShooting);
		readOnlyData.Read<bool>(ref _attackSubLine);
		
		readOnlyData.Read<bool>(ref _isBulletFlying);
		readOnlyData.Read<bool>(ref _isStrongBullet);
		readOnlyData.Read<Vector3>(ref _bulletPos);
		readOnlyData.Read<Vector3>(ref _bulletDir);
		readOnlyData.Read<float>(ref _currentBulletFlyingDist);
		
		readOnlyData.Read<float>(ref _actionImpactTime);
		readOnlyData.Read<bool>(ref _attacked);
		readOnlyData.Read<bool>(ref _startCountDown);
		readOnlyData.Read<bool>(ref _startEffect);
	}

	public override void DebugState(List<object> list) {
		list.Add(_isAttacking);
		list.Add(_isShooting);
		list.Add(_attackSubLine);
		
		list.Add(_isBulletFlying);
		list.Add(_isStrongBullet);
		list.Add(_bulletPos);
		list.Add(_bulletDir);
		list.Add(_currentBulletFlyingDist);
		
		list.Add(_actionImpactTime);
		list.Add(_startCountDown);
		list.Add(_startEffect);
		list.Add(_attacked);
	}

	private void DebugLog(string format, params System.Object[] args)
	{
			Debug.Log( string.Format(format , args) );
	}


	
	
	private void LookAtTargetXZ()
	{
		// Zeroing y makes the body turn only around the vertical axis.
		Vector3 p = new Vector3(_transform.position.x, 0f, _transform.position.z);
		Vector3 t = new Vector3(_target.position.x, 0f, _target.position.z);

		Player.bodyTransform.rotation = Quaternion.LookRotation(t - p);
	}


	#region attack
	/// <summary>
	/// _attacked is left as is here and is reset when the next action starts.
	/// </summary>
	private void ActionFinishedFunc(){
		IsAttacking = false;
		IsShooting = false;
		_startCountDown = false;
	}

	/// <summary>
	/// Also undoes a charged hover by restoring gravity and clearing the charge effect.
	/// </summary>
	private void CancelAction(){
		ActionFinishedFunc();
		Player.PlayerPhysics.useGravity = true;
		Player.ChargeEffect.Clear();
	}

	/// <summary>
	/// Hits at most once per action. An out-of-reach or unhittable target returns without setting
	/// _attacked, so later impact steps retry. With Attack 3, a clean hit sets 0.075 s and a
	/// guarded one 0.15 s.
	/// </summary>
	private void Attacking()
	{	
		if(_attacked)
			return;
		if(IsAttacking){
			if( Player.HitXDistanceRestrict >= AttackReachX || 
				Player.HitYDistance >= AttackReachY ||
				Player.Target.CanBeHit == false)
				return;
			
			_attacked = true;
			BashCamera.instance.Shake(0.1f,0.1f);
			if(IsTargetGuarding == false){
				_actionImpactTime = Attack * 0.025f;
				
				Player.SE.attackHit (false);
				
				_actionImpactTime = Player.Target.DamageController.ApplyDamage(false, Attack, 0f, AttackMaxThrowDistance, 0f, _actionImpactTime);

			}else{
				_actionImpactTime = Attack * 0.05f;
				Transform guardTransform = Player.Target.GuardPivot;
				EffectManager.ImpactGuardEffect(Player.Target.transform, guardTransform.forward, Player.Target);
			}
		}
	}
	/// <summary>
	/// ChargedAttackBothSide selects HitXDistanceBoth instead of HitXDistanceRestrict for the x
	/// reach test. ChargeAttack 50 gives 1.25 s before ApplyDamage's returned value replaces it, or
	/// 2.5 s when the target guards.
	/// </summary>
	private void AttackingStrong(){
		if(_attacked)
			return;
		if(IsAttacking){
			
			float hitDist = 0;
			
			if(ChargedAttackBothSide == true)
				hitDist = Player.HitXDistanceBoth;
			else
				hitDist = Player.HitXDistanceRestrict;
			
			if(hitDist >= ChargeAttackReachX ||
				Player.HitYDistance >= ChargeAttackReachY ||
				Player.Target.CanBeHit == false)
				return;
			
			_attacked = true;

			if(IsTargetGuarding == false){
				Player.SE.attackHit (true);
				_actionImpactTime = ChargeAttack * 0.025f;
				Player.Target.DamageController.SetSpecialHitStop(ef.ChargeAttackEffectInterval);
				_actionImpactTime = Player.Target.DamageController.ApplyDamage(true, ChargeAttack, ChargeAttackMaxThrowHeight, ChargeAttackMaxThrowDistance, ChargeAttackMaxThrowSpeed, _actionImpactTime);
			}else{
				_actionImpactTime = ChargeAttack * 0.05f;
				Transform guardTransform = Player.Target.GuardPivot;
				EffectManager.ImpactGuardEffect(Player.Target.transform, guardTransform.forward, Player.Target);
			}
		}
	}
	#endregion  
}
