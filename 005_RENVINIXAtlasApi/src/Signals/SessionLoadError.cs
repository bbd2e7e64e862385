using System;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Workflows;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to notify that the session load request failed.
    /// </summary>
    public sealed class SessionLoadError : SignalBase
    {
        /// <summary>
        /// Either argument may be null; nothing here checks them.
        /// </summary>
        public SessionLoadError(ISessionLoadResult sessionLoadResult, Exception exception)
        {
            SessionLoadResult = sessionLoadResult;
            Exception = exception;
        }

        /// <summary>
        /// This is the failure that stopped the load.
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Get the session load result.
        /// </summary>
        public ISessionLoadResult SessionLoadResult { get; private set; }
    }
}
