using System;
using System.Collections.Generic;
using UnityEngine;

namespace Beltelio.Assets
{
    public static class AssetBundleDatabase
    {
	    #region Asset bundle updated event
        static event EventHandler<AssetBundleUpdatedEventArgs> _AssetBundleUpdated;
        internal static event EventHandler<AssetBundleUpdatedEventArgs> AssetBundleUpdated
        {
            add {
                _AssetBundleUpdated += value;
            }
            remove {
                _AssetBundleUpdated -= value;
            }
        }
	    #endregion

        static Dictionary<string, AssetBundleMetadata> _AssetBundleInfos = new Dictionary<string, AssetBundleMetadata>();

        /// <summary>
        /// Set a new asset bundle resource information to the database.
        /// </summary>
        /// <param name='name'>
        /// Name.
        /// </param>
        /// <param name='version'>
        /// Version.
        /// </param>
        /// <param name='downloadUrl'>
        /// Download URL.
        /// </param>
        /// <exception cref='ArgumentException'>
        ///     <para>Raises when the name is not set.</para>
        ///     <para>Raises when the download URL is not set.</para>
        ///     <para>Raises when a new version number is lower than the old one.</para>
        /// </exception>
        /// <exception cref='ArgumentOutOfRangeException'>
        /// Raises when the version number is lower than one.
        /// </exception>
        public static void Set(string name, int version, string downloadUrl)
        {
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentException("The name should exitsts.", "name");
            }
            else if (string.IsNullOrEmpty(downloadUrl)) {
                throw new ArgumentException("The download URL should exists.", "downlaodUrl");
            }

            if (version <= 0) {
                throw new ArgumentOutOfRangeException("version", "The version number should greater than zero.");
            }

            var newData = new AssetBundleMetadata(name, version, downloadUrl);
            if (_AssetBundleInfos.ContainsKey(newData.Name)) {
                var oldData = _AssetBundleInfos[newData.Name];
                if (oldData == newData) {
                    return;
                }
                else if (newData.Version < oldData.Version) {
                    throw new ArgumentException(
                        "AssetBundleDatabase.Set: version cannot be lower than the old one's."
                    );
                }
                _AssetBundleInfos[newData.Name] = newData;

				#region Dispatch Asset bundle updated event
                if (_AssetBundleUpdated != null) {
                    var eventArgs = new AssetBundleUpdatedEventArgs(
                        old: oldData, @new: newData
                    );
                    _AssetBundleUpdated(null, eventArgs);
                }
				#endregion
            }
            else {
                _AssetBundleInfos[newData.Name] = newData;
            }
        }

        /// <summary>
        /// Get the AssetBundleInfo with the specified name.
        /// </summary>
        /// <param name='name'>
        /// Name.
        /// </param>
        public static AssetBundleMetadata Get(string name)
        {
            if (_AssetBundleInfos.ContainsKey(name)) {
                return _AssetBundleInfos[name];
            }

            return AssetBundleMetadata.None;
        }

        /// <summary>
        /// Determines whether this instance is cached the specified name.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is cached the specified name; otherwise, <c>false</c>.
        /// </returns>
        /// <param name='name'>
        /// Name.
        /// </param>
        public static bool IsCached(string name)
        {
            var assetBundleInfo = Get(name);
            if (assetBundleInfo == AssetBundleMetadata.None) {
                return false;
            }

            var url = assetBundleInfo.DownloadUrl;
            var version = assetBundleInfo.Version;
            return Caching.IsVersionCached(url, version);
        }
    }
}
