/*
 * Runs a rising uppercut attack for the player in three phases driven by fixed ticks.
 * StartJumpAttack, which the movement code calls on an upward attack input, freezes the physics
 * velocity and arms a pending launch. __RB__FixedLateUpdate fires JumpAttack once the animator has
 * left the ready state, which switches on the effects. __RB__FixedUpdate then checks for a single
 * hit, holds position during hit stop, and moves the body along an eased arc until the apex. After
 * the apex, gravity is restored and landing ends the attack with a cooldown. CancelAction clears
 * every phase, and the Save/Load pair snapshots the state.
 */
using UnityEngine;

using Random = UnityEngine.Random;

public class JumpAttackController : BaseAction
{
    // 最大吹っ飛び距離5.6
    private const float BOUND = 5.6f;

    #region Editor

    public float JumpAttackSpeedX; // 昇竜突きの上がってるときの移動の水平成分の大きさ
    public GameObject JumpAttackEffect;

    #endregion

    private Transform _self; // 自分を表すスプライト
    private Transform _target; // 敵を表すスプライト

    private bool _attacked; // 攻撃済み
    private bool _isJumping; // 昇竜突き中
    private bool _attackSubLine; // サブライン
    private float _currentJumpAttackTime; // 昇竜突き開始からの経過時間
    /// <summary>
    /// True from StartJumpAttack until landing or CancelAction; all of __RB__FixedUpdate after the
    /// landing check is skipped while it is false.
    /// </summary>
    private bool _isJumpAttack;
    /// <summary>
    /// Set at the apex of the rise; while true, each tick checks ground proximity to end the
    /// attack.
    /// </summary>
    private bool _isInShoryukenFall;
    private Vector3 _originPos; // 始点座標
    /// <summary>
    /// Set by StartJumpAttack and cleared right after JumpAttack fires, so the launch happens once
    /// per attack.
    /// </summary>
    private bool _isInvoke;
    private float _invokeTime;
    /// <summary>
    /// Seconds of freeze left after a hit; the fixed tick counts it down while the rise is paused.
    /// </summary>
    private float _hitStop;
    /// <summary>
    /// +1 or -1, set toward the target's side; it signs the horizontal rise and the facing of the
    /// effects.
    /// </summary>
    private float _direction;
    private GameObject _jumpingEffect;
    private GameObject _chargedJumpingEffect;
    private GameObject _ppEffect;
    /// <summary>
    /// Child particle systems of the peak effects, cached so they can be cleared before each reuse.
    /// </summary>
    private ParticleSystem[] _ppes;
    private GameObject _cppEffect;
    private ParticleSystem[] _cppes;

    public float JumpAttackHeight = 2.5f; // 昇竜突きの浮き上がる高さ
    public float JumpAttackSpeedY = 8; // 昇竜突きの上がっている間の移動の垂直成分の大きさ
    public float JumpAttackStrength = 12; // 昇竜突きの威力
    public float JumpAttackReachX = 1; // 昇竜突きの攻撃のXの届く距離
    public float JumpAttackReachY = 1; // 昇竜突きの攻撃のYの届く距離
    public float JumpAttackThrowHeight = 4.0f; // 吹っ飛ぶ高さ
    public float JumpAttackThrowDistance = 0.5f; // 吹っ飛ばされ移動量
    public float JumpAttackThrowSpeed = 15.0f; // 吹っ飛ばされスピード
    public float JumpAttackCoolDown = 0.3f;
    public float JumpAttackHitStop = 0.3f;
    
    public bool IsJumpAttack { get { return _isJumpAttack; } }
    public bool IsJumping { get { return _isJumping; } }
    public bool IsJumpAttackFall { get { return _isInShoryukenFall; } }

