/*
 * Carries only a message and an optional inner exception; all three constructors pass straight
 * through to Exception.
 */
using System;

namespace BelnoLix
{
	public class LicenseExpiredException : Exception
	{
		public LicenseExpiredException(): base()
		{
		}

		public LicenseExpiredException(string message): base(message)
		{
		}

		public LicenseExpiredException(string message, Exception inner): base(message, inner)
		{
		}
	}
}
