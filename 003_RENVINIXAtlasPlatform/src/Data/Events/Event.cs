/*
 * Wraps an event adapter in a mutable IEvent by copying the adapter's fields once. SyncWithEvent
 * is called only from the constructor, so later changes on the adapter are not seen here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Data.Events
{
    class Event : IEvent
    {
        public Event(IEventAdapter eventAdapter)
        {
            this.eventAdapter = eventAdapter;
            this.SyncWithEvent();
        }

        private void SyncWithEvent()
        {
            this.ConvertedData = this.eventAdapter.ConvertedData;
            this.EventDefinitionKey = this.eventAdapter.EventDefinitionKey;
            this.GroupName = this.eventAdapter.GroupName;
            this.IsEditable = this.eventAdapter.IsEditable;
            this.StatusText = this.eventAdapter.StatusText;
            this.TimeStamp = this.eventAdapter.TimeStamp;
            // RawData is snapshotted into a new list behind a read-only wrapper, so calling Add or
            // Remove through ICollection throws NotSupportedException.
            this.RawData = new ReadOnlyCollection<double>(this.eventAdapter.RawData.ToList());
        }

        public IList<double> ConvertedData { get; set; }

        public int EventDefinitionKey { get; set; }

        public string GroupName { get; set; }

        public bool IsEditable { get; set; }

        public ICollection<double> RawData { get; set; }

        public string StatusText { get; set; }
        public long TimeStamp { get; set; }

        private readonly IEventAdapter eventAdapter;
    }
}
