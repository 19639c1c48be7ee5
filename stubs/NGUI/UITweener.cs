// Stand-in for NGUI's UITweener (headless): runs a tween once from the frame loop on scaled time,
// eased by its method, then disables itself and runs its finish callbacks.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mElapsed;

	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}

	void Update()
	{
		mElapsed += Time.deltaTime;
		if (mElapsed < delay) return;

		float factor = duration > 0f ? Mathf.Clamp01((mElapsed - delay) / duration) : 1f;
		Sample(factor);

		if (factor >= 1f)
		{
			// Disabled before the callbacks, so a callback may start this tween again.
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	void Sample(float factor)
	{
		float val = factor;
		switch (method)
		{
		case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - factor)); break;
		case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * factor); break;
		case Method.EaseInOut: val = factor - Mathf.Sin(2f * Mathf.PI * factor) / (2f * Mathf.PI); break;
		case Method.BounceIn: val = 1f - Bounce(1f - factor); break;
		case Method.BounceOut: val = Bounce(factor); break;
		}
		OnUpdate(val);
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor);

	// Finds or adds the tween on go and restarts it; the caller sets from and to. A zero duration
	// jumps to the end at once and leaves the tween disabled, without callbacks.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mElapsed = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	protected void StartOrJump()
	{
		if (duration <= 0f)
		{
			Sample(1f);
			enabled = false;
		}
	}
}
