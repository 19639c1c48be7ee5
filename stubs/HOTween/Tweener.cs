// Stand-in for HOTween's Tweener: one tween of named fields or properties (float, int, Vector2,
// Vector3, Color) from their values when it starts to the end values, along the ease curve.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal readonly object target;
		readonly float _duration;
		readonly TweenParms _parms;
		readonly List<Prop> _props = new List<Prop>();
		float _elapsed;
		bool _started, _killed;
		int _loopsDone;

		public bool isComplete { get; private set; }

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			_duration = duration;
			_parms = parms;
			for (var type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (var pair in parms.props)
				{
					if (_props.Exists(p => p.name == pair.Key))
						continue;
					var property = type.GetProperty(pair.Key, Flags | BindingFlags.DeclaredOnly);
					var field = property == null ? type.GetField(pair.Key, Flags | BindingFlags.DeclaredOnly) : null;
					if (property != null || field != null)
						_props.Add(new Prop { name = pair.Key, end = pair.Value, propertyInfo = property, fieldInfo = field });
				}
			}
			foreach (var pair in parms.props)
				if (!_props.Exists(p => p.name == pair.Key))
					Debug.LogWarning("HOTween: " + target.GetType().Name + " has no property or field " + pair.Key);
		}

		/// <summary>Jumps to the end values and runs the completion callbacks.</summary>
		public void Complete()
		{
			if (isComplete || _killed)
				return;
			if (!_started)
				Start();
			Finish();
		}

		internal void Kill()
		{
			_killed = true;
		}

		internal void Step(float deltaTime)
		{
			_elapsed += deltaTime;
			if (_elapsed < _parms.delay)
				return;
			if (!_started)
				Start();

			float time = _elapsed - _parms.delay;
			int loops = _parms.loops < 0 ? int.MaxValue : Math.Max(1, _parms.loops);
			int done = _duration > 0 ? (int)Math.Min(time / _duration, loops) : Math.Min(loops, _loopsDone + 1);
			while (_loopsDone < done)
			{
				_loopsDone++;
				if (_loopsDone == loops)
				{
					Finish();
					return;
				}
				if (_parms.onStepComplete != null)
					_parms.onStepComplete();
			}
			Apply(Ease(_parms.easeType, time - done * _duration, _duration));
		}

		void Start()
		{
			_started = true;
			foreach (var prop in _props)
				prop.start = prop.Get(target);
			if (_parms.onStart != null)
				_parms.onStart();
		}

		void Finish()
		{
			isComplete = true;
			HOTween.Remove(this);
			foreach (var prop in _props)
				prop.Set(target, Convert(prop.Type, prop.end));
			if (_parms.onStepComplete != null)
				_parms.onStepComplete();
			if (_parms.onComplete != null)
				_parms.onComplete();
		}

		void Apply(float f)
		{
			// Only float, int, Vector2, Vector3 and Color members move during the tween in this
			// stub, and any other type jumps to its end value when the tween finishes; HOTween
			// itself also tweens types such as Quaternion and Rect.
			foreach (var prop in _props)
			{
				object start = prop.start, end = Convert(prop.Type, prop.end);
				if (prop.Type == typeof(float))
					prop.Set(target, (float)start + ((float)end - (float)start) * f);
				else if (prop.Type == typeof(int))
					prop.Set(target, (int)Math.Round((int)start + ((int)end - (int)start) * f));
				else if (prop.Type == typeof(Vector3))
					prop.Set(target, (Vector3)start + ((Vector3)end - (Vector3)start) * f);
				else if (prop.Type == typeof(Vector2))
					prop.Set(target, (Vector2)start + ((Vector2)end - (Vector2)start) * f);
				else if (prop.Type == typeof(Color))
				{
					Color a = (Color)start, b = (Color)end;
					prop.Set(target, new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
				}
			}
		}

		static object Convert(Type type, object value)
		{
			if (type == typeof(float))
				return System.Convert.ToSingle(value);
			if (type == typeof(int))
				return System.Convert.ToInt32(value);
			return value;
		}

		static float Ease(EaseType ease, float t, float d)
		{
			switch (ease)
			{
				case EaseType.EaseInSine: return Core.Easing.Sine.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutSine: return Core.Easing.Sine.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutSine: return Core.Easing.Sine.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInQuad: return Core.Easing.Quad.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutQuad: return Core.Easing.Quad.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutQuad: return Core.Easing.Quad.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInCubic: return Core.Easing.Cubic.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutCubic: return Core.Easing.Cubic.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutCubic: return Core.Easing.Cubic.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInQuart: return Core.Easing.Quart.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutQuart: return Core.Easing.Quart.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutQuart: return Core.Easing.Quart.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInQuint: return Core.Easing.Quint.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutQuint: return Core.Easing.Quint.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutQuint: return Core.Easing.Quint.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInExpo: return Core.Easing.Expo.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutExpo: return Core.Easing.Expo.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutExpo: return Core.Easing.Expo.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInCirc: return Core.Easing.Circ.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutCirc: return Core.Easing.Circ.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutCirc: return Core.Easing.Circ.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInElastic: return Core.Easing.Elastic.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutElastic: return Core.Easing.Elastic.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutElastic: return Core.Easing.Elastic.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInBack: return Core.Easing.Back.EaseIn(t, 0, 1, d, Core.Easing.Back.DefaultOvershoot, 0);
				case EaseType.EaseOutBack: return Core.Easing.Back.EaseOut(t, 0, 1, d, Core.Easing.Back.DefaultOvershoot, 0);
				case EaseType.EaseInOutBack: return Core.Easing.Back.EaseInOut(t, 0, 1, d, Core.Easing.Back.DefaultOvershoot, 0);
				case EaseType.EaseInBounce: return Core.Easing.Bounce.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutBounce: return Core.Easing.Bounce.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutBounce: return Core.Easing.Bounce.EaseInOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInStrong: return Core.Easing.Strong.EaseIn(t, 0, 1, d, 0, 0);
				case EaseType.EaseOutStrong: return Core.Easing.Strong.EaseOut(t, 0, 1, d, 0, 0);
				case EaseType.EaseInOutStrong: return Core.Easing.Strong.EaseInOut(t, 0, 1, d, 0, 0);
				default: return Core.Easing.Linear.EaseNone(t, 0, 1, d, 0, 0);
			}
		}

		class Prop
		{
			public string name;
			public object start, end;
			public PropertyInfo propertyInfo;
			public FieldInfo fieldInfo;

			public Type Type { get { return propertyInfo != null ? propertyInfo.PropertyType : fieldInfo.FieldType; } }
			public object Get(object target) { return propertyInfo != null ? propertyInfo.GetValue(target) : fieldInfo.GetValue(target); }

			public void Set(object target, object value)
			{
				if (propertyInfo != null)
					propertyInfo.SetValue(target, value);
				else
					fieldInfo.SetValue(target, value);
			}
		}
	}
}
