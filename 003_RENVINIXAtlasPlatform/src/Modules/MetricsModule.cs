/*
 * Autofac module that registers the metrics services, each against its own interface, through the
 * RegisterSingleInstance extension. There are three groups: the core metrics, per-second timer and
 * system performance metrics; the counter, timer, session and stopwatch factories; and the
 * provider registrant and metric logger.
 */
using Autofac;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Modules
{
    internal sealed class MetricsModule : Module
    {
        /// <summary>
        /// Each interface is registered once, so resolving any of them yields the implementation
        /// listed beside it.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterSingleInstance<AtlasMetrics, IAtlasMetrics>();
            builder.RegisterSingleInstance<MetricPerSecondTimer, IMetricPerSecondTimer>();
            builder.RegisterSingleInstance<SystemPerformanceMetrics, ISystemPerformanceMetrics>();

            builder.RegisterSingleInstance<MetricCounterFactory, IMetricCounterFactory>();
            builder.RegisterSingleInstance<MetricTimerFactory, IMetricTimerFactory>();
            builder.RegisterSingleInstance<SqlRaceMetricsSessionFactory, ISqlRaceMetricsSessionFactory>();
            builder.RegisterSingleInstance<StopwatchMetricFactory, IStopwatchMetricFactory>();
            
            builder.RegisterSingleInstance<MetricProvidersRegistrant, IMetricProvidersRegistrant>();
            builder.RegisterSingleInstance<MetricLogger, IMetricLogger>();
        }
    }
}
