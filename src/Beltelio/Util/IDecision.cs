namespace Beltelio.Util
{

	/// <summary>
	/// Represents interface of decision logic.
	/// </summary>
	public interface IDecision
	{

		/// <summary>
		/// Decision When the specified truths.
		/// </summary>
		/// <returns>The decision.</returns>
		/// <param name="truths">Truths.</param>
		IDecision When( params long[] truths );

		/// <summary>
		/// Decision Except the specified truths.
		/// </summary>
		/// <returns>The except.</returns>
		/// <param name="truths">Truths.</param>
		IDecision Except( params long[] truths );

	}

}
