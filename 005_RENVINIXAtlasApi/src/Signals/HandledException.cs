using System;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Use a signal to notify the plugin system of an exception which has been caught and handled.
    /// It notifies the UI system to show a generic error message.
    /// This message was designed as a placeholder to be replaced by a more robust exception reporting system.
    /// </summary>
    public sealed class HandledException : Core.Signals.SignalBase<Exception>
    {
        /// <summary>
        /// Carries the exception that was already caught, so receivers report it rather than
        /// rethrow it.
        /// </summary>
        public HandledException(Exception exception) : base(exception)
        {
            
        }
    }
}
