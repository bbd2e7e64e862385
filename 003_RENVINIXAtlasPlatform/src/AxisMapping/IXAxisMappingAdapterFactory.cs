/*
 * Declares two ways to build an x-axis mapping adapter: from a registration id, name and removal
 * flag, or from a stored XAxisMapping model.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Platform.AxisMapping;

internal interface IXAxisMappingAdapterFactory
{
    IXAxisMappingAdapter Create(Guid registrationUniqueId, IXAxisMapping axisMapping, string name, bool canBeRemoved);

    IXAxisMappingAdapter CreateFromModel(IXAxisMapping axisMapping, XAxisMapping xAxisMappingModel);
}
