/*
 * Immutable signal message carrying an offset for one composite session within a container; the
 * container, session and offset are set once in the constructor and exposed read-only.
 */
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.Signals.Messages
{
    public sealed class SessionOffsetMessage
    {
        public SessionOffsetMessage(ICompositeSessionContainerController container, ICompositeSessionController session, double offset)
        {
            this.Container = container;
            this.Session = session;
            this.Offset = offset;
        }

        public ICompositeSessionContainerController Container { get; }

        public double Offset { get; }

        public ICompositeSessionController Session { get; }
    }
}
