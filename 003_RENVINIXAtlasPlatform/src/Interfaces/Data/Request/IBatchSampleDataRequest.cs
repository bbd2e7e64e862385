/*
 * Groups sample data requests with their parameter controllers, a numeric identifier and a result
 * container; unlike the statistics batches, it does not extend IAsyncRequest.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface IBatchSampleDataRequest
    {
        IBatchSampleDataResultContainer BatchSampleDataResultContainer { get; }
        IList<IParameterController> Parameters { get; }
        long RequestId { get; }
        IList<ISampleDataRequest> Requests { get; }
    }
}
