/*
 * Central MonoBehaviour reached through the static Instance set in Awake: it signs the player in
 * to Play Games, forwards cloud save loading and saving to ApplicationDataLoader, starts the game
 * data loads, wraps leaderboard and achievement calls, and creates or ends real-time matches.
 * Start must run before Auth, because Start builds the shared auth callback and activates the
 * platform. IsAuthenticated is set only by that callback and by SignOut, and it gates every
 * leaderboard and achievement call. When it is false these calls go to NotAuthHandler, which just
 * runs the callback given to it. Each match method stores a new RealtimeSession in _rtmp, which
 * EndGameSession later tears down.
 */
using System;
using System.Collections;
using Beltelio;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class ApplicationLogic : MonoBehaviour
{
	public delegate void OnAuthCallback (bool success);

	/// <summary>
	/// Opponent range passed to quick match and the invitation screen, so a match holds two to four
	/// players counting the local one.
	/// </summary>
	public const int MinOpponents = 1;
	public const int MaxOpponents = 3;
	public const int GameVariant = 0;
	public bool   DebugEnable = true;
	
	public bool DebugKillFlag;
	/// <summary>
	/// Assigned in Awake, so the last ApplicationLogic to wake is the one every caller reaches.
	/// </summary>
	public static ApplicationLogic Instance;

	public bool IsAuthenticated { get; private set; }
	public bool IsAuthenticating { get; private set; }

	/// <summary>
	/// Empty unless signed in, so callers never query the platform's user id before authentication
	/// has succeeded.
	/// </summary>
	public string UserIdentifier
	{
		get
		{
			return IsAuthenticated ? PlayGamesPlatform.Instance.GetUserId() : String.Empty;
		}
	}
	
	public string UserDisplayName
	{
		get
		{
			return IsAuthenticated ? PlayGamesPlatform.Instance.GetUserDisplayName() : String.Empty;
		}
	}
	
	public void IsNetworkAvailable(Action<bool> callback)
	{
		StartCoroutine(IECheckNetwork(callback));
	}
	
	/// <summary>
	/// Any response without an error counts as network available; the page content itself is never
	/// read.
	/// </summary>
	IEnumerator IECheckNetwork(Action<bool> callback)
	{
		WWW www = new WWW("https://www.google.com/");
		yield return www;
		
		if(string.IsNullOrEmpty(www.error))
		{
			callback(true);
		}
		else
		{
			callback(false);
		}
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	public void Terminate()
	{
		Application.Quit();
	}
	
	/// <summary>
	/// Holds only the most recent caller's callback: a second Auth before the first finishes
	/// replaces it, and the first caller is never notified.
	/// </summary>
	private OnAuthCallback _onAuthFinished; // @ orignal normal callback
	private System.Action<bool> mAuthCallback;
	void Start()
	{
		// Built once and reused for every Authenticate call; it updates the state flags before
		// running the caller's callback, so that callback already sees the new IsAuthenticated
		// value.
		mAuthCallback = (bool success) => {
			DebugLog("End Auth: Success={0}", success);
			IsAuthenticated  = success;
			IsAuthenticating = false;

			if (_onAuthFinished != null)
			{
				_onAuthFinished(success);
			}
		};
		
		PlayGamesPlatform.Activate();
		
		// Enable / disable logs on the PlayGamesPlatform
		PlayGamesPlatform.DebugLogEnabled = DebugEnable;
	}
	
	/// <summary>
	/// Requires Start to have run, since mAuthCallback is null until then. With silent left at true
	/// the platform is asked to sign in without showing sign-in UI.
	/// </summary>
	public void Auth(OnAuthCallback onAuthCallback = null, bool silent = true)
	{
		DebugLog("Start Auth: Slient={0}", silent);
		IsAuthenticating = true;
		_onAuthFinished  = onAuthCallback;
		PlayGamesPlatform.Instance.Authenticate(mAuthCallback, silent);
	}

	public void SignOut()
	{
		DebugLog("SignOut");
		IsAuthenticating = false;
		IsAuthenticated  = false;
		PlayGamesPlatform.Instance.SignOut();
	}

	public void AuthFailedHander(Action callback = null)
	{
		if(callback != null)
		{
			callback();
		}
	}
	
	public void NotAuthHandler(Action callback = null)
	{
		if(callback != null)
		{
			callback();
		}
	}
	
	/// <summary>
	/// Opens the store page and requests quit; the callback still runs after the quit request.
	/// </summary>
	public void VersionInvalidHander(Action callback = null)
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_NAME");
		Application.Quit();
		
		if(callback != null)
		{
			callback();
		}
	}
	
	public void MaintenanceHander(Action callback = null)
	{
		Application.Quit();
		
		if(callback != null)
		{
			callback();
		}
	}
	
	/// <summary>
	/// Passes ApplicationDataLoader's validity result straight through; callback may be null.
	/// </summary>
	public void LoadCloundData(Action<bool> callback = null)
	{
		DebugLog("Start LoadCloundData");
		
		ApplicationDataLoader.Instance.Load( (bool valid) => {
			DebugLog("End LoadCloundData: Valid={0}", valid);
            if (callback != null) callback(valid);
        });
	}
	
	public void LoadCloundDataFailedHandler(Action callback = null)
	{
		Application.Quit();
	}
	
	public void SaveDataToClound(Action<bool> callback = null)
	{
		DebugLog("Start SaveDataToClound");
	
		ApplicationDataLoader.Instance.Save( (bool success) => {
			DebugLog("End SaveDataToClound: Success={0}", success);
			if(callback != null) callback(success);
		});
	}
	
	public void SaveDataToCloundFailedHandler(Action callback = null)
	{
		if(callback != null)
		{
			callback();
		}
	}
	
	/// <summary>
	/// Starts all five loads back to back without waiting on any of them. The callback fires with
	/// true only when ShopManager answers, whatever the valid values are, so it does not tell
	/// whether the other loads finished or succeeded.
	/// </summary>
	public void LoadGameData(Action<bool> callback = null)
	{
		DebugLog("Start LoadGameData");
		
		// @ Init App Data, user load data successful, then load game runtime data
		#region Game Logic
		DebugLog("App Data Now Availabe For Init Game Data!");
		{
		DebugLog("Start Load Stamina Data");
		StaminaManager.Instance.Load((bool valid) => {
				DebugLog("End Load Statmina: Valid={0}", valid);
		});
		
		DebugLog("Start Load CharaMasterData");
        CharaMasterData.Instance.Load((bool valid)=>{
			DebugLog("End Load CharaMasterData: Valid={0}", valid);
        });
						
		DebugLog("Start Load StaminaMasterData");
		StaminaMasterData.Instance.Load((bool valid) => {
			DebugLog("End Load StaminaMasterData: Valid={0}", valid);
		});
		
		DebugLog("Start Load Material Data");
		MaterialDataManager.Instance.Load((bool valid) => {
			DebugLog("End Load Material Data: Valid={0}", valid);
		});
		
		DebugLog("Start Load ShopData");
		ShopManager.Instance.Load((valid, code) => {
			DebugLog("End Load ShopData: Valid={0}", valid);
			if(callback != null) callback(true);
		});
		}
		#endregion
	}
	
	public void LoadGameDataFailedHandler(Action callback = null)
	{
		if(callback != null)
		{
			callback();
		}
	}
	
	public void ShowLeaderBoard()
	{
		if(IsAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
		else
		{
			NotAuthHandler();
		}
	}
	
	public void ShowLeaderBoard(string leaderBoardId)
	{
		if(IsAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderBoardId);
		}
		else
		{
			NotAuthHandler();
		}
	}
	
	public void PostToLeaderBoard(string leaderBoardId, long newScore, Action<bool> callback = null)
	{
		if(IsAuthenticated)
		{
			// Score comes first, then the leaderboard id; the platform's success flag is forwarded
			// as is.
			PlayGamesPlatform.Instance.ReportScore(newScore, leaderBoardId, (bool success) => {
				if(callback != null)
				{
					callback(success);
				}
			});
		}
		else
		{
			// Not signed in: the caller gets false through NotAuthHandler and no platform call is
			// made.
			NotAuthHandler( () => {
				if(callback != null) callback(false);
			});
		}
	}
	
	public void ShowAchievements()
	{
		if(IsAuthenticated)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
		else
		{
			NotAuthHandler();
		}
	}
	
	
	public void UnlockAchievement(string achievementId, Action<bool> callback = null)
	{
		if(IsAuthenticated)
		{
			// Reporting 100 percent progress unlocks the achievement in one step.
			PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0, (bool success) => {
				if(callback != null)
				{
					callback(success);
				}
			});
		}
		else
		{
			NotAuthHandler( () => {
				if(callback != null) callback(false);
			});
		}
	}
	
	public void IncrementAchievement(string achievementId, int steps, Action<bool> callback = null)
	{
		if(IsAuthenticated)
		{
			PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, (bool success ) => {
				if(callback != null)
				{
					callback(success);
				}
			});
		}
		else
		{
			NotAuthHandler( () => {
				if(callback != null) callback(false);
			});
		}
	}
		
