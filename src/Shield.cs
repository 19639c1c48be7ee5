/*
 * A screen-wide shield. While its object is active, its full-screen collider takes the touches
 * meant for what lies behind it. Display shows it and fades its widgets in to alpha over duration,
 * Hide fades them out and hides it; each calls its callback when done (at once for no duration).
 * A fade that is cut short by the next one still calls its callback. EnableMask shows or hides the
 * dark mask that dims the screen behind windows.
 */
using System;
using System.Collections;
using UnityEngine;

public class Shield : MonoBehaviour
{
	public GameObject Mask;

	private Action _onFaded;

	public bool EnableMask
	{
		get { return Mask.activeSelf; }
		set { Mask.SetActive(value); }
	}

	public void Display(Action onShown, float duration, float alpha = 1f)
	{
		gameObject.SetActive(true);
		Fade(alpha, duration, false, onShown);
	}

	public void Hide(Action onHidden, float duration = 0f)
	{
		Fade(0f, duration, true, onHidden);
	}

	private void Fade(float alpha, float duration, bool hideAtEnd, Action onFaded)
	{
		StopAllCoroutines();
		Action cutShort = _onFaded;
		_onFaded = null;
		Finish(cutShort);
		_onFaded = onFaded;

		ColorObject colorObject = ColorObject.GetOrAddColorObject(gameObject);
		if (duration <= 0f || !gameObject.activeInHierarchy)
		{
			End(colorObject, alpha, hideAtEnd);
		}
		else
		{
			StartCoroutine(CoFade(colorObject, alpha, duration, hideAtEnd));
		}
	}

	private IEnumerator CoFade(ColorObject colorObject, float alpha, float duration, bool hideAtEnd)
	{
		float from = colorObject.alpha;
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			colorObject.alpha = Mathf.Lerp(from, alpha, time / duration);
			yield return null;
		}
		End(colorObject, alpha, hideAtEnd);
	}

	private void End(ColorObject colorObject, float alpha, bool hideAtEnd)
	{
		colorObject.alpha = alpha;
		if (hideAtEnd)
		{
			gameObject.SetActive(false);
		}
		Action onFaded = _onFaded;
		_onFaded = null;
		Finish(onFaded);
	}

	private static void Finish(Action callback)
	{
		if (callback != null)
		{
			callback();
		}
	}
}
