using System;

namespace Beltelio.Assets
{

	/// <summary>
	/// An option at loading an AssetBundle.
	/// </summary>
	[Flags]
	public enum AssetBundleLoadOptions
	{

		/// <summary>
		/// No options specified.
		/// </summary>
		None = 0,

		/// <summary>
		/// Cache the AssetBundle in the IContext.
		/// </summary>
		Cache = 1,

		/// <summary>
		/// Always download AssetBundle, even if it is cached.
		/// </summary>
		ForceDownload = 2,

		/// <summary>
		/// Release downloaded LZMA data while preparing.
		/// </summary>
		ReleaseCompressedData = 4,

		/// <summary>
		/// Load AssetBundle, Do not load asset data.
		/// </summary>
		AssetBundleOnly = 8,

		/// <summary>
		/// loadOptions = Cache | ReleaseCompressedData.
		/// </summary>
		Default = Cache | ReleaseCompressedData,

		/// <summary>
		/// loadOptions = Cache | ReleaseCompressedData | AssetBundleOnly.
		/// </summary>
		PreparingData = Cache | ReleaseCompressedData | AssetBundleOnly

	}

}
