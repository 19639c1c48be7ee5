/*
 * The self-referencing constraint makes ContinueWith and OnCompleted return the implementer, so
 * calls chain.
 */
using System;

namespace Beltelio
{

	public interface IContinuable<TContinuable>
		where TContinuable : IContinuable<TContinuable>
	{

		TContinuable ContinueWith(Action<TContinuable> action);

		TContinuable OnCompleted(Action<TContinuable> action);

	}

}
