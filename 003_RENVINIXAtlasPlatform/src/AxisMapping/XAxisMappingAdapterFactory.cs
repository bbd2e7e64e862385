/*
 * Builds adapters with the shared data source factory. An adapter is either new, from a
 * registration identifier, name and removability flag, or wraps an existing model whose stored
 * values it then reads back. Both paths create a fresh data source and subscribe to the mapping's
 * change event.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class XAxisMappingAdapterFactory : IXAxisMappingAdapterFactory
    {
        private readonly Interfaces.AxisMapping.IXAxisMappedDataSourceFactory xAxisMappedDataSourceFactory;

        public XAxisMappingAdapterFactory(Interfaces.AxisMapping.IXAxisMappedDataSourceFactory xAxisMappedDataSourceFactory)
        {
            this.xAxisMappedDataSourceFactory = xAxisMappedDataSourceFactory;
        }

        public IXAxisMappingAdapter Create(Guid registrationUniqueId, IXAxisMapping xAxisMapping, string name, bool canBeRemoved)
        {
            return new XAxisMappingAdapter(this.xAxisMappedDataSourceFactory, registrationUniqueId, xAxisMapping, name, canBeRemoved);
        }

        public IXAxisMappingAdapter CreateFromModel(IXAxisMapping xAxisMapping, Api.Model.XAxisMapping xAxisMappingModel)
        {
            return new XAxisMappingAdapter(this.xAxisMappedDataSourceFactory, xAxisMapping, xAxisMappingModel);
        }
    }
}
