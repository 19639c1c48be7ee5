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
			UICamera.currentTouch.delta = new Vector2(Number(d[0]), Number(d[1]));
			UICamera.currentTouch.pos += UICamera.currentTouch.delta;
			Find(w[1]).SendMessage("OnDrag", UICamera.currentTouch.delta);
			break;
		case "input":
			UIInput field = Find(w[1]).GetComponent<UIInput>();
			field.value = "";
			field.Insert(w.Length > 2 ? w[2] : "");
			break;
		case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
		case "alert": EtceteraAndroid.AnswerAlert(w.Length > 2 ? w[1] + " " + w[2] : w[1]); break;
		case "gui": Engine.PressGuiButton(w.Length > 2 ? w[1] + " " + w[2] : w[1]); break;
		case "network": Engine.Reachability = w[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
		case "show": Console.WriteLine(w[1] + ":" + Shown(Find(w[1]).transform)); break;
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

	// What the screen shows below an object: the texts and the sprites of its active widgets.
	static string Shown(Transform t)
	{
		string shown = "";
		UILabel label = t.GetComponent<UILabel>();
		PsdLayerSpriteFont font = t.GetComponent<PsdLayerSpriteFont>();
		UISprite sprite = t.GetComponent<UISprite>();
		NumberImage number = t.GetComponent<NumberImage>();
		if(number != null)
		{
			shown = " " + t.name + "=";
			foreach(UISprite digit in t.GetComponentsInChildren<UISprite>()) shown += digit.spriteName.Replace(number.numberPrefixName, "");
			return shown;
		}
		if(label != null) shown += " " + t.name + "=\"" + label.text + "\"";
		else if(t.GetComponent<UILocalize>() != null) shown += " " + t.name + "=\"" + Localization.Get(t.GetComponent<UILocalize>().key) + "\"";
		else if(font != null) shown += " " + t.name + "=\"" + font.text + "\"";
		else if(sprite != null) shown += " " + (string.IsNullOrEmpty(sprite.spriteName) ? t.name : sprite.spriteName);
		for(int i = 0; i < t.childCount; i++)
			if(t.GetChild(i).gameObject.activeSelf) shown += Shown(t.GetChild(i));
		return shown;
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
