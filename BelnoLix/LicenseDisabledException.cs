/*
 * A separate exception type, so a catch block can single out this case by its type.
 */
using System;

namespace BelnoLix
{
	public class LicenseDisabledException : Exception
	{
		public LicenseDisabledException(): base()
		{
		}

		public LicenseDisabledException(string message): base(message)
		{
		}

		public LicenseDisabledException(string message, Exception inner): base(message, inner)
		{
		}
	}
}
