/*
 * Runs a character's swoop attack as a timed sequence driven from the fixed-step hooks.
 * StartFallAttack holds the character still in mid-air and starts the swoop animation. Once the
 * animator leaves the swoop states, __RB__FixedLateUpdate either launches a projectile along the
 * fall direction or begins the dive, which __RB__FixedUpdate moves downward, hit-tests against
 * Player.Target and ends on landing. Projectile and dive share _direction, the charge state read
 * from Player.IsCharged and the effect objects built in OnModelLoaded, and the gameplay fields are
 * saved and restored in one fixed order so an attack can resume mid-sequence.
 */
using UnityEngine;
using System.Collections.Generic;

public class FallAttackController : BaseAction {

	/// <summary>
	/// Base damage of both the dive and the projectile. A charged hit multiplies it and the three
	/// throw values by 1.5, so the default 10 becomes 15. For the dive it also sets the hit stop,
	/// at 0.025 or 0.05 seconds per point.
	/// </summary>
	public float FallAttackStrength = 10.0f;
	public float FallVelocityX = 0f;
	/// <summary>
	/// Dive velocity per second. X is multiplied by _direction so a positive value moves toward the
	/// side chosen at start. The same vector, normalized, is the projectile direction, and the
	/// defaults (0, -24, 0) give straight down.
	/// </summary>
	public float FallVelocityY = -24f;
	public float FallVelocityZ = 0f;
	/// <summary>
	/// Maximum foot distance to the target for a dive hit on each axis; doubled while charged.
	/// </summary>
	public float FallAttackReachX = 1.0f;
	public float FallAttackReachY = 1.0f;
	public float FallDownAttackThrowSpeed = 10.0f;
	public float FallDownAttackThrowHeight = 2.0f;
	public float FallDownAttackThrowDistance = 0.5f;
	public float FallHitStop = 0.2f; // 0秒にディレイなし
	/// <summary>
	/// When true the attack fires a projectile instead of diving. OnModelLoaded also reads it and
	/// builds the projectile objects only if it is set at that time.
	/// </summary>
	public bool FallAttackUseShot = false;
	public float FallShotSpeed = 6f;
	/// <summary>
	/// Travel length after which a projectile that has not hit is removed; at the default speed 6
	/// and distance 5 it lives about 0.83 seconds.
	/// </summary>
	public float FallShotDistance = 5f;
	/// <summary>
	/// Used as the landing cooldown, as the delay before recovery in projectile mode, and, plus
	/// 0.1, as the projectile-mode cooldown.
	/// </summary>
	public float FallAttackCoolDown = 0.5f;
	public float FallShotReachX = 1.0f;
	public float FallShotReachY = 1.0f;
	
	/// <summary>
	/// _isFallAttack covers the whole attack, from StartFallAttack until landing, cancel or the end
	/// of the projectile-mode timer; _isFalling is only true while the dive is moving.
	/// </summary>
	private bool _isFallAttack = false;
	private bool _attackSubLine = false;
	/// <summary>
	/// Limits the dive to one hit per attack.
	/// </summary>
	private bool _attacked = false;
	private bool _isFalling = false;
	/// <summary>
	/// Set by StartFallAttack and consumed once the swoop animation is over, which is what starts
	/// the dive or the projectile.
	/// </summary>
	private bool _isInvoke = false;
	public bool IsFallAttack {
		get { return _isFallAttack; }
	}
	
	public bool IsFalling {
		get { return _isFalling; }
	}
	
	/// <summary>
	/// Countdown set only in projectile mode; when it crosses zero the attack ends with recovery
	/// and a fall.
	/// </summary>
	private float _invokeTime = 0f;
	/// <summary>
	/// Remaining dive hit stop in seconds; while positive the dive does not move.
	/// </summary>
	private float _hitStop = 0f;
	/// <summary>
	/// +1 or -1, fixed at StartFallAttack by which side the target is on.
	/// </summary>
	private float _direction = 0f;
	
	private GameObject _swoopEffectL;
	private GameObject _swoopEffectR;
	private GameObject _chargedSwoopEffectL;
	private GameObject _chargedSwoopEffectR;
	/// <summary>
	/// Particle systems of each effect, gathered with inactive children included so they can be
	/// cleared before the effect is shown again.
	/// </summary>
	private ParticleSystem[] _swesL;
	private ParticleSystem[] _swesR;
	private ParticleSystem[] _cswesL;
	private ParticleSystem[] _cswesR;

