/*
 * The handle of a routine run by ScriptRunner: its status, progress and exception, with callbacks
 * run when it ends (at once when it has already ended). AsCoroutine waits for the end inside
 * another coroutine.
 */
using System;
using System.Collections;

namespace Beltelio
{
	public class Operation : IContinuable<Operation>
	{
		Action _onCompleted;

		public OperationStatus Status { get; internal set; }

		public Exception Exception { get; internal set; }

		public float Progress { get; internal set; }

		public bool IsCompleted
		{
			get { return Status >= OperationStatus.RanToCompletion; }
		}

		public bool Success
		{
			get { return Status == OperationStatus.RanToCompletion; }
		}

		public Operation OnCompleted(Action<Operation> action)
		{
			AddCompleted(() => action(this));
			return this;
		}

		public Operation ContinueWith(Action<Operation> action)
		{
			return OnCompleted(action);
		}

		public IEnumerator AsCoroutine()
		{
			while (!IsCompleted)
			{
				yield return null;
			}
		}

		protected void AddCompleted(Action action)
		{
			if (IsCompleted)
			{
				action();
			}
			else
			{
				_onCompleted += action;
			}
		}

		internal void Complete(OperationStatus status, Exception exception)
		{
			Exception = exception;
			if (status == OperationStatus.RanToCompletion)
			{
				Progress = 1.0f;
			}
			Status = status;

			var onCompleted = _onCompleted;
			_onCompleted = null;
			if (onCompleted != null)
			{
				onCompleted();
			}
		}

		internal virtual void SetResult(object result)
		{
		}
	}
}
