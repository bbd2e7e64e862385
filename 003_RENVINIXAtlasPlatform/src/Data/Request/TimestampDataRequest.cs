/*
 * A single-session data request that adds a settable MappedTimestamps result to the base request's
 * id, session key and live flag.
 */
using System;
using RENVINIX.Atlas.Platform.Interfaces.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request
{
    internal sealed class TimestampDataRequest : DataRequest, ITimestampDataRequest
    {
        public TimestampDataRequest(Guid dataRequestId, CompositeSessionKey compositeSessionKey, bool isLive)
            : base(dataRequestId, compositeSessionKey, isLive)
        {
        }

        /// <summary>
        /// Stays null until assigned after construction.
        /// </summary>
        public TimestampValuesBase MappedTimestamps { get; set; }
    }
}
