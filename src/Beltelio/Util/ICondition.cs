namespace Beltelio.Util
{

	/// <summary>
	/// Represents interface of conditional expression.
	/// </summary>
	public interface ICondition
	{

		/// <summary>
		/// Gets the true.
		/// </summary>
		/// <value>The true.</value>
		long IsTrue { get; }

		/// <summary>
		/// Gets the false.
		/// </summary>
		/// <value>The false.</value>
		long IsFalse { get; }

	}
}
