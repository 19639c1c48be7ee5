// The player's typed commands that stand for the touch screen, the hardware keys and the system
// alert (see README). Used by the start and by the tests alike.
using System;
using System.Globalization;
using UnityEngine;

public static class Commands
{
	public static void Run(string[] w)
	{
		switch(w[0])
		{
		case "send":
			string[] m = w[2].Split(new[] { ' ' }, 2);
			if(m.Length > 1) Find(w[1]).SendMessage(m[0], m[1]); else Find(w[1]).SendMessage(m[0]);
			break;
		case "press": Find(w[1]).SendMessage("OnPress", true); break;
		case "release": Find(w[1]).SendMessage("OnPress", false); break;
		case "drag":
			string[] d = w[2].Split(' ');
			Find(w[1]).SendMessage("OnDrag", new Vector2(Number(d[0]), Number(d[1])));
			break;
		case "input":
			UIInput field = Find(w[1]).GetComponent<UIInput>();
			field.value = "";
			field.Insert(w.Length > 2 ? w[2] : "");
			break;
		case "gui" when w.Length == 1: Console.WriteLine("[GUI] " + string.Join(" ", Engine.GuiShown())); break;
		case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
		case "alert": EtceteraAndroid.AnswerAlert(w.Length > 2 ? w[1] + " " + w[2] : w[1]); break;
		case "gui": Engine.PressGuiButton(w.Length > 2 ? w[1] + " " + w[2] : w[1]); break;
		default: throw new ArgumentException("unknown command " + w[0]);
		}
	}

	// The active GameObject with that name or path.
	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if(go == null) throw new ArgumentException("no active object " + name);
		return go;
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
