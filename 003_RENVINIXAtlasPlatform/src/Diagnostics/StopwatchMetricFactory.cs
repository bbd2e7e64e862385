/*
 * Builds a new StopwatchMetric for each request, so timing starts when Create is called; the
 * format arguments go straight into its opening debug message.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
  using System.Diagnostics.CodeAnalysis;

  using RENVINIX.Atlas.Api.Core.Diagnostics;
  using RENVINIX.Atlas.Api.Diagnostics;
  using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

  [ExcludeFromCodeCoverage]
  internal sealed class StopwatchMetricFactory : IStopwatchMetricFactory
  {
    public IStopwatchMetric Create(ILogger logger, string name, params object[] formatArgs)
    {
      return new StopwatchMetric(logger, name, formatArgs);
    }
  }
}
