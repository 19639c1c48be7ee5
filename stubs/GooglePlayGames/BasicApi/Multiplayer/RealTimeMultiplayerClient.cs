// Stand-in for Play Games' real-time multiplayer client. The two players that the relay server pairs
// reach each other through the project's BashSocket, whose listener this client is from activation on
// (BashSocket.handler). Each message starts with a kind byte: game data (with the reliable flag it was
// sent with, since the relay marks every message reliable), or the room talk between the two clients: a
// quick game joined, an invitation (with the inviter's name), its answer, or the room left. A room is
// reported connected when the pair exists and the other side has joined too: the other's quick game,
// the answer to an invitation, or an accepted one. A peer lost (left the room or dropped by the relay)
// is told once.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer
{
	public class RealTimeMultiplayerClient : RealTimeMultiplayerListener
	{
		const byte Unreliable = 0, Reliable = 1, Join = 2, Invite = 3, Accept = 4, Decline = 5, Leave = 6;
		enum Waits { Join, Answer, Invitation, Nothing }

		RealTimeMultiplayerListener _room;
		Waits _waits;
		bool _connected, _peerJoined;
		Invitation _pending;
		int _invitations;

		public RealTimeMultiplayerClient()
		{
			BashSocket.handler = this;
		}

		public void CreateQuickGame(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			Open(listener, Waits.Join);
		}

		public void CreateWithInvitationScreen(int minOpponents, int maxOpponents, int variant, RealTimeMultiplayerListener listener)
		{
			Debug.Log("[PlayGames] Invitation screen: inviting " + (BashSocket.isConnected ? "the other player" : "nobody yet"));
			Open(listener, Waits.Answer);
		}

		public void AcceptInvitation(string invitationId, RealTimeMultiplayerListener listener)
		{
			Debug.Log("[PlayGames] Accepted invitation " + invitationId);
			_pending = null;
			Open(listener, Waits.Nothing);
		}

		public void AcceptFromInbox(RealTimeMultiplayerListener listener)
		{
			Debug.Log("[PlayGames] Invitation inbox: " + (_pending != null ? "accepting " + _pending.InvitationId : "waiting for an invitation"));
			Open(listener, _pending != null ? Waits.Nothing : Waits.Invitation);
			_pending = null;
		}

		public void DeclineInvitation(string invitationId)
		{
			Debug.Log("[PlayGames] Declined invitation " + invitationId);
			_pending = null;
			Send(Decline, null);
		}

		/// <summary>Leaving twice is the same as once; the listener hears OnLeftRoom.</summary>
		public void LeaveRoom()
		{
			if (_room == null)
				return;
			var room = _room;
			_room = null;
			_connected = false;
			Send(Leave, null);
			Callbacks.Enqueue(room.OnLeftRoom);
		}

		public void SendMessage(bool reliable, string participantId, byte[] data)
		{
			SendMessageToAll(reliable, data);
		}

		public void SendMessageToAll(bool reliable, byte[] data)
		{
			Send(reliable ? Reliable : Unreliable, data);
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

		void Open(RealTimeMultiplayerListener listener, Waits waits)
		{
			_room = listener;
			_connected = false;
			_waits = waits;
			Request();
		}

		// Tells the other side what the room waits for, and connects it when the pair is there.
		void Request()
		{
			if (_room == null || _connected || !BashSocket.isConnected)
				return;
			if (_waits == Waits.Join)
				Send(Join, null);
			else if (_waits == Waits.Answer)
				Send(Invite, Encoding.UTF8.GetBytes(PlayGamesPlatform.Instance.GetUserDisplayName() + "\n" + ++_invitations));
			else if (_waits == Waits.Nothing)
				Send(Accept, null);
			if (_waits == Waits.Nothing || (_waits == Waits.Join && _peerJoined))
				Connect();
		}

		void Connect()
		{
			var room = _room;
			_connected = true;
			_waits = Waits.Nothing;
			Callbacks.Enqueue(() => {
				if (_room != room)
					return;
				room.OnPeersConnected(new[] { BashSocket.oppoID });
				room.OnRoomSetupProgress(100);
				room.OnRoomConnected(true);
			});
		}

		// The peer is gone: a connected room hears it once, a waiting one fails.
		void PeerLost()
		{
			_peerJoined = false;
			_pending = null;
			var room = _room;
			if (room == null || _waits == Waits.Invitation)
				return;
			if (_connected)
				room.OnPeersDisconnected(new[] { BashSocket.oppoID });
			else
				room.OnRoomConnected(false);
			_room = null;
		}

		static void Send(byte kind, byte[] data)
		{
			if (!BashSocket.isConnected)
				return;
			var frame = new byte[(data == null ? 0 : data.Length) + 1];
			frame[0] = kind;
			if (data != null)
				Buffer.BlockCopy(data, 0, frame, 1, data.Length);
			BashSocket.SendMessageToAll(frame);
		}

		// BashSocket's events: the pair made or lost, and the other side's messages.
		public void OnRoomSetupProgress(float percent)
		{
		}

		public void OnRoomConnected(bool success)
		{
			Request();
		}

		public void OnLeftRoom()
		{
			PeerLost();
		}

		public void OnPeersConnected(string[] participantIds)
		{
		}

		public void OnPeersDisconnected(string[] participantIds)
		{
			PeerLost();
		}

		public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
		{
			var payload = new byte[data.Length - 1];
			Buffer.BlockCopy(data, 1, payload, 0, payload.Length);
			switch (data[0])
			{
			case Unreliable:
			case Reliable:
				if (_room != null && _connected)
					_room.OnRealTimeMessageReceived(data[0] == Reliable, senderId, payload);
				break;
			case Join:
				_peerJoined = true;
				if (_room != null && !_connected && _waits == Waits.Join)
					Connect();
				break;
			case Invite:
				var text = Encoding.UTF8.GetString(payload).Split('\n');
				_pending = new Invitation(senderId + "-" + text[1], new Participant(senderId, text[0]));
				Debug.Log(string.Format("[PlayGames] Invitation {0} from {1}", _pending.InvitationId, text[0]));
				if (_room != null && !_connected && _waits == Waits.Invitation)
				{
					_pending = null;
					Send(Accept, null);
					Connect();
				}
				else
					PlayGamesPlatform.Instance.InvitationReceived(_pending);
				break;
			case Accept:
				if (_room != null && !_connected && _waits == Waits.Answer)
					Connect();
				break;
			case Decline:
				Debug.Log("[PlayGames] The invitation was declined");
				if (_room != null && !_connected && _waits == Waits.Answer)
					PeerLost();
				break;
			case Leave:
				_peerJoined = false;
				if (_connected)
					PeerLost();
				break;
			}
		}
	}
}
