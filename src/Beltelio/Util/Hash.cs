/*
 * Combines hash codes field by field, for GetHashCode overrides.
 */
namespace Beltelio.Util
{
	public static class Hash
	{
		public static int Combine<T>(T value, int hash)
		{
			unchecked
			{
				return hash * 31 + (value == null ? 0 : value.GetHashCode());
			}
		}
	}
}
