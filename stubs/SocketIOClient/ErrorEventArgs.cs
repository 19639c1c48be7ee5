// Stand-in for the socket.io client's ErrorEventArgs: what went wrong with the connection.
using System;

namespace SocketIOClient
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message, Exception exception)
		{
			Message = message;
			Exception = exception;
		}

		public string Message { get; private set; }
		public Exception Exception { get; private set; }
	}
}
