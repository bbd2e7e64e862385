/*
 * Holds a fixed pair of database engines, SQL Server and SQLite, built once per repository, and
 * looks an engine up by identifier with a fallback to the default one.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Configuration;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Properties;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class DbEngineRepository : IDbEngineRepository
    {
        private readonly IEnumerable<IDbEngine> dbEngines;

        public DbEngineRepository(IConfigurationService configurationService, IConnectionManager connectionManager)
        {
            // SQLite is created flagged as default and SQL Server as not default, and array order
            // decides which engine wins if more than one carries the flag.
            dbEngines = new DbEngineBase[]
            {
                new SqlServerDbEngine(connectionManager, Resources.SQLServerDbEngineFriendlyName, Resources.SQLServerDbEngineIdentifier, false),
                new SqliteDbEngine(Resources.SQLiteDbEngineFriendlyName, Resources.SQLiteDbEngineIdentifier, true)
            };
        }

        /// <summary>
        /// Exact, case-sensitive match on Identifier. An unknown or null identifier falls back to
        /// the first engine flagged IsDefault, which is SQLite unless the flag has been changed,
        /// and null is returned if no engine is flagged.
        /// </summary>
        public IDbEngine GetDbEngineFromIdentifierOrDefault(string dbEngineIdentifier)
        {
            var matchingDbEngine = dbEngines.FirstOrDefault(x => x.Identifier == dbEngineIdentifier);
            if (matchingDbEngine != null)
            {
                return matchingDbEngine;
            }
            return dbEngines.FirstOrDefault(x => x.IsDefault);
        }
        
        public IEnumerable<IDbEngine> GetDbEngines()
        {
            return dbEngines;
        }
    }
}
