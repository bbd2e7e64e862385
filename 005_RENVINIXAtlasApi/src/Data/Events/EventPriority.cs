/*
 * Two priority flag enums that share the values 1, 2, 4 and 8 for High through Debug. The nested
 * EventPriorityFlags makes None 0, while EventPriority gives None its own bit, 16, so a mask can
 * select it.
 */
using System;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public static class EventPriorities
    {
        [Flags]
        public enum EventPriorityFlags
        {
            None = 0,
            High = 1,
            Medium = 1 << 1,
            Low = 1 << 2,
            Debug = 1 << 3
        }
    }

    [Flags]
    public enum EventPriority
    {
        High = 1,
        Medium = 1 << 1,
        Low = 1 << 2,
        Debug = 1 << 3,
        None = 1 << 4,
        // Names other versions use.
        Auxiliary = 1 << 5,
        Critical = 1 << 6,
        Normal = 1 << 7,
        Unknown = 1 << 8,
        VeryHigh = 1 << 9
    }
}
