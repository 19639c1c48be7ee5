// Stand-in for Unity's Resources, TextAsset and ScriptableObject (headless). Assets come from the
// folder Engine.ResourcesDir: a TextAsset from a file (its name with or without extension), a
// ScriptableObject from a JSON file of its fields, textures, sounds and materials as blank
// placeholders named after an existing file; GameObject and component prefabs from the host's
// prefab builders (Engine.Prefabs). Anything missing is null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using LitJson;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] _bytes = new byte[0];
		public byte[] bytes { get { return _bytes; } }
		public string text
		{
			get
			{
				var s = Encoding.UTF8.GetString(_bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = Make(type);
			Wake(o);
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal static ScriptableObject Make(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = "";
			return o;
		}
		internal static void Wake(ScriptableObject o)
		{
			foreach (var message in new[] { "Awake", "OnEnable" }) {
				var m = o.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m == null) continue;
				try { m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly string[] TextExt = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static readonly string[] ImageExt = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp", ".tif", ".exr" };
		static readonly string[] SoundExt = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance ?? typeof(Object);
			// The type is part of the key, so Load("a") and Load<TextAsset>("a") give two separate
			// objects for one file; Unity hands back the same asset.
			var key = type.FullName + ":" + path;
			Object o;
			if (_cache.TryGetValue(key, out o) && o) return o;
			o = LoadPrefab(path, type);
			if (o == null) {
				var file = FindFile(path);
				if (file != null) o = FromFile(file, type, Path.GetFileName(path));
			}
			if (o != null) _cache[key] = o;
			return o;
		}

		static Object LoadPrefab(string path, Type type)
		{
			if (type != typeof(Object) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return null;
			var t = Engine.Template(path);
			if (t == null) return null;
			return type == typeof(Object) || type == typeof(GameObject) ? t : t.GetComponent(type);
		}

		// A file under ResourcesDir whose name is the path's last part, with or without its extension.
		static string FindFile(string path)
		{
			var dir = Path.Combine(Engine.ResourcesDir, Path.GetDirectoryName(path) ?? "");
			var name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			// A path that ends in its extension is found as well; Unity's Load finds nothing for
			// such a path.
			var exact = Path.Combine(dir, name);
			if (File.Exists(exact)) return exact;
			// Only the first match in ordinal order is tried, whatever type was asked for: with
			// icon.png and icon.txt, Load<TextAsset>("icon") reads icon.png as text, where Unity
			// picks the file of the asked type.
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
				.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
		}

		// An asset of a bundle file's entry, typed by the entry's extension.
		internal static Object FromBytes(byte[] bytes, string entry)
		{
			var name = Path.GetFileNameWithoutExtension(entry);
			if (TextExt.Contains(Path.GetExtension(entry).ToLowerInvariant())) return new TextAsset { name = name, _bytes = bytes };
			return FromFile(entry, typeof(Object), name);
		}

		static Object FromFile(string file, Type type, string name)
		{
			var ext = Path.GetExtension(file).ToLowerInvariant();
			if (type == typeof(Object)) {
				if (ImageExt.Contains(ext)) type = typeof(Texture2D);
				else if (SoundExt.Contains(ext)) type = typeof(AudioClip);
				else if (ext == ".mat") type = typeof(Material);
				else if (TextExt.Contains(ext)) type = typeof(TextAsset);
				else return null;
			}
			if (type == typeof(TextAsset)) return new TextAsset { name = name, _bytes = File.ReadAllBytes(file) };
			if (typeof(ScriptableObject).IsAssignableFrom(type)) {
				var so = ScriptableObject.Make(type);
				so.name = name;
				Json.Fill(so, JsonMapper.ToObject(File.ReadAllText(file)));
				ScriptableObject.Wake(so);
				return so;
			}
			if (type == typeof(Texture) || type == typeof(Texture2D)) return Blank(typeof(Texture2D), name);
			if (type == typeof(AudioClip) || type == typeof(Material)) return Blank(type, name);
			return null;
		}

		static Object Blank(Type type, string name)
		{
			var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length).First();
			var o = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
			o.name = name;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			var list = new List<Object>();
			var prefix = path.TrimEnd('/') + "/";
			foreach (var p in Engine.PrefabPaths.ToArray())
				if (p.StartsWith(prefix, StringComparison.Ordinal)) {
					var o = Load(p, systemTypeInstance);
					if (o != null) list.Add(o);
				}
			var dir = Path.Combine(Engine.ResourcesDir, path);
			if (Directory.Exists(dir))
				foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)) {
					var rel = Path.GetRelativePath(Engine.ResourcesDir, f);
					rel = Path.Combine(Path.GetDirectoryName(rel), Path.GetFileNameWithoutExtension(rel)).Replace('\\', '/');
					var o = Load(rel, systemTypeInstance);
					if (o != null && !list.Contains(o)) list.Add(o);
				}
			return list.ToArray();
		}

		/// <summary>
		/// Always null, as in a built player; the Unity editor loaded the asset at that project
		/// path.
		/// </summary>
		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.FindAll(type, true).Concat(_cache.Values.Where(o => o && type.IsInstanceOfType(o) && !(o is GameObject || o is Component))).Distinct().ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			// Every cached asset is forgotten, used or not, and nothing is destroyed, so a later
			// Load builds a new object; Unity unloads only unreferenced assets, over later frames.
			foreach (var key in _cache.Where(p => !(p.Value is GameObject || p.Value is Component)).Select(p => p.Key).ToList()) _cache.Remove(key);
			return new AsyncOperation { _done = true };
		}
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in _cache.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToList()) _cache.Remove(key);
		}

		internal static void Reset() { _cache.Clear(); }
	}

	// Fills an object's serialized fields from JSON, as Unity fills an asset from its file.
	static class Json
	{
		internal static void Fill(object target, JsonData data)
		{
			if (data == null || !data.IsObject) return;
			for (var t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Object.IsSerialized(f) && data.Keys.Contains(f.Name))
						f.SetValue(target, Convert(data[f.Name], f.FieldType));
		}

		static object Convert(JsonData d, Type type)
		{
			if (d == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return d.IsString ? (string)d : d.ToJson();
			if (type.IsEnum) return d.IsString ? Enum.Parse(type, (string)d) : Enum.ToObject(type, (long)Number(d));
			if (type == typeof(bool)) return d.IsBoolean ? (bool)d : Number(d) != 0;
			if (type.IsPrimitive) return System.Convert.ChangeType(d.IsString ? double.Parse((string)d, System.Globalization.CultureInfo.InvariantCulture) : Number(d), type);
			if (type.IsArray) {
				var a = Array.CreateInstance(type.GetElementType(), d.IsArray ? d.Count : 0);
				for (int i = 0; i < a.Length; i++) a.SetValue(Convert(d[i], type.GetElementType()), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var l = (IList)Activator.CreateInstance(type);
				if (d.IsArray) for (int i = 0; i < d.Count; i++) l.Add(Convert(d[i], type.GetGenericArguments()[0]));
				return l;
			}
			// A field holding a Unity object stays null; Unity would set it to the asset the file
			// refers to.
			if (typeof(Object).IsAssignableFrom(type)) return null;
			var o = Activator.CreateInstance(type, true);
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Object.IsSerialized(f) && d.IsObject && d.Keys.Contains(f.Name))
						f.SetValue(o, Convert(d[f.Name], f.FieldType));
			return o;
		}

		static double Number(JsonData d)
		{
			if (d.IsInt) return (int)d;
			if (d.IsLong) return (long)d;
			if (d.IsDouble) return (double)d;
			if (d.IsBoolean) return (bool)d ? 1 : 0;
			return 0;
		}
	}
}
