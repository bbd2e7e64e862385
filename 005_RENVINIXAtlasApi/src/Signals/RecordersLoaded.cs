using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies the system that all recorders has been loaded.
    /// </summary>
    public sealed class RecordersLoaded : SignalBase
    {
        /// <summary>
        /// Sent once all recorders have loaded.
        /// </summary>
        public RecordersLoaded()
        {

        }
    }
}
