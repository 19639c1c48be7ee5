/*
 * Lists the lifecycle stages of an asynchronous Operation, from creation through scheduling and
 * running to one of three end states.
 */
namespace Beltelio
{

	/// <summary>
	/// Members are declared in lifecycle order, so their implicit values run from Created at 0 to
	/// Faulted at 6. RanToCompletion, Canceled and Faulted are the end states, and a
	/// default-initialized field reads as Created.
	/// </summary>
	public enum OperationStatus
	{

		/// <summary>
		/// The Operation has been initialized but has not yet been scheduled for execution
		/// </summary>
		Created,

		/// <summary>
		/// The Operation has been scheduled for execution but has not yet begun executing
		/// </summary>
		WaitingToRun,

		/// <summary>
		/// The Operation is running but has not yet completed
		/// </summary>
		Running,

		/// <summary>
		/// The Operation has finished executing and is implicitly waiting for
		/// its child Operations to complete.
		/// </summary>
		WaitingForChildrenToComplete,

		/// <summary>
		/// The Operation completed execution successfully.
		/// </summary>
		RanToCompletion,

		/// <summary>
		/// The Operation acknowledged cancellation by throwing an OperationCanceledException with its own CancellationToken
		/// while the token was in signaled state, or the Operation's CancellationToken was already signaled before the
		/// Operation started executing.
		/// </summary>
		Canceled,

		/// <summary>
		/// The Operation completed due to an unhandled exception.
		/// </summary>
		Faulted
	}

}
