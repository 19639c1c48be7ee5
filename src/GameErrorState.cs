// Why a network fight was given up (None when it ended normally).
public enum GameErrorState
{
	None,
	BAD_NETWORK,
	PACKET_DELAY,
	PACKET_LOSS,
}
