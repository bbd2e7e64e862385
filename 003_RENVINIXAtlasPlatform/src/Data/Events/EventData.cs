/*
 * Holds one event occurrence that cannot be changed apart from its settable StatusText. Each
 * instance gets a fresh Guid, instances are ordered by timestamp alone, and ToString builds a
 * one-line summary of time, name, formatted values, status and priority.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Extensions;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    internal sealed class EventData : IEventData
    {
        public EventData(
            string name,
            string groupName,
            string statusText,
            long timestamp,
            DateTime sessionEpoch,
            EventPriority priority,
            IEnumerable<double> data,
            IEnumerable<string> formattedData,
            int eventDefinitionKey)
        {
            // A new Guid per instance means two EventData built from identical arguments still
            // differ by Id.
            Id = Guid.NewGuid();
            Name = name;
            GroupName = groupName;
            StatusText = statusText;
            Timestamp = timestamp;
            SessionEpoch = sessionEpoch;
            Priority = priority;
            Data = data;
            FormattedData = formattedData;
            DefinitionKey = eventDefinitionKey;
        }

        public IEnumerable<double> Data { get; }

        public IEnumerable<string> FormattedData { get; }

        public string GroupName { get; }

        public Guid Id { get; }

        public string Name { get; }

        public EventPriority Priority { get; }

        public string StatusText { get; set; }

        public long Timestamp { get; }

        public DateTime SessionEpoch { get; }
        
        public int DefinitionKey { get; }

        /// <summary>
        /// Ordering uses Timestamp only, so events at the same timestamp compare as 0 whatever
        /// their name or priority; a null other sorts before this instance.
        /// </summary>
        public int CompareTo(IEventData other)
        {
            if (other == null)
            {
                return 1;
            }

            if (Timestamp > other.Timestamp)
            {
                return 1;
            }

            if (Timestamp < other.Timestamp)
            {
                return -1;
            }

            return 0;
        }

        public override string ToString()
        {
            // Each formatted value and a non-empty status are followed by one space. For example,
            // name E, values "1.0" and "2.0" and status "OK" give '<time> E 1.0 2.0 OK
            // [<priority>]', while an empty status adds nothing before the bracket.
            return $"{Timestamp.ToTimeString(3)} {Name} {FormattedData.Aggregate(string.Empty, (current, formattedData) => current + formattedData + " ")}{(string.IsNullOrEmpty(StatusText) ? string.Empty : StatusText + " ")}[{Priority}]";
        }
    }
}
