/*
 * An application exception that pairs its message with a 16-bit error code, fixed at construction
 * and exposed read-only.
 */
using System;

namespace RALSARO.ComDrvS7V6_Net {
	public class ComDrvS7Exception : ApplicationException {
		private ushort errorCode;

		public ComDrvS7Exception(string message, ushort errorCode)
			: base(message) {
			this.errorCode = errorCode;
		}

		public ushort ErrorCode {
			get { return this.errorCode; }
		}
	}
}
