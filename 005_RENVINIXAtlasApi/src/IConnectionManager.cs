using System.Collections.Generic;
using RENVINIX.Atlas.Api.Configuration;

namespace RENVINIX.Atlas.Api
{
    /// <summary>
    /// The database connections the program knows of.
    /// </summary>
    public interface IConnectionManager
    {
        IReadOnlyList<IDatabaseConnection> GetDatabaseConnections(bool forceReloadFromConfigFile);

        IDatabaseConnection GetSqliteSessionIndexingCacheConnection();

        IReadOnlyList<IDatabaseConnection> GetSqlServerDatabaseConnections(bool forceReloadFromConfigFile);
    }
}
