using System;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Api.Data.Events
{
    /// <summary>
    /// Comparable, so events can be sorted.
    /// </summary>
    public interface IEventData : IComparable<IEventData>
    {
        /// <summary>
        /// The User set data.
        /// </summary>
        IEnumerable<double> Data { get; }

        /// <summary>
        /// The event definition key.
        /// </summary>
        int DefinitionKey { get; }

        /// <summary>
        /// The user set data formatted with the conversion function (if any).
        /// </summary>
        IEnumerable<string> FormattedData { get; }

        /// <summary>
        /// The event group name.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// The table unique identifier.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The event name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The priority assigned to this event.
        /// </summary>
        EventPriority Priority { get; }

        /// <summary>
        /// The text to display to the user to describe at what point the event occurred.
        /// </summary>
        string StatusText { get; set; }

        /// <summary>
        /// The time, offset for the composite session, that it occurred at.
        /// </summary>
        long Timestamp { get; }

        /// <summary>
        /// The session epoch.
        /// </summary>
        DateTime SessionEpoch { get; }
    }
}
