/*
 * Connects a display's view model to its Display model, to the session set it follows and to its
 * parameter set provider. Settings are read through GetPropertyValue and written through
 * SetPropertyValue, both keyed by the calling property's name. OnInitialised caches the provider
 * and picks the first session set. SetCompositeSessionContainer switches sets later, and both go
 * through ChangeCompositeSessionContainer, which moves the event subscriptions, hands the set to
 * the provider and raises the change hooks. Disposal detaches the handlers and removes the
 * display's entries from the active display manager, the provider cache and the session service.
 */
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Input;
using RENVINIX.Atlas.Api.Presentation.Menu;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace RENVINIX.Atlas.Api.Presentation.ViewModels
{
    /// <summary>
    /// Base for the view model of a display: its settings are read from and written to the
    /// <see cref="Model.Display"/> model (falling back to the workbook's global value), it follows
    /// the session set it is associated with, and it owns the parameter set provider of the display.
    /// Its instance identifier names it to the input command service, so keys pressed in the display
    /// reach the registered key handlers.
    /// </summary>
    public abstract class DisplayViewModelBase : ScopedActiveViewModelBase, IDisplayViewModel, IKeyHandlingSupported
    {
        /// <summary>
        /// NestedDisplays hands out this same collection, so additions and removals by any caller
        /// reach the forwarding handler attached in the constructor.
        /// </summary>
        private readonly ObservableCollection<IDisplayViewModel> nestedDisplays = new ObservableCollection<IDisplayViewModel>();
        /// <summary>
        /// The session set the display follows, or null. It is changed only in
        /// ChangeCompositeSessionContainer, so the event subscriptions always belong to the set
        /// held here.
        /// </summary>
        private ICompositeSessionContainerController compositeSessionContainerController;
        /// <summary>
        /// View names are kept in notifying properties, so a derived display can replace a default
        /// and a bound view sees the change.
        /// </summary>
        private string displayPropertiesViewName = "DefaultDisplayPropertiesView";
        private string parameterPropertiesViewName = "DefaultParameterPropertiesView";
        private bool isParameterSetSynchedWithSession;

        /// <summary>
        /// Stores the services for derived classes and subscribes to the nested display collection
        /// and the provider's controller events from construction on. OnDisposeManagedResources
        /// detaches the same three handlers.
        /// </summary>
        protected DisplayViewModelBase(ILogger logger, ISignalBus signalBus, IAtlasMetrics metrics,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider,
            IContextMenuManager contextMenuManager, IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            ISessionService sessionService, IWorkbookService workbookService,
            IDisplayPropertiesController displayPropertiesController, IParameterSetProvider parameterSetProvider,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController, IWindowLoader windowLoader)
            : base(logger, signalBus, sessionService, contextMenuManager)
        {
            this.Logger = logger;
            this.Metrics = metrics;
            this.AtlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.DialogProvider = dialogProvider;
            this.ShutdownProcessRegistry = shutdownProcessRegistry;
            this.ActiveDisplayManager = activeDisplayManager;
            this.DispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.WorkbookService = workbookService;
            this.DisplayPropertiesController = displayPropertiesController;
            this.ParameterSetProvider = parameterSetProvider;
            this.ParameterSetProviderCacheService = parameterSetProviderCacheService;
            this.ParameterPropertiesController = parameterPropertiesController;
            this.WindowLoader = windowLoader;

            this.nestedDisplays.CollectionChanged += this.HandleNestedDisplaysCollectionChanged;
            this.ParameterSetProvider.ParameterSetControllerAdded += this.HandleParameterSetControllerAdded;
            this.ParameterSetProvider.ParameterSetControllerRemoved += this.HandleParameterSetControllerRemoved;
        }

        /// <summary>
        /// Resolves every service through the component resolver; the logger is named after
        /// <paramref name="className"/>.
        /// </summary>
        protected DisplayViewModelBase(IComponentResolver componentResolver, [CallerFilePath] string className = nameof(DisplayViewModelBase))
            : this(componentResolver.Resolve<ILogger>(new Parameter<string>(className)),
                componentResolver.Resolve<ISignalBus>(),
                componentResolver.Resolve<IAtlasMetrics>(),
                componentResolver.Resolve<IAtlasEnvironmentInfoProvider>(),
                componentResolver.Resolve<IDialogProvider>(),
                componentResolver.Resolve<IContextMenuManager>(),
                componentResolver.Resolve<IShutdownProcessRegistry>(),
                componentResolver.Resolve<IActiveDisplayManager>(),
                componentResolver.Resolve<IDispatcherSchedulerProvider>(),
                componentResolver.Resolve<ISessionService>(),
                componentResolver.Resolve<IWorkbookService>(),
                componentResolver.Resolve<IDisplayPropertiesController>(),
                componentResolver.Resolve<IParameterSetProvider>(),
                componentResolver.Resolve<IParameterSetProviderCacheService>(),
                componentResolver.Resolve<IParameterPropertiesController>(),
                componentResolver.Resolve<IWindowLoader>())
        {
        }

        /// <summary>
        /// Raised by ChangeCompositeSessionContainer after the new set is stored, subscribed and
        /// iconed, and before OnCompositeSessionContainerChanged runs.
        /// </summary>
        public event EventHandler CompositeSessionContainerChanged;

        public event EventHandler<NotifyCollectionChangedEventArgs> NestedDisplaysCollectionChanged;

        /// <summary>
        /// Black unless the display or the workbook holds a value. The setter passes the effective
        /// current value as the old one: with nothing stored (so black), setting black returns
        /// early and writes nothing to the display.
        /// </summary>
        public AtlasColor BackgroundColor
        {
            get => GetPropertyValue(AtlasColors.Black);
            set => SetPropertyValue(BackgroundColor, value);
        }

        public virtual bool CanModifyWindowContextMenu => true;

        public ICompositeSessionContainerController CompositeSessionContainerController => this.compositeSessionContainerController;

        public IDialogProvider DialogProvider { get; }

        /// <summary>
        /// Null when the model isn't a Display; SetCompositeSessionContainer and
        /// FindInitialCompositeSessionContainer allow for that, but the property helpers below need
        /// a Display.
        /// </summary>
        public Display Display => this.Model as Display;

        public string DisplayPropertiesViewName
        {
            get => this.displayPropertiesViewName;
            set => SetProperty(ref this.displayPropertiesViewName, value);
        }

        public bool ForceRemove { get; set; }

        public bool IsParameterSetSynchedWithSession
        {
            get => this.isParameterSetSynchedWithSession;
            set => SetProperty(ref this.isParameterSetSynchedWithSession, value);
        }

        public string Key { get; set; }

        public IList<IDisplayViewModel> NestedDisplays => this.nestedDisplays;

        public string ParameterPropertiesViewName
        {
            get => this.parameterPropertiesViewName;
            set => SetProperty(ref this.parameterPropertiesViewName, value);
        }

        public IParameterSetProvider ParameterSetProvider { get; }

        /// <summary>
        /// Shown unless the display or workbook stores false.
        /// </summary>
        public bool TitleBarVisible
        {
            get => GetPropertyValue(true);
            set => SetPropertyValue(TitleBarVisible, value);
        }

        /// <summary>
        /// Read-only here; null when neither the display nor the workbook holds a mapping name.
        /// </summary>
        public string XAxisMappingName => GetPropertyValue<string>(null);

        /// <summary>
        /// ActiveDisplayManager, ParameterSetProviderCacheService and WorkbookService are also used
        /// by this class; the other services are held for derived displays.
        /// </summary>
        protected IActiveDisplayManager ActiveDisplayManager { get; }

        protected IAtlasEnvironmentInfoProvider AtlasEnvironmentInfoProvider { get; }

        protected IDispatcherSchedulerProvider DispatcherSchedulerProvider { get; }

        protected IDisplayPropertiesController DisplayPropertiesController { get; }

        protected ILogger Logger { get; }

        protected IAtlasMetrics Metrics { get; }

        protected IParameterPropertiesController ParameterPropertiesController { get; }

        protected IParameterSetProviderCacheService ParameterSetProviderCacheService { get; }

        protected IShutdownProcessRegistry ShutdownProcessRegistry { get; }

        protected IWindowLoader WindowLoader { get; }

        protected IWorkbookService WorkbookService { get; }

        public void ForceRefreshCalculatedParameters()
        {
            this.ParameterSetProvider.RefreshCalculatedParameters();
        }

        /// <summary>
        /// The primary window menu is built from the session entries and the secondary one from the
        /// action entries; a derived display can override either.
        /// </summary>
        public virtual IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow()
        {
            return BuildContextMenuItemsForSession();
        }

        public virtual IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow()
        {
            return BuildContextMenuForActions();
        }

        /// <summary>
        /// Associates the display with the session set of the given identifier, or with none for
        /// <see cref="CompositeSessionContainerIdentifier.Empty"/> or an unknown identifier.
        /// </summary>
        public void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceIdentifier, bool shouldRecalculateTimelineVisibility)
        {
            // Matches on instance identifier, so Empty or an identifier no loaded set has leaves
            // controller null and detaches the display. The model number and the session service
            // record are updated before ChangeCompositeSessionContainer raises its hooks, so those
            // hooks already see the saved association.
            var controller = this.SessionService.CompositeSessionContainerControllers
                .FirstOrDefault(c => c.InstanceIdentifier == compositeSessionContainerControllerInstanceIdentifier);

            if (this.Display != null)
            {
                // The result is the number FindInitialCompositeSessionContainer reads when the
                // session service has no set recorded for this scope.
                this.Display.CompositeSessionContainerSetNumber = GetContainerAssociationSetNumber(
                    this.Display.CompositeSessionContainerSetNumber, controller, controller == null);
            }

            // Recorded even when controller is null, unlike in OnInitialised.
            this.SessionService.UpdateCompositeSessionContainerControllerForDisplay(this.ScopeIdentity, controller);
            ChangeCompositeSessionContainer(controller);

            if (shouldRecalculateTimelineVisibility)
            {
                // OnContainerChangedCommand passes true, so a switch made through the display's
                // command also updates the timeline flag of every loaded session.
                this.SessionService.SetAllLoadedSessionsIsOnTimeLine();
            }
        }

        public void SetCompositeSessionEnabled(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isEnabled)
        {
            // For callers that don't need to know whether anything changed.
            SetCompositeSessionEnabled(compositeSessionInstanceIdentifier, isEnabled, out _);
        }

        public void SetCompositeSessionEnabled(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isEnabled, out bool modified)
        {
            // With no associated set the null-conditional gives null, and modified ends false
            // without a lookup.
            var compositeSession = this.compositeSessionContainerController?.CompositeSessions
                .FirstOrDefault(c => c.InstanceIdentifier == compositeSessionInstanceIdentifier);

            // Only a session of the associated set whose state differs is changed.
            modified = compositeSession != null && compositeSession.Enabled != isEnabled;
            if (modified)
            {
                // The set is addressed by the session's Key, not by the instance identifier used
                // to find it. For example, enabling a session that is already enabled leaves
                // modified false and makes no call here.
                this.compositeSessionContainerController.SetEnabled(compositeSession.Key, isEnabled);
            }
        }

        /// <summary>
        /// Unlike SetPropertyValue, this writes every value without comparing it to the current one
        /// and raises a change for each name; it needs a Display.
        /// </summary>
        public void SetDisplayProperties(IEnumerable<ModelProperty> properties)
        {
            foreach (var property in properties)
            {
                this.Display.SetValue(property.PropertyName, property.CurrentValueByType);
                NotifyPropertyChanged(property.PropertyName);
            }
        }

        public void SetParameterPropertiesToPrimaryForCompositeSessions()
        {
            this.ParameterSetProvider.SetParameterPropertiesToPrimaryForEachSession();
        }

        public void ToggleLockedToAssociation()
        {
            this.IsLockedToCurrentAssociation = !this.IsLockedToCurrentAssociation;
        }

        /// <summary>
        /// Reads a display setting: the display's own value, else the value of the same type of
        /// display in the current workbook, else <paramref name="defaultValue"/>.
        /// </summary>
        protected T GetPropertyValue<T>(T defaultValue, [CallerMemberName] string propertyName = "")
        {
            // CallerMemberName makes the key the calling property's name, so BackgroundColor is
            // kept under "BackgroundColor". Renaming such a property changes its key, and values
            // stored under the old name are no longer read.
            return this.Display.GetModelValue(this.WorkbookService.CurrentWorkbook, defaultValue, propertyName);
        }

        /// <summary>
        /// Writes a display setting on the display itself; returns <c>false</c> when the display
        /// already holds that value.
        /// </summary>
        protected bool SetPropertyValue<T>(T value, [CallerMemberName] string propertyName = "")
        {
            // When the display holds no value of its own, or a different one, the value is written
            // and a change raised; the static Equals also handles null on either side.
            if (this.Display.TryGetValue(propertyName, out T current) && Equals(current, value))
            {
                return false;
            }

            this.Display.SetValue(propertyName, value);
            NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Writes a display setting when <paramref name="newValue"/> differs from
        /// <paramref name="oldValue"/>.
        /// </summary>
        protected bool SetPropertyValue<T>(T oldValue, T newValue, [CallerMemberName] string propertyName = "")
        {
            // The properties here pass their getter as oldValue, which is the effective value and
            // may come from the workbook or the default. A match skips the write even when the
            // display itself stores nothing.
            if (Equals(oldValue, newValue))
            {
                return false;
            }

            return SetPropertyValue(newValue, propertyName);
        }

        protected Color GetPropertyColorValue(Color defaultValue, [CallerMemberName] string propertyName = "")
        {
            // The model stores its own colour type, so the media colour is converted on the way in
            // and back on the way out.
            return GetPropertyValue(defaultValue.ToAtlasColor(), propertyName).ToMediaColor();
        }

        protected bool SetPropertyColorValue(Color oldValue, Color newValue, [CallerMemberName] string propertyName = "")
        {
            // Compares the media colours first; SetPropertyValue then compares again against the
            // display's own stored value.
            if (oldValue == newValue)
            {
                return false;
            }

            return SetPropertyValue(newValue.ToAtlasColor(), propertyName);
        }

        /// <summary>
        /// Called after the associated session set has been replaced.
        /// </summary>
        protected virtual void OnCompositeSessionContainerChanged()
        {
        }

        /// <summary>
        /// Called before the associated session set is replaced, while the old one is still
        /// <see cref="CompositeSessionContainerController"/>.
        /// </summary>
        protected virtual void OnCompositeSessionContainerChanging()
        {
        }

        /// <summary>
        /// Called when the cursor point of the primary session of the set changes.
        /// </summary>
        protected virtual void OnDataPointChanged(ICompositeSessionController compositeSessionController)
        {
        }

        /// <summary>
        /// Called when the time base of a session of the set changes.
        /// </summary>
        protected virtual void OnDataRangeChanged(ICompositeSessionController compositeSessionController)
        {
        }

        /// <summary>
        /// Called from the provider's ParameterSetControllerAdded event, which stays subscribed
        /// from construction until disposal.
        /// </summary>
        protected virtual void OnParameterSetControllerAdded(IParameterSetController parameterSetController)
        {
        }

        /// <summary>
        /// Receives only the removed controller's instance identifier, taken from the event's
        /// controller.
        /// </summary>
        protected virtual void OnParameterSetControllerRemoved(Guid instanceIdentifier)
        {
        }

        protected override void ProcessModel()
        {
            // The base processing runs first; the provider then gets the scope identity, the
            // current workbook and Display.
            base.ProcessModel();

            this.ParameterSetProvider.Initialise(this.ScopeIdentity, this.WorkbookService.CurrentWorkbook, this.Display);
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();

            // The provider is cached under the scope identity before a set is chosen, and
            // OnDisposeManagedResources removes it under the same identity.
            this.ParameterSetProviderCacheService.AddParameterSetProviderToCache(this.ParameterSetProvider, this.ScopeIdentity);

            var controller = FindInitialCompositeSessionContainer();
            // Only a found set is recorded with the session service. When both the found set and
            // the held one are null, ChangeCompositeSessionContainer returns at once, so no icon
            // is set and no hooks run.
            if (controller != null)
            {
                this.SessionService.UpdateCompositeSessionContainerControllerForDisplay(this.ScopeIdentity, controller);
            }

            ChangeCompositeSessionContainer(controller);
        }

        protected override void OnContainerChangedCommand(CompositeSessionContainerIdentifier containerIdentifier)
        {
            SetCompositeSessionContainer(containerIdentifier, true);
        }

        protected override void OnToggleLockedToAssociationCommand()
        {
            ToggleLockedToAssociation();
        }

        /// <summary>
        /// Only becoming active is reported; losing activity leaves the active display manager as
        /// it is here.
        /// </summary>
        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // While the property grid suppresses it, activating its window does not make another
            // display the active one.
            if (this.IsActive && !IsActiveSuppressor.Suppress)
            {
                this.ActiveDisplayManager.SetActiveDisplay(this);
            }
        }

        /// <summary>
        /// ChangeCompositeSessionContainer and HandleSetColorChanged call this, using
        /// DefaultIconImageColor when there is no set or the set gives no colour.
        /// </summary>
        protected override void SetIcon(AtlasColor color)
        {
            this.ImageSource = IconGenerator.CreateSessionTagIcon(color);
        }

        protected override void OnDisposeManagedResources()
        {
            // Only the handlers are detached here; the change hooks are not called while disposing.
            UnsubscribeFromCompositeSessionContainerEvents();
            this.nestedDisplays.CollectionChanged -= this.HandleNestedDisplaysCollectionChanged;
            this.ParameterSetProvider.ParameterSetControllerAdded -= this.HandleParameterSetControllerAdded;
            this.ParameterSetProvider.ParameterSetControllerRemoved -= this.HandleParameterSetControllerRemoved;

            // With no scope identity there is nothing registered under it, so the three removals
            // are skipped.
            if (this.ScopeIdentity != null)
            {
                this.ActiveDisplayManager.RemoveActiveDisplay(this.ScopeIdentity);
                this.ParameterSetProviderCacheService.RemoveCachedParameterSetProvider(this.ScopeIdentity);
                this.SessionService.RemoveCompositeSessionContainerControllerForDisplay(this.ScopeIdentity);
            }

            // Base disposal runs last, after this class has let go of what it registered.
            base.OnDisposeManagedResources();
        }

        private void ChangeCompositeSessionContainer(ICompositeSessionContainerController controller)
        {
            // The same reference means no change, so no hooks, events or icon updates run; this
            // also covers null replacing null.
            if (ReferenceEquals(this.compositeSessionContainerController, controller))
            {
                return;
            }

            OnCompositeSessionContainerChanging();
            // This must run before the field is replaced, because
            // UnsubscribeFromCompositeSessionContainerEvents works on the field: run later, it
            // would detach from the new set and leave the old one calling the handlers.
            UnsubscribeFromCompositeSessionContainerEvents();

            this.compositeSessionContainerController = controller;
            this.ParameterSetProvider.CompositeSessionContainerController = controller;

            if (controller != null)
            {
                // Both timebase events go to the same handler, so OnDataRangeChanged runs for
                // primary and secondary sessions alike, while point changes come from the primary
                // session only.
                controller.PrimaryCompositeSessionPointChanged += this.HandlePointChanged;
                controller.PrimaryCompositeSessionTimebaseChanged += this.HandleTimebaseChanged;
                controller.SecondaryCompositeSessionTimebaseChanged += this.HandleTimebaseChanged;
                controller.SetColorChanged += this.HandleSetColorChanged;
            }

            // With no set, the null-conditional gives null and DefaultIconImageColor is used. With
            // a set, the set picks the colour and gets the default as its fallback.
            SetIcon(controller?.GetContainerIconColor(DefaultIconImageColor) ?? DefaultIconImageColor);
            NotifyPropertyChanged(nameof(this.CompositeSessionContainerController));
            this.CompositeSessionContainerChanged?.Invoke(this, EventArgs.Empty);
            OnCompositeSessionContainerChanged();
        }

        /// <summary>
        /// The set already recorded for this display, else the one its model names: none, the set
        /// with the saved set number, or by default the active set (the lowest-numbered when none
        /// is active).
        /// </summary>
        private ICompositeSessionContainerController FindInitialCompositeSessionContainer()
        {
            // A set the session service already records for this scope wins over whatever number
            // the model holds.
            var controller = this.SessionService.GetCompositeSessionContainerControllerForDisplay(this.ScopeIdentity);
            if (controller != null || this.Display == null)
            {
                return controller;
            }

            var setNumber = this.Display.CompositeSessionContainerSetNumber;
            if (setNumber == ContainerAssociationNone)
            {
                return null;
            }

            var controllers = this.SessionService.CompositeSessionContainerControllers;
            // Example: with sets numbered 2 and 5 and none active, the default picks set 2. A
            // saved number of 5 picks set 5, and a saved 7 with no such set gives null.
            return setNumber == ContainerAssociationDefault
                ? controllers.FirstOrDefault(c => c.IsActive) ?? controllers.OrderBy(c => c.SetNumber).FirstOrDefault()
                : controllers.FirstOrDefault(c => c.SetNumber == setNumber);
        }

        private void UnsubscribeFromCompositeSessionContainerEvents()
        {
            // A null field means there is no set to detach from.
            if (this.compositeSessionContainerController != null)
            {
                this.compositeSessionContainerController.PrimaryCompositeSessionPointChanged -= this.HandlePointChanged;
                this.compositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged -= this.HandleTimebaseChanged;
                this.compositeSessionContainerController.SecondaryCompositeSessionTimebaseChanged -= this.HandleTimebaseChanged;
                this.compositeSessionContainerController.SetColorChanged -= this.HandleSetColorChanged;
            }
        }

        private void HandleNestedDisplaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised again with this view model as the sender instead of the collection.
            this.NestedDisplaysCollectionChanged?.Invoke(this, e);
        }

        private void HandleParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            OnParameterSetControllerAdded(e.ParameterSetController);
        }

        private void HandleParameterSetControllerRemoved(object sender, ParameterSetControllerEventArgs e)
        {
            OnParameterSetControllerRemoved(e.ParameterSetController.InstanceIdentifier);
        }

        private void HandlePointChanged(object sender, PointChangedEventArgs e)
        {
            // The sender is passed on as a composite session controller; a sender of any other
            // type arrives as null.
            OnDataPointChanged(sender as ICompositeSessionController);
        }

        private void HandleSetColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // The handler is attached only while a set is held, so the field is set here. The
            // colour is asked from the held set rather than taken from the event's values.
            SetIcon(this.compositeSessionContainerController.GetContainerIconColor(DefaultIconImageColor));
        }

        private void HandleTimebaseChanged(object sender, TimebaseChangedEventArgs e)
        {
            // As with point changes, a sender that isn't a composite session controller arrives as
            // null.
            OnDataRangeChanged(sender as ICompositeSessionController);
        }
    }
}
