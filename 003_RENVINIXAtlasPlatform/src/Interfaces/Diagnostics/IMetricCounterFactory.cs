/*
 * Builds one metric counter from its definition together with a sequence of record providers.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using System.Collections.Generic;
    using RENVINIX.Atlas.Api.Diagnostics;

    internal interface IMetricCounterFactory
    {
        IMetricCounter Create(IEnumerable<IMetricRecordProvider> providers, IMetricCounterDefinition metricCounterDefinition);
    }
}
