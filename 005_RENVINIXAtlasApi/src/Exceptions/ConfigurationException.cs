/*
 * Configuration exception whose four constructors mirror those of SessionException.
 */
using System;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Api.Exceptions
{
    public class ConfigurationException : Exception
    {
        /// <summary>
        /// Defaults to the same resource text that the session exceptions use.
        /// </summary>
        public ConfigurationException()
            : base(Resources.ExceptionTextLoadSession)
        {
        }

        public ConfigurationException(string message) : base(message)
        {
        }

        public ConfigurationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Reuses the inner exception's message, so a null innerException throws
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public ConfigurationException(Exception innerException) : base(innerException.Message, innerException)
        {
        }
    }
}
