/*
 * Runs coroutines with a global limit. _Workers is one budget shared by every RunAll call, so
 * routines started by RunAll never exceed ParallelDegree at once. With IsEnabled, routines
 * overlap; otherwise each is awaited in turn. Lock gives coroutines a name-keyed mutual exclusion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Beltelio.Collections
{
	public static class Parallel
	{
		static int _Workers;
		static int _ParallelDegree;
		static HashSet<string> _Locks;

		static Parallel()
		{
			// The setter adds the change to _Workers, so from 0 both become processorCount × 2,
			// e.g. 8 on four cores. A single-core device runs routines in turn.
			ParallelDegree = SystemInfo.processorCount*2;
			IsEnabled = SystemInfo.processorCount > 1;
		}

		public static int ParallelDegree
		{
			get
			{
				return _ParallelDegree;
			}
			// Shifts _Workers by the difference and leaves running routines alone. Example: going
			// from 8 to 4 with 6 running takes _Workers from 2 to -2, so nothing new starts until
			// three finish.
			set
			{
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("value", value, "Parallel degree should be greater than zero.");
				}
				else if (_ParallelDegree != value)
				{
					var diff = value - _ParallelDegree;
					_ParallelDegree = value;
					_Workers += diff ;
				}
			}
		}

		public static bool IsEnabled
		{
			get;
			set;
		}

		public static IEnumerator RunAll(IEnumerable<IEnumerator> routines)
		{
			return RunAll(routines, CancellationToken.None);
		}

		public static IEnumerator RunAll(IEnumerable<IEnumerator> routines, CancellationToken cancellationToken)
		{
			if (routines == null)
			{
				throw new ArgumentNullException("routineFactory");
			}
			if (cancellationToken.IsCancellationRequested)
			{
				yield break;
			}

			if (IsEnabled)
			{
				var runningCount = 0;
				var routineEnumerator = routines.GetEnumerator();
				// A worker is reserved before MoveNext, so a lazy sequence is asked for its next
				// routine only when one can start. A null routine or the end of the sequence gives
				// the worker back.
				while (true)
				{
					while (_Workers <= 0)
					{
						yield return null;
					}
					// Cancellation stops new starts, and the yield break also skips waiting for
					// routines already started.
					if (cancellationToken.IsCancellationRequested)
					{
						yield break;
					}
					_Workers--;

					if (routineEnumerator.MoveNext())
					{
						var routine = routineEnumerator.Current;
						if (routine == null)
						{
							_Workers++;
							continue;
						}

						runningCount++;
						ScriptRunner.StartCoroutine(routine.ContinueWith(() =>
						{
							_Workers++;
							runningCount--;
						}));
					}
					else
					{
						_Workers++;
						break;
					}
				}

				// Waits until every routine started by this call has finished.
				while (runningCount > 0)
				{
					yield return null;
				}
			}
			else
			{
				// Each routine holds one worker and is awaited before the next one is pulled.
				foreach (var routine in routines)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						yield break;
					}
					if (routine == null)
					{
						continue;
					}

					// simply running
					while (_Workers <= 0)
					{
						yield return null;
					}

					_Workers--;
					yield return ScriptRunner.StartCoroutine(routine);
					_Workers++;
				}
			}
		}

		public static Lock AquireLock(string lockName)
		{
			return new Lock(lockName);
		}

		/// <summary>
		/// The constructor takes the name if it is free. Otherwise the caller yields Aquire, which
		/// polls each frame. Release frees the name only if this instance holds it.
		/// </summary>
		public class Lock
		{
			string _name;
			bool _aquired;

			public Lock(string name)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}

				this._name = name;
				if (Parallel._Locks == null)
				{
					Parallel._Locks = new HashSet<string>();
				}

				if (!Parallel._Locks.Contains(this._name))
				{
					Parallel._Locks.Add(this._name);
					this._aquired = true;
				}
			}

			public bool IsAquired
			{
				get { return _aquired; }
			}

			public IEnumerator Aquire()
			{
				if (_aquired)
				{
					yield break;
				}

				while (Parallel._Locks.Contains(this._name))
				{
					yield return null;
				}

				Parallel._Locks.Add(this._name);
				this._aquired = true;
			}

			public void Release()
			{
				if (this._aquired)
				{
					Parallel._Locks.Remove(this._name);
					this._aquired = false;
				}
			}
		}
	}
}
