/*
 * Moves a composite session's cursor to a timestamp. It resolves the session's controller through
 * the session instance registry, either from the session object or from its key, then sets the
 * controller's point to that timestamp. Both overloads pass false as SetPoint's second argument.
 */
using RENVINIX.Atlas.Client.Platform.Factories;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    internal sealed class SessionCursorService : ISessionCursorService
    {
        public SessionCursorService(ISessionInstanceRegistry sessionInstanceRegistry)
        {
            this.sessionInstanceRegistry = sessionInstanceRegistry;
        }

        public void MoveCursor(ICompositeSession compositeSession, long timestamp)
        {
            this.sessionInstanceRegistry.GetCompositeSessionController(compositeSession).SetPoint(timestamp, false);
        }

        /// <inheritdoc />
        public void MoveCursor(CompositeSessionKey compositeSessionKey, long timestamp)
        {
            this.sessionInstanceRegistry.GetCompositeSessionController(compositeSessionKey).SetPoint(timestamp, false);
        }

        private readonly ISessionInstanceRegistry sessionInstanceRegistry;
    }
}