    /// <summary>
    /// Builds the attack effects from the CharaEffect asset chosen by the player's mode. The two
    /// jump effects are parented to this object and are used later without null checks, so this
    /// must run before any jump attack. The peak effects attach to the right hand bone and stay
    /// null when the bone or prefab is missing, which is why later code tests them.
    /// </summary>
    private void OnModelLoaded()
    {
        var charaEffect = Resources.Load("CharaEffects/" + Player.data.Mode, typeof(CharaEffect)) as CharaEffect;
        _jumpingEffect = Instantiate(charaEffect.normalJumpAttack) as GameObject;
        _jumpingEffect.SetActive(false);
        _jumpingEffect.transform.parent = transform;
        _jumpingEffect.transform.localPosition = Vector3.zero;
        _chargedJumpingEffect = Instantiate(charaEffect.chargeJumpAttack) as GameObject;
        _chargedJumpingEffect.SetActive(false);
        _chargedJumpingEffect.transform.parent = transform;
        _chargedJumpingEffect.transform.localPosition = Vector3.zero;
        var handPivot = Player.bodyTransform.Find("metarig/hips_main/hips/spine/chest/shoulder_R/upper_arm_R/forearm_R/hand_R");
        if (handPivot != null && charaEffect.normalPeak != null)
        {
            _ppEffect = Instantiate(charaEffect.normalPeak) as GameObject;
            _ppEffect.SetActive(false);
            _ppEffect.transform.parent = handPivot;
            _ppEffect.transform.localPosition = Vector3.zero;
            // Passing true includes inactive children, which matters because the effect was just
            // deactivated.
            _ppes = _ppEffect.GetComponentsInChildren<ParticleSystem>(true);
        }
        if (handPivot != null && charaEffect.chargePeak != null)
        {
            _cppEffect = Instantiate(charaEffect.chargePeak) as GameObject;
            _cppEffect.SetActive(false);
            _cppEffect.transform.parent = handPivot;
            _cppEffect.transform.localPosition = Vector3.zero;
            _cppes = _cppEffect.GetComponentsInChildren<ParticleSystem>(true);
        }
    }

    internal override void __RB__FixedLateUpdate()
    {
        base.__RB__FixedLateUpdate();

        // Waits while the animator is still in the shoryuken ready state, then launches; clearing
        // the flag afterwards makes the launch fire only once.
        if (_isInvoke && Player.Animator.CurrentStateHash != AnimState.AttackShoryukenReady)
        {
            JumpAttack();
            _isInvoke = false;
        }
    }

    /// <summary>
    /// Entry point of the attack. Turning gravity off and zeroing the velocity leaves PlayerPhysics
    /// nothing to move, so the arc in __RB__FixedUpdate fully owns the position. _isJumping stays
    /// false until the delayed launch.
    /// </summary>
    public void StartJumpAttack()
    {
        Debug.Log("START_JUMP_ATTACK");
        _isJumpAttack = true;
        _attacked = false;
        _currentJumpAttackTime = 0;
        Player.Animator.SetTrigger(AnimBool.AttackShoryuken);
        Player.Animator.ResetTrigger(AnimBool.AttackRecovery);
        // An uncharged attack discards any pending charge effect.
        if (! Player.IsCharged)
        {
            Player.ChargeEffect.Clear();
        }

        _invokeTime = 0.3f;
        _isInvoke = true;
        _hitStop = 0;
        // The arc is recomputed from this origin every tick rather than added step by step, so it
        // must be captured before the rise begins.
        _originPos = transform.localPosition.SetZ(0);
        Player.PlayerPhysics.useGravity = false;
        Player.PlayerPhysics.PhysicsVelocity = Vector3.zero;
        _direction = 1;
        // A target to the left gives -1.
        if (Player.Target.transform.position.x < transform.position.x)
        {
            _direction = -1;
        }
        _isJumping = false;
        Player.KiraEffect.StartKira();
    }

    private void JumpAttack()
    {
        Debug.Log("DO_JUMP_ATTACK");
        _isJumping = true;
        // Only the variant matching the charge state is shown, rotated to look along +X or -X.
        if (Player.IsCharged)
        {
            _chargedJumpingEffect.SetActive(true);
            _chargedJumpingEffect.transform.rotation = Quaternion.LookRotation(new Vector3(_direction, 0, 0));
        }
        else
        {
            _jumpingEffect.SetActive(true);
            _jumpingEffect.transform.rotation = Quaternion.LookRotation(new Vector3(_direction, 0, 0));
        }
        Player.SE.jumpAttack();
        if (Player.IsCharged)
        {
            if (_cppEffect != null)
            {
                // Clearing old particles first makes a reused effect restart instead of continuing
                // its previous burst.
                foreach (var p in _cppes)
                {
                    p.Clear();
                }
                _cppEffect.SetActive(true);
            }
        }
        else
        {
            if (_ppEffect != null)
            {
                foreach (var p in _ppes)
                {
                    p.Clear();
                }
                _ppEffect.SetActive(true);
            }
        }
        Player.KiraEffect.StopKira();
    }

	protected override void Start ()
    {
        base.Start();

        _self = Player.transform;
        _target = Player.Target.transform;
	}

