using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to send the cursor distance.
    /// </summary>
    public sealed class SetCursorDistanceSignal : SignalBase<CursorDistanceMessage>
    {
        /// <summary>
        /// The cursor distance is carried in CursorDistanceMessage.
        /// </summary>
        public SetCursorDistanceSignal(CursorDistanceMessage data) : base(data)
        {
        }
    }
}
