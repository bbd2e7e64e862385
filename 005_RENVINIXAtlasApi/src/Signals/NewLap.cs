using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies that a new lap has started
    /// </summary>
    public class NewLap : SignalBase<INewLapData>
    {
        /// <summary>
        /// Lap details arrive through the INewLapData interface.
        /// </summary>
        public NewLap(INewLapData data) : base(data)
        {
        }
    }
}
