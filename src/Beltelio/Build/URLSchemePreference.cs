/*
 * Adds one settable URL scheme string to the suite preferences.
 */
namespace Beltelio.Build
{

	public interface URLSchemePreference : ISuitePreference
	{

		string urlScheme { get; set; }

	}

}
