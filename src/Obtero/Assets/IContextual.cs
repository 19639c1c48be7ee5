/*
 * Pairs a reference-type value with the IContext it belongs to, exposing both read-only.
 */
using UnityEngine;

namespace Obtero.Assets
{
	interface IContextual<T>
		where T : class
	{

		/// <summary>
		/// Gets the context.
		/// </summary>
		/// <value>The context.</value>
		global::Beltelio.Assets.IContext Context { get; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <value>The value.</value>
		T Value { get; }

	}

}
