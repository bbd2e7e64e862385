/*
 * Settable record of one error: name, description, group, first timestamp and a timestamp-keyed
 * map of statuses, shown in the debugger through ToString.
 */
using System.Collections.Immutable;
using System.Diagnostics;

namespace RENVINIX.Atlas.Api.Data.Errors
{
    [DebuggerDisplay("{ToString()}")]
    public class ErrorData
    {
        public ErrorData(string name, string description, string groupName, long firstTimestamp,
            IImmutableDictionary<long, ErrorStatus> statusTimeseries)
        {
            Name = name;
            Description = description;
            GroupName = groupName;
            // The constructor's firstTimestamp is stored as TimeStamp.
            TimeStamp = firstTimestamp;
            StatusTimeseries = statusTimeseries;
        }

        public string GroupName { get; set; }
        public string Description { get; set; }
        public long TimeStamp { get; set; }

        public string Name { get; set; }

        public IImmutableDictionary<long, ErrorStatus> StatusTimeseries { get; set; }

        public override string ToString()
        {
            // Reads StatusTimeseries.Count, so a null map makes ToString, and with it the debugger
            // display, throw.
            return $"Name = {Name}, Description = {Description}, Group = {GroupName}, Time = {TimeStamp}, Number of Statuses = {StatusTimeseries.Count}";
        }
    }
}
