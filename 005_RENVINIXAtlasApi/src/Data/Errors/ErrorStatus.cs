namespace RENVINIX.Atlas.Api.Data.Errors
{
    /// <summary>
    /// Unknown is 0 and is the default value of the enum.
    /// </summary>
    public enum ErrorStatus
    {
        Unknown = 0,
        Logged = 1,
        Current = 2,
        // Names other versions use.
        Cleared = 3
    }
}
