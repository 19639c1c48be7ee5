// Stand-in for HOTween's HOTween class: starts tweens and kills them by target. The tweens are stepped
// by a hidden behaviour on a GameObject made on first use, on scaled time, in the order they began.
using System.Collections.Generic;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		static Runner _runner;

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			if (_runner == null)
			{
				var go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<Runner>();
			}
			var tweener = new Tweener(p_target, p_duration, p_parms);
			_runner.tweens.Add(tweener);
			return tweener;
		}

		/// <summary>Stops every tween of the target where it is, without completing it.</summary>
		public static int Kill(object p_target)
		{
			if (_runner == null)
				return 0;
			var killed = _runner.tweens.FindAll(t => t.target == p_target);
			foreach (var tweener in killed)
			{
				tweener.Kill();
				_runner.tweens.Remove(tweener);
			}
			return killed.Count;
		}

		internal static void Remove(Tweener tweener)
		{
			if (_runner != null)
				_runner.tweens.Remove(tweener);
		}

		internal class Runner : MonoBehaviour
		{
			internal readonly List<Tweener> tweens = new List<Tweener>();

			void Update()
			{
				foreach (var tweener in tweens.ToArray())
				{
					// A tween whose Unity target is destroyed goes with it.
					var unityTarget = tweener.target as Object;
					if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
						tweens.Remove(tweener);
					else if (tweens.Contains(tweener))
						tweener.Step(Time.deltaTime);
				}
			}
		}
	}
}
