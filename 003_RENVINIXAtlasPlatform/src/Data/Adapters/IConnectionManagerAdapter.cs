/*
 * Supplies the known session database connections, cached unless a reload from the file is asked
 * for, and returns the SQLite cache connection on its own.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal interface IConnectionManagerAdapter
    {
        IReadOnlyList<IDatabaseConnection> GetDatabaseConnections(bool forceReloadFromConfigFile);

        IDatabaseConnection GetSqliteSessionIndexingCacheConnection();
    }
}
