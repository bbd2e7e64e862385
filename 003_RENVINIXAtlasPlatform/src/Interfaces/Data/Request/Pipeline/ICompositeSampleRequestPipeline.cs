/*
 * Sample counterpart of the composite stage; the ref dictionary lets a stage swap the result map
 * seen by the caller.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request.Pipeline
{
    internal interface ICompositeSampleRequestPipeline
    {
        bool Process(ISampleRequest request, ref Dictionary<CompositeSessionKey, ISampleDataResult> results);
    }
}
