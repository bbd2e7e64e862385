/*
 * Builds MetricTimer instances and passes the stopwatch through unchanged. The additional
 * information is set after construction through an object initializer, because the MetricTimer
 * constructor does not take it.
 */
namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    using RENVINIX.Atlas.Api.Diagnostics;
    using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

    [ExcludeFromCodeCoverage]
    internal sealed class MetricTimerFactory : IMetricTimerFactory
    {
        public IMetricTimer Create(IAtlasMetrics atlasMetrics, IEnumerable<IMetricRecordProvider> providers, IMetricDefinition metricDefinition, Stopwatch stopwatch, string[] additionalInformation)
        {
            return new MetricTimer(atlasMetrics, providers, metricDefinition, stopwatch) { AdditionalInformation = additionalInformation };
        }
    }
}
