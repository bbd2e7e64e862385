namespace SELNEVO.Core
{
    /// <summary>
    /// The state of a stored error at one time.
    /// </summary>
    public enum ErrorStatusType
    {
        Cleared,
        Current,
        Logged
    }
}
