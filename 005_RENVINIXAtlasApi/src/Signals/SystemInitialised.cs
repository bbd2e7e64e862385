using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system that the entire system is completely initialised - all plugins are completed and running.
    /// </summary>
    public sealed class SystemInitialised : SignalBase
    {
        /// <summary>
        /// Sent once all plugins are running, after initialisation is complete.
        /// </summary>
        public SystemInitialised()
        {

        }
    }
}