	/// <summary>
	/// Hand-attached effects; they stay null when the hand bone or prefab is missing, hence the
	/// null checks wherever they are used.
	/// </summary>
	private GameObject _ppEffect;
	private ParticleSystem[] _ppes;
	private GameObject _cppEffect;
	private ParticleSystem[] _cppes;

	private GameObject _bulletWeak;
	private GameObject _bulletStrong;

	private ParticleSystem[] _peWeak;
	private ParticleSystem[] _peStrong;

	/// <summary>
	/// Copied from IsCharged at launch, so a later change of charge does not alter a projectile
	/// already in flight.
	/// </summary>
	private bool _isStrongBullet = false;
	private bool _isBulletFlying = false;
	private Vector3 _bulletPos;
	private Vector3 _bulletDir;
	private float _currentBulletFlyingDist = 0f;

	/// <summary>
	/// Advances the projectile one fixed step and resolves it, doing nothing unless
	/// _isBulletFlying. The hit test uses only the X and Y distance to the target's CenterPivot,
	/// ignores Z, and requires CanBeShotHit. A hit stops the projectile and either deals damage,
	/// with every value times 1.5 if strong, or plays the guard effect. Otherwise the projectile is
	/// removed once its travel exceeds FallShotDistance or it drops below y 0.
	/// </summary>
	private void UpdateBullet() {
		if (_isBulletFlying == true) {
			float shotSpeed = FallShotSpeed;
			float reachX = FallShotReachX;
			float reachY = FallShotReachY;
			float shotDistance = FallShotDistance;
			_bulletPos += _bulletDir * shotSpeed * Global.fixedDeltaTime;
			if (_isStrongBullet == true) {
				_bulletStrong.transform.position = _bulletPos;
				// Points the visual along the flight direction.
				_bulletStrong.transform.LookAt(_bulletPos + _bulletDir);
				_bulletStrong.SetActive(true);
			} else {
				_bulletWeak.transform.position = _bulletPos;
				_bulletWeak.transform.LookAt(_bulletPos + _bulletDir);
				_bulletWeak.SetActive(true);
			}
			
			// 当たっている
			Vector3 hitDistance = _bulletPos - Player.Target.CenterPivot.position;
			if (Mathf.Abs(hitDistance.x) < reachX &&
			    Mathf.Abs(hitDistance.y) < reachY &&
			    Player.Target.CanBeShotHit == true) {
				
				_isBulletFlying = false;
				_bulletWeak.SetActive(false);
				_bulletStrong.SetActive(false);
				
				// A guarded hit deals no damage and only shows the guard impact.
				if (Player.Target.IsGuard == false) {
					Player.Target.DamageController.ApplyDamage(true
					                                           , FallAttackStrength * (_isStrongBullet == true ? 1.5f : 1f)
					                                           , FallDownAttackThrowHeight * (_isStrongBullet == true ? 1.5f : 1f)
					                                           , FallDownAttackThrowDistance * (_isStrongBullet == true ? 1.5f : 1f)
					                                           , FallDownAttackThrowSpeed * (_isStrongBullet == true ? 1.5f : 1f)
					                                           , 0f); // 衝撃波は最後の一撃に合わせるので途中ではhitStop不要
				} else {
					Transform gp = Player.Target.GuardPivot;
					EffectManager.ImpactGuardEffect(Player.Target.transform, gp.forward, Player.Target);
				}
			}
			
			_currentBulletFlyingDist += shotSpeed * Global.fixedDeltaTime;
			if (_currentBulletFlyingDist > shotDistance ||
			    _bulletPos.y < 0) { // 当たってなければ一定距離で消せ
				_isBulletFlying = false;
				_bulletStrong.SetActive(false);
				_bulletWeak.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Acts on _isInvoke only after the animator has left both AttackSwoopReady and AttackSwoop, so
	/// the dive or shot starts after the wind-up. The flag is cleared first so this runs once per
	/// attack. It then runs the projectile-mode timer and advances any projectile.
	/// </summary>
	internal override void __RB__FixedLateUpdate () {
		base.__RB__FixedLateUpdate();
		if (_isInvoke == true && Player.Animator.CurrentStateHash != AnimState.AttackSwoopReady && Player.Animator.CurrentStateHash != AnimState.AttackSwoop) {
			_isInvoke = false;
			if (FallAttackUseShot == true) {

				// A second launch while one is in flight is skipped, but the cooldown, sound and
				// timer below still apply.
				if (_isBulletFlying == false) { // 弾が飛んでる間は再開しない（これが使われている時はURLSで兼用してるから特にないが）
					_currentBulletFlyingDist = 0f;
					
					_isBulletFlying = true;
					_bulletPos = Player.CenterPivot.position;
					// With the defaults (0, -24, 0) this normalizes to (0, -1, 0).
					_bulletDir = new Vector3(FallVelocityX * _direction, FallVelocityY, FallVelocityZ);
					_bulletDir = _bulletDir.normalized;
					
					_isStrongBullet = Player.IsCharged;
					
					// Clearing leftover particles makes the reused projectile effect start fresh.
					if (Player.IsCharged == true) {
						foreach (ParticleSystem ps in _peStrong) {
							ps.Clear();
						}
					} else {
						foreach (ParticleSystem ps in _peWeak) {
							ps.Clear();
						}
					}
				}
				
				Player.KiraEffect.StopKira();
				Player.ChargeEffect.Clear();
				Player.SetCoolDown(FallAttackCoolDown + 0.1f); // クールダウンの設定は行う（弾道の小ささをカバー）
				Player.SE.fallAttack();

				// StartFallAttack switched gravity off, so projectile mode turns it back on to let
				// the character fall normally. The return skips UpdateBullet, so a new projectile
				// first moves on the next step.
				Player.PlayerPhysics.useGravity = true;
				// With the default cooldown, recovery below ends the attack 0.5 seconds later.
				_invokeTime = FallAttackCoolDown;
				return;
			} else {
				FallAttack();
			}
		} 
		// Only projectile mode sets _invokeTime, so this block ends that mode; the dive ends on
		// landing in __RB__FixedUpdate.
		if (_invokeTime > 0f) {
			_invokeTime -= Global.fixedDeltaTime;
			if (_invokeTime <= 0f) {
				_isFallAttack = false;
				_isFalling = false;
				Player.Animator.SetTrigger(AnimBool.AttackRecovery);
				Player.MoveController.JumpFall();
			}
		}
		UpdateBullet();
	}
	
	protected override void Start () {
		base.Start();
		_invokeTime = 0f;
	}
	
	/// <summary>
	/// Instantiates the effect objects from the CharaEffect resource named after Player.data.Mode.
	/// Swoop effects are parented to this transform at its origin. Projectiles stay unparented
	/// because UpdateBullet places them in world space. The fall-specific shot prefabs fall back to
	/// the general shot prefabs when unset.
	/// </summary>
	private void OnModelLoaded() {
		CharaEffect ce = Resources.Load("CharaEffects/" + Player.data.Mode, typeof(CharaEffect)) as CharaEffect;
		
		if (FallAttackUseShot == true) {
			_bulletWeak = Instantiate(ce.fallShot != null ? ce.fallShot : ce.shot) as GameObject;
			_bulletWeak.SetActive(false);
			_peWeak = _bulletWeak.GetComponentsInChildren<ParticleSystem>(true);

			_bulletStrong = Instantiate(ce.chargeFallShot != null ? ce.chargeFallShot : ce.chargeShot) as GameObject;
			_bulletStrong.SetActive(false);
			_peStrong = _bulletStrong.GetComponentsInChildren<ParticleSystem>(true);
		}
		
		_swoopEffectL = Instantiate(ce.normalFallAttackL) as GameObject;
		_swoopEffectL.transform.parent = transform;
		_swoopEffectL.transform.localPosition = Vector3.zero;
		_swoopEffectL.SetActive(false);
		_swesL = _swoopEffectL.GetComponentsInChildren<ParticleSystem>(true);
		
		_swoopEffectR = Instantiate(ce.normalFallAttackR) as GameObject;
		_swoopEffectR.transform.parent = transform;
		_swoopEffectR.transform.localPosition = Vector3.zero;
		_swoopEffectR.SetActive(false);
		_swesR = _swoopEffectR.GetComponentsInChildren<ParticleSystem>(true);

		_chargedSwoopEffectL = Instantiate(ce.chargeFallAttackL) as GameObject;
		_chargedSwoopEffectL.transform.parent = transform;
		_chargedSwoopEffectL.transform.localPosition = Vector3.zero;
		_chargedSwoopEffectL.SetActive(false);
		_cswesL = _chargedSwoopEffectL.GetComponentsInChildren<ParticleSystem>(true);

		_chargedSwoopEffectR = Instantiate(ce.chargeFallAttackR) as GameObject;
		_chargedSwoopEffectR.transform.parent = transform;
		_chargedSwoopEffectR.transform.localPosition = Vector3.zero;
		_chargedSwoopEffectR.SetActive(false);
		_cswesR = _chargedSwoopEffectR.GetComponentsInChildren<ParticleSystem>(true);

		// A fixed bone path; Find returns null if the model lacks it, and the hand effects then
		// stay null.
		Transform charaHand =
			Player.bodyTransform
			.Find("metarig/hips_main/hips/spine/chest/shoulder_R/upper_arm_R/forearm_R/hand_R");
		if (charaHand != null && ce.normalPeak != null) {
			_ppEffect = Instantiate(ce.normalPeak) as GameObject;
			_ppEffect.SetActive(false);
			_ppEffect.transform.parent = charaHand;
			_ppEffect.transform.localPosition = Vector3.zero;
			_ppes = _ppEffect.GetComponentsInChildren<ParticleSystem>(true);
		}
		
		if (charaHand != null && ce.chargePeak != null) {
			_cppEffect = Instantiate(ce.chargePeak) as GameObject;
			_cppEffect.SetActive(false);
			_cppEffect.transform.parent = charaHand;
			_cppEffect.transform.localPosition = Vector3.zero;
			_cppes = _cppEffect.GetComponentsInChildren<ParticleSystem>(true);
		}
	}
	
	/// <summary>
	/// Starts the attack by resetting the per-attack flags and picking the direction: +1 when the
	/// target's x is at or right of ours, -1 when it is to the left. It triggers the swoop
	/// animation and holds the character in mid-air by disabling gravity and zeroing velocity.
	/// Resetting AttackRecovery drops any recovery trigger still pending from an earlier action.
	/// </summary>
	public void StartFallAttack () {
		_isFallAttack = true;
		_attacked = false;
		_isFalling = false;
		_isInvoke = true;
		_hitStop = 0f;
		
		// An uncharged start clears the charge effect at once; a charged start keeps it until the
		// dive or shot begins.
		if (Player.IsCharged == false) {
			Player.ChargeEffect.Clear();
		}

		_direction = 1f;
		if (Player.Target.transform.position.x < transform.position.x) {
			_direction = -1f;
		}
		Player.Animator.SetTrigger(AnimBool.AttackSwoop);
		
		Player.PlayerPhysics.useGravity = false;
		Player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
		Player.Animator.ResetTrigger(AnimBool.AttackRecovery);
		
		Player.KiraEffect.StartKira();
	}
	
	/// <summary>
	/// Begins the dive. Setting _isFalling lets __RB__FixedUpdate move it. It then shows the left
	/// or right swoop effect and the hand effect, each in its charged or normal form, clearing old
	/// particles first.
	/// </summary>
	private void FallAttack () {
		_isFalling = true;
		Player.KiraEffect.StopKira();
		Player.SE.fallAttack();

		if (_direction > 0f) {
			if (Player.IsCharged == true) {
				foreach (ParticleSystem ps in _cswesR) {
					ps.Clear();
				}
				_chargedSwoopEffectR.SetActive(true);
			} else {
				foreach (ParticleSystem ps in _swesR) {
					ps.Clear();
				}
				_swoopEffectR.SetActive(true);
			}
		} else {
			if (Player.IsCharged == true) {
				foreach (ParticleSystem ps in _cswesL) {
					ps.Clear();
				}
				_chargedSwoopEffectL.SetActive(true);
			} else {
				foreach (ParticleSystem ps in _swesL) {
					ps.Clear();
				}
				_swoopEffectL.SetActive(true);
			}
		}

		if (Player.IsCharged == true) {
			if (_cppEffect != null) {
				foreach (ParticleSystem ps in _cppes) {
					ps.Clear();
				}
				_cppEffect.SetActive(true);
			}
		} else {
			if (_ppEffect != null) {
				foreach (ParticleSystem ps in _ppes) {
					ps.Clear();
				}
				_ppEffect.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Moves the dive each step while both _isFallAttack and _isFalling are set. The order matters:
	/// orientation, the one-time hit check, then the hit stop, which returns before movement and so
	/// freezes the character in the air. Movement and the ground test that ends the attack come
	/// last.
	/// </summary>
	internal override void __RB__FixedUpdate () {
		base.__RB__FixedUpdate ();
		if (_isFallAttack == false) {
			return;
		}
		if (_isFalling == false) {
			return;
		}
		// Faces the body along (-FallVelocityY, FallVelocityX, FallVelocityZ), which is (24, 0, 0)
		// with the defaults; a dive moving left then overrides the local yaw to -90.
		Player.bodyTransform.LookAt(
			Player.bodyTransform.position + new Vector3(-FallVelocityY, FallVelocityX, FallVelocityZ)
		);
		if (_direction < 0f) {
			Player.bodyTransform.localEulerAngles = Player.bodyTransform.localEulerAngles.SetY(-90);
		}
		
		if (_attacked == false) {
			if (_isFalling == true) {
				// Reach doubles when charged, so the default 1.0 becomes 2.0 on both axes.
				if (Player.FootHitXDistance < FallAttackReachX * (Player.IsCharged ? 2f : 1f)) {
					if (Player.FootHitYDistance < FallAttackReachY * (Player.IsCharged ? 2f : 1f) &&
					    Player.Target.CanBeHit == true) {
						_attacked = true;
						// Every hit shakes the camera, guarded or not; landing shakes it again
						// only when nothing was hit.
						BashCamera.instance.Shake(0.2f, 0.3f);
						if (Player.Target.IsGuard == true) {
							// The guarded hit stop is double the unguarded base: with strength 10
							// it is 0.5 seconds against 0.25.
							_hitStop = FallAttackStrength * 0.05f;
							Transform gp = Player.Target.GuardPivot;
							EffectManager.ImpactGuardEffect(Player.Target.transform, gp.forward, Player.Target);
						} else {
							_hitStop = FallAttackStrength * 0.025f;
							Player.SE.fallAttackHit(Player.IsCharged);
							// The value returned by ApplyDamage replaces the local hit stop, so it
							// decides the final freeze length.
							_hitStop = Player.Target.DamageController.ApplyDamage(true
							                                         , FallAttackStrength * (Player.IsCharged ? 1.5f : 1f)
							                                         , FallDownAttackThrowHeight * (Player.IsCharged ? 1.5f : 1f)
							                                         , FallDownAttackThrowDistance * (Player.IsCharged ? 1.5f : 1f)
							                                         , FallDownAttackThrowSpeed * (Player.IsCharged ? 1.5f : 1f)
							                                         , _hitStop);
						}
					}
				}
			}
		}
		
		// While frozen the character does not move and the effects are not switched on; once the
		// counter reaches zero they are switched on each step.
		if (_hitStop > 0f) {
			_hitStop -= Global.fixedDeltaTime;
			return;
		} else {
			if (_direction > 0f) {
				if (Player.IsCharged == true) {
					_chargedSwoopEffectR.SetActive(true);
				} else {
					_swoopEffectR.SetActive(true);
				}
			} else {
				if (Player.IsCharged == true) {
					_chargedSwoopEffectL.SetActive(true);
				} else {
					_swoopEffectL.SetActive(true);
				}
			}

			if (Player.IsCharged == true) {
				if (_cppEffect != null) {
					_cppEffect.SetActive(true);
				}
			} else {
				if (_ppEffect != null) {
					_ppEffect.SetActive(true);
				}
			}
		}
		
		Vector3 velocity = new Vector3(FallVelocityX * _direction, FallVelocityY, FallVelocityZ);
		
		// With the defaults the drop is 24 units per second of Global.deltaTime.
		transform.localPosition += velocity * Global.deltaTime;
		
		RaycastHit hit;
		bool isHit = false;
		// Casts 100 units down from 3 units above the character, against layer 8 only (mask 1 <<
		// 8). Starting above the feet lets the ray still find the ground after a step has carried
		// the character below it.
		if (Physics.Raycast(transform.position + Vector3.up * 3.0f, Vector3.down, out hit, 100, (1 << 8)) == true) {
			// Counts as landed when the character is at or below the hit point, within 0.00001.
			if (transform.position.y - hit.point.y < 0.00001f) {
				isHit = true;
			}
			// Applied only when the ray found ground; it snaps a position below y 0 back to 0.
			if (transform.position.y < 0) {
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);
			}
		}
		// Landing turns gravity back on, plays the landing effect and the recovery animation, and
		// turns the body to face the target horizontally. It also sends ResetJump to any component
		// on this object that has it, sets the cooldown and hides every swoop and hand effect.
		if (isHit == true) {
			_isFallAttack = false;
			_isFalling = false;
			Player.PlayerPhysics.useGravity = true;
			
			EffectManager.SwoopLandEffect(transform.position);
			
			if (_attacked == false) {
				BashCamera.instance.Shake(0.2f, 0.3f);
			}
			Player.Animator.SetTrigger(AnimBool.AttackRecovery);
			Player.bodyTransform.LookAt(Player.Target.transform.position.SetY(transform.position.y));
			SendMessage("ResetJump", gameObject, SendMessageOptions.DontRequireReceiver);
			
			Player.SetCoolDown(FallAttackCoolDown);
			
			_swoopEffectL.SetActive(false);
			_swoopEffectR.SetActive(false);
			
			_chargedSwoopEffectL.SetActive(false);
			_chargedSwoopEffectR.SetActive(false);

			if (_ppEffect != null) {
				_ppEffect.SetActive(false);
			}
			
			if (_cppEffect != null) {
				_cppEffect.SetActive(false);
			}

			Player.ChargeEffect.Clear();
		}
	}
	
	/// <summary>
	/// Aborts an attack in progress, restoring gravity, effects and facing; a projectile already in
	/// flight keeps going. _attacked and _hitStop are left alone because StartFallAttack resets
	/// them.
	/// </summary>
	private void CancelAction () {
		if (_isFallAttack == true) {
			Player.PlayerPhysics.useGravity = true;
			_isFallAttack = false;
			_isFalling = false;
			_isInvoke = false;
			Player.KiraEffect.StopKira();
			Player.ChargeEffect.Clear();
			Player.bodyTransform.LookAt(Player.Target.transform.position.SetY(transform.position.y));
			_swoopEffectL.SetActive(false);
			_swoopEffectR.SetActive(false);
			
			_chargedSwoopEffectL.SetActive(false);
			_chargedSwoopEffectR.SetActive(false);
			
			if (_ppEffect != null) {
				_ppEffect.SetActive(false);
			}
			if (_cppEffect != null) {
				_cppEffect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Writes the gameplay fields in a fixed order. LoadState must read the same fields in the same
	/// order and types, so a new field goes into both at the same position. Effect objects and
	/// whether they are active are not saved.
	/// </summary>
	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		writeOnlyData.Write(ref _isFallAttack);
		writeOnlyData.Write(ref _attackSubLine);
		writeOnlyData.Write(ref _attacked);
		writeOnlyData.Write(ref _isFalling);
		writeOnlyData.Write(ref _isInvoke);
		writeOnlyData.Write(ref _invokeTime);
		writeOnlyData.Write(ref _hitStop);
		writeOnlyData.Write(ref _direction);
		
		writeOnlyData.Write(ref _isStrongBullet);
		writeOnlyData.Write(ref _isBulletFlying);
		writeOnlyData.Write(ref _currentBulletFlyingDist);
		writeOnlyData.Write(ref _bulletPos);
		writeOnlyData.Write(ref _bulletDir);
	}
	
	/// <summary>
	/// Reads the fields back in exactly the order SaveState wrote them.
	/// </summary>
	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _isFallAttack);
		readOnlyData.Read(ref _attackSubLine);
		readOnlyData.Read(ref _attacked);
		readOnlyData.Read(ref _isFalling);
		readOnlyData.Read(ref _isInvoke);
		readOnlyData.Read(ref _invokeTime);
		readOnlyData.Read(ref _hitStop);
		readOnlyData.Read(ref _direction);
		
		readOnlyData.Read(ref _isStrongBullet);
		readOnlyData.Read(ref _isBulletFlying);
		readOnlyData.Read(ref _currentBulletFlyingDist);
		readOnlyData.Read(ref _bulletPos);
		readOnlyData.Read(ref _bulletDir);
	}
	
	/// <summary>
	/// Lists the same values in the same order as SaveState, for inspection.
	/// </summary>
	public override void DebugState (List<object> list) {
		list.Add(_isFallAttack);
		list.Add(_attackSubLine);
		list.Add(_attacked);
		list.Add(_isFalling);
		list.Add(_isInvoke);
		list.Add(_invokeTime);
		list.Add(_hitStop);
		list.Add(_direction);
		
		list.Add(_isStrongBullet);
		list.Add(_isBulletFlying);
		list.Add(_currentBulletFlyingDist);
		list.Add(_bulletPos);
		list.Add(_bulletDir);
	}
}
