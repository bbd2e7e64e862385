/*
 * Creates composite session controllers. Eleven shared services are captured once by the
 * constructor and reused for every controller. Create adds the per-call values: the adapter, the
 * identifier of the owning container, the colour provider, and an optional saved model and session
 * summary. The result is typed as the internal controller interface, so callers inside the
 * platform get access beyond the public contract.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Platform.Controllers;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.ObjectPool;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Excluded from coverage because it only stores dependencies and forwards them to the
    /// controller constructor.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class CompositeSessionControllerFactory : ICompositeSessionControllerFactory
    {
        private readonly IAtlasMetrics atlasMetrics;
        private readonly Api.Data.IDataRangeFactory dataRangeFactory;
        private readonly Api.Data.IInvalidateThrottleFactory invalidateThrottleFactory;
        private readonly IItemCacheFactory itemCacheFactory;
        private readonly ILogger logger;
        private readonly IParameterGroupCacheFactory parameterGroupCacheFactory;
        private readonly ISessionControllerFactory sessionControllerFactory;
        private readonly ISessionLoadResultFactory sessionLoadResultFactory;
        private readonly ISessionStateMonitorFactory sessionStateMonitorFactory;
        private readonly ISignalBus signalBus;
        private readonly ITimebaseInteractionAssistant timebaseInteractionAssistant;

        /// <summary>
        /// Stores each injected service unchanged. None of them is used by this factory itself;
        /// they exist only to be handed to each CompositeSessionController.
        /// </summary>
        public CompositeSessionControllerFactory
        (
            IAtlasMetrics atlasMetrics,
            ILogger logger,
            ISignalBus signalBus,
            ISessionControllerFactory sessionControllerFactory,
            ISessionLoadResultFactory sessionLoadResultFactory,
            IParameterGroupCacheFactory parameterGroupCacheFactory,
            Api.Data.IInvalidateThrottleFactory invalidateThrottleFactory,
            IItemCacheFactory itemCacheFactory,
            ISessionStateMonitorFactory sessionStateMonitorFactory,
            Api.Data.IDataRangeFactory dataRangeFactory,
            ITimebaseInteractionAssistant timebaseInteractionAssistant
        )
        {
            this.atlasMetrics = atlasMetrics;
            this.logger = logger;
            this.signalBus = signalBus;
            this.sessionControllerFactory = sessionControllerFactory;
            this.sessionLoadResultFactory = sessionLoadResultFactory;
            this.parameterGroupCacheFactory = parameterGroupCacheFactory;
            this.invalidateThrottleFactory = invalidateThrottleFactory;
            this.itemCacheFactory = itemCacheFactory;
            this.sessionStateMonitorFactory = sessionStateMonitorFactory;
            this.dataRangeFactory = dataRangeFactory;
            this.timebaseInteractionAssistant = timebaseInteractionAssistant;
        }

        /// <summary>
        /// The colour provider is supplied per call rather than injected, so each container can
        /// give its sessions their own colours. The model and summary are optional and reach the
        /// controller as null when omitted.
        /// </summary>
        public ICompositeSessionControllerInternal Create(
            ICompositeSessionAdapter compositeSessionAdapter,
            CompositeSessionContainerIdentifier containerInstanceIdentifier,
            ICompositeSessionColorProvider compositeSessionColorProvider,
            CompositeSessionModel compositeSessionModel = null,
            ISessionSummary sessionSummary = null
        )
        {
            // Arguments interleave shared services with per-call values in the exact order of the
            // controller constructor. For example, containerInstanceIdentifier sits between the
            // load-result factory and the parameter group cache factory. Any new parameter must be
            // placed to match that signature.
            return new CompositeSessionController(
                compositeSessionAdapter,
                atlasMetrics,
                logger,
                signalBus,
                sessionControllerFactory,
                sessionLoadResultFactory,
                containerInstanceIdentifier,
                parameterGroupCacheFactory,
                compositeSessionColorProvider,
                invalidateThrottleFactory,
                itemCacheFactory,
                sessionStateMonitorFactory,
                dataRangeFactory,
                timebaseInteractionAssistant,
                compositeSessionModel,
                sessionSummary
            );
        }
    }
}
