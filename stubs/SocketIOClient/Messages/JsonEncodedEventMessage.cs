// Stand-in for the socket.io client's JsonEncodedEventMessage: an event's name and arguments.
namespace SocketIOClient.Messages
{
	public class JsonEncodedEventMessage
	{
		public JsonEncodedEventMessage(string name, object[] args)
		{
			this.name = name;
			this.args = args;
		}

		public string name { get; set; }
		public object[] args { get; set; }
	}
}
