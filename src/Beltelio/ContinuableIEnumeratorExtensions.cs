/*
 * Combinators for coroutine enumerators. ContinueWith runs a routine or an action after another
 * enumerator finishes, and After runs an action before the first step. Each passes every yielded
 * value through unchanged. Being iterators, they check arguments and start work only on the first
 * MoveNext, not when called.
 */
using System;
using UnityEngine;
using System.Collections;

namespace Beltelio
{
	public static class ContinuableIEnumeratorExtensions
	{
		public static IEnumerator ContinueWith(this IEnumerator first, IEnumerator routine)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}

			while (first.MoveNext())
				yield return first.Current;

			if (routine == null)
			{
				yield break;
			}

			while (routine.MoveNext())
				yield return routine.Current;
		}

		public static IEnumerator ContinueWith(this IEnumerator first, Action action)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			
			while (first.MoveNext())
				yield return first.Current;
			
			// Reached only if first ends without throwing.
			if (action != null)
			{
				action();
			}
		}

		public static IEnumerator ContinueWith<TArg>(this IEnumerator first, Action<TArg> action, TArg arg)
		{
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}
			
			while (first.MoveNext())
				yield return first.Current;
			
			if (action != null)
			{
				action(arg);
			}
		}

		/// <summary>
		/// The action runs at the first MoveNext; LoadingQueue relies on this to mark a job running
		/// when its load first steps.
		/// </summary>
		public static IEnumerator After(this IEnumerator after, Action first)
		{
			if (after == null)
			{
				throw new ArgumentNullException("after");
			}
			if (first == null)
			{
				throw new ArgumentNullException("first");
			}

			first();
			while (after.MoveNext())
			{
				yield return after.Current;
			}

		}
	}
}
