/*
 * Creates session summaries from an identifier alone, from a session key plus an identifier, or
 * from a live dashboard session.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public interface ISessionSummaryFactory
    {
        ISessionSummary Create(string identifier);
        ISessionSummary Create(SessionKey sessionKey, string identifier);
        ISessionSummary Create(IDashboardLiveSession liveSession);
    }
}
