/*
 * Describes an asynchronous batch of composite data requests and the parameter set controllers
 * involved; result containers and linked parameter controllers are both keyed by Guid.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Data.Request;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Request
{
    internal interface ICompositeBatchDataRequest : IAsyncRequest
    {
        IDictionary<Guid, IBatchSampleDataResultContainer> BatchDataResultContainers { get; }
        IDictionary<Guid, IList<IParameterController>> LinkedParametersByUniqueId { get; }
        IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }
        long RequestId { get; }
        /// <summary>
        /// Typed to the concrete CompositeDataRequest class rather than the ICompositeDataRequest
        /// interface.
        /// </summary>
        IReadOnlyList<CompositeDataRequest> Requests { get; }
    }
}
