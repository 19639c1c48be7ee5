/*
 * Wraps a Unity Animator so its playback can be saved to and restored from a ByteStream for
 * rollback resimulation. SaveState captures the animator parameters and the current state, and
 * during a transition also the next state and the transition timing. LoadState writes the
 * parameters back, then either replays the saved state or starts a synthetic transition when a
 * transition was in progress. A synthetic transition leaves the Animator alone and advances the
 * target state's normalized time by hand in __RB__FixedUpdate until the stored duration has
 * passed, then jumps the Animator to the target state. _currentStateHash and _normalizedTime are
 * shared by all these paths and are refreshed in __RB__FixedLateUpdate whenever no synthetic
 * transition runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Drasaren;

public class AnimatorRollback : BaseAction
{
    Animator animator;
    /// <summary>
    /// True while the Animator reports a transition on layer 0 or a synthetic transition runs;
    /// exposed through IsInTransition.
    /// </summary>
    bool _isInTransition;
    /// <summary>
    /// Set by LoadState when the restored snapshot was mid-transition; while true, this class does
    /// not step the Animator and advances the target state's time by hand.
    /// </summary>
    bool _isSyntheticTransition;
    /// <summary>
    /// Seconds of the synthetic transition already spent; it starts from the saved value, so the
    /// time remaining is _syntheticTransitionDuration minus this.
    /// </summary>
    float _elapsedSyntheticTransition;
    /// <summary>
    /// During any transition this holds the target (next) state rather than the source state, so
    /// callers see where the animator is heading.
    /// </summary>
    int _currentStateHash;
    float _normalizedTime;
    /// <summary>
    /// Hash of the Animator transition, used as the key into _transitionDB.transitionHashData.
    /// </summary>
    int _transitionStateHash;
    float _transitionNormalizedTime;
    /// <summary>
    /// Length of the transition in seconds, derived in SaveState from the transition data.
    /// </summary>
    float _syntheticTransitionDuration;
    /// <summary>
    /// Transition and state data for this animator's controller, looked up by controller name in
    /// OnModelLoaded; null until then.
    /// </summary>
    MecanimTransitionInfo.AnimatorTransition _transitionDB;

    static MecanimTransitionInfo _transitionInfo;
    /// <summary>
    /// Loaded from Resources on first access and cached in a static field, so every instance shares
    /// one asset.
    /// </summary>
    static MecanimTransitionInfo transitionInfo
    {
        get
        {
            if (_transitionInfo == null)
                _transitionInfo = Resources.Load<MecanimTransitionInfo>("MecanimTransitionInfo");

            return _transitionInfo;
        }
    }
    
    /// <summary>
    /// Set by SetCoolDown and cleared in __RB__FixedUpdate once _coolDownTime has run out.
    /// </summary>
    public bool IsCoolDown { get; private set; }
    /// <summary>
    /// Seconds left of the cooldown; it drops by Global.fixedDeltaTime per fixed tick and can end
    /// slightly below zero.
    /// </summary>
    float _coolDownTime;
    
    /// <summary>
    /// Only assigned from a loaded snapshot here; it is saved and restored with the rest of the
    /// state.
    /// </summary>
    public bool IsActionReturned { get; private set; }

    /// <summary>
    /// Pairs an action with the time it was registered and the time it is to run.
    /// </summary>
    struct RollbackInvoke
    {
        public float RegisterTime;
        public float ExecuteTime;
        public Action ExecuteAction;

        public RollbackInvoke(float registerTime, float invokeTime, Action action)
        {
            RegisterTime = registerTime;
            ExecuteTime = invokeTime;
            ExecuteAction = action;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void OnModelLoaded()
    {
        // Takes the first Animator found on this object or its children; the members that use
        // animator, apart from __RB__FixedUpdate, rely on this having run.
        animator = GetComponentInChildren<Animator>();
        // The controller's name selects which transition data set this animator uses.
        _transitionDB = transitionInfo.GetAnimatorTransition(animator.runtimeAnimatorController.name);

        // AnimatePhysics makes the Animator step with the physics loop, in line with the
        // fixed-tick updates in this class.
        animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
        animator.enabled = true;

        // Layer -1 plays the state on the first layer that holds it, starting from its beginning.
        animator.Play(AnimState.Fighting, -1, 0);
    }

    void OnGameStarted()
    {
    }

    void OnGameReallyStarted()
    {
        animator.Play(AnimState.Fighting, -1, 0);
        // Update(0) applies the Play right away, so state queries in the same tick already see
        // Fighting at time 0.
        animator.Update(0);
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Runs each fixed tick: it advances a synthetic transition or, during resimulation, steps the
    /// Animator explicitly, then refreshes the transition flag, the current state and the cooldown.
    /// </summary>
    internal override void __RB__FixedUpdate()
    {
        base.__RB__FixedUpdate();

        // Nothing runs until OnModelLoaded has found the Animator.
        if (animator == null) return;

        if (_isSyntheticTransition) // simulate synthetic transition
        {
            _elapsedSyntheticTransition += Global.deltaTime;
            // Advances the target state's normalized time by one tick over its clip length; for
            // example, with a deltaTime of 1/60 and a 2 s clip, each tick adds 1/120.
            _normalizedTime += Global.deltaTime / _transitionDB.stateData[_currentStateHash].length;

            // Once the elapsed time passes the stored duration, the Animator is jumped to the
            // target state at the accumulated time and the triggers that the transition used are
            // reset.
            if (_elapsedSyntheticTransition > _syntheticTransitionDuration)
            {
                ResetSyntheticTransition(true);
            }
        }
        else if (RollbackManager.IsRollback)
        {
            // Outside rollback and synthetic transitions the Animator is not stepped here; during
            // resimulation it is advanced explicitly by the rollback delta so that replayed ticks
            // move it.
            animator.Update(Global.deltaTime);
        }

        // During a synthetic transition _currentStateHash keeps the hand-tracked target and is not
        // overwritten by the Animator's own state.
        _isInTransition = animator.IsInTransition(0);
        if (_isInTransition && !_isSyntheticTransition)
            _currentStateHash = animator.GetNextAnimatorStateInfo(0).nameHash;
        else if (!_isSyntheticTransition)
            _currentStateHash = animator.GetCurrentAnimatorStateInfo(0).nameHash;
        
        // Callers see a synthetic transition as a transition too.
        _isInTransition = _isInTransition || _isSyntheticTransition;

        // IsCoolDown clears on the tick after the timer reaches zero or below: SetCoolDown(0.05)
        // with a fixedDeltaTime of 0.02 counts down to 0.03, 0.01 and -0.01, then clears on the
        // fourth tick.
        if (_coolDownTime > 0)
            _coolDownTime -= Global.fixedDeltaTime;
        else
            IsCoolDown = false;
    }

    /// <summary>
    /// After the Animator has been stepped, copies its target-or-current state and time into the
    /// fields that SaveState and the synthetic path read; this is skipped during a synthetic
    /// transition so the hand-advanced time is kept.
    /// </summary>
    internal override void __RB__FixedLateUpdate()
    {
        base.__RB__FixedLateUpdate();

        bool isInTransition = animator.IsInTransition(0);

        if (!_isSyntheticTransition)
        {
            if (isInTransition)
            {
                var nextInfo = animator.GetNextAnimatorStateInfo(0);

                _currentStateHash = nextInfo.nameHash;
                _normalizedTime = nextInfo.normalizedTime;
            }
            else
            {
                var currentInfo = animator.GetCurrentAnimatorStateInfo(0);

                _currentStateHash = currentInfo.nameHash;
                _normalizedTime = currentInfo.normalizedTime;
            }
        }
    }

    /// <summary>
    /// Resets every trigger-type parameter among the transition's conditions. The target state is
    /// reached through Play rather than through the transition, so any trigger the transition would
    /// have consumed is cleared here instead of staying set.
    /// </summary>
    void ResetTriggersAfterTransition(MecanimTransitionInfo.Transition transitionInfo)
    {
        foreach (var condInfo in transitionInfo.conditions)
        {
            if (condInfo.parameter.type == MecanimTransitionInfo.AnimatorControllerParameterType.Trigger)
            {
                animator.ResetTrigger(condInfo.parameter.hash);
            }
        }
    }

    /// <summary>
    /// Ends a synthetic transition by playing the target state on layer 0 at the accumulated
    /// normalized time and clearing the transition fields. Passing false skips the trigger resets,
    /// as Play does when a new state is requested mid-transition.
    /// </summary>
    void ResetSyntheticTransition(bool resetRelatedTriggers)
    {
        if (resetRelatedTriggers)
        {
            // Expects _transitionStateHash to be a key in transitionHashData, which holds when it
            // was set from a saved real transition.
            ResetTriggersAfterTransition(_transitionDB.transitionHashData[_transitionStateHash]);
        }

        animator.Play(_currentStateHash, 0, _normalizedTime);
        // Update(0) applies the Play immediately without advancing time.
        animator.Update(0);

        _isSyntheticTransition = false;
        _elapsedSyntheticTransition = 0;
        _transitionStateHash = 0;
        _syntheticTransitionDuration = 0f;
        _transitionNormalizedTime = 0;
    }

    /// <summary>
    /// Starts a cooldown of t seconds; a repeat call restarts it rather than adding time.
    /// </summary>
    public void SetCoolDown(float t)
    {
        _coolDownTime = t;
        IsCoolDown = true;
    }

    /// <summary>
    /// Plays a state at once and records it as current. Any synthetic transition is dropped first,
    /// without resetting its triggers, so the requested state replaces the pending jump.
    /// </summary>
    public void Play(int stateHash, int layer = -1, float normalizedTime = 0)
    {
        if (_isSyntheticTransition)
        {
            ResetSyntheticTransition(false);
        }

        animator.Play(stateHash, layer, normalizedTime);
        animator.Update(0);
        _currentStateHash = stateHash;
        _normalizedTime = normalizedTime;
    }

    /// <summary>
    /// These parameter accessors pass straight through to the Animator; only Direction, MoveSpeed
    /// and the listed bools are captured by SaveState, and triggers are not.
    /// </summary>
    public void SetFloat(int hashId, float value)
    {
        animator.SetFloat(hashId, value);
    }

    public void SetBool(int hashId, bool value)
    {
        animator.SetBool(hashId, value);
    }

    public bool GetBool(int hashId)
    {
        return animator.GetBool(hashId);
    }

    public float GetFloat(int hashId)
    {
        return animator.GetFloat(hashId);
    }

    public void SetTrigger(int hashId)
    {
        animator.SetTrigger(hashId);
    }

    public void ResetTrigger(int hashId)
    {
        animator.ResetTrigger(hashId);
    }

    public bool IsInTransition { get { return _isInTransition; } }
    public int CurrentStateHash { get { return _currentStateHash; } }

    /// <summary>
    /// Writes the animator parameters, the state, optional transition data and the cooldown to the
    /// stream. The field order is a fixed format that LoadState reads back in the same order, so
    /// adding or reordering a field needs the same change in both methods.
    /// </summary>
    public override void SaveState(ByteStream writeOnlyData)
    {
        base.SaveState(writeOnlyData);

        // This is the source state of layer 0; during a transition it is the state being left.
        var currentInfo = animator.GetCurrentAnimatorStateInfo(0);
        int stateHash = currentInfo.nameHash;
        float normalizedTime = currentInfo.normalizedTime;

        int nextStateHash = 0;
        float nextNormalizedTime = 0f;
        bool isInTransition = animator.IsInTransition(0);

        // A synthetic transition is saved as a transition so that a later load resumes it. Its
        // target state and hand-advanced time take the place of the Animator's next state, and the
        // transition fields still hold the values from when it began.
        if (_isSyntheticTransition)
        {
            // we need trace for current animation state
            isInTransition = true;

            nextStateHash = _currentStateHash;
            nextNormalizedTime = _normalizedTime;
        }
        else if (isInTransition)
        {
            var nextInfo = animator.GetNextAnimatorStateInfo(0);

            nextStateHash = nextInfo.nameHash;
            nextNormalizedTime = nextInfo.normalizedTime;

            // For a real transition, saving also updates these fields, so they are written below
            // and DebugStatus can show them.
            var transitionInfo = animator.GetAnimatorTransitionInfo(0);

            _transitionStateHash = transitionInfo.nameHash;
            _transitionNormalizedTime = transitionInfo.normalizedTime;

            var transitionData = _transitionDB.transitionHashData[transitionInfo.nameHash];

            // A nonzero source hash means the stored duration is already in seconds; otherwise it
            // is a fraction of the source state's length, so 0.25 of a 2 s clip gives 0.5 s.
            if (transitionData.srcState.uniqueNameHash != 0)
            {
                _syntheticTransitionDuration = transitionData.duration;
            }
            else
            {
                _syntheticTransitionDuration = transitionData.duration * _transitionDB.stateData[stateHash].length;
            }

            // Seconds already spent, taken from the transition's normalized progress: 0.4 of a 0.5
            // s transition gives 0.2 s elapsed.
            _elapsedSyntheticTransition = (_transitionNormalizedTime * _syntheticTransitionDuration);
        }
        else
        {
            // With no transition the hash is cleared, so no stale transition stays recorded.
            _transitionStateHash = 0;
        }

        // Triggers are not read here; only these float and bool parameters form part of the
        // snapshot.
        float direction = animator.GetFloat(AnimFloat.Direction);
        float moveSpeed = animator.GetFloat(AnimFloat.MoveSpeed);
        bool moving = animator.GetBool(AnimBool.Moving);
        bool jumping = animator.GetBool(AnimBool.Jumping);
        bool jumpReady = animator.GetBool(AnimBool.JumpReady);
        bool jump = animator.GetBool(AnimBool.Jump);
        bool jumpFall = animator.GetBool(AnimBool.JumpFall);
        bool jumpLand = animator.GetBool(AnimBool.JumpLand);
        bool guard = animator.GetBool(AnimBool.Guard);
        bool damageHigh = animator.GetBool(AnimBool.DamageHigh);
        bool damageMiddle = animator.GetBool(AnimBool.DamageMiddle);
        bool damageLow = animator.GetBool(AnimBool.DamageLow);
        bool down = animator.GetBool(AnimBool.Down);
        bool downFall = animator.GetBool(AnimBool.DownFall);
        bool downLand = animator.GetBool(AnimBool.DownLand);
        bool die = animator.GetBool(AnimBool.Die);
        bool attackStrong = animator.GetBool(AnimBool.AttackStrong);
        bool attack = animator.GetBool(AnimBool.Attack);
        bool attackSwoop = animator.GetBool(AnimBool.AttackSwoop);
        bool attackDash = animator.GetBool(AnimBool.AttackDash);
        bool attackShoryuken = animator.GetBool(AnimBool.AttackShoryuken);
        bool attackShoryukenFall = animator.GetBool(AnimBool.AttackShoryukenFall);
        bool attackShoryukenLand = animator.GetBool(AnimBool.AttackShoryukenLand);
        bool win = animator.GetBool(AnimBool.Win);
        bool lose = animator.GetBool(AnimBool.Lose);
        bool piyo = animator.GetBool(AnimBool.Piyo);
        bool attackRecovery = animator.GetBool(AnimBool.AttackRecovery);

        bool coolDown = IsCoolDown;
        bool actionReturned = IsActionReturned;

        writeOnlyData.Write(ref direction);
        writeOnlyData.Write(ref moveSpeed);
        writeOnlyData.Write(ref moving);
        writeOnlyData.Write(ref jumping);
        writeOnlyData.Write(ref jumpReady);
        writeOnlyData.Write(ref jump);
        writeOnlyData.Write(ref jumpFall);
        writeOnlyData.Write(ref jumpLand);
        writeOnlyData.Write(ref guard);
        writeOnlyData.Write(ref damageHigh);
        writeOnlyData.Write(ref damageMiddle);
        writeOnlyData.Write(ref damageLow);
        writeOnlyData.Write(ref down);
        writeOnlyData.Write(ref downFall);
        writeOnlyData.Write(ref downLand);
        writeOnlyData.Write(ref die);
        writeOnlyData.Write(ref attackStrong);
        writeOnlyData.Write(ref attack);
        writeOnlyData.Write(ref attackSwoop);
        writeOnlyData.Write(ref attackDash);
        writeOnlyData.Write(ref attackShoryuken);
        writeOnlyData.Write(ref attackShoryukenFall);
        writeOnlyData.Write(ref attackShoryukenLand);
        writeOnlyData.Write(ref win);
        writeOnlyData.Write(ref lose);
        writeOnlyData.Write(ref piyo);
        writeOnlyData.Write(ref attackRecovery);
        writeOnlyData.Write(ref stateHash);
        writeOnlyData.Write(ref normalizedTime);
        writeOnlyData.Write(ref isInTransition);
        // The six transition fields are written only when isInTransition is true, so the record
        // length varies and LoadState must branch on the same flag.
        if (isInTransition)
        {
            writeOnlyData.Write(ref nextStateHash);
            writeOnlyData.Write(ref nextNormalizedTime);
            writeOnlyData.Write(ref _transitionStateHash);
            writeOnlyData.Write(ref _transitionNormalizedTime);
            writeOnlyData.Write(ref _syntheticTransitionDuration);
            writeOnlyData.Write(ref _elapsedSyntheticTransition);
        }

        writeOnlyData.Write(ref coolDown);
        writeOnlyData.Write(ref actionReturned);
        writeOnlyData.Write(ref _coolDownTime);
    }

    /// <summary>
    /// Reads the stream written by SaveState in identical order and restores the parameters and the
    /// cooldown. It then restores the state directly when no transition was saved, or otherwise
    /// starts a synthetic transition toward the saved next state.
    /// </summary>
    public override void LoadState(ByteStream readOnlyData)
    {
        base.LoadState(readOnlyData);

        int stateHash = 0;
        float normalizedTime = 0f;
        bool isInTransition = false;
        // The next-state values stay 0 when no transition was saved.
        int nextStateHash = 0;
        float nextNormalizedTime = 0f;

        float direction = 0, moveSpeed = 0;
        bool moving = false,
            jumping = false,
            jumpReady = false,
            jump = false,
            jumpFall = false,
            jumpLand = false,
            guard = false,
            damageHigh = false,
            damageMiddle = false,
            damageLow = false,
            down = false,
            downFall = false,
            downLand = false,
            die = false,
            attackStrong = false,
            attack = false,
            attackSwoop = false,
            attackDash = false,
            attackShoryuken = false,
            attackShoryukenFall = false,
            attackShoryukenLand = false,
            win = false,
            lose = false,
            piyo = false,
            attackRecovery = false,
            coolDown = false,
            actionReturned = false;

        readOnlyData.Read(ref direction);
        readOnlyData.Read(ref moveSpeed);
        readOnlyData.Read(ref moving);
        readOnlyData.Read(ref jumping);
        readOnlyData.Read(ref jumpReady);
        readOnlyData.Read(ref jump);
        readOnlyData.Read(ref jumpFall);
        readOnlyData.Read(ref jumpLand);
        readOnlyData.Read(ref guard);
        readOnlyData.Read(ref damageHigh);
        readOnlyData.Read(ref damageMiddle);
        readOnlyData.Read(ref damageLow);
        readOnlyData.Read(ref down);
        readOnlyData.Read(ref downFall);
        readOnlyData.Read(ref downLand);
        readOnlyData.Read(ref die);
        readOnlyData.Read(ref attackStrong);
        readOnlyData.Read(ref attack);
        readOnlyData.Read(ref attackSwoop);
        readOnlyData.Read(ref attackDash);
        readOnlyData.Read(ref attackShoryuken);
        readOnlyData.Read(ref attackShoryukenFall);
        readOnlyData.Read(ref attackShoryukenLand);
        readOnlyData.Read(ref win);
        readOnlyData.Read(ref lose);
        readOnlyData.Read(ref piyo);
        readOnlyData.Read(ref attackRecovery);
        readOnlyData.Read(ref stateHash);
        readOnlyData.Read(ref normalizedTime);
        readOnlyData.Read(ref isInTransition);
        // The transition fields are present only when the saved flag was set; reading them in any
        // other case would shift every later field.
        if (isInTransition)
        {
            readOnlyData.Read(ref nextStateHash);
            readOnlyData.Read(ref nextNormalizedTime);
            readOnlyData.Read(ref _transitionStateHash);
            readOnlyData.Read(ref _transitionNormalizedTime);
            readOnlyData.Read(ref _syntheticTransitionDuration);
            readOnlyData.Read(ref _elapsedSyntheticTransition);
        }

        readOnlyData.Read(ref coolDown);
        readOnlyData.Read(ref actionReturned);
        readOnlyData.Read(ref _coolDownTime);

        IsCoolDown = coolDown;
        IsActionReturned = actionReturned;

        animator.SetFloat(AnimFloat.Direction, direction);
        animator.SetFloat(AnimFloat.MoveSpeed, moveSpeed);
        animator.SetBool(AnimBool.Moving, moving);
        animator.SetBool(AnimBool.Jumping, jumping);
        animator.SetBool(AnimBool.JumpReady, jumpReady);
        animator.SetBool(AnimBool.Jump, jump);
        animator.SetBool(AnimBool.JumpFall, jumpFall);
        animator.SetBool(AnimBool.JumpLand, jumpLand);
        animator.SetBool(AnimBool.Guard, guard);
        animator.SetBool(AnimBool.DamageHigh, damageHigh);
        animator.SetBool(AnimBool.DamageMiddle, damageMiddle);
        animator.SetBool(AnimBool.DamageLow, damageLow);
        animator.SetBool(AnimBool.Down, down);
        animator.SetBool(AnimBool.DownFall, downFall);
        animator.SetBool(AnimBool.DownLand, downLand);
        animator.SetBool(AnimBool.Die, die);
        animator.SetBool(AnimBool.AttackStrong, attackStrong);
        animator.SetBool(AnimBool.Attack, attack);
        animator.SetBool(AnimBool.AttackSwoop, attackSwoop);
        animator.SetBool(AnimBool.AttackDash, attackDash);
        animator.SetBool(AnimBool.AttackShoryuken, attackShoryuken);
        animator.SetBool(AnimBool.AttackShoryukenFall, attackShoryukenFall);
        animator.SetBool(AnimBool.AttackShoryukenLand, attackShoryukenLand);
        animator.SetBool(AnimBool.Win, win);
        animator.SetBool(AnimBool.Lose, lose);
        animator.SetBool(AnimBool.Piyo, piyo);
        animator.SetBool(AnimBool.AttackRecovery, attackRecovery);

        _isInTransition = isInTransition;
        // Instead of recreating the transition, the Animator is left in its present state while
        // __RB__FixedUpdate advances the target's time until the remaining duration has passed;
        // the saved source state is read only to keep the stream aligned.
        if (isInTransition)
        {
            _isSyntheticTransition = true;
            _currentStateHash = nextStateHash;
            _normalizedTime = nextNormalizedTime;
        }
        else
        {
            _isSyntheticTransition = false;
            // Uses layer 0 explicitly, and Update(0) makes the restored state take effect before
            // the next tick.
            animator.Play(stateHash, 0, normalizedTime);

            // _normalizedTime is not set here; __RB__FixedLateUpdate refreshes it from the
            // Animator.
            _currentStateHash = stateHash;

            animator.Update(0);
        }
    }

    /// <summary>
    /// Appends a readable snapshot for debugging. The displayed state prefers the synthetic target,
    /// then the real next state, then the current state, and is followed by the cooldown, the
    /// action flag and the parameters, in an order that differs from the stream format.
    /// </summary>
    public override void DebugState(List<object> list)
    {
        var currentInfo = animator.GetCurrentAnimatorStateInfo(0);
        int stateHash = currentInfo.nameHash;
        float normalizedTime = currentInfo.normalizedTime;

        var nextTransitionInfo = animator.GetAnimatorTransitionInfo(0);

        int nextStateHash = 0;
        int transitionHash = 0;
        float nextNormalizedTime = 0f;
        float transitionNormalizedTime = 0f;

        bool isInTransition = animator.IsInTransition(0);
        if (isInTransition)
        {
            transitionHash = nextTransitionInfo.nameHash;
            transitionNormalizedTime = nextTransitionInfo.normalizedTime;

            var nextInfo = animator.GetNextAnimatorStateInfo(0);

            nextStateHash = nextInfo.nameHash;
            nextNormalizedTime = nextInfo.normalizedTime;
        }

        float direction = animator.GetFloat(AnimFloat.Direction),
            moveSpeed = animator.GetFloat(AnimFloat.MoveSpeed);
        bool moving = animator.GetBool(AnimBool.Moving),
            jumping = animator.GetBool(AnimBool.Jumping),
            jumpReady = animator.GetBool(AnimBool.JumpReady),
            jump = animator.GetBool(AnimBool.Jump),
            jumpFall = animator.GetBool(AnimBool.JumpFall),
            jumpLand = animator.GetBool(AnimBool.JumpLand),
            guard = animator.GetBool(AnimBool.Guard),
            damageHigh = animator.GetBool(AnimBool.DamageHigh),
            damageMiddle = animator.GetBool(AnimBool.DamageMiddle),
            damageLow = animator.GetBool(AnimBool.DamageLow),
            down = animator.GetBool(AnimBool.Down),
            downFall = animator.GetBool(AnimBool.DownFall),
            downLand = animator.GetBool(AnimBool.DownLand),
            die = animator.GetBool(AnimBool.Die),
            attackStrong = animator.GetBool(AnimBool.AttackStrong),
            attack = animator.GetBool(AnimBool.Attack),
            attackSwoop = animator.GetBool(AnimBool.AttackSwoop),
            attackDash = animator.GetBool(AnimBool.AttackDash),
            attackShoryuken = animator.GetBool(AnimBool.AttackShoryuken),
            attackShoryukenFall = animator.GetBool(AnimBool.AttackShoryukenFall),
            attackShoryukenLand = animator.GetBool(AnimBool.AttackShoryukenLand),
            win = animator.GetBool(AnimBool.Win),
            lose = animator.GetBool(AnimBool.Lose),
            piyo = animator.GetBool(AnimBool.Piyo),
            attackRecovery = animator.GetBool(AnimBool.AttackRecovery);

        bool coolDown = IsCoolDown;
        bool actionReturned = IsActionReturned;

        if (_isSyntheticTransition)
        {
            list.Add(_transitionDB.ReverseStateHash(_currentStateHash));
            list.Add(_normalizedTime);
        }
        else if (isInTransition)
        {
            list.Add(_transitionDB.ReverseStateHash(nextStateHash));
            list.Add(nextNormalizedTime);
        }
        else
        {
            list.Add(_transitionDB.ReverseStateHash(stateHash));
            list.Add(normalizedTime);
        }

        list.Add(coolDown);
        list.Add(_coolDownTime);
        list.Add(actionReturned);

        list.Add(direction);
        list.Add(moveSpeed);
        list.Add(moving);
        list.Add(jumping);
        list.Add(jumpReady);
        list.Add(jump);
        list.Add(jumpFall);
        list.Add(jumpLand);
        list.Add(guard);
        list.Add(damageHigh);
        list.Add(damageMiddle);
        list.Add(damageLow);
        list.Add(down);
        list.Add(downFall);
        list.Add(downLand);
        list.Add(die);
        list.Add(attackStrong);
        list.Add(attack);
        list.Add(attackSwoop);
        list.Add(attackDash);
        list.Add(attackShoryuken);
        list.Add(attackShoryukenFall);
        list.Add(attackShoryukenLand);
        list.Add(win);
        list.Add(lose);
        list.Add(piyo);
        list.Add(attackRecovery);
    }

    /// <summary>
    /// Turns the current or target state hash back into a name using the transition data.
    /// </summary>
    public string CurrentReverseStateHash { get { return _transitionDB.ReverseStateHash(CurrentStateHash); } }
    /// <summary>
    /// Logs the three shoryuken flags, the current state and time (plus the next state during a
    /// real transition), the recorded transition name or N/A, the synthetic duration and the
    /// current normalized time.
    /// </summary>
    public void DebugStatus(string tag = "")
    {
        var currentInfo = animator.GetCurrentAnimatorStateInfo(0);

        // default(AnimatorStateInfo) fills in when there is no transition; it is read only inside
        // the transition branch.
        AnimatorStateInfo nextInfo = animator.IsInTransition(0) ? animator.GetNextAnimatorStateInfo(0) : default(AnimatorStateInfo);

        string log = string.Empty;
        if (animator.IsInTransition(0))
        {
            log = _transitionDB.ReverseStateHash(currentInfo.nameHash) + " " + currentInfo.normalizedTime + " → " +
                  _transitionDB.ReverseStateHash(nextInfo.nameHash) + " " + nextInfo.normalizedTime;
        }
        else
        {
            log = _transitionDB.ReverseStateHash(currentInfo.nameHash) + " " + currentInfo.normalizedTime;
        }

        // ContainsKey guards the lookup because _transitionStateHash may be 0 or left over from an
        // earlier transition.
        string transitionName = _transitionDB.transitionHashData.ContainsKey(_transitionStateHash)
            ? _transitionDB.transitionHashData[_transitionStateHash].uniqueName
            : "N/A";

        Debug.Log(tag + " [ " +
            string.Format("AS({0}) ASFall({1}) ASLand({2}) ] {3} \t{4}",
                animator.GetBool(AnimBool.AttackShoryuken),
                animator.GetBool(AnimBool.AttackShoryukenFall),
                animator.GetBool(AnimBool.AttackShoryukenLand),
                log,
                transitionName + "\t" + _syntheticTransitionDuration + "\t" + currentInfo.normalizedTime));
    }
}
