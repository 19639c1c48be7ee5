/*
 * An Operation that ends with a result: the last value of type T its routine yielded.
 */
using System;

namespace Beltelio
{
	public class Operation<T> : Operation, IContinuable<Operation<T>>
	{
		public T Result { get; private set; }

		public Operation<T> OnCompleted(Action<Operation<T>> action)
		{
			AddCompleted(() => action(this));
			return this;
		}

		public Operation<T> ContinueWith(Action<Operation<T>> action)
		{
			return OnCompleted(action);
		}

		internal override void SetResult(object result)
		{
			Result = (T)result;
		}
	}
}
