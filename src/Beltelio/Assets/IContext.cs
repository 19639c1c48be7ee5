/*
 * Loads Unity assets out of named AssetBundles without blocking, handing back an Operation typed
 * to the requested asset. The four BeginLoad overloads take the same bundle and asset names and
 * add AssetBundleLoadOptions, a CancellationToken, both or neither. UnloadAssets frees assets
 * nothing references, and Dispose comes from IDisposable.
 */
using System;
using UnityEngine;

namespace Beltelio.Assets
{

	/// <summary>
	/// Every load is constrained to UnityEngine.Object types, so TAsset can be a texture, prefab or
	/// other Unity object but not a plain class. The options are flags, so callers combine values
	/// such as Cache with AssetBundleOnly rather than picking one.
	/// </summary>
	public interface IContext : IDisposable
	{

		/// <summary>
		/// Loads the asset asynchronously.
		/// </summary>
		/// <returns>The async.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <typeparam name="TAsset">The 1st type parameter.</typeparam>
		Operation<TAsset> BeginLoad<TAsset>( string assetBundleName, string assetName )
			where TAsset : UnityEngine.Object;

		/// <summary>
		/// Loads the asset asynchronously, handling cancellation.
		/// </summary>
		/// <returns>The asset async.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <typeparam name="TAsset">The 1st type parameter.</typeparam>
		Operation<TAsset> BeginLoad<TAsset>( string assetBundleName, string assetName, CancellationToken cancellationToken )
			where TAsset : UnityEngine.Object;

		/// <summary>
		/// Loads the asset asynchronously, handling options for loading AssetBundle.
		/// </summary>
		/// <returns>The asset async.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <param name="options">Options.</param>
		/// <typeparam name="TAsset">The 1st type parameter.</typeparam>
		Operation<TAsset> BeginLoad<TAsset>( string assetBundleName, string assetName, AssetBundleLoadOptions options )
			where TAsset : UnityEngine.Object;

		/// <summary>
		/// Loads the asset asynchronously, handling options for loading AssetBundle and cancellation.
		/// </summary>
		/// <returns>The asset async.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <param name="options">Options.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <typeparam name="TAsset">The 1st type parameter.</typeparam>
		Operation<TAsset> BeginLoad<TAsset>( string assetBundleName, string assetName, AssetBundleLoadOptions options, CancellationToken cancellationToken )
			where TAsset : UnityEngine.Object;

		/// <summary>
		/// Unloads assets that are not being referenced anywhere.
		/// </summary>
		void UnloadAssets();

	}

}
