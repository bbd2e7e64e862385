using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to set the timeline cursors to the compare mode. This will show the two cursors and set the second cursor to a set time.
    /// </summary>
    public sealed class TimelineCompareModeSignal : SignalBase<CompareModeMessage>
    {
        /// <summary>
        /// The time for the second cursor comes in CompareModeMessage.
        /// </summary>
        public TimelineCompareModeSignal(CompareModeMessage data) : base(data)
        {
        }
    }
}
