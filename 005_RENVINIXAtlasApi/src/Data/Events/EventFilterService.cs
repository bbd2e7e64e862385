/*
 * Filters the provider's sorted events for a session by priority and by per-group exclusion lists,
 * optionally inverted. UpdateFilter replaces all three settings at once, and later reads and
 * notifications use them. Provider notifications are passed on as FilteredEventsAvailable: always
 * after a bulk refetch, and for a single new event only when that event passes the current filter.
 * Listeners are expected to call GetFilteredEventsForCompositeSession with the session key they
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using SELNEVO.Core;

using static RENVINIX.Atlas.Api.Extensions.EnumExtensions;

namespace RENVINIX.Atlas.Api.Data.Events
{
    /// <summary>
    /// Responsible for event exclusion filtering
    /// </summary>
    /// <remarks>
    /// This class has a dependency on its event data provider implementation.
    /// </remarks>
    public class EventFilterService :
        DisposableBase,
        IEventFilterService
    {
        private readonly IEventDataProvider eventDataProvider;

        /// <summary>
        /// Null until UpdateFilter supplies a map; while null, no event is excluded by group or id.
        /// </summary>
        private IReadOnlyDictionary<string, ISet<string>> eventDefinitionsToExclude;

        private bool invertFilter;

        /// <summary>
        /// None turns off priority exclusion.
        /// </summary>
        private EventPriority eventPriorityToExclude = EventPriority.None;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventFilterService"/> class.
        /// </summary>
        /// <param name="eventDataProvider">The event data provider.</param>
        public EventFilterService(IEventDataProvider eventDataProvider)
        {
            this.eventDataProvider = eventDataProvider;

            this.SubscribeToEventDataProviderEvents();
        }

        public event EventHandler<FilteredEventsAvailableEventArgs> FilteredEventsAvailable;

        /// <summary>
        /// Gets Filtered Events For Composite Session.
        /// </summary>
        /// <param name="compositeSessionKey">compositeSessionKey</param>
        /// <param name="startTime">Start Time</param>
        /// <param name="endTime">End Time</param>
        /// <returns>List of Filtered Events</returns>
        public IReadOnlyList<SessionEventItem> GetFilteredEventsForCompositeSession(CompositeSessionKey compositeSessionKey, long startTime, long endTime)
        {
            var eventData = this.eventDataProvider.GetSortedEventDataForCompositeSession(
                compositeSessionKey,
                startTime,
                endTime);

            var filteredEvents = new List<SessionEventItem>();

            int numEvents = eventData.Count;
            for (var eventIndex = 0;
                 eventIndex < numEvents;
                 eventIndex++)
            {
                SessionEventItem e = eventData[eventIndex];

                // Inverted mode keeps exactly the events the normal filter would drop, including
                // those dropped for their priority.
                if (this.invertFilter)
                {
                    if (!this.IsEventIncluded(e))
                    {
                        filteredEvents.Add(e);
                    }
                }
                else
                {
                    if (this.IsEventIncluded(e))
                    {
                        filteredEvents.Add(e);
                    }
                }
            }

            return filteredEvents;
        }

        /// <summary>
        /// Updates the current exclusion list.
        /// </summary>
        /// <param name="exclusionList">
        /// A dictionary of event group identifiers mapped to their respective list of events identifiers to exclude. 
        /// Example:
        /// 'Category 1' (group name) => {'Event Id 1', 'Event Id 2'} (list of event Ids)
        /// </param>
        public void UpdateFilter(IReadOnlyDictionary<string, ISet<string>> exclusionList, EventPriority excludedPriorities, bool useInvertedFilter)
        {
            // Stored by reference, so later changes a caller makes to the dictionary or its sets
            // affect filtering.
            this.eventDefinitionsToExclude = exclusionList;

            this.eventPriorityToExclude = excludedPriorities;

            this.invertFilter = useInvertedFilter;
        }

        protected override void OnDisposeManagedResources()
        {
            this.UnSubscribeFromEventDataProviderEvents();
        }

        private void HandleEventDataProviderSessionEventDataProcessed(object sender, SessionEventDataArgs e)
        {
            // A bulk refetch carries no single item to test, so listeners are always told to fetch
            // again.
            this.NotifyFilteredEventsAvailable(e.compositeSessionController.Key);
        }

        private void HandleEventDataProviderSessionEventDataUpdated(object sender, SessionEventDataArgs e)
        {
            // Only a new event that would appear in the filtered result triggers a notification.
            if (this.invertFilter)
            {
                if (!this.IsEventIncluded(e.NewEventItem))
                {
                    this.NotifyFilteredEventsAvailable(e.compositeSessionController.Key);
                }
            }
            else
            {
                if (this.IsEventIncluded(e.NewEventItem))
                {
                    this.NotifyFilteredEventsAvailable(e.compositeSessionController.Key);
                }
            }
        }

        private bool IsEventIncluded(SessionEventItem eventItem)
        {
            // Priority is checked first, so a priority match excludes an event whatever the group
            // lists say.
            if (this.eventPriorityToExclude != EventPriority.None && eventPriorityToExclude.HasBitFlag(eventItem.Priority))
            {
                return false;
            }

            if (this.eventDefinitionsToExclude == null)
            {
                return true;
            }

            // A group missing from the map is not filtered.
            if (!this.eventDefinitionsToExclude.TryGetValue(eventItem.DisplayGroup, out ISet<string> excludedEventIds))
            {
                return true;
            }

            // An empty set excludes the whole group, e.g. 'Category 1' => {} hides every event in
            // that group, while 'Category 1' => {'Event Id 1'} hides only that id.
            if (!excludedEventIds.Any())
            {
                return false;
            }

            return !excludedEventIds.Contains(eventItem.DisplayId);
        }

        private void NotifyFilteredEventsAvailable(CompositeSessionKey sessionKey)
        {
            var args = new FilteredEventsAvailableEventArgs(sessionKey);
            this.FilteredEventsAvailable?.Invoke(this, args);
        }

        private void SubscribeToEventDataProviderEvents()
        {
            this.eventDataProvider.SessionEventDataUpdated += this.HandleEventDataProviderSessionEventDataUpdated;
            this.eventDataProvider.SessionEventDataProcessed += this.HandleEventDataProviderSessionEventDataProcessed;
        }

        private void UnSubscribeFromEventDataProviderEvents()
        {
            this.eventDataProvider.SessionEventDataUpdated -= this.HandleEventDataProviderSessionEventDataUpdated;
            this.eventDataProvider.SessionEventDataProcessed -= this.HandleEventDataProviderSessionEventDataProcessed;
        }
    }

    /// <summary>
    /// FilteredEventsAvailableEventArgs
    /// </summary>
    public class FilteredEventsAvailableEventArgs : EventArgs
    {
        /// <summary>
        /// This class is the event arguments for the FilteredEventsAvailable event.
        /// </summary>
        public FilteredEventsAvailableEventArgs(CompositeSessionKey compositeSessionKey)
        {
            this.CompositeSessionKey = compositeSessionKey;
        }

        /// <summary>
        /// The args carry only the key, so listeners query the filtered events themselves.
        /// </summary>
        public CompositeSessionKey CompositeSessionKey { get; private set; }
    }
}
