/*
 * Sealed exception for workbook serialisation failures, taking a message and optionally the
 * underlying exception.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public sealed class AtlasWorkbookSerialisationException : Exception
    {
        public AtlasWorkbookSerialisationException(string message) : base(message)
        {
        }

        public AtlasWorkbookSerialisationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
