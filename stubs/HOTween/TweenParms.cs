// Stand-in for HOTween's TweenParms: the chained settings of one tween (properties to reach, ease,
// delay, loops and callbacks).
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType easeType = EaseType.EaseOutQuad;
		internal float delay;
		internal int loops = 1;
		internal Action onStart, onStepComplete, onComplete;

		public TweenParms Prop(string propName, object endVal)
		{
			props.Add(new KeyValuePair<string, object>(propName, endVal));
			return this;
		}

		public TweenParms Ease(EaseType ease)
		{
			easeType = ease;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		/// <summary>-1 loops for ever; each loop restarts from the start values.</summary>
		public TweenParms Loops(int loops)
		{
			this.loops = loops;
			return this;
		}

		public TweenParms OnStart(Action function)
		{
			onStart = function;
			return this;
		}

		public TweenParms OnStepComplete(Action function)
		{
			onStepComplete = function;
			return this;
		}

		public TweenParms OnComplete(Action function)
		{
			onComplete = function;
			return this;
		}
	}
}
