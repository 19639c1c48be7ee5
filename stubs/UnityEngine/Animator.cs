// Stand-in for Unity's Animator (headless): no pose; it runs the state machine of its controller as
// the project's MecanimTransitionInfo data (Resources "MecanimTransitionInfo", found by the
// controller's name) describes it: parameters, transitions from a state or from any state (source
// hash 0) taken in the data's order, conditions by mode (exit time when the source state's
// normalizedTime passes it), trigger use, durations, offsets and state lengths. Play takes effect at
// the next Update. Engine.Step calls Update after FixedUpdate (AnimatePhysics) or after Update.
using System;
using System.Collections.Generic;
using System.Text;
using Condition = MecanimTransitionInfo.Condition;
using Mode = MecanimTransitionInfo.TransitionConditionMode;
using Transition = MecanimTransitionInfo.Transition;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

	public class RuntimeAnimatorController : Object { }

	public struct AnimatorStateInfo
	{
		public int nameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public struct AnimatorTransitionInfo
	{
		public int nameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
	}

	public class Animator : Behaviour
	{
		static MecanimTransitionInfo _info;

		RuntimeAnimatorController _controller;
		MecanimTransitionInfo.AnimatorTransition _db;
		readonly Dictionary<int, float> _params = new Dictionary<int, float>();

		int _state, _next, _transition;
		float _time, _nextTime, _elapsed, _duration;
		bool _inTransition, _atomic, _hasPlay;
		int _playState;
		float _playTime;

		public AnimatorUpdateMode updateMode { get; set; }

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set
			{
				_controller = value;
				_db = null;
				if (value == null) return;
				if (_info == null) _info = Resources.Load<MecanimTransitionInfo>("MecanimTransitionInfo");
				if (_info != null) _db = _info.GetAnimatorTransition(value.name);
				if (_db == null) return;
				foreach (var t in _db.transitionData)
					foreach (var c in t.conditions)
					{
						var p = c.parameter;
						if (_params.ContainsKey(p.hash)) continue;
						_params[p.hash] = p.type == MecanimTransitionInfo.AnimatorControllerParameterType.Float ? p.defaultFloat
							: p.type == MecanimTransitionInfo.AnimatorControllerParameterType.Int ? p.defaultInt
							: p.type == MecanimTransitionInfo.AnimatorControllerParameterType.Bool && p.defaultBool ? 1f : 0f;
					}
			}
		}

		// Unity's hash: the CRC-32 (as zlib computes it) of the name's UTF-8 bytes.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		// ---- parameters (bools and triggers are 1 or 0) ----
		public void SetFloat(int id, float value) { _params[id] = value; }
		public float GetFloat(int id) { float v; return _params.TryGetValue(id, out v) ? v : 0f; }
		public void SetBool(int id, bool value) { _params[id] = value ? 1f : 0f; }
		public bool GetBool(int id) { return GetFloat(id) != 0f; }
		public void SetTrigger(int id) { SetBool(id, true); }
		public void ResetTrigger(int id) { SetBool(id, false); }

		// ---- states ----
		float Length(int state)
		{
			MecanimTransitionInfo.State s;
			return _db != null && _db.stateData.TryGetValue(state, out s) && s.length > 0f ? s.length : 1f;
		}

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			if (_db != null && !_db.stateData.ContainsKey(stateNameHash)) return;
			_hasPlay = true;
			_playState = stateNameHash;
			_playTime = normalizedTime;
		}

		public bool IsInTransition(int layerIndex) { return _inTransition; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { nameHash = _state, normalizedTime = _time / Length(_state) };
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return _inTransition ? new AnimatorStateInfo { nameHash = _next, normalizedTime = _nextTime / Length(_next) } : default(AnimatorStateInfo);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			return _inTransition ? new AnimatorTransitionInfo { nameHash = _transition, normalizedTime = _elapsed / _duration } : default(AnimatorTransitionInfo);
		}

		// One step: a pending Play, then time moves on (a transition ends once its duration is past),
		// then the first transition whose conditions hold starts; only one from any state may cut
		// into a transition that is not atomic.
		public void Update(float deltaTime)
		{
			if (_hasPlay)
			{
				_hasPlay = false;
				_state = _playState;
				_time = _playTime * Length(_state);
				_inTransition = false;
			}
			float before = _time;
			if (_inTransition)
			{
				_elapsed += deltaTime;
				_time += deltaTime;
				_nextTime += deltaTime;
				if (_elapsed >= _duration - 1e-5f)
				{
					before = _nextTime - deltaTime;
					_inTransition = false;
					_state = _next;
					_time = _nextTime;
				}
			}
			else _time += deltaTime;
			if (_db == null) return;
			if (!_inTransition) { if (!Evaluate(0, before) && _state != 0) Evaluate(_state, before); }
			else if (!_atomic) Evaluate(0, before);
		}

		// Tries the transitions from source (0: any state) in the data's order; starts the first that holds.
		bool Evaluate(int source, float before)
		{
			float len = Length(_state), from = before / len, to = _time / len;
			foreach (var t in _db.transitionData)
			{
				if (t.mute || t.srcState.uniqueNameHash != source) continue;
				int dst = t.dstState.uniqueNameHash;
				if (source == 0 && (_inTransition ? dst == _next : dst == _state && !t.canTransitionToSelf)) continue;
				if (!Holds(t, from, to)) continue;
				Start(t);
				return true;
			}
			return false;
		}

		bool Holds(Transition t, float from, float to)
		{
			foreach (Condition c in t.conditions)
			{
				float v = GetFloat(c.parameter.hash);
				bool ok;
				switch (c.mode)
				{
					case Mode.If: ok = v != 0f; break;
					case Mode.IfNot: ok = v == 0f; break;
					case Mode.Greater: ok = v > c.threshold; break;
					case Mode.Less: ok = v < c.threshold; break;
					case Mode.Equals: ok = v == c.threshold; break;
					case Mode.NotEqual: ok = v != c.threshold; break;
					case Mode.ExitTime: ok = Passes(c.exitTime, from, to); break;
					default: ok = false; break;
				}
				if (!ok) return false;
			}
			return true;
		}

		// Whether normalized time went past the exit time in (from, to]; below 1 it comes again each loop.
		static bool Passes(float exitTime, float from, float to)
		{
			if (to <= from) return false;
			if (exitTime >= 1f) return from < exitTime && exitTime <= to;
			return Math.Floor(to - exitTime) >= 0 && Math.Floor(to - exitTime) > Math.Floor(from - exitTime);
		}

		// Triggers in the conditions are used up; a transition without duration switches at once.
		// Durations are in seconds, from any state as a part of the current state's length.
		void Start(Transition t)
		{
			foreach (Condition c in t.conditions)
				if (c.parameter.type == MecanimTransitionInfo.AnimatorControllerParameterType.Trigger) ResetTrigger(c.parameter.hash);
			int dst = t.dstState.uniqueNameHash;
			float duration = t.srcState.uniqueNameHash != 0 ? t.duration : t.duration * Length(_state);
			if (duration <= 0f)
			{
				_inTransition = false;
				_state = dst;
				_time = t.offset * Length(dst);
				return;
			}
			_inTransition = true;
			_atomic = t.atomic;
			_next = dst;
			_nextTime = t.offset * Length(dst);
			_transition = t.uniqueNameHash;
			_elapsed = 0f;
			_duration = duration;
		}
	}
}
