using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Media;
using Autofac;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.Timeline;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.StatusBar;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// The host window: the menu and toolbars registered during start-up, the status bar, the timeline
/// view and the main dock site. It is created once the platform has started, as its dock site
/// resolves the dock site manager through the service locator that start-up sets. It does the View
/// and Help menu jobs that concern the window itself, and closes when a shutdown goes ahead:
/// closing it asks for one.
/// </summary>
public partial class MainWindow : Window, IWindow, IKeyHandlingSupported
{
    private readonly ISignalBus signalBus;
    private readonly IStatusBarViewModel statusBar;
    private readonly IActiveDisplayManager activeDisplayManager;
    private readonly CompositeDisposable subscriptions = new();
    private bool visibleSent;
    private bool shutdownApproved;
    private WindowStyle windowedStyle;
    private WindowState windowedState;

    internal MainWindow(IComponentContext components)
    {
        InitializeComponent();
        // Keys go to the shortcuts from the nearest element whose data context takes part in key
        // handling: outside the displays that is the window, so the menu's shortcuts work anywhere.
        DataContext = this;

        signalBus = components.Resolve<ISignalBus>();

        // Each menu registration rebuilds the menu into a new collection.
        var menuManager = components.Resolve<IMenuManager>();
        MenuBar.ItemsSource = menuManager.MenuItems;
        menuManager.MenuUpdated += (_, _) => Dispatcher.Invoke(() => MenuBar.ItemsSource = menuManager.MenuItems);
        ToolbarCreatorBehaviour.SetItemsSource(ToolBarTray, components.Resolve<IToolbarRegistry>().RetrieveAll());

        statusBar = components.Resolve<IStatusBarViewModel>();
        statusBar.SubscribeToSignal<StatusMessage>();
        StatusBarHost.DataContext = statusBar;

        // New windows and dialogs take this window as their owner.
        components.Resolve<IViewRegistry>().RegisterHostWindow(this);

        // The timeline view is created when the platform has started, and may be replaced later.
        var timelineManager = components.Resolve<ITimelineManager>();
        TimelineHost.Content = timelineManager.TimelineView;
        timelineManager.TimelineViewChanged += (_, args) => Dispatcher.Invoke(() => TimelineHost.Content = args.NewTimelineView);

        activeDisplayManager = components.Resolve<IActiveDisplayManager>();
        var dialogProvider = components.Resolve<IDialogProvider>();
        var about = $"{PlatformResources.ATLASProgramName} {components.Resolve<IAtlasEnvironmentInfoProvider>().AtlasBuildVersion}";

        subscriptions
            .AddSubscriptionOnUiThread<ToggleFullScreen>(signalBus, _ => ToggleFullScreen())
            .AddSubscriptionOnUiThread<SetTitleBarState>(signalBus, signal => SetTitleBarState(signal.Data))
            .AddSubscriptionOnUiThread<ThemeChangeRequest>(signalBus, signal => ChangeTheme(signal.Data))
            .AddSubscriptionOnUiThread<ShowAboutWindow>(signalBus, _ => dialogProvider.ShowOkMessageBox(about, this))
            .AddSubscriptionOnUiThread<ShowPageGroups>(signalBus, _ => ShowPageGroups())
            .AddSubscriptionOnUiThread<SystemShutdown>(signalBus, _ => CloseForShutdown())
            .AddSubscriptionOnUiThread<SystemShutdownForced>(signalBus, _ => CloseForShutdown());
    }

    public Action ClosedAction { get; set; }

    public Guid InstanceIdentifier { get; } = Guid.NewGuid();

    public Action LoadedAction { get; set; }

    protected override void OnContentRendered(EventArgs e)
    {
        base.OnContentRendered(e);

        if (visibleSent)
        {
            return;
        }

        visibleSent = true;
        signalBus.Send(new MainWindowVisible());
    }

    /// <summary>
    /// Closing the window is a shutdown request like File > Exit: the window stays open until a
    /// shutdown goes ahead (SystemShutdown, sent once the workbook prompt has passed, or
    /// SystemShutdownForced).
    /// </summary>
    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        base.OnClosing(e);

        if (!shutdownApproved)
        {
            e.Cancel = true;
            signalBus.Send(new SystemShutdownRequested());
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        subscriptions.Dispose();
        statusBar.Dispose();
        base.OnClosed(e);
    }

    private void CloseForShutdown()
    {
        shutdownApproved = true;
        Close();
    }

    /// <summary>
    /// Full screen drops the window frame and fills the screen; toggling again restores both.
    /// </summary>
    private void ToggleFullScreen()
    {
        if (WindowStyle != WindowStyle.None)
        {
            windowedStyle = WindowStyle;
            windowedState = WindowState;
            WindowStyle = WindowStyle.None;
            // Re-maximising makes the borderless window cover the task bar too.
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
        }
        else
        {
            WindowStyle = windowedStyle;
            WindowState = windowedState;
        }
    }

    /// <summary>
    /// Shows or hides the title bars of every display in the dock sites, or toggles the active
    /// display's.
    /// </summary>
    private void SetTitleBarState(SetTitleBarStateMode mode)
    {
        if (mode == SetTitleBarStateMode.ToggleCurrent)
        {
            var activeDisplay = activeDisplayManager.GetActiveDisplay();
            if (activeDisplay != null)
            {
                activeDisplay.TitleBarVisible = !activeDisplay.TitleBarVisible;
            }

            return;
        }

        foreach (var display in MainDockSite.LinkedDockSites.Prepend(MainDockSite).SelectMany(d => d.Windows).Select(w => w.DataContext).OfType<IDisplayViewModel>())
        {
            display.TitleBarVisible = mode == SetTitleBarStateMode.ShowAll;
        }
    }

    /// <summary>
    /// MetroDark, the one theme the View menu offers, is dark window chrome with light text.
    /// </summary>
    private void ChangeTheme(string theme)
    {
        if (theme == "MetroDark")
        {
            Background = new SolidColorBrush(Color.FromRgb(0x25, 0x25, 0x26));
            Foreground = Brushes.WhiteSmoke;
        }
    }

    /// <summary>
    /// Brings the windows of the page groups, the dock sites linked with the main one, into view.
    /// </summary>
    private void ShowPageGroups()
    {
        foreach (var window in MainDockSite.LinkedDockSites.Select(GetWindow).Where(w => w != null && w != this).Distinct())
        {
            window.Show();
            window.Activate();
        }
    }
}
