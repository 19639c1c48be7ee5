/*
 * Moves the player by its own velocity each fixed tick and keeps it on the ground. Other
 * controllers write PhysicsVelocity and useGravity. __RB__FixedUpdate integrates the velocity,
 * refuses any step that crosses a fixed floor segment, and measures the height above ground with a
 * downward raycast. It then either stops a downward velocity on landing and sends
 * OnGroundCollision, or applies gravity and caps the fall speed.
 */
using UnityEngine;

using Debug = UnityEngine.Debug;

public class PlayerPhysics : BaseAction
{
    /// <summary>
    /// MoveController derives jump speeds from this value, so jump heights stay in world units if
    /// it changes.
    /// </summary>
    public static float gravity = 15;

    public Vector3 PhysicsVelocity;
    public bool useGravity = true;
    public float maxFallSpeed = 10;

    private float _groundProximity;
    private bool _isGround;
    private bool _isQuickJump;

    public float GroundProximity
    {
        get { return _groundProximity; }
    }

    public bool IsGround
    {
        get { return _isGround; }
    }

    public void Jump()
    {
        _isGround = false;
    }

    public void QuickJump()
    {
        _isQuickJump = true;
    }

    internal override void __RB__FixedUpdate()
    {
        base.__RB__FixedUpdate();

        var tempVelocity = PhysicsVelocity;
        // A quick jump doubles the upward speed for the position step only; the flag clears as
        // soon as the velocity stops rising.
        if (_isQuickJump && tempVelocity.y > 0)
        {
            tempVelocity.y *= 2;
        }
        else
        {
            _isQuickJump = false;
        }

        var newPos = transform.position + tempVelocity*Global.fixedDeltaTime;
        if (JudgeIntersect(transform.position.x, transform.position.y, newPos.x, newPos.y))
        {
        }
        else
        {
            transform.position = newPos;
        }
        RaycastHit hit;
        bool grounded = false;
        // Casts from one unit above the body straight down, up to 100 units, against layer mask
        // 256, which selects layer 8 alone.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 100, 256))
        {
            // Height above the hit point; less than 1e-05 counts as standing on the ground.
            _groundProximity = transform.position.y - hit.point.y;
            if (_groundProximity < 1e-05f)
            {
                _isGround = true;
                grounded = true;
            }
            else
            {
                _isGround = false;
            }
            
            // Positions below y = 0 are lifted back to 0, but only when the ray hit something.
            if (transform.position.y < 0)
            {
                transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            }
        }
        else
        {
            _isGround = false;
        }
        if (grounded)
        {
            // Only a downward velocity is zeroed, so an upward jump velocity set on a grounded
            // tick survives.
            if (PhysicsVelocity.y < 0)
            {
                PhysicsVelocity.y = 0;
                SendMessage("OnGroundCollision", transform.position, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            if (useGravity)
            {
                // Holding the stick down past -0.22 makes gravity 1.2 times stronger, and a quick
                // jump doubles it, so 15 can become up to 36 units/s².
                PhysicsVelocity.y -= gravity*Global.fixedDeltaTime*(Player.Input.Vertical<-0.22f?1.2f:1)*(_isQuickJump?2:1);     
            }
            var maxFall = maxFallSpeed*(Player.Input.Vertical<-0.22f ? 1.2f : 1);
            // Caps the fall at maxFallSpeed, or 12 with the stick held down.
            PhysicsVelocity.y = PhysicsVelocity.y < -maxFall ? -maxFall : PhysicsVelocity.y;
        }
        
    }

    #region Save & Load

    /// <summary>
    /// The write and read orders must match.
    /// </summary>
    public override void SaveState(ByteStream writeOnlyData)
    {
        base.SaveState(writeOnlyData);
        writeOnlyData.Write(ref useGravity);
        writeOnlyData.Write(ref _groundProximity);
        writeOnlyData.Write(ref _isGround);
        writeOnlyData.Write(ref PhysicsVelocity);
    }

    public override void LoadState(ByteStream readOnlyData)
    {
        base.LoadState(readOnlyData);
        readOnlyData.Read(ref useGravity);
        readOnlyData.Read(ref _groundProximity);
        readOnlyData.Read(ref _isGround);
        readOnlyData.Read(ref PhysicsVelocity);
    }

    public override void DebugState(System.Collections.Generic.List<object> list)
    {
        list.Add(useGravity);
        list.Add(_isGround);
        list.Add(PhysicsVelocity);
    }

    #endregion

    /// <summary>
    /// Same floor test as the jump attack: returns true when the step from (Xa1, Ya1) to (Xa2, Ya2)
    /// touches or crosses y = -1 between x = -6 and x = 6.
    /// </summary>
    private bool JudgeIntersect(float Xa1, float Ya1,float Xa2,float Ya2) 
    {
        const float Xb1 = -6f;
        const float Yb1 = -1;
        const float Xb2 = 6f;
        const float Yb2 = -1;
        float A1;
        float A2;
        float A3;
        float A4;

        A1 = (Xa2 - Xa1) * (Yb1 - Ya1) - (Xb1 - Xa1) * (Ya2 - Ya1);
        A2 = (Xa2 - Xa1) * (Yb2 - Ya1) - (Xb2 - Xa1) * (Ya2 - Ya1);
        if (A1 * A2 > 0.0f) {
            return false;
        }

        A3 = (Xb2 - Xb1) * (Ya1 - Yb1) - (Xa1 - Xb1) * (Yb2 - Yb1);
        A4 = (Xb2 - Xb1) * (Ya2 - Yb1) - (Xa2 - Xb1) * (Yb2 - Yb1);
        if (A3 * A4 > 0.0f) {
            return false;
        }

        return true;
    }
}
