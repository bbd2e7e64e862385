/*
 * Creates a new SQL Race metrics session adapter for each connection string, passing on the
 * environment info provider and logger it was built with; nothing is cached between calls.
 */
using System.Diagnostics.CodeAnalysis;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics
{
  [ExcludeFromCodeCoverage]
  internal sealed class SqlRaceMetricsSessionFactory : ISqlRaceMetricsSessionFactory
  {
    private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
    private readonly ILogger logger;

    public SqlRaceMetricsSessionFactory(IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, ILogger logger)
    {
      this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
      this.logger = logger;
    }

    public ISqlRaceMetricsSession Create(string connectionString)
    {
      // Each call returns a separate adapter with its own session, lock and id counters.
      return new SqlRaceMetricsSessionAdapter(this.atlasEnvironmentInfoProvider, this.logger, connectionString);
    }
  }
}
