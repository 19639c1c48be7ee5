/*
 * Appends timestamped comma-separated lines to three log files under the persistent data path, and
 * gathers them, together with device, user and wallet details, into text for a support message.
 * Error, Exception, StackTrace, Warning, Info and WriteError all go through WriteEntry into the
 * error file, while shop and result entries have their own writers and files. Every writer ends in
 * WriteToFile, which starts a file over once it has passed the size limit. ReadBody builds a
 * device and user header, and ReadLast combines the logs and user data into another file and
 * returns that file's path.
 */
using UnityEngine;
using System.Text;
using Beltelio;

public class AppLogger : Singleton<AppLogger> {
	public const string LOG_TEMP_FILE = "LOG_TEMP_FILE.TXT";
	public const string ERROR_TEMP_FILE = "ERROR_LOGFILE.TXT";
    public const string SHOP_TEMP_FILE = "SHOP_LOGFILE.TXT";
    public const string GAME_TEMP_FILE = "GAME_LOGFILE.TXT";

	/// <summary>
	/// Size in bytes above which WriteToFile deletes a log before writing; 524288 is 512 × 1024.
	/// </summary>
	public const long FILE_SIZE_LIMIT = 524288; // 0.5MB 524288

	public static string ReadBody {
		get {
			StringBuilder s = new StringBuilder();
			s.AppendLine();

			s.AppendFormat ("--------------------- SYSTEM INFO -----------------------\n");
			s.AppendFormat ("{0}\t{1}\n", "Device Model", SystemInfo.deviceModel);
			s.AppendFormat ("{0}\t{1}\n", "Device Name", SystemInfo.deviceName);
			s.AppendFormat ("{0}\t{1}\n", "Device Identifier", SystemInfo.deviceUniqueIdentifier);
			s.AppendFormat ("{0}\t{1}\n", "Device OS", SystemInfo.operatingSystem);

			s.AppendFormat ("\n--------------------- USER INFO -----------------------\n");
			s.AppendFormat("{0}\t{1}\n", "User DisplayName", ApplicationLogic.Instance.UserDisplayName);
			s.AppendFormat("{0}\t{1}\n", "User Identifier", ApplicationLogic.Instance.UserIdentifier);
			s.AppendLine();

			return s.ToString();
		}
	}

	/// <summary>
	/// Reads the error log, then the shop log, then user data, then the game log, writes the
	/// combined text to LOG_TEMP_FILE and returns its full path. A missing log leaves only its
	/// section heading. Any exception is logged and yields an empty string, which the support
	/// window treats as no attachment.
	/// </summary>
	public static string ReadLast {
		get {
			string fpath = Application.persistentDataPath + "/" + LOG_TEMP_FILE;
			string errorLogPath = Application.persistentDataPath + "/" + ERROR_TEMP_FILE;
            string shopLogPath = Application.persistentDataPath + "/" + SHOP_TEMP_FILE;
            string gameLogPath = Application.persistentDataPath + "/" + GAME_TEMP_FILE;
			StringBuilder s = new StringBuilder();

			try {
				s.AppendFormat("--------------------- ERROR LOG -----------------------\n");
				var errlog = new System.IO.FileInfo(errorLogPath);
				if (errlog.Exists) {
					using (System.IO.StreamReader sr = System.IO.File.OpenText(errorLogPath)) {
						string l = string.Empty;
						while ((l = sr.ReadLine()) != null) {
							s.AppendLine(l);
						}
					}
				}

                s.AppendFormat("----------------- SHOP & PURCHASE LOG ---------------------\n");
                var shoplog = new System.IO.FileInfo(shopLogPath);
                if (shoplog.Exists)
                {
                    using (System.IO.StreamReader sr = System.IO.File.OpenText(shopLogPath))
                    {
                        string l = string.Empty;
                        while ((l = sr.ReadLine()) != null)
                        {
                            s.AppendLine(l);
                        }
                    }
                }

				// These lookups sit inside the try, so a missing loader or data object also ends
				// in the empty-string result instead of throwing to the caller.
				UserData userdata = Singleton<ApplicationDataLoader>.Instance.AppData.UserData;
				SessionData sessiondata = Singleton<ApplicationDataLoader>.Instance.AppData.SessionData;
				s.AppendFormat("----------------- USER DATA ---------------------\n");
				s.AppendFormat("{0}\t{1}\n", "Free Hearts", userdata.FreeHearts);
				s.AppendFormat("{0}\t{1}\n", "Paid Hearts", userdata.PaidHearts);
				s.AppendFormat("{0}\t{1}\n", "Free Coin", userdata.FreeCoins);
				s.AppendFormat("{0}\t{1}\n", "Paid Coin", userdata.PaidCoins);
				s.AppendFormat("{0}\t{1}\n", "Using CharaId", sessiondata.UsingCharaId);

				var gamelog = new System.IO.FileInfo(gameLogPath);
				s.AppendFormat("----------------- SESSION DATA ---------------------\n");
				if (gamelog.Exists)
				{
					using (System.IO.StreamReader sr = System.IO.File.OpenText(gameLogPath))
					{
						string l = string.Empty;
						while ((l = sr.ReadLine()) != null)
						{
							s.AppendLine(l);
						}
					}
				}

				// The file is overwritten on every read, so it holds only the latest snapshot.
				System.IO.File.WriteAllText(fpath, s.ToString());
				return fpath;
			}
			catch (System.Exception ex) {
				Debug.LogError(ex.ToString());
			}
			return string.Empty;
		}
	}

