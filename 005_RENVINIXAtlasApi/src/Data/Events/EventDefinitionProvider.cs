/*
 * Gathers event definitions from the primary session of every composite session container. It
 * keeps them both in one dictionary keyed by definition id and in one dictionary per group name.
 * Container added and removed signals from the signal bus decide which containers are tracked, and
 * each tracked container's EventDefinitionsChanged merges that container's definitions again and
 * then raises this provider's own EventDefinitionsChanged. Merging only adds: an id already
 * present keeps its first definition. Removing a container only detaches its handler, so
 * definitions it supplied stay in both dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Api.Data.Events
{
    public class EventDefinitionProvider :
        DisposableBase,
        IEventDefinitionProvider,
        IDefinitionProvider
    {
        /// <summary>
        /// Tracks containers by instance identifier so each one has a single handler attached and
        /// can be found again to detach it.
        /// </summary>
        private readonly IDictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController> allCompositeSessionContainerControllers;

        /// <summary>
        /// Definitions from all containers keyed by EventDefinitionId; GetAllEventDefinitions
        /// returns this live dictionary and not a copy.
        /// </summary>
        private readonly EventDefintions eventDefinitions = new EventDefintions();

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Definitions split by GroupName and then keyed by id, used to list the identifiers of one
        /// group.
        /// </summary>
        private readonly ConcurrentDictionary<string, EventDefintions> groupedEventDefinitions =
            new ConcurrentDictionary<string, EventDefintions>();

        private readonly ISessionService sessionService;

        private readonly ISignalBus signalBus;

        public EventDefinitionProvider(ISignalBus signalBus, ISessionService sessionService)
        {
            this.signalBus = signalBus;
            this.sessionService = sessionService;
            this.allCompositeSessionContainerControllers =
                new Dictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController>();
            // Subscribing to the bus before walking the containers that are already loaded means a
            // container added during construction is not missed.
            // UpdateCompositeSessionContainerControllers ignores a container that is already
            // tracked.
            this.SubscribeToEvents();
            this.SyncEventDefintionsWithSessionsLoaded();
        }

        public event EventHandler EventDefinitionsChanged;

        public IReadOnlyList<string> GetAllIdsForApplicationGroup(string applicationGroup)
        {
            if (this.groupedEventDefinitions.TryGetValue(applicationGroup, out EventDefintions eventDefinitionCollection))
            {
                // Identifiers come from each definition's description, so a definition whose
                // description matches neither delimiter contributes an empty string.
                return (from x in eventDefinitionCollection.Values
                        select EventDefinitionExtension.ConvertDefinitionToId(x)).ToList();
            }

            // An unknown group gives null, not an empty list.
            return null;
        }

        public IReadOnlyDictionary<int, IEventDefinition> GetAllEventDefinitions()
        {
            return this.eventDefinitions;
        }

        protected override void OnDisposeManagedResources()
        {
            this.UnsubscribeFromEvents();
        }

        private void HandleCompositeSessionContainerEventDefinitionsChanged(object sender, CompositeSessionContainerControllerEventArgs e)
        {
            // The merge finishes before the event is raised, so listeners see the updated
            // dictionaries.
            this.SyncEventDefinitionsForSession(e.CompositeSessionContainer);

            this.EventDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Handlers

        private void HandleSessionServiceCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            this.UpdateCompositeSessionContainerControllers(payload.Data.CompositeSessionContainer);
        }

        private void HandleSessionServiceCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            // Detaching before removal is needed; otherwise the container would keep calling this
            // provider after it stops being tracked.
            if (this.allCompositeSessionContainerControllers.ContainsKey(payload.Data.InstanceIdentifier))
            {
                this.allCompositeSessionContainerControllers[payload.Data.InstanceIdentifier].EventDefinitionsChanged -=
                    this.HandleCompositeSessionContainerEventDefinitionsChanged;
                this.allCompositeSessionContainerControllers.Remove(payload.Data.InstanceIdentifier);
            }
        }

        #endregion

        #region Private Methods

        private void SubscribeToEvents()
        {
            this.disposables.AddSubscription<CompositeSessionContainerAdded>(this.signalBus, this.HandleSessionServiceCompositeSessionContainerAdded)
                .AddSubscription<CompositeSessionContainerRemoved>(this.signalBus, this.HandleSessionServiceCompositeSessionContainerRemoved);
        }

        private void SyncEventDefinitionsForSession(ICompositeSessionContainerController compositeSessionContainer)
        {
            var eventDefinitionCollection =
                compositeSessionContainer?.PrimaryCompositeSession?.EventDefinitions;

            if (eventDefinitionCollection == null)
            {
                return;
            }

            // TryAdd returns the collection itself, so both factories can hand it straight to
            // AddOrUpdate. A new group gets a fresh collection holding this definition, and an
            // existing group gets the definition added unless its id is already there.
            foreach (IEventDefinition eventDefinition in eventDefinitionCollection)
            {
                // master events dictionary update
                this.eventDefinitions.TryAdd(eventDefinition);

                // group events dictionary update
                this.groupedEventDefinitions.AddOrUpdate(
                    eventDefinition.GroupName,
                    _ => new EventDefintions().TryAdd(
                                  eventDefinition),
                    (
                              _,
                              y
                    ) =>
                        y.TryAdd(
                            eventDefinition));
            }
        }

        private void SyncEventDefintionsWithSessionsLoaded()
        {
            foreach (var compositeSessionContainerController in this.sessionService.CompositeSessionContainerControllers)
            {
                this.SyncEventDefinitionsForSession(compositeSessionContainerController);
                this.UpdateCompositeSessionContainerControllers(compositeSessionContainerController);
            }
        }

        private void UnsubscribeFromEvents()
        {
            // Disposing the bus subscriptions stops new containers from being tracked, and then
            // each tracked container has its handler detached.
            this.disposables.Dispose();
            foreach (KeyValuePair<CompositeSessionContainerIdentifier, ICompositeSessionContainerController> valuePair in this.allCompositeSessionContainerControllers)
            {
                valuePair.Value.EventDefinitionsChanged -= this.HandleCompositeSessionContainerEventDefinitionsChanged;
            }
        }

        private void UpdateCompositeSessionContainerControllers(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Without this check a container reported both at construction and by an added signal
            // would have the handler attached twice, and each change would be merged and announced
            // twice.
            if (!this.allCompositeSessionContainerControllers.ContainsKey(compositeSessionContainerController.InstanceIdentifier))
            {
                this.allCompositeSessionContainerControllers.Add(compositeSessionContainerController.InstanceIdentifier, compositeSessionContainerController);
                compositeSessionContainerController.EventDefinitionsChanged += this.HandleCompositeSessionContainerEventDefinitionsChanged;
            }
        }

        #endregion Private methods

        /// <summary>
        /// Just a friendly type alias, much more descriptive.
        /// </summary>
        private class EventDefintions : ConcurrentDictionary<int, IEventDefinition>
        {
            public EventDefintions TryAdd(IEventDefinition eventDefinition)
            {
                // The dictionary's own TryAdd ignores an id that is already present, so the first
                // definition seen for an id is kept.
                this.TryAdd(eventDefinition.EventDefinitionId, eventDefinition);
                return this;
            }
        }
    }
}
