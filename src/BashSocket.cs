/*
 * Turns events from the relay server into queued entries, then replays them on Unity's update loop
 * as calls to the static RealTimeMultiplayerListener. Outgoing game bytes are sent as Base64 text,
 * and incoming message text is decoded back to bytes. Awake must run before Start: Awake creates
 * the client and sets the static instance that the static members use, and Start registers the
 * event handlers and connects.
 */
using UnityEngine;
using GooglePlayGames;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames.BasicApi.Multiplayer;

using SocketIOClient;
using SocketIOClient.Messages;
using WebSocketSharp;

public class BashSocket : MonoBehaviour {
	/// <summary>
	/// Must be set before any event arrives, because FixedUpdate calls it for every queued entry.
	/// </summary>
	public static RealTimeMultiplayerListener handler;
	public static BashSocket instance; 

	public delegate void OnConnected();
	public static OnConnected onConnected;

	private Client client;
	/// <summary>
	/// Id of the other player, set by the "room" event and null until then.
	/// </summary>
	private string peer_id;

	public static bool isConnected {get; private set; }
	public static void SendMessageToAll(byte[] package) {
		if (!isConnected) {
			Debug.LogError ("BashSocket not connected");
			return;
		}

		string data= Convert.ToBase64String( package );

		instance.client.Send( data );
	} 

	/// <summary>
	/// Each entry is {callback name, payload}; the payload is Base64 text for messages and empty
	/// otherwise.
	/// </summary>
	System.Collections.Concurrent.ConcurrentQueue<string[]> callbackQueue;

	public static string userID {
		get {
			if (instance == null)
				return "1";
			if (instance.peer_id == null) {
				Debug.LogError ("BashSocket not connected");
				return null;
			}
			// Ids are "1" and "2": if the peer is "1" this player is "2", and any other peer id
			// gives "1".
			return instance.peer_id == "1" ? "2" : "1";
		}
	}

	public static string oppoID {
		get {
			return instance.peer_id;
		}
	}

	void Awake() {
		instance = this;
		isConnected = false;
		callbackQueue = new System.Collections.Concurrent.ConcurrentQueue<string[]> ();

		PlayGamesPlatform.Activate ();
		PlayGamesPlatform.Instance.Authenticate (null, true);

		client = new Client ("http://203.0.113.10:3998");
	}


	void Start () {
		client.On ("connect", fn => {
			Debug.Log ("connected");
		});

		client.On ("disconnect", fn => {
			isConnected = false;
			// OnLeftRoom is enqueued first, so it reaches the handler before OnPeersDisconnected.
			callbackQueue.Enqueue (new []{ "OnLeftRoom" , string.Empty});
			callbackQueue.Enqueue (new []{ "OnPeersDisconnected" , string.Empty});
		});

		client.On ("room", data => {
			peer_id = data.Json.args[0] as string;
			Debug.Log ("enter room success. your id is " + userID);
			isConnected = true;
			callbackQueue.Enqueue (new []{ "OnPeersConnected" , string.Empty});
			// Setup progress is reported only once, at 100.
			callbackQueue.Enqueue (new []{ "OnRoomSetupProgress" , string.Empty});
			callbackQueue.Enqueue (new []{ "OnRoomConnected" , string.Empty});
			// onConnected runs at once inside the socket callback, not through the queue.
			if (onConnected != null)
				onConnected ();
		});

		client.On ("message", data => {
			callbackQueue.Enqueue (new []{ "OnRealTimeMessageReceived" , data.Json.args[0] as string});
		});
			
		client.Error += (sender, e) => {
			Debug.LogError("BashSocket error: " + e.Message.ToString());
		};

		client.Connect ();
	}

	void FixedUpdate () {
		string[] data;
		while (callbackQueue.TryDequeue (out data)) {

			string method = data [0];
			string content = data [1];

			try{
				switch (method) {
				case "OnRealTimeMessageReceived":
					// Every message is reported as reliable and as sent by peer_id.
					handler.OnRealTimeMessageReceived (true, peer_id, Convert.FromBase64String(content));
					break;
				case "OnPeersConnected":
					handler.OnPeersConnected (new[]{ peer_id }); 
					break;
				case "OnRoomSetupProgress":
					handler.OnRoomSetupProgress (100);
					break;
				case "OnRoomConnected":
					handler.OnRoomConnected (true);
					break;
				case "OnLeftRoom":
					handler.OnLeftRoom ();
					break;
				case "OnPeersDisconnected":
					handler.OnPeersDisconnected (new[]{ peer_id }); 
					break;
				}
			}
			catch(Exception e) { Debug.LogException(e); }
		}
	}

	void OnDestroy() {
		isConnected = false;
		client.Close ();
	}
}
