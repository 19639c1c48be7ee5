/*
 * Watches Android alert dialogs while enabled. When the pressed button's text equals the localized
 * quit-confirmation label, it releases LiveDebug, saves app data, and terminates the app from the
 * save callback.
 */
using UnityEngine;

public class ApplicationEventListener : MonoBehaviour
{
	void OnEnable ()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClickedEvent;
		EtceteraAndroidManager.alertCancelledEvent += alertCancelledEvent;
	}

	void OnDisable ()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClickedEvent;
		EtceteraAndroidManager.alertCancelledEvent -= alertCancelledEvent;
	}

	private void alertButtonClickedEvent (string positiveButton)
	{
		string quitButton = Localization.Get("quit_app_confirm_button_yes");
		
		if (quitButton.Equals(positiveButton))
		{
			LiveDebug.Release();
			// Terminate runs whether or not the save succeeded, because ok is not checked.
			ApplicationDataLoader.Instance.Save(delegate(bool ok){
				ApplicationLogic.Instance.Terminate();
			});
		}
	}
	private void alertCancelledEvent ()
	{
	}
}
