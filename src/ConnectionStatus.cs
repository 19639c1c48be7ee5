// The waiting room's progress: connecting, ping test, data exchange, done, or timed out.
public enum ConnectionStatus
{
	CONNECTING,
	PING_TEST,
	DATA_SYNC,
	COMPLETED,
	TIMEOUT,
}
