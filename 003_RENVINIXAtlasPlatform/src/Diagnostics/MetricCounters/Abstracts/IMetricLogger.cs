/*
 * Logs a list of metric counter definitions, each paired with an optional value.
 */
using RENVINIX.Atlas.Api.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public interface IMetricLogger
{
    void LogMetrics(IList<KeyValuePair<IMetricCounterDefinition, double?>> metrics);
}
