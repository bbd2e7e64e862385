namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// One named detail of a session, such as its description or circuit.
    /// </summary>
    public interface ISessionDataItem
    {
        string Name { get; }

        object Value { get; }
    }
}
