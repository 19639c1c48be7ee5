/*
 * Runs an operation through ScriptRunner. Whenever the operation ends Faulted, it passes an
 * ErrorContext to a handler, which can call Retry to run it again. WrapRunImpl calls contextInvoke
 * with invokeState and yields Progress while it waits, repeating only when the handler asked for a
 * retry (with the state Retry gave). A success yields the operation's Result; any other outcome yields default(TResult).
 */
using System;
using System.Collections;

using Beltelio;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace Obtero
{
	class ErrorContext<TResult>
	{
		object _invokeState;
		Exception _exception;
		Operation _operation;
		bool _retry;

		public ErrorContext(Func<object, Operation<TResult>> invoke, object state, Exception exception, System.Action<ErrorContext<TResult>> errorHandler, Operation operation)
		{
			_invokeState = state;
			_exception = exception;
			_operation = operation;
		}

		public object InvokeState
		{
			get { return _invokeState; }
		}

		public Exception Exception
		{
			get { return _exception; }
		}

		public Operation Operation
		{
			get { return _operation; }
		}

		public void Retry()
		{
			_retry = true;
		}

		public void Retry(object newState)
		{
			_invokeState = newState;
			_retry = true;
		}

		public static Operation<TResult> WrapRun(Func<object, Operation<TResult>> contextInvoke, object invokeState, Action<ErrorContext<TResult>> handler)
		{
			return ScriptRunner.Run<TResult>(WrapRunImpl(contextInvoke, invokeState, handler));
		}

		static IEnumerator WrapRunImpl(Func<object, Operation<TResult>> contextInvoke, object invokeState, Action<ErrorContext<TResult>> handler)
		{
			bool done = false;
			TResult result = default(TResult);

			while (!done)
			{
				// Each pass makes a fresh call with invokeState (a retry may have replaced it), and
				// the completion callback decides whether the outer loop ends.
				Operation<TResult> run = contextInvoke(invokeState).OnCompleted((op) =>
				{
					done = true;
					if (op.Status == OperationStatus.Faulted)
					{
						var ctx = new ErrorContext<TResult>(contextInvoke, invokeState, op.Exception, handler, op);
						handler(ctx);
						// Retry only sets a flag, so it is read right after the handler returns.
						if (ctx._retry)
						{
							done = false;
							invokeState = ctx._invokeState;
						}
						ctx = null;
					}
					else if (op.Success)
					{
						result = op.Result;
					}
				});

				while (!run.IsCompleted)
				{
					yield return new Progress(run.Progress);
				}
			}

			yield return result;
		}
	}
}
