// Stand-in for Unity's AssetBundle and AssetBundleRequest (headless): a bundle holds named assets;
// loading one that it lacks gives null, as in Unity. A request is done at once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		bool _unloaded;

		public Object Load(string name, Type type)
		{
			Object o;
			return !_unloaded && _assets.TryGetValue(name, out o) && type.IsInstanceOfType(o) ? o : null;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return new AssetBundleRequest { asset = Load(name, type), _done = true };
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			_unloaded = true;
			if (unloadAllLoadedObjects)
				foreach (var o in _assets.Values) Destroy(o);
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
