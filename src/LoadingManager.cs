/*
 * Reference-counts three kinds of loading display, turning shields and animations on only at each
 * counter's first Display call and off when the matching Hide brings it back to zero, so nested
 * callers must pair their calls. The plain and window counters share one animation, shown only
 * while no transition shield panel is active. The transition path also holds scene start in
 * SceneManager until the transition shield finishes appearing, and defers its hiding until then.
 */
using Beltelio.Logging;
using UnityEngine;

public class LoadingManager : Beltelio.Singleton<LoadingManager>
{
	[SerializeField] private UIPanel _loadingPanel;
	[SerializeField] private GameObject _loaingAnimation;

	[SerializeField] private GameObject _transitionLoadingAnimation;
	[SerializeField] private Shield _transitionShield;
	[SerializeField] private UIPanel _transitionShieldPanel;

	private int _loadingCounter;
	private int _windowLoadingCounter;
	private int _transitionLoadingCounter;
	private bool _displayingTransition;

	public int transigionShieldDepth {
		get {
			return _transitionShieldPanel.depth;
		}
		set {
			_transitionShieldPanel.depth = value;
		}
	}

	private bool _transitioning {
		get {
			return _transitionShieldPanel.gameObject.activeSelf;
		}
	}

	int _defaultTransitionShieldDepth;


	public override void Init()
	{
		// Captured once so the depth can be restored after each transition, whatever a caller set
		// through transigionShieldDepth.
		_defaultTransitionShieldDepth = transigionShieldDepth;
	}

	public void DisplayLoading()
	{
		if ( ++ _loadingCounter == 1 )
		{
			Beltelio.Singleton<ShieldManager>.Instance.DisplayClearShield(null);

			if ( ! _transitioning )
			{
				_loaingAnimation.SetActive(true);
			}
		}
	}

	public void HideLoading()
	{
		if ( -- _loadingCounter == 0 )
		{
			Beltelio.Singleton<ShieldManager>.Instance.HideClearShield(null);
			// Keeps the shared animation only if the window counter still needs it and it was
			// already showing.
			_loaingAnimation.SetActive(_windowLoadingCounter > 0 && _loaingAnimation.activeSelf);
		}
	}

	public void DisplayWindowLoading()
	{
		if ( ++ _windowLoadingCounter == 1 )
		{
			Beltelio.Singleton<ShieldManager>.Instance.DisplayLoadingShield(null);

			if ( ! _transitioning )
			{
				_loaingAnimation.SetActive(true);
			}
		}
	}

	public void HideWindowLoading()
	{
		if ( -- _windowLoadingCounter == 0 )
		{
			Beltelio.Singleton<ShieldManager>.Instance.HideLoadingShield(null);
			_loaingAnimation.SetActive(_loadingCounter > 0 && _loaingAnimation.activeSelf);
		}
	}

	public void DisplayTransitionLoading()
	{
		if ( ++ _transitionLoadingCounter == 1 )
		{
			Beltelio.Singleton<ShieldManager>.Instance.DisplayClearShield(null);

			_displayingTransition = true;

			Beltelio.Singleton<SceneManager>.Instance.WaitStartScene();

			_transitionShieldPanel.gameObject.SetActive(true);
			_transitionShield.Display( 
				delegate()
				{
					Beltelio.Singleton<SceneManager>.Instance.CancelWaitStartScene();
					_displayingTransition = false;
					// If every caller already hid the transition while the shield was appearing,
					// the hiding deferred by HideTransitionLoading runs here.
					if ( _transitionLoadingCounter == 0 )
					{
						HideTransitionLoadingInternal();
					}
					else
					{
						// シールドが消える前にローディングアニメーションを表示すると過度期ローディングアニメーションが消えない不整合がおきたのでコールバックの中に入れる
						_transitionLoadingAnimation.SetActive(true);
					}
				},
				0
			);

			_loadingPanel.gameObject.SetActive(true);
		}
	}

	public void HideTransitionLoading()
	{
		if ( -- _transitionLoadingCounter == 0 )
		{
			// While the shield is still appearing, the Display callback does the hiding once it
			// completes.
			if ( ! _displayingTransition )
			{
				HideTransitionLoadingInternal();
			}
		}
	}

	private void HideTransitionLoadingInternal()
	{
		_transitionLoadingAnimation.SetActive(false);
		_transitionShield.Hide(
			delegate()
			{
				Beltelio.Singleton<ShieldManager>.Instance.HideClearShield(null);
				_transitionShieldPanel.gameObject.SetActive(false);
				transigionShieldDepth = _defaultTransitionShieldDepth;
			}
		);
	}


}
