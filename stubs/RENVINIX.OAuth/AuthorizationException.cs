// Stands in for the outside library RENVINIX.OAuth (AuthorizationException): plain stand-in.
namespace RENVINIX.OAuth
{
    using System;

    /// <summary>A sign-in that failed; Error holds the short error code.</summary>
    public class AuthorizationException : Exception
    {
        public AuthorizationException(string message, string error, Exception innerException = null)
            : base(message, innerException)
        {
            this.Error = error;
        }

        public string Error { get; }
    }
}
