/*
 * Records how an internal asset-loading job ended, telling cancellation, network failure and a
 * missing bundle or asset apart from success.
 */
namespace Beltelio.Assets
{

	/// <summary>
	/// NotCompleted is zero, so a new job starts there.
	/// </summary>
	internal enum JobStatus
	{

		/// <summary>
		/// Job has not completed.
		/// </summary>
		NotCompleted,

		/// <summary>
		/// Job has been canceled.
		/// </summary>
		Canceled,

		/// <summary>
		/// Job has faulted by a network error.
		/// </summary>
		NetworkError,

		/// <summary>
		/// Job has faulted because the AssetBundle is not found.
		/// </summary>
		MissingAssetBundle,

		/// <summary>
		/// Job has faulted because the Asset is not found.
		/// </summary>
		MissingAsset,

		/// <summary>
		/// Job has completed successfully.
		/// </summary>
		Success

	}

}
