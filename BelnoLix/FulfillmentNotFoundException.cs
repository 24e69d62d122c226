/*
 * Exception subclass that adds no data; its constructors only forward the message and inner
 * exception to Exception.
 */
using System;

namespace BelnoLix
{
	public class FulfillmentNotFoundException : Exception
	{
		public FulfillmentNotFoundException(): base()
		{
		}

		public FulfillmentNotFoundException(string message): base(message)
		{
		}

		public FulfillmentNotFoundException(string message, Exception inner): base(message, inner)
		{
		}
	}
}
