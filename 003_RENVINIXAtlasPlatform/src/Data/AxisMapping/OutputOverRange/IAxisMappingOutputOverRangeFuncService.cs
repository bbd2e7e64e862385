/*
 * Gets or removes the range-output function held for a composite session key, with each call
 * returning a bool for success.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange;

internal interface IAxisMappingOutputOverRangeFuncService
{
    bool TryGet(CompositeSessionKey compositeSessionKey, out Func<long, long, XAxisMappingOutputResult> func);

    bool TryRemove(CompositeSessionKey compositeSessionKey);
}
