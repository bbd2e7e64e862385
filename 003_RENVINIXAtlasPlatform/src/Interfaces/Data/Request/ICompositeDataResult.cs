/*
 * Maps each composite session key to its data result for one concrete CompositeDataRequest.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeDataResult
    {
        CompositeDataRequest Request { get; }
        IDictionary<CompositeSessionKey, IDataResult> Results { get; }
    }
}
