// Stand-in for Unity's AssetBundle and AssetBundleRequest (headless): a bundle holds named assets;
// loading one that it lacks gives null, as in Unity. A request is done at once. A bundle file (as
// WWW.assetBundle reads it) is a zip archive: each entry is an asset named after its file name
// without extension, made as Resources makes one from a file of that extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		bool _unloaded;

		internal static AssetBundle FromBytes(byte[] bytes)
		{
			var bundle = new AssetBundle();
			using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read)) {
				foreach (var entry in zip.Entries) {
					if (entry.Name.Length == 0) continue;
					var data = new MemoryStream();
					using (var s = entry.Open()) s.CopyTo(data);
					var asset = Resources.FromBytes(data.ToArray(), entry.Name);
					if (asset != null) bundle._assets[asset.name] = asset;
				}
			}
			return bundle;
		}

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
