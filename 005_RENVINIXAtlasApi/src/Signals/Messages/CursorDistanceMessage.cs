using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    /// <summary>
    /// A signal message indicating a change in cursor distance.
    /// </summary>
    public sealed class CursorDistanceMessage
    {
        /// <summary>
        /// A null composite session means the distance came from the primary session, and then no
        /// lap number is expected.
        /// </summary>
        public CursorDistanceMessage(double distance, ICompositeSessionController? compositeSession = null, short? lapNumber = null)
        {
            this.Distance = distance;
            this.CompositeSession = compositeSession;
            this.LapNumber = lapNumber;
        }

        /// <summary>
        /// The distance.
        /// </summary>
        public double Distance { get; }

        /// <summary>
        /// The lap number.
        /// </summary>
        /// <remarks>
        /// When the distance is derived from a composite session, this value will indicate which session lap number was used to find the distance.
        /// </remarks>
        public short? LapNumber { get; }

        /// <summary>
        /// The composite session related to the message.
        /// </summary>
        public ICompositeSessionController? CompositeSession { get; }
    }
}
