/*
 * Creates an x-axis mapped data source for a given x-axis mapping.
 */
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.Interfaces.AxisMapping;

internal interface IXAxisMappedDataSourceFactory
{
    IXAxisMappedDataSource Create(IXAxisMapping xAxisMapping);
}
