/*
 * Keeps a single display-properties tool window in step with whichever display is active. Views
 * are built once per name through the view factory and cached. Each view's DataContext supplies
 * the properties view model, which is bound to the active display and then shown or swapped in by
 * sending tool-window signals on the bus. Open, close and hide signals for the
 * "IDisplayPropertiesView" window id maintain the visibility flag, and active-display change and
 * removal events only retarget the window while that flag is set. A PropertyChanged handler,
 * attached to the display behind activeViewModel, keeps the window title in step with that
 * display's Title.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Displays
{
    internal sealed class DisplayPropertiesController : DisposableBase, IDisplayPropertiesController
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;
        /// <summary>
        /// The view and view model currently shown in the tool window; activeViewModel also decides
        /// which display the title handler is attached to.
        /// </summary>
        private IView activeView;
        private IDisplayPropertiesViewModel activeViewModel;
        /// <summary>
        /// Window id used in every show, update and title signal, and compared with the Data of
        /// incoming open, close and hide signals so that only this window's signals change the
        /// visibility flag.
        /// </summary>
        private readonly string displayPropertiesViewTypeName = "IDisplayPropertiesView";
        /// <summary>
        /// Owns the bus subscriptions made in SubscribeToSignals; disposing it ends them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Views keyed by properties view name; once a name is present, later lookups return the
        /// same view, including a null from the factory.
        /// </summary>
        private readonly Dictionary<string, IView> viewCache = new Dictionary<string, IView>();

        public DisplayPropertiesController(ILogger logger, ISignalBus signalBus, IViewFactory viewFactory,
            IActiveDisplayManager activeDisplayManager)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.viewFactory = viewFactory;
            this.activeDisplayManager = activeDisplayManager;
            // Subscriptions start in the constructor, so visibility tracking and display-change
            // handling run from construction until dispose.
            SubscribeToSignals();
            SubscribeToEvents();
        }

        /// <summary>
        /// True after an opened signal for this window or after a non-null view becomes active;
        /// false after a closed or hidden signal or after dispose.
        /// </summary>
        internal bool IsDisplayPropertiesWindowVisible { get; private set; }

        public void AddDisplayProperties(string viewName, IView propertiesView)
        {
            logger.Trace("AddDisplayProperties for {0}", viewName);
            // The first view added under a name wins; a later call with the same name is ignored,
            // and a view already created by CreateView is not replaced.
            if (!viewCache.ContainsKey(viewName))
            {
                viewCache.Add(viewName, propertiesView);
            }
        }

        public IDisplayPropertiesViewModel GetDisplayProperties(string displayPropertiesViewName)
        {
            logger.Trace("GetDisplayProperties for {0}", displayPropertiesViewName);
            // Passes false, so the view model is bound to the active display when the names match
            // but no window is shown; returns null only when no view exists for the name.
            return GetDisplayPropertiesViewAndViewModel(displayPropertiesViewName, false, out _, out var displayPropertiesViewModel)
                ? displayPropertiesViewModel
                : null;
        }

        public IDisplayPropertiesViewModel ShowDisplayProperties(
            string displayPropertiesViewName = "DefaultDisplayPropertiesView",
            PropertyLevel propertyLevel = PropertyLevel.Local)
        {
            logger.Trace("ShowDisplayProperties for {0}", displayPropertiesViewName);
            // With true, a matching active display gets the window shown with its title; the view
            // then becomes active, which sets the visibility flag even when the active display
            // uses a different properties view name.
            return GetDisplayPropertiesViewAndViewModel(displayPropertiesViewName, true, out var displayPropertiesView,
                       out var displayPropertiesViewModel)
                ? SetOrCreateDisplayPropertiesWindow(displayPropertiesView, displayPropertiesViewModel)
                : null;
        }

        protected override void OnDisposeManagedResources()
        {
            IsDisplayPropertiesWindowVisible = false;
            // Unsubscribing from the manager events and disposing the bus subscriptions stops
            // further calls into the handlers.
            UnsubscribeFromEvents();
            disposables.Dispose();
        }

        private IView CreateView(string viewName)
        {
            if (!viewCache.TryGetValue(viewName, out var view))
            {
                // The factory is asked only on a cache miss, and its result is stored even when
                // null, so a missing view is not retried for that name.
                view = viewFactory.CreateView<IView>(viewName, null);
                viewCache.Add(viewName, view);
            }

            return view;
        }

        /// <summary>
        /// Example: a display titled Trend gives the resource title followed by " (Trend)".
        /// </summary>
        private static string GetFormattedTitle(string title)
            => $"{PresentationResources.DisplayPropertiesTitle} ({title})";

        private bool GetDisplayPropertiesViewAndViewModel(string displayPropertiesViewName, bool showToolWindow,
            out IView displayPropertiesView, out IDisplayPropertiesViewModel displayPropertiesViewModel)
        {
            displayPropertiesView = CreateView(displayPropertiesViewName);
            if (displayPropertiesView == null)
            {
                displayPropertiesViewModel = null;
                return false;
            }

            // A DataContext that is not a properties view model gives null here, yet the method
            // still returns true.
            displayPropertiesViewModel = displayPropertiesView.DataContext as IDisplayPropertiesViewModel;
            SetDisplayPropertyViewModel(displayPropertiesViewName, showToolWindow, displayPropertiesView,
                displayPropertiesViewModel);
            return true;
        }

        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            if (!IsDisplayPropertiesWindowVisible)
            {
                return;
            }

            // The sender is cast, so the manager must raise this event with the new active display
            // view model as sender.
            var activeDisplay = (IDisplayViewModel) sender;

            var viewName = activeDisplay.DisplayPropertiesViewName;
            var displayPropertiesView = CreateView(viewName);
            var displayPropertiesViewModel = displayPropertiesView?.DataContext as IDisplayPropertiesViewModel;
            // Detaching here, while activeViewModel still points at the previous display, matters
            // when the cached view model is the same object as activeViewModel: after
            // SetDisplayViewModel, the detach in SetActiveView could see the new display instead.
            UnsubscribeFromDisplayViewModelEvents();
            if (displayPropertiesViewModel != null)
            {
                displayPropertiesViewModel.SetDisplayViewModel(activeDisplay);
            }

            // Making the view active re-attaches the title handler to the newly bound display and
            // keeps the visibility flag set when the view exists.
            SetActiveView(displayPropertiesView, displayPropertiesViewModel);

            var formattedTitle = GetFormattedTitle(activeDisplay.Title);
            // Only reached while the window is visible; a null view from CreateView is sent
            // unchanged.
            UpdateToolWindow(displayPropertiesView, formattedTitle);
        }

        private void HandleActiveDisplayRemoved(object sender, EventArgs e)
        {
            if (IsDisplayPropertiesWindowVisible)
            {
                // With no active display left, the window gets a null view and the plain resource
                // title without a display name.
                UpdateToolWindow(null, PresentationResources.DisplayPropertiesTitle);
            }
        }

        private void HandleDisplayViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Title changes matter; renaming the display to Speed re-sends the resource title
            // plus " (Speed)".
            if (e.PropertyName == nameof(IDisplayViewModel.Title))
            {
                var formattedTitle = GetFormattedTitle(((IDisplayViewModel) sender).Title);
                SetToolWindowTitle(formattedTitle);
            }
        }

        private void HandleToolWindowClosed(ToolWindowClosed signal)
        {
            if (signal.Data == displayPropertiesViewTypeName)
            {
                IsDisplayPropertiesWindowVisible = false;
            }
        }

        private void HandleToolWindowHidden(ToolWindowHidden signal)
        {
            if (signal.Data == displayPropertiesViewTypeName)
            {
                IsDisplayPropertiesWindowVisible = false;
            }
        }

        private void HandleTooWindowOpened(ToolWindowOpened signal)
        {
            if (signal.Data == displayPropertiesViewTypeName)
            {
                IsDisplayPropertiesWindowVisible = true;
            }
        }

        private void SetActiveView(IView view, IDisplayPropertiesViewModel viewModel)
        {
            // Detaching before the fields change removes the handler from the old display so it
            // stops updating the title for a display no longer shown.
            UnsubscribeFromDisplayViewModelEvents();

            activeView = view;
            activeViewModel = viewModel;
            if (activeView != null)
            {
                IsDisplayPropertiesWindowVisible = true;
            }

            SubscribeToDisplayViewModelEvents();
        }

        private void SetDisplayPropertyViewModel(string displayPropertiesViewName, bool showToolWindow,
            IView displayPropertiesView, IDisplayPropertiesViewModel displayPropertiesViewModel)
        {
            var displayViewModel = activeDisplayManager.GetActiveDisplay();
            // Binding and showing happen only when the active display uses this properties view
            // name; otherwise the view model keeps whatever display it had and no window is shown.
            if (displayViewModel != null && displayViewModel.DisplayPropertiesViewName == displayPropertiesViewName)
            {
                UnsubscribeFromDisplayViewModelEvents();
                displayPropertiesViewModel?.SetDisplayViewModel(displayViewModel);
                SubscribeToDisplayViewModelEvents();
                if (showToolWindow)
                {
                    var formattedTitle = GetFormattedTitle(displayViewModel.Title);
                    ShowToolWindow(displayPropertiesView, formattedTitle);
                }
            }
        }

        private void SetToolWindowTitle(string title)
        {
            var details = new SetToolWindowTitleDetails(displayPropertiesViewTypeName, title);
            var signal = new SetToolWindowTitle(details);
            signalBus.Send(signal);
        }

        private IDisplayPropertiesViewModel SetOrCreateDisplayPropertiesWindow(IView displayPropertiesView,
            IDisplayPropertiesViewModel displayPropertiesViewModel)
        {
            SetActiveView(displayPropertiesView, displayPropertiesViewModel);
            return displayPropertiesViewModel;
        }

        private void ShowToolWindow(IView view, string title)
        {
            logger.Trace("Display Properties Controller activating view: {0}", view);
            // A fresh Guid per call; the window is identified by the type name. The base title is
            // set here, and the formatted title follows in a separate signal.
            var viewDetails = new ToolWindowDetails(Guid.NewGuid(), view, displayPropertiesViewTypeName,
                PresentationResources.DisplayPropertiesTitle);
            var signal = new ShowToolWindow(viewDetails);
            signalBus.Send(signal);

            SetToolWindowTitle(title);
        }

        private void SubscribeToDisplayViewModelEvents()
        {
            // Needs both a view model and a bound display; otherwise nothing is attached.
            if (activeViewModel?.DisplayViewModel != null)
            {
                activeViewModel.DisplayViewModel.PropertyChanged += HandleDisplayViewModelPropertyChanged;
            }
        }

        private void SubscribeToEvents()
        {
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved += HandleActiveDisplayRemoved;
        }

        private void SubscribeToSignals()
        {
            signalBus.Subscribe<ToolWindowClosed>(disposables, HandleToolWindowClosed);
            signalBus.Subscribe<ToolWindowOpened>(disposables, HandleTooWindowOpened);
            signalBus.Subscribe<ToolWindowHidden>(disposables, HandleToolWindowHidden);
        }

        private void UnsubscribeFromDisplayViewModelEvents()
        {
            if (activeViewModel?.DisplayViewModel != null)
            {
                activeViewModel.DisplayViewModel.PropertyChanged -= HandleDisplayViewModelPropertyChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved -= HandleActiveDisplayRemoved;
        }

        private void UpdateToolWindow(IView view, string title)
        {
            logger.Trace("Display Properties Controller activating view: {0}", view);
            // Same details as ShowToolWindow, but sent as UpdateToolWindowView; both callers use
            // it only while the window is tracked as visible.
            var viewDetails = new ToolWindowDetails(Guid.NewGuid(), view, displayPropertiesViewTypeName,
                PresentationResources.DisplayPropertiesTitle);
            var signal = new UpdateToolWindowView(viewDetails);
            signalBus.Send(signal);

            SetToolWindowTitle(title);
        }
    }
}
