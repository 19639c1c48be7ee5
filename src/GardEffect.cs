/*
 * Pops a guard effect open and then destroys it. Start snaps the object to InitScale and starts an
 * NGUI TweenScale toward TargetScale over Duration after Delay. When the tween finishes, it
 * destroys the object.
 */
using UnityEngine;

public class GardEffect : MonoBehaviour {
	public UITweener.Method Method;
	public float Duration = 0.25f;
	public float Delay = 0.1f;
	
	public Vector3 InitScale = new Vector3(0.1f,0.1f,1f);
	public Vector3 TargetScale = new Vector3(2f,2f,1f);

	void Start () {
		transform.localScale = InitScale;
		UITweener tweenScale = TweenScale.Begin(gameObject, Duration, TargetScale);
		tweenScale.method = Method;
		tweenScale.delay = Delay;
		tweenScale.SetOnFinished(OnFinish);
	}

	void OnFinish()
	{
		Destroy(gameObject);
	}
}
