/*
 * Applies a hit to this fighter: ApplyDamage lowers HP, awards bash points to the opponent, and
 * either nudges the fighter back at once or starts a knockback sequence. That sequence is a step
 * machine (1 launch, 2 hit stop, 3 flight setup, 4 flight, 5 landing). ACoroutine advances it once
 * per __RB__FixedLateUpdate while ACoroutineIsRunning is set. SetSpecialHitStop,
 * ResetSpecialHitStop and SpecialLastHit hold step 2 during multi-hit attacks. SaveState and
 * LoadState handle every step variable in one order, so a restored state resumes mid-sequence.
 */
using UnityEngine;
using Beltelio;
using System.Collections.Generic;
using Holoville.HOTween;

public class DamageController : BaseAction {

	bool _isThrowing = false;
	public bool IsThrowing { get { return _isThrowing; } }
	/// <summary>
	/// True during flight (step 4) once the peak has been passed.
	/// </summary>
	public bool isDamageFall { get { return startFall && step == 4 && _isThrowing; } }

	Transform _transform;
	Transform _target;

	bool _isDie;
	public bool IsDie { get { return _isDie; } }

	bool _specialHitStop;
	bool _specialLastHit = true;	//連続で最後のヒットをしない
	float _specialInterval;	//次のモーションをする時間
	float _currentInterval;	//次のモーションまでの残り時間
	public EaseType ThrowEaseType;

	protected override void Awake() {
		base.Awake();
	}

	protected override void Start() {
		base.Start();
		_transform = transform;
		// Caches the opponent's transform, so Player.Target must already be assigned.
		_target = Player.Target.transform;
	}

	int step;
	bool ACoroutineIsRunning;
	bool startFall = false;
	float time;
	float throwHeight;
	float throwDistance;
	float throwSpeed;
	float duration;
	float fixedDuration;
	float t;
	float hitStop;
	Vector3 start;
	Vector3 now;
	Vector3 preNow;
	Vector3 velocity;

	void ACoroutine() {
		switch(step) {

			case 0 :
				break;
			case 1 :
				Player.PlayerPhysics.useGravity = false;

				// The launch angle comes from tan θ = 4h/d, and the speed from gravity, height and
				// sin θ. Example: h=1, d=1 gives θ = atan(4), about 76 degrees.
				float thetaRadian = Mathf.Atan(4 * throwHeight / throwDistance);
				float initVelocity = Mathf.Sqrt(2 * PlayerPhysics.gravity * throwHeight / Mathf.Sin(thetaRadian));

				// The direction points away from the opponent. Its horizontal part is scaled by
				// cos θ, y is replaced by sin θ, and z is zeroed so the flight stays in the x-y
				// plane.
				velocity = (_transform.position - _target.position).normalized;
				velocity *= Mathf.Cos(thetaRadian);
				velocity.y = Mathf.Sin(thetaRadian);
				velocity *= initVelocity;
				velocity.z = 0;

				if(_isDie) {
					BashCamera.instance.Shake(0.8f, 0.5f);
					EffectManager.ImpactLastHitEffect(Player.CenterPivot.position, (Player.Target.transform.position - transform.position));
				}else {
					EffectManager.ImpactHitStrongEffect(Player.CenterPivot.position, (Player.Target.transform.position - transform.position));
				}

				time = 0f;
				step = 2;

				break;
			case 2 :
				time += Global.fixedDeltaTime;
				// The hit stop ends after hitStop + 0.1 seconds, but only when no special hit stop
				// is active and its last hit has been delivered. Time keeps counting meanwhile, so
				// the advance can follow SpecialLastHit at once.
				if((time >= hitStop + 0.1f) && !_specialHitStop && _specialLastHit) {
					step = 3;
					time = 0;
				}else if(_specialHitStop) {
					_currentInterval -= Global.fixedDeltaTime;
					if(_currentInterval < 0) {
						_currentInterval = _specialInterval;
						// The reaction comes from the frame count: a remainder of 71..99 plays
						// DamageHigh, 36..70 plays DamageMiddle, and 0..35 plays DamageLow.
						int dmg_model = (Global.frameCount % 100);
						if(dmg_model > 70) {
							Player.Animator.Play(AnimState.DamageHigh, -1, 0);
						}else if(dmg_model > 35) {
							Player.Animator.Play(AnimState.DamageMiddle, -1, 0);
						}else {
							Player.Animator.Play(AnimState.DamageLow, -1, 0);
						}
						BashCamera.instance.Shake(0.1f, 0.3f);
						// Keeps only the fractional part, a factor taken from Global.time alone,
						// and uses it to scale the spark direction on each axis.
						float SpartsRad = Global.time * 5791.5093f;
						SpartsRad -= (int)SpartsRad;
						float SpartsRad2 = Global.time * 898238.56f;
						SpartsRad2 -= (int)SpartsRad2;
						Vector3 spartsDir = Player.Target.transform.position - transform.position;
						spartsDir.x *= 4f * SpartsRad;
						spartsDir.y *= 4f * SpartsRad2;
						EffectManager.ImpactHitEffect(Player.CenterPivot.position, spartsDir);
					}
				}

				break;

			case 3 :
				Player.KiraEffect.StopKira();
				// duration is the throw distance at throwSpeed; fixedDuration is the distance
				// divided by the launch speed. Step 4 eases between them.
				duration = throwDistance / throwSpeed;
				fixedDuration = throwDistance / Mathf.Sqrt(velocity.x * velocity.x + velocity.y * velocity.y);
				t = 0;
				preNow = start = now = _transform.position;
				startFall = false;
				step = 4;

				break;

			case 4 :
				
				// t advances by Global.deltaTime. The eased value serves as ballistic time τ in x
				// = x0 + vx·τ and y = y0 + vy·τ − g·τ²/2.
				t += Global.deltaTime;
				float normalizedTime = Beltelio.Extension.EasingFunction.Ease(ThrowEaseType, t, 0, fixedDuration, duration);
				now.x = start.x + velocity.x * normalizedTime;
				now.z = 0;
				now.y = start.y + velocity.y * normalizedTime - PlayerPhysics.gravity * normalizedTime * normalizedTime / 2f;
				// The first frame in which y drops marks the peak, and DownFall plays once there.
				if(!startFall && preNow.y > now.y) {
					startFall = true;
					Player.Animator.Play(AnimState.DownFall, -1, 0);
				}
				preNow = now;
				
				// The flight ends on ground contact after the peak, or when y falls below -5 even
				// without ground contact.
				if((startFall && Player.IsGrounded) || now.y < -5f) {
					step = 5;
				}else{
					_transform.position = now;
					// Past the peak, up input above 0.3 lets a living fighter recover in mid-air.
					// Gravity returns, the machine stops and JumpReturn is broadcast, so step 5 is
					// skipped.
					if(startFall && Player.Input.Vertical > 0.3 && !Player.IsInasi && !_isDie) {
						Player.PlayerPhysics.useGravity = true;
						_isThrowing = false;
						ACoroutineIsRunning = false;
						gameObject.SendMessage("JumpReturn", SendMessageOptions.DontRequireReceiver);
					}
					
				}

				break;
			case 5 :
				// Landing effects need ground contact. The below -5 exit skips them but still
				// restores gravity and sets the cooldown.
				if(Player.IsGrounded) {
					BashCamera.instance.Shake(0.1f, 0.1f);
					Player.Animator.Play(AnimState.DownLand, -1, 0);
					EffectManager.SwoopLandEffect(transform.position);
				}
				Player.PlayerPhysics.useGravity = true;
				if(_isDie) {
					ResultSync.DieAnimationComplete(Player.IsSelf);
				}

				Player.SetCoolDown(0.1f);
				_isThrowing = false;
				ACoroutineIsRunning = false;

				break;

		}
	}

