using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// When sent, the system will perform an (orderly) shutdown.
    /// This should be sent once - when the user chooses to close the app.
    /// </summary>
    public sealed class SystemShutdown : SignalBase
    {
        /// <summary>
        /// Send this once only, when the user closes the app.
        /// </summary>
        public SystemShutdown()
        {
            
        }
    }
}
