/*
 * Collects error definitions from composite session containers, grouped by group name and
 * deduplicated by filter key, and reports changes through ErrorDefinitionsChanged. At construction
 * it subscribes to container added and removed signals on the bus, then merges definitions from
 * the containers already loaded. Each container controller is registered once by
 * InstanceIdentifier, and its own ErrorDefinitionsChanged event triggers a re-merge of its primary
 * session's definitions. The definitions dictionary is reached through SyncAction, which holds
 * lockObject. Disposing ends the bus subscriptions and detaches from every registered controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api.Core.Presentation;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Signals;

namespace RENVINIX.Atlas.Api.Data.Errors
{
    public class ErrorDefinitionProvider : DisposableBase, IErrorDefinitionProvider, IDefinitionProvider
    {
        /// <summary>
        /// Holds the bus subscriptions so disposal can end them in one call.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Group name to the definitions of that group; lists only grow, nothing is ever removed.
        /// </summary>
        private readonly IDictionary<string, IList<IErrorDefinition>> allErrorDefinitions;
        /// <summary>
        /// Controllers already hooked, keyed by InstanceIdentifier, so each is subscribed once and
        /// can be unhooked on removal.
        /// </summary>
        private readonly IDictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController> allCompositeSessionContainerControllers;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;

        private readonly object lockObject = new object();

        public ErrorDefinitionProvider(ISignalBus signalBus, 
            ISessionService sessionService)
        {
            this.signalBus = signalBus;
            this.sessionService = sessionService;

            this.allCompositeSessionContainerControllers =
                new Dictionary<CompositeSessionContainerIdentifier, ICompositeSessionContainerController>();
            this.allErrorDefinitions = new Dictionary<string, IList<IErrorDefinition>>();

            // Subscribing before the initial sync means containers added from here on reach the
            // signal handler; one seen both ways is registered once thanks to the key check.
            SubscribeToEvents();
            SyncErrorDefintionsWithSessionsLoaded();
        }

        public event EventHandler ErrorDefinitionsChanged;

        /// <summary>
        /// Returns the Description of each definition in the group, or null when the group is
        /// unknown.
        /// </summary>
        public IReadOnlyList<string> GetAllIdsForApplicationGroup(string applicationGroup)
        {
            IList<IErrorDefinition> errorDefinitions = null;
            SyncAction(() => this.allErrorDefinitions.TryGetValue(applicationGroup, out errorDefinitions));

            if (errorDefinitions == null)
            {
                return null;
            }

            return errorDefinitions.Select(e => e.Description).ToList();
        }

        public IDictionary<string, IList<IErrorDefinition>> GetAllErrorDefinitions()
        {
            IDictionary<string, IList<IErrorDefinition>> returnValueDictionary = null;
            // Copies the outer dictionary, but the lists inside are the same instances the
            // provider keeps appending to, so callers see later additions to existing groups.
            SyncAction(() => returnValueDictionary = this.allErrorDefinitions.ToDictionary(x => x.Key, y => y.Value));
            return returnValueDictionary;
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
        }

        private void HandleCompositeSessionContainerErrorDefinitionsChanged(object sender, CompositeSessionContainerControllerEventArgs e)
        {
            // Merges first so listeners see the updated definitions; the event is raised even when
            // nothing new was added.
            SyncErrorDefinitionsForSession(e.CompositeSessionContainer);
            ErrorDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleSessionServiceCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            // Only registers the controller; its definitions are merged when it raises
            // ErrorDefinitionsChanged.
            this.UpdateCompositeSessionContainerControllers(payload.Data.CompositeSessionContainer);
        }

        private void HandleSessionServiceCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            // Unknown ids are ignored; the removed container's definitions stay in
            // allErrorDefinitions.
            if (this.allCompositeSessionContainerControllers.ContainsKey(payload.Data.InstanceIdentifier))
            {
                var controller = this.allCompositeSessionContainerControllers[payload.Data.InstanceIdentifier];
                controller.ErrorDefinitionsChanged -= HandleCompositeSessionContainerErrorDefinitionsChanged;
                this.allCompositeSessionContainerControllers.Remove(payload.Data.InstanceIdentifier);
            }
        }

        private void SubscribeToEvents()
        {
            disposables.AddSubscription(signalBus, new Action<CompositeSessionContainerAdded>(HandleSessionServiceCompositeSessionContainerAdded))
                .AddSubscription(signalBus, new Action<CompositeSessionContainerRemoved>(HandleSessionServiceCompositeSessionContainerRemoved));
        }

        private void SyncAction(Action action)
        {
            lock (lockObject)
            {
                action.Invoke();
            }
        }

        private void SyncErrorDefinitionsForSession(ICompositeSessionContainerController compositeSessionContainer)
        {
            // A container without a primary session, or whose session has no definitions, leaves
            // the collection unchanged.
            var incomingErrorDefinitions = compositeSessionContainer.PrimaryCompositeSession?.ErrorDefinitions;

            if (incomingErrorDefinitions == null)
            {
                return;
            }

            SyncAction(() =>
            {
                foreach (var newErrorDefinition in incomingErrorDefinitions)
                {
                    // Example: group Engine already holds key k1; incoming k1 and k2 add only k2,
                    // while a definition in a new group starts that group's list.
                    if (this.allErrorDefinitions.ContainsKey(newErrorDefinition.Group))
                    {
                        if (!this.allErrorDefinitions[newErrorDefinition.Group].Any(x =>
                                x.UniqueErrorDefinitionFilterKey == newErrorDefinition.UniqueErrorDefinitionFilterKey))
                        {
                            this.allErrorDefinitions[newErrorDefinition.Group].Add(newErrorDefinition);
                        }
                    }
                    else
                    {
                        this.allErrorDefinitions.Add(newErrorDefinition.Group,
                            new List<IErrorDefinition> { newErrorDefinition });
                    }
                }
            });
        }

        private void SyncErrorDefintionsWithSessionsLoaded()
        {
            // With no loaded containers the constructor raises no event.
            if (this.sessionService.CompositeSessionContainerControllers.Any() == false)
            {
                return;
            }

            foreach (var compositeSessionContainerController in this.sessionService.CompositeSessionContainerControllers)
            {
                SyncErrorDefinitionsForSession(compositeSessionContainerController);
                UpdateCompositeSessionContainerControllers(compositeSessionContainerController);
            }

            // Raised once after all loaded containers are merged and hooked, not once per
            // container.
            ErrorDefinitionsChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UnsubscribeFromEvents()
        {
            // Bus subscriptions end first, then the provider detaches from every controller still
            // registered.
            disposables.Dispose();
            foreach (var controller in this.allCompositeSessionContainerControllers)
            {
                controller.Value.ErrorDefinitionsChanged -= HandleCompositeSessionContainerErrorDefinitionsChanged;
            }
        }

        private void UpdateCompositeSessionContainerControllers(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // An already-registered controller returns early, so the handler is never attached
            // twice.
            if (this.allCompositeSessionContainerControllers.ContainsKey(compositeSessionContainerController.InstanceIdentifier))
            {
                return;
            }

            this.allCompositeSessionContainerControllers.Add(compositeSessionContainerController.InstanceIdentifier, compositeSessionContainerController);
            compositeSessionContainerController.ErrorDefinitionsChanged += HandleCompositeSessionContainerErrorDefinitionsChanged;
        }
    }
}
