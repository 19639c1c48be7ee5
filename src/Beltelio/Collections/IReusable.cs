namespace Beltelio.Collections
{

	/// <summary>
	/// Represents interface of object that is reusable.
	/// </summary>
	public interface IReusable
	{

		/// <summary>
		/// Invoked when the object is releasing.
		/// </summary>
		void Cleanup();

		/// <summary>
		/// Invoked when the object is borrowing.
		/// </summary>
		void Reset();

	}

}
