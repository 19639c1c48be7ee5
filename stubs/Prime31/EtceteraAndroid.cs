// Stand-in for Prime31's EtceteraAndroid (headless): logs what it would show. The system alert stays
// pending until the host answers it with AnswerAlert (the player's `alert BUTTON` command).
using UnityEngine;

public class EtceteraAndroid
{
	static string[] _alertButtons;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		_alertButtons = new[] { positiveButton, negativeButton };
		Debug.Log(string.Format("Alert: {0}: {1} [{2}] [{3}]", title, message, positiveButton, negativeButton));
	}

	/// <summary>Host side: taps the button of the pending alert with that label; any other answer
	/// dismisses it (alertCancelledEvent).</summary>
	public static void AnswerAlert(string button)
	{
		if (_alertButtons == null)
		{
			Debug.Log("No alert is showing");
			return;
		}
		var buttons = _alertButtons;
		_alertButtons = null;
		if (button == buttons[0] || button == buttons[1])
			EtceteraAndroidManager.RaiseAlertButtonClicked(button);
		else
			EtceteraAndroidManager.RaiseAlertCancelled();
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML)
	{
		Debug.Log(string.Format("Email composer: to {0}, subject {1}, html {2}\n{3}", toAddress, subject, isHTML, text));
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML, string attachmentFilePath)
	{
		showEmailComposer(toAddress, subject, text, isHTML);
		Debug.Log("Email attachment: " + attachmentFilePath);
	}
}
