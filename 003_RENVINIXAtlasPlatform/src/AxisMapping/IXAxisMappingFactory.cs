/*
 * Declares creation of an x-axis mapping for a given unique id.
 */
using RENVINIX.Atlas.Api.AxisMapping;

namespace RENVINIX.Atlas.Platform.AxisMapping;

internal interface IXAxisMappingFactory
{
    IXAxisMapping CreateXAxisMapping(Guid uniqueId);
}
