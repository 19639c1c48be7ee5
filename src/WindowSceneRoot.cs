/*
 * Base of the popup windows, each a scene added over the current one. When the window starts it
 * pops up (grows to its size) and then calls OnPopupCompleted, from when it takes input. Close
 * shrinks it, removes its scene (windows are cached, so this hides it) and then runs OnClosedFunc
 * once: a caller sets OnClosedFunc for the one closing it cares about.
 */
using System;
using System.Collections;
using UnityEngine;

public class WindowSceneRoot : SceneRoot
{
	const float PopupScale = 0.5f;
	const float PopupTime = 0.2f;
	const float CloseTime = 0.15f;

	public Action OnClosedFunc;

	private Vector3 _scale;

	public override void Awake()
	{
		base.Awake();
		_scale = transform.localScale;
	}

	public override void StartScene()
	{
		base.StartScene();
		StartCoroutine(CoPopup());
	}

	protected virtual void OnPopupCompleted()
	{
	}

	public virtual void Close()
	{
		StartCoroutine(CoClose());
	}

	private IEnumerator CoPopup()
	{
		yield return StartCoroutine(CoScale(PopupScale, 1f, PopupTime));
		OnPopupCompleted();
	}

	private IEnumerator CoClose()
	{
		yield return StartCoroutine(CoScale(1f, PopupScale, CloseTime));

		SceneManager.Instance.RemoveScene(GetType());

		Action onClosed = OnClosedFunc;
		OnClosedFunc = null;
		if (onClosed != null)
		{
			onClosed();
		}
	}

	private IEnumerator CoScale(float from, float to, float time)
	{
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			transform.localScale = _scale * Mathf.Lerp(from, to, t / time);
			yield return null;
		}
		transform.localScale = _scale * to;
	}
}
