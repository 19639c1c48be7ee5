/*
 * Drives the player's ground and air movement, jumping and choice of attack from input, once per
 * fixed tick. __RB__FixedUpdate first tracks the fall and landing phases, which also run during
 * cooldown. Then, only when the player can act, it turns the body toward the target, moves it
 * horizontally, paces footstep effects and sounds with frame counters, and hands off to the fall,
 * rush or jump attack controllers in that priority. Vertical stick input makes jumps through
 * Jumping, which sets an upward velocity for PlayerPhysics to integrate. The Save/Load pair
 * snapshots all of its private state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class MoveController : BaseAction
{
    /// <summary>移動速度</summary>
    public float moveSpeed = 2;
    public float jumpMoveSpeed = 2;
    /// <summary>
    /// Jumps allowed before touching the ground again. The count resets to 0 only when grounded and
    /// is incremented before the check, so 2 means one ground jump plus one air jump.
    /// </summary>
    public int jumpCountLimit = 2;

    public float jumpHeight = 2;
    public float jumpDistance = 2;

    /// <summary>
    /// Multiplies the height of any jump after the first; the velocity takes its square root, so
    /// the apex scales by exactly this factor.
    /// </summary>
    public float multiJumpFactor = 1.5f;
    public float runFactor = 1.5f;

    public float lookAtEnemyLerpSpeed = 10; //方向転換速度

    public float DashAttackLimit = 0.3f;
    public float JumpAttackLimit = 0.3f;
    public float LandingCoolDown = 0.3f;

    private int _jumpCount;
    /// <summary>
    /// Horizontal input stored at takeoff and used while airborne when the stick is centered, so a
    /// jump keeps its drift.
    /// </summary>
    private float _jumpingX;

    private bool _isJumpFalling;
    private bool _isJumpLanding;
    private bool _isRunning;
    private bool _isMoving;
    /// <summary>
    /// Latch that makes one stick push produce one jump; it releases only after the vertical input
    /// falls below 0.05.
    /// </summary>
    private bool _joystickJump;

    private int _dashEffectCount;
    private int _dashSoundCount;
    private int _runSoundCount;
    private bool _jumpReturn;

    /// <summary>
    /// Horizontal input from the previous tick, used to point the turn effect opposite the old
    /// direction.
    /// </summary>
    private float _preMoveX;

    public bool IsJumping
    {
        get { return ! Player.IsGrounded; }
    }

    public bool IsRunning
    {
        get { return _isRunning; }
    }

    public bool IsMoving
    {
        get { return _isMoving; }
    }

    protected override void Start()
    {
        base.Start();
    }

    internal override void __RB__FixedUpdate()
    {
        base.__RB__FixedUpdate();

        // Runs before the early return so the pivots follow the body even when the player cannot
        // act.
        Player.Pivots.localEulerAngles = Player.bodyTransform.localEulerAngles;
        // During cooldown the fall and landing tracking below still runs, but the later CanAction
        // check stops movement and input.
        if (!Player.CanAction && !Player.IsCoolDown)
        {
            return;
        }
        if (!_isJumpFalling)
        {
            var pos = transform.position;
            // Dropping below y = -0.3 starts the fall animation even without a jump.
            if (pos.y < -0.3f)
            {
                _isJumpFalling = true;
                Player.Animator.Play(AnimState.JumpFall,-1,0f);
            }
        }
        // Descending while more than 0.7 units above the ground switches to the fall animation
        // once.
        if (IsJumping && Player.PlayerPhysics.PhysicsVelocity.y < 0 && !_isJumpFalling && Player.PlayerPhysics.GroundProximity > 0.7f)
        {
            _isJumpFalling = true;
            Player.Animator.Play(AnimState.JumpFall, -1, 0f);
        }
        // Coming within 0.4 units of the ground while falling counts as a landing. _isJumpLanding
        // keeps it to once per jump, and the faster air drift from JumpReturn ends here.
        if (_isJumpFalling && !_isJumpLanding && Player.PlayerPhysics.GroundProximity < 0.4f)
        {
            _jumpReturn = false;
            _isJumpLanding = true;

            EffectManager.LandEffect(transform.position.SetY(0), Player.bodyTransform.forward);
            Player.SE.land();
            Player.Animator.Play(AnimState.JumpLand, -1, 0f);
        }

        if (! Player.CanAction)
        {
            return;
        }
        // Faces the target at the player's own height, so only the yaw changes.
        Player.bodyTransform.LookAt(Player.Target.transform.position.SetY(transform.position.y));

        float horInput = Player.Input.Horizontal;
        // With no input while airborne, the stored jump drift replaces the input.
        if (IsJumping && horInput == 0)
        {
            horInput = _jumpingX;
        }
        float absHorInput = Mathf.Abs(horInput);
        var moveDirection = new Vector3(horInput, 0, 0);
        if (absHorInput > 0.1f)
        {
            _isMoving = true;
            // More than 0.8 of full tilt counts as running; the branch above treats anything below
            // 0.1 as idle.
            _isRunning = absHorInput > 0.8f;
            moveDirection *= _isRunning ? runFactor : 1;
            if (!IsJumping)
            {
                Player.Animator.SetBool(AnimBool.Moving, true);
                var localDirection = Player.bodyTransform.InverseTransformDirection(moveDirection);
                // Signed blend value: 1 for running or 0.4 for walking. The body faces the target,
                // so a negative local z marks movement away from it.
                Player.Animator.SetFloat(AnimFloat.MoveSpeed, (_isRunning ? 1f : 0.4f) * Mathf.Sign(localDirection.z));
            }
        }
        else
        {
            if (_isRunning) // 走り中のターン
            {
                // Releasing the stick while running plays a turn effect opposite the previous
                // direction; for example, _preMoveX = 0.9 gives Vector3.left.
                EffectManager.DashTurnEffect(Player, Vector3.right * (_preMoveX > 0 ? -1 : 1));
            }
            _isRunning = false;
            _isMoving = false;
            Player.Animator.SetBool(AnimBool.Moving, false);
            Player.Animator.SetFloat(AnimFloat.MoveSpeed, 0f);
        }
        _preMoveX = horInput;

        if (!IsJumping && _isMoving)
        {
            // 地上での移動中
            _dashEffectCount++;
            if (_dashEffectCount > 4)
            {
                _dashEffectCount = 0;

                if (_isRunning)
                {
                    EffectManager.DashEffect(Player, Vector3.right * (horInput > 0 ? 1 : -1));
                }
                else
                {
                    EffectManager.RunEffect(Player, Vector3.right * (horInput > 0 ? 1 : -1));
                }
            }
            _dashSoundCount++;
            if (_dashSoundCount > 10)
            {
                _dashSoundCount = 0;

                if (_isRunning)
                {
                    Player.SE.dash();
                }
            }
            _runSoundCount++;
            if (_runSoundCount > 6)
            {
                _runSoundCount = 0;
                if (! _isRunning)
                {
                    Player.SE.run();
                }
            }
        }

        if (IsJumping)
        {
            // Air movement uses jumpMoveSpeed, and runs 1.5 times faster after JumpReturn until
            // landing.
            transform.localPosition += jumpMoveSpeed * moveDirection * Global.deltaTime * (_jumpReturn ? 1.5f : 1);
        }
        else
        {
            transform.localPosition += moveSpeed * moveDirection * Global.deltaTime;
        }

        // Attack inputs are checked in priority order, and each one ends the tick: a fall attack
        // in the air, then a rush only toward the side the target is on, then the jump attack.
        if (IsJumping && Player.Input.AttackDown)
        {
            Player.FallAttackController.StartFallAttack();
            return;
        }

        var diffX = Player.Target.transform.localPosition.x - Player.transform.localPosition.x;
        if (Player.Input.AttackRight && diffX > 0)
        {
            Player.RushAttackController.StartRushAttack();
            return;
        }
        if (Player.Input.AttackLeft && diffX < 0)
        {
            Player.RushAttackController.StartRushAttack();
            return;
        }
        if (Player.Input.AttackUp)
        {
            Player.JumpAttackController.StartJumpAttack();
            return;
        }
        else if(Player.IsInasi)
        {
            // While IsInasi is set, jumping is skipped for this tick.
            return;
        }
        // Touching the ground resets the count every tick, so the limit counts jumps since the
        // last landing.
        if (Player.IsGrounded)
        {
            _jumpCount = 0;
        }
        // Vertical input above 0.22 presses jump and input below 0.05 releases it. Between those
        // values the latch keeps its state, so stick jitter does not re-trigger a jump.
        if (Player.Input.Vertical > 0.22f)
        {
            if (!_joystickJump)
            {
                if (++_jumpCount <= jumpCountLimit)
                {
                    if (Mathf.Abs(Player.Input.Horizontal) > 0.3f)
                    {
                        // sqrt(8h/g) is the total air time of a jump with apex h. The defaults
                        // give sqrt(8 * 2 / 15) ≈ 1.033 s, so 2 / 1.033 ≈ 1.94 units/s; dividing
                        // by jumpMoveSpeed 2 gives a stored input of ≈ 0.97. Because that exceeds
                        // the 0.8 run threshold, air movement also applies runFactor.
                        _jumpingX = (jumpDistance / Mathf.Sqrt(8 * jumpHeight / PlayerPhysics.gravity)) * Mathf.Sign(Player.Input.Horizontal)/jumpMoveSpeed;
                    }
                    else
                    {
                        _jumpingX = 0;
                    }
                    Jumping();
                }
            }
            _joystickJump = true;
        }
        else if (Player.Input.Vertical < 0.05)
        {
            _joystickJump = false;
        }
    }

    /// <summary>
    /// Restarts an upward arc in the air. Horizontal velocity is cleared, _jumpCount = 1 selects
    /// the single-jump height, and QuickJump makes PlayerPhysics double both the rising speed and
    /// gravity. The latch is set so a held stick cannot chain another jump.
    /// </summary>
    private void JumpReturn()
    {
        _jumpCount = 1;
        Player.PlayerPhysics.PhysicsVelocity = Player.PlayerPhysics.PhysicsVelocity.SetX(0);
        Player.PlayerPhysics.PhysicsVelocity = Player.PlayerPhysics.PhysicsVelocity.SetY(Mathf.Sqrt(jumpHeight * 2 * PlayerPhysics.gravity * (_jumpCount > 1 ? multiJumpFactor : 1)));
        Player.PlayerPhysics.QuickJump();
        EffectManager.JumpAirEffect(transform.position);
        Player.Animator.Play(AnimState.Jump, -1, 0f);
        _isJumpFalling = false;
        _isJumpLanding = false;
        _jumpReturn = true;
        _joystickJump = true;
    }

    /// <summary>
    /// Starts the fall animation only when more than 0.7 units above the ground.
    /// </summary>
    public void JumpFall()
    {
        if (Player.PlayerPhysics.GroundProximity > 0.7f)
        {
            _isJumpFalling = true;
            Player.Animator.Play(AnimState.JumpFall, -1, 0f);
        }
    }

    /// <summary>
    /// Marks the jump as fallen and landed, so neither the fall nor the landing detection fires
    /// until the next jump.
    /// </summary>
    private void ResetJump()
    {
        _isJumpFalling = true;
        _isJumpLanding = true;
    }

    private void Jumping()
    {
        // v = sqrt(2gh) rises to height h. The defaults give sqrt(60) ≈ 7.75, and an air jump uses
        // sqrt(90) ≈ 9.49 for a 3-unit apex.
        Player.PlayerPhysics.PhysicsVelocity = Player.PlayerPhysics.PhysicsVelocity.SetY(Mathf.Sqrt(jumpHeight*2 * PlayerPhysics.gravity*(_jumpCount>1?multiJumpFactor:1)));
        Player.PlayerPhysics.Jump();
        // Second and later jumps get the air effect and sound; a first jump gets the takeoff ones.
        if (_jumpCount > 1)
        {
            EffectManager.JumpAirEffect(transform.position);
            Player.SE.jumpAir();
        }
        else
        {
            EffectManager.JumpLandEffect(transform.position, Player.bodyTransform.forward);
            Player.SE.jumpLand();
        }
        Player.Animator.Play(AnimState.Jump, -1, 0f);
        _isJumpFalling = false;
        _isJumpLanding = false;
    }

    #region Save & Load

    /// <summary>
    /// The field order here must match LoadState exactly.
    /// </summary>
    public override void SaveState(ByteStream writeOnlyData)
    {
        base.SaveState(writeOnlyData);
        writeOnlyData.Write(ref _jumpingX);
        writeOnlyData.Write(ref _jumpCount);
        writeOnlyData.Write(ref _isJumpFalling);
        writeOnlyData.Write(ref _isJumpLanding);
        writeOnlyData.Write(ref _isRunning);
        writeOnlyData.Write(ref _joystickJump);
        writeOnlyData.Write(ref _dashEffectCount);
        writeOnlyData.Write(ref _dashSoundCount);
        writeOnlyData.Write(ref _runSoundCount);
        writeOnlyData.Write(ref _isMoving);
        writeOnlyData.Write(ref _preMoveX);
        writeOnlyData.Write(ref _jumpReturn);
    }

    public override void LoadState(ByteStream readOnlyData)
    {
        base.LoadState(readOnlyData);
        readOnlyData.Read(ref _jumpingX);
        readOnlyData.Read(ref _jumpCount);
        readOnlyData.Read(ref _isJumpFalling); 
        readOnlyData.Read(ref _isJumpLanding);
        readOnlyData.Read(ref _isRunning);
        readOnlyData.Read(ref _joystickJump);
        readOnlyData.Read(ref _dashEffectCount);
        readOnlyData.Read(ref _dashSoundCount);
        readOnlyData.Read(ref _runSoundCount);
        readOnlyData.Read(ref _isMoving);
        readOnlyData.Read(ref _preMoveX);
        readOnlyData.Read(ref _jumpReturn);
    }

    public override void DebugState(System.Collections.Generic.List<object> list)
    {
        list.Add(_jumpingX);
        list.Add(_jumpCount);
        list.Add(_isJumpFalling);
        list.Add(_isJumpLanding);
        list.Add(_isRunning);
        list.Add(_joystickJump);
        list.Add(_dashEffectCount);
        list.Add(_dashSoundCount);
        list.Add(_runSoundCount);
        list.Add(_isMoving);
        list.Add(_preMoveX);
        list.Add(_jumpReturn);
    }
    #endregion
}
