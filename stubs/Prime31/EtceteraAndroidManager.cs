// Stand-in for Prime31's EtceteraAndroidManager: the events of the system alert, raised when the host
// answers it (EtceteraAndroid.AnswerAlert).
using System;

public class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	internal static void RaiseAlertButtonClicked(string button) { alertButtonClickedEvent?.Invoke(button); }
	internal static void RaiseAlertCancelled() { alertCancelledEvent?.Invoke(); }
}
