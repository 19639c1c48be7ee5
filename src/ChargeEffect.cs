/*
 * Runs the attack-button charge as a tick-driven state machine and shows the charge and
 * charge-full particle objects to match. Setup must run first: it creates both particle objects,
 * and FixedUpdate rotates them without a null check. Each FixedUpdate first applies sound and kira
 * colour for the current state, then advances timers, and only then looks for a new attack press.
 * Clear is the only path back to the waiting state. Save and Load keep the state and timer in a
 * fixed order, so a restored state resumes exactly.
 */
using UnityEngine;

/// <summary>
/// チャージエフェクト再生、更新を行うクラス
/// </summary>
public class ChargeEffect : BaseAction
{
	/// <summary>
	/// Lets Full and Clear do nothing before Setup has made the particle objects. Emit has no such
	/// guard.
	/// </summary>
	bool isInitialized;

	private GameObject _chargeParticle;
	private GameObject _chargeFullParticle;
	private ParticleSystem[] _peFull;

	public float Threshold = 0.2f;
	public float ChargeFullTime = 2;

	// 0=>Wait, 1=>チャージ開始タイマー開始
	// 2=>チャージ中, 3=>チャージ完了
	private int _chargeState;
	private float _stateTime; // 状態時間

	#region Method
	/// <summary>
	/// The null check stops repeated calls from making duplicate particle objects. The prefab asset
	/// is still loaded on every call, though, and isInitialized is set again each time.
	/// </summary>
	public void Setup(Transform tf)
	{
		CharaEffect ce = Resources.Load("CharaEffects/" + Player.data.Mode, typeof(CharaEffect)) as CharaEffect;

		if (_chargeParticle == null)
		{
			_chargeParticle = Instantiate(ce.charge) as GameObject;
			_chargeParticle.transform.parent = tf;
			_chargeParticle.transform.localPosition = Vector3.zero;
			_chargeParticle.transform.localEulerAngles = Vector3.zero;
			IsChargeEmitParticle = false;
			// Zeroing the first child's local x centres the visible particles on the parent
			// horizontally, while its prefab y and z offsets stay as they were.
			Transform child = _chargeParticle.transform.GetChild(0);
			child.localPosition = new Vector3(0f, child.localPosition.y, child.localPosition.z);

			_chargeFullParticle = Instantiate(ce.chargeFull) as GameObject;
			_chargeFullParticle.transform.parent = tf;
			_chargeFullParticle.transform.localPosition = Vector3.zero;
			_chargeFullParticle.transform.localEulerAngles =  Vector3.zero;
			IsChargeFullEmitParticle = false;
			// includeInactive is true because the object was just deactivated. Without it, Full
			// would find no particle systems to clear.
			_peFull = _chargeFullParticle.GetComponentsInChildren<ParticleSystem>(true);
			child = _chargeFullParticle.transform.GetChild(0);
			child.localPosition = new Vector3(0f, child.localPosition.y, child.localPosition.z);
		}

		isInitialized = true;
	}

	/// <summary>
	/// チャージ完了しているかどうか
	/// </summary>
	public bool IsCharged
	{
		get
		{
			return _chargeState == 3;
		}
	}
	/// <summary>
	/// チャージ中かどうか
	/// </summary>
	public bool IsCharging
	{
		get
		{
			return _chargeState > 0;
		}
	}
	#endregion

