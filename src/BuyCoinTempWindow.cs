/*
 * Popup that allows back only after it has finished opening. OK closes it at any time, and both
 * paths clear the ready flag.
 */
using UnityEngine;

[AddComponentMenu("Wrapper/Window/BuyCoinTempWindow")]
public class BuyCoinTempWindow : WindowSceneRoot{
	private bool _isReady = false;
	public override void StartScene ()
	{
		base.StartScene ();
	}
	
	protected override void OnPopupCompleted ()
	{
		base.OnPopupCompleted ();
		_isReady = true;
	}

	public void OnPrev()
	{
		if (_isReady)
		{
			this.Close();
		}
	}

	public void OnOK()
	{
		_isReady = false;
		base.Close();
	}

	public override void Close ()
	{
		_isReady = false;
		base.Close();
	}
}
