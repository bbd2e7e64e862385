using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// Creates mapping tables for an x axis mapping and a composite session container.
    /// </summary>
    interface IMappingTablesFactory
    {
        /// <summary>
        /// Each call gives a new mapping for this pairing of axis mapping and container.
        /// </summary>
        IMappingTables Create(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController);
    }
}
