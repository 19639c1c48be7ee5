// Stand-in for Prime31's GoogleIAB (Google Play billing), answering as a store where nothing is paid:
// billing is supported, the store lists the products of the project's purchase master data
// (Datas/PurchaseMaster: product ids and prices), the inventory holds the purchases owned and not yet
// consumed (none, as nothing is paid), a purchase fails as not paid and a consume fails unless the
// product is owned. The key is passed on unchecked, as the plug-in does. Each answer comes through
// GoogleIABManager's events on a later frame.
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class GoogleIAB
{
	static bool paid = false;
	static readonly List<string> owned = new List<string>();

	public static void init(string publicKey)
	{
		Debug.Log("[GoogleIAB] init");
		GoogleIABManager.Answer(() => GoogleIABManager.RaiseBillingSupported());
	}

	public static void queryInventory(string[] skus)
	{
		Debug.Log("[GoogleIAB] queryInventory: " + string.Join(", ", skus));
		var purchases = new List<GooglePurchase>();
		foreach (string sku in owned)
			purchases.Add(Purchase(sku));
		var details = new List<GoogleSkuInfo>();
		JsonData products = JsonMapper.ToObject(Resources.Load<TextAsset>("Datas/PurchaseMaster").text);
		for (int i = 0; i < products.Count; i++)
		{
			string id = ((string)products[i]["ProductId"]).Trim();
			if (System.Array.IndexOf(skus, id) >= 0)
				details.Add(new GoogleSkuInfo(new Dictionary<string, object> { { "productId", id }, { "price", ((string)products[i]["FormatedPrice"]).Trim() } }));
		}
		GoogleIABManager.Answer(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, details));
	}

	public static void purchaseProduct(string sku)
	{
		Debug.Log("[GoogleIAB] purchaseProduct: " + sku);
		if (!paid)
		{
			GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseFailed("Purchase not completed: " + sku + " was not paid"));
			return;
		}
		owned.Add(sku);
		GoogleIABManager.Answer(() => GoogleIABManager.RaisePurchaseSucceeded(Purchase(sku)));
	}

	public static void consumeProduct(string sku)
	{
		Debug.Log("[GoogleIAB] consumeProduct: " + sku);
		if (owned.Remove(sku))
			GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(Purchase(sku)));
		else
			GoogleIABManager.Answer(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
	}

	static GooglePurchase Purchase(string sku)
	{
		return new GooglePurchase(new Dictionary<string, object> { { "productId", sku }, { "purchaseState", (int)GooglePurchase.GooglePurchaseState.Purchased } });
	}
}
