/*
 * Runs a two-player Google Play Games real-time session: it tracks connection state, picks one
 * opponent, and routes messages to registered listeners by a channel byte. Reliable messages are a
 * channel byte followed by the payload. Each unreliable message carries a 16-bit sequence number
 * and repeats the sender's last few messages, so the receiver can recover a dropped packet from a
 * later one. On the receiving side a bitmask records which sequence numbers were already
 * delivered, so each payload reaches listeners once. Platform connection callbacks feed
 * FinishConnect, which reports the outcome to the ConnectionHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class RealtimeSession : RealTimeMultiplayerListener
{
	private const int			DATA_CACHE_SIZE		= 64;
	private const int			MAX_SEQUENCE_NUMBER	= ushort.MaxValue;
	private const int			DATA_HISTORY_LENGTH = 6;
	
	private ConnectionHandler	_connectionHandler;
	private NetworkMessageHander	_messageHandler;
	private List<IMessageListener>	_messageListener;
	private Participant			_self;
	private Participant			_rival;
	private bool				_isConnected;
	private bool _isMatchingFinished;
	private int _unreliableSendCount;
	private ushort _remoteSeqNumber;
	/// <summary>
	/// Bit k set means that message number _remoteSeqNumber minus k has already been delivered; bit
	/// 0 is the newest.
	/// </summary>
	private ushort _ackBitSlot;
	
	private byte[]				_resendCount	= new byte[DATA_CACHE_SIZE];
	private byte[][]			_dataCache		= new byte[DATA_CACHE_SIZE][];
	private NetworkMessageChannel[]	_dataChannelCache = new NetworkMessageChannel[DATA_CACHE_SIZE];

	public RealtimeSession(ConnectionHandler handler, NetworkMessageHander listener)
	{
		_connectionHandler	= handler;
		_messageHandler			= listener;
		_self				= null;
		_rival				= null;
		_isConnected				= false;
		_messageListener 	= new List<IMessageListener>();
		handler.OnInitConnect();
	}
	
	public Participant Self
	{
		get { return _self; }
	}
	
	public Participant Rival
	{
		get { return _rival; }
	}

	public bool IsConnected
	{
		get { return _isConnected; }
	}
	
	public void SetHandler(ConnectionHandler handler)
	{
		_connectionHandler = handler;
	}

	private void FinishConnect(bool success, SessionEndType endType=SessionEndType.None)
	{
		if (success)
		{
			List<Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();

			_self = PlayGamesPlatform.Instance.RealTime.GetSelf();
			// Aborts unless the platform reports this player and at least one other. The first
			// participant whose id differs from ours becomes the rival, so with more than two
			// players the others are ignored.
			if (_self == null || participants.Count < 2)
			{
				AppLogger.Info(string.Format("[{0}] Aborted: participant count less than 2", (_connectionHandler != null) ? "OK" : "NG"), "RealtimeSession");
				if (_connectionHandler != null)
					_connectionHandler.OnConnectAbord();
				return;
			}

			foreach (Participant participant in participants)
			{
				if (!participant.ParticipantId.Equals(_self.ParticipantId))
				{
					_rival = participant;
					break;
				}
			}

			if (_rival == null)
			{
				AppLogger.Info(string.Format("[{0}] Aborted: no rival", (_connectionHandler != null) ? "OK" : "NG"), "RealtimeSession");
				if (_connectionHandler != null)
					_connectionHandler.OnConnectAbord();
				return;
			}
			
			_isConnected = true;
			AppLogger.Info(string.Format("[{0}] Connection establihed", (_connectionHandler != null) ? "OK" : "NG"), "RealtimeSession");
			if (_connectionHandler != null)
				_connectionHandler.OnConnected();

		} else {
			_isConnected = false;
			_rival = null;
			_self = null;
			// A failed or ended session drops all listeners, so they must register again after
			// reconnecting.
			_messageListener.Clear();
			AppLogger.Error(string.Format("[{0}] Connection error: {1}", (_connectionHandler != null) ? "OK" : "NG", endType.ToString()), "RealtimeSession");
			// Only LeftRoom is routed to OnLeftRoom; every other end type, None included, is
			// reported as OnConnectAbord.
			switch(endType)
			{
				case SessionEndType.ConnectError:
					if (_connectionHandler != null)
						_connectionHandler.OnConnectAbord();
					break;
				case SessionEndType.Disconnect:
					if (_connectionHandler != null)
						_connectionHandler.OnConnectAbord();
					break;
				case SessionEndType.LeftRoom:
					if (_connectionHandler != null)
						_connectionHandler.OnLeftRoom();
					break;
				default:
					if (_connectionHandler != null)
						_connectionHandler.OnConnectAbord();
					break;
			}
		}
	}

	private ushort _localSeqNumber
	{
		// Sequence numbers run from 0 to 65534 and wrap, because the count is taken modulo
		// ushort.MaxValue. The first unreliable send uses 1, since SendMessage increments the
		// count before using it.
		get { return (ushort)(_unreliableSendCount%MAX_SEQUENCE_NUMBER); }
	}
	
	public void OnRealTimeMessageReceived (bool isReliable, string senderId, byte[] data)
	{
		int index = 0;
		byte[] receivedData = null;

		if (data == null || data.Length < 1)
			return;
		
		// Unreliable layout is two sequence bytes (high byte first), a history count, then that
		// many entries of channel byte, length byte and payload. Entries run oldest first, so the
		// last one is the packet's own message.
		if (!isReliable)
		{
			if (!IsWellFormedHistoryPacket(data))
				return;

			ushort remoteSeq = (ushort)((data[index++] << 8) | data[index++]);
			int historyLength = data[index++];
			int seqDiff = CalculateSequenceDifference(remoteSeq, _remoteSeqNumber);

			// Inside the history window the mask shifts so that old bits line up with the new
			// number. Example: after seq 10 arrives with a full history, the mask is 0b111111
			// (seqs 5..10). Seq 12 gives seqDiff 2 and the mask becomes 0b11111100. Of the entries
			// for seqs 7..12, only 11 and 12 find their bits clear, so only they are delivered,
			// and 11 is logged as recovered.
			if (seqDiff > 0 && seqDiff <= historyLength)
			{
				_remoteSeqNumber = remoteSeq;
				_ackBitSlot = (ushort)(_ackBitSlot << seqDiff);
			}
			else if (seqDiff >= 0)
			{
				// A jump larger than the history clears the mask, because no older bit maps onto
				// the new window. A repeat of the current number (seqDiff 0) keeps the mask. Both
				// cases notify listeners of loss; an older packet changes no state.
				if (seqDiff > 0)
				{
					_remoteSeqNumber = remoteSeq;
					_ackBitSlot = 0;
				}
				AnnounceMessageLost();
			}

			for (int i = 0; i < historyLength; i++)
			{
				NetworkMessageChannel channel = (NetworkMessageChannel)data[index++];
				byte len = data[index++];
				ushort receiveMask = (ushort)(1 << (historyLength-1-i));
				if ((_ackBitSlot & receiveMask) == 0)
				{
					_ackBitSlot |= receiveMask;
					receivedData = new byte[len];
					Buffer.BlockCopy(data, index, receivedData, 0, len);
					BroadcastMessage(channel, receivedData);
					if (i < historyLength-1)
						Debug.LogWarning("Packet Loss Recovered: " + (_remoteSeqNumber-historyLength+1+i));
				}

				index += len;
			}

		}
		else
		{
			receivedData = new byte[data.Length-1];
			Buffer.BlockCopy(data, 1, receivedData, 0, receivedData.Length);
			BroadcastMessage((NetworkMessageChannel)data[0], receivedData);
		}

		if (_messageHandler != null)
			_messageHandler.OnMessageReceived();

		receivedData = null;
	}
	
	private static bool IsWellFormedHistoryPacket(byte[] data)
	{
		// Checking every entry header here lets the parsing loop read without further bounds
		// checks. A history longer than DATA_HISTORY_LENGTH, or a length byte that runs past the
		// end, rejects the whole packet.
		if (data.Length < 3)
			return false;
		int historyLength = data[2];
		if (historyLength > DATA_HISTORY_LENGTH)
			return false;
		int index = 3;
		for (int i = 0; i < historyLength; i++)
		{
			if (index + 2 > data.Length)
				return false;
			index += 2 + data[index + 1];
			if (index > data.Length)
				return false;
		}
		return true;
	}

	private void AnnounceMessageLost()
	{
		foreach (IMessageListener listener in _messageListener)
			listener.OnMessageLost();
	}

	private void BroadcastMessage(NetworkMessageChannel channel, byte[] data)
	{
		// Listeners are matched on Channel, so a payload on a channel with no registered listener
		// is dropped.
		foreach (IMessageListener listener in _messageListener)
		{
			if (listener.Channel == channel)
				listener.OnMessageReceived(data);
		}
	}
	
	private int CalculateSequenceDifference(int newSeq, int oldSeq)
	{
		// Returns the signed shortest distance on a ring of 65535 numbers. Example: newSeq 2 and
		// oldSeq 65530 give a raw diff of -65528, which is below -32767, so 65535 is added and the
		// result is 7.
		int halfMax = MAX_SEQUENCE_NUMBER / 2;
		int diff = newSeq - oldSeq;
		
		if (diff >= 0)
		{
			if (diff <= halfMax)
				return diff;
			else
				return diff - MAX_SEQUENCE_NUMBER;
		}
		else
		{
			if (diff >= -halfMax)
				return diff;
			else
				return diff + MAX_SEQUENCE_NUMBER;
		}
	}

	private int _cacheIndex
	{
		get { return _unreliableSendCount%DATA_CACHE_SIZE; }
	}
	
	public void SendMessage(IMessageListener source, bool isReliable, byte[] data)
	{
		if (!_isConnected)
			return;

		byte[] composedData = null;

		if (!isReliable)
		{
			_unreliableSendCount++;
			
			_dataCache[_cacheIndex] = new byte[data.Length];
			Buffer.BlockCopy(data, 0, _dataCache[_cacheIndex], 0, data.Length);
			_dataChannelCache[_cacheIndex] = source.Channel;
		
			byte historyCount = (byte)(_unreliableSendCount>=DATA_HISTORY_LENGTH?DATA_HISTORY_LENGTH:_unreliableSendCount);
		
			int totalLength = 2+sizeof(byte);
		
			for (byte i = 0; i < historyCount; i++)
			{
				int revIndex = _cacheIndex - i;
				revIndex = revIndex < 0 ? revIndex + DATA_CACHE_SIZE : revIndex;
				totalLength += _dataCache[revIndex].Length + 2;
			}
		
			composedData = new byte[totalLength];
			int index = 0;
		
			composedData[index++] = (byte)(_localSeqNumber >> 8);
			composedData[index++] = (byte)(_localSeqNumber & 0xFF);
			composedData[index++] = historyCount;
		
			for (byte i = 0; i < historyCount; i++)
			{
				int revIndex = _cacheIndex - historyCount + 1 + i;
				revIndex = revIndex < 0 ? revIndex + DATA_CACHE_SIZE : revIndex;
				int len = _dataCache[revIndex].Length;
				// Each entry's length must fit in one byte. A payload over 255 bytes throws
				// OverflowException before anything is sent, and because it stays in the cache,
				// the next sends that repeat it throw as well.
				if (len > byte.MaxValue)
				{
					throw new OverflowException();
				}
				composedData[index++] = (byte)(_dataChannelCache[revIndex]);
				composedData[index++] = (byte)len;
				Buffer.BlockCopy(_dataCache[revIndex], 0, composedData, index, len);
				index += len;
			}
		}
		else
		{
			composedData = new byte[data.Length + 1];
			
			composedData[0] = (byte)source.Channel;
			Buffer.BlockCopy(data, 0, composedData, 1, data.Length);
		}

		PlayGamesPlatform.Instance.RealTime.SendMessage (isReliable, _rival.ParticipantId, composedData);
		
		composedData	= null;
	} 
		
	public void RegisterListener(IMessageListener listener)
	{
		_messageListener.Add(listener);
	}
	
	public void RemoveListener(IMessageListener listener)
	{
		_messageListener.Remove(listener);
	}
	
	public void OnRoomSetupProgress (float progress)
	{
		//設定中
		if (_connectionHandler != null)
			_connectionHandler.SetupProcess(progress);
	}
	
	public void OnRoomConnected (bool success)
	{
		if (success)
		{
			FinishConnect(true);
		} else {
			FinishConnect(false, SessionEndType.ConnectError);
		}
	}


	//ルームを抜けた時に呼ばれます
	public void OnLeftRoom ()
	{
		FinishConnect(false, SessionEndType.LeftRoom);
	}
	
	public void OnPeersConnected (string[] participantIds)
	{
	}
	
	/// <summary>
	/// Any peer disconnecting ends the session, whichever ids are passed.
	/// </summary>
	public void OnPeersDisconnected (string[] participantIds)
	{
		FinishConnect(false, SessionEndType.Disconnect);
	}

}
