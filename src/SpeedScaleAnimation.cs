/*
 * Plays a clip on the serialized Animation at the speed given by the shared static timeScale, then
 * calls an optional callback once playback stops.
 */
using UnityEngine;
using System.Collections;

public class SpeedScaleAnimation : BaseGameAnimation 
{
	private static float _timeScale = 1f;
	public	static float	timeScale
	{
		get
		{
			return _timeScale;
		}

		set
		{
			// A zero or negative value is replaced with 100, so the stored scale is always
			// positive.
			_timeScale = value;
			if(_timeScale <= 0f){
				_timeScale = 100f;
			}
		}
	}

	[SerializeField]
	private Animation  _animation;

	public IEnumerator CoPlayAnimation(OnBaseGameAnimationComplete callback, string clipName)
	{
		AnimationState state = _animation.PlayQueued(clipName, QueueMode.PlayNow);
		if (state != null)
		{
			state.speed = timeScale;
		}
		
		while(_animation.isPlaying)
		{
			// Waits one frame per pass, so the method must run as a coroutine.
			yield return 0;
		}
		
		if(callback != null)
		{
			callback();
		}
	}
}
