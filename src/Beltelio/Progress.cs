/*
 * Yielded by a routine run through ScriptRunner to report how far it has got (0 to 1); the
 * runner copies it into the Operation's Progress instead of passing it on to Unity.
 */
namespace Beltelio
{
	public class Progress
	{
		public readonly float Value;

		public Progress(float value)
		{
			Value = value;
		}
	}
}
