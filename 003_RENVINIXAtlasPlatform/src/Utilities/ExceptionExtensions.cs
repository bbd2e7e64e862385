/*
 * Walks an exception's InnerException chain. One method lazily yields each link from the outer
 * exception inward; the other returns the innermost link.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Utilities
{
    public static class ExceptionExtensions
    {
        public static IEnumerable<Exception> FlattenInnerExceptions(this Exception exception)
        {
            // A null exception yields an empty sequence.
            while (exception is not null)
            {
                yield return exception;
                exception = exception.InnerException;
            }
        }

        /// <summary>
        /// The exception must not be null; with no inner exception the argument itself is returned.
        /// </summary>
        public static Exception Unwrap(this Exception exception)
        {
            while (exception.InnerException is not null)
            {
                exception = exception.InnerException;
            }

            return exception;
        }
    }
}
