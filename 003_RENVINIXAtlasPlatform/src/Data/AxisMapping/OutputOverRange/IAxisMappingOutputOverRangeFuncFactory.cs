/*
 * Builds a function that takes two long values and returns an x-axis mapping output result. Each
 * function is bound to one container controller, one mapping adapter and one composite session
 * key.
 */
using  RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange;

internal interface IAxisMappingOutputOverRangeFuncFactory
{
    Func<long, long, XAxisMappingOutputResult> Create(ICompositeSessionContainerController compositeSessionContainerController,
        IXAxisMappingAdapter xAxisMapping, CompositeSessionKey compositeSessionKey);
}
