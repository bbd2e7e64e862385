/*
 * Creates metrics session adapters that share the build-version provider and logger given to the
 * factory; only the connection string is chosen per call.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.Providers
{
    [ExcludeFromCodeCoverage]
    internal sealed class SqlRaceMetricsSessionFactory : ISqlRaceMetricsSessionFactory
    {
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly ILogger logger;

        /// <summary>
        ///     Initializes a new instance of the SqlRaceMetricsSessionFactory class.
        /// </summary>
        /// <param name="atlasEnvironmentInfoProvider">
        ///     Gives access to Atlas build versions.
        /// </param>
        public SqlRaceMetricsSessionFactory(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
        {
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.logger = logger;
        }

        #region ISqlRaceMetricsSessionFactory Members

        /// <summary>
        /// Each call returns a new adapter with no session. StartLogging must be called on it
        /// before anything is logged.
        /// </summary>
        public ISqlRaceMetricsSession Create(string connectionString)
        {
            return new SqlRaceMetricsSessionAdapter(atlasEnvironmentInfoProvider, logger, connectionString);
        }

        #endregion
    }
}
