/*
 * Keeps objects under a pair of type argument and string key, each with a reference count, and
 * serialises all access on one lock object. Track registers an object at count 1. AddRef raises
 * the count and returns the object. Release lowers the count; at zero it removes the entry and
 * hands the object to the caller, who then owns its disposal. ContainsKey and TryGetObject look
 * objects up without changing counts. Because T is part of the key, every call must use the same T
 * that Track used.
 */
using System;
using System.Collections.Generic;

namespace Beltelio.Util
{
	/// <summary>
	/// 参照カウンタ
	/// </summary>
	public class ReferenceCounter
	{
		// 参照カウンタ
		private struct Ref : ICloneable
		{
			public readonly object Target;
			public readonly int RefNumber;

			public Ref(object target, int refNum)
			{
				Target = target;
				RefNumber = refNum;
			}

			/// <summary>
			/// Ref is immutable. AddRef and Release return new values, and the caller must store
			/// them back into the dictionary.
			/// </summary>
			public Ref AddRef()
			{
				return new Ref(Target, RefNumber + 1);
			}
			public Ref Release()
			{
				return new Ref(Target, RefNumber - 1);
			}

			public object Clone()
			{
				return new Ref(Target, RefNumber);
			}
		}

		// ターゲットオブジェクト
		Dictionary<Type, Dictionary<string, Ref>> _types;

		// lock 用
		object _lock = new object();

		/// <summary>
		/// 参照カウントを追加する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="target"></param>
		public void Track<T>(string key, T target) where T : class
		{
			if (target == null)
				throw new ArgumentNullException("target", "Should not track null object.");
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Key should not be empty.");

			lock (_lock)
			{
				// The map is created lazily here and reset to null by Release when its last entry
				// goes, so every reader checks it for null first.
				if (_types == null)
					_types = new Dictionary<Type, Dictionary<string, Ref>>();

				var type = typeof(T);

				if (!_types.ContainsKey(type))
					_types.Add(type, new Dictionary<string, Ref>());

				var keys = _types[type];

				// A duplicate key for the same T throws instead of raising the count. Further
				// references go through AddRef.
				if (keys.ContainsKey(key))
					throw new ArgumentException("The key has already been tracked.");

				keys[key] = new Ref(target, 1);
			}
		}

		// ターゲットが存在するかどうか
		public bool ContainsKey<T>(string key) where T : class
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Key should not be empty.");

			var type = typeof(T);

			lock (_lock)
			{
				return _types != null && _types.ContainsKey(type) && _types[type].ContainsKey(key);
			}
		}

		// 登録されているターゲットを取得する
		public bool TryGetObject<T>(string key, out T target) where T : class
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Key should not be empty.");

			target = null;
			var type = typeof(T);
			bool ret = false;

			lock (_lock)
			{
				ret = _types != null && _types.ContainsKey(type) && _types[type].ContainsKey(key);
				if (ret)
				{
					target = (T)_types[type][key].Target;
				}
			}

			return ret;
		}

		/// <summary>
		/// 参照カウンタを加算する
		/// 
		/// 一度も追跡されていない場合は null を返す
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public T AddRef<T>(string key) where T : class
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Key should not be empty.");

			var type = typeof(T);

			lock (_lock)
			{
				if (_types == null ||
					!_types.ContainsKey(type) ||
					!_types[type].ContainsKey(key))
				{
					// An untracked key returns null and changes nothing. A tracked entry never
					// holds null, because Track rejects null.
					return null;
				}

				var r = _types[type][key];
				var target = (T)r.Target;
				_types[type][key] = r.AddRef();
				return target;
			}
		}

		/// <summary>
		/// 参照カウンタを減算する
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <returns></returns>
		public bool Release<T>(string key) where T : class
		{
			T target;
			// Discards the released object. Callers that must dispose it use the out overload.
			return this.Release(key, out target);
		}

		/// <summary>
		/// 参照カウンタを減算し、target が破棄された場合はターゲットオブジェクトを返す
		/// 
		/// 登録されていない場合は false を返す
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="key"></param>
		/// <param name="target"></param>
		/// <returns>target が破棄された場合 true を返す</returns>
		public bool Release<T>(string key, out T target) where T : class
		{
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Key should not be empty.");

			target = null;
			Type type = typeof(T);

			lock (_lock)
			{
				if (_types == null ||
					!_types.ContainsKey(type) ||
					!_types[type].ContainsKey(key))
				{
					return false;
				}

				Ref r = _types[type][key];
				Ref r2 = r.Release();

				// Example: after Track and one AddRef the count is 2. The first Release stores 1
				// and returns false. The second reaches 0, removes the entry, sets target and
				// returns true.
				bool ret = (r2.RefNumber == 0);
				if (ret)
				{
					// Empty inner maps are pruned, and so is an empty outer map, which sends
					// _types back to null.
					_types[type].Remove(key);
					if (_types[type].Count == 0)
					{
						_types.Remove(type);
					}
					if (_types.Count == 0)
					{
						_types = null;
					}
					target = (T)r2.Target;
				}
				else
				{
					_types[type][key] = r2;
				}

				return ret;
			}
		}
	}
}
