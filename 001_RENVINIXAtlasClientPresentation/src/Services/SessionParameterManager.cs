/*
 * Adds parameter sets to the provider by identifier, deferring the work while the composite
 * session has no parameters. Every request is queued first. If the session already has parameters,
 * the queue is drained at once. Otherwise the manager subscribes to that session's
 * ParametersChanged, drains the queue on the first change from the same instance, and then
 * unsubscribes. activeSessionContainer holds that one subscription, and disposal removes it.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Client.Presentation.Services
{
    internal sealed class SessionParameterManager :
        DisposableBase,
        ISessionParameterManager
    {
        private readonly IParameterSetProvider parameterSetProvider;
        private ICompositeSessionContainerController activeSessionContainer;
        /// <summary>
        /// Pending (identifier, allowDuplicate) pairs. Requests handled at once also pass through
        /// here.
        /// </summary>
        private readonly ConcurrentQueue<Tuple<string, bool>> addingParametersQueue = new();

        public SessionParameterManager(IParameterSetProvider parameterSetProvider)
        {
            this.parameterSetProvider = parameterSetProvider;
        }

        protected override void OnDisposeManagedResources()
        {
            if (this.activeSessionContainer != null)
            {
                this.activeSessionContainer.ParametersChanged -= this.SessionService_CompositeSessionParametersChanged;
                this.activeSessionContainer = null;
            }
        }

        public DisplayParameterAddedResult AddParameterContainer(string identifier, bool allowDuplicate)
        {
            var compositeSessionContainerController = this.parameterSetProvider.CompositeSessionContainerController;
            if (compositeSessionContainerController == null)
            {
                // With no composite session nothing is queued, so the request is lost rather than
                // deferred.
                return DisplayParameterAddedResult.Failed;
            }

            this.addingParametersQueue.Enqueue(new Tuple<string, bool>(identifier, allowDuplicate));

            if (!this.parameterSetProvider.CompositeSessionContainerController.Parameters.Any())
            {
                // A second pending add for the same container reuses the existing handler instead
                // of subscribing twice.
                if (this.activeSessionContainer != compositeSessionContainerController)
                {
                    this.activeSessionContainer = compositeSessionContainerController;
                    this.activeSessionContainer.ParametersChanged += this.SessionService_CompositeSessionParametersChanged;
                }
                return DisplayParameterAddedResult.Pending;
            }

            // Draining also handles entries left over from earlier Pending adds.
            this.ProcessQueue();

            return DisplayParameterAddedResult.Added;
        }

        private void AddParameterSet(Tuple<string, bool> entry)
        {
            var identifier = entry.Item1;

            // Without allowDuplicate, an identifier that already has a set controller is skipped.
            // For example, adding "A" twice with false leaves one set, while true calls
            // AddParameterSet again.
            if (!entry.Item2 && this.parameterSetProvider.ParameterSetControllers.Any(p => p.Identifier == identifier))
            {
                return;
            }

            var compositeParameter = this.parameterSetProvider.CompositeSessionContainerController
                .Parameters.FirstOrDefault(p => ((IParameterIdentity)p).Identifier == identifier);

            // An identifier not found among the session's parameters is dropped and not requeued.
            if (compositeParameter != null)
            {
                this.parameterSetProvider.AddParameterSet(compositeParameter, null, false);
            }
        }

        private void ProcessQueue()
        {
            // TryDequeue is checked because the queue can empty between the Count test and the
            // dequeue.
            while (this.addingParametersQueue.Count > 0)
            {
                if (this.addingParametersQueue.TryDequeue(out var next))
                {
                    this.AddParameterSet(next);
                }
            }
        }

        private void SessionService_CompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // Only a change from the subscribed container instance counts; other containers leave
            // the subscription in place.
            if (e.CompositeSessionContainerController.InstanceIdentifier != this.activeSessionContainer?.InstanceIdentifier)
            {
                return;
            }

            this.ProcessQueue();

            // Unsubscribes after the first matching change, so a later Pending add has to
            // subscribe again.
            this.activeSessionContainer.ParametersChanged -= this.SessionService_CompositeSessionParametersChanged;
            this.activeSessionContainer = null;
        }
    }
}
