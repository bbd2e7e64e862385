/*
 * Serves database connection lookups by forwarding to an IConnectionManagerAdapter. Its only logic
 * of its own is the SQL Server filter, which drops every connection flagged IsSqlite from the full
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    internal sealed class ConnectionManager : IConnectionManager
    {
        private readonly IConnectionManagerAdapter connectionManagerAdapter;

        public ConnectionManager(IConnectionManagerAdapter connectionManagerAdapter)
        {
            this.connectionManagerAdapter = connectionManagerAdapter;
        }

        public IReadOnlyList<Api.Configuration.IDatabaseConnection> GetDatabaseConnections(
            bool forceReloadFromConfigFile)
        {
            return this.connectionManagerAdapter.GetDatabaseConnections(forceReloadFromConfigFile);
        }

        public Api.Configuration.IDatabaseConnection GetSqliteSessionIndexingCacheConnection()
        {
            return this.connectionManagerAdapter.GetSqliteSessionIndexingCacheConnection();
        }

        public IReadOnlyList<Api.Configuration.IDatabaseConnection> GetSqlServerDatabaseConnections(
            bool forceReloadFromConfigFile)
        {
            // The reload flag is passed through unchanged, so reloading behaves as in
            // GetDatabaseConnections. The result is a new list, and it is empty when every
            // connection is SQLite.
            return this.connectionManagerAdapter.GetDatabaseConnections(forceReloadFromConfigFile)
                .Where(x => !x.IsSqlite)
                .ToList();
        }
    }
}
