/*
 * Battle camera that keeps the player target and the enemy in view together. Each LateUpdate
 * clamps both positions, aims for a point behind their midpoint whose pitch and height depend on
 * how far apart they are in x, and eases toward that pose. AutoScale then widens or narrows
 * Distance, and effectCamera copies the pose. Update shakes the parent transform on its own, so
 * the shake offset adds to the framing. StartShake and StopShake shake until stopped, while Shake
 * and GuardShake shake until an end time measured with Global.time.
 */
using UnityEngine;

/// <summary>
/// たたかうカメラシステム
/// 様々な位置のキャラクターの攻撃を綺麗にみせるために作成されたスクリプトです。
/// </summary>
public class BashCamera : MonoBehaviour
{
	public Transform target;
	public Transform enemy;
	
	/// <summary>
	/// Set in Awake, so the most recently awakened camera is the one reached statically.
	/// </summary>
	public static BashCamera instance; 	 //インスタンス
	public Camera effectCamera;

	public float Height;
	/// <summary>
	/// Distance back from the midpoint; AutoScale changes it every frame and Reset restores the
	/// inspector value saved in initDist.
	/// </summary>
	public float Distance;
	private float initDist;
	private float nowCameraAngleY;
	private float preCameraAngleY;
	private InputSource _input;
	private Vector3 _currentTargetPos;
	private Vector3 _currentEnemyPos;
	private float m_x;

	private bool _wiggle;
	private float _shakeStrength;
	private float _shakeEndTime;
	private bool _isShaking;
	/// <summary>
	/// Multiplier on Time.deltaTime for every Lerp here; at 30 fps each frame closes about 4/30 ≈
	/// 13% of the remaining gap.
	/// </summary>
	private float posDamping = 4f;
	/// <summary>
	/// Pitch reaches max_degree when the pair is 8 or more apart in x and min_degree when 2 or less
	/// apart.
	/// </summary>
	public float max_degree = 18.4f;
	public float min_degree = 9.3f;

	private float _wigglePowerMin = -0.2F;
	private float _wigglePowerMax = 0.2F;
    
    public void Reset()
    {
        Distance = initDist;
        // Snaps without easing to the widest framing: max pitch, Distance back from the midpoint
        // and 1.25 up, then z is forced to -1.
        transform.position = (target.position + enemy.position) / 2 + Quaternion.Euler(max_degree, 0, 0) * Vector3.back * Distance + Vector3.up * 1.25f;
        transform.position = transform.position.SetZ(-1f);
        transform.localEulerAngles = new Vector3(max_degree, 0f, 0f);
    }
	
	void Awake()
    {
        instance = this;
        initDist = Distance;
	}
	
	void LateUpdate()
    {
        _currentTargetPos = target.position;
        _currentEnemyPos = enemy.position;
        
        // The framing never follows either character below -2.5 in y, nor beyond ±10 in x.
        if(_currentEnemyPos.y < -2.5f){
            _currentEnemyPos.y = -2.5f;
        }
        if (_currentTargetPos.y < -2.5f)
        {
            _currentTargetPos.y = -2.5f;
        }
        
        _currentEnemyPos.x = Mathf.Clamp(_currentEnemyPos.x, -10, 10);
        _currentTargetPos.x = Mathf.Clamp(_currentTargetPos.x, -10, 10);

        Vector3 middlePos = (_currentTargetPos + _currentEnemyPos) / 2;
        float distance = Mathf.Abs(_currentEnemyPos.x - _currentTargetPos.x);
        float clampedDistance = Mathf.Clamp(distance, 2, 8);
        // Maps an x gap of 2..8 to 0..1; a gap of 5 gives (5-2)/6 = 0.5, so pitch is 9.3+0.5×9.1 =
        // 13.85 degrees and the height offset is 1.05-0.45 = 0.6.
        float targetInterpolation = (clampedDistance - 2) / (8 - 2);
        
        targetInterpolation = Mathf.Clamp(targetInterpolation, 0, 1);
        
        Vector3 finalPosition = middlePos + Quaternion.Euler((max_degree - min_degree) * targetInterpolation + min_degree, 0, 0) * Vector3.back * Distance +
                                Vector3.up *
                                (1.05f - targetInterpolation * 0.9f);

        // Replaces x so the camera leans toward the player's side once |x| passes 2.5, by at most
        // 1.5; a player at x=-3.5 shifts it by -1. The result is then held within ±5.1.
        finalPosition.x = middlePos.x + Mathf.Clamp(Mathf.Abs(_currentTargetPos.x) - 2.5f, 0, 1.5f) * Mathf.Sign(_currentTargetPos.x);
        finalPosition.x = Mathf.Clamp(finalPosition.x, -5.1f, 5.1f);

        // Eased rather than set, so the camera trails behind fast moves instead of jumping.
        transform.position = Vector3.Lerp(transform.position, finalPosition, Time.deltaTime * posDamping);

        Vector3 finalEuler = new Vector3((max_degree - min_degree) * targetInterpolation + min_degree, 0, 0);
        transform.localEulerAngles = Vector3.Lerp(transform.localEulerAngles, finalEuler, Time.deltaTime * posDamping);

        AutoScale();

        // Runs after the position and rotation updates, so effectCamera gets this frame's pose.
        effectCamera.transform.position = this.transform.position;
        effectCamera.transform.rotation = this.transform.rotation; //カメラの位置同期
    }

