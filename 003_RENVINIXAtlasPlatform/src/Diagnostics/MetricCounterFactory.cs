namespace RENVINIX.Atlas.Platform.Diagnostics
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using RENVINIX.Atlas.Api.Diagnostics;
    using RENVINIX.Atlas.Platform.Interfaces.Diagnostics;

    /// <summary>
    /// A metric counter factory.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class MetricCounterFactory : IMetricCounterFactory
    {
        /// <summary>
        /// Creates a metric counter.
        /// </summary>
        /// <param name="providers">
        /// The metric record providers.
        /// </param>
        /// <param name="metricCounterDefinition">
        /// The definition.
        /// </param>
        /// <returns>
        /// The <see cref="IMetricCounter"/>.
        /// </returns>
        public IMetricCounter Create(IEnumerable<IMetricRecordProvider> providers, IMetricCounterDefinition metricCounterDefinition)
        {
            // Each call returns a new instance, but instances with the same category and name
            // share one stored value.
            return new MetricCounter(providers, metricCounterDefinition);
        }
    }
}
