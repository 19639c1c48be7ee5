/*
 * Runs three defensive behaviours of a character each fixed step: a guard that shrinks over time,
 * the dizziness that follows when it runs out, and an Inasi step that slides the character back
 * along Z and returns. Inasi states 1 to 3 are checked first and return early, so while one runs
 * the guard, dizziness and animator flags are not updated. Other code reads this state through
 * IsGuard, IsDizziness, IsInasi and IsDownLandInvincible, and all of it is saved and restored in
 * one fixed order.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuardController : BaseAction {
	
	/// <summary>
	/// Depth, in local Z, that the Inasi step slides back to.
	/// </summary>
	public static float LineWidth = 1.5f;
	
	public float guardStartSize = 1.1f;
	public float guardEndSize = 0.11f;
	public float GuardLimitTime;
	public float DizzinessTime;
	
	/// <summary>
	/// Step counter for the dizziness sound. Counting down from 10 past 0 means the sound plays
	/// once every 12 steps.
	/// </summary>
	private int _piyoIntern = 10;
	
	public float DefensePoint;
	
	private bool _isGuard = false;
	public bool IsGuard {
		get { return _isGuard; }
	}
	
	private bool _isDizziness = false;
	public bool IsDizziness {
		get { return _isDizziness; }
	}
	
	private GameObject _guardEffect;
	private GameObject _dizzinessEffect;
	
	private float _currentSize;
	private float _currentDizzinessTime;
	
	/// <summary>
	/// 0 is idle, 1 sliding back, 2 holding, 3 sliding forward.
	/// </summary>
	private int _inasiState = 0;
	private float _inasiTime = 0;
	private float _downlandInvincible = 0f;
	
	public bool IsInasi {
		get { return _inasiState > 0; }
	}
	
	public bool IsDownLandInvincible {
		get { return _downlandInvincible > 0f; }
	}
	
	private bool _guardDirection = false;
	
	protected override void Start () {
		base.Start();
		_currentSize = guardStartSize;
	}
	
	private void OnModelLoaded() {
		_guardEffect = Instantiate(EffectManager.Instance.guardEffect) as GameObject;
		_guardEffect.SetActive(false);
		
		_dizzinessEffect = Instantiate(EffectManager.Instance.dizzEffect) as GameObject;
		_dizzinessEffect.SetActive(false);
	}
	
	internal override void __RB__FixedUpdate () {
		base.__RB__FixedUpdate ();
		
		// Refreshed to 0.1 on every step spent in DownLand, so the invincibility lasts about 0.1
		// seconds after leaving that state.
		_downlandInvincible -= Global.fixedDeltaTime;
		if (Player.Animator.CurrentStateHash == AnimState.DownLand) {
			_downlandInvincible = 0.1f;
		}
		
		// Slides back at 25 units per second; at the default width 1.5 that takes about 0.06
		// seconds. It then snaps to exactly -LineWidth and holds for 0.5 seconds.
		if (_inasiState == 1) {
			Player.ChargeEffect.Clear();
			transform.localPosition += Vector3.back * Global.fixedDeltaTime * 25f;
			if (transform.localPosition.z < -LineWidth) {
				_inasiState = 2;
				transform.localPosition = transform.localPosition.SetZ(-LineWidth);
				_inasiTime = 0.5f;
			}
			return;
		}
		
		if (_inasiState == 2) {
			Player.ChargeEffect.Clear();
			_inasiTime -= Global.fixedDeltaTime;
			// The hold ends after its timer only when no throw, rush attack or jump attack is
			// running, but it ends at once when IsAttacking, IsDownLand, IsRushing or IsJumping is
			// set.
			if (_inasiTime < 0f && Player.IsThrowing == false && Player.IsRushAttack == false && Player.IsJumpAttack == false) {
				_inasiState = 3;
			}
			
			if (Player.IsAttacking == true || Player.IsDownLand == true || Player.RushAttackController.IsRushing == true || Player.JumpAttackController.IsJumping == true) {
				_inasiState = 3;
			}
			return;
		}
		
		if (_inasiState == 3) {
			Player.ChargeEffect.Clear();
			transform.localPosition += Vector3.forward * Global.fixedDeltaTime * 25f;
			if (transform.localPosition.z > 0f) {
				_inasiState = 0;
				transform.localPosition = transform.localPosition.SetZ(0);
			}
			return;
		}
		
		Player.Animator.SetBool(AnimBool.Guard, _isGuard);
		Player.Animator.SetBool(AnimBool.Piyo, _isDizziness);
		
		if (_isDizziness == true) {
			if (_piyoIntern < 0) {
				Player.SE.piyoSE();
				_piyoIntern = 10;
			} else {
				_piyoIntern--;
			}

			_dizzinessEffect.SetActive(true);
			_currentDizzinessTime -= Global.deltaTime;
			
			_dizzinessEffect.transform.position = transform.position + Vector3.up;
			
			if (_currentDizzinessTime < 0f) {
				_isDizziness = false;
			}
		} else {
			_dizzinessEffect.SetActive(false);
			if (_isGuard == true) {
				Player.ChargeEffect.Clear();
				_guardEffect.SetActive(true);
				// Shrinks linearly from guardStartSize to guardEndSize over GuardLimitTime
				// seconds, so the defaults lose 0.99 over that time. Reaching the end size breaks
				// the guard into dizziness for DizzinessTime.
				_currentSize -= ((guardStartSize - guardEndSize) / GuardLimitTime) * Global.deltaTime;
				UpdateGuardCircleSize();
				if (_currentSize <= guardEndSize) {
					_isGuard = false;
					_isDizziness = true;
					_currentDizzinessTime = DizzinessTime;
					_guardEffect.SetActive(false);
					return;
				}
			} else {
				_guardEffect.SetActive(false);
			}
			
			// A character that is jumping, airborne or mid-Inasi can neither start nor release a
			// guard this step.
			if (Player.IsJumping == true || Player.IsGrounded == false || _inasiState > 0) {
				return;
			}
			
			// CanAction false blocks starting a guard but lets a guard already held reach the
			// release checks below.
			if (Player.CanAction == false && _isGuard == false) {
				return;
			}
			
			if (Player.Input.AttackDown == true && _isGuard == false) {
				_inasiState = 1;
				EffectManager.InasiEffect(transform.position
				                          , Player.bodyTransform.forward);
				Player.SE.sway();
				return;
			}
			
			if (Player.IsRunning == true || Player.MoveController.IsMoving == true) {
				return;
			}
			
			// A guard starts on the button for the side away from the target: AttackLeft when the
			// target is to the right, AttackRight otherwise. _guardDirection records which
			// button's release ends it.
			if (Player.Target.transform.localPosition.x > Player.transform.localPosition.x) {
				if (Player.Input.AttackLeft == true && _isGuard == false) {
					_isGuard = true;
					_guardEffect.SetActive(true);
					_currentSize = guardStartSize;
					_guardDirection = true;
				}
			} else {
				if (Player.Input.AttackRight == true && _isGuard == false) {
					_isGuard = true;
					_currentSize = guardStartSize;
					_guardDirection = false;
				}
			}
			
			
			if (_guardDirection == true) {
				if (Player.Input.AttackLeftButtonUp == true) {
					_isGuard = false;
					_currentSize = guardStartSize;
					Player.SetCoolDown(0.2f);
				}
			} else {
				if (Player.Input.AttackRightButtonUp == true) {
					_isGuard = false;
					_currentSize = guardStartSize;
					Player.SetCoolDown(0.2f);
				}
			}
		}
	}
	
	/// <summary>
	/// Clears guard and dizziness only; an Inasi in progress continues.
	/// </summary>
	private void CancelAction () {
		_isGuard = false;
		_isDizziness = false;
	}
	
	private void UpdateGuardCircleSize() {
		// Places the circle at 0.8 of the center pivot plus 0.2 of the head position, scaled by
		// the current size.
		_guardEffect.transform.position = Player.CenterPivot.position * 0.8f + Player.HeadPosition * 0.2f;
		_guardEffect.transform.localScale = Vector3.one * _currentSize;
	}
	
	/// <summary>
	/// The field order here must match LoadState exactly.
	/// </summary>
	public override void SaveState(ByteStream writeOnlyData) {
		base.SaveState(writeOnlyData);
		writeOnlyData.Write(ref _isGuard);
		writeOnlyData.Write(ref _isDizziness);
		writeOnlyData.Write(ref _currentSize);
		writeOnlyData.Write(ref _currentDizzinessTime);
		writeOnlyData.Write(ref _inasiState);
		writeOnlyData.Write(ref _inasiTime);
		writeOnlyData.Write(ref _piyoIntern);
		writeOnlyData.Write(ref _downlandInvincible);
		writeOnlyData.Write(ref _guardDirection);
	}
	
	public override void LoadState(ByteStream readOnlyData) {
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _isGuard);
		readOnlyData.Read(ref _isDizziness);
		readOnlyData.Read(ref _currentSize);
		readOnlyData.Read(ref _currentDizzinessTime);
		readOnlyData.Read(ref _inasiState);
		readOnlyData.Read(ref _inasiTime);
		readOnlyData.Read(ref _piyoIntern);
		readOnlyData.Read(ref _downlandInvincible);
		readOnlyData.Read(ref _guardDirection);
	}
	
	public override void DebugState (List<object> list) {
		list.Add(_isGuard);
		list.Add(_isDizziness);
		list.Add(_currentSize);
		list.Add(_currentDizzinessTime);
		list.Add(_inasiState);
		list.Add(_inasiTime);
		list.Add(_piyoIntern);
		list.Add(_downlandInvincible);
		list.Add(_guardDirection);
	}
}
