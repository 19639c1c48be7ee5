/*
 * Confirmation popup that ignores back until the popup has finished opening, then closes; Close
 * clears the flag so later presses do nothing.
 */
using UnityEngine;
using Beltelio;

[AddComponentMenu("Wrapper/Window/BuyCoinConfirmWindow")]
public class BuyCoinConfirmWindow : WindowSceneRoot {

	private bool _isReady = false;

	public override void InitWithParam (object sceneParam)
	{
		base.InitWithParam (sceneParam);
	}
	
	protected override void OnPopupCompleted()
	{
		base.OnPopupCompleted();
		_isReady = true;
	}

	public void OnPrev()
	{
		if (_isReady)
		{
			this.Close();
		}
	}

	public override void Close ()
	{
		_isReady = false;
		base.Close();
	}

}
