// Stand-in for the socket.io client's Client: a WebSocket to the stand-in server (the address the code
// names, sent on by UnityEngine.Engine.Redirect, path /socket). Each text frame is a JSON object
// {"name": EVENT, "args": [strings]}; Send(text) sends the event "message" with args [text]. Handlers
// registered with On run on the socket's own thread, as the real client's do; "connect" runs when the
// socket opens, and "disconnect" once, when the server says so or the socket closes. (The socket is
// .NET's ClientWebSocket: the WebSocketSharp-netstandard client calls delegate BeginInvoke when a frame
// comes in while it opens, which .NET does not support.)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using LitJson;
using SocketIOClient.Messages;
using UnityEngine;

namespace SocketIOClient
{
	public class Client
	{
		readonly string _url;
		readonly Dictionary<string, Action<IMessage>> _handlers = new Dictionary<string, Action<IMessage>>();
		ClientWebSocket _socket;
		bool _open, _closing;

		public event EventHandler<ErrorEventArgs> Error;

		public Client(string url)
		{
			_url = url;
		}

		public void On(string eventName, Action<IMessage> action)
		{
			_handlers[eventName] = action;
		}

		public void Connect()
		{
			// Only the stand-in server is ever reached: with no server set, the address the code
			// names is not called.
			if (Engine.ServerUrl == null)
			{
				OnError("no server set (GAME_SERVER): not connecting to " + _url, null);
				return;
			}
			var url = Engine.Redirect(_url).TrimEnd('/');
			url = (url.StartsWith("https://") ? "wss://" + url.Substring(8) : "ws://" + url.Substring(url.IndexOf("://") + 3)) + "/socket";
			_socket = new ClientWebSocket();
			new Thread(Run) { IsBackground = true }.Start(url);
		}

		void Run(object url)
		{
			try
			{
				_socket.ConnectAsync(new Uri((string)url), CancellationToken.None).Wait();
			}
			catch (Exception e)
			{
				if (!_closing)
					OnError("could not connect to " + url + ": " + e.GetBaseException().Message, e);
				return;
			}
			_open = true;
			Fire(new EventMessage("connect", new object[0], null));

			var buffer = new byte[4096];
			var text = new MemoryStream();
			try
			{
				while (true)
				{
					var result = _socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
					if (result.MessageType == WebSocketMessageType.Close)
						break;
					text.Write(buffer, 0, result.Count);
					if (!result.EndOfMessage)
						continue;
					var raw = Encoding.UTF8.GetString(text.ToArray());
					text.SetLength(0);
					var frame = JsonMapper.ToObject(raw);
					var args = new object[frame["args"].Count];
					for (int i = 0; i < args.Length; i++)
						args[i] = frame["args"][i].ToString();
					Fire(new EventMessage((string)frame["name"], args, raw));
				}
			}
			catch (Exception e)
			{
				if (!_closing)
					OnError(e.GetBaseException().Message, e);
			}
			if (!_closing)
				Fire(new EventMessage("disconnect", new object[0], null));
		}

		public void Send(string msg)
		{
			var frame = new JsonData();
			frame["name"] = "message";
			frame["args"] = new JsonData();
			frame["args"].Add(msg);
			// A message sent on a closed socket is lost and told as an error.
			try
			{
				_socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(frame.ToJson())), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			}
			catch (Exception e)
			{
				OnError(e.GetBaseException().Message, e);
			}
		}

		public void Close()
		{
			_closing = true;
			if (_socket != null && _socket.State == WebSocketState.Open)
				_socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait(1000);
		}

		void Fire(EventMessage message)
		{
			// "disconnect" is told once, whether the server says it or the socket closes.
			if (message.Event == "disconnect")
			{
				if (!_open)
					return;
				_open = false;
			}
			Action<IMessage> handler;
			if (_handlers.TryGetValue(message.Event, out handler))
				handler(message);
		}

		void OnError(string message, Exception exception)
		{
			if (Error != null)
				Error(this, new ErrorEventArgs(message, exception));
		}
	}
}
