/*
 * Loads and saves the player's AppData in Play Games cloud state slot 0 and turns the platform's
 * listener callbacks into coroutines. Load and Save start coroutines that send a request, store a
 * completion delegate for the slot, then poll IsLoading or IsSaving each frame until OnStateLoaded
 * or OnStateSaved runs that delegate and clears the flag. A failed attempt repeats until
 * RETRY_RATE attempts are used, and only then does the caller's callback get the final result.
 * Load and save share RetryCount, and OnStateLoaded reads it to choose how unparseable data is
 * handled.
 */
using UnityEngine;
using System.Collections;
using GooglePlayGames.BasicApi;
using GooglePlayGames;

public class ApplicationDataLoader : Beltelio.Singleton<ApplicationDataLoader>, OnStateLoadedListener
{
	public const int USER_DATA_SLOT_ID = 0;
	/// <summary>
	/// Despite the name, this is a maximum attempt count: the retry loops run while RetryCount &lt;
	/// 5 and no attempt has succeeded, so there are at most 5 attempts.
	/// </summary>
	public const int RETRY_RATE = 5;
	public bool DebugEnable = true;
	private AppData _appData;
	/// <summary>
	/// Holds one completion delegate for each cloud slot 0–3, which matches the slot range checks.
	/// A new request for a slot overwrites that slot's entry.
	/// </summary>
	private OnAppDataLoaded[] _loadFinishedFunc = new OnAppDataLoaded[4];
	private OnAppDataSaved[] _saveFinishedFunc = new OnAppDataSaved[4];

	public AppData AppData
	{
		get { return _appData; }
	}

	public bool IsLoading { get; private set; }

	public bool IsLoadSuccess { get; private set; }

	public bool IsSaving { get; private set; }

	public bool IsSaveSuccess { get; private set; }

	public int RetryCount { get; private set; }

	public override void Init()
	{
		base.Init();
	}

	/// <summary>
	/// Returns at once. The callback runs later, after the coroutine's last attempt.
	/// </summary>
	public void Load(System.Action<bool> callback)
	{
		StartCoroutine(IELoad(callback));
	}

	private IEnumerator IELoad(System.Action<bool> callback)
	{
		RetryCount = 0;
		do 
		{
			RetryCount ++;
			IsLoading = true;
			IsLoadSuccess = false;
			// Each attempt starts from defaults. A failed attempt passes _appData back unchanged,
			// so after a failure the data holds defaults.
			_appData = AppData.CreateDefaultAppData();
			// If the slot or authentication check fails, this lambda runs synchronously. IsLoading
			// is then already false, and the wait loop below exits without yielding.
			LoadCloundData(USER_DATA_SLOT_ID, (bool success, AppData data) =>
			{
				IsLoading = false;
				IsLoadSuccess = success;
				_appData = data;
			});
			
			while(IsLoading)
			{
				yield return null;
			}

		} while (RetryCount < RETRY_RATE && !IsLoadSuccess);

		// Example: attempts 1 and 2 fail and attempt 3 succeeds, so RetryCount is 3 and the log
		// reads "Retry 3/5".
		if (!IsLoadSuccess)
		{
			AppLogger.Error(string.Format("********* Load Data Error: Retry {0}/{1}", RetryCount, RETRY_RATE), "AppdataLoader");
		}
		else
		{
			AppLogger.Info(string.Format("********* Load Data Success: Retry {0}/{1}", RetryCount, RETRY_RATE), "AppdataLoader");
		}

		if (callback != null)
		{
			callback(IsLoadSuccess);
		}

	}

	public void Reset(System.Action<bool> callback)
	{
		AppLogger.Error("************ APP DATA FORCE RESET TO DEFAULT ***************", "AppDataLoader");
		// Clears all local Unity PlayerPrefs before the default data is saved with retries.
		PlayerPrefs.DeleteAll();
		_appData = AppData.CreateDefaultAppData();
		StartCoroutine(IESave(callback));
	}

	public void ResetToEmpty(System.Action<bool> callback)
	{
		AppLogger.Error("************ APP DATA FORCE RESET TO EMPTY ***************", "AppDataLoader");
		_appData = new AppData();
		StartCoroutine(IEResetToEmpty(callback));
	}

	/// <summary>
	/// Makes a single attempt with no retry loop. It writes an empty byte array to slot 0 directly,
	/// without the slot and authentication checks in SaveDataToClound.
	/// </summary>
	IEnumerator IEResetToEmpty(System.Action<bool> callback)
	{
		IsSaving = true;
		IsSaveSuccess = false;

		// Registered before UpdateState so that OnStateSaved can clear IsSaving and end the wait
		// loop.
		_saveFinishedFunc[USER_DATA_SLOT_ID] = (bool success) =>
		{
			IsSaving = false;
			IsSaveSuccess = success;
		};

		PlayGamesPlatform.Instance.UpdateState(USER_DATA_SLOT_ID, new byte[0], this);

		while (IsSaving)
		{
			yield return null;
		}

		if (callback != null)
		{
			callback(IsSaveSuccess);
		}
	}
	
	public void Save(System.Action<bool> callback)
	{
		StartCoroutine(IESave(callback));
	}

