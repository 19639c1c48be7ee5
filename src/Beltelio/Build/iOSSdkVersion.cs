/*
 * Selects the device or simulator SDK; no member has the value zero.
 */
namespace Beltelio.Build
{

	public enum iOSSdkVersion
	{

		/// <summary>
		///  実機用のSDKを使用する
		/// </summary>
		DeviceSDK = 1,

		/// <summary>
		/// シミュレータ向けのSDKを使用する
		/// </summary>
		SimulatorSDK = 2
	}

}
