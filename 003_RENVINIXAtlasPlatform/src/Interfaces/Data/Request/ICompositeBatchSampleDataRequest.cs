/*
 * Describes an asynchronous composite batch of sample requests, keyed by Guid into request
 * collections, result containers and linked parameter controllers, with one primary composite
 * session key.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeBatchSampleDataRequest : IAsyncRequest
    {
        IDictionary<Guid, IBatchSampleDataResultContainer> BatchSampleDataResultContainers { get; }
        IDictionary<Guid, IList<IParameterController>> LinkedParametersByUniqueId { get; }
        IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }
        CompositeSessionKey PrimaryCompositeSessionKey { get; }
        /// <summary>
        /// Each collection pairs a primary sample request with secondary data requests.
        /// </summary>
        IDictionary<Guid, ICompositeBatchSampleDataRequestCollection> RequestCollectionsByUniqueId { get; }
        long RequestId { get; }
    }
}
