/*
 * Returns metric counter definitions, each paired with a value that may be null.
 */
using RENVINIX.Atlas.Api.Diagnostics;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

public interface IMetricProvider
{
    IList<KeyValuePair<IMetricCounterDefinition, double?>> Provide();
}
