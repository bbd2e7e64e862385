/*
 * Builds session summaries that have no adapter and passes the shared signal bus to each one, so
 * each summary follows identifier changes for its key. The overloads differ only in whether a key,
 * or a live session's key and connection string, are filled in.
 */
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    [ExcludeFromCodeCoverage]
    internal sealed class SessionSummaryFactory : ISessionSummaryFactory
    {
        private readonly ISignalBus signalBus;

        public SessionSummaryFactory(ISignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public ISessionSummary Create(string identifier)
        {
            return new SessionSummary(identifier, this.signalBus);
        }

        public ISessionSummary Create(SessionKey sessionKey, string identifier)
        {
            return new SessionSummary(sessionKey, identifier, this.signalBus);
        }

        public ISessionSummary Create(IDashboardLiveSession liveSession)
        {
            return new SessionSummary(liveSession, this.signalBus);
        }
    }
}
