/*
 * Exception type with the usual three constructors and no members of its own.
 */
using System;

namespace BelnoLix
{
	public class SerialKeyNotFoundException : Exception
	{
		public SerialKeyNotFoundException(): base()
		{
		}

		public SerialKeyNotFoundException(string message): base(message)
		{
		}

		/// <summary>
		/// Passing inner keeps the underlying cause reachable through InnerException.
		/// </summary>
		public SerialKeyNotFoundException(string message, Exception inner): base(message, inner)
		{
		}
	}
}
