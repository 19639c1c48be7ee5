/*
 * Holds the same seven settable values twice, once for Android and once for iOS: app id, salt,
 * server URL, analytics key, tutorial and payment LTV ids as integers, and open URL.
 */
namespace Beltelio.Build
{

	public interface FoxPreference : ISuitePreference
	{

		string foxAndroidAppId { get; set; }

		string foxAndroidAppSalt { get; set; }

		string foxAndroidServerUrl { get; set; }

		string foxAndroidAnalyticsAppKey { get; set; }

		int foxAndroidTutorialLtvId { get; set; }

		int foxAndroidPaymentLtvId { get; set; }

		string foxAndroidOpenUrl { get; set; }

		string foxiOSAppId { get; set; }

		string foxiOSAppSalt { get; set; }

		string foxiOSServerUrl { get; set; }

		string foxiOSAnalyticsAppKey { get; set; }

		int foxiOSTutorialLtvId { get; set; }

		int foxiOSPaymentLtvId { get; set; }

		string foxiOSOpenUrl { get; set; }

	}

}
