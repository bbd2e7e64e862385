/*
 * Sealed exception for workbook deserialisation failures, built from a message and optionally an
 * inner exception.
 */
using System;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public sealed class AtlasWorkbookDeserialisationException : Exception
    {
        public AtlasWorkbookDeserialisationException(string message) : base(message)
        {
        }

        public AtlasWorkbookDeserialisationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
