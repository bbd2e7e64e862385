/*
 * Moves a display to the next x-axis mapping in the controller's ordered list. It applies that
 * mapping straight to the display's registered consumer, or sends a SetXAxisMapping signal scoped
 * to a page or to the whole workbook. Displays first register a consumer under their scope
 * identity string. Each cycle call looks that consumer up and asks the controller for the adapter
 * after the consumer's current one. It returns quietly when either step yields nothing, so
 * registration must come before cycling.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Signals;
using System;
using System.Collections.Concurrent;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    internal sealed class XAxisMappingSelector : IXAxisMappingSelector
    {
        #region Private Fields
        private readonly IActiveDisplayManager activeDisplayManager;
        /// <summary>
        /// Keyed by IScopeIdentity.Identity, so two scope objects with the same identity string
        /// share one entry; concurrent so registration and lookups need no extra lock.
        /// </summary>
        private readonly ConcurrentDictionary<string, IXAxisMappingConsumer> consumersByIdentity;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IXAxisMappingsController xAxisMappingsController;
        #endregion

        #region Constructors
        public XAxisMappingSelector(
            ILogger logger,
            ISignalBus signalBus,
            IActiveDisplayManager activeDisplayManager,
            IXAxisMappingsController xAxisMappingsController)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.activeDisplayManager = activeDisplayManager;
            this.xAxisMappingsController = xAxisMappingsController;
            this.consumersByIdentity = new ConcurrentDictionary<string, IXAxisMappingConsumer>();
        }
        #endregion

        #region IXAxisMappingSelector Implementation
        public void CycleXAxisMappingForActiveDisplay()
        {
            var activeDisplayScopeIdentity = this.activeDisplayManager.GetActiveDisplayScopeIdentity();
            // With no active display there is nothing to cycle, so the call is a no-op rather than
            // an error.
            if(activeDisplayScopeIdentity == null)
            {
                return;
            }
            CycleXAxisMappingForDisplay(activeDisplayScopeIdentity);
        }

        public void CycleXAxisMappingForDisplay(IScopeIdentity scopeIdentity)
        {
            if(!GetNextMapping(scopeIdentity, out var consumer, out var newMapping))
            {
                return;
            }

            consumer.SetXAxisMapping(newMapping);
        }

        public void CycleXAxisMappingForPage(IScopeIdentity scopeIdentity, string pageIdentity)
        {
            if (!GetNextMapping(scopeIdentity, out var consumer, out var newMapping))
            {
                return;
            }
            // The consumer itself is not changed here; the next mapping is broadcast with the page
            // identity so whoever handles SetXAxisMapping applies it to that page.
            this.signalBus.Send(new SetXAxisMapping(new Api.Data.XAxisMapping.SetXAxisMappingArgs(newMapping, pageIdentity)));
        }

        public void CycleXAxisMappingForWorkbook(IScopeIdentity scopeIdentity)
        {
            if (!GetNextMapping(scopeIdentity, out var consumer, out var newMapping))
            {
                return;
            }

            // Same as the page variant but without a page identity, so the signal covers the
            // workbook.
            this.signalBus.Send(new SetXAxisMapping(new Api.Data.XAxisMapping.SetXAxisMappingArgs(newMapping)));
        }

        public void RegisterDisplay(IScopeIdentity scopeIdentity, IXAxisMappingConsumer consumer)
        {
            // TryAdd keeps the first consumer if the same identity registers twice; the second
            // registration is silently ignored.
            this.consumersByIdentity.TryAdd(scopeIdentity.Identity, consumer);
        }

        public void UnregisterDisplay(IScopeIdentity scopeIdentity)
        {
            // Unregistering an identity that was never registered, or was already removed, throws
            // instead of being ignored.
            if(!this.consumersByIdentity.TryRemove(scopeIdentity.Identity, out var consumer))
            {
                throw new InvalidOperationException("Failed to unregister display from x-axis mapping selector as it has not previously been registered.");
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true only when a consumer is registered for the identity and the controller
        /// finds a next mapping; e.g. with list [Time, A, B] and the consumer on B, newMapping is
        /// Time.
        /// </summary>
        private bool GetNextMapping(IScopeIdentity scopeIdentity, out IXAxisMappingConsumer consumer, out IXAxisMappingAdapter newMapping)
        {
            if (!this.consumersByIdentity.TryGetValue(scopeIdentity.Identity, out consumer))
            {
                this.logger.Debug("Cannot cycle x-axis mapping on active display as it was not registered with the XAxisMappingSelector.");
                newMapping = null;
                return false;
            }
            // The controller returns null when the consumer's current adapter is null or is not,
            // by reference, in its list.
            newMapping = this.xAxisMappingsController.GetNextXAxisMapping(consumer.XAxisMappingAdapter);
            return newMapping is not null;
        }
        #endregion
    }
}
