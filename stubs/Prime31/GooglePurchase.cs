// Stand-in for Prime31's GooglePurchase: one purchase as the billing service describes it.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public GooglePurchase(Dictionary<string, object> dict)
	{
		object value;
		if (dict.TryGetValue("productId", out value))
			productId = value as string;
		if (dict.TryGetValue("purchaseState", out value))
			purchaseState = (GooglePurchaseState)Convert.ToInt32(value);
	}

	public string productId { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }
}
