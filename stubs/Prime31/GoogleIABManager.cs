// Stand-in for Prime31's GoogleIABManager: the billing events, raised from the frame loop (a hidden
// behaviour on a GameObject made on first use) a frame after GoogleIAB was asked.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises each queued answer on a later frame than the one it was asked on (asked on frame 10,
/// raised on frame 11); unlike the plug-in, nothing here raises billingNotSupportedEvent or
/// queryInventoryFailedEvent.
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	static GoogleIABManager _instance;
	readonly List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

	internal static void Answer(Action answer)
	{
		if (_instance == null)
		{
			var go = new GameObject("GoogleIABManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<GoogleIABManager>();
		}
		_instance._queue.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
	}

	internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
	internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaisePurchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
	internal static void RaiseConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }

	void Update()
	{
		var due = _queue.FindAll(entry => entry.Key < Time.frameCount);
		_queue.RemoveAll(entry => entry.Key < Time.frameCount);
		foreach (var entry in due)
			entry.Value();
	}
}
