/*
 * Exception type recognized by its class alone; it holds nothing beyond what Exception itself
 * stores.
 */
using System;

namespace BelnoLix
{
	public class ShareCodeNotFoundException : Exception
	{
		public ShareCodeNotFoundException(): base()
		{
		}

		public ShareCodeNotFoundException(string message): base(message)
		{
		}

		public ShareCodeNotFoundException(string message, Exception inner): base(message, inner)
		{
		}
	}
}
