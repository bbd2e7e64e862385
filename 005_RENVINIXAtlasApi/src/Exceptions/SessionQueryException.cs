/*
 * Serializable abstract base for query exceptions; subclasses must supply both a message and an
 * inner exception.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
	[Serializable]
	public abstract class SessionQueryException : Exception
	{
		protected SessionQueryException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
