// Receives the messages of one network channel from the real-time session, and hears of lost ones.
public interface IMessageListener
{
	NetworkMessageChannel Channel { get; }
	void OnMessageReceived(byte[] data);
	void OnMessageLost();
}