    /// <summary>
    /// Zoom with a dead band. If either clamped position leaves the outer viewport bounds, Distance
    /// grows. If both are inside the tighter inner bounds, it eases toward 6.9 + 0.67×gap; a gap of
    /// 6 gives 10.92. Between the two bands Distance holds. The player's horizontal bounds are
    /// tighter than the enemy's.
    /// </summary>
    private void AutoScale()
    {
        Vector3 lt = camera.WorldToViewportPoint(_currentTargetPos);
        Vector3 le = camera.WorldToViewportPoint(_currentEnemyPos);

        if (lt.x < 0.16f ||
            lt.x > 0.84f ||
            lt.y < 0f ||
            lt.y > 0.8f ||
            le.x < 0.03f ||
            le.x > 0.97f ||
            le.y < 0f ||
            le.y > 0.8f)
        {
            // Lerp toward Distance+3.5 adds 3.5×deltaTime×4 per frame, about 0.47 at 30 fps, and
            // keeps doing so while out of bounds.
            Distance = Mathf.Lerp(Distance, Distance + 3.5f, Time.deltaTime*posDamping);
        }
        else if (lt.x > 0.22f &&
                lt.x < 0.78f &&
                lt.y > 0f &&
                lt.y < 0.75f &&
                le.x > 0.1f &&
                le.x < 0.9f &&
                le.y > 0f &&
                le.y < 0.75f)
        {
            float distance = Mathf.Abs(_currentEnemyPos.x - _currentTargetPos.x);
            float cameraDistance = 6.9f + distance*0.67f;
            Distance = Mathf.Lerp(Distance, cameraDistance, Time.deltaTime*posDamping);
        }
    }

	/// <summary>
	/// Wraps at most one turn toward ±360, then clamps to [min, max]; 370 becomes 10 before the
	/// clamp.
	/// </summary>
	private float ClampAngle(float angle, float min, float max) {
		if (angle < -360) {
			angle += 360;
		}
		if (angle > 360) {
			angle -= 360;
		}
		return Mathf.Clamp(angle, min, max);
	}
	
    /// <summary>
    /// Gets the yaw the target would need to face the enemy by briefly turning it with LookAt and
    /// then restoring its rotation, and adds m_x. It then shifts one angle by 360 so now and pre
    /// differ by at most 180; pre 10 and now 350 makes now -10.
    /// </summary>
    public void AdjustCamera()
    {
        Quaternion rot = target.rotation;
        target.LookAt(enemy);
        nowCameraAngleY = target.eulerAngles.y + m_x;
        target.rotation = rot;

        if ((nowCameraAngleY - preCameraAngleY) > 180)
        {
            nowCameraAngleY -= 360;
        }
        else if ((preCameraAngleY - nowCameraAngleY) > 180)
        {
            preCameraAngleY -= 360;
        }
    }
    
    public void StartShake()
    {
        _isShaking = true;
        _shakeStrength = 0.2f;
    }

    public void StopShake()
    {
        _isShaking = false;
    }
    
	void Update()
	{
		// The parent's position is overwritten every frame. It is jittered within ±0.2×strength
		// per axis while shaking, and is otherwise set to the world origin.
		if (_isShaking || Global.time < _shakeEndTime)
        {
		    transform.parent.position = _shakeStrength *
		                                new Vector3(Random.Range(_wigglePowerMin, _wigglePowerMax),
		                                    Random.Range(_wigglePowerMin, _wigglePowerMax),
		                                    Random.Range(_wigglePowerMin, _wigglePowerMax));
		} else {
            transform.parent.position = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Strength is replaced at once, but the end time only moves later; at time 10 with end 12,
	/// Shake(1, a) keeps 12 while Shake(5, a) moves it to 15.
	/// </summary>
	public void Shake(float duration, float amount)
	{
		_shakeStrength = amount;

		if (_shakeEndTime < duration + Global.time) {
			_shakeEndTime = duration + Global.time;
		}
	}

    /// <summary>
    /// Unlike Shake, this always resets the end time, so it can cut a longer shake in progress
    /// short.
    /// </summary>
    public void GuardShake(float duration, float amount)
    {
        _shakeStrength = amount;
        _shakeEndTime = duration + Global.time;
    }
}