    internal override void __RB__FixedUpdate()
    {
        base.__RB__FixedUpdate();

        // The landing check comes before the early returns because _isJumping is already false
        // during the fall.
        if (_isInShoryukenFall)
        {
            // Being less than 0.7 units above the ground counts as landed. This ends the attack
            // and starts a cooldown of JumpAttackCoolDown.
            if (Player.PlayerPhysics.GroundProximity < 0.7)
            {
                _isInShoryukenFall = false;
                _isJumpAttack = false;
                _isJumping = false;
                Player.SE.land();
                Debug.Log("SET_SHORYUKEN_LAND");
                Player.Animator.SetTrigger(AnimBool.AttackShoryukenLand);
                Player.SetCoolDown(JumpAttackCoolDown);
            }
        }
        if (! _isJumpAttack)
        {
            return;
        }
        if (!_isJumping)
        {
            return;
        }

        // At most one hit lands per attack. _attacked latches on the first tick the target is
        // within reach on both axes and can be hit. That tick returns without moving, and the hit
        // stop then pauses the rise.
        if (!_attacked
            && _isJumping
            && Player.HitXDistanceRestrict < JumpAttackReachX
            && Player.HitYDistance < JumpAttackReachY
            && Player.Target.CanBeHit)
        {
            _attacked = true;
            BashCamera.instance.Shake(.2f, .3f);
            if (Player.Target.IsGuard)
            {
                // Guarded hit: with the default strength, 12 * 0.05 = 0.6 seconds of hit stop.
                _hitStop = JumpAttackStrength * 0.05f;
                var guardPivot = Player.Target.GuardPivot;
                EffectManager.ImpactGuardEffect(Player.Target.transform, guardPivot.forward, Player.Target);
            }
            else
            {
                // Unguarded hit: 12 * 0.025 = 0.3 is passed into ApplyDamage, and its return value
                // becomes the actual hit stop.
                _hitStop = JumpAttackStrength * 0.025f;
                Player.Target.transform.position += Vector3.up * 0.5f;
                Player.SE.jumpAttackHit(Player.IsCharged);
                // A charged attack scales strength, throw height, distance and speed by 1.5; for
                // example, strength 12 becomes 18 and throw height 4.0 becomes 6.0.
                _hitStop = Player.Target.DamageController.ApplyDamage(true, JumpAttackStrength * (Player.IsCharged ? 1.5f : 1), JumpAttackThrowHeight * (Player.IsCharged ? 1.5f : 1), JumpAttackThrowDistance * (Player.IsCharged ? 1.5f : 1), JumpAttackThrowSpeed * (Player.IsCharged ? 1.5f : 1), _hitStop);
            }
            return;
        }

        // The elapsed time is not advanced during hit stop, so the arc resumes where it stopped.
        if (_hitStop > 0)
        {
            _hitStop -= Global.fixedDeltaTime;
            return;
        }

        // Charge doubles only the vertical component, so a charged rise climbs twice
        // JumpAttackHeight.
        var velocity = new Vector3(JumpAttackSpeedX * _direction, JumpAttackSpeedY * (Player.IsCharged ? 2 : 1), 0);
        _currentJumpAttackTime += Global.deltaTime;
        // Time to the apex; the defaults give 2.5 / 8 = 0.3125 s. The eased offset grows from 0 to
        // topTime over topTime seconds and slows near the top. At the apex, origin + topTime *
        // velocity puts the body 2.5 units up (5 when charged) and topTime * JumpAttackSpeedX
        // sideways.
        float topTime = JumpAttackHeight / JumpAttackSpeedY;
        var topOffset = Holoville.HOTween.Core.Easing.Cubic.EaseOut(_currentJumpAttackTime, 0.0f, topTime, topTime, 0.0f, 0.0f);
        var newPos = _originPos + topOffset*velocity;

        // A step that would cross the segment at y = -1 between x = -6 and x = 6 is dropped, and
        // the body stays put for this tick.
        if (!JudgeIntersect(_self.localPosition.x, _self.localPosition.y, newPos.x, newPos.y))
        {
            _self.localPosition = newPos;
        }

        // Past the apex, control goes back to gravity, the rise effects are hidden, and the fall
        // phase begins; the landing check above completes it.
        if(_currentJumpAttackTime > JumpAttackHeight / JumpAttackSpeedY)
        {
            Debug.Log("SET_SHORYUKEN_FALL");
            Player.PlayerPhysics.useGravity = true;
            _isJumping = false;
            _jumpingEffect.SetActive(false);
            _chargedJumpingEffect.SetActive(false);
            if (_ppEffect != null)
            {
                _ppEffect.SetActive(false);
            }
            if (_cppEffect != null)
            {
                _cppEffect.SetActive(false);
            }
            _isInShoryukenFall = true;
            Player.Animator.SetTrigger(AnimBool.AttackShoryukenFall);
            Player.ChargeEffect.Clear();
        }
    }

