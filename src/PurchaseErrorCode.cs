// How a billing step failed (PurchaseManager); NONE when it did not.
public enum PurchaseErrorCode
{
	NONE,
	INIT_ERROR,
	COMSUME_ERROR,
	PURCHASE_CANCELED,
	PURCHASE_ERROR,
}
