using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to set the timeline cursor to the fastest lap.
    /// </summary>
    public sealed class TimelineMoveToFastestLapSignal : SignalBase<ICompositeSessionController>
    {
        /// <summary>
        /// A null session, the default, leaves the choice of session to the receiver.
        /// </summary>
        public TimelineMoveToFastestLapSignal(ICompositeSessionController session = null) : base(session)
        {
        }
    }
}
