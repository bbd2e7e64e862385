/*
 * Declares creation of an x-axis mapping instance, pairing a mapping adapter with a composite
 * session container controller.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Platform.AxisMapping;

internal interface IXAxisMappingInstanceFactory
{
    IXAxisMappingInstance Create(IXAxisMappingAdapter xAxisMapping, ICompositeSessionContainerController compositeSessionContainerController);
}
