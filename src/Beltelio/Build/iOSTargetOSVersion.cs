/*
 * Values encode major times 100 plus minor, so iOS 4.2 is 402.
 */
namespace Beltelio.Build
{

	public enum iOSTargetOSVersion
	{

		Unknown = 0,

		// iOS4.0
		iOS_4_0 = 400,

		// iOS4.1
		iOS_4_1 = 401,

		// iOS4.2
		iOS_4_2 = 402,

		// iOS5.0
		iOS_5_0 = 500,

		// iOS6.0
		iOS_6_0 = 600
	}

}
