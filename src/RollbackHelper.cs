/*
 * Keeps static clocks that other code can read from any update phase. sFixedTime advances by the
 * fixed step in FixedUpdate and sDynamicTime by the frame delta in Update. sTime follows the fixed
 * clock in FixedUpdate and the dynamic one in Update and LateUpdate. currentState records the
 * phase that ran last, and sRealtime is real time since GameScene.GameStartRealTimestamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public enum StateType
{
	UPDATE,
	FIXED_UPDATE,
	LATE_UPDATE,
	COROUTINE_UPDATE
}

public class RollbackHelper : MonoBehaviour
{
	public static StateType currentState = StateType.UPDATE;

	#region values
	public static float sDeltaTime = 0;
	public static float sTime = 0;
	public static float sFixedDeltaTime = 0;
	public static float sDynamicTime = 0; // Timestamp
	public static float sFixedTime = 0; // Timestamp
	public static float sRealtime = 0; // Timestamp
	#endregion

	private bool startTimer = false;

    private void Awake()
    {
        startTimer = false;
		sTime = 0;
		sDynamicTime = 0;
		sRealtime = 0;
		sDeltaTime = 0;
		sFixedDeltaTime = 0;
    }

    private void Start()
    {
    }

    private void Update()
    {
		UpdateTime();
		currentState = StateType.UPDATE;
		sDeltaTime = Time.deltaTime;
		sDynamicTime += sDeltaTime;
		sTime = sDynamicTime;
    }

	/// <summary>
	/// Zeroes every clock, including sFixedTime, which Awake leaves as it was.
	/// </summary>
	public void StartTimer()
	{
		startTimer = true;
		sTime = 0;
		sDynamicTime = 0;
		sFixedTime = 0;
		sRealtime = 0;
		sDeltaTime = 0;
		sFixedDeltaTime = 0;
	}

	/// <summary>
	/// While the component is enabled, sets COROUTINE_UPDATE once per frame after the yield
	/// resumes.
	/// </summary>
	IEnumerator CoroutineUpdate()
	{
		while (enabled)
		{
			yield return null;
			currentState = StateType.COROUTINE_UPDATE;
		}
	}

	private void FixedUpdate()
	{
		UpdateTime();
		currentState = StateType.FIXED_UPDATE;
		sFixedDeltaTime = Time.fixedDeltaTime;
		sFixedTime += sFixedDeltaTime;
		sDeltaTime = Time.deltaTime;
		sTime = sFixedTime;
	}

	private void LateUpdate()
	{
		UpdateTime();
		currentState = StateType.LATE_UPDATE;
		sDeltaTime = Time.deltaTime;
		sTime = sDynamicTime;
	}

	private void UpdateTime()
	{
		sRealtime = Time.realtimeSinceStartup - GameScene.GameStartRealTimestamp;
	}
}
