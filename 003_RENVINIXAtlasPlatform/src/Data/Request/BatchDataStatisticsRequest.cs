/*
 * Bundles a list of statistics requests into one asynchronous request. The completion callback and
 * task id go to the AsyncRequest base, and each batch gets its own sequence number.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using RENVINIX.Atlas.Api.Data.Request;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal class BatchDataStatisticsRequest : AsyncRequest, IBatchDataStatisticsRequest
    {
        /// <summary>
        /// This counter belongs to this class only, so a batch id can equal an id issued by another
        /// request type. The list passed in is stored as given, not copied.
        /// </summary>
        private static long requestIdCounter;

        public BatchDataStatisticsRequest(IReadOnlyList<IDataStatisticsRequest> statisticsRequests, Action<Exception, object> onCompleted, object taskId) : base(onCompleted, taskId)
        {
            this.BatchStatisticsRequest = statisticsRequests;
            this.RequestId = Interlocked.Increment(ref BatchDataStatisticsRequest.requestIdCounter);
        }

        public IReadOnlyList<IDataStatisticsRequest> BatchStatisticsRequest { get; }
        public long RequestId { get; }
    }
}
