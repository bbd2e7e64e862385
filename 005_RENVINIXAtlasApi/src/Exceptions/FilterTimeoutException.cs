/*
 * Sealed SessionQueryException built from a message and an inner exception.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
	public sealed class FilterTimeoutException : SessionQueryException
	{
		public FilterTimeoutException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
