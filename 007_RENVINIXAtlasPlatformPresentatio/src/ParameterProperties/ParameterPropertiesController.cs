using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Presentation.Windows;
using Properties = RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties;

/// <summary>
/// Keeps one view per view name and routes show and update requests for the parameter properties
/// tool window through the signal bus; visibility is tracked from tool window signals and from its
/// own show calls.
/// </summary>
internal sealed class ParameterPropertiesController : DisposableBase, IParameterPropertiesController
{
    private readonly IActiveDisplayManager activeDisplayManager;
    private readonly ILogger logger;
    private readonly IDispatcherSchedulerProvider schedulerProvider;
    private readonly ISignalBus signalBus;
    private readonly IViewFactory viewFactory;

    private readonly CompositeDisposable disposables = new();
    private IView? activeView;
    private string? activeViewName;

    /// <summary>
    /// Used as the tool window identifier in outgoing details, and compared against incoming signal
    /// data so only this window's open, close and hide signals change state.
    /// </summary>
    private readonly string parameterPropertiesViewTypeName = typeof(ISelectedParameterPropertiesContainerView).Name;
    /// <summary>
    /// Cached views are never removed, so each view name keeps the same view and view model until
    /// this controller goes away.
    /// </summary>
    private readonly Dictionary<string, IView> viewCache = new();

    public ParameterPropertiesController(ILogger logger, ISignalBus signalBus, IViewFactory viewFactory, IDispatcherSchedulerProvider schedulerProvider, IActiveDisplayManager activeDisplayManager)
    {
        this.logger = logger;
        this.signalBus = signalBus;
        this.viewFactory = viewFactory;
        this.schedulerProvider = schedulerProvider;
        this.activeDisplayManager = activeDisplayManager;
        // Signal subscriptions go into disposables, while event handlers are detached explicitly
        // in OnDisposeManagedResources.
        SubscribeToSignals();
        SubscribeToEvents();
    }

    internal bool IsParameterPropertiesWindowVisible { get; private set; }

    public IReadOnlyCollection<ISelectedParameterPropertiesViewModel> GetParameterProperties(PropertyLevel propertyLevel, string viewName, IReadOnlyCollection<IParameterController> parametersControllers, out PropertyLevel previousPropertyLevel, out IReadOnlyCollection<IParameterController> previousParametersControllers)
    {
        // need to get the view model and initialise it with the parameters and send to the caller.
        var view = GetView(viewName) ?? CreateView(viewName);
        // Unlike the Show overloads this runs on the calling thread, so it can create and cache a
        // view off the dispatcher.
        return ((ISelectedParameterPropertiesContainerViewModel) view.DataContext).SwitchParameterControllers(propertyLevel, parametersControllers, out previousPropertyLevel, out previousParametersControllers);
    }

