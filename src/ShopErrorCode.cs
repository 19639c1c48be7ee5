// How a shop step failed (ShopManager); NONE when it did not.
public enum ShopErrorCode
{
	NONE,
	NETWORK_ERROR,
	DATA_ERROR,
	SAVE_CLOUD_ERROR,
	CONSUME_ERROR,
}
