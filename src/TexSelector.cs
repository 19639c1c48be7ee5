/*
 * Shows a character's texture thumbnails and lets the player pick one. Set shows the first
 * nextId+1 views when the selector is active, unlocks those below nextId, and puts the indicator
 * on the view matching the current TexId. Awake wires every TexView to SelectTex, which moves the
 * indicator, writes the chosen TexId back into the shared CharaData and raises OnSelectedFunc.
 * FadeIn and FadeOut slide the panel 80 units from the left while tweening its alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TexSelector : MonoBehaviour
{
	public float AnimateTime = 0.25f;
	public UITweener.Method Method;
	private Vector3 _initPosition;

	public UISprite Indicator;

	public TexView[] TexViews;

	public delegate void OnTexSelected();
	public OnTexSelected OnSelectedFunc;

	private CharaData _data;
	private UIPanel _uiPanel;

	public void Set(CharaData data, bool isActive, int nextId)
	{
		Indicator.gameObject.SetActive(isActive);
		
		_data = data;
		for(int i = 0; i < TexViews.Length; ++i) {

			// Example: nextId 2 shows views 0 to 2, with 0 and 1 unlocked and 2 locked; an
			// inactive selector hides every view.
			if(i < nextId + 1 && isActive) {
				TexViews[i].gameObject.SetActive(true);
				TexViews[i].Set(_data, _data.TexIds[i], i < nextId );
			} else {
				TexViews[i].gameObject.SetActive(false);
				TexViews[i].Set(_data, _data.TexIds[i], false);
			}

			if(TexViews[i].TexId == _data.TexId) {
				Indicator.spriteName = string.Format("overlay_thumbnail_{0}", data.CharaType);
				Indicator.MakePixelPerfect();

				// The indicator is shrunk to 75% of its pixel-perfect size.
				Vector2 indicatorSize = Indicator.localSize * 0.75f;
				Indicator.SetDimensions((int)indicatorSize.x, (int)indicatorSize.y);

				Indicator.transform.localPosition = TexViews[i].LocalPosition;
			}
		}
	}

	void Awake()
	{
		// _initPosition is captured once, so every fade returns to the position held at Awake.
		_initPosition = transform.localPosition;
		_uiPanel = GetComponent<UIPanel>();
		foreach(TexView texView in TexViews) {
			texView.OnSelectFunc = SelectTex;
		}
	}

	private void SelectTex(TexView texView)
	{
		Indicator.transform.localPosition = texView.LocalPosition;
		_data.TexId = texView.TexId;

		if(OnSelectedFunc != null) {
			OnSelectedFunc();
		}
	}

	public void Hide()
	{
		// A zero-duration tween sets alpha to 0 at once, so a later FadeIn starts from
		// transparent.
		TweenAlpha.Begin(_uiPanel.gameObject, 0f, 0f);
		gameObject.SetActive(false);
	}

	private IEnumerator IEFadeOut()
	{
		TweenAlpha alpha = TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 0f);
		alpha.method = Method;

		Vector3 fadeToPosition = new Vector3(_initPosition.x - 80, _initPosition.y, _initPosition.z);
		TweenPosition position = TweenPosition.Begin(gameObject, AnimateTime, fadeToPosition);
		position.method = Method;

		yield return new WaitForSeconds(AnimateTime);
		// The object is deactivated only after the tween time has passed.
		gameObject.SetActive(false);
	}

	public Coroutine FadeOut()
	{
		// An inactive selector returns null, which a caller's yield treats as a one-frame wait.
		if(!gameObject.activeSelf) {
			return null;
		}

		return StartCoroutine(IEFadeOut());
	}

	private IEnumerator IEFadeIn()
	{
		TweenAlpha alpha = TweenAlpha.Begin(_uiPanel.gameObject, AnimateTime, 1f);
		alpha.method = Method;

		transform.localPosition = new Vector3(_initPosition.x - 80, _initPosition.y, _initPosition.z);
		TweenPosition position = TweenPosition.Begin(gameObject, AnimateTime, _initPosition);
		position.method = Method;

		yield return new WaitForSeconds(AnimateTime);
	}

	public Coroutine FadeIn()
	{
		gameObject.SetActive(true);
		return StartCoroutine(IEFadeIn());
	}
}
