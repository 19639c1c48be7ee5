/*
 * Immutable pairing of a value with its IContext, exposed through IContextual<T>. Both are fixed
 * at construction.
 */
using Beltelio.Assets;

namespace Obtero.Assets
{
	internal class ContextualObject<T> : IContextual<T> where T : class
	{
		readonly T _value;
		readonly IContext _context;

		public ContextualObject(IContext context, T value)
		{
			_context = context;
			_value = value;
		}

		public IContext Context { get { return _context; } }

		public T Value { get { return _value; } }
	}
}
