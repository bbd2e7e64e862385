/*
 * Keeps database configurations per recorder Guid: AddConfiguration takes the engine, data source,
 * connection identifier and string, and the delete-on-close flag, RemoveConfiguration takes the
 * same Guid, and GetAllConfigs lists the configurations read-only. It also resolves connection
 * strings and identifiers from an engine name and data source, maps a friendly name to an engine,
 * and raises NewDatabaseAdded with an IDbConfiguration.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorderConfigurationService
    {
        event EventHandler<IDbConfiguration> NewDatabaseAdded;
        void AddConfiguration(Guid recorderId,
                              string dbEngine,
                              string dataSource,
                              string connectionIdentifier,
                              string connectionString,
                              bool deleteSessionOnClose);

        IReadOnlyList<IDbConfiguration> GetAllConfigs();

        string GetConnectionIdentifierForRecorders(string dbEngineFriendlyName, string dataSource);

        string GetConnectionString(string dbEngine, string dataSource);

        IDbEngine GetDbEngineFromString(string dbEngineFriendlyName);

        void RemoveConfiguration(Guid recorderId);

        /// <summary>
        /// Returns both values through out parameters, with the bool saying whether they are
        /// usable.
        /// </summary>
        bool TryGetOldConnectionIdentifier(out string dbEngine, out string identifier);
    }
}
