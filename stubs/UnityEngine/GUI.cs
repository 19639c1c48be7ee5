// Stand-in for Unity's immediate-mode GUI (headless): nothing is drawn; a button returns true once
// after the host pressed its label (Engine.PressGuiButton); fields give back their values. The
// buttons and fields drawn in the last frame that drew any are kept as text (Engine.GuiShown).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		internal static readonly HashSet<string> _pressed = new HashSet<string>();

		internal static bool Pressed(string label) { Drawn("[" + label + "]"); return label != null && _pressed.Remove(label); }
		internal static void Reset() { _pressed.Clear(); _drawing.Clear(); _drawn.Clear(); }

		static int _frame = -1;
		static List<string> _drawing = new List<string>(), _drawn = new List<string>();
		internal static string[] Shown { get { return (_frame == Time.frameCount ? _drawing : _drawn).ToArray(); } }
		internal static string Drawn(string text)
		{
			if (_frame != Time.frameCount) {
				_frame = Time.frameCount;
				_drawn = _drawing;
				_drawing = new List<string>();
			}
			_drawing.Add(text);
			return text;
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }
	}

	public sealed class GUILayout
	{
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { GUI.Drawn(text); return text; }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
	}

	public sealed class GUILayoutOption { }
}