#region Multi Play
	private RealtimeSession _rtmp;
	public RealtimeSession RtmpSession
	{
		get 
		{
			return _rtmp;
		}
	}
	
	public void NewGameFromInvitationId(string invitationId)
	{
		DebugLog("Create New Game From Invitation Mode");
		
		// Each match mode builds a fresh session bound to the WaitingScene and NetworkManager
		// singletons and hands it to the platform as the room listener; any earlier _rtmp is
		// simply replaced.
		_rtmp = new RealtimeSession(WaitingScene.Instance, NetworkManager.Instance);
		PlayGamesPlatform.Instance.RealTime.AcceptInvitation(invitationId, _rtmp);
	}
	
	public void NewGameByQuickMatch()
	{
		DebugLog("Create New Game By QuickMatch Mode");
		
		_rtmp = new RealtimeSession(WaitingScene.Instance, NetworkManager.Instance);
		PlayGamesPlatform.Instance.RealTime.CreateQuickGame(MinOpponents, MaxOpponents, GameVariant, _rtmp);
	}
	
	public void NewGameByInviteFriend()
    {
		DebugLog("Create New Game By Invite Friend Mode");
		
		_rtmp = new RealtimeSession(WaitingScene.Instance, NetworkManager.Instance);
		PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(MinOpponents, MaxOpponents, GameVariant, _rtmp);
	}
	
	public void NewGameByAcceptFromInbox()
	{
		DebugLog("Create New Game From Inbox Mode");
		
		_rtmp = new RealtimeSession(WaitingScene.Instance, NetworkManager.Instance);
		PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(_rtmp);
	}
	
	public void NewGameByTraining()
	{
		DebugLog("Create New Game Traning Mode");
	}
	
	/// <summary>
	/// Stops NetworkManager first. Only if a session was ever created does it clear that session's
	/// handler and leave the room; _rtmp keeps its reference afterwards.
	/// </summary>
	public void EndGameSession()
	{
		DebugLog("End Game Session");
		
		NetworkManager.Instance.Stop();
		if(_rtmp != null)
		{
			_rtmp.SetHandler(null);
			PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}
#endregion

#region Log
	/// <summary>
	/// The prefix is joined to the format before formatting, so braces anywhere in the format act
	/// as placeholders for args.
	/// </summary>
	void DebugLog (string format, params object[] args)
	{
		if (DebugEnable)
			Debug.Log (string.Format ("[AppLogic]" + format, args));
	}
#endregion
	
}
