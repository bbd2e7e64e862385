/*
 * Bundles the platform services a display view model needs, each supplied through the constructor
 * and exposed as a get-only property. DisplayEnvelopeViewModel passes most of them to its base
 * class and keeps the instance as ServiceComponentContext. Plugin view models see that instance
 * through IDisplayPluginServiceContext. DisplayParameterService is not injected: it is built here
 * from the parameter set provider and the parameter instance registry, and it is what Dispose
 * releases.
 */
using System;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Client.Presentation.Services;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    //
    // Summary:
    //     Provides the Atlas services to a Display ViewModel
    internal sealed class DisplayPluginComponentContext : IDisplayPluginComponentContext, IDisplayPluginServiceContext, IDisposable
    {
        /// <summary>
        /// Its ActivePageChanged event is what DisplayEnvelopeViewModel subscribes to for page
        /// activation.
        /// </summary>
        public IActiveDisplayManager ActiveDisplayManager { get; }

        public IAtlasEnvironmentInfoProvider AtlasEnvironmentInfoProvider { get; }

        public IClientParameterFactory ClientParameterFactory { get; }

        public IClientSessionFactory ClientSessionFactory { get; }

        public IContextMenuManager ContextMenuManager { get; }

        public IDialogProvider DialogProvider { get; }

        public IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        /// <summary>
        /// Not a constructor argument; assigned once, at the end of the constructor.
        /// </summary>
        public IDisplayParameterService DisplayParameterService {
            get;
        }
        
        public IDisplayPropertiesController DisplayPropertiesController { get; }

        public ILogger Logger { get; }

        public IAtlasMetrics Metrics { get; }

        public IParameterInstanceRegistry ParameterInstanceRegistry { get; }

        public IParameterPropertiesController ParameterPropertiesController { get; }

        /// <summary>
        /// The same provider is handed both to DisplayParameterService and to its
        /// SessionParameterManager, so both share it.
        /// </summary>
        public IParameterSetProvider ParameterSetProvider { get; }

        public IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }

        public ISessionInstanceRegistry SessionInstanceRegistry { get; }

        public ISessionService SessionService { get; }

        public IShutdownProcessRegistry ShutdownProcessRegistry { get; }

        public ISignalBus SignalBus { get; }

        public IWindowLoader WindowLoader { get; }

        /// <summary>
        /// The envelope reads its CurrentWorkbook when initialising the parameter set provider.
        /// </summary>
        public IWorkbookService WorkbookService { get; }

        /// <summary>
        /// Each argument is stored as given, without checks.
        /// </summary>
        public DisplayPluginComponentContext(ILogger logger, ISignalBus signalBus, IAtlasMetrics metrics, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider, IContextMenuManager contextMenuManager, IShutdownProcessRegistry shutdownProcessRegistry, IActiveDisplayManager activeDisplayManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISessionService sessionService, IWorkbookService workbookService, IDisplayPropertiesController displayPropertiesController, IParameterSetProvider parameterSetProvider, IParameterSetProviderCacheService parameterSetProviderCacheService, IParameterPropertiesController parameterPropertiesController, IWindowLoader windowLoader, IClientSessionFactory clientSessionFactory, IClientParameterFactory clientParameterFactory, ISessionInstanceRegistry sessionInstanceRegistry, IParameterInstanceRegistry parameterInstanceRegistry)
        {
            SessionInstanceRegistry = sessionInstanceRegistry;
            ClientSessionFactory = clientSessionFactory;
            Logger = logger;
            ActiveDisplayManager = activeDisplayManager;
            SessionService = sessionService;
            SignalBus = signalBus;
            Metrics = metrics;
            AtlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            DialogProvider = dialogProvider;
            ContextMenuManager = contextMenuManager;
            ShutdownProcessRegistry = shutdownProcessRegistry;
            WorkbookService = workbookService;
            DisplayPropertiesController = displayPropertiesController;
            ParameterSetProvider = parameterSetProvider;
            ParameterSetProviderCacheService = parameterSetProviderCacheService;
            ParameterPropertiesController = parameterPropertiesController;
            DispatcherSchedulerProvider = dispatcherSchedulerProvider;
            WindowLoader = windowLoader;
            ClientParameterFactory = clientParameterFactory;
            SessionInstanceRegistry = sessionInstanceRegistry;
            ParameterInstanceRegistry = parameterInstanceRegistry;
            
            // Built last, after ParameterSetProvider has been assigned, because it reads that
            // property; constructing it earlier would pass null.
            DisplayParameterService = new DisplayParameterService(ParameterSetProvider, parameterInstanceRegistry, new SessionParameterManager(ParameterSetProvider));
        }
        public void Dispose()
        {
            // Disposes the service this class created; the injected services are not disposed
            // here.
            DisplayParameterService.Dispose();
        }
    }
}
