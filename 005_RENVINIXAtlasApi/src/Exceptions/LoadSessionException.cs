/*
 * SessionException subtype for session loading failures; each constructor forwards to the matching
 * base constructor.
 */
using System;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public class LoadSessionException : SessionException
    {
        public LoadSessionException()
            : base(Resources.ExceptionTextLoadSession)
        {
        }

        public LoadSessionException(string message) : base(message)
        {
        }

        public LoadSessionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The base overload copies innerException.Message as this exception's message.
        /// </summary>
        public LoadSessionException(Exception innerException) : base(innerException)
        {
        }
    }
}
