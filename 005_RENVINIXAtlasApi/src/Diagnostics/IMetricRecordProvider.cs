/*
 * Disposable sink for metrics, identified by a Guid, a name and a description. CanLogCounters and
 * CanLogEvents report which kinds it accepts.
 */
using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IMetricRecordProvider : IDisposable
    {
        bool CanLogCounters { get; }

        bool CanLogEvents { get; }

        string Description { get; }

        Guid Identifier { get; }

        string Name { get; }

        void LogCounter(IMetricCounterDefinition definition, double value);

        void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation);

        void LogMetric(IMetricDefinition definition, double value, params string[] additionalInformation);

        /// <summary>
        /// Takes several measurements in one call, each keyed by a Type.
        /// </summary>
        void LogMetrics(IMetricDefinition definition, IEnumerable<KeyValuePair<Type, double>> measurements);
    }
}
