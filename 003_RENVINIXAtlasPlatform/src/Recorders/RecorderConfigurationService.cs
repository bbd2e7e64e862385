/*
 * Serves recorder database configuration. Adding, listing and removing per-recorder
 * configurations, and the new-database event, pass straight through to the configurations adapter.
 * Connection strings and identifiers come from the database engine that the engine repository
 * resolves from a friendly name. TryGetOldConnectionIdentifier reads the engine and connection
 * string stored under the recorders SQL Race settings and turns them into an identifier.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Recorders;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace RENVINIX.Atlas.Platform.Recorders
{
    internal class RecorderConfigurationService : IRecorderConfigurationService
    {
        #region Static Fields
        /// <summary>
        /// Base name handed to CreateUniqueFileName when an old SQLite setting is converted into an
        /// identifier.
        /// </summary>
        private const string RecordersDefaultSqliteFileName = "sessions.ssndb";
        #endregion

        #region Fields
        private readonly IConfigurationService configurationService;

        private readonly IDbEngineRepository dbEngineRepository;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly IRecordersConfigurationAdapter recordersConfigurationAdapter;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        #endregion

        #region Constructors
        public RecorderConfigurationService(IDbEngineRepository dbEngineRepository, IRecordersConfigurationAdapter recordersConfigurationAdapter, IConfigurationService configurationService, IFileSystemProvider fileSystemProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
        {
            this.dbEngineRepository = dbEngineRepository;
            this.recordersConfigurationAdapter = recordersConfigurationAdapter;
            this.configurationService = configurationService;
            this.fileSystemProvider = fileSystemProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
        }
        #endregion

        #region Public Events
        /// <summary>
        /// The event has no backing field: adding or removing a handler here adds or removes it
        /// directly on the adapter's event.
        /// </summary>
        public event System.EventHandler<IDbConfiguration> NewDatabaseAdded
        {
            add { recordersConfigurationAdapter.NewDatabaseAdded += value; }
            remove { recordersConfigurationAdapter.NewDatabaseAdded -= value; }
        }
        #endregion

        #region Public Methods
        public void AddConfiguration(System.Guid recorderId, string dbEngine, string dataSource, string connectionIdentifier, string connectionString, bool deleteSessionOnClose)
        {
            recordersConfigurationAdapter.AddConfiguration(recorderId, dbEngine, dataSource, connectionIdentifier, connectionString, deleteSessionOnClose);
        }

        public IReadOnlyList<IDbConfiguration> GetAllConfigs()
        {
            return recordersConfigurationAdapter.GetAllConfigs();
        }

        public string GetConnectionIdentifierForRecorders(string dbEngineFriendlyName, string dataSource)
        {
            // The engine is looked up again on every call rather than cached, and the identifier
            // format is left to that engine.
            return this.dbEngineRepository.GetDbEngineFromIdentifierOrDefault(dbEngineFriendlyName).GetConnectionIdentifierForRecorder(dataSource);
        }

        public string GetConnectionString(string dbEngineFriendlyName, string dataSource)
        {
            return dbEngineRepository.GetDbEngineFromIdentifierOrDefault(dbEngineFriendlyName).GetConnectionString(dataSource);
        }

        public IDbEngine GetDbEngineFromString(string dbEngineFriendlyName)
        {
            return dbEngineRepository.GetDbEngineFromIdentifierOrDefault(dbEngineFriendlyName);
        }

        public void RemoveConfiguration(System.Guid recorderId)
        {
            recordersConfigurationAdapter.RemoveConfiguration(recorderId);
        }

        public bool TryGetOldConnectionIdentifier(out string dbEngine, out string identifier)
        {
            // Every false return leaves identifier empty, while dbEngine keeps whatever the
            // settings lookup wrote.
            dbEngine = string.Empty;
            identifier = string.Empty;
            if (!configurationService.TryGetStringValue(Resources.SettingsSubCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.SettingResourceDbEngine, out dbEngine))
            {
                return false;
            }

            // The lookup's result is ignored, so a missing setting and an empty connection string
            // both end in the false return below.
            configurationService.TryGetStringValue(Resources.SettingsSubCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.SettingResourceConnectionString, out string connectionString);
            if (string.IsNullOrEmpty(connectionString))
            {
                return false;
            }

            // ToLower makes the match case-insensitive, so "SQLite" also takes this branch, where
            // the stored connection string is not used and the identifier is a new unique file
            // name in the SQL Race folder.
            if (dbEngine.ToLower() == "sqlite")
            {
                identifier = fileSystemProvider.CreateUniqueFileName(atlasEnvironmentInfoProvider.SQLRaceFolderPath, RecordersDefaultSqliteFileName);
            }
            else
            {
                // The builder throws ArgumentException on a malformed connection string. For "Data
                // Source=srv;Initial Catalog=db" the identifier becomes "srv\db".
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                identifier = builder.DataSource + "\\" + builder.InitialCatalog;
            }
            return true;
        }
        #endregion
    }
}
