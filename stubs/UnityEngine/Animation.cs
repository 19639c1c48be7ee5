// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent (headless):
// no pose is applied; states keep their time, speed and wrap mode. A state's time runs on the scaled
// clock (the fixed clock with animatePhysics); once it passes the clip's length a Once/Default state
// stops and rewinds, ClampForever holds, Loop and PingPong go on. A clip lasts one second unless set.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum QueueMode { PlayNow = 2 }

	public class AnimationClip : Object
	{
		public AnimationClip() { name = ""; }

		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
	}

	public class AnimationState
	{
		internal Animation _owner;
		bool _enabled;
		float _time, _start;

		internal AnimationState CopyFor(Animation owner)
		{
			var copy = (AnimationState)MemberwiseClone();
			copy._owner = owner;
			return copy;
		}

		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }

		float Now { get { return _owner.animatePhysics ? Time.fixedTime : Time.time; } }

		WrapMode Mode
		{
			get
			{
				if (wrapMode != WrapMode.Default) return wrapMode;
				if (clip.wrapMode != WrapMode.Default) return clip.wrapMode;
				return _owner.wrapMode;
			}
		}

		// Brings the time up to the clock; a state that plays once stops and rewinds at its end.
		void Catch()
		{
			if (!_enabled) return;
			float now = Now;
			_time += (now - _start) * speed;
			_start = now;
			var mode = Mode;
			if (mode == WrapMode.ClampForever) { if (_time > length) _time = length; }
			else if (mode != WrapMode.Loop && mode != WrapMode.PingPong && (speed >= 0f ? _time >= length : _time <= 0f))
			{
				_enabled = false;
				_time = 0f;
			}
		}

		public bool enabled
		{
			get { Catch(); return _enabled; }
			set { Catch(); _enabled = value; _start = Now; }
		}

		public float time
		{
			get { Catch(); return _time; }
			set { Catch(); _time = value; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> _list = new List<AnimationState>();

		// A clone made by Instantiate gets its own copies of the states.
		List<AnimationState> _states
		{
			get
			{
				if (_list.Count > 0 && _list[0]._owner != this) _list = _list.ConvertAll(s => s.CopyFor(this));
				return _list;
			}
		}

		AnimationClip _clip;

		// The default clip; it is one of the states too.
		public AnimationClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				if (value != null && this[value.name] == null) AddClip(value, value.name);
			}
		}

		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		public AnimationState this[string name] { get { return _states.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			var old = this[newName];
			if (old != null) _states.Remove(old);
			_states.Add(new AnimationState { _owner = this, clip = clip, name = newName });
		}

		public int GetClipCount() { return _states.Count; }

		public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }

		public bool isPlaying { get { return _states.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			var s = this[name];
			return s != null && s.enabled;
		}

		// Plays the default clip.
		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		// Stops the others and plays the named state from its time (Stop and the end of a clip rewind it).
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in _states)
				if (s != state) s.enabled = false;
			if (!state.enabled) state.enabled = true;
			return true;
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			var state = this[animation];
			if (state == null) return null;
			state.enabled = false;
			state.time = 0f;
			Play(animation);
			return state;
		}

		public void Stop()
		{
			foreach (var s in _states) { s.enabled = false; s.time = 0f; }
		}

		public void Rewind()
		{
			foreach (var s in _states) s.time = 0f;
		}

		// Applies the current pose; there is no pose here.
		public void Sample() { }
	}
}
