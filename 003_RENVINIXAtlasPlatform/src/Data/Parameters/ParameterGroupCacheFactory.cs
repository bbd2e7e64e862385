/*
 * Creates a new, independent ParameterGroupCache for the requested parameter type on each call.
 * Each cache receives the metrics instance the factory was built with, so all caches report to the
 * same metrics.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;

namespace RENVINIX.Atlas.Platform.Data.Parameters
{
    [ExcludeFromCodeCoverage]
    internal sealed class ParameterGroupCacheFactory : IParameterGroupCacheFactory
    {
        private readonly IAtlasMetrics metrics;

        public ParameterGroupCacheFactory(IAtlasMetrics metrics)
        {
            this.metrics = metrics;
        }

        public IParameterGroupCache<TParameter> Create<TParameter>()
            where TParameter : IParameterIdentity
        {
            return new ParameterGroupCache<TParameter>(metrics);
        }
    }
}
