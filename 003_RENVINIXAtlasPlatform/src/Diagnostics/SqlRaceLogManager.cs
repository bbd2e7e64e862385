/*
 * Applies the SQL Race logging level stored in configuration to the SQL Race core adapter. When no
 * value is stored, it first writes and saves the default Info level.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using RENVINIX.Atlas.Api.Configuration;
    using RENVINIX.Atlas.Platform.Data.Adapters;
    using RENVINIX.Atlas.Platform.Extensions;
    using RENVINIX.Atlas.Platform.Interfaces.Initialisation;
    using RENVINIX.Atlas.Platform.Properties;

    internal class SqlRaceLogManager : ISqlRaceLogManager
    {
        /// <summary>
        /// Info, written as its integer value when configuration has no entry.
        /// </summary>
        private const SqlRaceLoggingLevel Default = SqlRaceLoggingLevel.Info;

        private readonly ISqlRaceCoreAdapter sqlRaceCore;
        private readonly IConfigurationService configurationService;

        public SqlRaceLogManager(ISqlRaceCoreAdapter sqlRaceCore, IConfigurationService configurationService)
        {
            this.sqlRaceCore = sqlRaceCore;
            this.configurationService = configurationService;
        }

        public void SetConfiguredLoggingLevel()
        {
            // Reads the stored level as an integer under the diagnostics, logging and SQL Race
            // level keys. When the read fails, the default is written and saved, so later calls
            // find a value.
            if (!this.configurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging, PlatformResources.ConfigurationLoggingLevelSqlRace, out int sqlLogLevelIndex))
            {
                this.configurationService.WriteValue(PlatformResources.ConfigurationDiagnostics, PlatformResources.ConfigurationLogging, PlatformResources.ConfigurationLoggingLevelSqlRace, (int)Default, true);
                this.configurationService.SaveChanges();
                this.SetLoggingLevel(SqlRaceLoggingLevel.Info);
            }
            else
            {
                // The stored integer is turned into a level by the ToSqlRaceLoggingLevel extension
                // and passed on unchanged.
                this.SetLoggingLevel(sqlLogLevelIndex.ToSqlRaceLoggingLevel());
            }
        }

        public void SetLoggingLevel(SqlRaceLoggingLevel level)
        {
            this.sqlRaceCore.SetLoggingLevel(level);
        }
    }
}
