/*
 * Tracks heart stamina. Free hearts refill one every RecoveryTimeInSeconds (300 s) up to
 * FreeHeartNumbers, counted from _lastTime, which is persisted as ticks in
 * SessionData.LastTimeInterval. Load must run first; until then OnEndGame reports false and
 * LateUpdate does nothing. OnEndGame spends a heart, shifts _lastTime and starts the timer, and
 * LateUpdate then recomputes FreeHearts from elapsed time each frame and reports the wait for the
 * next heart through OnUpdateFunc.
 */
using System;
using Beltelio;
using UnityEngine;

public class StaminaManager : Singleton<StaminaManager>
{
	private const int RecoveryTimeInSeconds = 300;

	public bool DebugEnable = true;
	public int FreeHeartNumbers = 5;

	private SessionData _sessionData;
	private UserData _userData;

	public delegate void OnUpdate(TimeSpan t);
	public OnUpdate OnUpdateFunc;

	private bool _isEnabled;
	private bool _isInitialized;

	private DateTime _lastTime = UTCTime.UnixTime;
	private TimeSpan _remain = TimeSpan.Zero;

	private TimeSpan _delta = TimeSpan.Zero;
	private float _deltaInSeconds;

	public void StartTimer()
	{
		_isEnabled = true;
	}

	public void StopTimer()
	{
		_isEnabled = false;
	}

	public bool IsEnough {
		get { return _userData.PaidHearts > 0 || _userData.FreeHearts > 0; }
	}

	public string WaitForNextRecoveryInMinutesText {
		get {
			return string.Format("{0:00}:{1:00}", _remain.Minutes, _remain.Seconds);
		}
	}

	public void Load(Action<bool> callback = null)
	{
		_userData = ApplicationDataLoader.Instance.AppData.UserData;
		_sessionData = ApplicationDataLoader.Instance.AppData.SessionData;
		_isInitialized = true;

		_lastTime = UTCTime.UtcFromTicks(_sessionData.LastTimeInterval);

		if(callback != null) {
			callback(true);
		}
	}

	public void OnEndGame(Action<bool> callback = null)
	{
		if(!_isInitialized) {
			if(callback != null) {
				callback(false);
			}
			return;
		}

		if(_userData.FreeHearts > 0 && _userData.FreeHearts <= FreeHeartNumbers) {
			if(_userData.FreeHearts == FreeHeartNumbers) {
				// At full stock, _lastTime is set so that elapsed time equals FreeHeartNumbers-1
				// intervals, which LateUpdate turns back into that count. Example: 5 hearts gives
				// now minus 1200 s, and 1200/300 = 4.
				TimeSpan ts = TimeSpan.FromSeconds(RecoveryTimeInSeconds * (FreeHeartNumbers - 1));
				_lastTime = (UTCTime.Now - ts);
				_sessionData.LastTimeInterval = _lastTime.Ticks;
			} else {
				// Otherwise the start moves forward one interval, dropping the computed count by
				// one. Example: 1000 s elapsed (3 hearts) becomes 700 s, floor(700/300) = 2.
				TimeSpan ts = TimeSpan.FromSeconds(RecoveryTimeInSeconds);
				_lastTime = _lastTime.Add(ts);
				_sessionData.LastTimeInterval = _lastTime.Ticks;
			}
		}

		// Called even when FreeHearts is 0 or above FreeHeartNumbers, in which case _lastTime is
		// left unchanged.
		_userData.SpendHeart(1);

		ApplicationLogic.Instance.SaveDataToClound((bool success) => {
		});

		if(callback != null) {
			callback(true);
		}

		StartTimer();
	}

	void LateUpdate()
	{
		if(!_isInitialized)
			return;

		if(!_isEnabled)
			return;

		// At full stock nothing is recomputed, so _remain keeps its last value.
		if(_userData.FreeHearts >= FreeHeartNumbers)
			return;

		_delta = UTCTime.Now - _lastTime;
		_deltaInSeconds = Convert.ToSingle(_delta.TotalSeconds);
		// A _lastTime in the future gives a negative delta and skips the update.
		if(_deltaInSeconds >= 0) {
			// FreeHearts is overwritten from elapsed time rather than incremented. Example: 950 s
			// gives floor(950/300) = 3 hearts and _remain = 4*300-950 = 250 s, shown as 04:10.
			_userData.FreeHearts = Mathf.FloorToInt(_deltaInSeconds / RecoveryTimeInSeconds);
			_userData.FreeHearts = Mathf.Min(_userData.FreeHearts, FreeHeartNumbers);

			if(_userData.FreeHearts < FreeHeartNumbers) {
				_remain = TimeSpan.FromSeconds((_userData.FreeHearts + 1) * RecoveryTimeInSeconds - _deltaInSeconds);
			}

			if(OnUpdateFunc != null) {
				OnUpdateFunc(_remain);
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(!_isInitialized) return;

		// Resuming restarts the timer; because elapsed time is measured from _lastTime, hearts
		// recovered during the pause appear on the next LateUpdate.
		if(pauseStatus == false) {
			StartTimer();
		}
	}

	/// <summary>
	/// Draws RESET, +COIN and -HEART buttons in a 100-pixel column at the right edge; -HEART goes
	/// through OnEndGame just as a finished game does.
	/// </summary>
	void RenderGUI()
	{
		GUILayout.BeginArea(new Rect(Screen.width - 100, 100, 100, 300));
		if(GUILayout.Button("RESET",
								GUILayout.MinWidth(80),
								GUILayout.MinHeight(80))) {
			ApplicationDataLoader.Instance.Reset((bool ok) => {
				Debug.Log("RESET " + ok);
				ApplicationLogic.Instance.Terminate();
			});
		}

		if(GUILayout.Button("+COIN",
						GUILayout.MinWidth(80),
						GUILayout.MinHeight(80))) {
			ApplicationDataLoader.Instance.AppData.UserData.AddPaidCoins(10000);
			ApplicationDataLoader.Instance.Save((bool ok) => {
				Debug.Log("SAVE TO CLOUND OK =" + ok);
			});
			SingleInstance<TopbarView>.Instance.UpdateInfoBar();
		}

		if(GUILayout.Button("-HEART",
								GUILayout.MinWidth(80),
								GUILayout.MinHeight(80))) {

			OnEndGame();
			SingleInstance<TopbarView>.Instance.UpdateInfoBar();
		}
		GUILayout.EndArea();
	}

	private void LogError(string format, params object[] args)
	{
		Debug.LogError(string.Format("[StaminaManager]" + format, args));
	}

	private void DebugLog(string format, params object[] args)
	{
		if(DebugEnable) {
			Debug.Log(string.Format("[StaminaManager]" + format, args));
		}
	}
}
