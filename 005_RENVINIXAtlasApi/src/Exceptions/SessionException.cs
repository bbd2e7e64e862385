/*
 * Base session exception; without arguments, it uses the ExceptionTextLoadSession resource as its
 * message.
 */
using System;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public class SessionException : Exception
    {
        public SessionException()
            : base(Resources.ExceptionTextLoadSession)
        {
        }

        public SessionException(string message) : base(message)
        {
        }

        public SessionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Takes its message from the inner exception, which therefore must not be null.
        /// </summary>
        public SessionException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
