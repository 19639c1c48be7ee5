// Stand-in for the socket.io client's EventMessage: one event received from the server.
using System;

namespace SocketIOClient.Messages
{
	/// <summary>
	/// Holds one received event; AckId is always null here, unlike the real client, which reads it
	/// from the message.
	/// </summary>
	public class EventMessage : IMessage
	{
		readonly JsonEncodedEventMessage _json;
		readonly string _raw;

		public EventMessage(string eventName, object[] args, string raw)
		{
			_json = new JsonEncodedEventMessage(eventName, args);
			_raw = raw;
		}

		public SocketIOMessageTypes MessageType
		{
			get
			{
				return _json.name == "connect" ? SocketIOMessageTypes.Connect
					: _json.name == "disconnect" ? SocketIOMessageTypes.Disconnect : SocketIOMessageTypes.Event;
			}
		}

		public string RawMessage { get { return _raw; } }
		public string Event { get { return _json.name; } }
		public int? AckId { get { return null; } }
		public string Endpoint { get; set; }
		public string MessageText { get { return _raw; } }
		public JsonEncodedEventMessage Json { get { return _json; } }
		[Obsolete(".JsonEncodedMessage has been deprecated. Please use .Json instead.")]
		public JsonEncodedEventMessage JsonEncodedMessage { get { return _json; } }
		public string Encoded { get { return _raw; } }
	}
}
