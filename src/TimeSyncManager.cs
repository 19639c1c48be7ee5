/*
 * Estimates the clock offset to the opponent and agrees on a common start time, reporting the
 * result through the callback given to InitTimer. Both sides keep sending their clock (INIT_TIME),
 * and each receiver echoes it back with its own time (RESPONSE). Only the master turns responses
 * into offset samples, asking again after each one. After RETRY_COUNT samples it sends the average
 * and a start time 1.5 seconds ahead (RESULT), which the other side converts to its own clock. If
 * sync has not completed within SYNC_TIMEOUT seconds, the session is ended and the callback gets
 * TIMEOUT and -1.
 */
using UnityEngine;
using System.Collections;

public class TimeSyncManager : MonoBehaviour, IMessageListener
{
	public enum SyncStatus
	{
		SYNCING = 0,
		COMPLETE,
		TIMEOUT
	}

	private enum MessageCode : byte
	{
		INIT_TIME = 1,
		RESPONSE,
		RESULT
	}

	public static TimeSyncManager Instance { get; private set; }
	public static float AverageTimeDelay { get; private set; }

	private const int	RETRY_COUNT		= 13;
	private const float	SYNC_TIMEOUT	= 15.0f;

	private ByteStream	_timeStream	= new ByteStream();

	private float	_timeDelay;
	private bool	_responseSent;
	private bool	_requestSent;
	private bool	_responseReceived;
	private bool	_resultSent;
	private bool	_resultReceived;

	private float	_totalTimeDelay;
	private int		_retryTime;

	private bool	_isFirstInit;
	private bool	_isSelfMaster;
	private bool	_isInit;
	private SyncStatus _syncStatus;

	private System.Action<SyncStatus, float> OnInitComplete;
	
	public TimeSyncManager()
	{
	}

	void Awake()
	{
		Instance		= this;
		_retryTime		= 0;
		_isFirstInit	= true;
		_syncStatus		= SyncStatus.SYNCING;
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		Instance = null;
		NetworkManager.Instance.RemoveListener(this);
	}
	
	#region IMessageListener implementation

	public NetworkMessageChannel Channel
	{
		get { return NetworkMessageChannel.TIME_SYNC; }
	}
	
	public void OnMessageReceived (byte[] data)
	{
		// Messages that arrive before InitTimer are dropped, not buffered.
		if (!_isInit) return;

		ByteStream stream = new ByteStream(data);

		byte code = 0;
		stream.Read(ref code);
		
		switch((MessageCode)code)
		{
			case MessageCode.INIT_TIME		:	InitTimeReceived(stream);	break;
			case MessageCode.RESPONSE		:	ResponseReceived(stream);	break;
			case MessageCode.RESULT			:	ResultReceived(stream);		break;
		}
	}

	public void OnMessageLost()
	{
	}

	#endregion

	public void InitTimer(bool isMaster, System.Action<SyncStatus, float> onInitComplete)
	{
		_isInit			= true;
		_isSelfMaster	= isMaster;
		OnInitComplete	= onInitComplete;

		NetworkManager.Instance.RegisterListener(this);
		StartCoroutine(TimeSync());
	}
	
	IEnumerator TimeSync()
	{
		_responseSent	= false;
		_requestSent	= false;
		_responseReceived = false;

		float timeOut = SYNC_TIMEOUT;
		
		// Resends INIT_TIME every 0.2 s until this side has both sent a request and answered one.
		// This loop uses up the same 15 s budget that the second loop then waits on.
		while (timeOut >= 0.0f && (!_responseSent || !_requestSent))
		{
			yield return new WaitForSeconds(0.2f);
			timeOut -= 0.2f;
			SendInitTime();
			_requestSent = true;
		}

		while (timeOut >= 0.0f && (!_resultReceived && _syncStatus != SyncStatus.COMPLETE))
		{
			yield return null;
			timeOut -= Time.deltaTime;
		}

		if (timeOut < 0.0f && !_resultReceived && _syncStatus != SyncStatus.COMPLETE)
		{
			_syncStatus = SyncStatus.TIMEOUT;
			ApplicationLogic.Instance.EndGameSession();
			OnInitComplete(_syncStatus, -1.0f);
		}
	}

