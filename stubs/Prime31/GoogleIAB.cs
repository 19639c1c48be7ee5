// Stand-in for Prime31's GoogleIAB (Google Play billing), answering as a store where nothing is paid:
// billing is supported, the inventory holds no purchase and no product details, a purchase fails and a
// consume fails (there is no purchase to consume). The key is passed on unchecked, as the plug-in does.
// Each answer comes through GoogleIABManager's events on a later frame.
using System.Collections.Generic;
using UnityEngine;

public class GoogleIAB
{
	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB] init");
		GoogleIABManager.Answer(() => GoogleIABManager.RaiseBillingSupported());
	}

	public static void queryInventory(string[] skus)
	{
		Debug.Log("[GoogleIAB] queryInventory: " + string.Join(", ", skus));
		GoogleIABManager.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("[GoogleIAB] purchaseProduct: " + sku);
		GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseFailed("Purchase not completed: " + sku + " was not paid"));
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("[GoogleIAB] consumeProduct: " + sku);
		GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
	}
}
