/*
 * Declares the label, candidate texts and timing constants for a transition loading animation;
 * Init only runs the base class initialization.
 */
using UnityEngine;
using Beltelio.SoundManager;
using Beltelio.Scene;
using Holoville.HOTween;

public class TransitionLoadingAnimation : Beltelio.Scene.BaseScript
{
	private const float _interval = 0.15f;
	private const int _ballAnimationSkipCount = 5;

	[SerializeField] private UILabel			  _loadingLabel;
	[SerializeField] private string[]             _loadingTexts;

	private int _ballIndex;
	private int _currentTextIndex                 = 0;
	private bool _updateText;

	public override void Init()
	{
		base.Init();
	}
}
