/*
 * Asynchronously fetches the summary of the session tied to a given summary through an associate
 * detail and a key.
 */
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions;

public interface ISessionSummaryService
{
    Task<ISessionSummary> GetAssociatedSessionSummaryAsync(ISessionSummary sessionSummary, IExtendedAssociateDetail associateDetail, SessionKey associate);
}