	internal override void __RB__FixedLateUpdate ()
	{
		base.__RB__FixedLateUpdate ();
		if(ACoroutineIsRunning) ACoroutine();
	}

	// A new round (GameScene.ResetGame) brings the fighter back to life.
	private void CancelAction() {
		_isDie = false;
	}

	/// <summary>
	/// Starts a multi-hit hold: step 2 replays a damage reaction every _mt seconds until
	/// SpecialLastHit is called.
	/// </summary>
	public void SetSpecialHitStop(float _mt) {
		_specialHitStop = true;
		_specialLastHit = false;
		_specialInterval = _mt;
		_currentInterval = _specialInterval;
	}

	public void ResetSpecialHitStop() {
		// Only the first call after SetSpecialHitStop has any effect. The Down pose and impact
		// play only while the fighter is thrown.
		if(!_specialHitStop) return;
		_specialHitStop = false;
		if(_isThrowing) {
			BashCamera.instance.Shake(0.1f, 0.5f);
			Player.Animator.Play(AnimState.Down, -1, 0);
			EffectManager.ImpactHitEffect(Player.CenterPivot.position, Player.Target.transform.position - transform.position);
		}
	}
	public void SpecialLastHit() {
		// Returns at once unless SetSpecialHitStop armed it, so a repeated call does nothing.
		if(_specialLastHit) return;
		_specialLastHit = true;
		if(_isThrowing) {
			EffectManager.ImpactTextEffect(transform, Player.Target.data.AttackType);
			BashCamera.instance.Shake(0.2f, 0.5f);
			EffectManager.ImpactHitStrongEffect(Player.CenterPivot.position, Player.Target.transform.position - transform.position);
		}

	}

