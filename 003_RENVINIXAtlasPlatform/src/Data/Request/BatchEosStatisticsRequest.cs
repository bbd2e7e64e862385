/*
 * Bundles a list of EOS statistics requests into one asynchronous request. The callback and task
 * id go to the AsyncRequest base, and each batch gets its own sequence number.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class BatchEosStatisticsRequest : AsyncRequest, IBatchEosStatisticsRequest
    {
        /// <summary>
        /// This counter is separate from every other counter, so the ids it gives are unique among
        /// this type only. The request list is kept as the same instance the caller passed.
        /// </summary>
        private static long requestIdCounter;

        public BatchEosStatisticsRequest(IReadOnlyList<IEosStatisticsRequest> eoStatisticsRequests, Action<Exception, object> onCompleted, object taskId) : base(onCompleted, taskId)
        {
            this.EosStatisticsRequests = eoStatisticsRequests;
            this.RequestId = Interlocked.Increment(ref BatchEosStatisticsRequest.requestIdCounter);
        }

        public IReadOnlyList<IEosStatisticsRequest> EosStatisticsRequests { get; }

        public long RequestId { get; }
    }
}
