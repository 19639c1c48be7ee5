/*
 * Cooperative cancellation flag with callbacks. Cancel sets the flag once and runs the registered
 * callbacks in reverse order of registration. Register on a cancelled token runs the callback at
 * once. The shared None instance can never be cancelled and ignores registrations.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Beltelio
{
	public class CancellationToken
	{
		/// <summary>
		/// Created on the first Register and set to null by Cancel, so callbacks are not kept
		/// afterwards.
		/// </summary>
		Stack<Action> _callbacks;

		public static readonly CancellationToken None = new CancellationToken();

		public bool IsCancellationRequested { get; private set; }

		/// <summary>
		/// Throw OperationCanceledException when cancelation requested.
		/// </summary>
		public void ThrowIfCancellationRequested()
		{
			if (IsCancellationRequested)
			{
				throw new OperationCanceledException();
			}
		}

		public void Cancel()
		{
			if (IsCancellationRequested)
			{
				return;
			}
			if (this == None)
			{
				return;
			}

			IsCancellationRequested = true;

			while (_callbacks != null && _callbacks.Count > 0)
			{
				var cb = _callbacks.Pop();
				cb();
			}

			_callbacks = null;
		}

		public void Register(Action callback)
		{
			if (this == None)
			{
				return;
			}
			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}
			if (IsCancellationRequested)
			{
				callback();
			}
			else
			{
				if (_callbacks == null)
				{
					_callbacks = new Stack<Action>();
				}
				_callbacks.Push(callback);
			}
		}
	}
}
