// Stand-in for Unity's ParticleSystem (headless): no particles; it keeps its values and its playback
// time on the scaled clock (looping over duration, or stopping at its end). Simulate moves the time
// on and leaves the system paused, as Unity does, until Play.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _playing, _paused;
		float _start, _time;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public uint randomSeed { get; set; }

		float Raw { get { return _playing && !_paused ? _time + (Time.time - _start) : _time; } }

		public bool isPlaying { get { return _playing && !_paused && (loop || Raw < duration); } }

		public float time
		{
			get
			{
				float t = Raw;
				return loop && duration > 0f ? t % duration : Mathf.Min(t, duration);
			}
			set { _time = value; _start = Time.time; }
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren))
			{
				if (ps._playing && ps._paused) ps._paused = false;
				else if (!ps.isPlaying) { ps._time = 0f; ps._playing = true; }
				else continue;
				ps._start = Time.time;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (var ps in Systems(withChildren))
			{
				ps._time = ps.Raw;
				ps._playing = false;
				ps._paused = false;
			}
		}

		// Removes the particles alive; nothing is kept of them here.
		public void Clear() { }

		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (var ps in Systems(withChildren))
			{
				ps._time = (restart ? 0f : ps.Raw) + t;
				ps._playing = true;
				ps._paused = true;
			}
		}
	}
}
