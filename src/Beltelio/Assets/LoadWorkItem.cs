/*
 * Loads one asset bundle from a URL, optionally through Unity's version cache, and optionally one
 * named asset from it, as a coroutine that reports progress and a final JobStatus and hands its
 * results to a callback. Instances are pooled: Obtain calls Reset, the caller calls Initialize and
 * runs Load, and Return calls Cleanup. A bundle already registered with AssetReferences is reused
 * instead of downloaded, and such a shared bundle is never unloaded here. Load invokes the
 * callback once on each of its return paths.
 */
using Beltelio.Collections;
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using Beltelio.Util;

[assembly: PoolActivator(typeof(Beltelio.Assets.LoadWorkItem.PoolActivator), typeof(Beltelio.Assets.LoadWorkItem))]

namespace Beltelio.Assets
{
	internal class LoadWorkItem : IReusable
	{
		/// <summary>
		/// Private, so instances come only from the pool's factory, Create.
		/// </summary>
		private LoadWorkItem() {}

		/// <summary>
		/// Runs on Return; dropping the token and the callback stops an idle pooled item from
		/// keeping the caller's objects alive.
		/// </summary>
		void IReusable.Cleanup()
		{
			this.CancellationToken = CancellationToken.None;
			this.Callback = null;
		}

		/// <summary>
		/// Runs on Obtain, before Initialize, so every obtained item starts at NotCompleted with
		/// zero progress.
		/// </summary>
		void IReusable.Reset()
		{
			this.Url = this.AssetName = null;
			this.Version = 0;
			this.Progress = 0.0f;
			this.Options = AssetBundleLoadOptions.None;
			this.Status = JobStatus.NotCompleted;
		}

		private static LoadWorkItem Create()
		{
			return new LoadWorkItem();
		}

		public AssetBundleLoadOptions Options { get; private set; }

		public CancellationToken CancellationToken { get; private set; }

		public string Url { get; private set; }

		public int Version { get; private set; }

		public string AssetName { get; private set; }

		public Type AssetType { get; private set; }

		public AssetLoadCallback Callback { get; private set; }

		public float Progress { get; private set; }

		public bool Success
		{
			get
			{
				return this.Status == JobStatus.Success;
			}
		}

		public string ErrorMessage { get; private set; }

		/// <summary>
		/// The setter is public so LoadingQueue can report MissingAssetBundle or Canceled without
		/// running Load.
		/// </summary>
		public JobStatus Status { get; set; }

		public bool IsCanceled
		{
			get
			{
				return this.Status == JobStatus.Canceled;
			}
		}

		/// <summary>
		/// Created by ObjectPool through the assembly attribute when the pool is first needed; its
		/// constructor creates the pool with room for 32 idle items.
		/// </summary>
		internal class PoolActivator
		{
			public PoolActivator()
			{
				ObjectPool<LoadWorkItem>.Initialize(LoadWorkItem.Create, 32);
			}
		}
		
		/// <summary>
		/// Copies the request into the item and returns it for chaining. Options are dropped only
		/// when ReleaseCompressedData and AssetBundleOnly are both set and Cache is not:
		/// ReleaseCompressedData|AssetBundleOnly becomes None, while adding Cache keeps all three.
		/// An empty or null asset name then adds AssetBundleOnly, since there is no asset to load.
		/// </summary>
		public LoadWorkItem Initialize(string url, int version, string assetName, Type assetType, AssetBundleLoadOptions options, CancellationToken cancellationToken, AssetLoadCallback callback)
		{
			this.Url = url;
			this.Version = version;
			this.AssetName = assetName;
			this.AssetType = assetType;
			this.CancellationToken = cancellationToken;
			this.Callback = callback;
			this.Options = options.HasFlag(AssetBundleLoadOptions.ReleaseCompressedData | AssetBundleLoadOptions.AssetBundleOnly)
				&& !options.HasFlag(AssetBundleLoadOptions.Cache)
				? AssetBundleLoadOptions.None
				: options;
			if (string.IsNullOrEmpty(this.AssetName))
			{
				this.Options |= AssetBundleLoadOptions.AssetBundleOnly;
			}
			return this;
		}
		
