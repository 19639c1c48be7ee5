using UnityEngine;

/// <summary>
/// Counts the round down from TimeLimit seconds over the fight's fixed steps, so both sides of a
/// network fight reach time up on the same frame. At time up it shows TimeUpEffect and the side
/// with more HP left wins; a draw counts as a loss for both.
/// </summary>
public class TimerController : MonoBehaviour
{
	private static TimerController _instance;

	public float TimeLimit = 60f;
	public UILabel TimeLabel;

	private bool _isRunning;

	void Awake()
	{
		_instance = this;
	}

	public static void StartTimer()
	{
		_instance._isRunning = true;
		_instance.TimeLabel.text = ((int)System.Math.Ceiling(_instance.TimeLimit)).ToString();
	}

	public static void StopTimer()
	{
		_instance._isRunning = false;
	}

	void FixedUpdate()
	{
		if (!_isRunning) return;

		float remain = Mathf.Max(TimeLimit - Global.frameCount * Global.fixedDeltaTime, 0f);
		TimeLabel.text = ((int)System.Math.Ceiling(remain)).ToString();
		if (remain > 0f) return;

		_isRunning = false;
		TimeUpEffect.Show();
		if (Global.player.HPController.HP > Global.enemy.HPController.HP) {
			ResultSync.Win();
		}
		else {
			ResultSync.Lose();
		}
	}
}
