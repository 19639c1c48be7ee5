// The channel a network message travels on; sent as the message's first byte.
public enum NetworkMessageChannel : byte
{
	SETUP_ROOM,
	TIME_SYNC,
	INPUT,
}
