/*
 * Builds composite session container controllers from one shared set of services. The constructor
 * receives each collaborator once and keeps it in a field, and Create passes those same instances
 * to every controller it makes, so all containers built by one factory share them. The session and
 * event filter services are held and passed on as Lazy wrappers, so creating a controller does not
 * force them to be resolved. Only the adapter and the optional saved model differ between calls.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Controllers;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Panning;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using System;
using System.Diagnostics.CodeAnalysis;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Excluded from coverage measurement because the class only stores dependencies and forwards
    /// them.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class CompositeSessionContainerControllerFactory : ICompositeSessionContainerControllerFactory
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAtlasMetrics atlasMetrics;
        private readonly ICompositeSessionControllerFactory compositeSessionControllerFactory;
        private readonly IConfigurationService configurationService;
        private readonly ICompositeSessionContainerColorProvider containerColorProvider;
        private readonly ILogger logger;
        private readonly IPannerFactory pannerFactory;
        private readonly IParameterGroupCacheFactory parameterGroupCacheFactory;
        private readonly IPdaServiceInternal pdaService;
        /// <summary>
        /// Kept as Lazy and handed over unchanged, so the session service is resolved only when a
        /// controller first reads Value.
        /// </summary>
        private readonly Lazy<ISessionService> sessionService;
        /// <summary>
        /// Deferred in the same way as the session service: the wrapper itself, not its value, is
        /// passed to each controller.
        /// </summary>
        private readonly Lazy<IEventFilterService> eventService;
        private readonly ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        private readonly ISignalBus signalBus;
        private readonly ITimebaseInteractionAssistant timebaseInteractionAssistant;
        private readonly IWorkbookService workbookService;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Stores each argument as given. The parameter order here is independent of the controller
        /// constructor's order, which Create must follow instead.
        /// </summary>
        public CompositeSessionContainerControllerFactory
        (
            ILogger logger,
            IAtlasMetrics atlasMetrics,
            IPdaServiceInternal pdaService,
            ICompositeSessionControllerFactory compositeSessionControllerFactory,
            IParameterGroupCacheFactory parameterGroupCacheFactory,
            ITimebaseInteractionAssistant timebaseInteractionAssistant,
            IPannerFactory pannerFactory,
            ICompositeSessionContainerColorProvider containerColorProvider,
            IConfigurationService configurationService,
            IWorkbookService workbookService,
            IActiveDisplayManager activeDisplayManager,
            IXAxisMappingsController xAxisMappingsController,
            Lazy<ISessionService> sessionService,
            ISessionUnloadRequestFactory sessionUnloadRequestFactory,
            ISignalBus signalBus,
            Lazy<IEventFilterService> eventService
        )
        {
            this.logger = logger;
            this.pdaService = pdaService;
            this.compositeSessionControllerFactory = compositeSessionControllerFactory;
            this.parameterGroupCacheFactory = parameterGroupCacheFactory;
            this.timebaseInteractionAssistant = timebaseInteractionAssistant;
            this.pannerFactory = pannerFactory;
            this.atlasMetrics = atlasMetrics;
            this.containerColorProvider = containerColorProvider;
            this.configurationService = configurationService;
            this.workbookService = workbookService;
            this.activeDisplayManager = activeDisplayManager;
            this.xAxisMappingsController = xAxisMappingsController;
            this.sessionService = sessionService;
            this.eventService = eventService;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
            this.signalBus = signalBus;
        }

        /// <summary>
        /// The adapter must not be null, because its InstanceIdentifier is read for the trace
        /// message before the controller exists. A null model is passed through unchanged to the
        /// controller.
        /// </summary>
        public ICompositeSessionContainerController Create(ICompositeSessionContainerAdapter compositeSessionContainerAdapter, CompositeSessionContainerModel compositeSessionContainerModel = null)
        {
            logger.Trace("Creating new Composite Session Container Controller: {0}", compositeSessionContainerAdapter.InstanceIdentifier);
            // The argument order must match the controller constructor: adapter first, shared
            // services next, and the optional model last. When adding a dependency, add it in the
            // same position here, as a field, and as a constructor parameter.
            return new CompositeSessionContainerController(
                compositeSessionContainerAdapter,
                logger,
                atlasMetrics,
                pdaService,
                compositeSessionControllerFactory,
                parameterGroupCacheFactory,
                timebaseInteractionAssistant,
                pannerFactory,
                containerColorProvider,
                configurationService,
                workbookService,
                activeDisplayManager,
                xAxisMappingsController,
                sessionService,
                sessionUnloadRequestFactory,
                signalBus,
                eventService,
                compositeSessionContainerModel
            );
        }
    }
}
