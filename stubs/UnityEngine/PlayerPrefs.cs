// Stand-in for Unity's PlayerPrefs (headless): a JSON file in Engine.DataDir, written on Save and on each Set.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> _prefs;

		static string FilePath { get { return Path.Combine(Engine.DataDir, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (_prefs != null) return _prefs;
				_prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					var data = JsonMapper.ToObject(File.ReadAllText(FilePath));
					foreach (var key in data.Keys) {
						var v = data[key];
						_prefs[key] = v.IsString ? (object)(string)v : v.IsInt ? (object)(int)v : v.IsLong ? (object)(int)(long)v : (object)(float)(double)v;
					}
				}
				return _prefs;
			}
		}

		static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		/// <summary>
		/// Each Set rewrites the whole file at once; Unity keeps changes in memory until Save or
		/// application quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		/// <summary>
		/// DeleteKey and DeleteAll also write the file straight away, which Unity leaves to Save or
		/// quit.
		/// </summary>
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }

		public static void Save()
		{
			var data = new JsonData();
			data.SetJsonType(JsonType.Object);
			foreach (var p in Prefs) {
				if (p.Value is float f) data[p.Key] = (double)f;
				else if (p.Value is int i) data[p.Key] = i;
				else data[p.Key] = (string)p.Value;
			}
			Directory.CreateDirectory(Engine.DataDir);
			File.WriteAllText(FilePath, data.ToJson());
		}

		internal static void Reset() { _prefs = null; }
	}
}
