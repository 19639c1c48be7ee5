// Stand-in for Prime31's GoogleSkuInfo: a product's details in the store.
using System.Collections.Generic;

public class GoogleSkuInfo
{
	public GoogleSkuInfo(Dictionary<string, object> dict)
	{
		object value;
		if (dict.TryGetValue("productId", out value))
			productId = value as string;
		if (dict.TryGetValue("price", out value))
			price = value as string;
	}

	public string productId { get; private set; }
	public string price { get; private set; }
}
