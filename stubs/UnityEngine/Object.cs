// Stand-in for Unity's UnityEngine.Object (headless): names, instance ids, `== null` after Destroy,
// Instantiate (clones a hierarchy and remaps references inside it), Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal readonly int _id = ++_nextId;
		internal bool _destroyed;
		string _name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		public int GetInstanceID() { return _id; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other)
		{
			var o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return Same(this, o);
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool Same(Object a, Object b)
		{
			bool an = (object)a == null, bn = (object)b == null;
			if (an && bn) return true;
			if (bn) return a._destroyed;
			if (an) return b._destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) { return Same(a, b); }
		public static bool operator !=(Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o._destroyed; }

		// ---- Destroy ----
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null || obj._destroyed) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so an asset such as a loaded material is destroyed
		/// like a scene object; Unity refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if ((object)obj == null || obj._destroyed) return;
			Engine.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._dontDestroy = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindAll(type, false).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T), false).Cast<T>().ToArray(); }

		// ---- Instantiate ----
		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null) {
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				// Every instance field is copied here, private and [NonSerialized] ones included;
				// Unity clones a ScriptableObject through serialization, so such fields start from
				// their initial values there.
				CopyFields(original, copy, original.GetType(), null, true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(go, null, map);
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, c.GetType(), map, !(c is MonoBehaviour) || IsEngineType(c.GetType()));
			clone.name = go.name + "(Clone)";
			if (position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation.Value; }
			Engine.Created(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name, false);
			dst._activeSelf = src._activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			map[src] = dst;
			var st = src.transform; var dt = dst.transform;
			map[st] = dt;
			dt.SetParentRaw(parent);
			dt._localPosition = st._localPosition; dt._localRotation = st._localRotation; dt._localScale = st._localScale;
			foreach (var c in src._components)
				if (!(c is Transform)) {
					var nc = dst.AddRaw(c.GetType());
					if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
					map[c] = nc;
				}
			foreach (var child in st._children.ToArray()) CloneTree(child.gameObject, dt, map);
			return dst;
		}

		internal static bool IsEngineType(Type t) { return t.Namespace == "UnityEngine"; }

		// Fields Unity serializes: public or [SerializeField], not static, not [NonSerialized].
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		// Types Unity serializes in a script's field.
		static bool SerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && SerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && IsEngineType(t)) return true;
			return !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		// Engine components and assets keep all their state; scripts copy their serialized fields (deep, as Unity does).
		internal static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, bool all)
		{
			foreach (var f in Fields(type)) {
				if (f.IsStatic || f.IsLiteral) continue;
				if (!all && !(IsSerialized(f) && SerializableType(f.FieldType))) continue;
				f.SetValue(dst, CopyValue(f.GetValue(src), map, all, 0));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map != null && map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// Past depth 7 the value is returned as it is, so the clone shares that object with
			// the original; Unity's serializer never shares a plain class instance between two
			// objects: it writes a separate copy or leaves deeper levels out.
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 7) return v;
			if (v is Array a) {
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, all, depth + 1), i);
				return na;
			}
			if (v is IList list && t.IsGenericType) {
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in list) nl.Add(CopyValue(e, map, all, depth + 1));
				return nl;
			}
			if (v is IDictionary d && t.IsGenericType) {
				var nd = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in d) nd[e.Key] = CopyValue(e.Value, map, all, depth + 1);
				return nd;
			}
			if (all || t.IsValueType && IsEngineType(t)) return v;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
			CopyFields(v, copy, t, map, false);
			return copy;
		}
	}
}
