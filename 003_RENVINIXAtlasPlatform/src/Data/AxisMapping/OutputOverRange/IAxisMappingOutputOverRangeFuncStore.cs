/*
 * Keeps range-output functions keyed by composite session key, through add, get and remove calls
 * that each return a bool; TryGetValue hands the function back through its out parameter.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange;

internal interface IAxisMappingOutputOverRangeFuncStore
{
    bool TryAddValue(CompositeSessionKey compositeSessionKey, Func<long, long, XAxisMappingOutputResult> func);

    bool TryGetValue(CompositeSessionKey compositeSessionKey, out Func<long, long, XAxisMappingOutputResult> func);

    bool TryRemove(CompositeSessionKey compositeSessionKey);
}
