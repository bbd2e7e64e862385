using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Recorders;
using MESL.SqlRace.Domain;
using System;
using System.Collections.Generic;
using System.Linq;

using IDbConfigurationAtlas = RENVINIX.Atlas.Api.Recorders.IDbConfiguration;

namespace RENVINIX.Atlas.Platform.Recorders
{
    /// <summary>
    /// Adapts the SQL Race recorders configuration to <see cref="IRecordersConfigurationAdapter"/>.
    /// </summary>
    internal class RecordersConfigurationAdapter : DisposableBase, IRecordersConfigurationAdapter
    {
        /// <summary>
        /// The SQL Race recorders configuration is fetched only on first use, but the constructor
        /// subscribes to its event, so in practice it is created when this adapter is.
        /// </summary>
        private readonly Lazy<RecordersConfiguration> lazySessionManager = new Lazy<RecordersConfiguration>(RecordersConfiguration.GetRecordersConfiguration);

        public event EventHandler<IDbConfigurationAtlas> NewDatabaseAdded;

        public RecordersConfigurationAdapter()
        {
            // Subscribing here forces the lazy value to load, so an exception from
            // GetRecordersConfiguration surfaces in this constructor.
            this.RegisterEventHandlers();
        }

        #region Public Methods

        /// <summary>
        /// Adds the configuration.
        /// </summary>
        /// <param name="recorderId">The recorder identifier.</param>
        /// <param name="dbEngine">The database engine.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="connectionIdentifier">The connection identifier.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="deleteSessionOnClose">if set to <c>true</c> [delete session on close].</param>
        public void AddConfiguration(Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            this.lazySessionManager.Value.AddConfiguration(recorderId, dbEngine, dataSource, connectionIdentifier, connectionString, deleteSessionOnClose);
        }

        /// <summary>
        /// Gets all configs.
        /// </summary>
        /// <returns>IReadOnlyList{IDbConfigurationAtlas}.</returns>
        public IReadOnlyList<IDbConfigurationAtlas> GetAllConfigs()
        {
            // Each SQL Race configuration is wrapped, and the list is copied, so callers cannot
            // change the underlying collection.
            return lazySessionManager.Value.GetAllConfigs()
                                           .Select(c => (IDbConfigurationAtlas)new DbConfiguration(c))
                                           .ToList();
        }

        /// <summary>
        /// Removes the configuration.
        /// </summary>
        /// <param name="recorderId">The recorder identifier.</param>
        public void RemoveConfiguration(Guid recorderId)
        {
            this.lazySessionManager.Value.RemoveConfiguration(recorderId);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // Detaches from the SQL Race configuration so it no longer keeps this adapter alive
            // through its event.
            this.UnregisterEventHandlers();
        }
        #endregion

        #region Private Methods
        private void OnNewDatabaseAdded(object sender, MESL.SqlRace.Domain.DbConfiguration e)
        {
            // Wraps the SQL Race configuration in the Atlas type before raising; nothing is raised
            // when there are no subscribers.
            NewDatabaseAdded?.Invoke(sender, new DbConfiguration(e));
        }

        private void RegisterEventHandlers()
        {
            lazySessionManager.Value.NewDatabaseAdded += OnNewDatabaseAdded;
        }

        private void UnregisterEventHandlers()
        {
            lazySessionManager.Value.NewDatabaseAdded -= OnNewDatabaseAdded;
        }
        #endregion
    }
}