	#region Update
	/// <summary>
	/// Uses the default Threshold 0.2 and ChargeFullTime 2 as an example. A press in state 0 sets
	/// state 1 with 0.2 left. Once the timer drops below 0, state 2 starts with 2 and shows the
	/// charge effect. Once that runs out, state 3 calls Full, about 2.2 time units after the press.
	/// </summary>
	internal override void __RB__FixedUpdate()
	{
        base.__RB__FixedUpdate();

		if(Player.KiraEffect == null)
			return;

		_chargeFullParticle.transform.rotation = Player.bodyTransform.rotation;
		_chargeParticle.transform.rotation = Player.bodyTransform.rotation;

		// The sound and kira checks read the state before this tick's transitions. A change made
		// this tick is therefore heard and seen one tick later.
		if (_chargeState >= 2)
			Player.SE.chargeStart();
		else
			Player.SE.chargeStop();

		if (_chargeState == 3)
		{
			Player.KiraEffect.SetYellow();
		}
		else
		{
			Player.KiraEffect.StopYellow();
		}

		if (_chargeState == 1)
		{
			_stateTime -= Global.deltaTime;
			if (_stateTime < 0)
			{
				// This tick's leftover negative time is dropped. The state-2 block below still
				// runs in this same tick and subtracts one more deltaTime.
				_chargeState = 2;
				_stateTime = ChargeFullTime;
				Emit();
			}
		}
		if (_chargeState == 2)
		{
			_stateTime -= Global.deltaTime;
			if (_stateTime < 0)
			{
				_chargeState = 3;
				Full();
			}
		}

        // The press check comes last, so the threshold timer starts counting on the next tick.
        if (Player.Input.Attack && _chargeState == 0)
        {
            if (Player.CanAction || Player.IsAttackRecovery)
            {
                _chargeState = 1;
                _stateTime = Threshold;
            }
        }
	}

	/// <summary>
	/// チャージエフェクトのアクティブ切替
	/// </summary>
	bool IsChargeEmitParticle{ set { _chargeParticle.SetActive(value); } }
	/// <summary>
	/// チャージ完了エフェクトのアクティブ切替
	/// </summary>
	bool IsChargeFullEmitParticle{ set { _chargeFullParticle.SetActive(value); } }
	#endregion

	#region Util
	/// <summary>
	/// チャージ完了エフェクトをだす
	/// </summary>
	public void Full()
	{
		if (!isInitialized) return;

		// ParticleSystemのみ生成してから滑らないと
		// いろいろと面倒くさい動きをする
		foreach(ParticleSystem ps in _peFull)
		{
			// Clearing before activation drops particles left from an earlier charge, so the full
			// effect starts from nothing.
			ps.Clear();
		}

		Player.SE.ChargeFull();
		IsChargeEmitParticle = false;
		IsChargeFullEmitParticle = true;
	}
	/// <summary>
	/// 状態の初期化とエフェクトを消す
	/// </summary>
	public void Clear()
	{
		if (!isInitialized) return;
		_chargeState = 0;
		IsChargeEmitParticle = false;
		IsChargeFullEmitParticle = false;
	}
	/// <summary>
	/// Cancelling a charge has the same effect as Clear: state 0 and both effects hidden.
	/// </summary>
	void CancelAction()
	{
		Clear();
	}
	/// <summary>
	/// チャージエフェクトを出す
	/// </summary>
	public void Emit()
	{
		IsChargeEmitParticle = true;
	}
	#endregion

	#region IPhysicsBase.VirtulMethod
	/// <summary>
	/// The base state is written first and then the state and timer. LoadState reads back in
	/// exactly this order. The active state of the particle objects is not part of the stream.
	/// </summary>
	public override void SaveState(ByteStream writeOnlyData)
	{
		base.SaveState(writeOnlyData);
		writeOnlyData.Write(ref _chargeState);
		writeOnlyData.Write(ref _stateTime);
	}
	public override void LoadState(ByteStream readOnlyData)
	{
		base.LoadState(readOnlyData);
		readOnlyData.Read(ref _chargeState);
		readOnlyData.Read(ref _stateTime);
	}
	/// <summary>
	/// Lists the same two fields, in the same order, that SaveState writes.
	/// </summary>
	public override void DebugState(System.Collections.Generic.List<object> list)
	{
		list.Add(_chargeState);
		list.Add(_stateTime);
	}
	#endregion
}
