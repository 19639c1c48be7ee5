/*
 * Runs the waiting screen between choosing a battle and starting it: it drives a fixed queue of
 * startup tasks (app and network status check, room connection, ping test, data exchange) one
 * after another, each task signalling completion by setting _taskDone. Connection callbacks, the
 * timeout coroutine and incoming SETUP_ROOM messages all write the shared fields
 * _connectionStatus, _taskDone and _isAI, which later tasks read to skip work or fall back to a
 * generated AI rival. InitWithParam must run before StartScene, whose final callback fades out and
 * passes everything gathered to MatchingScene.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

using Beltelio;
using Beltelio.Extension;
using LitJson;
using System;
using System.Linq;

using GooglePlayGames.BasicApi.Multiplayer;

/// <summary>
/// Acts as the connection callback target and the SETUP_ROOM message listener while the room is
/// being set up; it registers as a listener only for non-Single games and removes itself just
/// before switching scenes.
/// </summary>
public class WaitingScene :  SceneRoot,ConnectionHandler , IMessageListener
{
	public static WaitingScene Instance { get { return SingleInstance<WaitingScene>.Instance; } }

	#region 定数
	/// <summary>
	/// Size in bytes of every ping packet; the receiver echoes the whole buffer, so the reply has
	/// the same size.
	/// </summary>
	const int PING_SIZE = 30;
	/// <summary>
	/// PingTest stops after this many requests; _pingHistory has one more slot because stamps start
	/// at 1.
	/// </summary>
	const int MAX_PING_COUNT = 30;
	const int MIN_PING_RESPONSE = 10;
	/// <summary>
	/// Seconds between ping requests, so 30 requests span about 3 seconds.
	/// </summary>
	const float PING_DELAY = 0.1f;
	const int MAX_PING_TOLERANCE = 250;//[ms]
	/// <summary>
	/// Number of frames between resends of READY, DATA or CONFIRM while waiting on the rival.
	/// </summary>
	const int RETRY_RATE = 120;
	#endregion

	#region 定数列挙
	/// <summary>
	/// Sent as the first byte of every SETUP_ROOM message; OnMessageReceived switches on it.
	/// </summary>
	enum MessageCode:byte
	{
		PING_REQUEST = 1,
		PING_RESPONSE,	
		READY,
		DATA,
		CONFIRM
	}	
	#endregion
	
	#region 変数（Unityエディタで設定可能： Instance）
	//マッチング時のアクション
	public bool DebugEnable = true;
	
	//プログレスバー
	public UIProgressbarEx SetupProgressbar;	
	public EaseType ProgressFakeType = EaseType.EaseOutExpo;
	#endregion

	#region 変数
	//テックスアニメーション
	TutorialAnim TutorialAnim;
	MatchingAnim MatchingAnim;

	ShieldManager ShieldManager;
	
	ApplicationLogic AppLogic;
	/// <summary>
	/// Run in order by IEDoTask; each entry must eventually set _taskDone or the queue waits
	/// forever.
	/// </summary>
	System.Collections.Generic.List<System.Action> InQueueTasks;
	
	/// <summary>
	/// Moves CONNECTING, then PING_TEST, then DATA_SYNC, then COMPLETED; TIMEOUT can be set from
	/// several places and makes later tasks finish at once.
	/// </summary>
	ConnectionStatus _connectionStatus = ConnectionStatus.CONNECTING;
	CharaData _selfCharaData;
	CharaData _rivalCharaData;
	NewGameTypes _newGameType;
	Invitation _invitation;
	string _selfNickName;
	int _selfWin;
	int _selfHighScore;
	string _rivalNickName;
	int _rivalWin;
	int _rivalHighScore;
	/// <summary>
	/// _rand1 and _rand2 are exchanged with the rival to elect the master and derive a shared seed.
	/// </summary>
	int _rand1;
	int _rand2;
	bool _isMaster;
	int _AILevel;
	bool _isAI;
	bool _isBadNetwork;
	int _seed;

	/// <summary>
	/// Polled every frame by IEDoTask; set by task code, callbacks and timeout paths.
	/// </summary>
	bool _taskDone;
	
	int _debugTaskCounter;

	/// <summary>
	/// Only QuickMatch enables timeouts; other game types wait indefinitely for the connection.
	/// </summary>
	bool TimeOutEnable = true;	
	string _connectStatus = "....";
	float _roomSetupStartTime;
	/// <summary>
	/// Holds the latest remaining time of each countdown in TimeoutTimer; -1 until that countdown
	/// starts.
	/// </summary>
	float _connectTimeLeft = -1;
	float _dataSyncTimeLeft = -1;
	public float FakeProgressSpeed = 6;
	public float MaxFakeProgress = 80;
	/// <summary>
	/// Reported progress, 0 to 100; RoomSetupProgress weights it by 0.2.
	/// </summary>
	float _connectProgress;
	
	//Ping
	int _pingStamp;
	int _receiveCount;
	/// <summary>
	/// Set to the lowest and highest stamp that got a reply; stay at these extremes if no reply
	/// arrives, so the stats loop in PingTest then does not run.
	/// </summary>
	int _earliestPingStamp = int.MaxValue;
	int _latestPingStamp = int.MinValue;
	byte[] _pingData;
	ByteStream _dataStream = new ByteStream();
	ByteStream _pingDataStream;
	/// <summary>
	/// Half round-trip time in seconds per stamp; -1 means no reply for that stamp.
	/// </summary>
	float[] _pingHistory;
	
	//ＡＩデータ
	int[] ids = {0,9,15,2,8};
		
	/// <summary>
	/// Send and receive flags for the three handshake phases; IESyncData leaves each phase only
	/// when both sides of it are true.
	/// </summary>
	bool _readySent;
	bool _requestSent;
	bool _confirmSent;
	bool _rivalReady;
	bool _rivalConfirm;
	bool _rivalData;
	/// <summary>
	/// Frame counter for resends; receiving any handshake message sets it to 0 so the next phase
	/// sends on the very next frame.
	/// </summary>
	int _RetryCount;
	
	#endregion
	
	#region Unityコールバック
	//まだゲータ受信が完了していないため，時間を稼いでいる
	public void OnInitConnect ()
	{
		// Resets the state that TimeoutTimer and RoomSetupProgress read, before the timer
		// coroutine starts.
		_connectionStatus = ConnectionStatus.CONNECTING;
		_connectProgress = 0f;
		_roomSetupStartTime = Time.time;
		_connectStatus = "Start Connect";
		//タイマーをオンにする
		StartCoroutine(TimeoutTimer());
	}
	
	//処理進行を通知する
	public  void SetupProcess (float progress)
	{
		_connectProgress = progress;
	}
	
	
	public void OnConnected ()
	{
		_connectStatus = "Finish Settup";
		// Completes the DoNetworkConnect task, which does not set _taskDone itself.
		_taskDone = true;
		DebugLog("DoNetworkConnect End");
	}
	
	//切断された ＆　つながらなかった
	public void OnConnectAbord ()
	{	
		//暫定的　PvP時の切断への処理
		AppLogger.Warning(string.Format("[{0}] Connection aborted! ", _newGameType), "WaitingScene");			
		// A QuickMatch that has not yet switched to AI keeps going against an AI; marking TIMEOUT
		// makes DoPingTest and DoSyncData finish immediately. A QuickMatch already on AI does
		// nothing here.
		if(!_isAI && _newGameType == NewGameTypes.QuickMatch)
		{
			PrepareAI();
			_taskDone = true;
			_connectionStatus = ConnectionStatus.TIMEOUT;
		}
		else if(_newGameType != NewGameTypes.QuickMatch)
		{
			// Invite, inbox and Single games stop all coroutines, including the task queue, and go
			// back to the lobby once the error popup is closed.
			this.StopAllCoroutines();	
			Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
				var sc = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
				sc.OnClosedFunc = ()=>{
					//グーグルからの切断
					ApplicationLogic.Instance.EndGameSession();
					var enterParam = new EnterLobiParams();
					enterParam.EnterType = EnterLobiTypes.WaitingRomm;
					Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(enterParam,true);	
				};
			},ErrorCode.NetworkDisconnected);
		
		}
				
	}
	
	//切断された　つながりもした
	public void OnLeftRoom()
	{
		// Same handling as OnConnectAbord, without the warning log.
		if(!_isAI && _newGameType == NewGameTypes.QuickMatch)
		{
			PrepareAI();
			_taskDone = true;
			_connectionStatus = ConnectionStatus.TIMEOUT;
		}
		else if(_newGameType != NewGameTypes.QuickMatch)
		{
			this.StopAllCoroutines();	
			Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
				var sc = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
				sc.OnClosedFunc = ()=>{
					//グーグルからの切断
					ApplicationLogic.Instance.EndGameSession();
					var enterParam = new EnterLobiParams();
					enterParam.EnterType = EnterLobiTypes.WaitingRomm;
					Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(enterParam,true);	
				};
			},ErrorCode.NetworkDisconnected);
		}
	}
	
	public void Connected()
	{
		_connectStatus = "Finish Settup";
	}

	#endregion
	
	
	#region 外部実装メソッド(InitWithParam,StartScene)
	public override void InitWithParam (object sceneParam)
	{
		base.InitWithParam (sceneParam);
		// sceneParam is expected to be a NewGameParams; the fields copied here are read by
		// StartScene and the message senders.
		var param = sceneParam as NewGameParams;
		
		_selfCharaData = param.CharaData;
		
		_newGameType = param.NewGameType;
		_invitation = param.Invitation;
		_selfNickName = param.NickName;	
		
		_selfWin = param.Win;
		_selfHighScore = param.HighScore;
		
		SetupProgressbar.Value = 0.05f;
	}
	
	/// <summary>
	/// Builds one tab-separated line of 19 character fields for the matching log.
	/// </summary>
	string DumpCharInfo(CharaData data)
	{
		return (string.Format("{0}\t {1}\t {2}\t {3}\t {4}\t {5}\t {6}\t {7}\t {8}\t {9}\t {10}\t {11}\t {12}\t {13}\t {14}\t {15}\t {16}\t {17}\t {18}\t",
			data.CharaType,
			data.AttackType,
			data.Attack,data.Attack_1,data.Attack_2,data.Attack_3,
			data.Defense,data.Defense_1,data.Defense_2,data.Defense_3,
			data.Point,data.Point_1,data.Point_2,data.Point_3,
			data.Speed,data.Speed_1,data.Speed_2,data.Speed_3,
			data.TexId));
	}

	public override void StartScene ()
	{
		base.StartScene();
		
		//そんなに重複しないだろう
		_rand1 = UnityEngine.Random.Range(int.MinValue,int.MaxValue);
		_rand2 = UnityEngine.Random.Range(int.MinValue,int.MaxValue);				
		// Kept only for AI games; DataReceived replaces it with a value both peers compute the
		// same way.
		_seed = UnityEngine.Random.Range(int.MinValue,int.MaxValue);		
		
		_isAI = false;

		
		//初期化
		//接続ステータスチェック
		//ゲームデータ取得
		//接続
		//pingtest
		//　失敗した場合は　prepaer failed
		//データ交換
		//　失敗した場合は　prepaer failed
				
		//タスクのキューを作る
		InQueueTasks = new System.Collections.Generic.List<Action>();
		//AppStatusCheck
		InQueueTasks.Add(DoAppStatusCheck);
		//ネットワークチェック＋接続
		InQueueTasks.Add(DoNetworkConnect);
		//ＰＩＮＧテスト
		InQueueTasks.Add(DoPingTest);
		//データ交換
		InQueueTasks.Add(DoSyncData);
		
		

		ShieldManager = Singleton<ShieldManager>.Instance;
		AppLogic    = ApplicationLogic.Instance;  		
		MatchingAnim = SingleInstance<MatchingAnim>.Instance;
		TutorialAnim = SingleInstance<TutorialAnim>.Instance;
		// Runs after all four tasks, whether against a real rival or an AI, and hands every
		// collected value to MatchingScene through a MatchingParams.
		StartCoroutine(IEDoTask(()=>{
			//マッチング完了	
			AppLogger.Info(string.Format("[{0}] Matching success: {1} [Self {2}] -- [Rival {3}]", 
				_newGameType, _isAI, DumpCharInfo(_selfCharaData), DumpCharInfo(_rivalCharaData)), "WaitingScene");						
			//プログレスを伸ばす
			_connectProgress = 100f;
			DebugLog("DoTask Finished");
			DebugLog("Game Params: Self Chara: {0} - Rival Chara: {1}",_selfCharaData,_rivalCharaData);

			
			//終了進行
			//テクスチャフレードアウト、シーン切替
			TutorialAnim.FadeOut(()=>{
				var session = AppLogic.RtmpSession;
				var param = new MatchingParams();
				param.GameType = _newGameType;
				param.SelfChara = _selfCharaData;
				param.RivalChara = _rivalCharaData;
				param.SelfInfo = session.Self;
				param.RivalInfo = session.Rival;	
				param.SelfNickName = _selfNickName;
				param.RivalNickName = _rivalNickName;					
				param.SelfWin = _selfWin;
				param.RivalWin = _rivalWin;		
				param.SelfHighScore = _selfHighScore;
				param.RivalHighScore = _rivalHighScore;	
				param.IsMaster = _isMaster;
				
				param.IsAI = _isAI;
				param.AILevel = _AILevel;
							
				param.Seed = _seed;		
					
					// Unregistering before the scene change stops later SETUP_ROOM messages from
					// reaching this scene.
					AppLogic.RtmpSession.RemoveListener(this);
					Singleton<SceneManager>.Instance.ChangeScene<MatchingScene>(param, true);
			
			});	
			

		}));

		// _selfCharaData comes from InitWithParam, so that call must come first.
		TutorialAnim.SetBackground(_selfCharaData.BackGroundId);
		//マッチング演出開始	
		TutorialAnim.FadeIn(null);		
		
	}

	/// <summary>
	/// Runs each task in list order, then waits one frame at a time until _taskDone is true; tasks
	/// may finish synchronously or from later callbacks and coroutines.
	/// </summary>
	IEnumerator IEDoTask(Action onComplete)
	{
		foreach(var startupTask in InQueueTasks)
		{
			_taskDone = false;
			_debugTaskCounter ++;
			startupTask();
			while(!_taskDone)
			{
				yield return	null;
			}
		}
		onComplete();
	}
	
	/// <summary>
	/// Finishes the task only when the network is up, the status request succeeded, the version is
	/// valid and no maintenance is on; every failure shows a popup and leaves _taskDone false, so
	/// the queue stops until the scene changes.
	/// </summary>
	void DoAppStatusCheck()
	{
		ApplicationLogic.Instance.IsNetworkAvailable((available)=>{
			if(!available)
			{
				NetworkNotAvaiableHandler(()=>{
					Back();
				});					
				return;
			}
			Singleton<ApplicationVersion>.Instance.CheckAppStatus((isSuccess,isValid,isMaintenance)=>{
				if(isSuccess && isValid && !isMaintenance)
				{
					_taskDone = true;
				}
				else
				{
					if(!isSuccess)
					{
						NetworkConnectErrorHandler(()=>{
							Back();
						});				
					}
					else if(!isValid)
					{
						VersionInvalidHander(()=>{
							AppLogic.VersionInvalidHander();
						});
					}
					else 
					{
						MaintenanceHander(()=>{
							Back();		
						});							
					}
				}
			});//End	
		});
	}
	
	//◆ネットワーク接続できない
	void NetworkConnectErrorHandler(Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield();	
			var errosScene = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();	
			errosScene.OnClosedFunc = ()=>{
				callback();
			};			
		},ErrorCode.NetworkNotAvaiable);	
	}

	void NetworkNotAvaiableHandler(Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield();	
			var errosScene = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();	
			errosScene.OnClosedFunc = ()=>{
				callback();
			};			
		},ErrorCode.NetworkNotAvaiable);	
	}	
	//◆アプリバージョン無効
	void VersionInvalidHander(Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<DownLoadWindow>(()=>{
			ShieldManager.HideClearShield();
			//ダウンローね
			var scene = Singleton<SceneManager>.Instance.GetActiveScene<DownLoadWindow>();		
			scene.OnClosedFunc = ()=>{
				callback();
			};
		});	
	}
	//◆メンテナンス
	void MaintenanceHander(Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield();	
			var errosScene = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();	
			errosScene.OnClosedFunc = ()=>{
				callback();
			};			
		},ErrorCode.AppInMaintenance);	
	}	
	//Gooleのマッチングを行う
	void DoNetworkConnect()
	{
		_connectionStatus 	= ConnectionStatus.CONNECTING;
		DebugLog("DoNetworkConnect Start");
		DebugLog("Create new game with type: {0}",_newGameType);
		
		switch(_newGameType)
		{
			case NewGameTypes.QuickMatch:				
				TimeOutEnable = true;
				
				ApplicationLogic.Instance.NewGameByQuickMatch();
				break;
			case NewGameTypes.Invite:	
				TimeOutEnable = false;
							
				ApplicationLogic.Instance.NewGameByInviteFriend();
				
				break;
			case NewGameTypes.AcceptInv:
				TimeOutEnable = false;
				
				var invId = _invitation.InvitationId;
				ApplicationLogic.Instance.NewGameFromInvitationId(invId);
				
				break;	
			case NewGameTypes.FromInbox:
			
				TimeOutEnable = false;
				ApplicationLogic.Instance.NewGameByAcceptFromInbox();
				break;
			case NewGameTypes.Single:
				TimeOutEnable = false;
				ApplicationLogic.Instance.NewGameByTraining();
				break;	
			default:
				
				break;
		}
		
		
		if(_newGameType != NewGameTypes.Single)
		{
			AppLogic.RtmpSession.RegisterListener(this);
		}
		
		// Every type except Single is reported as PVP.
		var vsType = (_newGameType != NewGameTypes.Single)?VsTypes.PVP:VsTypes.VSCPU;
		GoogleAnalytics.SendEvent("Battle", "BattleMode", vsType.ToString(), 0);	
		GoogleAnalytics.SendEvent("Battle", "UseCharacter", string.Format("{0}_{1}",_selfCharaData.Mode,_selfCharaData.TexId), 0);
	}

	#endregion		
	
	
	#region 経時プログレス更新
	// Periodically check for connect timeout
	IEnumerator TimeoutTimer()
	{
		float timeLeft;
		timeLeft = _connectTimeLeft = Singleton<ApplicationVersion>.Instance.MatchingTimeOut;
		AppLogger.Info(string.Format("[{0}] Connection timeout timer started: {1}s", _newGameType, timeLeft), "WaitingScene");			
		//05-コネクション確認
		while (_connectionStatus == ConnectionStatus.CONNECTING)
		{	
			
			// On timeout TimeOutHandler runs OnConnectAbord, and the data-sync countdown is
			// skipped.
			if (TimeOutEnable && timeLeft < 0.0f)
			{
				SetupProgressbar.Value = 1f;
				TimeOutHandler();
				//タイムアウトの時は　データ取得のタイマーは作動させないため，ブレイクを返す
				AppLogger.Info("CONNECTING TIME OUT REACHED", "WaitingScene");	
				


				yield break;
			}			
			timeLeft -= Time.deltaTime;
			_connectTimeLeft = timeLeft;
	
			//経時プログレス
			SetupProgressbar.Value = RoomSetupProgress * 0.01f;
			yield return 1;		
		}
		
		//データパースの時間制限
		var dataSyncTimeLeft = 10f;
		_dataSyncTimeLeft = dataSyncTimeLeft;
		AppLogger.Info(string.Format("[{0}] Data syncing timeout timer started: {1}s", _newGameType, dataSyncTimeLeft), "WaitingScene");			
		// Ends once IESyncData marks COMPLETED or any path marks TIMEOUT.
		while (_connectionStatus != ConnectionStatus.COMPLETED && _connectionStatus != ConnectionStatus.TIMEOUT)
		{
			if (TimeOutEnable && dataSyncTimeLeft < 0.0f)
			{
				_connectionStatus = ConnectionStatus.TIMEOUT;
				TimeOutHandler();
				AppLogger.Info("DATA SYNC TIME OUT REACHED", "WaitingScene");			
				yield break;
			}
			dataSyncTimeLeft -= Time.deltaTime;
			_dataSyncTimeLeft = dataSyncTimeLeft;
			yield return 1;	
			
		}
		
	}

	/// <summary>
	/// Eases from 0 toward MaxFakeProgress over FakeProgressSpeed seconds, started 0.05 of that
	/// span ahead (0.3 s with the default 6), and adds 20% of _connectProgress. With defaults, real
	/// progress 50 and fake capped at 80 give 90, which TimeoutTimer shows as 0.9.
	/// </summary>
	public float RoomSetupProgress
	{
		get 
		{
			// fake progress
			var currentFakeProgress = 	EasingFunction.Ease(ProgressFakeType, 
														Time.time - _roomSetupStartTime + FakeProgressSpeed*0.05f,		//時間
														0,//startValue
														MaxFakeProgress,//_endValue 
														FakeProgressSpeed,//time Range
														0,//overShoot
														0	);//Amplitude

			if(currentFakeProgress > MaxFakeProgress)
			{
				currentFakeProgress = MaxFakeProgress;
			}	
			var total =  _connectProgress*0.2f + currentFakeProgress;		
			return total;
		}
	}

	#endregion

	#region Pingテスト（isMasterの決定）
	//pingdataを送信する
	void DoPingTest()
	{
		// A timeout during connection skips the ping test; the AI was already prepared.
		if(_connectionStatus == ConnectionStatus.TIMEOUT)
		{
			_taskDone = true;
			return;
		}
		
		_connectionStatus = ConnectionStatus.PING_TEST;
		
		_pingData = new byte[PING_SIZE];		
		_pingDataStream = new ByteStream(_pingData);
		// Indexed by stamp; every slot starts at -1 so a missing reply counts as loss.
		_pingHistory = new float[MAX_PING_COUNT + 1];
		
		
		for(int i = 0; i < _pingHistory.Length; i++)
		{
			_pingHistory[i] = -1f;
		}
	
		//ping
		StartCoroutine(PingTest());	
	}

	/// <summary>
	/// Sends a request every PING_DELAY until 30 are sent or 10 replies arrive, then marks the
	/// network bad and switches to AI if fewer than 6 replies came, the mean one-way delay exceeds
	/// 250 ms, or loss exceeds 25%.
	/// </summary>
	IEnumerator PingTest ()
	{
		if(_isAI)//この処理はパスする
		{
			_taskDone = true;
			yield break;
		}
		//ping返してもらう
		float pingTotal = 0;
		float maxPing = float.MinValue;
		float minPing = float.MaxValue;
		
		int pingCount = 0;
		int pingLoss = 0;
		

		while(_connectionStatus == ConnectionStatus.PING_TEST
				&& (_pingStamp < MAX_PING_COUNT && _receiveCount < MIN_PING_RESPONSE))
		{			
			SendPingRequest();
			yield return new WaitForSeconds(PING_DELAY);
		}
		
		//プロトコル　妥協しました
		if(_connectionStatus != ConnectionStatus.PING_TEST)
		{				
			PrepareAI();
			_taskDone = true;
			yield break;
		}
		
		//pingStampは最初に受信したものからあつめる
		for(int i = _earliestPingStamp ; i <= _latestPingStamp; i ++)
		{
			if(_pingHistory[i] >= 0)
			{
			 	var value = _pingHistory[i];
				++pingCount;
				pingTotal += value;
				
				if(value > maxPing)
				{
					maxPing = value;
				}
				
				if(value < minPing)
				{
					minPing = value;
				}
			}
			else
			{
				++pingLoss;
			}					
		}//End	loss
		
		
		//受信回数にフィルター（暫定値）
		if(_receiveCount > 5 && pingCount > 0)
		{
			var pingAverage = pingTotal / pingCount;

			//ミリディレイ 0.25秒 &&　ロス率25%	
			if((int) (pingAverage * 1000) > MAX_PING_TOLERANCE || 
				(float) pingLoss / (float) (pingCount + pingLoss) > 0.25f)
			{
				_isBadNetwork = true;
			}
			
			AppLogger.Info(string.Format("[{7}] Ping statistic:" +
				" AVG={0} MIN={1} MAX={2} REC={3} ({4}) LOS={5} INIT={6}",(int)(pingAverage*1000),(int)(minPing*1000),(int)(maxPing*1000),_receiveCount,pingCount,pingLoss,_earliestPingStamp,_isBadNetwork?"NG":"OK"), "PingTest");			
			
		}				
		else  	//反応がなかったら
		{
			_isBadNetwork = true;
		}
		
		
		if(_isBadNetwork)
		{
		 	PrepareAI();	
		}
		
		_taskDone = true;	
		
	}
	
	/// <summary>
	/// Each request carries the code, the local send time and an increasing stamp starting at 1,
	/// written into the fixed _pingData buffer.
	/// </summary>
	void SendPingRequest()
	{
		var code = (byte)MessageCode.PING_REQUEST; 
		var requestTime = Time.realtimeSinceStartup;
		_pingStamp ++;
		
		//無駄だけど
		_pingDataStream.ChangeMode(ByteStream.Mode.WRITE);
		_pingDataStream.Write(ref code);
		_pingDataStream.Write(ref requestTime);
		_pingDataStream.Write(ref _pingStamp);
		
		AppLogger.Info(string.Format("PING #{0}",_pingStamp), "PingTest");		
		
		AppLogic.RtmpSession.SendMessage(this,false,_pingData);
		
	}
	
	/// <summary>
	/// Rewrites the message code to PING_RESPONSE and sends back the whole received buffer, so the
	/// requester gets its own send time and stamp unchanged.
	/// </summary>
	void ReceivePingRequest(ByteStream stream)
	{
		var code = (byte)MessageCode.PING_RESPONSE;	
		stream.ChangeMode(ByteStream.Mode.WRITE);
		stream.Write(ref code);
		
		
		var pongData = stream.GetRawByte();//全部送り返すサイズを変えない
		
		DebugLog("Receive ping {0}",pongData.Length);
		AppLogic.RtmpSession.SendMessage(this,false,pongData);
	}

	//ping値を記録
	void ReceivePingResponse(ByteStream stream)
	{
		//parse
		float requestTime = 0; 
		int stamp = 0;
		
		stream.Read(ref requestTime);
		stream.Read(ref stamp);
		
		// Stamps outside the history, or replies arriving before the ping test allocated it, are
		// ignored.
		if(_pingHistory == null || stamp < 0 || stamp >= _pingHistory.Length)
		{
			return;
		}
		
		if(stamp < _earliestPingStamp)
		{
			_earliestPingStamp = stamp;			
		}
		
		if(stamp > _latestPingStamp)
		{
			_latestPingStamp = stamp;
		}
		
		
		var currentTime = Time.realtimeSinceStartup;
		var dt = (currentTime - requestTime) / 2f;
		
		
		_pingHistory[stamp] = dt;
		_receiveCount++;
		
		AppLogger.Info(string.Format("PONG #{0} : {1} ms",stamp,(int)(dt*1000)), "PingTest");
	}

	#endregion
	
	#region　ＡＩ生成（ステージ切り替え）	
	/// <summary>
	/// Ends the session and builds a local rival from Datas/AI.json, whose fields are stored as
	/// strings. Example: with MinUserWin 20, 10, 0 and _selfWin 12, the first match is index 1,
	/// stepped back to 0; with no match index 0 is used.
	/// </summary>
	void PrepareAI()
	{
		//ゲームセッションを切断する
		ApplicationLogic.Instance.EndGameSession();
		
		var aiMasterText = Resources.Load("Datas/AI.json") as TextAsset;
		var aiData = JsonMapper.ToObject(aiMasterText.text);

		//見つける	常にノーマルＡＩにしたいため
		int defaultLevelIndex = 0;
		for(int i = 0; i < aiData.Count; i++)
		{
			var conv = Convert.ToInt32((string) aiData[i]["MinUserWin"]);
			if(conv < _selfWin)
			{
				defaultLevelIndex = i;	
				break;
			}
		}
		
		//そのうち外
		if(defaultLevelIndex > 0)
		{
			defaultLevelIndex --;
		}

		//適合したAIレベルを指定
		var minWin = Convert.ToInt32((string)aiData[defaultLevelIndex]["MinWin"]);
		var maxWin = Convert.ToInt32((string)aiData[defaultLevelIndex]["MaxWin"]);
		var minScore = Convert.ToInt32((string)aiData[defaultLevelIndex]["MinScore"]);
		var maxScore = Convert.ToInt32((string)aiData[defaultLevelIndex]["MaxScore"]);
		var charaIDs = ((string)aiData[defaultLevelIndex]["CharaID"]).Split( new []{','});
		var texIDs = ((string)aiData[defaultLevelIndex]["TextureID"]).Split(new []{','});
		
		int charaId = Convert.ToInt32(charaIDs[UnityEngine.Random.Range(0,charaIDs.Length)]);
		int texId = Convert.ToInt32(texIDs[UnityEngine.Random.Range(0, texIDs.Length)]);
		_AILevel = Convert.ToInt32((string)aiData[defaultLevelIndex]["Lv"]);
		// Int Random.Range excludes maxWin and maxScore.
		_rivalWin	= UnityEngine.Random.Range(minWin,maxWin);
		_rivalHighScore = UnityEngine.Random.Range(minScore,maxScore);

		_rivalCharaData = Singleton<CharaMasterData>.Instance.DataList.Find((c) =>{
			return c.Id == charaId;		//idなんだけど・・・
		});
		// Copied so that changing TexId leaves the master data untouched.
		_rivalCharaData = new CharaData(_rivalCharaData);
		_rivalCharaData.TexId = texId;
		
		_rivalNickName = LoadNames();
		
		
		//終了
		_isAI = true;
		Resources.UnloadAsset(aiMasterText);
	}

	/// <summary>
	/// Picks a random entry and uses its FirstName or LastName with equal chance; names under 8
	/// characters get a 1% chance of a number from 1 to 99 appended.
	/// </summary>
	string LoadNames()
	{
		var text = Resources.Load("Datas/RandomName.json") as TextAsset;
		var nameData = JsonMapper.ToObject(text.text);
		
		var idxValue = UnityEngine.Random.value;
		var randIdx = UnityEngine.Random.Range(0,nameData.Count);
		var nickName = Convert.ToString(nameData[randIdx][idxValue > 0.5 ?"FirstName" : "LastName"]);
		nickName = nickName.Trim();
		
		if(nickName.Length < 8 && UnityEngine.Random.value < 0.01f )
		{
			nickName += UnityEngine.Random.Range(1,100).ToString();
		}
				
		Resources.UnloadAsset(text);
		nameData = null;
		text = null;
		return nickName;
	}
	#endregion
	
	#region 通信（パケット受信処理＆送信メソッド）
	
	/// <summary>
	/// Only messages on this channel are delivered to OnMessageReceived.
	/// </summary>
	public NetworkMessageChannel Channel {
		get {
			return NetworkMessageChannel.SETUP_ROOM;
		}
	}

	/// <summary>
	/// Reads the first byte as the MessageCode and passes the rest of the stream on; codes outside
	/// the enum are ignored.
	/// </summary>
	public void OnMessageReceived (byte[] data)
	{
		var reader = new ByteStream(data);
		byte code = 0;
		reader.Read(ref code);
		var message = (MessageCode) code;
		
		switch(message)
		{
		case MessageCode.PING_REQUEST:
			ReceivePingRequest(reader);
			break;
		case MessageCode.PING_RESPONSE:
			ReceivePingResponse(reader);
			break;
		
		case MessageCode.READY:
			ReadyReceived(reader);
			break;
		case MessageCode.DATA:
			DataReceived(reader);
			break;
		case MessageCode.CONFIRM:
			ConfirmReceived(reader);
			break;
		}

	}

	public void OnMessageLost ()
	{
	}
	
	/// <summary>
	/// All three senders reuse _dataStream, so each call overwrites the bytes of the previous
	/// message.
	/// </summary>
	void SendReady()
	{
		DebugLog("Send Ready");
		_readySent = true;
		var buf = _dataStream;
		
		buf.Reset();
		//code
		byte messageCode = (byte)MessageCode.READY;
		buf.Write(ref messageCode);
		
		AppLogic.RtmpSession.SendMessage(this, true,buf.Flush());		
		
	}
	/// <summary>
	/// Field order must match the reads in DataReceived; the nickname uses Encoding.Default on both
	/// peers.
	/// </summary>
	void SendRequest()
	{
		DebugLog("Send Data");
		_requestSent = true;
		
		var buf = _dataStream;
		
		buf.Reset();
		int charId = _selfCharaData.Id;
		int texId = _selfCharaData.TexId;
		byte[] nickName = System.Text.Encoding.Default.GetBytes(_selfNickName);
		
		//code
		byte messageCode = (byte)MessageCode.DATA;
				
		buf.Write(ref messageCode);
		buf.Write(ref charId);
		buf.Write(ref texId);
		buf.Write(ref nickName);

		
		buf.Write(ref _selfWin);
		buf.Write(ref _selfHighScore);
		
		buf.Write(ref _rand1);
		buf.Write(ref _rand2);
		
		AppLogic.RtmpSession.SendMessage(this, true, buf.Flush());
		
	}

	void SendConfirm()	
	{
		DebugLog("Send Confirm");

		_confirmSent = true;
		
		var buf = _dataStream;
		buf.Reset();
		//code
		byte messageCode = (byte)MessageCode.CONFIRM;
		buf.Write(ref messageCode);
		
		buf.Write(ref _isBadNetwork);
		AppLogic.RtmpSession.SendMessage(this, true, buf.Flush());
	}
	
	void ReadyReceived(ByteStream stream)
	{
		DebugLog("Received Ready");
		//だれでもいいやー
		_rivalReady = true;
		_RetryCount = 0;		
	}
	/// <summary>
	/// Each peer compares its own pair with the rival's: higher _rand1 wins, _rand2 breaks a tie,
	/// so exactly one side becomes master; if both pairs are equal _isMaster keeps its current
	/// value.
	/// </summary>
	void DataReceived(ByteStream stream)
	{		
		DebugLog("Received Data");

		_rivalData = true;
		_RetryCount = 0;
		
		//キャラ受け取り
		int charId = 0;
		int texId = 0;
		byte[] nickName = null;
		
		int rand1 = 0;
		int rand2 = 0;
		
		stream.Read(ref charId);
		stream.Read(ref texId);
		stream.Read(ref nickName);
		
		stream.Read(ref _rivalWin);
		stream.Read(ref _rivalHighScore);
		
		stream.Read(ref rand1);
		stream.Read(ref rand2);
		
		if(_rand1 < rand1)
		{
			_isMaster = false;
		}
		else if(_rand1 > rand1)
		{
			_isMaster = true;
		}
		else if(_rand2 < rand2)
		{
			_isMaster = false;
		}
		else if(_rand2 > rand2)
		{
			_isMaster = true;	
		}
		
		// Taking the largest of all four numbers gives both peers the same seed.
		_seed = Mathf.Max(Mathf.Max(rand1,rand2),Mathf.Max(_rand1,_rand2));	
		
		//ブレられて変なことしないように
		_rivalCharaData = Singleton<CharaMasterData>.Instance.Find(charId);
		_rivalCharaData = new CharaData(_rivalCharaData);
		_rivalCharaData.TexId = texId;

			_rivalNickName = System.Text.Encoding.Default.GetString(nickName);
	}
	void ConfirmReceived(ByteStream stream)
	{
		DebugLog("Received Confirm");
		var badNetwork = false;
		stream.Read(ref badNetwork);
		// Either side reporting a bad network makes this side fall back to AI too.
		_isBadNetwork = badNetwork || _isBadNetwork;		
		_rivalConfirm = true;
		_RetryCount = 0;
	}
	#endregion
	
	#region ゲームデータを交換する


	void DoSyncData()
	{
		if(_connectionStatus == ConnectionStatus.TIMEOUT)
		{
			_taskDone = true;
			return;
		}
		_connectionStatus 	= ConnectionStatus.DATA_SYNC;
		
		DebugLog("DoSyncData Start");
		StartCoroutine(IESyncData());
	}
	
	//適合するゲーム情報のパケットを取得する
	IEnumerator IESyncData()
	{
		if(_isAI)
		{
			_taskDone = true;
			// Against an AI the master role is a coin flip.
			_isMaster = UnityEngine.Random.value >= 0.5f;
			yield break;
		}
		
		//両者とも通信が完了して，その上で受信ができている
		while(_connectionStatus == ConnectionStatus.DATA_SYNC
			&& (!_rivalReady || !_readySent))	
		{
			if(_RetryCount % RETRY_RATE == 0)
			{
				SendReady();
			}
			_RetryCount += 1;
			yield return 1;
		}
		
		while(_connectionStatus == ConnectionStatus.DATA_SYNC
			&& (!_rivalData || !_requestSent))	
		{
			if(_RetryCount % RETRY_RATE == 0)
			{
				SendRequest();
			}
			_RetryCount += 1;
			yield return 1;
		}
		
		while(_connectionStatus == ConnectionStatus.DATA_SYNC
			&& (!_rivalConfirm || !_confirmSent))	
		{
			if(_RetryCount % RETRY_RATE == 0)
			{
				SendConfirm();
			}
			_RetryCount += 1;
			yield return 1;
		}
		

		
		//プログレスを伸ばす
		_connectProgress = 100f;
		
		yield return 1;

		//接続が切断または時間切れになると、IAにする
		_isAI = _isBadNetwork || _connectionStatus == ConnectionStatus.TIMEOUT;
		if(_isAI)
		{
			PrepareAI();
		}
		
		// COMPLETED is set only from DATA_SYNC, so a TIMEOUT stays visible and ends TimeoutTimer
		// either way.
		if(_connectionStatus 	== ConnectionStatus.DATA_SYNC)
		{
			_connectionStatus 	= ConnectionStatus.COMPLETED;
		}
		//AI生成が終了したらのせる
		_taskDone 			= true;
		
		DebugLog("DoSyncData End");
	}
	
	
	void TimeOutHandler()
	{
		//どこからきても切断されたかどうか
		OnConnectAbord();
	}

	#endregion
	
	/// <summary>
	/// The Escape key, also the Android back button, leaves the waiting screen at any point.
	/// </summary>
	void LateUpdate()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}

	/// <summary>
	/// Ends the game session before returning to the lobby in its waiting-room mode.
	/// </summary>
	public void Back()
	{
		ApplicationLogic.Instance.EndGameSession();
		var enterParam = new EnterLobiParams();
		enterParam.EnterType = EnterLobiTypes.WaitingRomm;
		
		
		Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(enterParam,true);
	}
	
	//Debug
	void DebugLog(string format,params object[] args)
	{
		if(DebugEnable)
		{
			// The format arguments go after the tag, so placeholders in format still match args.
			Debug.Log(string.Format("[WaitingScene]"+format,args));
		}
	}
}
