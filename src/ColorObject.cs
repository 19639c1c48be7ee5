/*
 * Applies one colour or alpha to every UIWidget under this object and tweens these values with
 * HOTween through the alpha and color properties. alpha scales each widget's own alpha as it was
 * when first cached, while color overwrites each widget's colour outright. The alpha and color
 * setters fill the widget cache on first use. ChangeAlpha and ChangeColor refresh it, so newly
 * added children are included.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HOTween=Holoville.HOTween;

/// <summary>
/// 複数の色つきUIをアタッチすることで
/// 一括で色を制御できるスクリプト
/// マジーカ！
/// </summary>
public class ColorObject : MonoBehaviour
{
	private UIWidget[] _widgets;
	private Action callback;
	/// <summary>
	/// Maps widget instance IDs to the alpha first seen for each widget. Entries are never
	/// replaced, so colour changes made later do not alter the base alpha.
	/// </summary>
	private Dictionary<int, float> _alphas;
	private string _hex;
	private float _alpha = 1f;
	private Color _color = new Color(1f, 1f, 1f);

	public float alpha
	{
		get
		{
			return _alpha;
		}

		set
		{
			if (_widgets == null)
			{
				UpdateWidgets();
			}
			
			for (int i = 0; i < _widgets.Length; ++i)
			{
				var widget = _widgets[i];
				// Example: a widget first cached at alpha 0.8, set to alpha 0.5, gets 0.4.
				var newAlpha = _alphas[widget.GetInstanceID()] * value;
				widget.color = new Color(widget.color.r, widget.color.g, widget.color.b, newAlpha);
				
			}
			_alpha = value;
		}
	}
	public Color color {
		get {
			// The getter reports this object's own UIWidget colour when it has one, and otherwise
			// the last value set.
			if (GetComponent<UIWidget>() != null)
			{
				_color = GetComponent<UIWidget>().color;
			}
			return _color;
		}
		set {
			if (_widgets == null)
			{
				UpdateWidgets();
			}
			
			foreach (var widget in _widgets)
			{
				widget.color = value;
			}
			_color = value;
		}
	}

	public string hex {
		get {
			return _hex;
		}
		set {
			_hex = value;
			// An empty string is stored but leaves the colour unchanged.
			if (_hex == "")
			{
				return;
			}
			color = Beltelio.Util.ColorUtil.HexToColor(_hex);
		}
	}

	void Start()
	{
		UpdateWidgets();
		// Reapplies the stored alpha to all cached widgets once the cache is filled.
		alpha = alpha;
	}

	public void UpdateWidgets()
	{
		_widgets = GetComponentsInChildren<UIWidget>(true);

		// 既にキャッシュ済みのアルファ値は上書きしない
		if (_alphas == null)
		{
			_alphas = new Dictionary<int, float>();
		}
		foreach(var widget in _widgets)
		{
			if(!_alphas.ContainsKey(widget.GetInstanceID()))
			{
				_alphas[widget.GetInstanceID()] = widget.color.a;
			}
		}
	}

	public void ChangeAlpha(float a, float time = 0.3f, Action cal = null, HOTween.EaseType type = HOTween.EaseType.Linear)
	{
		callback = cal;
		
		UpdateWidgets();
		// Any tween still running on this object is killed first, so a new call replaces a fade in
		// progress. The old tween's completion, whose callback was overwritten above, never fires.
		HOTween.HOTween.Kill(this);
		HOTween.HOTween.To(this, time, new HOTween.TweenParms()
		                   .Prop("alpha", a)
		                   .OnComplete(Complete)
		                   .Ease(type));
	}

	public void ChangeColor(Color c, float time = 0.3f, Action cal = null, HOTween.EaseType type = HOTween.EaseType.Linear)
	{
		callback = cal;
		
		UpdateWidgets();
		HOTween.HOTween.Kill(this);
		HOTween.HOTween.To(this, time, new HOTween.TweenParms()
		                   .Prop("color", c)
		                   .OnComplete(Complete)
		                   .Ease(type));
	}

	void AlphaUpdate(float val)
	{
		alpha = val;
	}

	void ColorUpdate(Color val)
	{
		color = val;
	}
	
	void Complete()
	{
		if(callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Adds a ColorObject to go if it has none, then fades it.
	/// </summary>
	public static void ChangeAlpha(GameObject go, float alpha, float time = 0.3f, Action onComplete = null)
	{
		var obj = GetOrAddColorObject(go);
		obj.ChangeAlpha(alpha, time, onComplete);
	}

	public static ColorObject GetOrAddColorObject(GameObject go)
	{
		var component = go.GetComponent<ColorObject>();
		if (component == null)
		{
			component = go.AddComponent<ColorObject>();
		}
		return component;
	}
}
