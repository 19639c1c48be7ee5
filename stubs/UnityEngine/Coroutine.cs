// Stand-in for Unity's coroutine handles and yield instructions (headless): Coroutine, YieldInstruction,
// WaitForSeconds, WaitForFixedUpdate, WaitForEndOfFrame, AsyncOperation. Engine resumes them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal object wait;          // what the routine yielded last
		internal int frame, mark;      // frame and pass in which it yielded
		internal double until;         // for WaitForSeconds, on scaled time
		internal Coroutine waiter;     // the routine waiting for this one to end
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		public bool isDone { get { return _done; } }
		public float progress { get { return _done ? 1f : 0f; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
