/*
 * Runs startup as a queue of asynchronous steps: network check, sign-in, version and maintenance
 * check, cloud data, nickname setup and game data, then fades out to the lobby. A coroutine starts
 * each step and polls the shared _taskDone flag every frame before starting the next, so every
 * step must set that flag to let the sequence continue. A failed step opens a popup instead and
 * never sets the flag; the popup's close callback hands control to ApplicationLogic. Shield
 * overlays cover the screen while steps run, and the login button path completes the sign-in step
 * by hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Beltelio;

public class TopScene : SceneRoot
{
	public StartupAnim StartupAnim;
	public GameObject LoginButton;
	public GameObject NowLoading;
	
	public bool DebugEnable = true;
	
	bool _shouldAutoAuth = true;
	
	ShieldManager ShieldManager;
	
	public override void InitWithParam (object sceneParam)
	{
		base.InitWithParam (sceneParam);

		if(sceneParam != null)
		{
			// A null parameter keeps automatic sign-in on; a value that is not a bool throws on
			// the cast.
			_shouldAutoAuth = (bool)sceneParam;
		}
	}
	
	public override void StartScene()
	{
		base.StartScene ();		
		
		// Steps run strictly in this order, one at a time.
		this.InQueueTasks = new List<System.Action>();
		this.InQueueTasks.Add(DoSettingEnv);	
		this.InQueueTasks.Add(DoAuthenticate);
		this.InQueueTasks.Add(DoCheckAppStatus);
		this.InQueueTasks.Add(DoLoadCloundData);
		this.InQueueTasks.Add(DoSettingUserName);
		this.InQueueTasks.Add(DoLoadGameData);
		
		// Both references are used by the queued steps, so they are set before any step starts.
		ShieldManager = Singleton<ShieldManager>.Instance;
		AppLogic = ApplicationLogic.Instance;

		BeforeAppLogicTasks(() =>{
			Startup();
		});
	}
	
	//ローディング開始時の繋ぎ
	void BeforeAppLogicTasks(System.Action onComplete)
	{		
		LoginButton.SetActive(false);
		NowLoading.SetActive(true);
		
		// The tasks begin only after the clear shield is shown.
		ShieldManager.DisplayClearShield(() =>
		{
			StartupAnim.FadeIn(null);
			onComplete();
		});
	}
	
	void Startup()
	{
		Sound.BGM("1",true);
		
		StartCoroutine(IEDoTask(() =>
		{
			this.StartupAnim.FadeOut(()=>{
			
				Singleton<SceneManager>.Instance.ChangeScene<LobiScene>(null, true);
				
			});
		}));
	}
	
	bool _taskDone;
	ApplicationLogic	AppLogic;
	List<System.Action> InQueueTasks;
	
	IEnumerator IEDoTask(System.Action onComplete)
	{
		foreach(var startupTask in InQueueTasks)
		{
			// The flag is cleared before the step runs, so a step that finishes synchronously is
			// still seen as done; the counter drives the debug label.
			_taskDone = false;
			_debugTaskCounter ++;
			
			startupTask();

			// A step that has shown an error popup never sets the flag, so the sequence stays
			// here.
			while(! _taskDone)
			{
				yield return null;
			}
		}
		
		onComplete();
	}
	
	void DoSettingEnv()
	{
		Localization.instance.startingLanguage = "Japanese";
		
		//Check 1 Network status
		AppLogic.IsNetworkAvailable((available)=>{
			// Without a network connection, the error popup is shown and the app terminates when
			// it closes.
			if(! available)
			{
				NetworkNotAvaiableHandler(()=>{
					AppLogic.Terminate();
				});
			}
			else 
			{
				if(DebugEnable)
				{
					LiveDebug.Connect();
				}
				
				_taskDone = true;
			}
		});
	}
	
	void DoAuthenticate()
	{
		if(AppLogic.IsAuthenticated)
		{
			_taskDone = true;
		}
		else
		{
			// When the scene was entered with false, no sign-in is tried; the login button is
			// shown and OnLoginButtonClick later completes this step.
			if(! _shouldAutoAuth)
			{
				//Wait for Ui button to login
				_debugWaitForLoginClick = true;
				NowLoading.SetActive(false);
				LoginButton.SetActive(true);
				ShieldManager.HideClearShield(null);
			}
			else
			{
				//Chose Best Option to login: Showing UI or Silent login that auto priority
				AppLogic.Auth((success) =>
				{
					if(success)
					{
						_taskDone = true;
					}
					else
					{
						// A failed automatic sign-in falls back to the login button and leaves the
						// step pending.
						_debugWaitForLoginClick = true;
						NowLoading.SetActive(false);
						LoginButton.SetActive(true);
						ShieldManager.HideClearShield(null);
					}
				}, true);
			}
		}
	}
	
	/// <summary>
	/// Completes the pending sign-in step by calling Auth with false as its second argument. On
	/// success the loading state and clear shield return before _taskDone is set. On failure the
	/// button stays visible for another try.
	/// </summary>
	public void OnLoginButtonClick()
	{
		Sound.SE("6");
		
		_debugWaitForLoginClick = false;
		
		LoginButton.SetActive(false);
		NowLoading.SetActive(true);
		ShieldManager.DisplayAlphaShield(0.3f, 0.25f, ()=>{
			AppLogic.Auth((success) =>
			{
				if(success)
				{
					ShieldManager.HideAlphaShield(0.1f, ()=>{
						LoginButton.SetActive(false);
						NowLoading.SetActive(true);
						ShieldManager.DisplayClearShield(()=>{
							_taskDone = true;
						});
					});
				}
				else
				{
					LoginButton.SetActive(true);
					NowLoading.SetActive(false);
					ShieldManager.HideAlphaShield(0.1f, ()=>{
						_debugWaitForLoginClick = true;
						AppLogic.AuthFailedHander(null);
					});
				}
			}, false);
		});
	}

	void DoCheckAppStatus()
	{
		Singleton<ApplicationVersion>.Instance.CheckAppStatus((
			bool isSuccess, bool isValid, bool isMaintenance) => {
				// The failure checks run in order, so a failed request shows the network error
				// even if the version or maintenance flags are also bad.
				if(isSuccess && isValid && (! isMaintenance)) {
					_taskDone = true;
				}
				else {
					//check failed handler
					if(! isSuccess) {
						NetworkConnectErrorHandler(()=> {
							AppLogic.Terminate();
						});
					}
					else if(! isValid) {
						VersionInvalidHander(()=> {
							AppLogic.VersionInvalidHander(null);
						});
					}
					else {
						MaintenanceHander(()=>{
							AppLogic.MaintenanceHander(null);
						});
					}
				}
			});
	}
	
	void DoLoadCloundData()
	{
		AppLogic.LoadCloundData((success) =>
		{
			if(! success)
			{
				LoadCloundDataFailedHandler(() =>
				{
					// After a failed cloud data load, the player is signed out before
					// ApplicationLogic handles the failure.
					AppLogic.SignOut();
					AppLogic.LoadCloundDataFailedHandler(null);
				});
			}
			else
			{
				_taskDone = true;
			}
		});	
	}
	void DoSettingUserName()
	{
		// The shield is hidden on both paths, including when no nickname is needed.
		ShieldManager.HideClearShield(null);

		if(! Singleton<ApplicationDataLoader>.Instance.AppData.UserData.ShouldSettingNickName()) 
		{
			_taskDone = true;
			return;
		}
		
		Singleton<SceneManager>.Instance.AddScene<NickNameSettingWindow>(() => {
			var nicknameSettingWindow = Singleton<SceneManager>.Instance.GetActiveScene<NickNameSettingWindow>();
			// The step completes only after the window closes and the data saves; a failed save
			// shows the network error and terminates.
			nicknameSettingWindow.OnClosedFunc = () =>{
				
				ShieldManager.DisplayClearShield(null);
				
				Singleton<ApplicationDataLoader>.Instance.Save((success)=>
				{
					ShieldManager.HideClearShield(null);
					if(! success) 
					{
						NetworkNotAvaiableHandler(()=>{
							AppLogic.Terminate();
						});
					}
					else
					{
						_taskDone = true;				
					}
				});
			};
		}, null, false);
	}
	
	void DoLoadGameData()
	{
		AppLogic.LoadGameData((success)=>{
			if(success) 
			{
				// The flag is set only after the shield is gone, so the fade-out starts without
				// it.
				ShieldManager.HideClearShield(()=>
				{
					_taskDone = true;
				});

			}
			else
			{
				LoadGameDataFailedHandler(()=> {
					AppLogic.LoadGameDataFailedHandler(null);
				});
			}
		});
	}

	/**
	 *	Event Handler
	 */
	
	void NetworkConnectErrorHandler(System.Action callback)
	{
		// Each handler opens its popup, hides the clear shield once the popup is up, and runs the
		// callback only when the user closes it.
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield(null);
		
			var window = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, AppConstants.ErrorCode.NetworkNotAvaiable, false);
	}
	
	void NetworkNotAvaiableHandler(System.Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield(null);
			var window = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, AppConstants.ErrorCode.NetworkNotAvaiable, false);
	}
	
	void VersionInvalidHander(System.Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<DownLoadWindow>(()=>{
			ShieldManager.HideClearShield(null);
			var window = Singleton<SceneManager>.Instance.GetActiveScene<DownLoadWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, null, false);
	}
	
	void MaintenanceHander(System.Action callback)
	{
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield(null);
			var window = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, AppConstants.ErrorCode.AppInMaintenance, false);
	}
	
	void LoadCloundDataFailedHandler(System.Action callback)
	{
		// The popup receives a localization key rather than an error code.
		Singleton<SceneManager>.Instance.AddScene<SupportPoupWindow>(()=>{
			ShieldManager.HideClearShield(null);
			var window = Singleton<SceneManager>.Instance.GetActiveScene<SupportPoupWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, SupportDataText.DATA_ERROR, false);
	}
	
	void LoadGameDataFailedHandler(System.Action callback)
	{
		// A game data failure reuses the network error code.
		Singleton<SceneManager>.Instance.AddScene<ErrorPoupWindow>(()=>{
			ShieldManager.HideClearShield(null);
			var window = Singleton<SceneManager>.Instance.GetActiveScene<ErrorPoupWindow>();
			window.OnClosedFunc = () => {
				callback();
			};
		}, AppConstants.ErrorCode.NetworkNotAvaiable, false);
	}
	
	/**
	 *	DEBUG
	 */	
	int _debugTaskCounter = 0;
	bool _debugWaitForLoginClick = false;
	string LogMessage
	{
		get {
			// The login wait takes priority over the step text. Example: a counter of 5 shows the
			// player data text, while 6 (game data) and 0 (before the first step) both show the
			// lobby transition text.
			var msg =  _debugWaitForLoginClick ? "Wait For Login..." :
					   _debugTaskCounter == 1 ? "Trying Connect To LiveDebug.." :
					   _debugTaskCounter == 2 ? "Trying Login Silent.." :
					   _debugTaskCounter == 3 ? "Checking App version.." :
					   _debugTaskCounter == 4 ? "Loading clound data.." :
					   _debugTaskCounter == 5 ? "Setup player data.." :
					   "Transition To Lobi..";

			return msg;
		}
	}
	
	void DebugLog(string format, params object[] args){ 
		if(DebugEnable) Debug.Log(string.Format(format, args));
	}
	
	void OnGUI () 
	{
		if(DebugEnable)
		{
			GUILayout.BeginArea(new Rect(20, Screen.height-100, 200, 80));
			GUILayout.TextField(LogMessage);
			GUILayout.EndArea();
		}
	}
}