		public IEnumerator Load()
		{
			// A token cancelled before the start is reported Canceled without any download.
			if (this.CancellationToken.IsCancellationRequested)
			{
				this.Status = JobStatus.Canceled;
				Callback(this, null, null);
				yield break;
			}

			var cache = this.Options.HasFlag(AssetBundleLoadOptions.Cache);
			var force = this.Options.HasFlag(AssetBundleLoadOptions.ForceDownload);
			var unload = this.Options.HasFlag(AssetBundleLoadOptions.ReleaseCompressedData);
			var abOnly = this.Options.HasFlag(AssetBundleLoadOptions.AssetBundleOnly);

			// With an asset to load, Progress is split in halves: the download covers 0 to 0.5 and
			// asset loading 0.5 to 1. With one phase the download alone covers 0 to 1.
			var phaseCount = abOnly || string.IsNullOrEmpty(this.AssetName) ? 1 : 2;

			var reference = ServiceLocator.GetService<AssetReferences>();
			// The lookup key is the URL's file name without extension; for example, a path ending
			// in /bundles/ui.unity3d gives "ui".
			var assetBundleName = Path.GetFileNameWithoutExtension(new Uri(Url).LocalPath);

			AssetBundle assetBundle = null;
			// ForceDownload skips the shared lookup, so the bundle is fetched again.
			var shared = !force && reference.TryGetAssetBundle(assetBundleName, out assetBundle);
			if (!shared)
			{
				WWW download;

				if (cache)
				{
					// Waits frame by frame until Unity's cache is ready before querying it.
					while (!Caching.ready)
					{
						yield return null;
					}
					// With ForceDownload and a cached copy of this version, InvalidateCache runs
					// and is awaited to its end before the load below.
					if (Caching.IsVersionCached(Url, Version) && force)
					{
						yield return ScriptRunner.StartCoroutine(InvalidateCache(Url, Version));
					}

					download = WWW.LoadFromCacheOrDownload(Url, Version);
				}
				else
				{
					download = new WWW(Url);
				}

				while (!download.isDone)
				{
					// For example, 0.6 of a two-phase download gives a Progress of 0.3.
					this.Progress = download.progress / phaseCount;
					yield return null;
				}

				// Cancellation is checked only after the download ends. A download that ended with
				// an error is reported as NetworkError instead. Unload(true) also destroys any
				// objects already loaded from the fresh bundle.
				if (this.CancellationToken.IsCancellationRequested && download.error == null)
				{
					if (download.assetBundle != null)
					{
						download.assetBundle.Unload(true);
					}
					this.Status = JobStatus.Canceled;
					download.Dispose();
					Callback(this, null, null);
					yield break;
				}
				if (download.error != null)
				{
					ErrorMessage = download.error;
					this.Status = JobStatus.NetworkError;
					download.Dispose();
					Callback(this, null, null);
					yield break;
				}
				// A null bundle after an error-free download is reported as MissingAssetBundle.
				assetBundle = download.assetBundle;
				download.Dispose();
				if (assetBundle == null)
				{
					this.Status = JobStatus.MissingAssetBundle;
					Callback(this, null, null);
					yield break;
				}
			}

			UnityEngine.Object asset = null;
			if (!abOnly)
			{
				// UseAsync selects LoadAsync, polled each frame while Progress moves from 0.5
				// toward 1; otherwise the blocking Load is used.
				if (AssetBundleManager.UseAsync)
				{
					var request = assetBundle.LoadAsync(AssetName, AssetType);
					while (!request.isDone)
					{
						this.Progress = 0.5f + request.progress / phaseCount;
						yield return null;
					}
					asset = request.asset;
				}
				else
				{
					asset = assetBundle.Load(this.AssetName, this.AssetType);
				}

				// A shared bundle is left loaded; only a bundle this item downloaded is unloaded,
				// together with its objects.
				if (this.CancellationToken.IsCancellationRequested)
				{
					if (!shared)
					{
						assetBundle.Unload(true);
					}
					this.Status = JobStatus.Canceled;
					Callback(this, null, null);
					yield break;
				}
			}

			// ReleaseCompressedData unloads a downloaded bundle with false, which keeps the loaded
			// asset. The callback then gets null for the bundle, whether it was shared or
			// downloaded.
			if (unload)
			{
				if (!shared)
				{
					assetBundle.Unload(false);
				}
				assetBundle = null;
			}

			this.Progress = 1.0f;
			// A bundle-only job loads no asset and so succeeds. An asset job succeeds only with a
			// non-null asset and is otherwise MissingAsset.
			var success = abOnly == (asset == null);
			if (success)
			{
				this.Status = JobStatus.Success;
			}
			else
			{
				this.Status = JobStatus.MissingAsset;
			}

			Callback(this, assetBundle, asset);
		}

		/// <summary>
		/// Requests the same URL and version with CRC values 1, 2, 3 and so on, waiting on each,
		/// until one returns an error; the loop has no other exit.
		/// </summary>
		private IEnumerator InvalidateCache(string url, int version)
		{
			uint dummyCrc = 0;

			WWW www;
			do 
			{
				dummyCrc++;
				www = WWW.LoadFromCacheOrDownload(url, version, dummyCrc);
				yield return www;
			} while (www.error == null);
		}
	}
}
