/*
 * Keeps the parameter browser in step with the active display. It works out which composite
 * session container the display uses, rebuilds a tree of parameter groups from that container, and
 * builds a flat list of parameters from the selected group and three type switches. A free-text
 * search then narrows that list into FilteredParameters. Control comes in from display-manager and
 * session-service events, from SessionLoaded and SessionUnloaded signals on the signal bus, and
 * from the property setters. Most of these paths end in Refresh, which rebuilds the groups, or
 * RefreshParameters, which rebuilds the list and then filters it. A group rebuild that resets the
 * selection also re-runs RefreshParameters through the SelectedParameterGroup setter. Filtering
 * runs on the background dispatcher and presenter lookup runs on the UI dispatcher, so each of the
 * three shared lists has its own lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Attaches handlers to the display manager, the session service and the last active display,
    /// and holds signal-bus subscriptions; OnDisposeManagedResources releases all of them.
    /// </summary>
    internal sealed class ParameterBrowserController : DisposableBase, IParameterBrowserController
    {
        #region Constants

        /// <summary>
        /// Used only as the window of the throttle that resynchronises parameter groups after
        /// session parameter changes; the constructor converts it with TimeSpan.FromMilliseconds.
        /// </summary>
        private const double MinimumConfigurationUpdateInterval = 4000; //magic number, 4 seconds

        #endregion

        #region Fields

        /// <summary>
        /// Each lock guards one list field. The property getters and setters take it so that a
        /// UI-thread reader and the background filter always see a whole list reference, never one
        /// that is half replaced.
        /// </summary>
        private readonly object filteredParametersUpdateLock = new object();
        private readonly object parameterGroupUpdateLock = new object();
        private readonly object parametersUpdateLock = new object();
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly CompositeDisposable compositeDisposable = new CompositeDisposable();
        private readonly IConfigurationService configurationService;
        private readonly IInvalidateThrottle<Action> configurationUpdateThrottle;
        private readonly ILogger logger;
        private readonly IAtlasMetrics metrics;
        private readonly IParameterFilterService parameterFilterService;
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISelectedParameterPresenterController selectedParameterViewController;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Created once in the constructor and added again to each group rebuild while the
        /// show-unassigned setting is true, so the same instance appears in every tree.
        /// </summary>
        private readonly IParameterGroup unassignedGroup;
        private IReadOnlyList<IParameterSet> filteredParameters;
        private string filterText;
        private IDisplayViewModel lastActiveDisplay;
        private IReadOnlyList<IParameterGroup> parameterGroups;
        private IReadOnlyList<IParameterSet> parameters;
        private ICompositeSessionContainerController selectedCompositeSessionContainerController;
        private ICompositeSessionController selectedCompositeSessionController;
        private IParameterGroup selectedParameterGroup;
        private ISelectedParameterPresenterInstanceInfo selectedParameterPresenterInstance;
        /// <summary>
        /// The three type switches are read from configuration at construction and are written back
        /// through WriteSetting whenever a setter changes them.
        /// </summary>
        private bool showFunctions;
        private bool showSlowRowParameters;
        private bool showVirtualParameters;

        #endregion

        #region Constructors

        public ParameterBrowserController(ILogger logger,
                                          IAtlasMetrics metrics,
                                          ISignalBus signalBus,
                                          IActiveDisplayManager activeDisplayManager,
                                          IParameterSetProviderCacheService parameterSetProviderCacheService,
                                          ISessionService sessionService,
                                          IConfigurationService configurationService,
                                          ISelectedParameterPresenterController selectedParameterViewController,
                                          IDispatcherSchedulerProvider schedulerProvider,
                                          IInvalidateThrottleFactory invalidateThrottleFactory, IParameterFilterService parameterFilterService)
        {
            this.logger = logger;
            this.metrics = metrics;
            this.signalBus = signalBus;
            this.activeDisplayManager = activeDisplayManager;
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.sessionService = sessionService;
            this.configurationService = configurationService;
            this.selectedParameterViewController = selectedParameterViewController;
            this.schedulerProvider = schedulerProvider;
            this.parameterFilterService = parameterFilterService;

            // The lists start empty rather than null, so the filter and the identifier lookup can
            // enumerate them before the first refresh.
            ParameterGroups = new ObservableCollection<IParameterGroup>();
            FilteredParameters = new List<IParameterSet>();
            Parameters = new List<IParameterSet>();
            filterText = string.Empty;

            // The throttle's handler simply invokes whatever action was posted, so a call like
            // Post(SynchroniseParameterGroups) ends up running that method once the throttle lets
            // it through.
            configurationUpdateThrottle = invalidateThrottleFactory.Create<Action>(action => ThrottledRefresh(action), TimeSpan.FromMilliseconds(MinimumConfigurationUpdateInterval));

            // The same resource string is passed as both constructor arguments; IsEmpty is set to
            // false.
            unassignedGroup = new ParameterGroup(PlatformResources.ParameterGroupIdentifierUnassigned, PlatformResources.ParameterGroupIdentifierUnassigned) { IsEmpty = false };

            // Defaults are registered before InitialiseSettings reads the settings, and all
            // handlers are wired before the first RefreshParametersForActiveDisplay, which chooses
            // the initial container, groups and presenter.
            RegisterDefaultSettings();
            SubscribeToSignals();
            SubscribeToEvents();
            InitialiseSettings();

            RefreshParametersForActiveDisplay();
        }

        #endregion

        #region Interface: IParameterBrowserController

        public event EventHandler FilteredParametersChanged;

        public event EventHandler ParameterTypeFilterChanged;

        public event EventHandler<ParameterBrowserRefreshEventArgs> Refreshed;

        public event EventHandler SelectedCompositeSessionContainerControllerChanged;

        public event EventHandler SelectedCompositeSessionControllerChanged;

        public event EventHandler SelectedParameterGroupChanged;

        public event EventHandler SelectedParameterPresenterInstanceChanged;

        public event EventHandler ParameterGroupsSynchronised;

        public event EventHandler ParametersRefreshed;

        /// <summary>
        /// Replaced from the background dispatcher in RefreshParameterFilter and read by consumers
        /// on other threads, hence the lock around both accessors.
        /// </summary>
        public IReadOnlyList<IParameterSet> FilteredParameters
        {
            get
            {
                lock (filteredParametersUpdateLock)
                {
                    return filteredParameters;
                }
            }
            private set
            {
                lock (filteredParametersUpdateLock)
                {
                    filteredParameters = value;
                }
            }
        }

        public string FilterText
        {
            get => filterText;
            set
            {
                // Plain string equality, so assigning the same text does not start another
                // background filter pass.
                if (filterText == value)
                {
                    return;
                }

                filterText = value;
                OnFilterTextChanged();
            }
        }

        /// <summary>
        /// Moves the PropertyChanged handler from the old display to the new one. Only the current
        /// display's ScopeIdentity changes can then trigger a refresh, and setting null detaches it
        /// completely.
        /// </summary>
        private IDisplayViewModel LastActiveDisplay
        {
            get => lastActiveDisplay;
            set
            {
                // The static object.Equals handles a null on either side, so switching to or from
                // no display needs no extra checks.
                if (Equals(lastActiveDisplay, value))
                {
                    return;
                }

                if (lastActiveDisplay != null)
                {
                    lastActiveDisplay.PropertyChanged -= DisplayViewModelScopeIdentityChanged;
                }

                lastActiveDisplay = value;

                if (lastActiveDisplay != null)
                {
                    lastActiveDisplay.PropertyChanged += DisplayViewModelScopeIdentityChanged;
                }
            }
        }

        public IReadOnlyList<IParameterGroup> ParameterGroups
        {
            get
            {
                lock (parameterGroupUpdateLock)
                {
                    return parameterGroups;
                }
            }
            private set
            {
                lock (parameterGroupUpdateLock)
                {
                    parameterGroups = value;
                }
            }
        }

        /// <summary>
        /// Rebuilt synchronously by RefreshParametersInternal. It is read by the background filter
        /// and by AddParameterByIdentifier, which holds the same lock while it searches.
        /// </summary>
        internal IReadOnlyList<IParameterSet> Parameters
        {
            get
            {
                lock (parametersUpdateLock)
                {
                    return parameters;
                }
            }
            set
            {
                lock (parametersUpdateLock)
                {
                    parameters = value;
                }
            }
        }

        public ICompositeSessionContainerController SelectedCompositeSessionContainerController
        {
            get => selectedCompositeSessionContainerController;
            // Raises the change event but does not refresh anything; callers that change the
            // container call Refresh themselves.
            private set
            {
                if (selectedCompositeSessionContainerController == value)
                {
                    return;
                }

                selectedCompositeSessionContainerController = value;
                SelectedCompositeSessionContainerControllerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ICompositeSessionController SelectedCompositeSessionController
        {
            get => selectedCompositeSessionController;
            // Changing the session controller rebuilds the groups immediately through Refresh; an
            // equal value does nothing.
            set
            {
                if (selectedCompositeSessionController == value)
                {
                    return;
                }

                selectedCompositeSessionController = value;
                SelectedCompositeSessionControllerChanged?.Invoke(this, EventArgs.Empty);

                Refresh();
            }
        }

        public IParameterGroup SelectedParameterGroup
        {
            get => selectedParameterGroup;
            // A new value raises SelectedParameterGroupChanged and then rebuilds the parameters,
            // through OnSelectedParameterGroupChanged.
            set
            {
                if (selectedParameterGroup == value)
                {
                    return;
                }

                selectedParameterGroup = value;
                OnSelectedParameterGroupChanged();
            }
        }

        public ISelectedParameterPresenterInstanceInfo SelectedParameterPresenterInstance
        {
            get => selectedParameterPresenterInstance;
            private set
            {
                if (selectedParameterPresenterInstance == value)
                {
                    return;
                }

                selectedParameterPresenterInstance = value;
                SelectedParameterPresenterInstanceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ShowFunctions
        {
            get => showFunctions;
            // Each type switch follows the same path: raise ParameterTypeFilterChanged, persist
            // the value under its own setting name, then rebuild Parameters and queue a new filter
            // pass.
            set
            {
                if (showFunctions == value)
                {
                    return;
                }

                showFunctions = value;
                OnShowParameterTypeChanged(PlatformResources.SettingShowFunctions, value);
            }
        }

        public bool ShowSlowRowParameters
        {
            get => showSlowRowParameters;
            set
            {
                if (showSlowRowParameters == value)
                {
                    return;
                }

                showSlowRowParameters = value;
                OnShowParameterTypeChanged(PlatformResources.SettingShowSlowRowParameters, value);
            }
        }

        public bool ShowVirtualParameters
        {
            get => showVirtualParameters;
            set
            {
                if (showVirtualParameters == value)
                {
                    return;
                }

                showVirtualParameters = value;
                OnShowParameterTypeChanged(PlatformResources.SettingShowVirtualParameters, value);
            }
        }

        public void AddParameters(IEnumerable<IParameterSet> parameterSets)
        {
            // When a presenter is selected and cannot add to its display, the sets are broadcast
            // as a ParametersAdding signal instead of going to a provider; with no presenter
            // selected, the provider path is used.
            var presenterInstance = SelectedParameterPresenterInstance;
            if (presenterInstance != null && !presenterInstance.CanAddParametersToDisplay)
            {
                signalBus.Send(new ParametersAdding(parameterSets));
                return;
            }

            // With no active display there is nowhere to add the parameters, so the request is
            // dropped without logging.
            var activeDisplayScopeIdentity = activeDisplayManager.GetActiveDisplayScopeIdentity();
            if (activeDisplayScopeIdentity == null)
            {
                return;
            }

            // The provider is looked up by the active display's scope identity in the cache
            // service; if none is cached, the request is only logged.
            var parameterSetProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(activeDisplayScopeIdentity);
            if (parameterSetProvider == null)
            {
                logger.Information("Parameter browser was unable to find Parameter Set Provider associated with the active scope identity.");
                return;
            }

            parameterSetProvider.AddParameterSets(parameterSets);
        }

        /// <summary>
        /// Uses the same scope and provider lookup as AddParameters but ignores the selected
        /// presenter. It returns false when there is no active scope or no cached provider, and
        /// otherwise returns the provider's own flag.
        /// </summary>
        public bool CanAddParameters()
        {
            var activeDisplayScopeIdentity = activeDisplayManager.GetActiveDisplayScopeIdentity();
            if (activeDisplayScopeIdentity == null)
            {
                return false;
            }

            var parameterSetProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(activeDisplayScopeIdentity);
            if (parameterSetProvider == null)
            {
                logger.Information("Parameter browser was unable to find Parameter Set Provider associated with the active scope identity.");
                return false;
            }
            return parameterSetProvider.CanAddParameters;
        }

        /// <summary>
        /// Takes the container once, rebuilds the group tree from it and raises Refreshed with that
        /// container. Parameters are rebuilt here only if the group rebuild resets the selected
        /// group.
        /// </summary>
        public void Refresh()
        {
            var compositeSessionContainerController = SelectedCompositeSessionContainerController;

            RefreshParameterGroups(compositeSessionContainerController);
            NotifyRefreshed();
        }

        /// <summary>
        /// Parameters is rebuilt synchronously, but filtering is only queued on the background
        /// dispatcher. ParametersRefreshed therefore fires before FilteredParameters changes, and
        /// FilteredParametersChanged follows later.
        /// </summary>
        public void RefreshParameters()
        {
            RefreshParametersInternal();
            RefreshParameterFilter();
            ParametersRefreshed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The container is set first and then the session controller; a changed controller runs
        /// Refresh from its setter, and the groups are then rebuilt once more from the given
        /// container.
        /// </summary>
        public void RefreshParameters(ICompositeSessionContainerController compositeSessionContainerController, ICompositeSessionController compositeSessionController)
        {
            SelectedCompositeSessionContainerController = compositeSessionContainerController;
            SelectedCompositeSessionController = compositeSessionController;

            RefreshParameterGroups(compositeSessionContainerController);
            NotifyRefreshed();
        }

        /// <summary>
        /// The body runs later on the UI dispatcher, using the scope identity and identifier
        /// captured now. If no presenter content exists for the scope,
        /// SelectedParameterPresenterInstance stays null and nothing is added.
        /// </summary>
        public void UpdateSelectedParameterListFromScopeIdentity(IScopeIdentity scopeIdentity, string parameterIdentifier = null)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                SelectedParameterPresenterInstance = selectedParameterViewController.GetContent(scopeIdentity);
                if (SelectedParameterPresenterInstance == null)
                {
                    return;
                }

                SelectedParameterPresenterInstance.ViewModel.SetParameters(scopeIdentity);

                // Perform a quick add if required.
                if (parameterIdentifier != null)
                {
                    // Runs only after the presenter instance has been set, so AddParameters sees
                    // that presenter's CanAddParametersToDisplay flag.
                    AddParameterByIdentifier(parameterIdentifier);
                }
            });
        }

        #endregion

        #region Disposable

        /// <summary>
        /// Event handlers are detached first, then the throttle and the signal subscriptions are
        /// disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            configurationUpdateThrottle.Dispose();
            compositeDisposable.Dispose();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the first parameter whose Identifier matches exactly. An unknown identifier adds
        /// nothing, and AddParameters is called outside the lock so that it never runs while the
        /// list is locked.
        /// </summary>
        private void AddParameterByIdentifier(string identifier)
        {
            IParameterSet requestedParameter;

            lock (parametersUpdateLock)
            {
                requestedParameter = parameters.FirstOrDefault(x => x.Identifier == identifier);

                if (requestedParameter == null)
                {
                    return;
                }
            }

            AddParameters(new List<IParameterSet> { requestedParameter });
        }

        /// <summary>
        /// Reacts only to ScopeIdentity changes, and only when the sender is still the display that
        /// LastActiveDisplay tracks.
        /// </summary>
        private void DisplayViewModelScopeIdentityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IScopedActiveViewModel.ScopeIdentity))
            {
                return;
            }

            var displayViewModel = (IDisplayViewModel)sender;
            if (displayViewModel == null || !Equals(displayViewModel, lastActiveDisplay))
            {
                return;
            }

            RefreshParametersForActiveDisplay();
        }

        /// <summary>
        /// Callers must make sure both the container and the selected group are non-null.
        /// RefreshParametersInternal checks both before calling this.
        /// </summary>
        private IEnumerable<IParameterSet> GetParametersForCurrentSelection()
        {
            IEnumerable<IParameterSet> result;
            if (ShowAllGroups())
            {
                // Find all parameters in the current composite session container
                result = SelectedCompositeSessionContainerController.Parameters;
            }
            else
            {
                // Find all parameters in the current selected group and its child groups.
                result = SelectedCompositeSessionContainerController.GetParametersForGroup(SelectedParameterGroup.Identifier);
            }

            return result;
        }

        /// <summary>
        /// Every item in Parameters must implement IParameterSetSearch, or Cast throws while the
        /// list is being built.
        /// </summary>
        private IReadOnlyList<IParameterSet> GetParametersFromSearch()
        {
            var parameterSearchItems = Parameters.Cast<IParameterSetSearch>().ToList();

            // A trailing "-" asks for ascending order by name and a trailing "+" for descending
            // order; the marker is trimmed off before the search runs. For example, "speed+"
            // searches for "speed" and sorts the results from Z to A.
            var orderAcending = filterText.EndsWith("-", StringComparison.InvariantCulture);
            var orderDescending = filterText.EndsWith("+", StringComparison.InvariantCulture);

            // The "-" is trimmed first, so "abc+-" becomes "abc". In "abc-+" only the "+" is
            // trimmed, which leaves "abc-" as the search text.
            var searchText = filterText.TrimEnd('-').TrimEnd('+');

            var searchResult =
                parameterFilterService
                    .Search(searchText, parameterSearchItems)
                    .Cast<IParameterSet>();

            // With no order marker, the results keep the order returned by the filter service.
            return orderDescending || orderAcending
                       ? orderDescending
                             ? searchResult
                                   .OrderByDescending(parameterSet => parameterSet.Name).ToList()
                             : searchResult.OrderBy(parameterSet => parameterSet.Name).ToList()
                       : searchResult.ToList();
        }

        /// <summary>
        /// Returns false only when a value is stored and that value is false. A missing setting
        /// counts as true, which matches the registered defaults.
        /// </summary>
        private bool GetSettingValue(string settingName)
        {
            return !configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, settingName, out var settingValue) || settingValue;
        }

        /// <summary>
        /// A change to no display is logged and ignored, so the browser keeps showing the previous
        /// display's parameters.
        /// </summary>
        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs eventArgs)
        {
            if (eventArgs.ScopeIdentity == null)
            {
                logger.Trace("Parameter browser received active display changed to NULL");
                return;
            }

            logger.Trace("Parameter browser received active display changed for display : {0} ({1})", eventArgs.ScopeIdentity.Identity,
                eventArgs.ScopeIdentity.Guid.ToString());
            RefreshParametersForActiveDisplay();
        }

        private void HandleActiveDisplayRemoved(object sender, EventArgs eventArgs)
        {
            logger.Trace("Parameter browser responding to active display removed.");

            //We want to refresh what we're looking at (the default views, or whatever is left).
            RefreshParametersForActiveDisplay();
        }

        /// <summary>
        /// Session parameter changes are not handled at once; they are posted to the throttle,
        /// which later runs SynchroniseParameterGroups.
        /// </summary>
        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs eventArgs)
        {
            configurationUpdateThrottle.Post(SynchroniseParameterGroups);
        }

        private void HandleDisplayCompositeSessionContainerChanged(object sender, DisplayCompositeSessionContainerChangedEventArgs eventArgs)
        {
            RefreshParametersForActiveDisplay();
        }

        /// <summary>
        /// Refresh runs on every load. The selected container is re-resolved from the active
        /// display only when the load targeted the container that is already selected.
        /// </summary>
        private void HandleSessionLoaded(SessionLoaded payload)
        {
            var loadedCompositeSession = payload.Data.CompositeSessionContainerController;
            if (SelectedCompositeSessionContainerController != null && SelectedCompositeSessionContainerController.InstanceIdentifier == loadedCompositeSession.InstanceIdentifier)
            {
                // We are loading into the composite session container that was originally selected. We take this as a
                // sign that we should blow away that selection, and take the newly associated composite session that is 
                // selected by the composite session setup presenters.
                SelectedCompositeSessionContainerController = sessionService.GetCompositeSessionContainerControllerForDisplay(activeDisplayManager.GetActiveDisplayScopeIdentity());
            }

            Refresh();
        }

        private void HandleSessionUnloaded(SessionUnloaded payload)
        {
            // The payload can be one of two things.
            // If it was a "new" session, the session container identifier will be empty, and we've got to check whether the selected composite session it matches the session 
            // laid down by the new session. So we always refresh.
            var clearingSelection = payload.Data.CompositeSessionContainerInstanceIdentifier == CompositeSessionContainerIdentifier.Empty;
            if (!clearingSelection)
            {
                // This is an existing session. We need to see if the session that was unloaded matches the composite 
                // session container that is selected. If it does, we then take the currently selected session, which 
                // will be the session associated with the display that's being shown.
                if (SelectedCompositeSessionContainerController != null && SelectedCompositeSessionContainerController.InstanceIdentifier == payload.Data.CompositeSessionContainerInstanceIdentifier)
                {
                    SelectedCompositeSessionContainerController = sessionService.GetCompositeSessionContainerControllerForDisplay(activeDisplayManager.GetActiveDisplayScopeIdentity());
                }
            }

            // Refresh runs for both kinds of unload, whether or not the selection changed.
            Refresh();
        }

        /// <summary>
        /// Writes the backing fields directly rather than the properties, so construction neither
        /// writes the settings back nor rebuilds the parameters; ParameterTypeFilterChanged is
        /// raised once afterwards.
        /// </summary>
        private void InitialiseSettings()
        {
            showSlowRowParameters = GetSettingValue(PlatformResources.SettingShowSlowRowParameters);
            showVirtualParameters = GetSettingValue(PlatformResources.SettingShowVirtualParameters);
            showFunctions = GetSettingValue(PlatformResources.SettingShowFunctions);

            ParameterTypeFilterChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyRefreshed()
        {
            var args = new ParameterBrowserRefreshEventArgs(SelectedCompositeSessionContainerController);
            Refreshed?.Invoke(this, args);
        }

        private void OnFilterTextChanged()
        {
            RefreshParameterFilter();
        }

        /// <summary>
        /// Listeners see the new group before the parameter list has been rebuilt for it.
        /// </summary>
        private void OnSelectedParameterGroupChanged()
        {
            SelectedParameterGroupChanged?.Invoke(this, EventArgs.Empty);
            RefreshParameters(); //we want to refresh parameters whenever a group is selected, to make sure that our
                                 //parameters is up-to-date with the group (e.g., flat view)
        }

        private void OnShowParameterTypeChanged(string settingName, bool value)
        {
            ParameterTypeFilterChanged?.Invoke(this, EventArgs.Empty);
            WriteSetting(settingName, value);

            RefreshParameters();
        }

        /// <summary>
        /// Work is queued on the background dispatcher and reads FilterText and Parameters when it
        /// runs, not when it is queued. Empty or null text gives all parameters sorted by name in
        /// ascending order. FilteredParametersChanged is raised on that background thread.
        /// </summary>
        private void RefreshParameterFilter()
        {
            Scheduler.Schedule(schedulerProvider.BackgroundDispatcher, () =>
            {
                using (metrics.GetMetricTimer(MetricDefinitions.ParameterSelectionFiltering))
                {
                    var parameterSets = !string.IsNullOrEmpty(FilterText)
                                            ? GetParametersFromSearch()
                                            : Parameters.OrderBy(parameterSet => parameterSet.Name).ToList();

                    FilteredParameters = parameterSets;

                    FilteredParametersChanged?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// A null container gives an empty tree. The All group is still created, and the selection
        /// resets to it, because it has no child groups.
        /// </summary>
        private void RefreshParameterGroups(ICompositeSessionContainerController compositeSessionContainerController)
        {
            using (metrics.GetMetricTimer(MetricDefinitions.RefreshParameterGroups))
            {
                var newParameterGroups = new ObservableCollection<IParameterGroup>();

                // A new All group is built on every rebuild, marked as selected and not empty.
                var allParameterGroup = new ParameterGroup(PlatformResources.ParameterGroupIdentifierAllGroups, PlatformResources.ParameterGroupIdentifierAllGroups) { IsEmpty = false, IsSelected = true };

                if (compositeSessionContainerController != null)
                {
                    allParameterGroup.IsExpanded = true;
                    allParameterGroup.Add(compositeSessionContainerController.ParameterGroups);
                    newParameterGroups.Add(allParameterGroup);

                    // Unlike GetSettingValue, a missing value here hides the unassigned group; the
                    // default registered as true normally makes the value present.
                    if (configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, PlatformResources.SettingShowUnassignedGroup, out var showUnassignedGroup))
                    {
                        if (showUnassignedGroup)
                        {
                            newParameterGroups.Add(unassignedGroup);
                        }
                    }
                }

                // The lock is held across the swap and the selection check. The ParameterGroups
                // setter takes the same Monitor again, and any parameter refresh set off by the
                // selection also runs inside this lock.
                lock (parameterGroupUpdateLock)
                {
                    ParameterGroups = newParameterGroups;

                    var noParameterGroupSelected = SelectedParameterGroup == null;
                    // The selection resets to All when nothing is selected, when the new tree is
                    // empty, or when the selected group has no child groups while the new tree has
                    // some. For example, a leaf group is reset when the new tree has 3 top-level
                    // groups, but a group with 2 child groups is kept.
                    var currentGroupHasNoGrandChildren = SelectedParameterGroup != null && SelectedParameterGroup.ParameterGroups.Count == 0 && allParameterGroup.ParameterGroups.Count > 0;
                    var newParameterGroupHasNoChildren = allParameterGroup.ParameterGroups.Count == 0;

                    var resetGroupToAll = noParameterGroupSelected || currentGroupHasNoGrandChildren || newParameterGroupHasNoChildren;

                    if (resetGroupToAll)
                    {
                        // The All group is a new instance each time, so this reference always
                        // differs from the previous selection. The setter therefore always raises
                        // SelectedParameterGroupChanged and rebuilds the parameters.
                        SelectedParameterGroup = allParameterGroup;
                    }
                }
            }
        }

        /// <summary>
        /// Updating LastActiveDisplay also moves the ScopeIdentity subscription. With no active
        /// display, both the container and the scope identity passed on are null.
        /// </summary>
        private void RefreshParametersForActiveDisplay()
        {
            logger.Trace("Parameter browser refreshing parameters for active display");

            LastActiveDisplay = activeDisplayManager.GetActiveDisplay();
            if (LastActiveDisplay == null)
            {
                logger.Trace("Parameter browser failed to find active display, clearing parameters.");
            }

            RefreshParametersForDisplay(LastActiveDisplay?.CompositeSessionContainerController, LastActiveDisplay?.ScopeIdentity);
        }

        /// <summary>
        /// Does nothing unless the scope identity belongs to the active display. If the container's
        /// InstanceIdentifier is unchanged, only the presenter update is scheduled; a different
        /// container, or a null on either side, first re-resolves the source and refreshes the
        /// groups.
        /// </summary>
        private void RefreshParametersForDisplay(ICompositeSessionContainerController newCompositeSessionContainerAssociated, IScopeIdentity scopeIdentity)
        {
            if (scopeIdentity != null)
            {
                logger.Trace("Parameter browser refreshing parameters for display: {0}", scopeIdentity.Identity);
            }

            if (!activeDisplayManager.IsActiveDisplay(scopeIdentity))
            {
                return;
            }

            // When we get an update, check whether the composite session associated is still the same. If it is not the
            // same, or we don't have a session associated in the first place, reset all parameter sources. Otherwise, we
            // just update the list view with the appropriate presenter.
            if (newCompositeSessionContainerAssociated == null || selectedCompositeSessionContainerController == null || newCompositeSessionContainerAssociated.InstanceIdentifier != selectedCompositeSessionContainerController.InstanceIdentifier)
            {
                UpdateCurrentSourceFromScopeIdentity(scopeIdentity);
            }

            UpdateSelectedParameterListFromScopeIdentity(scopeIdentity);
        }

        /// <summary>
        /// Either selection missing gives an empty list rather than leaving the old one in place.
        /// </summary>
        private void RefreshParametersInternal()
        {
            using (metrics.GetMetricTimer(MetricDefinitions.RefreshParameters))
            {
                if (SelectedCompositeSessionContainerController == null)
                {
                    Parameters = new List<IParameterSet>();
                    return;
                }

                if (SelectedParameterGroup == null)
                {
                    Parameters = new List<IParameterSet>();
                    return;
                }

                // A set must be marked ShowInBrowser. Each switch that is off removes its own
                // kind, so a set that is both slow-row and virtual is dropped if either of those
                // two switches is off.
                Parameters =
                    GetParametersForCurrentSelection().Where(parameterSet =>
                        parameterSet.ShowInBrowser &&
                        (ShowSlowRowParameters || !parameterSet.IsSlowRow) &&
                        (ShowFunctions || !parameterSet.IsFunction) &&
                        (ShowVirtualParameters || !parameterSet.IsVirtual)).ToList();
            }
        }

        private void RegisterDefaultSetting(string settingName, bool value)
        {
            configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, settingName, value);
        }

        /// <summary>
        /// All four settings default to true, so every parameter type and the unassigned group are
        /// shown until the user changes them.
        /// </summary>
        private void RegisterDefaultSettings()
        {
            RegisterDefaultSetting(PlatformResources.SettingShowUnassignedGroup, true);
            RegisterDefaultSetting(PlatformResources.SettingShowSlowRowParameters, true);
            RegisterDefaultSetting(PlatformResources.SettingShowVirtualParameters, true);
            RegisterDefaultSetting(PlatformResources.SettingShowFunctions, true);
        }

        /// <summary>
        /// Requires a non-null selected group. The unassigned group has a different identifier, so
        /// it goes through GetParametersForGroup.
        /// </summary>
        private bool ShowAllGroups()
        {
            return SelectedParameterGroup.Identifier == PlatformResources.ParameterGroupIdentifierAllGroups;
        }

        /// <summary>
        /// Each subscription's disposable goes into compositeDisposable, so disposal ends all
        /// signal subscriptions together.
        /// </summary>
        private void Subscribe<T>(Action<T> action) where T : ISignal
        {
            compositeDisposable.Add(signalBus.Subscribe(action));
        }

        /// <summary>
        /// Every handler attached here is detached again in UnsubscribeFromEvents.
        /// </summary>
        private void SubscribeToEvents()
        {
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved += HandleActiveDisplayRemoved;

            sessionService.CompositeSessionParametersChanged += HandleCompositeSessionParametersChanged;
            sessionService.DisplayCompositeSessionContainerChanged += HandleDisplayCompositeSessionContainerChanged;
        }

        private void SubscribeToSignals()
        {
            Subscribe<SessionUnloaded>(HandleSessionUnloaded);
            Subscribe<SessionLoaded>(HandleSessionLoaded);
        }

        /// <summary>
        /// Reads the container when the throttle fires and rebuilds the groups on the UI
        /// dispatcher. It raises ParameterGroupsSynchronised, not Refreshed, so listeners can tell
        /// a throttled resync apart from a full refresh.
        /// </summary>
        private void SynchroniseParameterGroups()
        {
            var compositeSessionContainerController = SelectedCompositeSessionContainerController;

            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                RefreshParameterGroups(compositeSessionContainerController);
                ParameterGroupsSynchronised?.Invoke(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// A static pass-through, because the throttle factory needs a handler that receives the
        /// posted value.
        /// </summary>
        private static void ThrottledRefresh(Action action)
        {
            action();
        }

        private void UnsubscribeFromEvents()
        {
            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
            activeDisplayManager.ActiveDisplayRemoved -= HandleActiveDisplayRemoved;

            sessionService.CompositeSessionParametersChanged -= HandleCompositeSessionParametersChanged;
            sessionService.DisplayCompositeSessionContainerChanged -= HandleDisplayCompositeSessionContainerChanged;

            // Clearing the display also removes its PropertyChanged handler through the
            // LastActiveDisplay setter.
            LastActiveDisplay = null;
        }

        /// <summary>
        /// Goes through the private setter, so SelectedCompositeSessionContainerControllerChanged
        /// fires before the groups are rebuilt.
        /// </summary>
        private void UpdateCurrentSourceFromScopeIdentity(IScopeIdentity scopeIdentity)
        {
            SelectedCompositeSessionContainerController = sessionService.GetCompositeSessionContainerControllerForDisplay(scopeIdentity);
            Refresh();
        }

        /// <summary>
        /// Writes under the same category and sub-category that GetSettingValue and the defaults
        /// use, so the next construction reads the value back.
        /// </summary>
        private void WriteSetting(string settingName, bool value)
        {
            configurationService.WriteValue(PlatformResources.SettingsCategoryParameterBrowser, PlatformResources.SettingsSubCategoryGeneral, settingName, value);
        }

        #endregion
    }
}
