namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Lifecycle states of a session, live as well as stored.
    /// </summary>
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
        Connected = Live
    }
}
