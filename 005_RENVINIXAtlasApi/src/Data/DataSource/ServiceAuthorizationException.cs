using System;

namespace RENVINIX.Atlas.Api.Data.DataSource
{
    /// <summary>
    /// An exception that is thrown when there is an error while trying to negotiate with the remote service.
    /// </summary>
    public class ServiceAuthorizationException : Exception
    {
        /// <summary>
        /// This overload leaves Error null, so Message is just the base message.
        /// </summary>
        public ServiceAuthorizationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ServiceAuthorizationException(string message, string error)
            : base(message)
        {
            Error = error;
        }

        public ServiceAuthorizationException(string message, string error, Exception innerException)
            : base(message, innerException)
        {
            Error = error;
        }

        public string Error { get; }

        /// <summary>
        /// When an error code is present it is appended, for example "Login failed: invalid_grant".
        /// </summary>
        public override string Message
        {
            get
            {
                if (Error == null)
                {
                    return base.Message;
                }

                return base.Message + ": " + Error;
            }
        }
    }
}
