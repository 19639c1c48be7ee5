// Receives a real-time session's connection events: start, setup progress (0-100), connected,
// aborted (error or lost peer) and left room.
public interface ConnectionHandler
{
	void OnInitConnect();
	void SetupProcess(float progress);
	void OnConnected();
	void OnConnectAbord();
	void OnLeftRoom();
}
