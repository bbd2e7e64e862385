/*
 * Manages the parameter-properties tool window. It keeps one view per view name, created through
 * the view factory on first use and cached after that. Each show request runs on the dispatcher
 * scheduler, initialises the view's container view model, records the view as active and sends a
 * ShowToolWindow signal. While the window is visible, changes of active display re-point it at the
 * view named by the new display's view model, and removal of the active display shows an empty
 * window. A ToolWindowClosed signal for this view type marks the window hidden. Disposal undoes
 * the event subscriptions and the signal subscription.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.CommonDisplayProperties;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Extensions;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Properties;
using RENVINIX.Atlas.Api.Presentation.Signals;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// Controls visibility and updates the <see cref="IParameterPropertiesView"/> and underlying
    /// <see cref="IParameterPropertiesViewModel"/> based on external events:
    /// user selection, active display changes, etc...
    /// </summary>
    internal sealed class ParameterPropertiesViewController : DisposableBase,
                                         IParameterPropertiesViewController
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly ILogger logger;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;
        /// <summary>
        /// This name is sent as the tool window type in ShowToolWindow, and HandleToolWindowClosed
        /// compares incoming close signals against it.
        /// </summary>
        private readonly string parameterPropertiesViewTypeName = typeof(ISelectedParameterPropertiesContainerView).Name;
        /// <summary>
        /// Views are keyed by view name and kept for the controller's lifetime. Nothing in this
        /// class removes an entry.
        /// </summary>
        private readonly Dictionary<string, IView> viewCache = new Dictionary<string, IView>();
        /// <summary>
        /// Holds the signal-bus subscription so that disposing the controller releases it.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private IView activeView;
        /// <summary>
        /// HandleActiveDisplayChanged compares against this name to decide whether to
        /// re-initialise. HandleToolWindowClosed clears it.
        /// </summary>
        private string activeViewName;

        public ParameterPropertiesViewController(ILogger logger, ISignalBus signalBus, IViewFactory viewFactory, IDispatcherSchedulerProvider schedulerProvider, IActiveDisplayManager activeDisplayManager)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.viewFactory = viewFactory;
            this.schedulerProvider = schedulerProvider;
            this.activeDisplayManager = activeDisplayManager;

            // The subscriptions are made during construction, so events and signals can reach the
            // handlers as soon as the object exists.
            SubscribeToSignals();
            SubscribeToEvents();
        }

        /// <summary>
        /// SetActiveView sets this to true when given a view. A close signal or disposal sets it to
        /// false. The display-change and display-removal handlers act only while it is true.
        /// </summary>
        internal bool IsParameterPropertiesWindowVisible { get; private set; }

        public void ShowParameterProperties(PropertyLevel propertyLevel, string viewName)
        {
            // The work is posted to the dispatcher, so this call returns before the view is
            // created or shown. The three overloads differ only in which Initialise overload they
            // call.
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                                                   {
                                                       var parameterPropertiesView = this.GetView(viewName) ?? this.CreateView(viewName);
                                                       // The cast requires every factory-created view to
                                                       // have a DataContext that implements
                                                       // ISelectedParameterPropertiesContainerViewModel.
                                                       // Otherwise it throws InvalidCastException on the
                                                       // dispatcher.
                                                       var parameterPropertiesViewModel = (ISelectedParameterPropertiesContainerViewModel)parameterPropertiesView.DataContext;
                                                       parameterPropertiesViewModel.Initialise(propertyLevel);
                                                       this.SetActiveView(parameterPropertiesView, viewName);
                                                       this.ShowToolWindow(parameterPropertiesView);
                                                   });
        }

        public void ShowParameterProperties(IList<IParameter> parameters, PropertyLevel propertyLevel, string viewName)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                                                             {
                                                                 var parameterPropertiesView = this.GetView(viewName) ?? this.CreateView(viewName);
                                                                 var parameterPropertiesViewModel = (ISelectedParameterPropertiesContainerViewModel)parameterPropertiesView.DataContext;
                                                                 // The given parameters seed the view model, in
                                                                 // addition to the property level.
                                                                 parameterPropertiesViewModel.Initialise(propertyLevel, parameters);
                                                                 this.SetActiveView(parameterPropertiesView, viewName);
                                                                 this.ShowToolWindow(parameterPropertiesView);
                                                             });
        }

        public void ShowParameterProperties(IList<IParameterController> parametersControllers, PropertyLevel propertyLevel, string viewName)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
                                                             {
                                                                 var parameterPropertiesView = this.GetView(viewName) ?? this.CreateView(viewName);
                                                                 var parameterPropertiesViewModel = (ISelectedParameterPropertiesContainerViewModel)parameterPropertiesView.DataContext;
                                                                 // This overload initialises the view model from
                                                                 // parameter controllers rather than from parameters.
                                                                 parameterPropertiesViewModel.Initialise(propertyLevel, parametersControllers);
                                                                 this.SetActiveView(parameterPropertiesView, viewName);
                                                                 this.ShowToolWindow(parameterPropertiesView);
                                                             });
        }

        protected override void OnDisposeManagedResources()
        {
            // Dispose of managed resources.
            this.IsParameterPropertiesWindowVisible = false;
            // Detaches the handlers added by SubscribeToEvents, so the display manager no longer
            // calls into this controller after disposal.
            this.UnsubscribeFromEvents();
            this.disposables.Dispose();
        }

        private IView CreateView(string viewName)
        {
            var view = this.viewFactory.CreateView<IView>(viewName, null);
            // Dictionary.Add throws on a duplicate key. Callers reach this only after GetView has
            // missed, so the same name is never added twice.
            viewCache.Add(viewName, view);
            return view;
        }

        private IView GetView(string viewName)
        {
            IView viewFromCache;
            // A miss returns null, so callers can use the null-coalescing operator to fall back to
            // CreateView.
            return viewCache.TryGetValue(viewName, out viewFromCache) ? viewFromCache : null;
        }

        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            // Return if the parameter properties window is not currently visible.
            if (!this.IsParameterPropertiesWindowVisible)
            {
                return;
            }

            // The sender must be an IDisplayViewModel. Its ParameterPropertiesViewName decides
            // which cached view to show.
            var displayViewModel = (IDisplayViewModel)sender;
            var desiredParameterPropertiesViewName = displayViewModel.ParameterPropertiesViewName;
            var view = this.GetView(desiredParameterPropertiesViewName) ?? this.CreateView(desiredParameterPropertiesViewName);
            // Re-initialisation at Application level happens only when the view name changes. For
            // example, if "A" is active and a display naming "B" becomes active, B's view model is
            // initialised. A display naming "A" reuses A's state as it is and just shows the
            // window again.
            if (desiredParameterPropertiesViewName != this.activeViewName)
            {
                var parameterPropertiesViewModel = (ISelectedParameterPropertiesContainerViewModel)view.DataContext;
                parameterPropertiesViewModel.Initialise(PropertyLevel.Application);
            }

            this.SetActiveView(view, desiredParameterPropertiesViewName);
            this.ShowToolWindow(view);
        }

        private void HandleActiveDisplayRemoved(object sender, EventArgs e)
        {
            // If there is no active display available then allow the properties to remain open, but empty.
            if (this.IsParameterPropertiesWindowVisible)
            {
                // Show an empty tool window.
                this.ShowToolWindow(null);
            }
        }

        private void HandleToolWindowClosed(ToolWindowClosed signal)
        {
            // Close signals for other tool window types are ignored. A matching close clears the
            // visibility flag and the active name, so the next show or display change
            // re-initialises even the same view.
            if (signal.Data == this.parameterPropertiesViewTypeName)
            {
                this.IsParameterPropertiesWindowVisible = false;
                this.activeViewName = null;
            }
        }

        private void SetActiveView(IView view, string viewName)
        {
            this.activeView = view;
            this.activeViewName = viewName;

            // Only a non-null view marks the window visible. This method never sets the flag to
            // false.
            if (this.activeView != null)
            {
                this.IsParameterPropertiesWindowVisible = true;
            }
        }

        private void ShowToolWindow(IView view)
        {
            this.logger.Trace("Parameter Properties Controller activating view: {0}", view);

            // Give the tool window a new unique id on every call.
            var viewId = Guid.NewGuid();
            // The details bundle the new id, the view (possibly null), the shared type name that
            // close signals are matched against, and the localised title.
            var toolWindowDetails = new ToolWindowDetails(viewId,
                                                              view,
                                                              this.parameterPropertiesViewTypeName,
                                                              Properties.PresentationResources.ParameterPropertiesTitle);

            this.signalBus.Send(new ShowToolWindow(toolWindowDetails));
        }

        private void SubscribeToEvents()
        {
            this.activeDisplayManager.ActiveDisplayChanged += this.HandleActiveDisplayChanged;
            this.activeDisplayManager.ActiveDisplayRemoved += this.HandleActiveDisplayRemoved;
        }

        private void SubscribeToSignals()
        {
            // The subscription token goes into disposables, so it ends when
            // OnDisposeManagedResources disposes them.
            this.signalBus.Subscribe<ToolWindowClosed>(this.disposables, this.HandleToolWindowClosed);
        }

        private void UnsubscribeFromEvents()
        {
            this.activeDisplayManager.ActiveDisplayChanged -= this.HandleActiveDisplayChanged;
            this.activeDisplayManager.ActiveDisplayRemoved -= this.HandleActiveDisplayRemoved;
        }
    }
}
