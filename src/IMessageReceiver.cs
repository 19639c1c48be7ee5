// A stand-in peer for matching: told when the connection is up and handed each outgoing frame.
public interface IMessageReceiver
{
	void OnConnected();
	void OnData(byte[] data);
}
