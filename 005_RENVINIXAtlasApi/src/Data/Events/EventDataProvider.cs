/*
 * Keeps a per-session cache of events in step with the session service and tells listeners when it
 * changes. Loading a composite session attaches handlers to that controller's events, and
 * unloading detaches them. A single added event goes into the cache and raises
 * SessionEventDataUpdated with the stored item. Definition changes, synchronisation and an unload
 * that leaves a primary session all refetch the full event set, merge it into the cache and raise
 * SessionEventDataProcessed only if something new was stored. The two read methods copy a
 * timestamp range out of the cache into a new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public class EventDataProvider : IEventDataProvider
    {
        /// <summary>
        /// Created in the constructor and used by nothing else; every event of every loaded
        /// composite session is stored here, keyed by composite session key.
        /// </summary>
        private readonly EventCache eventCache;

        private readonly ILogger logger;

        /// <remarks>
        /// Lock to enforce that only one Get sorted data request is active at a time.
        /// Does not enforce thread-safety across all operations of this class and EventCache class,
        /// but ensures that access to the EventCache's sorted events list is serialized.
        /// </remarks>
        private readonly object getSortedDataLock = new();

        private readonly ISessionService sessionService;

        public EventDataProvider(ISessionService sessionService, ILogger logger)
        {
            this.logger = logger;
            this.sessionService = sessionService;
            this.eventCache = new EventCache();

            // These three handlers stay attached for the provider's whole life; this class never
            // detaches them.
            this.sessionService.CompositeSessionLoaded += this.HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionUnloading += this.HandleSessionServiceCompositeSessionUnloading;
            this.sessionService.CompositeSessionUnloaded += this.HandleSessionServiceCompositeSessionUnloaded;
        }

        /// <summary>
        /// Raised after a bulk refetch added at least one event; its args carry a null item,
        /// because many events may have changed at once.
        /// </summary>
        public event EventHandler<SessionEventDataArgs> SessionEventDataProcessed;

        public event EventHandler<SessionEventDataArgs> SessionEventDataUpdated;

        private async Task RequestAllEventsForCompositeSession(ICompositeSessionController compositeSessionController)
        {
            // With no definitions there is nothing to fetch, so the cache keeps whatever it
            // already holds.
            if (compositeSessionController.EventDefinitions.Count == 0)
            {
                return;
            }

            // DataRange.Max asks the controller for every event it has, so the cache can be topped
            // up from the complete set.
            var dataRange = DataRange.Max;
            var eventDataResult = await compositeSessionController.GetEventDataAsync(dataRange);
            if (eventDataResult == null)
            {
                //event data result not valid, report it on the logger
                this.logger.Information($"Event Helper: Processing Events for {compositeSessionController.Identifier}, data result is not valid.");
                return;
            }

            this.logger.Information($"Event Helper: Processing Events for {compositeSessionController.Identifier}, count = {eventDataResult.Data.Length}");

            // UpdateCache returns false without reading any item when the incoming count equals
            // the cached unique count, e.g. 5 cached and 5 returned. Otherwise it returns true
            // only if at least one item was not a duplicate of a cached one, so listeners hear
            // nothing when nothing new was stored.
            var eventCacheUpdated = this.eventCache.UpdateCache(compositeSessionController.Key, eventDataResult.Data);
            if (eventCacheUpdated)
            {
                var sessionEventArgs = new SessionEventDataArgs(compositeSessionController, null);
                this.SessionEventDataProcessed?.Invoke(this, sessionEventArgs);
            }
        }

        private void HandleCompositeSessionControllerEventDataAdded(object sender, SessionEventDataEventArgs e)
        {
            if (!(sender is ICompositeSessionController compositeSessionController))
            {
                return;
            }

            // Returns null for null data and for a duplicate, meaning the same timestamp, name and
            // joined formatted data as a cached event, so repeated deliveries raise nothing.
            SessionEventItem newEventItem = this.eventCache.UpdateCache(
                compositeSessionController,
                e.EventData);

            if (newEventItem == null)
            {
                return;
            }

            var sessionEventArgs = new SessionEventDataArgs(compositeSessionController, newEventItem);
            this.SessionEventDataUpdated?.Invoke(this, sessionEventArgs);
        }

        private async void HandleCompositeSessionControllerEventDefinitionsChanged(object sender, EventArgs e)
        {
            if (!(sender is ICompositeSessionController compositeSessionController))
            {
                return;
            }

            this.logger.Information($"Event Helper: Synchronising Event Definitions for {compositeSessionController.Identifier}");

            // A change of definitions can change which events exist, so the whole set is fetched
            // again and merged into the cache.
            await this.RequestAllEventsForCompositeSession(compositeSessionController);
        }

        private async void HandleCompositeSessionControllerEventsSynchronized(object sender, EventArgs e)
        {
            if (!(sender is ICompositeSessionController compositeSessionController))
            {
                return;
            }

            this.logger.Information($"Event Helper: Synchronising Events for {compositeSessionController.Identifier}");

            await this.RequestAllEventsForCompositeSession(compositeSessionController);
        }

        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            //now we need to subscribe to the composite session controller events
            e.CompositeSessionController.EventDataAdded += this.HandleCompositeSessionControllerEventDataAdded;

            e.CompositeSessionController.EventDefinitionsChanged += this.HandleCompositeSessionControllerEventDefinitionsChanged;

            e.CompositeSessionController.EventsSynchronized += this.HandleCompositeSessionControllerEventsSynchronized;
        }

        private void HandleSessionServiceCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs e)
        {
            //we need to unsubscribe from events
            e.CompositeSessionController.EventDataAdded -= this.HandleCompositeSessionControllerEventDataAdded;

            e.CompositeSessionController.EventDefinitionsChanged -= this.HandleCompositeSessionControllerEventDefinitionsChanged;

            e.CompositeSessionController.EventsSynchronized -= this.HandleCompositeSessionControllerEventsSynchronized;
        }

        /// <summary>
        /// The removed session's cache goes first. If its container still exists and has a primary
        /// session, that session's events are fetched again so the cache holds data for the session
        /// that is still shown.
        /// </summary>
        private async void HandleSessionServiceCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            //Always clear the cache
            this.eventCache.ClearCache(e.CompositeSessionKey);

            //decide whether there is a primary session we should resynchronise
            var compositeSessionContainer = this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(container => container.InstanceIdentifier == e.CompositeSessionContainerInstanceIdentifier);

            if (compositeSessionContainer == null)
            {
                return;
            }

            if (compositeSessionContainer.IsPrimaryCompositeSessionAvailable())
            {
                await this.RequestAllEventsForCompositeSession(compositeSessionContainer.PrimaryCompositeSession);
            }
        }

        public IReadOnlyList<SessionEventItem> GetSortedEventDataForCompositeSession(
            CompositeSessionKey compositeSessionKey)
        {
            // Serialises callers of this provider's read methods; the cache also guards its own
            // state with a reader/writer lock.
            lock (this.getSortedDataLock)
            {
                // Starts with an empty array that the cache grows to the match count plus 1000
                // when it needs room. The resize below trims it to the count, e.g. 3 matches give
                // a 1003-slot array cut back to 3.
                var eventData = new SessionEventItem[0];

                var amount = this.eventCache.GetSortedEventDataForCompositeSession(
                    compositeSessionKey,
                    0,
                    long.MaxValue,
                    ref eventData);

                System.Array.Resize(ref eventData, amount);
                return eventData.ToList();
            }
        }

        /// <summary>
        /// Gets event data for a specified composite session for the specified time range.
        /// </summary>
        /// <param name="compositeSessionKey">The composite session to get data for.</param>
        /// <param name="startTime">The start of the time range to get data for, inclusive.</param>
        /// <param name="endTime">The end of the time range to get data for, inclusive.</param>
        /// <returns>A list of event data items sorted by time.</returns>
        public IReadOnlyList<SessionEventItem> GetSortedEventDataForCompositeSession(
            CompositeSessionKey compositeSessionKey,
            long startTime,
            long endTime)
        {
            // Both bounds are inclusive. If the start is past the last timestamp the list is
            // empty, and an end between two timestamps stops at the lower one.
            lock (this.getSortedDataLock)
            {
                var eventData = new SessionEventItem[0];

                var amount = this.eventCache.GetSortedEventDataForCompositeSession(
                    compositeSessionKey,
                    startTime,
                    endTime,
                    ref eventData);

                System.Array.Resize(ref eventData, amount);
                return eventData.ToList();
            }
        }
    } // class
}