    public void ShowParameterProperties(PropertyLevel propertyLevel, string viewName)
    {
        // first get or create a view.
        // second initialise the view with the correct things.
        // third set ui stuff.

        Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
        {
            var view = GetView(viewName) ?? CreateView(viewName);

            ((ISelectedParameterPropertiesContainerViewModel) view.DataContext).Initialise(propertyLevel);
            // SetActiveView marks the window visible before the show signal is sent, so an active
            // display change arriving in between is not ignored.
            SetActiveView(view, viewName);
            ShowToolWindow(view);
        });
    }

    public void ShowParameterProperties(IList<IParameter> parameters, PropertyLevel propertyLevel, string viewName)
    {
        // first get or create a view.
        // second initialise the view with the correct things.
        // third set ui stuff.

        Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
        {
            var view = GetView(viewName) ?? CreateView(viewName);
            ((ISelectedParameterPropertiesContainerViewModel) view.DataContext).Initialise(propertyLevel, parameters);
            SetActiveView(view, viewName);
            ShowToolWindow(view);
        });
    }

    public void ShowParameterProperties(IList<IParameterController> parametersControllers, PropertyLevel propertyLevel, string viewName)
    {
        // first get or create a view.
        // second initialise the view with the correct things.
        // third set ui stuff.

        Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
        {
            var view = GetView(viewName) ?? CreateView(viewName);
            ((ISelectedParameterPropertiesContainerViewModel) view.DataContext).Initialise(propertyLevel, parametersControllers);
            SetActiveView(view, viewName);
            ShowToolWindow(view);
        });
    }


    protected override void OnDisposeManagedResources()
    {
        IsParameterPropertiesWindowVisible = false;
        UnsubscribeFromEvents();
        disposables.Dispose();
    }

    /// <summary>
    ///     Create the view and add it to the view cache.
    /// </summary>
    /// <param name="viewName"></param>
    private IView CreateView(string viewName)
    {
        // Views are created with no owning window; the ShowToolWindow signal handler places them.
        var view = viewFactory.CreateView<IView>(viewName, (IWindow) null);
        // Add throws on a duplicate name, so callers must check GetView first, as every caller
        // here does.
        viewCache.Add(viewName, view);

        return view;
    }

    private IView? GetView(string viewName)
    {
        if (!viewCache.TryGetValue(viewName, out var view)) return null;
        return view;
    }

    /// <summary>
    ///     Handles the <see cref="IActiveDisplayManager.ActiveDisplayChanged" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ScopeIdentityEventArgs" /> instance containing the event data.</param>
    private void HandleActiveDisplayChanged(object? sender, ScopeIdentityEventArgs e)
    {
        // Active display changes are ignored while the window is closed or hidden, so a display
        // switch never opens it.
        if (!IsParameterPropertiesWindowVisible) return;

        // The sender is assumed to be the display view model; any other sender throws an
        // InvalidCastException.
        var displayViewModel = (IDisplayViewModel) sender!;
        var viewName = displayViewModel.ParameterPropertiesViewName;
        var view = GetView(viewName) ?? CreateView(viewName);
        // Reset to the header level only when switching to another view name, so returning to the
        // same display keeps its current selection.
        if (viewName != activeViewName) ((ISelectedParameterPropertiesContainerViewModel) view.DataContext).Initialise(PropertyLevel.Header);
        SetActiveView(view, viewName);
        UpdateToolWindow(view);
    }

    /// <summary>
    ///     Handles the <see cref="IActiveDisplayManager.ActiveDisplayRemoved" /> event.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void HandleActiveDisplayRemoved(object? sender, EventArgs e)
    {
        // Sends a null view so the open window is cleared rather than closed.
        if (IsParameterPropertiesWindowVisible) UpdateToolWindow(null);
    }

    /// <summary>
    ///     Handles the <see cref="ToolWindowClosed" /> signal.
    /// </summary>
    /// <param name="signal">The signal received.</param>
    private void HandleToolWindowClosed(ToolWindowClosed signal)
    {
        if (signal.Data == parameterPropertiesViewTypeName)
        {
            // this is for manual closing
            IsParameterPropertiesWindowVisible = false;
            // Clearing the name makes the next display change reinitialise the view at header
            // level.
            activeViewName = null;
        }
    }

    /// <summary>
    ///     Handles the <see cref="ToolWindowHidden" /> signal.
    /// </summary>
    /// <param name="signal">The signal received.</param>
    private void HandleToolWindowHidden(ToolWindowHidden signal)
    {
        if (signal.Data == parameterPropertiesViewTypeName)
        {
            IsParameterPropertiesWindowVisible = false;
            activeViewName = null;
        }
    }

    /// <summary>
    ///     Handles the <see cref="ToolWindowOpened" /> signal.
    /// </summary>
    /// <param name="signal">The signal received.</param>
    private void HandleTooWindowOpened(ToolWindowOpened signal)
    {
        if (signal.Data == parameterPropertiesViewTypeName) IsParameterPropertiesWindowVisible = true;
    }

    private void SetActiveView(IView view, string viewName)
    {
        activeView = view;
        activeViewName = viewName;

        // This condition is always true here because callers pass a view from GetView or
        // CreateView.
        if (activeView != null) IsParameterPropertiesWindowVisible = true;
    }

    private void ShowToolWindow(IView view)
    {
        logger.Trace("Parameter Properties Controller activating view: {0}", view);
        var details = new ToolWindowDetails(Guid.NewGuid(), view, parameterPropertiesViewTypeName, Properties.PresentationResources.ParameterPropertiesTitle);

        // the handler of this signal will be responsible for showing/persisting the view
        signalBus.Send(new ShowToolWindow(details));
    }

    private void SubscribeToEvents()
    {
        activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
        activeDisplayManager.ActiveDisplayRemoved += HandleActiveDisplayRemoved;
    }

    private void SubscribeToSignals()
    {
        signalBus.Subscribe<ToolWindowClosed>(disposables, HandleToolWindowClosed);
        signalBus.Subscribe<ToolWindowHidden>(disposables, HandleToolWindowHidden);
        signalBus.Subscribe<ToolWindowOpened>(disposables, HandleTooWindowOpened);
    }

    private void UnsubscribeFromEvents()
    {
        activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
        activeDisplayManager.ActiveDisplayRemoved -= HandleActiveDisplayRemoved;
    }

    /// <summary>
    ///     Sends a signal to update the parameter properties tool window with the given view.
    /// </summary>
    /// <param name="view"></param>
    private void UpdateToolWindow(IView? view)
    {
        logger.Trace("Parameter Properties Controller activating view: {0}", view);
        var details = new ToolWindowDetails(Guid.NewGuid(), view, parameterPropertiesViewTypeName, Properties.PresentationResources.ParameterPropertiesTitle);

        // the handler of this signal will be responsible for showing/persisting the view
        signalBus.Send(new UpdateToolWindowView(details));
    }
}
