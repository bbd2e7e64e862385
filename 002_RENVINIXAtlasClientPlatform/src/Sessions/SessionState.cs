namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// State of a session
    /// </summary>
    public enum SessionState
    {
        /// <summary>
        /// Session is live
        /// </summary>
        Live = 0,

        /// <summary>
        /// The session is live, but the server is not responding
        /// </summary>
        LiveNotInServer = 1,

        /// <summary>
        /// Session is historical
        /// </summary>
        Historical = 2,

        /// <summary>
        /// Session has been created
        /// </summary>
        Created = 3,

        /// <summary>
        /// Session is exporting
        /// </summary>
        Exporting = 4,

        /// <summary>
        /// Session is indexed
        /// </summary>
        Indexed = 5,

        /// <summary>
        /// Session is indexing
        /// </summary>
        Indexing = 6,

        /// <summary>
        /// Session failed
        /// </summary>
        Failed = 7
    }
}
