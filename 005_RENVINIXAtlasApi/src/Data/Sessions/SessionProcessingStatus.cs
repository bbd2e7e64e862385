/*
 * Lists the stages reported while sessions are processed.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum SessionProcessingStatus
    {
        LoadingFromCache,
        CalculatingSessionKeys,
        LoadingUnprocessedSessions,
        CachingNewSessions,
        RemovingStaleCacheEntries,
        ProcessingAssociations,
        // Names other versions use.
        CachingNewSessionData = 6,
        CalculatingSessionKeysToProcess = 7
    }
}
