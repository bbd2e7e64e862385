namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Where a session is loaded from: a file, a database or a service. Loaders tell the kinds apart
    /// by type.
    /// </summary>
    public interface ISessionLoadRequestContext
    {
    }
}
