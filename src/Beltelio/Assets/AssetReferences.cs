/*
 * Wraps the generic ReferenceCounter with entry points for bundles keyed by name and assets keyed
 * by the combined asset id. Bundle and asset entries are looked up by type argument as well as
 * key.
 */
using Beltelio.Util;
using UnityObject = UnityEngine.Object;
using UnityAssetBundle = UnityEngine.AssetBundle;

namespace Beltelio.Assets {

    /// <summary>
    /// The manager uses one instance for all reference counts and publishes it through
    /// ServiceLocator.
    /// </summary>
    class AssetReferences : ReferenceCounter {

        public AssetReferences() {
        }

        public bool TryGetAssetBundle(string assetBundleName, out UnityAssetBundle assetBundle) {
            return TryGetObject(assetBundleName, out assetBundle);
        }

        public bool ContainsAssetBundle(string assetBundleName) {
            // Checks only entries stored as AssetBundle.
            return ContainsKey<UnityAssetBundle>(assetBundleName);
        }

        /// <summary>
        /// Leaves asset null when nothing is tracked; a tracked object of another type makes the
        /// cast throw InvalidCastException.
        /// </summary>
        public bool TryGetAsset<TAsset>(string assetId, out TAsset asset) where TAsset : UnityObject {
            asset = null;
            UnityObject obj;
            var result = TryGetObject(assetId, out obj);
            if (result) {
                asset = (TAsset)obj;
            }
            return result;
        }

        public bool ContainsAsset(string assetId) {
            return ContainsKey<UnityObject>(assetId);
        }

        public void AddAssetRef(string assetId) {
            AddRef<UnityObject>(assetId);
        }

        public void AddAssetBundleRef(string assetBundleName) {
            AddRef<UnityAssetBundle>(assetBundleName);
        }

        /// <summary>
        /// Starts tracking an object that is not yet present; already tracked objects gain
        /// references through AddAssetRef instead.
        /// </summary>
        public void TrackAsset(string assetId, UnityObject target) {
            Track(assetId, target);
        }

        public void TrackAssetBundle(string assetBundleName, UnityAssetBundle target) {
            Track(assetBundleName, target);
        }
    }
}
