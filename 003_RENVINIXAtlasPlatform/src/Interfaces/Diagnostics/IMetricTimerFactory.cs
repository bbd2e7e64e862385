/*
 * Builds a metric timer around a Stopwatch that the caller supplies, together with the metrics
 * host, record providers, a definition and any number of extra strings.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using RENVINIX.Atlas.Api.Diagnostics;

    internal interface IMetricTimerFactory
    {
        IMetricTimer Create(IAtlasMetrics atlasMetrics, IEnumerable<IMetricRecordProvider> providers, IMetricDefinition metricDefinition, Stopwatch stopwatch, params string[] additionalInformation);
    }
}
