using SELNEVO.Core;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Service for session summaries
    /// </summary>
    public interface ISessionSummaryService
    {
        /// <summary>
        /// Get a session summary
        /// </summary>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        ISessionSummary GetSessionSummary(SessionKey sessionKey);
    }
}
