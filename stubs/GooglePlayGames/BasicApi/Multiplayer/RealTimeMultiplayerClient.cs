// Stand-in for Play Games' real-time multiplayer client. The room is the pair that the relay server
// makes, reached through the project's BashSocket: joining sets BashSocket.handler, and a pair made
// before the game joined is announced at once. Each message carries its reliable flag in a first byte,
// since the relay marks every message reliable. Quick game, invitation screen and inbox all join the
// relay's room; no invitations travel.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class RealTimeMultiplayerClient
	{
		Room _room;

		public void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			Join(listener);
		}

		public void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			Debug.Log("[PlayGames] Invitation screen: joining the relay's room");
			Join(listener);
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			Join(listener);
		}

		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			Debug.Log("[PlayGames] Invitation inbox: joining the relay's room");
			Join(listener);
		}

		public void DeclineInvitation(string invitationId)
		{
			Debug.Log("[PlayGames] Declined invitation " + invitationId);
		}

		/// <summary>Leaving twice is the same as once; the listener hears OnLeftRoom.</summary>
		public void LeaveRoom()
		{
			if (_room == null)
				return;
			var room = _room;
			_room = null;
			if (BashSocket.handler == room)
				BashSocket.handler = null;
			Callbacks.Enqueue(room.OnLeftRoom);
		}

		public void SendMessage(bool reliable, string participantId, byte[] data)
		{
			SendMessageToAll(reliable, data);
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			var frame = new byte[data.Length + 1];
			frame[0] = (byte)(reliable ? 1 : 0);
			Buffer.BlockCopy(data, 0, frame, 1, data.Length);
			BashSocket.SendMessageToAll(frame);
		}

		public Participant GetSelf()
		{
			if (!BashSocket.isConnected)
				return null;
			return new Participant(BashSocket.userID, PlayGamesPlatform.Instance.GetUserDisplayName());
		}

		public List<Participant> GetConnectedParticipants()
		{
			var participants = new List<Participant>();
			if (BashSocket.isConnected)
			{
				participants.Add(GetSelf());
				participants.Add(new Participant(BashSocket.oppoID, BashSocket.oppoID));
				participants.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
			}
			return participants;
		}

		void Join(RealTimeMultiplayerListener listener)
		{
			var room = new Room(listener);
			_room = room;
			BashSocket.handler = room;
			if (BashSocket.isConnected)
			{
				Callbacks.Enqueue(() => {
					if (BashSocket.handler != room)
						return;
					room.OnPeersConnected(new[] { BashSocket.oppoID });
					room.OnRoomSetupProgress(100);
					room.OnRoomConnected(true);
				});
			}
		}

		/// <summary>Passes the relay's events on to the game's listener: the setup once, and each message
		/// with the reliable flag it was sent with.</summary>
		class Room : RealTimeMultiplayerListener
		{
			readonly RealTimeMultiplayerListener _listener;
			bool _connected;

			public Room(RealTimeMultiplayerListener listener)
			{
				_listener = listener;
			}

			public void OnRoomSetupProgress(float percent)
			{
				if (!_connected)
					_listener.OnRoomSetupProgress(percent);
			}

			public void OnRoomConnected(bool success)
			{
				if (_connected)
					return;
				_connected = success;
				_listener.OnRoomConnected(success);
			}

			public void OnLeftRoom()
			{
				_listener.OnLeftRoom();
			}

			public void OnPeersConnected(string[] participantIds)
			{
				if (!_connected)
					_listener.OnPeersConnected(participantIds);
			}

			public void OnPeersDisconnected(string[] participantIds)
			{
				_listener.OnPeersDisconnected(participantIds);
			}

			public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
			{
				var payload = new byte[data.Length - 1];
				Buffer.BlockCopy(data, 1, payload, 0, payload.Length);
				_listener.OnRealTimeMessageReceived(data[0] == 1, senderId, payload);
			}
		}
	}
}
