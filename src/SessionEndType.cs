// Why a real-time session ended: not at all, a failed connection, a lost peer, or leaving the room.
public enum SessionEndType
{
	None,
	ConnectError,
	Disconnect,
	LeftRoom,
}