	public static void WriteError(ErrorCode code, string module) {
		WriteEntry(code.ToString(), "error", module);
	}

	public static void Error(string message, string module) {
		AppLogger.WriteEntry (message, "error", module);
	}

	public static void Exception(System.Exception ex, string module) {
		AppLogger.WriteEntry (ex.Message, "exception", module);
	}

	public static void StackTrace(System.Exception ex, string module) {
		AppLogger.WriteEntry (ex.StackTrace, "exception", module);
	}

	public static void Warning(string message, string module) {
		AppLogger.WriteEntry (message, "warning", module);
	}

	public static void Info(string message, string module) {
		AppLogger.WriteEntry (message, "info", module);
	}

	/// <summary>
	/// Builds time,type,module,message with the local time formatted as yyyy-MM-dd HH:mm:ss. For
	/// example, Warning("timeout", "net") becomes a line ending in ,warning,net,timeout.
	/// </summary>
	private static void WriteEntry(string message, string type, string module) {
		var text = string.Format ("{0},{1},{2},{3}", 
		                          System.DateTime.Now.ToString ("yyyy-MM-dd HH:mm:ss"), 
		                          type, module, message);
		AppLogger.WriteToFile (text, AppLogger.ERROR_TEMP_FILE);
	}

    public static void WriteShopItemEntry(string message)
    {
        var text = string.Format("{0},{1},{2},{3}",
                                  System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                  "info", "shop", message);
        AppLogger.WriteToFile(text, AppLogger.SHOP_TEMP_FILE);
    }

    public static void WriteResultEntry(string message)
    {
        var text = string.Format("{0},{1},{2},{3}",
                                  System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                  "info", "result", message);
        AppLogger.WriteToFile(text, AppLogger.GAME_TEMP_FILE);
    }

	/// <summary>
	/// Creates the file if it is absent, recreates it when its length already exceeds
	/// FILE_SIZE_LIMIT, and appends otherwise. The size check happens before writing: a 524289-byte
	/// file is cleared, while a 524288-byte file still gets one more entry. Any IO failure is
	/// swallowed, so logging never throws to callers and a failed entry is simply lost.
	/// </summary>
	private static void WriteToFile(string text, string name) {
        try {
            string fpath = Application.persistentDataPath + "/" + name;
            var fileInfo = new System.IO.FileInfo(fpath);
            if (!fileInfo.Exists) {
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(fpath)) {
                    sw.WriteLine(text);
                    sw.Flush();
                    sw.Close();
                }
            }
            else if (fileInfo.Length > FILE_SIZE_LIMIT) {
                fileInfo.Delete();
                using (System.IO.StreamWriter sw = System.IO.File.CreateText(fpath)) {
                    sw.WriteLine(text);
                    sw.Flush();
                    sw.Close();
                }
            }
            else {
                using (System.IO.StreamWriter sw = System.IO.File.AppendText(fpath)) {
                    sw.WriteLine(text);
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        catch (System.Exception) {
            // ignore
        }
	}
}
