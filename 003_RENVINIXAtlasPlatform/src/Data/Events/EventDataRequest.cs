/*
 * Describes a request for one composite session's events between Start and End. It is tagged with
 * a new Guid, so requests with identical bounds can still be told apart.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Events;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    class EventDataRequest : IEventDataRequest
    {
        /// <summary>
        /// The bounds come from the range's Start and End, and a null range throws
        /// NullReferenceException.
        /// </summary>
        public EventDataRequest(CompositeSessionKey compositeSessionKey, IDataRange range)
            : this(compositeSessionKey, range.Start, range.End)
        {
        }

        public EventDataRequest(CompositeSessionKey compositeSessionKey, long start, long end)
		{
            this.RequestId = Guid.NewGuid();
            this.CompositeSessionKey = compositeSessionKey;
            this.Start = start;
            this.End = end;
        }

        public long End { get; }

        public Guid RequestId { get; }

        public CompositeSessionKey CompositeSessionKey { get; }

        public long Start { get; }
    }
}
