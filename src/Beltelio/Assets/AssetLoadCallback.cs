/*
 * Object here resolves to UnityEngine.Object, since only UnityEngine is imported.
 */
using UnityEngine;

namespace Beltelio.Assets
{

	internal delegate void AssetLoadCallback( LoadWorkItem task, AssetBundle assetBundle, Object asset );

}
