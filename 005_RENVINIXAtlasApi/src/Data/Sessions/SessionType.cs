namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// The storage kind of a session; FileSession is the default value, 0.
    /// </summary>
    public enum SessionType
    {
        FileSession,
        SQLite,
        SQLRace,
        Service
    }
}
