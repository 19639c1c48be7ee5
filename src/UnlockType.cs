// Whether a character is owned from the start or bought (master data UnlockType).
public enum UnlockType
{
	Free,
	Paid,
}
