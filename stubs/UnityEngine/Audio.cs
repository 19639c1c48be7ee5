// Stand-in for Unity's AudioClip and AudioSource (headless): no sound; a source keeps its values and
// its timing on the unscaled clock (sound does not follow Time.timeScale): it plays for the clip's
// length divided by pitch, unless it loops. A blank clip lasts one second.
namespace UnityEngine
{
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }

	public sealed class AudioClip : Object
	{
		AudioClip() { name = ""; }

		public float length { get; internal set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		bool _playing, _paused;
		float _start, _pausedTime, _oneShotEnd = float.NegativeInfinity;

		static float Now { get { return Time.unscaledTime; } }

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

		public AudioClip clip
		{
			get { return _clip; }
			set { _clip = value; _playing = false; _paused = false; }
		}

		float Elapsed { get { return _paused ? _pausedTime : (Now - _start) * pitch; } }

		public bool isPlaying
		{
			get
			{
				bool main = _playing && !_paused && _clip != null && (loop || Elapsed < _clip.length);
				return main || Now < _oneShotEnd;
			}
		}

		public float time
		{
			get
			{
				if (!_playing || _clip == null) return 0f;
				float t = Elapsed;
				return loop && _clip.length > 0f ? t % _clip.length : Mathf.Min(t, _clip.length);
			}
			set
			{
				if (_paused) _pausedTime = value;
				else _start = Now - value / pitch;
			}
		}

		// After Pause, Play goes on from where the clip was paused.
		public void Play()
		{
			if (_clip == null) return;
			if (_playing && _paused) { _start = Now - _pausedTime / pitch; _paused = false; return; }
			_playing = true;
			_paused = false;
			_start = Now;
		}

		public void Pause()
		{
			if (!_playing || _paused) return;
			_pausedTime = Elapsed;
			_paused = true;
		}

		public void Stop()
		{
			_playing = false;
			_paused = false;
			_oneShotEnd = float.NegativeInfinity;
		}

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null) return;
			_oneShotEnd = Mathf.Max(_oneShotEnd, Now + clip.length / pitch);
		}
	}
}
