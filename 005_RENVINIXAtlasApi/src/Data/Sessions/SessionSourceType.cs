namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Tells which kind of store a session was read from; Unknown is the default value, 0.
    /// </summary>
    public enum SessionSourceType
    {
        Unknown,
        Ssn,
        SsnDb,
        Ssn2,
        SQLRace,
        Rta
    }
}
