/*
 * Carries an event data array together with its request and composite session key, both settable,
 * as an ICacheableItem.
 */
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public interface IEventDataResult : ICacheableItem
    {
        CompositeSessionKey CompositeSessionKey { get; set; }
        IEventData[] Data { get; }
        IEventDataRequest Request { get; set; }
    }
}
