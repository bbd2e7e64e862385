namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// One named item stored with a session, such as its description or the machine that
    /// recorded it.
    /// </summary>
    public interface ISessionDataItem
    {
        string Name { get; }

        object Value { get; }
    }
}
