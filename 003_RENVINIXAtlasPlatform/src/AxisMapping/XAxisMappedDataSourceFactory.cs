/*
 * Creates one XAxisMappedDataSource per mapping, all sharing the injected PDA service; each
 * created object keeps its own cache of data sources.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal sealed class XAxisMappedDataSourceFactory : Interfaces.AxisMapping.IXAxisMappedDataSourceFactory
    {
        private readonly IPdaService pdaService;

        public XAxisMappedDataSourceFactory(IPdaService pdaService)
        {
            this.pdaService = pdaService;
        }

        public IXAxisMappedDataSource Create(IXAxisMapping xAxisMapping)
        {
            return new XAxisMappedDataSource(xAxisMapping, this.pdaService);
        }
    }
}
