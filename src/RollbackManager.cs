/*
 * Keeps a sliding window of saved game-state snapshots and, when a message arrives for an earlier
 * frame, restores the snapshot before it and re-simulates forward to the present. Each postponed
 * fixed step saves a snapshot at the front of the window, measures how far the oldest queued
 * message lags, and replays from its frame. Messages wait in a queue sorted by frame, and the
 * static flags tell other code whether a replay runs and which message belongs to the frame being
 * simulated. LateUpdate watches lag and briefly freezes time to let the other side catch up.
 * StopSync ends the match when lag persists or an unsynced snapshot leaves the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using At.Pkgs.Common.Logging;


public class RollbackManager : MonoBehaviour
{
	/// <summary>
	/// With these rates the average rises slowly toward larger advantages and falls quickly toward
	/// smaller ones.
	/// </summary>
	private const float ROLLBACK_LENGTH_AVG_SHRINK_RATE = 0.5f;
	private const float ROLLBACK_LENGTH_AVG_GROW_RATE = 0.05f;
	/// <summary>
	/// These thresholds are in frames or counts: the allowed gap between local average and opponent
	/// advantage, leading unsynced snapshots, back-to-back stalls, and the average above which both
	/// sides count as lagging.
	/// </summary>
	private const int MAX_ROLLBACK_FRAME_ADVANTAGE_DIFF = 3;
	private const int MAX_UNSYNCED_FRAME_COUNT = 10;
	private const int MAX_CONCURRENT_SKIP_UPDATE = 30;
	private const int MAX_ROLLBACK_LENGTH = 8;

	public int FrameStateBufferSize = 30;
	public float RollbackLimitInSecond = 0.5f;
	public int RollbackFrameLimit { get { return FrameStateBufferSize; } }

	public bool SplitFrameSync = false;

	/// <summary>
	/// Every action of these players, and each of these actions, is notified after each completed
	/// replay.
	/// </summary>
	public BasePlayer[] rollbackPlayers;
	public BaseAction[] rollbackActions;

	public static bool IsRollback { get; private set; }
	public static bool IsFirstRollback { get; private set; }
	/// <summary>
	/// Holds the queued message only while its frame is being re-simulated; it is null otherwise.
	/// </summary>
	public static ByteStream NetworkMessageAction { get; private set; }
	public static int StartRollbackFrame { get; private set; }
	public static bool IsRunning { get; private set; }
	public static int CurrentFrameCount { get; private set; }
	public static int LatestSyncedFrame { get; private set; }
	public static bool SkipUpdate { get; private set; }
	/// <summary>
	/// How many frames the oldest queued message lags behind Global.frameCount, clamped at zero; it
	/// keeps its last value while the queue is empty.
	/// </summary>
	public static byte FrameAdvantage { get; private set; }


	/// <summary>
	/// Newest snapshot is at index 0 and oldest at the end; snapshots leaving the window synced are
	/// recycled through the pool.
	/// </summary>
	private List<FrameState> _frameStateBuffer;
	private Queue<FrameState> _frameStatePool;
	private List<RollbackInfoHolder> _rollbackQueue;

	private bool _triggerRollback = false;
	private bool _bufferFrameState = false;


	private int _opponentFrameAdvantage;
	private float _rollbackLengthAvg;

	private bool _isFixUpdated;
	private int _concurrentSkipUpdate;

	private bool _stopSyncLogged;

	public static RollbackManager Instance {
		get {
			return SingleInstance<RollbackManager>.Instance;
		}
	}

	/// <summary>
	/// Requires at least one saved snapshot, since an empty list makes the indexer throw.
	/// </summary>
	public FrameState CurrentFrameState {
		get
		{
			return _frameStateBuffer[0];
		}
	}

	public FrameState LastBufferedFrameState {
		get
		{
			return _frameStateBuffer.Count > 0 ? _frameStateBuffer[_frameStateBuffer.Count-1] : null;
		}
	}

	public void StartFrameStateBuffer() { _bufferFrameState = true; }
	public void StopFrameStateBuffer() { _bufferFrameState = false; }

	void Awake()
	{
		_frameStateBuffer = new List<FrameState>(FrameStateBufferSize);
		_frameStatePool = new Queue<FrameState>();
		_rollbackQueue = new List<RollbackInfoHolder>();
		_opponentFrameAdvantage = 0;
		_rollbackLengthAvg = 0;
		CurrentFrameCount = 0;

		SkipUpdate = false;

	}

	void OnEnable()
	{
		IsRunning = true;
		SkipUpdate = false;
	}

	/// <summary>
	/// Resets the shared static state so a later instance starts at frame 0 with no replay in
	/// progress.
	/// </summary>
	void OnDisable()
	{
		IsRollback = false;
		IsRunning = false;
		IsFirstRollback = false;
		NetworkMessageAction = null;
		StartRollbackFrame = 0;
		CurrentFrameCount = 0;
		LatestSyncedFrame = 0;
		FrameAdvantage = 0;
	}

	void DoRollback()
	{
		if (!_bufferFrameState)
			return;

		// The search below stops at the first snapshot older than the target, or at the oldest
		// one. With stamps 10,9,8,7,6 and target 8 the index runs 1, 2, 3 and stops on 7; that
		// snapshot is restored and 8, 9 and 10 are re-simulated.
		int bufferIndex = 0;

		//assert the rollback frame is in the range of _frameStateBuffer, otherwise ignore
		StartRollbackFrame = _rollbackQueue[0].frame;

		// A message newer than every snapshot stays queued and is tried on a later step.
		if (StartRollbackFrame > _frameStateBuffer[0].FrameStamp)
			return;

		//look for frame stamp of rollback frame
		while (bufferIndex < _frameStateBuffer.Count-1 && _frameStateBuffer[++bufferIndex].FrameStamp >= StartRollbackFrame) {}

		//start performing simulation
		IsRollback = true;
		//first simulation shouldn't have any networked recorded message
		_frameStateBuffer[bufferIndex--].RestoreState();

		// Only the first re-simulated frame sees this true.
		IsFirstRollback = true;

		while (bufferIndex >= 0)
		{
			//check if we need to feed a network action
			if (_rollbackQueue.Count > 0)
			{
				// Only the queue head is checked, so at most one message is consumed per frame.
				if (_rollbackQueue[0].frame == _frameStateBuffer[bufferIndex].FrameStamp)
				{
					NetworkMessageAction = _rollbackQueue[0].byteStream;
					_rollbackQueue.RemoveAt(0);

					LatestSyncedFrame = _frameStateBuffer[bufferIndex].FrameStamp;
				}
				
			}

			_frameStateBuffer[bufferIndex].SimulateState();
			NetworkMessageAction = null;

			// Each re-simulated frame overwrites its stored snapshot, so later replays start from
			// corrected history.
			_frameStateBuffer[bufferIndex].SaveState();

			IsFirstRollback = false;

			bufferIndex--;
		}		

		foreach(var player in rollbackPlayers)
			foreach(var action in player.Actions)
				action.OnRollbackFinished();
		
		foreach(var action in rollbackActions)
			action.OnRollbackFinished();

		IsRollback = false;

		StartRollbackFrame = CurrentFrameCount;
	}

	/// <summary>
	/// FixedUpdate and Update form a handshake: the first fixed step only raises the flag, then
	/// Update runs the step and lowers it. If a second fixed step comes before Update, it runs the
	/// step itself and Update runs it again.
	/// </summary>
	void FixedUpdate ()
	{
		//HACK: there must be a 2 frame delay for FixedUpdate to work
		if (!_isFixUpdated)
			_isFixUpdated = true;
		else
			PostponedFixedUpdate();
	}

	void Update()
	{
		if (_isFixUpdated)
		{
			PostponedFixedUpdate();

			_isFixUpdated = false;

		}
	}

	void LateUpdate()
	{
		// Nothing is checked during a stall or once buffering has stopped.
		if (SkipUpdate || !_bufferFrameState)
			return;

		//frame duration difference
		if (_rollbackLengthAvg > _opponentFrameAdvantage && _rollbackLengthAvg - _opponentFrameAdvantage > MAX_ROLLBACK_FRAME_ADVANTAGE_DIFF)
		{
			// This runs when local rollbacks average more than three frames beyond the opponent's
			// advantage, e.g. 7.5 against 3. This side then pauses for one and a half fixed steps,
			// e.g. 0.03 s with a 0.02 s step.
			StartCoroutine(UpdateSkipper(1.5f*Time.fixedDeltaTime));
		}
		//packet delay
		else
		{
			// Counts unsynced snapshots from the newest back to the first synced one.
			int unsyncedCount = 0;
			int bufferIndex = 0;
			while (bufferIndex < _frameStateBuffer.Count && !_frameStateBuffer[bufferIndex++].IsSynced) ++unsyncedCount;

			// Only this branch changes the stall counter: each stall adds one and a step without
			// one resets it.
			if (unsyncedCount > MAX_UNSYNCED_FRAME_COUNT)
			{
				_concurrentSkipUpdate++;
				StartCoroutine(UpdateSkipper(1.5f * Time.fixedDeltaTime));
			}
			else
			{
				_concurrentSkipUpdate = 0;
			}
		}

		//stop network match
		if (_concurrentSkipUpdate > MAX_CONCURRENT_SKIP_UPDATE || (Mathf.Abs(_rollbackLengthAvg - _opponentFrameAdvantage) < MAX_ROLLBACK_FRAME_ADVANTAGE_DIFF && _rollbackLengthAvg > MAX_ROLLBACK_LENGTH && _opponentFrameAdvantage > MAX_ROLLBACK_LENGTH))
		{
			// Reached after more than 30 back-to-back stalls, or when both averages exceed 8
			// frames while within 3 of each other. The warning is logged once; StopSync turns
			// buffering off, so later LateUpdate calls return early.
			if(!_stopSyncLogged) {
				_stopSyncLogged = true;
				AppLogger.Warning(
					string.Format("[{0}] Bad rollback performance. Status: CSU:{1} FA:{2} FAAVG:{3} OFA:{4} FC:{5} ",
						GameScene._sessionParams.VsType,
						_concurrentSkipUpdate,
						FrameAdvantage,
						_rollbackLengthAvg,
						_opponentFrameAdvantage,
						CurrentFrameCount
						),
					"RollbackManager");
			}
			StopSync(GameErrorState.BAD_NETWORK);
		}
	}

	private int _lastSkippedFrame = 0;

	IEnumerator UpdateSkipper(float duration)
	{
		// Requests within two frames of the last stall are ignored, though the caller may already
		// have counted them.
		if (CurrentFrameCount - _lastSkippedFrame < 2)
			yield break;

		_lastSkippedFrame = CurrentFrameCount;

		float endTime = duration + Time.realtimeSinceStartup;
		Debug.Log("SKIP DURATION "+duration);

		// Game time stops, so the wait uses real time. SkipUpdate makes PostponedFixedUpdate
		// return before saving or advancing the frame count, and the average restarts from zero.
		Time.timeScale = 0f;
		SkipUpdate = true;
		_rollbackLengthAvg = 0;

		while(Time.realtimeSinceStartup < endTime)
		{
			
			yield return null;
		}

		Debug.Log("SKIP END");
		Time.timeScale = 1f;
		SkipUpdate = false;
	}

	void PostponedFixedUpdate()
	{
		if (SkipUpdate)
		{
			Debug.Log("SKIPPING FRAME");
			return;
		}

		if (_bufferFrameState)
		{
			//save frame states
			SaveFrameState();

			//check available rollback
			if (_rollbackQueue.Count > 0)
			{
				// Global.frameCount 20 with the oldest queued frame at 14 gives an advantage of 6.
				FrameAdvantage = (byte)(Global.frameCount > _rollbackQueue[0].frame ? Global.frameCount - _rollbackQueue[0].frame : 0);
				// With an average of 2 and advantage 6 the average grows to 2.2. With an average
				// of 6 and advantage 2 it shrinks to 4.
				_rollbackLengthAvg = Mathf.Lerp(_rollbackLengthAvg, FrameAdvantage,FrameAdvantage > _rollbackLengthAvg? ROLLBACK_LENGTH_AVG_GROW_RATE: ROLLBACK_LENGTH_AVG_SHRINK_RATE);
				_opponentFrameAdvantage = _rollbackQueue[0].frameAdvantage;

				DoRollback();
			}
		}

		CurrentFrameCount++;
	}

	public static void DebugState(int channel = 0)
	{
	}

	public static void DebugAnimator(bool hadNetworkAction = false)
	{
	}

	void SaveFrameState()
	{
		_frameStateBuffer.Insert(0, CaptureCurrentFrameState());

		// On overflow the oldest snapshot is recycled only if synced. An unsynced one ends the
		// match with PACKET_DELAY and stops the loop.
		while (_frameStateBuffer.Count > FrameStateBufferSize)
		{
			var framePopped = _frameStateBuffer[FrameStateBufferSize -1];

			if (!IsPackageLoss(framePopped))
			{
				//reuse state object
				_frameStatePool.Enqueue(framePopped);
				_frameStateBuffer.RemoveAt(FrameStateBufferSize - 1);
			}
			else
			{
				StopSync(GameErrorState.PACKET_DELAY);
				break;
			}
		}
	}

	bool IsPackageLoss(FrameState state)
	{
		// Training mode, or buffering switched off, never counts as loss.
		if (GameScene.IsTrainingMode || !_bufferFrameState)
			return false;

		//NOTE: this is for quickest solution without having to refactor the code base,
		//this check is vital as actual rollback will be called in later frame regardless of the shorter CD
		if (!state.IsSynced)
		{
			return true;
		}

		return false;
	}
		
	FrameState CaptureCurrentFrameState()
	{
		FrameState frameState = null;

		// Pooled snapshots are reset to the current frame before capture, avoiding an allocation
		// per step.
		if (_frameStatePool.Count > 0)
		{
			frameState = _frameStatePool.Dequeue();
			frameState.ResetState(CurrentFrameCount);
		}
		else
		{
			frameState = new FrameState(CurrentFrameCount);
		}

		frameState.CreateState();
		return frameState;
	}


	public void Rollback(int frameStamp, byte frameAdvantage = 0, ByteStream byteStream = null)
	{
		var info = new RollbackInfoHolder();

		info.frame = frameStamp;
		info.frameAdvantage = frameAdvantage;
		info.byteStream = byteStream;

		//insert rollback queue based on frameStamp order
		int insertIndex = 0;
		// A new entry goes before existing ones with the same frame: inserting 7 into 5,7,7 gives
		// 5, the new 7, then the older two.
		while (insertIndex < _rollbackQueue.Count && _rollbackQueue[insertIndex].frame < frameStamp)
			insertIndex++;

		_rollbackQueue.Insert(insertIndex, info);
	}

	public void Rollback(byte[] data)
	{
		var byteStream = new ByteStream(data);
		int packetFrame = 0;
		byte packetFrameDelay = 0;
		// Frame and advantage are read only to place the message in the queue; the stream is Reset
		// before being queued for the replay to pass to simulation.
		byteStream.Read(ref packetFrame);
		byteStream.Read(ref packetFrameDelay);

		byteStream.Reset();

		Rollback(packetFrame, packetFrameDelay, byteStream);
	}

	public void StopSync(GameErrorState errorState)
	{
		// Buffering stops first, so no further snapshots, replays or lag checks run.
		_bufferFrameState = false;

		InputSourceManager.Instance.SetModeAI();

        //under the following code, it will be switch to title screen
		ApplicationLogic.Instance.EndGameSession();

		AppLogger.Warning(string.Format("[{0}][{1}] Sync Stopped. Reason: {2}",
			GameScene._sessionParams.VsType, Application.internetReachability, errorState.ToString()), "RollbackManager");

		// Without connectivity, or in a friend match, the scene is told of the disconnect;
		// otherwise the enemy is switched to AI.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			SingleInstance<GameScene>.Instance.Disconnected(errorState);
			return;
		}

		if (GameScene._sessionParams.VsType == VsTypes.VsFriend)
		{
			SingleInstance<GameScene>.Instance.Disconnected(errorState);
		}
		else
		{
			GameScene.UseEnemyAI();
		}
	}




	private struct RollbackInfoHolder
	{
		public int frame;
		public byte frameAdvantage;
		public ByteStream byteStream;
	}


}
