/*
 * Hosts a plugin display, the letter view model, and relays platform events to it. The constructor
 * subscribes to active page changes. Each change of composite session container moves the loaded
 * and unloaded subscriptions from the old controller to the new one. Each added parameter set
 * controller gets its parameter added and removed events subscribed. Incoming controller events
 * are converted into client-level arguments by the session or parameter factory and forwarded to
 * the letter; every forward is null-conditional, so events that arrive before SetLetter are
 * dropped. SetLetter also applies the letter's plugin settings and initialises the parameter set
 * provider, and disposal removes the subscriptions and disposes the letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Client.Platform.Factories;
using RENVINIX.Atlas.Client.Platform.Parameters;
using RENVINIX.Atlas.Client.Platform.Plugins;
using RENVINIX.Atlas.Client.Platform.Sessions;
using RENVINIX.Atlas.Client.Presentation.Plugins;

namespace RENVINIX.Atlas.Client.Presentation.Displays
{
    //
    // Summary:
    //     The wrapper / envelope view model in which each display will be hosted.
    internal sealed class DisplayEnvelopeViewModel : DisplayViewModelBase
    {
        /// <summary>
        /// Resolves client-side parameter containers from the parameter set controllers the base
        /// tracks.
        /// </summary>
        private readonly IParameterInstanceRegistry parameterInstanceRegistry;

        /// <summary>
        /// Converts parameter controller event arguments into the ParameterEventArgs passed to the
        /// letter.
        /// </summary>
        private readonly IClientParameterFactory platformDataFactory;

        /// <summary>
        /// Converts composite session controller event arguments into the loaded and unloaded
        /// arguments passed to the letter.
        /// </summary>
        private readonly IClientSessionFactory sessionFactory;

        /// <summary>
        /// Maps the base's container and session controllers to their client-side container and
        /// session objects.
        /// </summary>
        private readonly ISessionInstanceRegistry sessionInstanceRegistry;

        /// <summary>
        /// Resolved on each read, so it follows whichever container controller the base currently
        /// holds.
        /// </summary>
        public ICompositeSessionContainer ActiveCompositeSessionContainer => sessionInstanceRegistry.GetCompositeSessionContainer(base.CompositeSessionContainerController);

        public Color DisplayBackgroundColor
        {
            get
            {
                // Black is the default handed to the base lookup for this property name.
                return GetPropertyColorValue(Colors.Black, "DisplayBackgroundColor");
            }
            set
            {
                // The current color is read through the getter, so an unset value is passed along
                // as black.
                SetPropertyColorValue(DisplayBackgroundColor, value, "DisplayBackgroundColor");
            }
        }

        /// <summary>
        /// Null until SetLetter runs.
        /// </summary>
        internal IDisplayLetterViewModel DisplayLetterViewModel { get; private set; }

        /// <summary>
        /// Rebuilt from the current parameter set controllers on each read.
        /// </summary>
        public IReadOnlyList<IDisplayParameterContainer> ParameterContainers => parameterInstanceRegistry.GetParameterContainers(base.ParameterSetProvider.ParameterSetControllers);

        internal IDisplayPluginComponentContext ServiceComponentContext { get; private set; }

        public DisplayEnvelopeViewModel(IDisplayPluginComponentContext displayPluginComponentContext, IClientSessionFactory sessionFactory, IClientParameterFactory platformDataFactory, ISessionInstanceRegistry sessionInstanceRegistry, IParameterInstanceRegistry parameterInstanceRegistry)
            : base(displayPluginComponentContext.Logger, displayPluginComponentContext.SignalBus, displayPluginComponentContext.Metrics, displayPluginComponentContext.AtlasEnvironmentInfoProvider, displayPluginComponentContext.DialogProvider, displayPluginComponentContext.ContextMenuManager, displayPluginComponentContext.ShutdownProcessRegistry, displayPluginComponentContext.ActiveDisplayManager, displayPluginComponentContext.DispatcherSchedulerProvider, displayPluginComponentContext.SessionService, displayPluginComponentContext.WorkbookService, displayPluginComponentContext.DisplayPropertiesController, displayPluginComponentContext.ParameterSetProvider, displayPluginComponentContext.ParameterSetProviderCacheService, displayPluginComponentContext.ParameterPropertiesController, displayPluginComponentContext.WindowLoader)
        {
            this.sessionFactory = sessionFactory;
            this.platformDataFactory = platformDataFactory;
            this.sessionInstanceRegistry = sessionInstanceRegistry;
            this.parameterInstanceRegistry = parameterInstanceRegistry;
            // Assigned before SubscribeToDisplayEvents, which reaches the active display manager
            // through this property; reversing the two would dereference null.
            ServiceComponentContext = displayPluginComponentContext;
            SubscribeToDisplayEvents();
        }

        //
        // Summary:
        //     Explicitly marked the provided value type to indicate that this data was queried
        //     (as opposed to defaulted)
        //
        // Returns:
        //     An explicit instance of the provided value type
        public T ReadProperty<T>(T defaultValue, [CallerMemberName] string propertyName = "")
        {
            return GetPropertyValue(defaultValue, propertyName);
        }

        //
        // Summary:
        //     Set the parameters of the display and persisting.
        //
        // Parameters:
        //   value:
        //     The value of the property being written.
        //
        //   propertyName:
        //     The property name
        public void SaveProperty<T>(T value, [CallerMemberName] string propertyName = "")
        {
            SetPropertyValue(value, propertyName);
        }

        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();
            // After the base notification, passes the current ShouldRetrieveData to the letter as
            // its can-render flag.
            DisplayLetterViewModel?.OnCanRenderDisplayChanged(base.ShouldRetrieveData);
        }

        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();
            // No subscription is made when the new container controller is null.
            if (base.CompositeSessionContainerController != null)
            {
                SubscribeToCompositeSessionContainerEvents(base.CompositeSessionContainerController);
            }

            DisplayLetterViewModel?.OnCompositeSessionContainerChanged();
        }

        protected override void OnCompositeSessionContainerChanging()
        {
            base.OnCompositeSessionContainerChanging();
            // Detaches from the controller current at this point, which pairs with the subscribe
            // in OnCompositeSessionContainerChanged to keep the loaded and unloaded handlers on
            // one controller at a time.
            UnsubscribeFromCompositeSessionContainerEvents(base.CompositeSessionContainerController);
        }

        protected override void OnDataPointChanged(ICompositeSessionController compositeSessionController)
        {
            // The controller is mapped to its client-side composite session before the letter's
            // cursor handler receives it.
            ICompositeSession compositeSession = sessionInstanceRegistry.GetCompositeSession(compositeSessionController);
            DisplayLetterViewModel?.OnCursorDataPointChanged(compositeSession);
        }

        protected override void OnDataRangeChanged(ICompositeSessionController compositeSessionController)
        {
            ICompositeSession compositeSession = sessionInstanceRegistry.GetCompositeSession(compositeSessionController);
            DisplayLetterViewModel?.OnSessionTimeRangeChanged(compositeSession);
        }

        protected override void OnDisposeManagedResources()
        {
            // Subscriptions are removed before the letter is disposed, so container and page
            // events no longer forward to it.
            UnsubscribeFromCompositeSessionContainerEvents(base.CompositeSessionContainerController);
            UnSubscribeFromDisplayEvents();
            (DisplayLetterViewModel as IDisposable)?.Dispose();
            base.OnDisposeManagedResources();
        }

        protected override void OnParameterSetControllerAdded(IParameterSetController parameterSetController)
        {
            base.OnParameterSetControllerAdded(parameterSetController);
            // Subscribes before notifying the letter, so parameters added to this set afterwards
            // are forwarded as well.
            SubscribeToParameterSetControllerEvents(parameterSetController);
            DisplayLetterViewModel?.OnParameterContainerAdded(parameterInstanceRegistry.GetParameterContainer(parameterSetController));
        }

        protected override void OnParameterSetControllerRemoved(Guid instanceIdentifier)
        {
            base.OnParameterSetControllerRemoved(instanceIdentifier);
            DisplayLetterViewModel?.OnParameterContainerRemoved(instanceIdentifier);
            UnsubscribeFromParameterSetControllerEvents(instanceIdentifier);
        }

        internal void SetLetter(IDisplayLetterViewModel letterViewModel)
        {
            DisplayLetterViewModel = letterViewModel;
            // The letter must be non-null here, because PostModelProcess reads its runtime type.
            PostModelProcess();
        }

        private void ActiveDisplayManagerActivePageChanged(object sender, ScopeIdentityEventArgs e)
        {
            // Active when the page named in the event is this display's parent scope, e.g. parent
            // identity X with event identity X gives true, while any other page gives false.
            bool isActive = base.ScopeIdentity.ParentIdentity == e.ScopeIdentity.Identity;
            DisplayLetterViewModel?.OnActiveDisplayPageChanged(isActive);
        }

        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            // The factory turns the controller-level arguments into the client-level ones the
            // letter receives.
            OnCompositeSessionLoaded(sessionFactory.CreateCompositeSessionEventArgs(e));
        }

        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            OnCompositeSessionUnLoaded(sessionFactory.CreateCompositeSessionUnloadedEventArgs(e));
        }

        private void OnCompositeSessionLoaded(CompositeSessionEventArgs args)
        {
            DisplayLetterViewModel?.OnCompositeSessionLoaded(args);
        }

        private void OnCompositeSessionUnLoaded(CompositeSessionUnloadedEventArgs args)
        {
            DisplayLetterViewModel?.OnCompositeSessionUnLoaded(args);
        }

        private void OnParameterAdded(ParameterEventArgs args)
        {
            DisplayLetterViewModel?.OnParameterAdded(args);
        }

        private void OnParameterRemoved(ParameterEventArgs args)
        {
            DisplayLetterViewModel?.OnParameterRemoved(args);
        }

        private void ParameterSetController_ParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            OnParameterAdded(platformDataFactory.CreateParameterEventArgs(e));
        }

        private void ParameterSetController_ParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            OnParameterRemoved(platformDataFactory.CreateParameterEventArgs(e));
        }

        private void PostModelProcess()
        {
            // Read from the letter's concrete runtime type, so the plugin class's own
            // DisplayPluginSettingsAttribute decides the parameter cap.
            DisplayPluginSettingsAttribute customAttribute = Attribute.GetCustomAttribute(DisplayLetterViewModel.GetType(), typeof(DisplayPluginSettingsAttribute)) as DisplayPluginSettingsAttribute;
            if (customAttribute != null)
            {
                // Set before Initialise so the cap is in place when the provider initialises;
                // without the attribute the existing maximum stays.
                base.ParameterSetProvider.MaximumNumberOfParameters = customAttribute.ParametersMaxCount;
            }

            // Uses the workbook that is current at this moment.
            base.ParameterSetProvider.Initialise(base.ScopeIdentity, ServiceComponentContext.WorkbookService.CurrentWorkbook, base.Display, true);
        }

        private void SubscribeToCompositeSessionContainerEvents(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController != null)
            {
                compositeSessionContainerController.CompositeSessionLoaded += HandleCompositeSessionLoaded;
                compositeSessionContainerController.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
            }
        }

        private void SubscribeToDisplayEvents()
        {
            ServiceComponentContext.ActiveDisplayManager.ActivePageChanged += ActiveDisplayManagerActivePageChanged;
        }

        private void SubscribeToParameterSetControllerEvents(IParameterSetController parameterSetController)
        {
            if (parameterSetController != null)
            {
                parameterSetController.ParameterControllerAdded += ParameterSetController_ParameterControllerAdded;
                parameterSetController.ParameterControllerRemoved += ParameterSetController_ParameterControllerRemoved;
            }
        }

        private void UnsubscribeFromCompositeSessionContainerEvents(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController != null)
            {
                compositeSessionContainerController.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
                compositeSessionContainerController.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            }
        }

        private void UnSubscribeFromDisplayEvents()
        {
            ServiceComponentContext.ActiveDisplayManager.ActivePageChanged -= ActiveDisplayManagerActivePageChanged;
        }

        private void UnsubscribeFromParameterSetControllerEvents(Guid instanceIdentifier)
        {
            // Found by identifier among the provider's current controllers; when none matches, no
            // handlers are removed.
            IParameterSetController parameterSetController = ParameterSetProvider.ParameterSetControllers.FirstOrDefault((IParameterSetController a) => a.InstanceIdentifier == instanceIdentifier);
            if (parameterSetController != null)
            {
                parameterSetController.ParameterControllerAdded -= ParameterSetController_ParameterControllerAdded;
                parameterSetController.ParameterControllerRemoved -= ParameterSetController_ParameterControllerRemoved;
            }
        }
    }
}