	void SendInitTime()
	{
		_timeStream.Reset();
		byte code = (byte)MessageCode.INIT_TIME;
		float cur = NetworkManager.time;
		_timeStream.Write(ref code);
		_timeStream.Write(ref cur);

		NetworkManager.Instance.SendMessage(this, true, _timeStream.Flush());
	}
	
	void InitTimeReceived(ByteStream stream)
	{
		float opponentStartTime = 0.0f;
		stream.Read(ref opponentStartTime);

		if (_isFirstInit)
		{
			_isFirstInit = false;
		}

		SendResponse(opponentStartTime);
	}
	
	void SendResponse(float opponentStartTime)
	{
		_timeStream.Reset();
		float localStartTime = NetworkManager.time;
		// Both times are read at the same moment, so the reply time equals the receive time.
		float respondTime	= NetworkManager.time;
		byte code = (byte)MessageCode.RESPONSE;
		
		_timeStream.Write(ref code);
		_timeStream.Write(ref opponentStartTime);
		_timeStream.Write(ref localStartTime);
		_timeStream.Write(ref respondTime);
		
		NetworkManager.Instance.SendMessage(this, true, _timeStream.Flush());
		_responseSent = true;
	}
	
	void ResponseReceived(ByteStream stream)
	{
		float localStart = 0.0f;
		float reqRemote = 0.0f;
		float resRemote = 0.0f;

		if (_resultSent)
		{
			return;
		}

		stream.Read(ref localStart);
		stream.Read(ref reqRemote);
		stream.Read(ref resRemote);
		
		if (!_isSelfMaster) return;
		
		_retryTime++;
		
		float localArrival = NetworkManager.time;

		// Half the sum of the two one-way differences cancels the travel time when both legs take
		// equally long, leaving the remote clock minus ours. Example: sent at 10.0, remote clock
		// 15.1 on receipt and reply, back at 10.2: ((15.1-10.0)+(15.1-10.2))/2 = 5.0.
		float delay = ((reqRemote - localStart) + (resRemote - localArrival)) / 2.0f;

		_totalTimeDelay += delay;
	
		_timeDelay = _totalTimeDelay / _retryTime;

		Debug.Log("STEP " + _retryTime + " " + _timeDelay);
		
		if (_retryTime >= RETRY_COUNT)
		{
			SendResult();
			_resultSent = true;
		}
		else
		{
			SendInitTime();
		}

		_responseReceived = _retryTime >= RETRY_COUNT;
	}
	
	void SendResult ()
	{
		_timeStream.Reset();
		// applyTime is on the master's clock, and the master completes with it unchanged.
		float applyTime = NetworkManager.time + 1.5f;	//マルチプレイ範囲　1.5秒後に開始
		byte code = (byte)MessageCode.RESULT;

		_timeStream.Write(ref code);
		_timeStream.Write(ref _timeDelay);
		_timeStream.Write(ref applyTime);

		NetworkManager.Instance.SendMessage(this, true, _timeStream.Flush());

		Debug.Log("DS " + _timeDelay + " " + applyTime);

		_syncStatus = SyncStatus.COMPLETE;

		if (OnInitComplete != null)
		{
			OnInitComplete(_syncStatus, applyTime);
			OnInitComplete = null;
		}

	}
	
	void ResultReceived(ByteStream stream)
	{
		// A RESULT that arrives after a timeout is ignored, so the callback is not called a second
		// time.
		if (_syncStatus == SyncStatus.TIMEOUT)
		{
			//乱入しますた
			return;
		}

		_resultReceived	= true;
		_syncStatus		= SyncStatus.COMPLETE;

		float timeDelay = 0.0f;
		float applyTime = 0.0f;
		stream.Read(ref timeDelay);
		stream.Read(ref applyTime);

		Debug.Log("DT " + timeDelay);

		if (OnInitComplete != null)
		{
			// Adding the master's measured offset (this side's clock minus the master's) turns the
			// master's start time into this side's clock, so both sides start at the same real
			// moment.
			OnInitComplete(SyncStatus.COMPLETE, applyTime + timeDelay);
			OnInitComplete = null;
		}
	}
}
