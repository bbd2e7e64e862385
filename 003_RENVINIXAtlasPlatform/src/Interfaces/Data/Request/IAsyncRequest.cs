using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    /// <summary>
    /// Shared completion contract for requests satisfied asynchronously. Exactly one of OnCompleted
    /// or OnError is meant to end a request.
    /// </summary>
    internal interface IAsyncRequest
    {
        // Indicates if the request has been asynchronously satisfied.
        bool Completed { get; }

        // Called to indicate everything was satisfied.
        void OnCompleted();

        // Called to indicate a failure occurred.
        void OnError(Exception ex);
    }
}
