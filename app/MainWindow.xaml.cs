using System;
using System.Windows;
using Autofac;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.Toolbar;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Behaviors;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.StatusBar;

namespace RENVINIX.Atlas.Client;

/// <summary>
/// The host window: the menu and toolbars registered during start-up, the status bar and the main
/// dock site. It is created once the platform has started, as its dock site resolves the dock site
/// manager through the service locator that start-up sets.
/// </summary>
public partial class MainWindow : Window, IWindow
{
    private readonly ISignalBus signalBus;
    private readonly IStatusBarViewModel statusBar;
    private bool visibleSent;

    internal MainWindow(IComponentContext components)
    {
        InitializeComponent();

        signalBus = components.Resolve<ISignalBus>();

        MenuBar.ItemsSource = components.Resolve<IMenuManager>().MenuItems;
        ToolbarCreatorBehaviour.SetItemsSource(ToolBarTray, components.Resolve<IToolbarRegistry>().RetrieveAll());

        statusBar = components.Resolve<IStatusBarViewModel>();
        statusBar.SubscribeToSignal<StatusMessage>();
        StatusBarHost.DataContext = statusBar;

        // New windows and dialogs take this window as their owner.
        components.Resolve<IViewRegistry>().RegisterHostWindow(this);
    }

    public Action ClosedAction { get; set; }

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

    protected override void OnClosed(EventArgs e)
    {
        statusBar.Dispose();
        base.OnClosed(e);
    }
}
