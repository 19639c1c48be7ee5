/*
 * Marks the preference interfaces of an add-on (URL scheme, ad SDK...) that a build preference
 * can carry besides IBuildPreference.
 */
namespace Beltelio.Build
{
	public interface ISuitePreference
	{
	}
}
