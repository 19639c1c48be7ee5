/*
 * Names two .NET API profiles whose explicit values stay fixed when stored.
 */
namespace Beltelio.Build
{

	public enum ApiCompatibilityLevel
	{

		NET_2_0 = 200,

		NET_2_0_Subset = 198

	}

}
