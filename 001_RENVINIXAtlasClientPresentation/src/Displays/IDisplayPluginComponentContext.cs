/*
 * Bundles, as get-only properties, the services a display plugin component works with: active
 * display, menu, dialog and window handling, dispatcher schedulers, logging and metrics, parameter
 * and session factories and registries, parameter sets, signals, workbooks and shutdown
 * registration. Through IDisplayPluginServiceContext it also exposes the display parameter service
 * and is IDisposable, so one object both provides these services and carries their Dispose.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Client.Presentation.Services;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    /// <summary>
    /// Declared without an access modifier, so it is internal; code outside this assembly sees only
    /// the public base IDisplayPluginServiceContext.
    /// </summary>
    interface IDisplayPluginComponentContext : IDisplayPluginServiceContext
    {
        IActiveDisplayManager ActiveDisplayManager { get; }
        IAtlasEnvironmentInfoProvider AtlasEnvironmentInfoProvider { get; }
        IClientParameterFactory ClientParameterFactory { get; }
        IClientSessionFactory ClientSessionFactory { get; }
        IContextMenuManager ContextMenuManager { get; }
        IDialogProvider DialogProvider { get; }
        IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }
        IDisplayPropertiesController DisplayPropertiesController { get; }
        ILogger Logger { get; }
        IAtlasMetrics Metrics { get; }
        IParameterInstanceRegistry ParameterInstanceRegistry { get; }
        IParameterPropertiesController ParameterPropertiesController { get; }
        IParameterSetProvider ParameterSetProvider { get; }
        IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }
        ISessionInstanceRegistry SessionInstanceRegistry { get; }
        ISessionService SessionService { get; }
        IShutdownProcessRegistry ShutdownProcessRegistry { get; }
        ISignalBus SignalBus { get; }
        IWindowLoader WindowLoader { get; }
        IWorkbookService WorkbookService { get; }
    }
}
