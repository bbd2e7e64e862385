// Stands in for the outside library SELNEVO.RTA.API (RTAServerException, RTANetworkException,
// RTADataException): working replacement.
namespace SELNEVO.RTA.API
{
    using System;
    using System.Net;

    /// <summary>The service answered with a failure status.</summary>
    public class RTAServerException : Exception
    {
        public RTAServerException(HttpStatusCode statusCode, string message)
            : base(message)
        {
            this.StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>The service could not be reached.</summary>
    public class RTANetworkException : Exception
    {
        public RTANetworkException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>The service answered with something that is not what was asked for.</summary>
    public class RTADataException : Exception
    {
        public RTADataException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
