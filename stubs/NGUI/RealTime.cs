// Stand-in for NGUI's RealTime (headless): time that runs regardless of the time scale.
using UnityEngine;

public static class RealTime
{
	public static float time
	{
		get { return Time.realtimeSinceStartup; }
	}
}
