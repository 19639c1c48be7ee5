/*
 * Poolable List<T>: Cleanup empties it on return, Reset drops its capacity to zero on obtain, and
 * its activator sizes the pool by Parallel.ParallelDegree.
 */
using System.Collections.Generic;

namespace Beltelio.Collections
{
	public class ReusableList<T> : List<T>, IReusable
	{
		public void Cleanup()
		{
			this.Clear();
		}

		public void Reset()
		{
			this.Capacity = 0;
		}

		public class PoolActivator
		{
			public PoolActivator()
			{
				ObjectPool<ReusableList<T>>.Initialize(ReusableList<T>.Create);
			}
		}

		private static ReusableList<T> Create()
		{
			return new ReusableList<T>();
		}
	}
}
