/*
 * Central metrics API: counters keyed by a counter definition, timers keyed by a definition plus
 * an identifier or token, stopwatches by a formatted name, and one-off event and value logging.
 * Two flags report whether metrics and system metrics are enabled. GetMetricTimer takes a
 * definition and an object, and PauseMetric, ResumeMetric, StopMetric, CancelMetric and
 * RemoveMetric take the same pair to address a timer.
 */
namespace RENVINIX.Atlas.Api.Diagnostics
{
    public interface IAtlasMetrics
    {
        bool IsMetricsEnabled { get; }

        bool IsSystemMetricsEnabled { get; }

        void CancelMetric(IMetricDefinition definition, object token);

        void Decrement(IMetricCounterDefinition definition);

        void DecrementCounterBy(IMetricCounterDefinition definition, int count);

        IMetricCounter GetMetricCounter(IMetricCounterDefinition definition);

        /// <summary>
        /// identifier defaults to null and additionalInformation may be empty, so the shortest call
        /// passes only the definition.
        /// </summary>
        IMetricTimer GetMetricTimer(IMetricDefinition definition,
                                    object identifier = null,
                                    params string[] additionalInformation);

        /// <summary>
        /// name comes with params formatArgs, in the shape of a composite format call.
        /// </summary>
        IStopwatchMetric GetStopwatchMetric(string name, params object[] formatArgs);

        void Increment(IMetricCounterDefinition definition);

        void IncrementCounterBy(IMetricCounterDefinition definition, int count);

        void IncrementCounterSuppressWrite(IMetricCounterDefinition definition, int count);

        void IncrementPerSecCounter(IMetricCounterDefinition definition, int count);

        void LogCounterInstanceValue(IMetricCounterDefinition counterDefinition);

        void LogCounterValue(IMetricCounterDefinition definition, double value);

        void LogEvent(IMetricDefinition definition, double value, params string[] additionalInformation);

        void LogMetricValue(IMetricDefinition definition, double value);

        IMetricTimer PauseMetric(IMetricDefinition metricDefinition, object identifier);

        IMetricTimer RemoveMetric(IMetricDefinition definition, object token);
        
        IMetricTimer ResumeMetric(IMetricDefinition metricDefinition, object identifier);

        /// <summary>
        /// Counter writes take an int, while LogCounterValue and LogMetricValue take a double.
        /// </summary>
        void SetCounterValue(IMetricCounterDefinition definition, int value);
        void StopMetric(IMetricDefinition metricDefinition,
                        object identifier,
                        params string[] additionalInformation);
    }
}
