/*
 * Runs coroutines for code that is not a MonoBehaviour, on a hidden object that survives scene
 * changes. Run steps a routine and reports it through an Operation: a yielded Progress sets the
 * progress, a yielded value of the result type becomes the result, every other value is handed to
 * Unity as usual. OperationCanceledException (or a token cancelled before a step) ends it Canceled,
 * any other exception Faulted.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Beltelio
{
	public static class ScriptRunner
	{
		static Runner _runner;

		class Runner : MonoBehaviour
		{
		}

		static Runner Host
		{
			get
			{
				if (_runner == null)
				{
					var go = new GameObject("ScriptRunner");
					UnityEngine.Object.DontDestroyOnLoad(go);
					_runner = go.AddComponent<Runner>();
				}
				return _runner;
			}
		}

		public static Coroutine StartCoroutine(IEnumerator routine)
		{
			return Host.StartCoroutine(routine);
		}

		public static Operation Run(IEnumerator routine)
		{
			return Run(routine, CancellationToken.None);
		}

		public static Operation Run(IEnumerator routine, CancellationToken cancellationToken)
		{
			var operation = new Operation();
			StartCoroutine(Step(operation, routine, null, cancellationToken));
			return operation;
		}

		public static Operation<T> Run<T>(IEnumerator routine)
		{
			var operation = new Operation<T>();
			StartCoroutine(Step(operation, routine, typeof(T), CancellationToken.None));
			return operation;
		}

		static IEnumerator Step(Operation operation, IEnumerator routine, Type resultType, CancellationToken cancellationToken)
		{
			operation.Status = OperationStatus.Running;
			while (true)
			{
				object current;
				try
				{
					cancellationToken.ThrowIfCancellationRequested();
					if (!routine.MoveNext())
					{
						break;
					}
					current = routine.Current;
				}
				catch (OperationCanceledException ex)
				{
					operation.Complete(OperationStatus.Canceled, ex);
					yield break;
				}
				catch (Exception ex)
				{
					operation.Complete(OperationStatus.Faulted, ex);
					yield break;
				}

				var progress = current as Progress;
				if (progress != null)
				{
					operation.Progress = progress.Value;
					yield return null;
				}
				else if (resultType != null && resultType.IsInstanceOfType(current))
				{
					operation.SetResult(current);
					yield return null;
				}
				else
				{
					yield return current;
				}
			}
			operation.Complete(OperationStatus.RanToCompletion, null);
		}
	}
}
