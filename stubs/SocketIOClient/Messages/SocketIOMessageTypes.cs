// Stand-in for the socket.io client's SocketIOMessageTypes: the kind of a received message.
namespace SocketIOClient.Messages
{
	public enum SocketIOMessageTypes
	{
		Disconnect = 0,
		Connect = 1,
		Event = 5
	}
}
