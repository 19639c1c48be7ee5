// Stand-in for Prime31's GoogleSkuInfo: a product's details in the store.
public class GoogleSkuInfo
{
	public string productId { get; private set; }
	public string price { get; private set; }
}
