/*
 * A SQL Server database engine that uses a recorder's data source directly as its connection
 * identifier and looks up the connection string through the connection manager.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Data.DataSource;

using System.Linq;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class SqlServerDbEngine : DbEngineBase
    {
        private readonly IConnectionManager connectionManager;

        public SqlServerDbEngine(IConnectionManager connectionManager, string friendlyName, string identifier, bool isDefault)
            : base(friendlyName, identifier, isDefault)
        {
            this.connectionManager = connectionManager;
        }

        public override bool IsLocalSQLite => false;

        /// <summary>
        /// The data source is returned unchanged as the connection identifier.
        /// </summary>
        public override string GetConnectionIdentifierForRecorder(string dataSource)
        {
            return dataSource;
        }

        public override string GetConnectionString(string dataSource)
        {
            // Returns the first connection from GetDatabaseConnections(false) whose identifier
            // equals dataSource, or null when none matches.
            return connectionManager.GetDatabaseConnections(false).FirstOrDefault(x => x.Identifier == dataSource)?.ConnectionString;
        }
    }
}
