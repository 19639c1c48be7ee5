// Stand-in for Unity's Input (headless): keys, buttons and axes are set by the host (the player's
// commands or a test); a key or button is "down" in the first frame it is held and "up" in the first
// frame after it is let go.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		sealed class Switch { internal bool want, held, release; internal int down = -1, up = -1; }
		static readonly Dictionary<KeyCode, Switch> _keys = new Dictionary<KeyCode, Switch>();
		static readonly Dictionary<string, Switch> _buttons = new Dictionary<string, Switch>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		static Switch Get<K>(Dictionary<K, Switch> d, K k)
		{
			Switch s;
			if (!d.TryGetValue(k, out s)) d[k] = s = new Switch();
			return s;
		}

		public static bool GetKey(KeyCode key) { return Get(_keys, key).held; }
		public static bool GetKeyDown(KeyCode key) { return Get(_keys, key).down == Time.frameCount; }
		public static bool GetKeyUp(KeyCode key) { return Get(_keys, key).up == Time.frameCount; }
		/// <summary>
		/// An unknown button name reads as not held in this stub, while Unity throws for a button
		/// that is not set up in its input settings.
		/// </summary>
		public static bool GetButton(string buttonName) { return Get(_buttons, buttonName).held; }
		public static bool GetButtonDown(string buttonName) { return Get(_buttons, buttonName).down == Time.frameCount; }
		public static bool GetButtonUp(string buttonName) { return Get(_buttons, buttonName).up == Time.frameCount; }
		/// <summary>
		/// An axis that was never set gives 0 here, while Unity throws for an unknown axis;
		/// GetAxisRaw gives this same value, with none of Unity's smoothing.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return _axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

		// ---- host setters (take effect at the next frame) ----
		public static void PressKey(KeyCode key) { var s = Get(_keys, key); s.want = true; s.release = true; }
		public static void SetKey(KeyCode key, bool held) { var s = Get(_keys, key); s.want = held; s.release = false; }
		public static void SetButton(string buttonName, bool held) { var s = Get(_buttons, buttonName); s.want = held; s.release = false; }
		public static void SetAxis(string axisName, float value) { _axes[axisName] = value; }

		internal static void NextFrame()
		{
			foreach (var s in _keys.Values) Apply(s);
			foreach (var s in _buttons.Values) Apply(s);
		}
		static void Apply(Switch s)
		{
			int frame = Time.frameCount;
			if (s.held && s.release && s.down < frame) { s.want = false; s.release = false; }
			if (s.want && !s.held) { s.held = true; s.down = frame; }
			else if (!s.want && s.held) { s.held = false; s.up = frame; }
		}
		internal static void Reset() { _keys.Clear(); _buttons.Clear(); _axes.Clear(); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
	}
}
