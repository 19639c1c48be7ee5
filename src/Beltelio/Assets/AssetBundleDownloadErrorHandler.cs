using System;
using System.Collections;

namespace Beltelio.Assets
{

	/// <summary>
	/// A delegate before download error callback.
	/// </summary>
	/// <remarks>
	/// If the callback returns non-null enumerator, the enumerator will executed.
	/// </remarks>
	public delegate IEnumerator AssetBundleDownloadErrorHandler( Exception error, AssetBundleMetadata assetBundle );

}
