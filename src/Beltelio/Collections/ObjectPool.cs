/*
 * Keeps idle IReusable objects per type in a fixed array of slots. Obtain claims a filled slot or
 * calls the factory, then calls Reset. Return calls Cleanup and stores the object in the first
 * empty slot. A pool is made by an explicit Initialize or lazily on first Obtain or Return,
 * through the activator found in PoolActivatorAttribute, whose constructor calls Initialize. Each
 * pool type registers its Shutdown for ShutdownAll.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Reflection;

namespace Beltelio.Collections
{
	/// <summary>
	/// Class provides lightweight pooling mechanism to make you avoid tracable GC in game loop.
	/// </summary>
	public static class ObjectPool<TReusable>
		where TReusable : class, IReusable
	{
		/// <summary>
		/// Guards only creation and teardown of _Pool and _Factory; Obtain and Return do not take
		/// it.
		/// </summary>
		static object _Lock ;
		static ObjectHandle[] _Pool;
		static Func<TReusable> _Factory;

		/// <summary>
		/// One slot; a null Value means the slot is empty.
		/// </summary>
		struct ObjectHandle
		{
			public object Value;
		}

		static ObjectPool()
		{
			_Lock = new object();
			ObjectPool.RegisterShutdown(Shutdown);
		}

		public static void Initialize(Func<TReusable> factory)
		{
			Initialize(factory, Parallel.ParallelDegree);
		}

		/// <summary>
		/// Throws if a pool already exists. size is the number of idle objects kept, not a limit on
		/// objects in use.
		/// </summary>
		public static void Initialize(Func<TReusable> factory, int size)
		{
			lock (_Lock)
			{
				if (_Pool != null)
				{
					throw new InvalidOperationException(typeof(ObjectPool<>).Name + " has already been initialized.");
				}
				if (factory == null)
				{
					throw new ArgumentNullException("factory");
				}
				if (size <= 0)
				{
					throw new ArgumentOutOfRangeException("size");
				}
				_Factory = factory;
				_Pool = new ObjectHandle[size];
			}
		}

		public static TReusable Obtain()
		{
			InitializePool();
			if (_Pool == null)
			{
				throw new InvalidOperationException(typeof(ObjectPool<>).Name + " has not been initialized. Try call ObjectPool<T>.Initialize or add a initialize method with PoolInitialize attribute");
			}

			var handles = _Pool;
			object value = null;
			// The compare-exchange succeeds only if the slot still holds the value just read, so
			// two callers cannot take the same object; the one that loses moves on to later slots.
			for (int i = 0; i < handles.Length; i++)
			{
				value = handles[i].Value;
				if (value != null)
				{
					if (value != Interlocked.CompareExchange<object>(ref handles[i].Value, null, value))
					{
						value = null;
						continue;
					}
					break;
				}
			}

			// An empty pool never waits; it creates a new object.
			if (value == null)
			{
				value = CreateInstance();
			}
			var ret = (TReusable)value;
			ret.Reset();
			return ret;
		}

		public static void Return(TReusable obj)
		{
			InitializePool();
			if (_Pool == null)
			{
				throw new InvalidOperationException(typeof(ObjectPool<>).Name + " has not been initialized. Try call ObjectPool<T>.Initialize or add a initialize method with PoolInitialize attribute");
			}
			
			obj.Cleanup();
			var handles = _Pool;
			// If every slot is full, the object is not stored and is left to the garbage
			// collector.
			for (int i = 0; i < handles.Length; i++)
			{
				if (handles[i].Value == null)
				{
					handles[i].Value = obj;
					break;
				}
			}
		}
		
		public static void Drain()
		{
			if (_Pool == null)
			{
				return;
			}
			lock (_Lock)
			{
				var handles = _Pool;
				for (int i = 0; i < handles.Length; i++)
				{
					handles[i].Value = null;
				}
			}
		}

		/// <summary>
		/// After Shutdown, the next Obtain or Return runs the activator again and builds a fresh
		/// pool.
		/// </summary>
		public static void Shutdown()
		{
			lock (_Lock)
			{
				_Pool = null;
				_Factory = null;
			}
		}

		private static TReusable CreateInstance()
		{
			return _Factory();
		}

		/// <summary>
		/// The lock is taken only while no pool exists. The activator's constructor calls
		/// Initialize, which locks _Lock again on the same thread; C# lock is reentrant, so this
		/// does not deadlock. Without a registered activator _Pool stays null and the caller
		/// throws.
		/// </summary>
		private static void InitializePool()
		{
			if (_Pool != null)
			{
				return;
			}

			lock (_Lock)
			{
				if (_Pool == null)
				{
					ObjectPool.InitializePool<TReusable>();
				}
			}
		}

		[Conditional("UNITY_EDITOR"), Conditional("IS_DEBUG")]
		private static void CheckReturn(object obj)
		{
			var handles = _Pool;
			for (int i = 0; i < handles.Length; i++)
			{
				var value = handles[i].Value;
				if (value == null)
				{
					return;
				}
			}
		}
	}

	public static class ObjectPool
	{
		static List<Action> _ShutdownList;
		static Dictionary<Type, Type> _Activators;

		/// <summary>
		/// Runs once, on first use, and sees only the assemblies loaded by then. Activators whose
		/// target is not IReusable are skipped, and for a repeated target the last one found wins.
		/// </summary>
		static ObjectPool()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (var assembly in assemblies)
			{
				var activators = assembly.GetCustomAttributes(typeof(PoolActivatorAttribute), false);
				foreach (PoolActivatorAttribute activator in activators)
				{
					if (typeof(IReusable).IsAssignableFrom(activator.Target))
					{
						if (_Activators == null)
						{
							_Activators = new Dictionary<Type, Type>();
						}

						_Activators[activator.Target] = activator.Activator;
					}
				}
			}
		}

		/// <summary>
		/// Activator here is System.Activator. Constructing the instance is enough, because its
		/// constructor does the setup.
		/// </summary>
		internal static void InitializePool<TReusable>() where TReusable : IReusable
		{
			var objType = typeof(TReusable);
			if (_Activators != null && _Activators.ContainsKey(objType))
			{
				var activatorType = _Activators[objType];
				Activator.CreateInstance(activatorType);
			}
		}

		internal static void RegisterShutdown(Action action)
		{
			if (_ShutdownList == null)
			{
				_ShutdownList = new List<Action>();
			}
			_ShutdownList.Add(action);
		}

		/// <summary>
		/// Runs each registered Shutdown in registration order, then drops the list. A pool type
		/// registers only from its static constructor, which runs once, so at most one ShutdownAll
		/// call reaches each pool type.
		/// </summary>
		public static void ShutdownAll()
		{
			if (_ShutdownList != null && _ShutdownList.Count > 0)
			{
				var self = _ShutdownList;
				for (int i = 0, c = self.Count; i < c; i++)
				{
					(self[i])();
					self[i] = null;
				}
				_ShutdownList = null;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
	public sealed class PoolActivatorAttribute : Attribute
	{
		readonly Type _activator;
		readonly Type _target;

		public PoolActivatorAttribute(Type activatorType, Type reusableType)
		{
			_activator = activatorType;
			_target = reusableType;
		}

		public Type Activator
		{
			get { return _activator; }
		}

		public Type Target
		{
			get { return _target; }
		}
	}
}
