/*
 * Holds database configurations keyed by recorder Guid. Entries are added and removed by that Guid
 * and listed as a read-only list, and NewDatabaseAdded carries each added IDbConfiguration. Being
 * IDisposable, the adapter needs disposing.
 */
namespace RENVINIX.Atlas.Platform.Recorders
{
    using System;
    using System.Collections.Generic;
    using RENVINIX.Atlas.Api.Recorders;

    internal interface IRecordersConfigurationAdapter : IDisposable
    {
        event EventHandler<IDbConfiguration> NewDatabaseAdded;

        IReadOnlyList<IDbConfiguration> GetAllConfigs();

        void RemoveConfiguration(Guid recorderId);

        void AddConfiguration(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose);
    }
}
