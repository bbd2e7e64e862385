using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Sends a timeline marker request to move to the previous/next event tracking gear shift event.
    /// </summary>
    public sealed class MoveGearShiftSignal : SignalBase<bool>
    {
        /// <param name="movePrevious">A flag to indicate whether to send a request to move to the previous (<see langword="true"/>) or next (<see langword="false"/>) event.</param>
        public MoveGearShiftSignal(bool movePrevious) : base(movePrevious)
        {
        }
    }
}
