/*
 * Turns the app's saved state, made of a version string, a UserData and a SessionData, into
 * encrypted bytes and back. Saving goes through LitJson, then ASCII encoding, then
 * DataEncryptor.Encrypt. Loading runs Decrypt and ASCII decoding, then ParseData, which reads the
 * "Version" key and passes the JSON tree to a parser for that version; the parser builds a new
 * AppData field by field. A null or empty input counts as a first install, tracked by a per-user
 * PlayerPrefs flag, and yields default data only while that flag is unset. The parsers repair
 * character data against CharaMasterData, and saves older than "1.0.2" get their LastTimeInterval
 * reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;
using At.Pkgs.Logging;

public class AppData {
	/// <summary>
	/// Format string for the PlayerPrefs key; {0} takes ApplicationLogic.Instance.UserIdentifier,
	/// so each user identifier has its own install flag.
	/// </summary>
	public const string APP_INSTALLED_FLAG = "APP_INSTALLED_FLAG_{0}";
    
	public string Version;
	public UserData UserData;
	public SessionData SessionData;

    static Dictionary<string, int> obfuscatorDummyFields;

	/// <summary>
	/// Starts with version "1.0.2" and empty child objects; CreateDefaultAppData swaps the children
	/// for seeded defaults.
	/// </summary>
	public AppData()
	{
		this.Version = "1.0.2";
		this.UserData = new UserData();
		this.SessionData = new SessionData();
	}

	/// <summary>
	/// The getter is true while the per-user PlayerPrefs int is anything other than 1. The setter
	/// ignores the assigned value and always writes 1, so assigning false, as the callers do, marks
	/// the install as done, and nothing here can clear it again.
	/// </summary>
	private static bool IsTheFirstInstallation 
	{ 
		get {
			var gameDate = ApplicationLogic.Instance.UserIdentifier;
			var appInstalledkey = string.Format (APP_INSTALLED_FLAG, gameDate);

			// GetInt's default of 0 makes a key that was never written read as "not installed", so
			// a fresh device or a new user identifier starts as a first install.
			var isInstalled = PlayerPrefs.GetInt (appInstalledkey, 0) == 1;
			
			AppLogger.Info(string.Format("******** App Is Installed: {0} with flag: {1} **********", isInstalled, appInstalledkey), "AppData");
			
			return !isInstalled;
		}

		set { 
			var gameDate = ApplicationLogic.Instance.UserIdentifier;
			var appInstalledkey = string.Format (APP_INSTALLED_FLAG, gameDate);

			AppLogger.Info(string.Format("******** Set App Is Installed: True with flag: {0} **********", appInstalledkey), "AppData");
			
			PlayerPrefs.SetInt (appInstalledkey, 1);
		}
	}

	/// <summary>
	/// Version is overwritten only by a non-empty other.Version. The children merge themselves, and
	/// this same instance is returned so calls can chain. other and other.UserData must not be
	/// null, because both are dereferenced.
	/// </summary>
	public AppData MergeWith(AppData other) {

		this.Version = !string.IsNullOrEmpty(other.Version) ? other.Version : this.Version;
		this.UserData.MergeWith(other.UserData);
		this.SessionData.MergeWith(other.SessionData);
		return this;
	}

	/// <summary>
	/// Serializes the whole object, including its public fields UserData and SessionData, with
	/// LitJson, ASCII-encodes the JSON text and encrypts the result. The three checks only log;
	/// none of them stops the method, so the caller always gets back whatever Encrypt left in its
	/// out parameter.
	/// </summary>
	public byte[] ToBytes() {
		var ascii = new ASCIIEncoding();
		var strData = JsonMapper.ToJson (this);
		var dataBytes = ascii.GetBytes (strData);
		
		var encryptedData = new byte[]{};

		if (string.IsNullOrEmpty (strData)) {
			AppLogger.Error("******* Error: Read AppData Object to Json Failed *********", "AppData");
		}
		
		if (dataBytes == null || dataBytes.Length == 0) {
			AppLogger.Error("******* Error: ASCII Get Bytes Failed **********", "AppData");
		}

		// An encryption failure is logged but not reported to the caller, who still receives
		// encryptedData.
		if (!DataEncryptor.Encrypt (dataBytes, out encryptedData)) {
			AppLogger.Error ("***** Encrypted App Data Error ****", "AppData");
		}
		return encryptedData;
	}

    /// <summary>
    /// Returns true only when appData has been replaced with loaded or default data. On a false
    /// return, appData is either unchanged (empty input, decrypt or decode failure, bad root) or a
    /// partly filled new object left by a parser that threw, so callers should not use it after
    /// false.
    /// </summary>
    public static bool FromBytes(byte[] encryptedData, bool isRetrying, ref AppData appData)
    {
		// Check Is The First Install
		if (encryptedData == null || encryptedData.Length == 0) {
			string appVersion = "1.0.2";          
			// Empty input is accepted only once per user identifier: the first time it yields
			// defaults and sets the flag, and any later empty input is treated as lost data and
			// returns false.
			if (IsTheFirstInstallation) {
				AppLogger.Error(string.Format("=*=*=*=*=*=*= Fist App Install: Version={0} =*=*=*=*=*=*=*=", appVersion), "AppData");
				
				// Marks the install as done, because the setter writes 1 whatever value is
				// assigned, so the next empty load fails instead of resetting to defaults.
				IsTheFirstInstallation = false;
                // Default data replaces the caller's object without any parsing.
                appData = CreateDefaultAppData();
                return true;
			} else {
				AppLogger.Error("********** Error: UnExpected Process NULL _OR_ Empty Byte Array ********", "AppData");
				return false;
			}
		}
		
		AppLogger.Info(string.Format("Loading AppData with size: {0} bytes", encryptedData.Length), "AppData");
		
		var dataBytes = new byte[]{};
		var ascii = new ASCIIEncoding();
		var strData = string.Empty;
		
		// A decrypt failure returns false before appData is touched.
		if (!DataEncryptor.Decrypt (encryptedData, out dataBytes)) {

				AppLogger.Error("********** Decrypt Data Error ***************", "AppData");
			
				return false;
		} 
		
		// ASCIIEncoding turns each byte above 127 into '?', so this round trip keeps only ASCII
		// text.
		strData = ascii.GetString (dataBytes);
		
		if (string.IsNullOrEmpty(strData)) {

				AppLogger.Error("********** ASCII Get String Error ***************", "AppData");
			
				return false;
		} 
		
		var success = ParseData(strData, ref appData);

		// Loading saved data also marks the install, so a user who already had a save never gets
		// the first-install defaults later from an empty read.
		if (success && IsTheFirstInstallation) {
			IsTheFirstInstallation = false;
		}
		
		return success;
    }

	/// <summary>
	/// Checks that the JSON root is an object with a "Version" key, then dispatches on that string.
	/// Malformed JSON, a non-string Version or any other exception is caught, logged along with the
	/// raw text, and returns false.
	/// </summary>
	public static bool ParseData(string json, ref AppData appData) {
        AppLogger.Info("App Version= 1.0.2", "AppData");
		try {
			var root = JsonMapper.ToObject (json);
			
			if (root == null || !root.IsObject) {
				
				if (root == null) {
					AppLogger.Error(string.Format("********** ParseData Error: {0} ********", "DATA NULL"), "AppData");
				} else {
					AppLogger.Error(string.Format("********** ParseData Error: {0} ********", "DATA NOT A OBJECT"), "AppData");
					
					AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
					AppLogger.Error(json, "AppData");
				}
				return false;
			}
			// JsonData implements IDictionary, so Contains can test for the key; a missing
			// "Version" then gives a logged false instead of an exception.
			var dataRoot = (IDictionary)root;
			if (!dataRoot.Contains("Version")) {
				
				AppLogger.Error("********** ParseData Error: INVALID_DATA_VERSION ********", "AppData");
				
				AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
				AppLogger.Error(json, "AppData");
				return false;
			}
			// The explicit string cast throws if Version holds another JSON type, and the catch
			// below handles that.
			var dataVersion = (string)root ["Version"];
			
			AppLogger.Info(string.Format("********** App Data Parsed Data Verion={0} *********", dataVersion), "AppData");
			
			switch (dataVersion) {
                case "1.0.0":{
                    var success = ParseData100(root, dataVersion, ref appData);
                    return success;
                    }
				case "1.0.1": {
                    var success = ParseData101(root, dataVersion, ref appData);
                    return success;
                    }
				case "1.0.2": {
                    var success = ParseData102(root, dataVersion, ref appData);
                    return success;
                    }
				// Any unlisted version string, such as a newer one, is parsed with the 1.0.2 field
				// layout and that string is passed through as dataVersion.
				default: {
                    var success = ParseData102(root, dataVersion, ref appData);
                    return success;
                    }
			}
			
		} catch (Exception e) {
			
			AppLogger.Error("********* ParseData Error **********", "AppData");
			AppLogger.Exception(e, "AppData");
			AppLogger.StackTrace(e, "AppData");
			
			AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
			AppLogger.Error(json, "AppData");
			
			return false;
		}
	}

    /// <summary>
    /// Unlike the constructor, this seeds the user with 5 free hearts and one CharaInfo for each
    /// master free character, each with texture 0 selected, and uses SessionData.CreateDefault for
    /// the session.
    /// </summary>
    public static AppData CreateDefaultAppData()
    {
        AppData appData = new AppData();
        appData.UserData = UserData.CreateDefault();
        appData.SessionData = SessionData.CreateDefault();

        appData.Version = "1.0.2";

        return appData;
    }

    /// <summary>
    /// Reads every field with explicit LitJson casts, so a missing key or a value of the wrong JSON
    /// type throws and ends in the catch with false. It then repairs the character lists and the
    /// selected character before it copies the session counters.
    /// </summary>
    public static bool ParseData100(JsonData raw, string dataVersion, ref AppData appData)
    {
		AppLogger.Info("App data going to parse with: ParseData100", "AppData");
		try {
			#region Parse UserData
			// The caller's reference is replaced before any field is read, so an exception leaves
			// the caller holding this partly filled object.
			appData = new AppData();
            var sb = new StringBuilder();
            var userDataNode = raw["UserData"];
            appData.UserData.NickName = (string)userDataNode["NickName"];
            appData.UserData.FreeCoins = (int)userDataNode["FreeCoins"];
            appData.UserData.PaidCoins = (int)userDataNode["PaidCoins"];
            appData.UserData.FreeHearts = (int)userDataNode["FreeHearts"];
            appData.UserData.PaidHearts = (int)userDataNode["PaidHearts"];
            var paidList = userDataNode["PaidCharaList"];
            // Each paid entry becomes a fresh CharaInfo. Entries go straight into the list, not
            // through AddPaidChara, so duplicate Ids in the save are kept.
            for(int i=0; i<paidList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = paidList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    // Repeated texture Ids are dropped: TexIds [2,2,5] is stored as [2,5].
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                int selectedTexId = (int)info["TexId"];
                // A selected texture that is not owned falls back to texture 0. With TexIds [3,4]
                // and TexId 7, AddTex(0) gives [3,4,0] with TexId 0. With TexIds [0,3] and TexId
                // 7, AddTex returns false and does not select, so the next line sets TexId to 0.
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.PaidCharaList.Add(charaInfo);
            }
            sb.AppendLine("PaidList: Have "+appData.UserData.PaidCharaList.Count);
            
            for(int i=0; i<appData.UserData.PaidCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.PaidCharaList[i].ToString());
            }
            AppLogger.Info(sb.ToString(), "AppData");
            

            var freeList = userDataNode["FreeCharaList"];
            // Free entries get the same texture dedupe and fallback as paid entries.
            for(int i=0; i<freeList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = freeList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                int selectedTexId = (int)info["TexId"];
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.FreeCharaList.Add(charaInfo);
            }
            // A new builder, so the free-list log does not repeat the paid list that was already
            // written.
            sb = new StringBuilder();
            
            sb.AppendLine("FreeList: Have "+appData.UserData.FreeCharaList.Count);
            
            for(int i=0; i<appData.UserData.FreeCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.FreeCharaList[i].ToString());
            }
            
            var masterData = CharaMasterData.Instance;
            var charaList = masterData.FreeList();
            
            // The repair runs only when the save holds fewer free characters than the master list.
            // Every master entry is then offered to AddFreeChara, which skips Ids already present,
            // so saved entries keep their textures. For example, 2 saved out of 3 master entries
            // means 1 is added, with texture 0. When the counts already match, nothing is added,
            // even if the Ids differ.
            if (appData.UserData.FreeCharas() < charaList.Count) {
                foreach(var charaData in charaList) {
                    var info = new CharaInfo(charaData);
                    info.AddTex(0);
                    
                    appData.UserData.AddFreeChara(info);
                }
                            
                sb.AppendFormat("******* FreeList: Invalid => Re-Add From MasterDarta *******\n");
                
            }
            
            AppLogger.Info(sb.ToString(), "AppData");

			#endregion
			
			#region Parse SessionData
			sb = new StringBuilder ();
			
			var sessionDataNode = raw["SessionData"];
			
			// Using CharaId
			var usingCharaId = (int)sessionDataNode ["UsingCharaId"];
			
			sb.AppendFormat ("Using CharaId: {0}\n", usingCharaId);
			
			// An unknown character Id is replaced by DefaultFreeCharaId, which takes the first
			// free character or, if the free list is empty, adds the master's first free
			// character.
			if (!appData.UserData.IsHaveChara (usingCharaId)) {
				usingCharaId = appData.UserData.DefaultFreeCharaId ();
				
				sb.AppendFormat ("******* Using CharaId: Invalid => Re-Fix to {0} ********\n",
					usingCharaId);
			}
			AppLogger.Info (sb.ToString (), "AppData");
			
			appData.SessionData.UsingCharaId = usingCharaId;
			appData.SessionData.FriendBattles = (int)sessionDataNode ["FriendBattles"];
			appData.SessionData.FriendWins = (int)sessionDataNode ["FriendWins"];
			appData.SessionData.FHighScore = (int)sessionDataNode ["FHighScore"];
			appData.SessionData.WordBattles = (int)sessionDataNode ["WordBattles"];
			appData.SessionData.WorldWins = (int)sessionDataNode ["WorldWins"];
			appData.SessionData.WHighScore = (int)sessionDataNode ["WHighScore"];
			appData.SessionData.WStreakNext = (int)sessionDataNode ["WStreakNext"];
			appData.SessionData.WStreakWins = (int)sessionDataNode ["WStreakWins"];
			appData.SessionData.FStreakNext = (int)sessionDataNode ["FStreakNext"];
			appData.SessionData.FStreakWins = (int)sessionDataNode ["FStreakWins"];
			appData.SessionData.LastTimeInterval = (long)sessionDataNode ["LastTimeInterval"];
			appData.SessionData.RecoveryTimeInSeconds = (double)sessionDataNode ["RecoveryTimeInSeconds"];
			
			#endregion
			
			AppLogger.Info ("ParseData100 parse finished", "AppData");
			
			// ParseData sends only "1.0.0" here, so on that path the saved LastTimeInterval is
			// discarded and replaced with UTCTime.UnixTime.Ticks, and the version is stamped
			// "1.0.2".
			if (!dataVersion.Equals ("1.0.2")) {
				AppLogger.Error("************* ParseData1.0.0 Success -> Fix LastTimeInterval To Version 1.0.2 **********", "AppData");
				
				appData.Version = "1.0.2";
				appData.SessionData.LastTimeInterval = UTCTime.UnixTime.Ticks;
			}
			
			return true;
			
		} catch (Exception e) {
			
			AppLogger.Error ("***** ParseData100 Error ******", "AppData");
			AppLogger.Exception (e, "AppData");
			AppLogger.StackTrace (e, "AppData");
			
			// Logs the raw tree only when it renders to a non-empty string.
			if (raw != null && !string.IsNullOrEmpty(raw.ToString())) {
				AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
				AppLogger.Error(raw.ToJson(), "AppData");
			}
			return false;
		}
	}
    
	/// <summary>
	/// Runs the same steps as ParseData100, field for field; it differs only in its log text.
	/// ParseData passes it "1.0.1" data.
	/// </summary>
	public static bool ParseData101(JsonData raw, string dataVersion, ref AppData appData) {
		AppLogger.Info("App data going to parse with: ParseData101", "AppData");
		try {
			#region Parse UserData
			// As in ParseData100, the new object reaches the caller at once, so a later exception
			// leaves a partial result in appData.
			appData = new AppData();
            var sb = new StringBuilder();
            var userDataNode = raw["UserData"];
            appData.UserData.NickName = (string)userDataNode["NickName"];
            appData.UserData.FreeCoins = (int)userDataNode["FreeCoins"];
            appData.UserData.PaidCoins = (int)userDataNode["PaidCoins"];
            appData.UserData.FreeHearts = (int)userDataNode["FreeHearts"];
            appData.UserData.PaidHearts = (int)userDataNode["PaidHearts"];
            var paidList = userDataNode["PaidCharaList"];
            for(int i=0; i<paidList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = paidList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                // Same fallback as in the other parsers: an unowned selected texture makes texture
                // 0 owned and selected.
                int selectedTexId = (int)info["TexId"];
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.PaidCharaList.Add(charaInfo);
            }
            sb.AppendLine("PaidList: Have "+appData.UserData.PaidCharaList.Count);
            
            for(int i=0; i<appData.UserData.PaidCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.PaidCharaList[i].ToString());
            }
            AppLogger.Info(sb.ToString(), "AppData");
            

            var freeList = userDataNode["FreeCharaList"];
            for(int i=0; i<freeList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = freeList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                int selectedTexId = (int)info["TexId"];
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.FreeCharaList.Add(charaInfo);
            }
            sb = new StringBuilder();
            
            sb.AppendLine("FreeList: Have "+appData.UserData.FreeCharaList.Count);
            
            for(int i=0; i<appData.UserData.FreeCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.FreeCharaList[i].ToString());
            }
            
            var masterData = CharaMasterData.Instance;
            var charaList = masterData.FreeList();
            
            // Tops up the free list from master data only when the saved free count is below the
            // master count; duplicate Ids are skipped by AddFreeChara.
            if (appData.UserData.FreeCharas() < charaList.Count) {
                foreach(var charaData in charaList) {
                    var info = new CharaInfo(charaData);
                    info.AddTex(0);
                    
                    appData.UserData.AddFreeChara(info);
                }
                            
                sb.AppendFormat("******* FreeList: Invalid => Re-Add From MasterDarta *******\n");
                
            }
            
            AppLogger.Info(sb.ToString(), "AppData");

			#endregion
			
			#region Parse SessionData
			sb = new StringBuilder ();
			
			var sessionDataNode = raw["SessionData"];
			
			// Using CharaId
			var usingCharaId = (int)sessionDataNode ["UsingCharaId"];
			
			sb.AppendFormat ("Using CharaId: {0}\n", usingCharaId);
			
			// The session's character must exist in the free or paid list; otherwise the default
			// free character is used.
			if (!appData.UserData.IsHaveChara (usingCharaId)) {
				usingCharaId = appData.UserData.DefaultFreeCharaId ();
				
				sb.AppendFormat ("******* Using CharaId: Invalid => Re-Fix to {0} ********\n",
					usingCharaId);
			}
			AppLogger.Info (sb.ToString (), "AppData");
			
			appData.SessionData.UsingCharaId = usingCharaId;
			appData.SessionData.FriendBattles = (int)sessionDataNode ["FriendBattles"];
			appData.SessionData.FriendWins = (int)sessionDataNode ["FriendWins"];
			appData.SessionData.FHighScore = (int)sessionDataNode ["FHighScore"];
			appData.SessionData.WordBattles = (int)sessionDataNode ["WordBattles"];
			appData.SessionData.WorldWins = (int)sessionDataNode ["WorldWins"];
			appData.SessionData.WHighScore = (int)sessionDataNode ["WHighScore"];
			appData.SessionData.WStreakNext = (int)sessionDataNode ["WStreakNext"];
			appData.SessionData.WStreakWins = (int)sessionDataNode ["WStreakWins"];
			appData.SessionData.FStreakNext = (int)sessionDataNode ["FStreakNext"];
			appData.SessionData.FStreakWins = (int)sessionDataNode ["FStreakWins"];
			appData.SessionData.LastTimeInterval = (long)sessionDataNode ["LastTimeInterval"];
			appData.SessionData.RecoveryTimeInSeconds = (double)sessionDataNode ["RecoveryTimeInSeconds"];
			
			#endregion
			
			AppLogger.Info ("ParseData101 parse finished", "AppData");
			
			
			// Reached with "1.0.1" from ParseData, so these saves also get a fresh
			// LastTimeInterval and the "1.0.2" version.
			if (!dataVersion.Equals ("1.0.2")) {
				AppLogger.Error("************* ParseData1.0.1 Success -> Fix LastTimeInterval To Version 1.0.2 **********", "AppData");
				
				appData.Version = "1.0.2";
				appData.SessionData.LastTimeInterval = UTCTime.UnixTime.Ticks;
			}
			
			return true;
			
		} catch (Exception e) {
			
			AppLogger.Error ("***** ParseData101 Error ******", "AppData");
			AppLogger.Exception (e, "AppData");
			AppLogger.StackTrace (e, "AppData");
			
			if (raw != null && !string.IsNullOrEmpty(raw.ToString())) {
				AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
				AppLogger.Error(raw.ToJson(), "AppData");
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Same field layout and repairs as ParseData100. Unlike the older parsers, it keeps the saved
	/// LastTimeInterval, and ParseData also uses it for any unrecognized version string.
	/// </summary>
	public static bool ParseData102(JsonData raw, string dataVersion, ref AppData appData) {
		AppLogger.Info("App data going to parse with: ParseData102", "AppData");
		try {
			#region Parse UserData
			// Version comes from the constructor as "1.0.2", whatever dataVersion holds.
			appData = new AppData();
            var sb = new StringBuilder();
            var userDataNode = raw["UserData"];
            appData.UserData.NickName = (string)userDataNode["NickName"];
            appData.UserData.FreeCoins = (int)userDataNode["FreeCoins"];
            appData.UserData.PaidCoins = (int)userDataNode["PaidCoins"];
            appData.UserData.FreeHearts = (int)userDataNode["FreeHearts"];
            appData.UserData.PaidHearts = (int)userDataNode["PaidHearts"];
            var paidList = userDataNode["PaidCharaList"];
            for(int i=0; i<paidList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = paidList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                int selectedTexId = (int)info["TexId"];
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.PaidCharaList.Add(charaInfo);
            }
            sb.AppendLine("PaidList: Have "+appData.UserData.PaidCharaList.Count);
            
            for(int i=0; i<appData.UserData.PaidCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.PaidCharaList[i].ToString());
            }
            AppLogger.Info(sb.ToString(), "AppData");
            

            var freeList = userDataNode["FreeCharaList"];
            for(int i=0; i<freeList.Count; ++i) {
                var charaInfo = new CharaInfo();
                
                var info = freeList[i];
                charaInfo.Id = (int)info["Id"];
                var texIds = info["TexIds"];
                for(int j=0; j<texIds.Count; ++j) {
                    int texId = (int)texIds[j];
                    if (!charaInfo.IsHaveTex(texId)) {
                        charaInfo.TexIds.Add(texId);
                    }
                }
                int selectedTexId = (int)info["TexId"];
                if (!charaInfo.IsHaveTex(selectedTexId)) {
					charaInfo.AddTex(0);
                    charaInfo.TexId = 0;
                } else {
                    charaInfo.TexId = selectedTexId;
                }
                appData.UserData.FreeCharaList.Add(charaInfo);
            }
            sb = new StringBuilder();
            
            sb.AppendLine("FreeList: Have "+appData.UserData.FreeCharaList.Count);
            
            for(int i=0; i<appData.UserData.FreeCharaList.Count; ++i) {
                sb.AppendLine(appData.UserData.FreeCharaList[i].ToString());
            }
            
            var masterData = CharaMasterData.Instance;
            var charaList = masterData.FreeList();
            
            // The same master-data top-up as the older parsers, so a new master free character is
            // granted when the save holds fewer free characters than the master list.
            if (appData.UserData.FreeCharas() < charaList.Count) {
                foreach(var charaData in charaList) {
                    var info = new CharaInfo(charaData);
                    info.AddTex(0);
                    
                    appData.UserData.AddFreeChara(info);
                }
                            
                sb.AppendFormat("******* FreeList: Invalid => Re-Add From MasterDarta *******\n");
                
            }
            
            AppLogger.Info(sb.ToString(), "AppData");

			#endregion
			
			#region Parse SessionData
			sb = new StringBuilder ();
			
			var sessionDataNode = raw["SessionData"];
			
			// Using CharaId
			var usingCharaId = (int)sessionDataNode ["UsingCharaId"];
			
			sb.AppendFormat ("Using CharaId: {0}\n", usingCharaId);
			
			// Keeps the saved character only if the user owns it in the free or paid list.
			if (!appData.UserData.IsHaveChara (usingCharaId)) {
				usingCharaId = appData.UserData.DefaultFreeCharaId ();
				
				sb.AppendFormat ("******* Using CharaId: Invalid => Re-Fix to {0} ********\n",
					usingCharaId);
			}
			AppLogger.Info (sb.ToString (), "AppData");
			
			appData.SessionData.UsingCharaId = usingCharaId;
			appData.SessionData.FriendBattles = (int)sessionDataNode ["FriendBattles"];
			appData.SessionData.FriendWins = (int)sessionDataNode ["FriendWins"];
			appData.SessionData.FHighScore = (int)sessionDataNode ["FHighScore"];
			appData.SessionData.WordBattles = (int)sessionDataNode ["WordBattles"];
			appData.SessionData.WorldWins = (int)sessionDataNode ["WorldWins"];
			appData.SessionData.WHighScore = (int)sessionDataNode ["WHighScore"];
			appData.SessionData.WStreakNext = (int)sessionDataNode ["WStreakNext"];
			appData.SessionData.WStreakWins = (int)sessionDataNode ["WStreakWins"];
			appData.SessionData.FStreakNext = (int)sessionDataNode ["FStreakNext"];
			appData.SessionData.FStreakWins = (int)sessionDataNode ["FStreakWins"];
			// The saved tick value is kept as is, with no reset.
			appData.SessionData.LastTimeInterval = (long)sessionDataNode ["LastTimeInterval"];
			appData.SessionData.RecoveryTimeInSeconds = (double)sessionDataNode ["RecoveryTimeInSeconds"];
			
			#endregion
			
			AppLogger.Info ("ParseData102 parse finished", "AppData");
			
			
			if (!dataVersion.Equals ("1.0.2")) {
				
			}
			
			return true;
			
		} catch (Exception e) {
			
			AppLogger.Error ("***** ParseData102 Error ******", "AppData");
			AppLogger.Exception (e, "AppData");
			AppLogger.StackTrace (e, "AppData");
			
			if (raw != null && !string.IsNullOrEmpty(raw.ToString())) {
				AppLogger.Error(string.Format("========== RAW DATA ===================="), "AppData");
				AppLogger.Error(raw.ToJson(), "AppData");
			}
			
			return false;
		}
	}
}
