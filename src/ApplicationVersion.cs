/*
 * Checks a status endpoint for the required app version, a maintenance flag and the matching
 * timeout. CheckAppStatus runs the request coroutine, parses the JSON with LitJSON, stores
 * MatchingTimeOut and reports through one callback of (success, versionValid, isMaintenance). Any
 * request or parse failure yields (false, false, false).
 */
using UnityEngine;
using Beltelio;
using System;
using System.Collections;
using LitJson;
	
public class ApplicationVersion : Singleton<ApplicationVersion>
{
	// Configuration
	public const string BundleVersion = "1.0.2"; //< APP VERSION
	public const string APP_STATUS_API = "http://status.example/api/status.json";
	
	public delegate void AppStatusCallback(bool success, bool verionValid, bool isMaintenance);
	private delegate void RequestCallback(bool success, string error, string text);
	
	public int MatchingTimeOut{private set; get;}
	
	public bool DebugEnable = true;
	
	public void CheckAppStatus(AppStatusCallback callback)
	{
		StartCoroutine(IECheckAppStatus((bool requestSuccess, string error, string jsonText) => {
			if(!requestSuccess)
			{
				callback(false, false, false);
				AppLogger.Error("************* FAIL TO APP STATUS API: "+error+" **********", "AppVersion");
				
				return;
			}
			
			bool verionValid    = false;
			bool isMaintenance  = false;
			    
			string versionNew 	= string.Empty;
			string maintenance	= string.Empty;
			string matchingTimeString = string.Empty;
			
			try{
				JsonData jsonData   = JsonMapper.ToObject(jsonText);
				// A missing key or a non-string value makes the cast throw, which lands in the
				// catch below.
				versionNew 		    = ((string)jsonData["version"]).Trim();
				maintenance			= ((string)jsonData["maintenance"]).Trim();
				matchingTimeString 	= ((string)jsonData["matchingtimeout"]).Trim();
			}catch(Exception ex) {
				verionValid     = false;
				isMaintenance   = false;
				MatchingTimeOut = 0;
				
				AppLogger.Error("********* FAIL TO PARSE STATUS DATA *********", "AppVersion");
				AppLogger.Exception(ex, "AppVersion");
				callback(false, false, false);
				
				return;
			}
			
			int timeout = -1;
			// Defaults to 25 and is replaced only by a positive integer: "40" gives 40, while "0",
			// "-3" or "abc" leave 25.
			MatchingTimeOut = 25;
			if(int.TryParse(matchingTimeString, out timeout))
			{
				if(timeout > 0)
				{
					MatchingTimeOut = timeout;
				}
			}
			
			// Valid only on an exact match: "1.0.2" passes, "1.0.10" fails on length and "1.0.3"
			// fails on content.
			if(versionNew.Length == BundleVersion.Length)
			{
				verionValid = versionNew.Equals(BundleVersion);
			}
			
			// Only the exact text "0" means no maintenance; "1" or any other value sets
			// maintenance.
			isMaintenance = !maintenance.Equals("0");
			
			callback(true, verionValid, isMaintenance);
		}));
	}
	
	IEnumerator IECheckAppStatus(RequestCallback callback)
	{
		DebugLog("API: {0}", APP_STATUS_API);

		// The random query value gives each check a distinct URL, so a cached earlier response is
		// not reused.
		int rand     = UnityEngine.Random.Range(0, Int32.MaxValue);
		string url = string.Format("{0}?{1}", APP_STATUS_API, rand);
		
		WWW www = new WWW(url);
		yield return www;
		
		if(!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
		{
			callback(false, www.error, string.Empty);
		}
		else
		{
			callback(true, string.Empty, www.text);
		}
	}

	#region Log
		void DebugLog (string format, params object[] args)
		{
			if (DebugEnable)
				Debug.Log (string.Format ("[AppVersionChecker]" + format, args));
		}
	#endregion
}
