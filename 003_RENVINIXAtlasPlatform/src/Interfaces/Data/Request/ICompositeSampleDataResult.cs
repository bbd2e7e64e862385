/*
 * Maps composite session keys to sample data results for one concrete CompositeSampleDataRequest,
 * mirroring ICompositeDataResult.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeSampleDataResult
    {
        CompositeSampleDataRequest Request { get; }
        IDictionary<CompositeSessionKey, ISampleDataResult> Results { get; }
    }
}
