/*
 * Blinks a set of GameObjects by flipping each one's active state on a repeating Invoke timer,
 * optionally starting when the component is enabled. Cancelling or disabling stops the timer and
 * forces every target to one state, active by default.
 */
using UnityEngine;

/// <summary>
/// 点滅制御クラス
/// </summary>
public class BlinkController : MonoBehaviour
{
	/// <summary>
	/// 点滅制御対象
	/// </summary>
	public	GameObject[]	targets;

	/// <summary>
	/// 自動で点滅を開始するか.
	/// </summary>
	public	bool	startOnEnable = false;

	/// <summary>
	/// 何秒後から始めるか.
	/// </summary>
	public	float	startTime = 0.1f;

	/// <summary>
	/// 何秒間隔で点滅するか.
	/// </summary>
	public	float	interval = 0.5f;

	/// <summary>
	/// 有効化時処理
	/// </summary>
	void OnEnable()
	{
		if( startOnEnable )
		{
			StartBlink();
		}
	}

	/// <summary>
	/// 無効化時処理
	/// </summary>
	void OnDisable()
	{
		CancelBlink();
	}

	/// <summary>
	/// 点滅開始
	/// </summary>
	public	void	StartBlink()
	{
		CancelBlink();
		// The cancel first means repeated calls never stack timers. It also shows every target, so
		// the first tick after startTime hides them, and they toggle every interval seconds after
		// that.
		InvokeRepeating( "Execute", startTime, interval );
	}

	/// <summary>
	/// 実行
	/// </summary>
	void Execute()
	{
		if( targets == null ) return;

		foreach( GameObject target in targets )
		{
			// Each target is toggled on its own, so targets that started in different states stay
			// out of phase.
			target.SetActive( !target.activeSelf );
		}
	}

	/// <summary>
	/// キャンセル
	/// </summary>
	public void CancelBlink( bool active = true )
	{
		CancelInvoke( "Execute" );

		foreach( GameObject target in targets )
		{
			target.SetActive( active );
		}
	}
}
