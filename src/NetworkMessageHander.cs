// Told by the real-time session whenever any packet arrives.
public interface NetworkMessageHander
{
	void OnMessageReceived();
}
