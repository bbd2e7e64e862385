/*
 * Asks for the event data of one composite session between Start and End, and identifies the
 * request by RequestId.
 */
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public interface IEventDataRequest
    {
        long End { get; }
        Guid RequestId { get; }
        CompositeSessionKey CompositeSessionKey { get; }
        long Start { get; }
    }
}
