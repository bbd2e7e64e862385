/*
 * Builds x-axis mapping instances for a given mapping adapter and session container. Each instance
 * receives the same timestamp service and mapping-tables factory held here. Each call returns a
 * new instance, so mapping tables are created separately for every instance.
 */
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class XAxisMappingInstanceFactory : IXAxisMappingInstanceFactory
    {
        private readonly IMappingTablesFactory mappingTablesFactory;

        private readonly ITimestampService timestampService;

        public XAxisMappingInstanceFactory(ITimestampService timestampService, IMappingTablesFactory mappingTablesFactory)
        {
            this.timestampService = timestampService;
            this.mappingTablesFactory = mappingTablesFactory;
        }

        public IXAxisMappingInstance Create(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController)
        {
            return new XAxisMappingInstance(xAxisMapping, compositeSessionContainerController, this.timestampService, this.mappingTablesFactory);
        }
    }
}
