// Stand-in for Unity's GameObject (headless): holds components, active state, tag and layer; finds
// components in itself, its children and parents; sends messages to its scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true, _dontDestroy, _pending;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (var t in components) AddComponent(t);
		}
		internal GameObject(string name, bool _)
		{
			this.name = name;
			AddRaw(typeof(Transform));
			Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is taken as a tag in this stub, while Unity throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here, while Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool CompareTag(string tag) { return this.tag == tag; }

		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
		}

		// Active along the chain up to the engine's prefab holder (prefab templates count as active here).
		internal bool ActiveForSearch
		{
			get
			{
				for (var g = this; g != null && g != Engine._holder; g = g._transform._parent?.gameObject)
					if (!g._activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		// ---- components ----
		internal Component AddRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is Transform t) _transform = t;
			if (c is MonoBehaviour mb) Engine.AddBehaviour(mb);
			return c;
		}

		/// <summary>
		/// RequireComponent is honoured here, but DisallowMultipleComponent is not checked, so a
		/// second copy of such a component is added where Unity refuses to add it.
		/// </summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			var c = AddRaw(componentType);
			if (c is MonoBehaviour mb && !_pending && activeInHierarchy) Engine.Activate(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public Component GetComponent(Type type)
		{
			foreach (var c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (var c in _components) if (c.GetType().Name == type && !c._destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return Collect(type, false, false, false).ToArray(); }
		public T[] GetComponents<T>() { return Collect(typeof(T), false, false, false).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type) { return Collect(type, true, false, false).FirstOrDefault(); }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)Collect(typeof(T), true, false, includeInactive).FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, true, false, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect(typeof(T), true, false, includeInactive).Cast<T>().ToArray(); }

		public Component GetComponentInParent(Type type) { return Collect(type, false, true, false).FirstOrDefault(); }
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Collect(typeof(T), false, true, includeInactive).Cast<T>().ToArray(); }

		IEnumerable<Component> Collect(Type type, bool children, bool parents, bool includeInactive)
		{
			if (children) {
				if (includeInactive || ActiveForSearch)
					foreach (var c in InTree(this, type, includeInactive)) yield return c;
				yield break;
			}
			for (var g = this; g != null; g = parents ? g._transform._parent?.gameObject : null) {
				if (parents && !includeInactive && !g.ActiveForSearch) continue;
				foreach (var c in g._components.ToArray())
					if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
			}
		}
		static IEnumerable<Component> InTree(GameObject g, Type type, bool includeInactive)
		{
			foreach (var c in g._components.ToArray())
				if (type.IsInstanceOfType(c) && !c._destroyed) yield return c;
			foreach (var t in g._transform._children.ToArray())
				if (includeInactive || t.gameObject._activeSelf)
					foreach (var c in InTree(t.gameObject, type, includeInactive)) yield return c;
		}

		// ---- legacy shortcuts ----
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(new[] { this }, methodName, value, options);
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			var list = new List<GameObject>();
			void Walk(GameObject g) { if (!g._activeSelf) return; list.Add(g); foreach (var t in g._transform._children.ToArray()) Walk(t.gameObject); }
			Walk(this);
			Engine.SendMessage(list, methodName, parameter, options);
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			var list = new List<GameObject>();
			for (var g = this; g != null; g = g._transform._parent?.gameObject) list.Add(g);
			Engine.SendMessage(list, methodName, value, options);
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var g in Engine.LiveObjects())
					if (g._transform._parent == null && g.name == parts[0] && g.activeInHierarchy) {
						var t = parts.Length > 1 ? g._transform.Find(parts[1]) : g._transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
