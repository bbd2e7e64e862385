/*
 * Forwards provider readings to the Atlas metrics service, skipping any reading whose value is
 * null.
 */
using System.Linq;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Diagnostics.MetricCounters.Abstracts;

namespace RENVINIX.Atlas.Platform.Diagnostics.MetricCounters
{
    public class MetricLogger(IAtlasMetrics atlasMetrics) : IMetricLogger
    {
        public void LogMetrics(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<IMetricCounterDefinition, double?>> metrics)
        {
            // A null reading is skipped here, so the conversion below always receives a value that
            // is present.
            foreach (System.Collections.Generic.KeyValuePair<IMetricCounterDefinition, double?> item in metrics.Where(metricInfo => metricInfo.Value.HasValue))
            {
                atlasMetrics.LogCounterValue(item.Key, System.Convert.ToDouble(item.Value));
            }
        }
    }
}