    /// <summary>
    /// Aborts the attack in any phase, restoring gravity and hiding every effect. It does nothing
    /// when no jump attack is active.
    /// </summary>
    private void CancelAction()
    {
        Debug.Log("CANCEL_ACTION");
        if (_isJumpAttack)
        {
            Player.PlayerPhysics.useGravity = true;
            _isJumpAttack = false;
            _isJumping = false;
            _isInShoryukenFall = false;
            Player.ChargeEffect.Clear();
            _jumpingEffect.SetActive(false);
            _chargedJumpingEffect.SetActive(false);
            if (_ppEffect != null)
            {
                _ppEffect.SetActive(false);
            }
            if (_cppEffect != null)
            {
                _cppEffect.SetActive(false);
            }
            Player.KiraEffect.StopKira();
            _isInvoke = false;
        }
    }

    #region Save & Load

    /// <summary>
    /// Writes the attack state after the base state. LoadState must read the same fields in the
    /// same order, so the two lists change together. Effect objects and cached transforms are not
    /// part of the snapshot.
    /// </summary>
    public override void SaveState(ByteStream writeOnlyData)
    {
        base.SaveState(writeOnlyData);
        writeOnlyData.Write(ref _attacked);
        writeOnlyData.Write(ref _isJumping);
        writeOnlyData.Write(ref _attackSubLine);
        writeOnlyData.Write(ref _currentJumpAttackTime);
        writeOnlyData.Write(ref _isJumpAttack);
        writeOnlyData.Write(ref _isInShoryukenFall);
        writeOnlyData.Write(ref _isInvoke);
        writeOnlyData.Write(ref _invokeTime);
        writeOnlyData.Write(ref _hitStop);
        writeOnlyData.Write(ref _direction);
        writeOnlyData.Write(ref _originPos);
    }

    public override void LoadState(ByteStream readOnlyData)
    {
        base.LoadState(readOnlyData);
        readOnlyData.Read(ref _attacked);
        readOnlyData.Read(ref _isJumping);
        readOnlyData.Read(ref _attackSubLine);
        readOnlyData.Read(ref _currentJumpAttackTime);
        readOnlyData.Read(ref _isJumpAttack);
        readOnlyData.Read(ref _isInShoryukenFall);
        readOnlyData.Read(ref _isInvoke);
        readOnlyData.Read(ref _invokeTime);
        readOnlyData.Read(ref _hitStop);
        readOnlyData.Read(ref _direction);
        readOnlyData.Read(ref _originPos);
    }

    /// <summary>
    /// Lists the same fields in the same order as the snapshot, for inspection.
    /// </summary>
    public override void DebugState(System.Collections.Generic.List<object> list)
    {
        list.Add(_attacked);
        list.Add(_isJumping);
        list.Add(_attackSubLine);
        list.Add(_currentJumpAttackTime);
        list.Add(_isJumpAttack);
        list.Add(_isInShoryukenFall);
        list.Add(_isInvoke);
        list.Add(_invokeTime);
        list.Add(_hitStop);
        list.Add(_direction);
        list.Add(_originPos);
    }
    
    #endregion


    /// <summary>
    /// Tests whether the step from (Xa1, Ya1) to (Xa2, Ya2) intersects the fixed segment from (-6,
    /// -1) to (6, -1). A1 and A2 give the side of the step's line on which each end of the fixed
    /// segment lies; A3 and A4 give the side of the fixed line for each end of the step. A positive
    /// product means both ends are on one side, so there is no crossing, while a zero product
    /// counts as touching and returns true.
    /// </summary>
    private bool JudgeIntersect(float Xa1, float Ya1,float Xa2,float Ya2) 
    {
        const float Xb1 = -6f;
        const float Yb1 = -1;
        const float Xb2 =  6f;
        const float Yb2 = -1;
        float A1;
        float A2;
        float A3;
        float A4;

        // Example: a step from (0, 0) to (0, -2) gives A1 = -12, A2 = 12, A3 = 12 and A4 = -12.
        // Both products are negative, so the method returns true and the step is blocked.
        A1 = (Xa2 - Xa1) * (Yb1 - Ya1) - (Xb1 - Xa1) * (Ya2 - Ya1);
        A2 = (Xa2 - Xa1) * (Yb2 - Ya1) - (Xb2 - Xa1) * (Ya2 - Ya1);
        if (A1 * A2 > 0.0f) 
        {
            return false;
        }

        A3 = (Xb2 - Xb1) * (Ya1 - Yb1) - (Xa1 - Xb1) * (Yb2 - Yb1);
        A4 = (Xb2 - Xb1) * (Ya2 - Yb1) - (Xa2 - Xb1) * (Yb2 - Yb1);
        if (A3 * A4 > 0.0f) 
        {
            return false;
        }

        return true;
    }


}
