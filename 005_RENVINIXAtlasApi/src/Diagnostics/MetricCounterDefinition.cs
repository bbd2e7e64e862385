using System;

namespace RENVINIX.Atlas.Api.Diagnostics
{
    /// <remarks>
    /// Specifies the behavior of a performance counter when the value is computed for display by the performance monitor.
    /// </remarks>
    [Serializable]
    public sealed class MetricCounterDefinition : MetricDefinition, IMetricCounterDefinition
    {
        /// <summary>
        /// Adds a unit label to the base metric definition.
        /// </summary>
        public MetricCounterDefinition(string category,
                                       string name,
                                       string description,
                                       bool eventEnabled,
                                       string units) : base(category, name, description, eventEnabled)
        {
            this.Units = units;
        }

        public string Units
        {
            get;
            private set;
        }
    }
}
