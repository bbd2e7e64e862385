/*
 * Describes one asynchronous batch of composite sample requests around a primary composite session
 * key. Request collections, result containers and linked parameters are each keyed by Guid.
 * Completion goes through the AsyncRequest base, and the batch gets a sequence number from its own
 * counter.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class CompositeBatchSampleDataRequest : AsyncRequest, ICompositeBatchSampleDataRequest
    {
        /// <summary>
        /// This counter is separate from the one in CompositeBatchDataRequest, so a data batch and
        /// a sample batch can both have id 1.
        /// </summary>
        private static long requestIdCounter;

        /// <summary>
        /// The arguments are stored as given without null checks or copies, so the caller's
        /// dictionaries stay shared with this request.
        /// </summary>
        public CompositeBatchSampleDataRequest(
                CompositeSessionKey primaryCompositeSessionKey,
                IReadOnlyList<IParameterSetController> parameterSetControllers,
                IDictionary<Guid, IBatchSampleDataResultContainer> batchSampleDataResultContainers, 
                IDictionary<Guid, IList<IParameterController>> linkedParametersByUniqueId, 
                IDictionary<Guid, ICompositeBatchSampleDataRequestCollection> requestCollectionsByUniqueId,
                Action<Exception, object> onCompleted,
                object taskId) : base(onCompleted, taskId)
        {
            this.PrimaryCompositeSessionKey = primaryCompositeSessionKey;
            this.ParameterSetControllers = parameterSetControllers;
            this.RequestId = Interlocked.Increment(ref CompositeBatchSampleDataRequest.requestIdCounter);
            this.BatchSampleDataResultContainers = batchSampleDataResultContainers;
            this.LinkedParametersByUniqueId = linkedParametersByUniqueId;
            this.RequestCollectionsByUniqueId = requestCollectionsByUniqueId;
        }

        /// <summary>
        /// The setters are private and only the constructor assigns them, so these references are
        /// fixed after construction; the dictionaries' contents can still change.
        /// </summary>
        public IDictionary<Guid, IBatchSampleDataResultContainer> BatchSampleDataResultContainers { get; private set; }
        public IDictionary<Guid, IList<IParameterController>> LinkedParametersByUniqueId { get; private set; }
        public IReadOnlyList<IParameterSetController> ParameterSetControllers { get; private set; }
        public CompositeSessionKey PrimaryCompositeSessionKey { get; private set; }
        public IDictionary<Guid, ICompositeBatchSampleDataRequestCollection> RequestCollectionsByUniqueId { get; private set; }
        public long RequestId { get; private set; }
    }
}
