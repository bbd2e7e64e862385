/*
 * A composite data request that adds a settable MappedTimestamps result. It is built either from
 * an existing CompositeDataRequest through the base constructor or from an id, container key, live
 * flag, completion callback and task id.
 */
using System;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class TimestampCompositeDataRequest : CompositeDataRequest, ITimestampCompositeDataRequest
    {
        public TimestampCompositeDataRequest(CompositeDataRequest request)
            : base(request)
        {
        }

        public TimestampCompositeDataRequest(Guid dataRequestId, CompositeSessionContainerKey compositeSessionContainerKey, bool isLive,
                                             Action<Exception, object> onCompleted, object taskId)
            : base(dataRequestId, compositeSessionContainerKey, isLive, onCompleted, taskId)
        {
        }

        /// <summary>
        /// Stays null until assigned, because neither constructor sets it.
        /// </summary>
        public TimestampValuesBase MappedTimestamps { get; set; }
    }
}
