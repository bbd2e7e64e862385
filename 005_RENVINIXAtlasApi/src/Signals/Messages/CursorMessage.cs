using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    /// <summary>
    /// A signal message indicating a change in cursor position.
    /// </summary>
    public sealed class CursorMessage
    {
        /// <summary>
        /// A public mutable field rather than a property, so any receiver can alter the point that
        /// later receivers see.
        /// </summary>
        public long Point;

        public CursorMessage(long point, ICompositeSessionController? session = null)
        {
            Point = point;
            Session = session;
        }

        /// <summary>
        /// The composite session related to the message.  If null, the message was emitted from the primary.
        /// </summary>
        public ICompositeSessionController? Session { get; }
    }
}
