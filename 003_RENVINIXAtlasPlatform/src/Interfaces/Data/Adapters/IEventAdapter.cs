using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Responsible for communicating details of a single event in a client session.
    /// </summary>
    interface IEventAdapter
    {
        /// <summary>
        /// Data after calculations in the event parameter expression have been applied.
        /// </summary>
        IList<double> ConvertedData { get; set; }

        /// <summary>
        /// Unique identifier (key) of the definition of this event in the session (database) EventDefinitions table.
        /// </summary>
        int EventDefinitionKey { get; set; }

        /// <summary>
        /// Name of the group in which this event data can be found (data is actually reported through the associated parameter referenced in the event definition).
        /// </summary>
        string GroupName { get; set; }

        /// <summary>
        /// Whether this event source can be edited.
        /// </summary>
        bool IsEditable { get; set; }

        /// <summary>
        /// Data points at which this event has occured, as recorded on the associated parameter referenced in the event definition.
        /// </summary>
        ICollection<double> RawData { get; set; }
        /// <summary>
        /// Status text of the event.
        /// </summary>
        string StatusText { get; set; }

        /// <summary>
        /// Timestamp at which the event occured.
        /// </summary>
        long TimeStamp { get; set; }
    }
}
