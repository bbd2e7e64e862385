/*
 * Describes one asynchronous batch of composite data requests. It holds the parameter set
 * controllers, the individual requests, result containers keyed by Guid, and linked parameter
 * lists keyed by unique id. Completion is routed through the AsyncRequest base, and each batch
 * gets its own sequence number.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class CompositeBatchDataRequest : AsyncRequest, ICompositeBatchDataRequest
    {
        /// <summary>
        /// Private to this class, so ids here run independently of BaseRequest and the other batch
        /// counters.
        /// </summary>
        private static long requestIdCounter;

        public CompositeBatchDataRequest(
                IReadOnlyList<IParameterSetController> parameterSetControllers,
                IReadOnlyList<CompositeDataRequest> requests,
                IDictionary<Guid, IBatchSampleDataResultContainer> batchDataResultContainers, 
                IDictionary<Guid, IList<IParameterController>> linkedParametersByUniqueId, 
                Action<Exception, object> onCompleted, object taskId) : base(onCompleted, taskId)
        {
            this.ParameterSetControllers = parameterSetControllers;
            this.Requests = requests;
            // Ids increase in construction order. For example, the third batch built in the
            // process gets 3, however many other request types were created in between.
            this.RequestId = Interlocked.Increment(ref CompositeBatchDataRequest.requestIdCounter);
            this.BatchDataResultContainers = batchDataResultContainers;
            this.LinkedParametersByUniqueId = linkedParametersByUniqueId;
        }

        /// <summary>
        /// The dictionaries are stored by reference, so entries the caller adds after construction
        /// are visible through these properties.
        /// </summary>
        public IDictionary<Guid, IBatchSampleDataResultContainer> BatchDataResultContainers { get; }
        public IDictionary<Guid, IList<IParameterController>> LinkedParametersByUniqueId { get; }
        public IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }
        public long RequestId { get; }
        public IReadOnlyList<CompositeDataRequest> Requests { get; }
    }
}
