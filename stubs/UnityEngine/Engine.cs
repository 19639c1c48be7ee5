// Host interface of the headless UnityEngine stand-in (not a Unity type): what the Unity player
// itself does. It runs the frame loop and the script lifecycle (Awake, OnEnable, Start, FixedUpdate,
// Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, Destroy), loads scenes from the
// host's builders and prefabs from the host's prefab builders, and holds the settings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();
		public static bool QuitRequested;
		// The device's network switched off by the host (`network off`): Application.internetReachability.
		public static bool Offline;
		public static string DataDir, ServerUrl, ResourcesDir;

		static Engine() { ReadSettings(); }

		static void ReadSettings()
		{
			DataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
			if (string.IsNullOrEmpty(DataDir)) DataDir = Path.Combine(Directory.GetCurrentDirectory(), "data");
			ServerUrl = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(ServerUrl)) ServerUrl = null;
			ResourcesDir = Path.Combine(AppContext.BaseDirectory, "Resources");
		}

		// GAME_SERVER takes the place of the scheme, host and port the code names; path and query stay.
		public static string Redirect(string url)
		{
			if (ServerUrl == null) return url;
			Uri u;
			if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
			return ServerUrl.TrimEnd('/') + u.PathAndQuery;
		}

		// ---------------- objects ----------------
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<List<GameObject>> _builds = new List<List<GameObject>>();
		internal static GameObject _holder;   // inactive parent of the prefab templates
		static int _seq;

		internal static void Register(GameObject go)
		{
			_objects.Add(go);
			if (_builds.Count > 0) { go._pending = true; _builds[_builds.Count - 1].Add(go); }
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (var g in _objects.ToArray())
				if (!g._destroyed && !IsTemplate(g)) yield return g;
		}
		static bool IsTemplate(GameObject g)
		{
			var r = g._transform.root.gameObject;
			return _holder != null && r == _holder;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
		{
			foreach (var g in LiveObjects()) {
				if (!includeInactive && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g._components.ToArray())
					if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static int OrderOf(Type t) { int o; return ExecutionOrder.TryGetValue(t, out o) ? o : 0; }
		static int Compare(MonoBehaviour a, MonoBehaviour b) { return a._order != b._order ? a._order.CompareTo(b._order) : a._seq.CompareTo(b._seq); }

		internal static void AddBehaviour(MonoBehaviour mb)
		{
			mb._seq = ++_seq;
			mb._order = OrderOf(mb.GetType());
			int i = _behaviours.Count;
			while (i > 0 && Compare(_behaviours[i - 1], mb) > 0) i--;
			_behaviours.Insert(i, mb);
		}

		internal static Type FindType(string name)
		{
			// The scripts' own assembly first (it holds this stand-in), then the others.
			foreach (var a in new[] { typeof(Engine).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies())) {
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types) if (t.Name == name || t.FullName == name) return t;
			}
			return null;
		}

		// ---------------- messages ----------------
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] ms;
			if (_methods.TryGetValue(key, out ms)) return ms;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return _methods[key] = list.ToArray();
		}

		// The method a message reaches: with one parameter when a value is given and fits, else none.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			var ms = Methods(type, name);
			if (value != null)
				foreach (var m in ms) if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m;
			foreach (var m in ms) if (m.GetParameters().Length == 0) return m;
			foreach (var m in ms) if (m.GetParameters().Length == 1 && value == null) return m;
			return null;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object value)
		{
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				var pt = m.GetParameters()[0].ParameterType;
				args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		static object Message(MonoBehaviour mb, string name, object value = null)
		{
			var m = FindMethod(mb.GetType(), name, value);
			return m == null ? null : Call(mb, m, value);
		}

		internal static void SendMessage(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var g in targets) {
				if (!g.activeInHierarchy) continue;
				foreach (var c in g._components.ToArray()) {
					var mb = c as MonoBehaviour;
					if (mb == null || mb._destroyed) continue;
					var m = FindMethod(mb.GetType(), name, value);
					if (m == null) continue;
					received = true;
					Call(mb, m, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---------------- lifecycle ----------------
		static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();

		internal static void Activate(MonoBehaviour mb)
		{
			if (mb._destroyed) return;
			if (!mb._awoken) {
				mb._awoken = true;
				Message(mb, "Awake");
			}
			if (!mb._destroyed && mb._enabled && !mb._onEnabled && mb._gameObject.activeInHierarchy) {
				mb._onEnabled = true;
				Message(mb, "OnEnable");
				if (!mb._started) _startQueue.Add(mb);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb._onEnabled) return;
			mb._onEnabled = false;
			Message(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb._gameObject._pending || !mb._awoken) return;
			if (mb._enabled) Activate(mb); else Disable(mb);
		}

		static List<GameObject> Tree(GameObject root, bool activeOnly)
		{
			var list = new List<GameObject>();
			void Walk(GameObject g)
			{
				if (activeOnly && !g._activeSelf) return;
				list.Add(g);
				foreach (var t in g._transform._children.ToArray()) Walk(t.gameObject);
			}
			Walk(root);
			return list;
		}

		static IEnumerable<MonoBehaviour> Scripts(IEnumerable<GameObject> gos)
		{
			return gos.SelectMany(g => g._components.OfType<MonoBehaviour>()).ToList();
		}

		// The root's activeInHierarchy changed.
		internal static void ActiveChanged(GameObject root, bool nowActive)
		{
			if (nowActive) {
				foreach (var mb in Scripts(Tree(root, true).Where(g => !g._pending)))
					if (mb._gameObject.activeInHierarchy) Activate(mb);
			} else {
				foreach (var mb in Scripts(Tree(root, false))) {
					Disable(mb);
					StopRoutines(mb, r => true);
				}
			}
		}

		// Objects made by a scene or prefab builder (or cloned from a template while one runs) wait for
		// their placeholders; then their scripts get Awake/OnEnable in execution order.
		static List<GameObject> Build(Func<GameObject> builder, out GameObject result)
		{
			var made = new List<GameObject>();
			_builds.Add(made);
			result = null;
			try { result = builder(); }
			catch (Exception e) { Debug.LogException(e); }
			foreach (var mb in Scripts(made.Where(g => !g._destroyed)))
				Fill(mb, 0, new HashSet<Type> { mb.GetType() });
			_builds.RemoveAt(_builds.Count - 1);
			foreach (var g in made) g._pending = false;
			return made;
		}

		static void AwakeAll(List<GameObject> made)
		{
			var scripts = Scripts(made.Where(g => !g._destroyed)).ToList();
			scripts.Sort(Compare);
			foreach (var mb in scripts) if (mb._gameObject.activeInHierarchy) Activate(mb);
		}

		// Called by Instantiate once the clone's fields are set.
		internal static void Created(GameObject clone)
		{
			if (!clone._pending && clone.activeInHierarchy) ActiveChanged(clone, true);
		}

		// ---------------- placeholders ----------------
		const int PlaceholderDepth = 4;

		public static void FillPlaceholders(GameObject root)
		{
			foreach (var mb in Scripts(Tree(root, false)))
				Fill(mb, 0, new HashSet<Type> { mb.GetType() });
		}

		/// <summary>
		/// Unity leaves an unset reference field of a loaded object null; here each empty
		/// serialized GameObject or concrete Component field gets a new child object named after
		/// the field, four levels deep at most and never of a type already being filled further up
		/// the chain.
		/// </summary>
		static void Fill(MonoBehaviour mb, int depth, HashSet<Type> chain)
		{
			for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					var ft = f.FieldType;
					if (!Object.IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
					if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
					if ((Object)f.GetValue(mb) != null || depth >= PlaceholderDepth || chain.Contains(ft)) continue;
					var go = new GameObject(f.Name);
					go._transform.SetParent(mb.transform, false);
					if (ft == typeof(GameObject)) { f.SetValue(mb, go); continue; }
					f.SetValue(mb, ft == typeof(Transform) ? go._transform : go.AddComponent(ft));
					chain.Add(ft);
					foreach (var sub in go._components.OfType<MonoBehaviour>().ToArray()) Fill(sub, depth + 1, chain);
					chain.Remove(ft);
				}
		}

		// ---------------- scenes and prefabs ----------------
		static readonly List<KeyValuePair<string, AsyncOperation>> _loads = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly Dictionary<string, GameObject> _templates = new Dictionary<string, GameObject>();
		internal static string _loadedLevel = "";

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			_loads.Add(new KeyValuePair<string, AsyncOperation>(additive ? name : "\0" + name, op));
			return op;
		}

		static void RunLoads()
		{
			var loads = _loads.ToArray();
			_loads.Clear();
			foreach (var load in loads) {
				var name = load.Key;
				if (name[0] == '\0') {
					name = name.Substring(1);
					foreach (var g in LiveObjects().Where(g => g._transform._parent == null && !g._dontDestroy).ToArray()) DestroyNow(g);
				}
				var made = Build(() => { LoadScene(name); return null; }, out _);
				_loadedLevel = name;
				Console.WriteLine("[Player] Loaded scene " + name);
				AwakeAll(made);
				load.Value._done = true;
			}
		}

		static void LoadScene(string name)
		{
			Action builder;
			if (Scenes.TryGetValue(name, out builder)) { builder(); return; }
			// Without a scene builder, a script type of that name is placed on a fresh inactive
			// object; Unity loads only scenes in the build settings and otherwise logs the error
			// below.
			var type = FindType(name);
			// Saved inactive, as the project's scenes are: the scene manager activates a loaded scene root.
			if (type != null && typeof(MonoBehaviour).IsAssignableFrom(type)) { var g = new GameObject(name); g.SetActive(false); g.AddComponent(type); }
			else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
		}

		// The template for a Resources path, built once by the host's prefab builder; null if none.
		internal static GameObject Template(string path)
		{
			GameObject t;
			if (_templates.TryGetValue(path, out t) && t) return t;
			Func<GameObject> builder;
			if (!Prefabs.TryGetValue(path, out builder)) return null;
			// Unity loads prefabs as built assets; here each template is built by the host's
			// builder on first use and kept under an inactive holder that scene loads leave alone.
			if (!_holder) {
				_holder = new GameObject("Prefabs");
				_holder._activeSelf = false;
				_holder._dontDestroy = true;
			}
			Build(builder, out t);
			if (t == null) return null;
			t._transform.SetParentRaw(_holder._transform);
			return _templates[path] = t;
		}
		internal static IEnumerable<string> PrefabPaths { get { return Prefabs.Keys; } }

		// ---------------- destroy ----------------
		static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();

		internal static void QueueDestroy(Object obj, float t)
		{
			_destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time._time + t));
		}

		static void RunDestroys()
		{
			var due = _destroyQueue.Where(p => p.Value <= Time._time + Epsilon).ToList();
			_destroyQueue.RemoveAll(p => p.Value <= Time._time + Epsilon);
			foreach (var p in due) if (!p.Key._destroyed) DestroyNow(p.Key);
			_objects.RemoveAll(g => g._destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) {
				var gos = Tree(go, false);
				var scripts = Scripts(gos).ToList();
				foreach (var mb in scripts) Disable(mb);
				foreach (var mb in scripts) {
					StopRoutines(mb, r => true);
					CancelInvokes(mb, null);
					if (mb._awoken && !mb._destroyed) Message(mb, "OnDestroy");
				}
				foreach (var g in gos) {
					foreach (var c in g._components) c._destroyed = true;
					g._destroyed = true;
				}
				foreach (var mb in scripts) _behaviours.Remove(mb);
				go._transform.SetParentRaw(null);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (obj is Component c) {
				if (c is MonoBehaviour mb) {
					Disable(mb);
					StopRoutines(mb, r => true);
					CancelInvokes(mb, null);
					if (mb._awoken) Message(mb, "OnDestroy");
					_behaviours.Remove(mb);
				}
				c._gameObject._components.Remove(c);
				c._destroyed = true;
			} else {
				obj._destroyed = true;
			}
		}

		// ---------------- coroutines ----------------
		static readonly List<Coroutine> _routines = new List<Coroutine>();
		static int _mark;

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner._gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, method = method };
			_routines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); c.done = true; return; }
			// A routine that ends as it deactivates its own object (a fade-out's last step) still hands on.
			if (!more) {
				c.done = true;
				var w = c.waiter;
				if (w != null && !w.done && w.wait == c) Advance(w);
				return;
			}
			if (c.done) return;
			var y = c.routine.Current;
			c.frame = Time.frameCount;
			c.mark = _mark;
			c.wait = y;
			if (y is IEnumerator nested && !(y is Coroutine)) y = StartRoutine(c.owner, nested, null);
			if (y is Coroutine child) {
				if (child.done || child == c) c.wait = null;
				else { child.waiter = c; c.wait = child; }
			} else if (y is WaitForSeconds s) c.until = Time._time + s.seconds;
		}

		// Resumes the routines whose wait is over; kind: 0 after Update, 1 after a fixed step, 2 at the end of the frame.
		static void Resume(int kind)
		{
			_mark++;
			foreach (var c in _routines.ToArray()) {
				if (c.done) continue;
				if (!c.owner) { c.done = true; continue; }
				bool ready;
				switch (c.wait) {
					case WaitForFixedUpdate _: ready = kind == 1 && c.mark < _mark; break;
					case WaitForEndOfFrame _: ready = kind == 2 && c.mark < _mark; break;
					case Coroutine _: ready = false; break;
					case WaitForSeconds _: ready = kind == 0 && c.frame < Time.frameCount && Time._time + Epsilon >= c.until; break;
					case WWW w: ready = kind == 0 && w.isDone; break;
					case AsyncOperation op: ready = kind == 0 && op.isDone; break;
					default: ready = kind == 0 && c.frame < Time.frameCount; break;
				}
				if (ready) Advance(c);
			}
			_routines.RemoveAll(c => c.done);
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in _routines)
				if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
		}

		// ---------------- Invoke ----------------
		sealed class Invocation { internal MonoBehaviour owner; internal string method; internal double due; internal float repeat; internal bool cancelled; }
		static readonly List<Invocation> _invokes = new List<Invocation>();

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			_invokes.Add(new Invocation { owner = owner, method = method, due = Time._time + time, repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (var i in _invokes) if (i.owner == (object)owner && (method == null || i.method == method)) i.cancelled = true;
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return _invokes.Any(i => !i.cancelled && i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (var i in _invokes.OrderBy(i => i.due).ToArray()) {
				if (i.cancelled || i.due > Time._time + Epsilon) continue;
				if (!i.owner) { i.cancelled = true; continue; }
				if (i.repeat > 0f) i.due += i.repeat; else i.cancelled = true;
				var m = Methods(i.owner.GetType(), i.method).FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Call(i.owner, m, null);
			}
			_invokes.RemoveAll(i => i.cancelled);
		}

		// ---------------- the frame ----------------
		static void RunStarts()
		{
			while (_startQueue.Count > 0) {
				var list = _startQueue.ToList();
				_startQueue.Clear();
				list.Sort(Compare);
				foreach (var mb in list) {
					if (mb._destroyed || mb._started || !mb._onEnabled) continue;
					mb._started = true;
					var e = Message(mb, "Start") as IEnumerator;
					if (e != null) StartRoutine(mb, e, null);
				}
			}
		}

		static void Each(string message)
		{
			foreach (var mb in _behaviours.ToArray()) {
				if (!mb._started || !mb._onEnabled || mb._destroyed) continue;
				var m = Methods(mb.GetType(), message).FirstOrDefault(x => x.GetParameters().Length == 0);
				if (m != null) Call(mb, m, null);
			}
		}

		static void StepAnimators(bool physics, float dt)
		{
			foreach (Animator a in FindAll(typeof(Animator), false).ToArray())
				if (a.enabled && (a.updateMode == AnimatorUpdateMode.AnimatePhysics) == physics)
					a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : dt);
		}

		static double _accumulator;
		const double Epsilon = 1e-5;   // float time steps do not add up exactly

		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			RunLoads();
			RunStarts();
			_accumulator += Time.deltaTime;
			float fdt = Time.fixedDeltaTime;
			while (fdt > 0f && _accumulator + 1e-7 >= fdt) {
				_accumulator -= fdt;
				Time.BeginFixed();
				RunStarts();
				Each("FixedUpdate");
				Resume(1);
				StepAnimators(true, fdt);
				Time.EndFixed();
			}
			RunStarts();
			Each("Update");
			Resume(0);
			RunInvokes();
			StepAnimators(false, Time.deltaTime);
			Each("LateUpdate");
			// OnGUI runs once per frame here; Unity calls it at least twice a frame, for layout
			// and repaint, and again for each input event.
			Each("OnGUI");
			Resume(2);
			RunDestroys();
		}

		// Sends OnApplicationPause(paused) to every script, as the player does when the app goes to the background and back.
		public static void Pause(bool paused)
		{
			foreach (var mb in _behaviours.ToArray())
				if (mb._awoken && !mb._destroyed && mb._gameObject.activeInHierarchy) Message(mb, "OnApplicationPause", paused);
		}

		internal static void SendQuit()
		{
			foreach (var mb in _behaviours.ToArray())
				if (mb._awoken && !mb._destroyed) Message(mb, "OnApplicationQuit");
		}

		public static void Reset()
		{
			if (!QuitRequested) SendQuit();
			foreach (var g in _objects.ToArray())
				if (!g._destroyed && g._transform._parent == null) DestroyNow(g);
			_objects.Clear();
			_behaviours.Clear();
			_startQueue.Clear();
			_routines.Clear();
			_invokes.Clear();
			_destroyQueue.Clear();
			_loads.Clear();
			_templates.Clear();
			_holder = null;
			_loadedLevel = "";
			_accumulator = 0;
			QuitRequested = false;
			Offline = false;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Resources.Reset();
			GUI.Reset();
			ReadSettings();
		}

		public static void PressGuiButton(string label) { GUI._pressed.Add(label); }
		public static string[] GuiShown() { return GUI.Shown; }
	}
}
