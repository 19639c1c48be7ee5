/*
 * Plays a screen transition in which a central cover sprite shrinks with four side sprites kept at
 * its edges, then shows a shield. Play activates the pieces and runs a coroutine that tweens scale
 * with HOTween through fixed steps before showing the shield and calling back; Fadeout fades the
 * shield and calls back. Init hides everything and restores full alpha and scale 3 for the next
 * run.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using Beltelio.Scene;
using Beltelio.SoundManager;
using Beltelio;
using Beltelio.Logging;

public class TransitionAnimation : Beltelio.Scene.BaseScript
{
	public delegate void PlayCallbackDelegate();
	public delegate void FadeoutCallbackDelegate();

	[SerializeField] private UISprite	cover;
	[SerializeField] private UISprite	coverRight;
	[SerializeField] private UISprite	coverLeft;
	[SerializeField] private UISprite	coverTop;
	[SerializeField] private UISprite	coverBottom;

	[SerializeField] private ColorObject	shield;


	private PlayCallbackDelegate	playCallback;
	private FadeoutCallbackDelegate	fadeoutCallback;

	private float	_scale;
	public float scale
	{
		get
		{
			return _scale;
		}
		
		set
		{
			_scale = value;

			cover.transform.localScale = new Vector3(value, value, 1f);

			// Side pieces sit 10 units inside each edge of the scaled cover: width 200 at scale
			// 0.4 puts them at plus or minus 30.
			float s = value * cover.width / 2f - 10f;

			coverTop	.transform.localPosition = new Vector3(			0f,		s,		0f	);
			coverBottom	.transform.localPosition = new Vector3(			0f,		-s,		0f	);
			coverRight	.transform.localPosition = new Vector3(			s,		0f,		0f	);
			coverLeft	.transform.localPosition = new Vector3(			-s,		0f,		0f	);
		 }
	}


	public override void Init()
	{
		base.Init();

		cover		.gameObject.SetActive(false);
		coverRight	.gameObject.SetActive(false);
		coverLeft	.gameObject.SetActive(false);
		coverTop	.gameObject.SetActive(false);
		coverBottom	.gameObject.SetActive(false);

		shield.gameObject.SetActive(false);
		shield.alpha = 1f;

		scale = 3f;
	}
	

	public void Play(PlayCallbackDelegate callback)
	{
		playCallback = callback;

		cover		.gameObject.SetActive(true);
		coverRight	.gameObject.SetActive(true);
		coverLeft	.gameObject.SetActive(true);
		coverTop	.gameObject.SetActive(true);
		coverBottom	.gameObject.SetActive(true);

		StartCoroutine( CoPlayAnimation() );
	}

	public IEnumerator CoPlayAnimation()
	{
		// HOTween drives the property by its name "scale", so each frame goes through the setter
		// and moves the side pieces too.
		HOTween.To( this, 0.2f,		new TweenParms().Prop("scale",	0.4f	).Ease(EaseType.EaseOutCirc) );
		yield return new WaitForSeconds(0.2f);

		HOTween.To( this, 0.2f,		new TweenParms().Prop("scale",	0.6f	).Ease(EaseType.EaseInOutSine) );
		yield return new WaitForSeconds(0.2f);

		HOTween.To( this, 0.2f,		new TweenParms().Prop("scale",	0.55f	).Ease(EaseType.EaseInOutSine) );
		// Waits 0.3 s longer than the tween, holding at 0.55 before the final close; the callback
		// runs about 1.1 s after Play.
		yield return new WaitForSeconds(0.5f);

		HOTween.To( this, 0.2f,		new TweenParms().Prop("scale",	0.05f	).Ease(EaseType.EaseInCubic) );
		yield return new WaitForSeconds(0.2f);

		shield.gameObject.SetActive(true);

		if( playCallback != null ) { playCallback(); }
	}

	public void Fadeout(FadeoutCallbackDelegate callback)
	{
		// Only one callback is held; a second Fadeout before completion replaces it.
		fadeoutCallback = callback;

		shield.ChangeAlpha(0f, 0.3f, FadeoutComplete);
	}

	private void FadeoutComplete()
	{
		if( fadeoutCallback != null ) { fadeoutCallback(); }
	}
}
