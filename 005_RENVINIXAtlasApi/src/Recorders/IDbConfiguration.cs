/*
 * Read-only database settings: the engine, data source, connection identifier and string, and
 * whether sessions are deleted on close.
 */
namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IDbConfiguration
    {
        string ConnectionIdentifier { get; }
        string ConnectionString { get; }
        string DataSource { get; }
        DbEngine DbEngine { get; }

        bool DeleteSessionOnClose { get; }
    }
}
