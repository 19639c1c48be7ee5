/*
 * Holds an asset bundle's name, version and download URL as an immutable value that compares by
 * all three fields, plus the event arguments that carry a bundle's old and new metadata.
 */
using System;
using Beltelio.Util;

namespace Beltelio.Assets {

    public struct AssetBundleMetadata {

        /// <summary>
        /// All fields are null or zero.
        /// </summary>
        public static AssetBundleMetadata None = new AssetBundleMetadata(null, 0, null);

        readonly string _name;
        public string Name { get { return _name; } }

        readonly int _version;
        public int Version { get { return _version; } }

        readonly string _downloadUrl;
        public string DownloadUrl { get { return _downloadUrl; } }

        public AssetBundleMetadata(string name, int version, string downloadUrl) {
            _name = name;
            _version = version;
            _downloadUrl = downloadUrl;
        }

        public override bool Equals(object obj) {
            if (obj == null || !(obj is AssetBundleMetadata)) {
                return false;
            }

            var that = (AssetBundleMetadata) obj;
            // String fields use ordinal == comparison, and two null names compare equal.
            return _name == that._name &&
                   _version == that._version &&
                   _downloadUrl == that._downloadUrl;
        }

        /// <summary>
        /// Each field is folded into the running hash in turn, so equal values produce equal
        /// hashes.
        /// </summary>
        public override int GetHashCode() {
            var hash = 0;

            hash = Hash.Combine(_name, hash);
            hash = Hash.Combine(_version, hash);
            hash = Hash.Combine(_downloadUrl, hash);

            return hash;
        }

        public static bool operator ==(AssetBundleMetadata left, AssetBundleMetadata right) {
            // object.Equals boxes both values and calls the override above.
            return Equals(left, right);
        }

        public static bool operator !=(AssetBundleMetadata left, AssetBundleMetadata right) {
            return !(left == right);
        }
    }

    /// <summary>
    /// Carries a bundle's metadata before and after an update.
    /// </summary>
    public class AssetBundleUpdatedEventArgs : EventArgs {
        readonly AssetBundleMetadata _old;
        public AssetBundleMetadata Old { get { return _old; } }

        readonly AssetBundleMetadata _new;
        public AssetBundleMetadata New { get { return _new; } }

        public AssetBundleUpdatedEventArgs(AssetBundleMetadata old, AssetBundleMetadata @new) {
            _old = old;
            _new = @new;
        }
    }
}