	private IEnumerator IESave(System.Action<bool> callback)
	{
		RetryCount = 0;
		do
		{
			RetryCount++;
			IsSaving = true;
			IsSaveSuccess = false;

			// Sends the current _appData through the AppData property.
			SaveDataToClound(USER_DATA_SLOT_ID, AppData, (bool success) =>
			{
				IsSaving = false;
				IsSaveSuccess = success;
			});

			while (IsSaving)
			{
				yield return null;
			}

		} while (RetryCount < RETRY_RATE && !IsSaveSuccess);

		if (!IsSaveSuccess)
		{
			AppLogger.Error(string.Format("********* Save Data Error: Retry {0}/{1}", RetryCount, RETRY_RATE), "AppdataLoader");
		}
		else
		{
			AppLogger.Info(string.Format("********* Save Data Success: Retry {0}/{1}", RetryCount, RETRY_RATE), "AppdataLoader");
		}

		if (callback != null)
		{
			callback(IsSaveSuccess);
		}
	}

	#region loading handling
	private void LoadCloundData(int slot, OnAppDataLoaded callback)
	{
		// Valid slots are 0–3, the size of both delegate arrays.
		if (slot < 0 || slot > 3) {
			LogError(AppDataMessageCode.INVALID_DATA_SLOT);
			if (callback != null)
			{
				callback(false, _appData);
			}
			return;
		}
		
		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			LogError(AppDataMessageCode.NOT_AUTHENTICATE);
			if (callback != null)
			{
				callback(false, _appData);
			}
			return;
		}

		// Stored before LoadState is called, so a completion that arrives during the call still
		// finds it.
		_loadFinishedFunc[slot] = callback;

		PlayGamesPlatform.Instance.LoadState(slot, this);
	}

	public void OnStateLoaded(bool success, int slot, byte[] data)
	{
		OnAppDataLoaded func = _loadFinishedFunc[slot];
		if (!success)
		{
			if (func != null)
			{
				func(false, _appData);
			}
			return;
		}

		// Passed to FromBytes as resetToDefaultOnFail: false on attempt 1 and true on attempts
		// 2–5.
		bool resetToDefaultOnFail = RetryCount >= 2;

		// FromBytes receives _appData by ref. Its bool result decides whether the load counts as a
		// success.
		if (AppData.FromBytes(data, resetToDefaultOnFail, ref _appData))
		{
			if (func != null)
			{
				func(true, _appData);
			}
		}
		else
		{
			if (func != null)
			{
				func(false, _appData);
			}
		}
	}

	// Handling conflict byte array
	public byte[] OnStateConflict(int slot, byte[] local, byte[] server)
	{
		// Both variables start as the current _appData, and FromBytes then receives each one by
		// ref.
		AppData local_data = _appData;
		AppData server_data = _appData;

		bool ok_local = AppData.FromBytes(local, false, ref local_data);
		bool ok_server = AppData.FromBytes(server, false, ref server_data);
		
		if (ok_local && !ok_server)
		{
			return local_data.ToBytes();
		}
		
		if (!ok_local && ok_server)
		{
			return server_data.ToBytes();
		}
		
		// Reached when both sets of bytes parse or neither does. The local data is then merged
		// with the server data.
		return local_data.MergeWith(server_data).ToBytes();
	}
	#endregion

	#region saving handling
	private void SaveDataToClound(int slot, AppData data, OnAppDataSaved callback)
	{
		if (slot < 0 || slot > 3) {
			LogError(AppDataMessageCode.INVALID_DATA_SLOT);
			if (callback != null)
			{
				callback(false);
			}
			return;
		}

		if (!PlayGamesPlatform.Instance.IsAuthenticated()) {
			LogError(AppDataMessageCode.NOT_AUTHENTICATE);
			if (callback != null)
			{
				callback(false);
			}
			return;
		}
		
		_saveFinishedFunc[slot] = callback;
		// Completion arrives through OnStateSaved on this listener.
		PlayGamesPlatform.Instance.UpdateState(slot, data.ToBytes(), this);
	}

	/// <summary>
	/// Runs the delegate last registered for the slot.
	/// </summary>
	public void OnStateSaved(bool success, int slot) {
		if (_saveFinishedFunc[slot] != null)
		{
			_saveFinishedFunc[slot](success);
		}
	}
	#endregion

	#region helper
	private void LogError(string error)
	{
		Debug.LogError(string.Format("[ApplicationData]: {0}", error));
	}

	private void DebugLog(string format, params object[] args)
	{
		if (DebugEnable)
		{
			Debug.Log(string.Format("[ApplicationData]" + format, args));
		}
	}
	#endregion

	private delegate void OnAppDataLoaded(bool success, AppData data = null);
	private delegate void OnAppDataSaved(bool success);
}

/// <summary>
/// Error texts used with LogError. The ones containing {0} are format strings.
/// </summary>
public class AppDataMessageCode
{
	public const string NOT_AUTHENTICATE = "Clound Save is required app must authenticate before using.";
	public const string INVALID_DATA_SLOT = "Invalid Data Slot, each slot is identified by an integer, or key, from 0 to 3";
	public const string INVALID_DATA_SIZE = "Invalid Data Size, each slot is can hold up to 256 kilobytes of data, for a total storage size of 1024 kilobytes";
	public const string INVALID_DATA_VERSION = "Invalid Data Version, system will create a AppData with default value with version: {0}";
	public const string INITIALIZE_EMPTY_DATA = "Initialize app data with default value for version: {0}";
	public const string INITIALIZE_NULL_DATA = "UnExpected init app data with null array bytes, trying to create AppData by default AppData with version: {0}";
	public const string PARSE_INVALID_DATA = "Input data is invalid, trying to create AppData by default AppData with version: {0}";
}
