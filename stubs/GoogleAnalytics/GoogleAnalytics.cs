// Stand-in for the Google Analytics plug-in (headless): logs each event it would send.
using UnityEngine;

public class GoogleAnalytics
{
	public static void SendEvent(string category, string action, string label, long value)
	{
		Debug.Log(string.Format("[GoogleAnalytics] Event {0}/{1}/{2}/{3}", category, action, label, value));
	}
}
