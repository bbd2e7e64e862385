/*
 * Registers the WPF presentation layer's classes with an Autofac container builder. Load runs six
 * registration steps in a fixed order, and the first two fan out into one helper per area:
 * configuration, dialogs, displays, input, menus, parameter browsing, timeline, toolbars, views,
 * workbooks and x-axis mapping. Most services are bound by explicit class-to-interface pairs.
 * Initialisers, key input commands, commands and command signal handlers are instead found by
 * scanning assembly types with reflection, so new classes of those kinds join the container
 * without edits here. Two registrations, one IStartable and one auto-activated, are created by
 * Autofac as soon as the container is built.
 */
using System.Linq;
using System.Windows.Input;
using Autofac;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Autofac;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Plugins;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.CommandSignalHandlers;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.FilterProviders;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Recorders;
using RENVINIX.Atlas.Api.Presentation.Timeline;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Diagnostics;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Input;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Navigation;
using RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser;
using RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.PrintOptions;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Recorders;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Services;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Timeline;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.FolderBrowser;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Workbooks.Import;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf
{
    /// <summary>
    /// Autofac module for this assembly.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage] /* Ignoring because this is only called from the application */
    public sealed class PresentationModule : Module
    {
        /// <summary>
        /// Autofac calls Load when the module is registered with a ContainerBuilder. Autofac treats
        /// the last registration of a service as its default, so when two steps map the same
        /// service, the later step decides what a plain resolve returns. Both registrations still
        /// appear when the service is resolved as a collection.
        /// </summary>
        protected override void Load(ContainerBuilder containerBuilder)
        {
            this.RegisterSingletons(containerBuilder);
            this.RegisterTransientTypes(containerBuilder);
            // The reflection scans run after the explicit mappings. They register types under
            // IInitialise, IViewRegistrationInitialiser or IKeyInputCommandInfo, services that
            // none of the explicit mappings in this module use.
            this.RegisterInitialisers(containerBuilder);
            this.RegisterKeyHandlingCommands(containerBuilder);
            // Signal handlers are scanned before commands, and both scans register each type as
            // itself. A class implementing both interfaces therefore gets two self-registrations,
            // and the one from RegisterCommands is the default.
            this.RegisterCommandSignalHandlers(containerBuilder);
            this.RegisterCommands(containerBuilder);
        }

        #region Singleton Types
        /// <summary>
        /// Registers the long-lived services: a block of direct pairings first, then one helper per
        /// area. The areas barely overlap, so their call order only matters where two steps map the
        /// same service.
        /// </summary>
        private void RegisterSingletons(ContainerBuilder containerBuilder)
        {
            // The two-argument RegisterType and RegisterSingleInstance calls are extensions from
            // the Atlas Api Autofac namespace, not Autofac's own API. Each pairs a concrete class
            // with the service it is resolved as, and the lifetime each applies is decided inside
            // that extension.
            containerBuilder.RegisterType<SqlRaceConfigurationViewModel, ISqlRaceConfigurationViewModel>();
            containerBuilder.RegisterType<SqlServerConfigurationView, ISqlServerConfigurationView>();
            containerBuilder.RegisterType<SqlServerConfigurationViewModel, ISqlServerConfigurationViewModel>();
            containerBuilder.RegisterType<DbEnginesConfigurationMapping, IDbEnginesConfigurationMapping>();

            containerBuilder.RegisterType<SqliteConfigurationView, ISqliteConfigurationView>();
            containerBuilder.RegisterType<SqliteConfigurationViewModel, ISqliteConfigurationViewModel>();

            // Any code that asks the container for IAtlasPlugin, or for all of them, receives this
            // assembly's Plugin class.
            containerBuilder.RegisterType<Plugin, IAtlasPlugin>();

            containerBuilder.RegisterSingleInstance<DataSourcePresenterService, IDataSourcePresenterService>();
            containerBuilder.RegisterSingleInstance<WindowLayoutSerializer, IWindowLayoutSerializer>();

            this.RegisterConfigurationSingletons(containerBuilder);
            this.RegisterDisplaySingletons(containerBuilder);
            this.RegisterDialogSingletons(containerBuilder);
            this.RegisterFilterProviders(containerBuilder);
            this.RegisterInputSingletons(containerBuilder);
            this.RegisterMenuSingletons(containerBuilder);
            this.RegisterParameterBrowserSingletons(containerBuilder);
            // IParameterPropertiesController is mapped here and again in
            // RegisterParameterPropertiesTransients. The transient step runs later in Load, so its
            // mapping wins.
            this.RegisterParameterPropertiesSingletons(containerBuilder);
            this.RegisterServiceSingletons(containerBuilder);
            this.RegisterSessionBrowserSingletons(containerBuilder);
            this.RegisterSystemSingletons(containerBuilder);
            this.RegisterTimelineSingletons(containerBuilder);
            this.RegisterToolbarSingletons(containerBuilder);
            this.RegisterViewSingletons(containerBuilder);
            this.RegisterWorkbookSingletons(containerBuilder);
            this.RegisterXAxisMappingSingletons(containerBuilder);
            this.RegisterPrintOptionsSingletons(containerBuilder);
        }

        private void RegisterPrintOptionsSingletons(ContainerBuilder containerBuilder)
        {
            // These use Autofac's own SingleInstance on a self-registration. Every request for the
            // view or view-model class returns the same object for the container's lifetime, and
            // neither is reachable through an interface.
            containerBuilder.RegisterType<SessionDetailsPrintOptionView>().SingleInstance();
            containerBuilder.RegisterType<SessionDetailsPrintOptionViewModel>().SingleInstance();
        }

        private void RegisterConfigurationSingletons(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterSingleInstance<ConfigurationWindow, IConfigurationWindow>();
            // IConfigurationViewModel is qualified so that the interface from this assembly's
            // Interfaces.Configuration namespace is the one registered.
            containerBuilder.RegisterSingleInstance<ConfigurationViewModel, Interfaces.Configuration.IConfigurationViewModel>();
            containerBuilder.RegisterSingleInstance<ConfigurationWindowController, IConfigurationWindowController>();
            containerBuilder.RegisterSingleInstance<AppearenceConfigurationService, Interfaces.IAppearenceConfigurationService>();
            containerBuilder.RegisterSingleInstance<Interfaces.Configuration.TextSessionFormatConfigurationService, Interfaces.Configuration.ITextSessionFormatConfigurationService>();
        }

        private void RegisterDialogSingletons(ContainerBuilder containerBuilder)
        {
            // The connection and folder-indexing dialogs each come as a dialog and view-model pair
            // bound to two separate interfaces. The container creates each side independently;
            // nothing here links a dialog to its view model.
            containerBuilder.RegisterSingleInstance<Dialogs.DatabaseConnectionDialog, Interfaces.Dialogs.IDatabaseConnectionDialog>();
            containerBuilder.RegisterSingleInstance<Dialogs.DatabaseConnectionDialogViewModel, Interfaces.Dialogs.IDatabaseConnectionDialogViewModel>();

            containerBuilder.RegisterSingleInstance<Dialogs.ServiceConnectionDialog, Interfaces.Dialogs.IServiceConnectionDialog>();
            containerBuilder.RegisterSingleInstance<Dialogs.ServiceConnectionDialogViewModel, Interfaces.Dialogs.IServiceConnectionDialogViewModel>();

            containerBuilder.RegisterSingleInstance<Dialogs.ServiceConnectionProperties, Interfaces.Dialogs.IServiceConnectionProperties>();
            containerBuilder.RegisterSingleInstance<Dialogs.ServiceConnectionPropertiesViewModel, Interfaces.Dialogs.IServiceConnectionPropertiesViewModel>();

            containerBuilder.RegisterSingleInstance<Dialogs.DatabaseConnectionProperties, Interfaces.Dialogs.IDatabaseConnectionProperties>();
            containerBuilder.RegisterSingleInstance<Dialogs.DatabaseConnectionPropertiesViewModel, Interfaces.Dialogs.IDatabaseConnectionPropertiesViewModel>();

            containerBuilder.RegisterSingleInstance<Dialogs.FolderIndexingDialog, Interfaces.Dialogs.IFolderIndexingDialog>();
            containerBuilder.RegisterSingleInstance<Dialogs.FolderIndexingDialogViewModel, Interfaces.Dialogs.IFolderIndexingDialogViewModel>();

            containerBuilder.RegisterSingleInstance<Dialogs.FolderIndexingProperties, Interfaces.Dialogs.IFolderIndexingProperties>();
            containerBuilder.RegisterSingleInstance<Dialogs.FolderIndexingPropertiesViewModel, Interfaces.Dialogs.IFolderIndexingPropertiesViewModel>();
        }

        private void RegisterDisplaySingletons(ContainerBuilder containerBuilder)
        {
            // Factory, registry, properties controller and active-display manager all go through
            // the same single-instance extension. Code sharing display state through these
            // interfaces therefore depends on that extension's lifetime.
            containerBuilder.RegisterSingleInstance<Displays.DisplayFactory, IDisplayFactory>();
            containerBuilder.RegisterSingleInstance<Displays.DisplayRegistry, IDisplayRegistry>();
            containerBuilder.RegisterSingleInstance<Displays.DisplayPropertiesController, IDisplayPropertiesController>();
            containerBuilder.RegisterSingleInstance<ActiveDisplayManager, IActiveDisplayManager>();
            // One PerformanceSettingsProvider registration is exposed under two services:
            // IPerformanceSettingsProvider for consumers and Autofac's IStartable. IStartable
            // makes the container create the object and call Start right after it is built.
            // Because SingleInstance covers the whole registration, the object Start ran on is the
            // same one later injected as the settings provider.
            containerBuilder.RegisterType<PerformanceSettingsProvider>().As<IPerformanceSettingsProvider, IStartable>().SingleInstance();
        }

        private void RegisterFilterProviders(ContainerBuilder containerBuilder)
        {
            // Event and error filter providers are bound to their Api interfaces. The
            // FilterProviders prefix selects this assembly's classes over any same-named types in
            // the imported namespaces.
            containerBuilder.RegisterSingleInstance<FilterProviders.EventFilterProvider, IEventFilterProvider>();
            containerBuilder.RegisterSingleInstance<FilterProviders.ErrorFilterProvider, IErrorFilterProvider>();
        }

        private void RegisterInputSingletons(ContainerBuilder containerBuilder)
        {
            // The key action service, key handling service factory and input command service are
            // registered here. The key input command infos that go with them are scanned
            // separately in RegisterKeyHandlingCommands.
            containerBuilder.RegisterSingleInstance<Input.KeyActionService, IKeyActionService>();
            containerBuilder.RegisterSingleInstance<Input.KeyHandlingServiceFactory, IKeyHandlingServiceFactory>();
            containerBuilder.RegisterSingleInstance<Input.InputCommandService, IInputCommandService>();
        }

        /// <summary>
        /// Registers initialisers in two disjoint sets by scanning an assembly. Adding a class that
        /// implements either interface is enough for it to be picked up, with no change to this
        /// method.
        /// </summary>
        private void RegisterInitialisers(ContainerBuilder containerBuilder)
        {
            // Takes every type in DisplayPluginInitialiser's assembly and keeps those implementing
            // IInitialise but not IViewRegistrationInitialiser, then registers them under
            // IInitialise. Resolving a collection of IInitialise then yields one new instance of
            // each. GetInterfaces also reports interfaces gained through base classes or other
            // interfaces, so indirect implementers are matched. The view-registration scan below
            // also drops abstract types, which the container could not construct.
            containerBuilder.RegisterTypes(typeof(DisplayPluginInitialiser).Assembly.GetTypes()
                .Where(t => t.GetInterfaces().Contains(typeof(IInitialise)) && !t.GetInterfaces().Contains(typeof(Api.Presentation.Initialisation.IViewRegistrationInitialiser))).ToArray())
                .As<IInitialise>();
            // The view-registration initialisers are run by PresentationInitialiser.
            containerBuilder.RegisterTypes(typeof(DisplayPluginInitialiser).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.GetInterfaces().Contains(typeof(Api.Presentation.Initialisation.IViewRegistrationInitialiser))).ToArray())
                .As<Api.Presentation.Initialisation.IViewRegistrationInitialiser>();
        }

        private void RegisterKeyHandlingCommands(ContainerBuilder containerBuilder)
        {
            // Scans this module's own assembly for implementers of IKeyInputCommandInfo and leaves
            // out InputCommandService.ValidInputCommandInfo and InputCommandInfo. Those two are
            // never part of the collection the container returns for that service. No lifetime is
            // set, so Autofac's default applies and each resolve builds new instances.
            containerBuilder.RegisterTypes(typeof(PresentationModule).Assembly.GetTypes()
                .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)) && t != typeof(InputCommandService.ValidInputCommandInfo) && t != typeof(InputCommandInfo)).ToArray())
                .As<IKeyInputCommandInfo>();
        }

        private void RegisterMenuSingletons(ContainerBuilder containerBuilder)
        {
            // Context menu manager, menu manager and menu registry are each bound to their own
            // interface. A class that needs both the registry and a manager receives them as
            // separate objects.
            containerBuilder.RegisterSingleInstance<Menu.ContextMenuManager, IContextMenuManager>();
            containerBuilder.RegisterSingleInstance<Menu.MenuManager, IMenuManager>();
            containerBuilder.RegisterSingleInstance<Menu.MenuRegistry, IMenuRegistry>();
        }

        private void RegisterParameterBrowserSingletons(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterSingleInstance<DefaultSelectedParameterPresenterView, IDefaultSelectedParameterPresenterView>();
            containerBuilder.RegisterSingleInstance<DefaultSelectedParameterPresenterViewModel, IDefaultSelectedParameterPresenterViewModel>();
            // The registry, factory and controller for selected-parameter presenters are
            // registered beside the default presenter view and view model above. The factory's
            // interface comes from this assembly's Interfaces.ParameterBrowser namespace.
            containerBuilder.RegisterSingleInstance<SelectedParameterPresenterRegistry, ISelectedParameterPresenterRegistry>();
            containerBuilder.RegisterSingleInstance<SelectedParameterPresenterFactory, Interfaces.ParameterBrowser.ISelectedParameterPresenterFactory>();
            containerBuilder.RegisterSingleInstance<SelectedParameterPresenterController, ISelectedParameterPresenterController>();
            containerBuilder.RegisterSingleInstance<ParameterBrowserController, IParameterBrowserController>();
        }

        private void RegisterParameterPropertiesSingletons(ContainerBuilder containerBuilder)
        {
            // This registration comes first; the one in RegisterParameterPropertiesTransients
            // overrides it as the default for IParameterPropertiesController.
            containerBuilder.RegisterSingleInstance<ParameterPropertiesController, IParameterPropertiesController>();
            // Open generic registration. The container closes the class for whatever type argument
            // is requested: asking for ISelectedParameterPropertiesContainerViewModel<Foo> builds
            // SelectedParameterPropertiesContainerViewModel<Foo>. Of the two lifetime calls, the
            // final SingleInstance is the one Autofac keeps. Each closed type therefore gets one
            // shared instance, while different type arguments get separate ones.
            containerBuilder.RegisterGeneric(typeof(SelectedParameterPropertiesContainerViewModel<>)).As(typeof(ISelectedParameterPropertiesContainerViewModel<>)).InstancePerDependency().SingleInstance();
        }

        private void RegisterServiceSingletons(ContainerBuilder containerBuilder)
        {
            // Page and navigation services bind to interfaces in this assembly's Interfaces
            // namespaces. IDisplayPropertyService is qualified with Api.Presentation.Displays so
            // that the Api interface is the one served.
            containerBuilder.RegisterSingleInstance<Page.PageService, Interfaces.Page.IPageService>();
            containerBuilder.RegisterSingleInstance<NavigationService, Interfaces.Navigation.INavigationService>();
            containerBuilder.RegisterSingleInstance<Displays.DisplayPropertyService, Api.Presentation.Displays.IDisplayPropertyService>();
            containerBuilder.RegisterSingleInstance<ParameterPropertyService, IParameterPropertyService>();
            containerBuilder.RegisterSingleInstance<ColorBarProvider, IColorBarProvider>();
        }

        private void RegisterSessionBrowserSingletons(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterSingleInstance<SessionBrowserController, ISessionBrowserController>();
        }

        private void RegisterSystemSingletons(ContainerBuilder containerBuilder)
        {
            // Window loading, dialog provision, dispatcher scheduling, the WPF dispatcher adapter
            // and display environment information are registered here. Code that asks for these
            // interfaces gets the WPF-specific classes named here.
            containerBuilder.RegisterSingleInstance<WindowLoader, IWindowLoader>();
            containerBuilder.RegisterSingleInstance<Dialogs.DialogProvider, IDialogProvider>();
            containerBuilder.RegisterSingleInstance<WpfSchedulerProvider, IDispatcherSchedulerProvider>();
            containerBuilder.RegisterSingleInstance<WpfDispatcherAdapter, IWpfDispatcherAdapter>();
            containerBuilder.RegisterSingleInstance<DisplayEnvironmentInfoProvider, IDisplayEnvironmentInfoProvider>();
        }

        /// <summary>
        /// TimelineManager uses Autofac's own SingleInstance and AutoActivate. The instance Autofac
        /// creates right after the container is built is the same one every later ITimelineManager
        /// request receives.
        /// </summary>
        private void RegisterTimelineSingletons(ContainerBuilder containerBuilder)
        {
            containerBuilder.RegisterSingleInstance<Timeline.TimelinePlugins, ITimelinePlugins>();
            // Built with the container: it creates the timeline view on SystemInitialised, which
            // start-up sends before anything (the main window included) asks for the manager.
            containerBuilder.RegisterType<Timeline.TimelineManager>().As<ITimelineManager>().SingleInstance().AutoActivate();
        }

        private void RegisterToolbarSingletons(ContainerBuilder containerBuilder)
        {
            // Toolbar item and container view-model factories bind to interfaces from this
            // assembly's Interfaces.Toolbar namespace. The registry and manager bind to the Api
            // interfaces.
            containerBuilder.RegisterSingleInstance<Toolbar.ToolbarItemViewModelFactory, Interfaces.Toolbar.IToolbarItemViewModelFactory>();
            containerBuilder.RegisterSingleInstance<Toolbar.ToolbarContainerViewModelFactory, Interfaces.Toolbar.IToolbarContainerViewModelFactory>();
            containerBuilder.RegisterSingleInstance<Toolbar.ToolbarRegistry, IToolbarRegistry>();
            containerBuilder.RegisterSingleInstance<Toolbar.ToolbarManager, IToolbarManager>();
        }

        private void RegisterViewSingletons(ContainerBuilder containerBuilder)
        {
            // View registry, factory, service and configuration view register are grouped with the
            // recorder editor service. All are bound to Api interfaces through the single-instance
            // extension.
            containerBuilder.RegisterSingleInstance<Views.ViewRegistry, IViewRegistry>();
            containerBuilder.RegisterSingleInstance<Views.ViewFactory, IViewFactory>();
            containerBuilder.RegisterSingleInstance<Views.ViewService, IViewService>();
            containerBuilder.RegisterSingleInstance<Views.ConfigurationViewRegister, IConfigurationViewRegister>();
            containerBuilder.RegisterSingleInstance<Recorders.RecorderEditorService, IRecorderEditorService>();
        }

        private void RegisterWorkbookSingletons(ContainerBuilder containerBuilder)
        {
            // IFactory<ISerializer<Workbook>> is served by the Api's generic Factory class.
            containerBuilder.RegisterSingleInstance<Api.Factory<ISerializer<Api.Model.Workbook>>, Api.IFactory<ISerializer<Api.Model.Workbook>>>();
            // These three classes are registered as themselves only, with Autofac's default
            // per-resolve lifetime. They can be resolved by concrete type, but not through any
            // interface.
            containerBuilder.RegisterType<DefaultWorkbookSerializer>();
            containerBuilder.RegisterType<WorkBooks.DefaultWorkBookElementFormatAdapter>();
            containerBuilder.RegisterType<XmlWorkbookSerializer>();
            // WorkbookBackupService uses the two-argument RegisterType extension, unlike the
            // single-instance workbook services around it.
            containerBuilder.RegisterType<WorkbookBackupService, Interfaces.Workbooks.IWorkbookBackupService>();
            containerBuilder.RegisterSingleInstance<Workbooks.WorkbookService, IWorkbookService>();
            // The import factory and the XML serializer and text writer adapters bind to
            // interfaces from the Platform.Interfaces namespaces, not the Presentation ones.
            containerBuilder.RegisterSingleInstance<WorkbookImportFactory, Platform.Interfaces.Import.IWorkbookImportFactory>();
            containerBuilder.RegisterSingleInstance<XmlSerializerAdapter, Platform.Interfaces.IXmlSerializerAdapter>();
            containerBuilder.RegisterSingleInstance<TextWriterAdapter, Platform.Interfaces.ITextWriterAdapter>();
        }

        private void RegisterXAxisMappingSingletons(ContainerBuilder containerBuilder)
        {
            // The x-axis mapping selector, controller, plugin selector, adapter view-model factory
            // and the generic x-axis presenter view and view model are registered here. The window
            // and view models that go with them are registered per resolve in
            // RegisterXAxisMappingTransients.
            containerBuilder.RegisterSingleInstance<XAxisMappingSelector, IXAxisMappingSelector>();
            containerBuilder.RegisterSingleInstance<XAxisMappingsController, IXAxisMappingsController>();
            containerBuilder.RegisterSingleInstance<XAxisMappingPluginSelector, Interfaces.AxisMapping.IXAxisMappingPluginSelector>();
            containerBuilder.RegisterSingleInstance<Wpf.AxisMapping.XAxisMappingAdapterViewModelFactory, Interfaces.AxisMapping.IXAxisMappingAdapterViewModelFactory>();
            containerBuilder.RegisterSingleInstance<GenericXAxisSelectedParameterPresenterView, IGenericXAxisSelectedParameterPresenterView>();
            containerBuilder.RegisterSingleInstance<GenericXAxisSelectedParameterPresenterViewModel, IGenericXAxisSelectedParameterPresenterViewModel>();
        }
        #endregion

        #region Transient Types
        /// <summary>
        /// Registers types built fresh on request. Most entries use Autofac's
        /// RegisterType&lt;T&gt;().As&lt;I&gt;() with no lifetime call, so every resolve, including
        /// each constructor injection, creates a new object. Resolving IGeneralDataView twice, for
        /// example, yields two distinct views.
        /// </summary>
        private void RegisterTransientTypes(ContainerBuilder containerBuilder)
        {
            this.RegisterConfigurationTransients(containerBuilder);
            this.RegisterDiagnosticTransients(containerBuilder);
            this.RegisterDialogTransients(containerBuilder);
            this.RegisterDisplayPropertiesTransients(containerBuilder);
            this.RegisterParameterPropertiesTransients(containerBuilder);
            this.RegisterXAxisMappingTransients(containerBuilder);
        }

        private void RegisterConfigurationTransients(ContainerBuilder containerBuilder)
        {
            // Each configuration page has a view and a view model under separate interfaces.
            // Resolving a view does not share its view model with any other view, because each
            // request gets its own new instance.
            containerBuilder.RegisterType<GeneralWorkbookView>().As<Interfaces.Configuration.IGeneralWorkbookView>();
            containerBuilder.RegisterType<GeneralWorkbookViewModel>().As<Interfaces.Configuration.IGeneralWorkbookViewModel>();

            containerBuilder.RegisterType<AutomationConfigurationView>().As<Interfaces.Configuration.IAutomationConfigurationView>();
            containerBuilder.RegisterType<AutomationConfigurationViewModel>().As<Interfaces.Configuration.IAutomationConfigurationViewModel>();

            containerBuilder.RegisterType<GeneralCrashReportsView>().As<Interfaces.Configuration.IGeneralCrashReportsView>();
            containerBuilder.RegisterType<GeneralCrashReportsViewModel>().As<Interfaces.Configuration.IGeneralCrashReportsViewModel>();

            containerBuilder.RegisterType<GeneralDataView>().As<Interfaces.Configuration.IGeneralDataView>();
            containerBuilder.RegisterType<GeneralDataViewModel>().As<Interfaces.Configuration.IGeneralDataViewModel>();

            containerBuilder.RegisterType<GeneralPreviewFeaturesView>().As<Interfaces.Configuration.IGeneralPreviewFeaturesView>();
            containerBuilder.RegisterType<GeneralPreviewFeaturesViewModel>().As<Interfaces.Configuration.IGeneralPreviewFeaturesViewModel>();

            containerBuilder.RegisterType<AppearenceView>().As<Interfaces.Configuration.IAppearenceView>();
            containerBuilder.RegisterType<AppearenceViewModel>().As<Interfaces.Configuration.IAppearenceViewModel>();

            containerBuilder.RegisterType<FunctionsConfigurationView>().As<Interfaces.Configuration.IFunctionsConfigurationView>();
            containerBuilder.RegisterType<FunctionsConfigurationViewModel>().As<Interfaces.Configuration.IFunctionsConfigurationViewModel>();

            containerBuilder.RegisterType<GeneralPerformanceView>().As<Interfaces.Configuration.IGeneralPerformanceView>();
            containerBuilder.RegisterType<GeneralPerformanceViewModel>().As<Interfaces.Configuration.IGeneralPerformanceViewModel>();

            containerBuilder.RegisterType<TextSessionFormatView>().As<ITextSessionFormatView>();
            containerBuilder.RegisterType<TextSessionFormatViewModel>().As<ITextSessionFormatViewModel>();

            containerBuilder.RegisterType<ServiceConnectionsConfigurationView>().As<IServiceConnectionsConfigurationView>();
            containerBuilder.RegisterType<ServiceConnectionsConfigurationViewModel>().As<IServiceConnectionsConfigurationViewModel>();
        }

        private void RegisterDiagnosticTransients(ContainerBuilder containerBuilder)
        {
            // The diagnostic logging and metrics pages follow the same view and view-model pattern
            // as the configuration pages, with a new instance per resolve.
            containerBuilder.RegisterType<DiagnosticLoggingView>().As<Interfaces.Diagnostics.IDiagnosticLoggingView>();
            containerBuilder.RegisterType<DiagnosticLoggingViewModel>().As<Interfaces.Diagnostics.IDiagnosticLoggingViewModel>();

            containerBuilder.RegisterType<DiagnosticMetricsView>().As<Interfaces.Diagnostics.IDiagnosticMetricsView>();
            containerBuilder.RegisterType<DiagnosticMetricsViewModel>().As<Interfaces.Diagnostics.IDiagnosticMetricsViewModel>();
        }

        private void RegisterDialogTransients(ContainerBuilder containerBuilder)
        {
            // Message, folder browser, colour bar, label, set-selection, print and manual message
            // dialogs each come as a dialog and view-model pair. Because every resolve is new,
            // state on one dialog's view model does not carry over to the next dialog created.
            containerBuilder.RegisterType<OkMessageDialog>().As<IOkMessageDialog>();
            containerBuilder.RegisterType<OkMessageDialogViewModel>().As<IOkMessageDialogViewModel>();

            containerBuilder.RegisterType<YesNoCancelMessageDialog>().As<IYesNoCancelMessageDialog>();
            containerBuilder.RegisterType<YesNoCancelMessageDialogViewModel>().As<IYesNoCancelMessageDialogViewModel>();

            containerBuilder.RegisterType<FolderBrowserDialog>().As<IFolderBrowserDialog>();
            containerBuilder.RegisterType<FolderBrowserDialogViewModel>().As<IFolderBrowserDialogViewModel>();

            containerBuilder.RegisterType<FolderBrowserControl>().As<IFolderBrowserControl>();
            containerBuilder.RegisterType<FolderBrowserControlViewModel>().As<IFolderBrowserControlViewModel>();
            containerBuilder.RegisterType<FolderTreeNodeViewModelFactory>().As<IFolderTreeNodeViewModelFactory>();

            containerBuilder.RegisterType<ColorBarDialog>().As<IColorBarDialog>();
            containerBuilder.RegisterType<ColorBarDialogViewModel>().As<IColorBarDialogViewModel>();

            containerBuilder.RegisterType<ColorBarControl>().As<IColorBarControl>();
            containerBuilder.RegisterType<ColorBarControlViewModel>().As<Interfaces.Dialogs.IColorBarControlViewModel>();

            containerBuilder.RegisterType<InputLabelDialog>().As<Interfaces.Dialogs.IInputLabelDialog>();
            containerBuilder.RegisterType<InputLabelDialogViewModel>().As<Interfaces.Dialogs.IInputLabelDialogViewModel>();

            containerBuilder.RegisterType<SetSelectionDialog>().As<Interfaces.Dialogs.ISetSelectionDialog>();
            containerBuilder.RegisterType<SetSelectionDialogViewModel>().As<Interfaces.Dialogs.ISetSelectionDialogViewModel>();

            containerBuilder.RegisterType<PrintDialogViewModel>().As<Interfaces.Dialogs.IPrintDialogViewModel>();
            containerBuilder.RegisterType<PrintDialog>().As<Interfaces.Dialogs.IPrintDialog>();

            containerBuilder.RegisterType<ManualMessageDialog>().As<Interfaces.Dialogs.IManualMessageDialog>();
            containerBuilder.RegisterType<ManualMessageDialogViewModel>().As<Interfaces.Dialogs.IManualMessageDialogViewModel>();

            // SystemPrintDialog is resolved as ISystemPrintSettings through the two-argument
            // extension, so its lifetime comes from that extension rather than Autofac's default.
            containerBuilder.RegisterType<SystemPrintDialog, ISystemPrintSettings>();

            // StatusBarViewModel is placed in the dialog step but is registered the same way. Each
            // resolve of IStatusBarViewModel gives a new view model.
            containerBuilder.RegisterType<StatusBar.StatusBarViewModel>().As<Interfaces.StatusBar.IStatusBarViewModel>();
        }

        private void RegisterDisplayPropertiesTransients(ContainerBuilder containerBuilder)
        {
            // The two default views are registered as their own types with the default lifetime,
            // so each resolve yields a new view. SelectedParameterPropertiesViewModel goes through
            // the single-instance extension.
            containerBuilder.RegisterType<DefaultDisplayPropertiesView>();
            containerBuilder.RegisterType<DefaultParameterPropertiesView>();
            containerBuilder.RegisterSingleInstance<SelectedParameterPropertiesViewModel>();
        }

        private void RegisterParameterPropertiesTransients(ContainerBuilder containerBuilder)
        {
            // This runs after RegisterParameterPropertiesSingletons, so this mapping becomes the
            // default for IParameterPropertiesController.
            containerBuilder.RegisterSingleInstance<ParameterPropertiesController, IParameterPropertiesController>();
            containerBuilder.RegisterType<DefaultParameterPropertiesViewModel>().As<IDefaultParameterPropertiesViewModel>();
            containerBuilder.RegisterType<SelectedParameterPropertiesViewModelFactory>().As<ISelectedParameterPropertiesViewModelFactory>();
            // ISelectedParameterPropertiesContainerView is qualified with Api.Presentation.Views
            // to pick that interface.
            containerBuilder.RegisterType<SelectedParameterPropertiesContainerView>().As<Api.Presentation.Views.ISelectedParameterPropertiesContainerView>();
        }

        private void RegisterXAxisMappingTransients(ContainerBuilder containerBuilder)
        {
            // All five x-axis mapping registrations use the two-argument extension. Their
            // lifetimes come from that extension, and the group's name does not set them.
            containerBuilder.RegisterType<XAxisMappingPluginSelectorWindow, Interfaces.AxisMapping.IXAxisMappingPluginSelectorWindow>();
            containerBuilder.RegisterType<XAxisMappingPluginSelectorViewModel, Interfaces.AxisMapping.IXAxisMappingPluginSelectorViewModel>();
            containerBuilder.RegisterType<XAxisMappingAdapterViewModel, IXAxisMappingAdapterViewModel>();
            containerBuilder.RegisterType<XAxisMappingsConfigurationView, IXAxisMappingsConfigurationView>();
            containerBuilder.RegisterType<XAxisMappingsConfigurationViewModel, Api.Presentation.AxisMapping.IXAxisMappingsConfigurationViewModel>();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Load calls this after the signal handler step. Both steps share one scan helper.
        /// </summary>
        private void RegisterCommands(ContainerBuilder containerBuilder)
        {
            // Each ICommand implementer in this assembly ends up registered as its own class, not
            // as ICommand.
            RegisterAllImplementationsOf<ICommand>(containerBuilder);
        }
        #endregion

        #region Command Signal Handlers
        private void RegisterCommandSignalHandlers(ContainerBuilder containerBuilder)
        {
            // Each ICommandSignalHandler implementer ends up registered as its own class, not as
            // ICommandSignalHandler.
            RegisterAllImplementationsOf<ICommandSignalHandler>(containerBuilder);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Scans this module's assembly for types whose interface list contains T and registers
        /// each one as itself. For example, a class FooHandler implementing T is resolvable as
        /// FooHandler, but through this registration not as T. ExternallyOwned tells Autofac not to
        /// dispose these instances when their scope or the container is disposed, so whoever
        /// resolves one must dispose it if needed. No lifetime is chosen, so each resolve builds a
        /// new instance.
        /// </summary>
        private static void RegisterAllImplementationsOf<T>(ContainerBuilder containerBuilder)
        {
            // GetTypes returns every type defined in the assembly, nested types included. The
            // filter keeps any type whose GetInterfaces result contains T, whether T is
            // implemented directly or inherited.
            var commandTypes = typeof(PresentationModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(T))).ToArray();
            // RegisterTypes with no As call defaults to registering each type under its own type.
            containerBuilder.RegisterTypes(commandTypes).ExternallyOwned();
        }
        #endregion
    }
}