	/// <summary>
	/// Returns the hit stop to apply. The throw values are stored first, so an already dead fighter
	/// keeps them and gets back the given hitStop with no other effect.
	/// </summary>
	public float ApplyDamage(bool _isCharged, float _strength, float _throwHeight, float _throwDistance, float _throwSpeed, float _hitStop = 0) {
		throwHeight = _throwHeight;
		throwDistance = _throwDistance;
		throwSpeed = _throwSpeed;
		hitStop = _hitStop;
		
		if(_isDie) {
			return hitStop;
		}

		// ダメージモーションに変更
		Player.Animator.Play(AnimState.DamageLow, -1, 0);

		// 攻撃判定消去
		gameObject.SendMessage("CancelAction", gameObject, SendMessageOptions.DontRequireReceiver);

		// The attacker's points use its pre-hit combo, because ComboUp runs after GetPoint; the
		// model value is TexId + 1.
		Player.HPController.GetDamage(_strength);
		Player.Target.BashPointController.GetPoint(_strength, Player.Target.data.TexId + 1);
		Player.BashPointController.ComboReset();
		Player.Target.BashPointController.ComboUp();
		EffectManager.ImpactTextEffect (transform, Player.Target.data.AttackType);
		// A lethal hit always becomes a throw. A plain hit gets height 1, distance 1 and speed 15,
		// and any lethal hit gets a 0.5 hit stop. _isDie is set here, after the CancelAction
		// broadcast above.
		if(Player.HPController.HP <= 0) {
			if(!_isCharged) {
				_isCharged = true;
				throwHeight = 1;
				throwDistance = 1;
				throwSpeed = 15f;
			}
			hitStop = 0.5f;
			GameScene.StopEnemyAI();
			Player.Animator.SetBool(AnimBool.Die, true);
			_isDie = true;

		}
		
		Player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
		
		if(_isCharged) {
			Player.KiraEffect.SetRed();
			_isThrowing = true;
			Player.Animator.Play(AnimState.Down, -1, 0);
			// Starts the machine at step 1 on the next fixed late update.
			step = 1;
			ACoroutineIsRunning = true;
		}else{
			EffectManager.ImpactHitEffect(Player.CenterPivot.position, Player.Target.transform.position - transform.position);
			// 即戻し
			Vector3 pos = _transform.position - _target.position;
			Vector3 localPos = transform.localPosition;
			// Immediate knockback uses the passed distance, not the stored field. Mathf.Sign
			// returns 1 for 0, so fighters at the same x move toward +x. Example: self x 2,
			// opponent x 5, distance 0.5 shifts local x by -0.5.
			localPos.x += _throwDistance * Mathf.Sign(pos.x);
			transform.localPosition = localPos;
			Player.SetCoolDown(0.1f);
		}
		return hitStop;
	}

	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		// This order must match LoadState field for field, and a new step variable needs adding
		// here, there and to DebugState.
		writeOnlyData.Write(ref step);
		writeOnlyData.Write(ref ACoroutineIsRunning);
		writeOnlyData.Write(ref startFall);
		writeOnlyData.Write(ref time);
		writeOnlyData.Write(ref throwHeight);
		writeOnlyData.Write(ref throwDistance);
		writeOnlyData.Write(ref throwSpeed);
		writeOnlyData.Write(ref duration);
		writeOnlyData.Write(ref fixedDuration);
		writeOnlyData.Write(ref t);
		writeOnlyData.Write(ref hitStop);
		writeOnlyData.Write(ref start);
		writeOnlyData.Write(ref now);
		writeOnlyData.Write(ref preNow);
		writeOnlyData.Write(ref velocity);
		writeOnlyData.Write(ref _isThrowing);
		writeOnlyData.Write(ref _specialHitStop);
		writeOnlyData.Write(ref _specialLastHit);
		writeOnlyData.Write(ref _isDie);
		writeOnlyData.Write(ref _specialInterval);
		writeOnlyData.Write(ref _currentInterval);
	}

	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref step);
		readOnlyData.Read(ref ACoroutineIsRunning);
		readOnlyData.Read(ref startFall);
		readOnlyData.Read(ref time);
		readOnlyData.Read(ref throwHeight);
		readOnlyData.Read(ref throwDistance);
		readOnlyData.Read(ref throwSpeed);
		readOnlyData.Read(ref duration);
		readOnlyData.Read(ref fixedDuration);
		readOnlyData.Read(ref t);
		readOnlyData.Read(ref hitStop);
		readOnlyData.Read(ref start);
		readOnlyData.Read(ref now);
		readOnlyData.Read(ref preNow);
		readOnlyData.Read(ref velocity);
		readOnlyData.Read(ref _isThrowing);
		readOnlyData.Read(ref _specialHitStop);
		readOnlyData.Read(ref _specialLastHit);
		readOnlyData.Read(ref _isDie);
		readOnlyData.Read(ref _specialInterval);
		readOnlyData.Read(ref _currentInterval);
	}

	public override void DebugState(List<object> list) {
		list.Add(step);
		list.Add(ACoroutineIsRunning);
		list.Add(startFall);
		list.Add(time);
		list.Add(throwHeight);
		list.Add(throwDistance);
		list.Add(throwSpeed);
		list.Add(duration);
		list.Add(fixedDuration);
		list.Add(t);
		list.Add(hitStop);
		list.Add(start);
		list.Add(now);
		list.Add(preNow);
		list.Add(velocity);
		list.Add(_isThrowing);
		list.Add(_specialHitStop);
		list.Add(_specialLastHit);
		list.Add(_isDie);
		list.Add(_specialInterval);
		list.Add(_currentInterval);
	}
}
