/*
 * Reports whether a data result is compatible with a given request.
 */
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data;

internal interface IDataRangeCompatibility
{
    bool IsCompatible(IRequest request, IDataResult result);
}
