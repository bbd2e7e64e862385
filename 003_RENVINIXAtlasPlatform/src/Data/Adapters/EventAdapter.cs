/*
 * Copies an event's fields into settable properties once, in the constructor; after that the
 * adapter does not reread the wrapped event. ConvertedData keeps the list reference the event
 * returned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SqlRaceEvent = MESL.SqlRace.Domain.Event;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class EventAdapter :
        IEventAdapter

    {
        private readonly SqlRaceEvent sqlRaceEvent;

        public EventAdapter(SqlRaceEvent sqlRaceEvent)
        {
            this.sqlRaceEvent = sqlRaceEvent;
            this.SyncWithEvent();
        }

        public IList<double> ConvertedData { get; set; }

        public int EventDefinitionKey { get; set; }

        public string GroupName { get; set; }

        public bool IsEditable { get; set; }

        public ICollection<double> RawData { get; set; }

        public string StatusText { get; set; }

        public long TimeStamp { get; set; }

        private void SyncWithEvent()
        {
            this.ConvertedData = this.sqlRaceEvent.ConvertedData;
            this.EventDefinitionKey = this.sqlRaceEvent.EventDefinitionKey;
            this.GroupName = this.sqlRaceEvent.GroupName;
            this.IsEditable = this.sqlRaceEvent.IsEditable;
            this.StatusText = this.sqlRaceEvent.StatusText;
            this.TimeStamp = this.sqlRaceEvent.TimeStamp;
            // ToList takes a copy, so this collection does not follow later changes to the event's
            // raw data. Because it is read-only, calling Add on RawData throws
            // NotSupportedException, and a null RawData on the event would make ToList throw.
            this.RawData = new ReadOnlyCollection<double>(this.sqlRaceEvent.RawData.ToList());
        }
    }
}
