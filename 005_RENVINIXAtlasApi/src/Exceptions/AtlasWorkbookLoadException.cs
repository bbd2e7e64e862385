/*
 * Sealed exception for workbook load failures, taking a message and optionally the underlying
 * exception.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public sealed class AtlasWorkbookLoadException : Exception
    {
        public AtlasWorkbookLoadException(string errorMessage) : base(errorMessage)
        {
        }

        public AtlasWorkbookLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
