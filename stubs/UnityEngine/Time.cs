// Stand-in for Unity's Time (headless): advanced by Engine.Step; scaled and unscaled clocks, the
// fixed step clock (Time.time and deltaTime answer the fixed values inside FixedUpdate).
namespace UnityEngine
{
	public sealed class Time
	{
		internal static double _time, _fixedTime, _unscaledTime, _realtime;
		static float _deltaTime, _unscaledDeltaTime;
		static bool _inFixed;

		public static float time { get { return (float)(_inFixed ? _fixedTime : _time); } }
		public static float deltaTime { get { return _inFixed ? fixedDeltaTime : _deltaTime; } }
		public static float fixedTime { get { return (float)_fixedTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float unscaledTime { get { return (float)_unscaledTime; } }
		public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)_realtime; } }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			_unscaledDeltaTime = dt;
			_unscaledTime += dt;
			// Real time grows here only by each step's dt, so it follows the stepped clock,
			// whereas Unity reads the wall clock.
			_realtime += dt;
			_deltaTime = dt * timeScale;
			_time += _deltaTime;
		}
		internal static void BeginFixed() { _fixedTime += fixedDeltaTime; _inFixed = true; }
		internal static void EndFixed() { _inFixed = false; }
		internal static void Reset()
		{
			_time = _fixedTime = _unscaledTime = _realtime = 0;
			_deltaTime = _unscaledDeltaTime = 0f;
			_inFixed = false;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
