/*
 * Lists session lifecycle states; many members are aliases that share a value with another member.
 */
namespace RENVINIX.Atlas.Api.Data.Sessions
{
    public enum SessionState
    {
        Live,
        LiveNotInServer,
        Historical,
        Created,
        Exporting,
        Indexed,
        Indexing,
        Failed,
        // Names other versions use.
        Connecting = LiveNotInServer,
        Connected = Live,
        Running = Live,
        Active = Live,
        InProgress = Live,
        Recording = Live,
        Completed = Historical,
        Ended = Historical,
        Closed = Historical,
        /// <summary>
        /// None starts at 8, just past Failed at 7, so default(SessionState) is Live, not None.
        /// </summary>
        None = 8,
        Loading = 9,
        Orphaned = 10,
        Unavailable = 11,
        Unknown = 12
    }
}
