/*
 * Lists configured database connections, all or SQL Server only, each with an optional
 * forceReloadFromConfigFile flag, plus one SQLite session indexing cache connection.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api
{
    public interface IConnectionManager
    {
        IReadOnlyList<IDatabaseConnection> GetDatabaseConnections(bool forceReloadFromConfigFile = false);

        IDatabaseConnection GetSqliteSessionIndexingCacheConnection();

        IReadOnlyList<IDatabaseConnection> GetSqlServerDatabaseConnections(bool forceReloadFromConfigFile = false);
    }
}
