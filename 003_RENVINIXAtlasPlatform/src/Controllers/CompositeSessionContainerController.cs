/*
 * Keeps an ordered set of composite session controllers for one container: it creates a controller
 * through the factory the first time a session is loaded into it, chooses one controller as
 * primary, and removes controllers again, promoting a replacement primary when the primary goes.
 * The controller list sits behind one lock, and every change swaps in a new list instead of
 * editing the old one. Each controller's events are re-raised as container events, and extra
 * events are forwarded only from the current primary. Compare mode, AutoFit, offsets and enabled
 * state are written to the adapter and copied into each controller's model. Merged parameter
 * groups and parameter sets are rebuilt from all controllers after loads, removals and parameter
 * changes. A panner, gear-shift search and event search move the primary session's cursor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Data.Sessions;
using PrimarySessionChangedEventArgs = RENVINIX.Atlas.Api.Data.Sessions.PrimarySessionChangedEventArgs;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Workbooks;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Events;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Panning;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Configuration;
using System.Reactive.Disposables;

namespace RENVINIX.Atlas.Platform.Controllers
{
    /// <summary>
    /// Disposal through the base class ends in OnDisposeManagedResources, which tears down the
    /// adapter, the controllers, the cache and the event subscriptions.
    /// </summary>
    internal class CompositeSessionContainerController : DisposableBase, ICompositeSessionContainerControllerInternal
    {
        /// <summary>
        /// Written to the model's SetFlag in the constructor only when the loaded model has no flag
        /// of its own.
        /// </summary>
        private const string DefaultFlag = "ImageFlag1";
        /// <summary>
        /// This and the next constant are the section and key names that GetEventTrackingDefinition
        /// reads from the "Plugins" configuration category.
        /// </summary>
        private const string WaveformPluginDescription = "Waveform Display";
        private const string ConfigurationEventTrackingDefinition = "EventTrackingDefinition";

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAtlasMetrics                              atlasMetrics;
        private readonly ICompositeSessionColorProvider             compositeSessionColorProvider;
        private readonly ICompositeSessionContainerAdapter          compositeSessionContainerAdapter;
        private readonly ICompositeSessionControllerFactory         compositeSessionControllerFactory;
        private readonly IConfigurationService                      configurationService;
        private readonly ICompositeSessionContainerColorProvider    containerColorProvider;
        /// <summary>
        /// Guards the compositeSessions reference and every walk over it. Lists are replaced under
        /// this lock rather than changed in place, so a list already handed out keeps its contents.
        /// Because C# locks are re-entrant, methods that already hold it can still call helpers
        /// that take it again.
        /// </summary>
        private readonly object                                     compositeSessionsLock = new object();
        private readonly CompositeDisposable                        disposables;
        private readonly ILogger                                    logger;
        private readonly IPanner                                    panner;
        private readonly IParameterGroupCache<IParameterSet>        parameterGroupCache;
        private readonly IPdaServiceInternal                        pdaService;
        /// <summary>
        /// Lazy, so the session service is only resolved the first time a controller reports that
        /// its session is not available.
        /// </summary>
        private readonly Lazy<ISessionService>                      sessionService;
        private readonly Lazy<Api.Data.Events.Interfaces.IEventFilterService>     eventService;
        private readonly ISessionUnloadRequestFactory               sessionUnloadRequestFactory;
        private readonly ISignalBus                                 signalBus;
        private readonly ITimebaseInteractionAssistant              timebaseInteractionAssistant;
        private readonly IWorkbookService                           workbookService;
        private readonly IXAxisMappingsController                   xAxisMappingsController;
        private          string                                     alias;
        /// <summary>
        /// Position in this list is meaningful. RefreshCompositeSessionsModel writes it into each
        /// model's Index, and EnsurePrimaryIsFirstCompositeSession keeps the primary at index 0.
        /// </summary>
        private IReadOnlyList<ICompositeSessionControllerInternal> compositeSessions;
        /// <summary>
        /// Assigned in SetPrimaryCompositeSession and cleared in Reset. The primary-only event
        /// handlers are attached to whichever controller this field holds.
        /// </summary>
        private ICompositeSessionControllerInternal                primaryCompositeSession;
        /// <summary>
        /// Backing field for SetColor. It is only written through SetSetColor, so the model and the
        /// change event stay in step with it.
        /// </summary>
        private AtlasColor                                         setColor;

        public CompositeSessionContainerController(ICompositeSessionContainerAdapter compositeSessionContainerAdapter,
                                                   ILogger logger,
                                                   IAtlasMetrics atlasMetrics,
                                                   IPdaServiceInternal pdaService,
                                                   ICompositeSessionControllerFactory compositeSessionControllerFactory,
                                                   IParameterGroupCacheFactory parameterGroupCacheFactory,
                                                   ITimebaseInteractionAssistant timebaseInteractionAssistant,
                                                   IPannerFactory pannerFactory,
                                                   ICompositeSessionContainerColorProvider containerColorProvider,
                                                   IConfigurationService configurationService,
                                                  IWorkbookService workbookService,
                                                  IActiveDisplayManager activeDisplayManager,
                                                  IXAxisMappingsController xAxisMappingsController,
                                                   
                                                  Lazy<ISessionService> sessionService,
                                                  ISessionUnloadRequestFactory sessionUnloadRequestFactory,
                                                  ISignalBus signalBus,
                                                  Lazy<Api.Data.Events.Interfaces.IEventFilterService> eventService,
                                                   CompositeSessionContainerModel compositeSessionContainerModel = null)
        
        {
            this.compositeSessionContainerAdapter = compositeSessionContainerAdapter;
            this.logger = logger;
            this.atlasMetrics = atlasMetrics;
            this.pdaService = pdaService;
            this.compositeSessionControllerFactory = compositeSessionControllerFactory;
            this.timebaseInteractionAssistant = timebaseInteractionAssistant;
            // Each container creates its own panner. The panner is tied to a controller later,
            // when SetPrimaryCompositeSession calls panner.SetSession.
            panner = pannerFactory.Create();
            this.containerColorProvider = containerColorProvider;
            this.configurationService = configurationService;
            this.workbookService = workbookService;
            this.activeDisplayManager = activeDisplayManager;
            this.xAxisMappingsController = xAxisMappingsController;
            
            this.sessionService = sessionService;
            this.sessionUnloadRequestFactory = sessionUnloadRequestFactory;
            this.signalBus = signalBus;
            this.eventService = eventService;

            // One color provider instance is shared by every composite session controller this
            // container creates.
            compositeSessionColorProvider = new SystemColorProvider();
            ParameterGroups = new List<IParameterGroup>();
            Parameters = new List<IParameterSet>();
            // A model passed in from a saved workbook keeps its Guid as the container's
            // identifier. A new container gets a fresh identifier instead.
            InstanceIdentifier = compositeSessionContainerModel != null
                                    ? new CompositeSessionContainerIdentifier(compositeSessionContainerModel.Guid)
                                    : CompositeSessionContainerIdentifier.NewIdentifier();
            IndexedCompositeSessions = new Dictionary<CompositeSessionKey, int>();
            disposables = new CompositeDisposable();
            compositeSessions = new List<ICompositeSessionControllerInternal>();
            CompositeSessionContainerModel = compositeSessionContainerModel ?? new CompositeSessionContainerModel();
            // The Guid is written back so that a newly created model carries the same identity as
            // InstanceIdentifier.
            CompositeSessionContainerModel.Guid = (Guid)InstanceIdentifier;
            // At this point the alias field is still null, so the Alias setter always runs and
            // writes the model. No primary exists yet, so UpdateContainerProperties does nothing.
            Alias = string.IsNullOrEmpty(CompositeSessionContainerModel.Alias) ? PlatformResources.SetAliasText : CompositeSessionContainerModel.Alias;
            // Runs the same empty-alias check that the SetNumber setter runs after a number
            // change.
            OnSetNumberChanged(SetNumber);
            // Goes through the SetColor setter, so the chosen color is also written to the model's
            // SetColor.
            InitialiseColor();
            SetFlag = string.IsNullOrEmpty(SetFlag) ? DefaultFlag : SetFlag;
            // These assignments clear any timeline flags stored in a loaded model. IsOnTimeline is
            // cleared first, so clearing the pin afterwards does not reach the workbook refresh
            // branch in the IsPinnedOnTimeline setter.
            IsOnTimeline = false;
            IsPinnedOnTimeline = false;
            // A separate cache per container. GetParameters fills it and GetParametersForGroup
            // reads from it.
            parameterGroupCache = parameterGroupCacheFactory.Create<IParameterSet>();
            // Subscribing comes last, once the panner, the adapter and the configuration service
            // have all been assigned.
            SubscribeToEvents();
        }

        /// <summary>
        /// Notification of a change in this composite session container's alias
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<string>> AliasChanged;

        /// <summary>
        /// Event triggered when a composite session were added.
        /// </summary>
        public event EventHandler<CompositeSessionAddedEventArgs> CompositeSessionAdded;

        /// <summary>
        /// Event triggered when toggling Autofit on the session compare timeline.
        /// </summary>
        public event EventHandler<CompositeSessionAutoFitChangedEventArgs> CompositeSessionAutoFitChanged;

        /// <summary>
        /// Event triggered when the compare mode of a composite session is changed.
        /// </summary>
        public event EventHandler<SessionCompareModeArgs> CompositeSessionCompareModeChanged;

        /// <summary>
        /// Event triggered when the Enabled State of a composite session were changed at workbook level
        /// Used to publish all the states of the composite sessions
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionEnabledChanged;

        /// <summary>
        /// Notification of the composite session loaded
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        /// <summary>
        /// Notifies that new data has arrived for a composite session
        /// </summary>
        public event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;

        /// <summary>
        /// Event triggered when the session offset of specific session were changed
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionOffsetChanged;

        /// <summary>
        /// Event triggered when the session order were changed.
        /// </summary>
        public event EventHandler CompositeSessionOrderChanged;

        /// <summary>
        /// Event triggered once the composite session were removed.
        /// </summary>
        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoved;

        /// <summary>
        /// Event triggered before a composite session were removed.
        /// </summary>
        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoving;

        /// <summary>
        /// Event triggered once a composite session is removed
        /// </summary>
        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        /// <summary>
        /// Event triggered before a composite session is removed
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        /// <summary>
        /// Notification of the error definitions being changed on the composite session container
        /// </summary>
        public event EventHandler<CompositeSessionContainerControllerEventArgs> ErrorDefinitionsChanged;

        /// <summary>
        /// Notification of the event definitions being changed on the composite session container
        /// </summary>
        public event EventHandler<CompositeSessionContainerControllerEventArgs> EventDefinitionsChanged;

        /// <summary>
        /// Notification of a change in this composite session container is on the timeline.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> IsOnTimelineChanged;

        /// <summary>
        /// Notification of the panner state being changed.
        /// </summary>
        public event EventHandler<PannerStateChangedEventArgs> PannerStateChanged;

        /// <summary>
        /// Notification of the parameter group being changed on a composite sessions.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> ParametersChanged;

        /// <summary>
        /// Event triggered when the primary composite session changed.
        /// </summary>
        public event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

        /// <summary>
        /// Notification of the primary composite's session DataResult changed.
        /// </summary>
        public event EventHandler<SessionEventsDataResultEventArgs> PrimaryCompositeSessionEventDataResultChanged;

        /// <summary>
        /// Notification of the primary composite's session IsReferenceCursorEnabled changed.
        /// </summary>
        public event EventHandler<IsReferenceCursorEnabledChangedEventArgs> PrimaryCompositeSessionIsReferenceCursorEnabledChanged;

        /// <summary>
        /// Notification of the primary composite's session Point changed.
        /// </summary>
        public event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        /// <summary>
        /// Notification of the primary composite's session ReferencePoint changed.
        /// </summary>
        public event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionReferencePointChanged;

        /// <summary>
        /// Notification of the primary composite's session StateChanged event.
        /// </summary>
        public event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

        /// <summary>
        /// Notification of changes in timebase for the primary composite session.
        /// </summary>
        public event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        /// <summary>
        /// Event triggered when the primary session changed.
        /// </summary>
        public event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;

        /// <summary>
        /// Notification of changes in timebase for the secondary sessions.
        /// </summary>
        public event EventHandler<TimebaseChangedEventArgs> SecondaryCompositeSessionTimebaseChanged;

        /// <summary>
        /// Notification of a change in this composite session container's set color
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<AtlasColor>> SetColorChanged;

        /// <summary>
        /// Notification of a change in this composite session container's set number
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<int>> SetNumberChanged;

        /// <summary>
        /// Event triggered when setting parameter properties to default.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> ParameterPropertiesSetToDefault;

        /// <summary>
        /// Event triggered when setting parameter properties to primary composite session.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> ParameterPropertiesSetToPrimary;


        /// <summary>
        /// Gets or sets the set composite session container variable alias
        /// </summary>
        public string Alias
        {
            get => alias;
            set
            {
                // Setting the alias to its current value does nothing: no model write and no
                // event.
                if(alias == value)
                {
                    return;
                }

                // The old value for the event is read from the model, not from the field.
                var oldValue = CompositeSessionContainerModel.Alias;
                alias = value;
                CompositeSessionContainerModel.Alias = value;
                // Passes the new alias on to the primary controller, if there is one, together
                // with the current color and set number.
                UpdateContainerProperties();
                AliasChanged?.Invoke(this, new ValueChangedEventArgs<string>(oldValue, value)); 
            }
        }

        public CompositeSessionContainerModel CompositeSessionContainerModel { get; }

        /// <inheritdoc />
        public IReadOnlyList<ICompositeSessionController> CompositeSessions
        {
            get
            {
                lock(compositeSessionsLock)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while other
                    // threads add or remove controllers.
                    return compositeSessions.ToList();
                }
            }
        }

        /// <inheritdoc />
        public SessionLoadState CurrentState { get; set; }

        public bool DisplayIndex { get; set; }

        /// <inheritdoc/>
        public string DisplayName => $"{SetNumber}: {Alias}";

        private bool HasPrimaryCompositeSession => PrimaryCompositeSession != null;

        private bool HasAnyCompositeSessions
        {
            get
            {
                lock(compositeSessionsLock)
                {
                    return compositeSessions.Any();
                }
            }
        }

        /// <summary>
        /// Counts enabled controllers in a snapshot. Three controllers with two of them enabled
        /// gives true; one enabled gives false.
        /// </summary>
        public bool InCompareMode => CompositeSessions.Count(x => x.Enabled) > 1;

        /// <summary>
        /// Maps each controller key to its position in the list. CreateIndexedCompositeSessions
        /// rebuilds it every time GetParameters gets past its early return.
        /// </summary>
        public Dictionary<CompositeSessionKey, int> IndexedCompositeSessions { get; }

        public CompositeSessionContainerIdentifier InstanceIdentifier { get; private set; }

        public bool IsActive { get; set; }
        public bool IsAssociatedToDisplays { get; set; }

        public bool IsOnTimeline
        {
            get => CompositeSessionContainerModel.IsOnTimeline;
            set
            {
                // No event and no container update when the flag is unchanged.
                if(CompositeSessionContainerModel.IsOnTimeline == value)
                {
                    return;
                }

                var isOnTimeLine = CompositeSessionContainerModel.IsOnTimeline;
                CompositeSessionContainerModel.IsOnTimeline = value;
                // The primary controller is updated before listeners hear about the change.
                UpdateContainerProperties();
                IsOnTimelineChanged?.Invoke(this, new ValueChangedEventArgs<bool>(isOnTimeLine, value));
            }
        }

        public bool IsPinnedOnTimeline
        {
            get => CompositeSessionContainerModel.IsPinnedOnTimeline;
            set
            {
                // Unlike the other setters, this one raises no event of its own.
                if(CompositeSessionContainerModel.IsPinnedOnTimeline == value)
                {
                    return;
                }
                
                CompositeSessionContainerModel.IsPinnedOnTimeline = value;
                // The model is already updated here, so IsPinnedOnTimeline reads the new value.
                // Unpinning while on the timeline asks the workbook service to re-evaluate with
                // false. Pinning forces IsOnTimeline to true, which raises IsOnTimelineChanged.
                if(!IsPinnedOnTimeline && IsOnTimeline)
                {
                    workbookService.RefreshCompositeSessionContainerIsOnTimeline(this, IsPinnedOnTimeline);
                }
                else if(IsPinnedOnTimeline)
                {
                    IsOnTimeline = true;
                }
            }
        }

        /// <summary>
        /// The key comes from the adapter, so it stays the same however the controller list
        /// changes.
        /// </summary>
        public CompositeSessionContainerKey Key => compositeSessionContainerAdapter.Key;

        public string Name { get; set; }

        public IEnumerable<IParameterGroup> ParameterGroups { get; private set; }

        public IReadOnlyList<IParameterSet> Parameters { get; private set; }

        public ICompositeSessionController PrimaryCompositeSession => primaryCompositeSession;

        public AtlasColor SetColor
        {
            get => setColor;
            set => SetSetColor(value);
        }

        /// <summary>
        /// Only writes the model. SetFlag raises no event and does not update the primary
        /// controller.
        /// </summary>
        public string SetFlag
        {
            get => CompositeSessionContainerModel.SetFlag;
            set
            {
                if(CompositeSessionContainerModel.SetFlag != value)
                {
                    CompositeSessionContainerModel.SetFlag = value;
                }
            }
        }

        public int SetNumber
        {
            get => CompositeSessionContainerModel.SetNumber;
            set
            {
                if(CompositeSessionContainerModel.SetNumber == value)
                {
                    return;
                }

                // Order matters: the model is written, the primary is updated, the empty-alias
                // check runs, and only then do listeners get SetNumberChanged with the old and new
                // numbers.
                var oldValue = SetNumber;
                CompositeSessionContainerModel.SetNumber = value;
                UpdateContainerProperties();
                OnSetNumberChanged(value);
                SetNumberChanged?.Invoke(this, new ValueChangedEventArgs<int>(oldValue, value));
            }
        }

        public void DragPanner(long currentDelta, IXAxisMappingInstance xAxisMappingInstance)
        {
            panner.Drag(currentDelta, xAxisMappingInstance);
        }

        public long ForwardSession(IXAxisMappingInstance xAxisMappingInstance) => panner.ForwardSession(xAxisMappingInstance);

        /// <summary>
        /// Searches a snapshot by key and returns null when no controller matches.
        /// </summary>
        public ICompositeSessionController GetCompositeSession(CompositeSessionKey compositeSessionKey) => CompositeSessions.FirstOrDefault(x => x.Key == compositeSessionKey);

        public AtlasColor GetContainerIconColor(AtlasColor defaultColor)
        {
            // When SetColor equals the given default, a color is taken from the container color
            // provider on each call. That color is returned but not stored in SetColor.
            return SetColor != defaultColor ? SetColor : containerColorProvider.TakeNextColor();
        }

        public IList<IParameterSet> GetParametersForGroup(string groupIdentifier)
        {
            return parameterGroupCache.GetParametersForGroup(groupIdentifier);
        }

        public bool IsPaused() => panner.IsPaused();

        /// <summary>
        /// False when there is no primary, and also when the primary reports that it is not
        /// available.
        /// </summary>
        public bool IsPrimaryCompositeSessionAvailable() => PrimaryCompositeSession != null && PrimaryCompositeSession.IsAvailable;

        /// <summary>
        /// The lookup inside the lock takes the same lock again, which is allowed because it is
        /// re-entrant.
        /// </summary>
        public void MoveCompositeSession(CompositeSessionIdentifier identifier, int newIndex)
        {
            lock(compositeSessionsLock)
            {
                var updatedSessions = compositeSessions.ToList();
                var compositeSessionToMove = GetCompositeSessionByIdentifier(identifier);
                if(compositeSessionToMove is null)
                {
                    logger.Debug("Cannot find composite session controller with instance identifier {0}", identifier);
                    return;
                }

                // Only indices below the current count are accepted. With three controllers, index
                // 2 moves a controller to the end and index 3 is logged and ignored.
                if(newIndex >= updatedSessions.Count)
                {
                    logger.Debug("Cannot move composite session controller with instance identifier {0} to index {1} as the index is out of range", identifier, newIndex);
                    return;
                }

                // The controller is removed before it is inserted, so the index counts positions
                // in the list without it. For example, [A, B, C] with A moved to index 1 gives [B,
                // A, C].
                updatedSessions.Remove(compositeSessionToMove);
                updatedSessions.Insert(newIndex, compositeSessionToMove);
                compositeSessions = updatedSessions;
            }

            // Raised after the lock is released, so handlers can read CompositeSessions without
            // blocking.
            NotifyCompositeSessionOrderChanged();
        }

        /// <summary>
        /// Ignored while the panner is playing, and ignored when there is no primary. The search
        /// runs on the primary's own cursor point.
        /// </summary>
        public void MoveToGearShift(bool moveToPrevious)
        {
            if(PannerState() == PanningState.Playing)
            {
                return;
            }

            var primaryComposite = primaryCompositeSession;
            if(primaryComposite == null)
            {
                return;
            }

            var sampleDirection = SampleDirection.Forward;
            if(moveToPrevious)
            {
                sampleDirection = SampleDirection.Backward;
            }

            long nextPoint = 0;
            // Only a successful search moves the cursor. Otherwise the primary's point is left as
            // it is.
            if(TryGetNextGearShiftCursorPoint(PrimaryCompositeSession, sampleDirection, out nextPoint))
            {
                primaryComposite.SetPointForGearShift(nextPoint);
            }
        }

        /// <summary>
        /// Like the gear-shift move, this is ignored while playing or when there is no primary.
        /// </summary>
        public void MoveToEventTrackingMask(bool moveToPrevious)
        {
            if(PannerState() == PanningState.Playing)
            {
                return;
            }

            var primaryComposite = primaryCompositeSession;
            if(primaryComposite == null)
            {
                return;
            }

            long currentPointForPrimarySession = primaryComposite.Point;
            long point = GetNextEventPoint(currentPointForPrimarySession, moveToPrevious);

            // GetNextEventPoint returns long.MaxValue when there is no primary. A result of 0 is
            // also treated as no event found.
            if(point == long.MaxValue || point == 0)
            {
                return;
            }
            // The second argument passed to SetPoint is false.
            primaryComposite.SetPoint(point, false);
        }

        public void NotifyCompositeSessionLoaded(ICompositeSessionController compositeSessionController)
        {
            var eventArgs = new CompositeSessionControllerEventArgs(compositeSessionController, this);
            CompositeSessionLoaded?.Invoke(this, eventArgs);
        }

        public double PannerRate() => panner.PanningRate();

        public PanningState PannerState() => panner.State();

        public void PausePanner() => panner.Pause();

        /// <summary>
        /// Passes null to the panner's Play overload.
        /// </summary>
        public void PlayPanner() => panner.Play(null);

        public void PlayPanner(double rate, IXAxisMappingInstance xAxisMappingInstance)
        {
            panner.Play(rate, xAxisMappingInstance);
        }

        public void PlayPanner(IXAxisMappingInstance xAxisMappingInstance)
        {
            panner.Play(xAxisMappingInstance);
        }

        /// <summary>
        /// Clears the data access entries cached under this container's key.
        /// </summary>
        public void RemoveFromPdaCache() => pdaService.RemoveFromCache(Key);

        public long RewindSession(IXAxisMappingInstance xAxisMappingInstance) => panner.RewindSession(xAxisMappingInstance);

        /// <summary>
        /// Applies the value to the whole adapter first, then writes it into every controller's
        /// model while the lock is held.
        /// </summary>
        public void SetAutoFitLaps(bool autoFit)
        {
            compositeSessionContainerAdapter.SetAutoFitLaps(autoFit);
            
            lock(compositeSessionsLock)
            {
                foreach (var controller in compositeSessions)
                {
                    controller.CompositeSessionModel.CompareAutoFitLaps = autoFit;
                }
            }
        }

        public void SetAutoFitLaps(CompositeSessionKey compositeSessionKey, bool autoFit)
        {
            // The per-key AutoFit and limit setters log an error and leave everything unchanged
            // when the key is not in the list. That is why SyncAutoFit only runs once a controller
            // has been added.
            var compositeSessionController = GetCompositeSessionByKey(compositeSessionKey);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with key {0}", compositeSessionKey);
                return;
            }

            compositeSessionContainerAdapter.SetAutoFitLaps(compositeSessionKey, autoFit);
            compositeSessionController.CompositeSessionModel.CompareAutoFitLaps = autoFit;
        }

        

        public void SetAutoFitLimit(double autoFitLimit)
        {   
            compositeSessionContainerAdapter.SetAutoFitLimit(autoFitLimit);

            // Unlike SetAutoFitLaps, this walks a snapshot instead of holding the lock during the
            // loop.
            foreach (var controller in CompositeSessions)
            {
                controller.CompositeSessionModel.CompareAutoFitLapsLimit = autoFitLimit;
            }
        }

        public void SetAutoFitLimit(CompositeSessionKey compositeSessionKey, double autoFitLimit)
        {
            var compositeSessionController = GetCompositeSessionByKey(compositeSessionKey);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with key {0}", compositeSessionKey);
                return;
            }

            compositeSessionContainerAdapter.SetAutoFitLimit(compositeSessionKey, autoFitLimit);
            compositeSessionController.CompositeSessionModel.CompareAutoFitLapsLimit = autoFitLimit;
        }

        public void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled)
        {
            var compositeSessionController = GetCompositeSessionByKey(compositeSessionKey);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with key {0}", compositeSessionKey);
                return;
            }

            // No adapter call and no event when the controller is already in the requested state.
            if(compositeSessionController.Enabled == enabled)
            {
                return;
            }

            compositeSessionContainerAdapter.SetEnabled(compositeSessionKey, enabled);

            IReadOnlyList<ICompositeSessionController> compositeSessionControllers  = CompositeSessions;
            //we need to turn off rainbow mode if it is enabled.
            if(enabled && compositeSessionControllers.Any())
            {
                foreach(var compositeSession in compositeSessionControllers)
                {
                    compositeSession.RainbowModeEnabled = false;
                }
            }

            // Raised with the controller whose state changed, after the adapter and the rainbow
            // flags have been updated.
            CompositeSessionEnabledChanged?.Invoke(this, new CompositeSessionControllerEventArgs(compositeSessionController, this));
                                                                                                                                                               
        }

      
        public void SetOffsets(CompositeSessionIdentifier compositeSessionInstanceIdentifier, long timeValue, double genericValue)
        {
            var compositeSessionController = GetCompositeSessionByIdentifier(compositeSessionInstanceIdentifier);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with instance identifier {0}", compositeSessionInstanceIdentifier);
                return;
            }

            // Both values are kept on the controller, but only the time value is sent to the
            // adapter. The model's Offset and GenericOffset are written in
            // HandleCompositeSessionControllerOffsetChanged when the controller raises
            // OffsetChanged.
            compositeSessionController.ManualOffset = new ManualOffset(timeValue, genericValue);
            compositeSessionContainerAdapter.SetOffsetValue(compositeSessionController.Key, timeValue);
        }

        public void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int lapId)
        {
            var compositeSessionController = GetCompositeSessionByKey(compositeSessionKey);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with key {0}", compositeSessionKey);
                return;
            }

            // Nothing is done when the model already holds this mode, lap, lap session key and
            // identifier.
            if(compositeSessionController.CompositeSessionModel.SessionCompareMode == sessionCompareMode
                 && compositeSessionController.CompositeSessionModel.CompareLapId == lapId
                 && compositeSessionController.CompositeSessionModel.CompareLapSessionKey == sessionKey
                 && compositeSessionController.CompositeSessionModel.Identifier == compositeSessionController.Identifier)
            {
                return;
            }

            // A secondary controller switching to another lap is announced on the signal bus
            // before any state changes.
            if(!compositeSessionController.IsPrimary && lapId != compositeSessionController.CompositeSessionModel.CompareLapId)
            {
                signalBus.Send(new SecondarySessionCompareLapChanged(compositeSessionKey, compositeSessionController.CompositeSessionContainerInstanceIdentifier));
            }

            // When the primary enters a whole-session mode, every secondary is given a timebase
            // shifted from the primary's timebase.
            if(compositeSessionController.IsPrimary && sessionCompareMode.IsWholeSessionMode())
            {
                SetSecondarySessionWholeSessionCompareTimebases(compositeSessionController.Timebase);
            }

            compositeSessionContainerAdapter.SetSessionCompareMode(compositeSessionController.Key, sessionCompareMode, sessionKey, lapId);
            // The model still holds the previous mode here, so the cached data access for the
            // container is dropped only when the mode really changes. The model is written only
            // after this comparison.
            if(compositeSessionController.CompositeSessionModel.SessionCompareMode != sessionCompareMode)
            {
                pdaService.RemoveFromCache(Key);
            }

            compositeSessionController.CompositeSessionModel.SessionCompareMode = sessionCompareMode;
            compositeSessionController.CompositeSessionModel.CompareLapId = lapId;
            compositeSessionController.CompositeSessionModel.CompareLapSessionKey = sessionKey;
            compositeSessionController.CompositeSessionModel.Identifier = compositeSessionController.Identifier;
        }

        public void SkipToSessionEnd(IXAxisMappingInstance xAxisMappingInstance) => panner.SkipToSessionEnd(xAxisMappingInstance);

        public void SkipToSessionStart(IXAxisMappingInstance xAxisMappingInstance) => panner.SkipToSessionStart(xAxisMappingInstance);

        /// <summary>
        /// Replaces the groups as given. Parameters and the group cache are left unchanged until
        /// the next RefreshParameters.
        /// </summary>
        public void UpdateParameterGroups(IEnumerable<IParameterGroup> newParameterGroups)
        {
            ParameterGroups = newParameterGroups;
        }

        public ISessionLoadResult LoadSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier,
                                             SessionKey sessionKey,
                                             ISessionLoadRequestContext context,
                                             IList<string> parametersToLoad,
                                             CompositeSessionModel compositeSessionModel = null,
                                             SessionModel sessionModel = null,
                                             ISessionSummary sessionSummary = null,
                                             int? newSessionIndex = null,
                                             Guid appendBatchIdentifier = default)
        {
            try
            {
                // CurrentState moves from None to either Error, in the catch block, or Loaded, in
                // the finally block.
                CurrentState = SessionLoadState.None;
                var compositeSessionController = GetCompositeSessionByIdentifier(compositeSessionInstanceIdentifier);
                // Read the compare mode setting before any composite session is added.
                var originalCompareModeSettingString = GetCompareModeSettingString();
                // Tracks whether this call created the controller. Subscription and the added
                // notifications happen only for a newly created controller.
                var isNewCompositeSessionController = false;
                if(compositeSessionController == null)
                {
                    compositeSessionController = AddCompositeSessionController(compositeSessionColorProvider, compositeSessionModel, newSessionIndex, sessionSummary, appendBatchIdentifier);
                    isNewCompositeSessionController = true;
                }

                // Stale container-level data access and any failed data access for this controller
                // are dropped before the new session is loaded.
                RemoveFromPdaCache();
                RemoveInErrorPdas(compositeSessionController);

                // Subscribing happens only for a new controller. An existing controller was
                // subscribed when it was first loaded, so it keeps a single set of handlers.
                if(isNewCompositeSessionController)
                {
                    SubscribeToCompositeSessionControllerEvents(compositeSessionController);
                }
                ISessionLoadResultInternal compositeSessionLoadResult;
                try
                {
                    compositeSessionLoadResult = compositeSessionController.LoadSession(sessionKey, context, parametersToLoad, sessionModel, sessionSummary);
                }
                catch(Exception)
                {
                    // no sessions loaded, so nothing to unload
                    // If we only had loading sessions and one of them failed, we would get no composite session controller, which would lead to a gap in the timeline
                    if(!compositeSessionController.SessionControllers.Any())
                    {
                        RemoveCompositeSessionController(compositeSessionController);
                    }
                    CurrentState = SessionLoadState.Error;
                    throw;
                }

                // For example, the first load into an empty container creates a controller, raises
                // CompositeSessionAdded, applies its compare mode, raises the order change, and
                // possibly raises a parameter-properties notice.
                if(isNewCompositeSessionController)
                {
                    NotifyCompositeSessionAdded(compositeSessionController);

                    // Set session compare mode after CompositeSessionAdded so that the VMs are created
                    SetSessionCompareMode(compositeSessionController.Key, compositeSessionController.SessionCompareMode, compositeSessionController.CompositeSessionModel.CompareLapSessionKey, compositeSessionController.CompositeSessionModel.CompareLapId);
                    NotifyCompositeSessionOrderChanged();
                    // Uses the setting read before the controller was added. A null or
                    // unrecognised value matches no case and raises nothing.
                    switch(originalCompareModeSettingString)
                    {
                        case "DefaultData":
                            NotifySetParameterPropertiesToDefault(compositeSessionController);
                            break;
                        case "PrimarySession":
                            NotifySetParameterPropertiesToPrimary(compositeSessionController);
                            break;
                        default:
                            break;
                    }
                }

                compositeSessionController.NotifySessionAdded(compositeSessionLoadResult.SessionController);
                // The initial timebase is set only when this load brings the controller its first
                // session. Further sessions on the same controller keep the existing timebase.
                if(compositeSessionController.SessionControllers.Count == 1)
                {
                    timebaseInteractionAssistant.SetTimebase(compositeSessionController, TimebaseSource.Initial);
                }

                bool hasPrimarySession;
                // The check runs under the lock. Promotion then happens outside it, in
                // SetPrimaryCompositeSession, which takes the lock itself where needed.
                lock(compositeSessionsLock)
                {
                    hasPrimarySession = compositeSessions.Any(a => a.IsPrimary);
                }

                // The first controller loaded into a container with no primary becomes primary.
                // Any later controller is offset from the primary's start time instead.
                if(!hasPrimarySession)
                {
                    SetPrimaryCompositeSession(compositeSessionController.InstanceIdentifier);
                }
                else
                {
                    compositeSessionController.SetSessionOffset(PrimaryCompositeSession.StartTime);
                }

                // Copies list positions and models into the container model before the result is
                // returned, so a saved workbook reflects the new controller.
                RefreshCompositeSessionsModel();
                compositeSessionLoadResult.CompositeSessionContainerController = this;
                compositeSessionLoadResult.CompositeSessionContainerAdapter = compositeSessionContainerAdapter;

                NotifyCompositeSessionLoaded(compositeSessionLoadResult.CompositeSessionController);

                // This should be called last 
                compositeSessionController.SyncData(compositeSessionLoadResult.SessionController);
                
                return compositeSessionLoadResult;
            }
            finally
            {
                // HasFlag is used because SessionLoadState is tested as a flag. Every path except
                // the catch block ends with CurrentState set to Loaded.
                if(!CurrentState.HasFlag(SessionLoadState.Error))
                {
                    CurrentState = SessionLoadState.Loaded;
                }
            }
        }

        public void RemoveCompositeSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool refreshPrimary = true)
        {
            // Looks up the controller by instance identifier, logs an error and returns when none
            // is found.
            var compositeSessionController = GetCompositeSessionByIdentifier(compositeSessionInstanceIdentifier);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with instance identifier {0}", compositeSessionInstanceIdentifier);
                return;
            }
      
            NotifyCompositeSessionUnloading(compositeSessionController);
              
            // The key is captured before removal, because the private RemoveCompositeSession
            // disposes the controller before returning.
            var compositeSessionKey = compositeSessionController.Key;
            // With refreshPrimary false, removing the primary does not promote a replacement.
            RemoveCompositeSession(compositeSessionController, refreshPrimary);          

            logger.Trace("Unloaded composite session controller with instance identifier {0}", compositeSessionInstanceIdentifier);
            NotifyCompositeSessionUnloaded(compositeSessionInstanceIdentifier, compositeSessionKey);
        }

        public void SetCompositeSessionVisibility(CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible)
        {
            var compositeSessionController = GetCompositeSessionByIdentifier(compositeSessionInstanceIdentifier);
            if(compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller with instance identifier {0}", compositeSessionInstanceIdentifier);
                return;
            }

            compositeSessionController.SetVisible(isVisible);
        }

        public void SetPrimaryCompositeSession(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            var currentPrimaryCompositeSession = primaryCompositeSession;


            // Asking for the current primary again does nothing.
            if(currentPrimaryCompositeSession?.InstanceIdentifier.Equals(compositeSessionInstanceIdentifier)==true)
            {
                return;
            }

           
            ICompositeSessionController oldPrimaryCompositeSession = null;
            if(currentPrimaryCompositeSession != null)
            {
                oldPrimaryCompositeSession = currentPrimaryCompositeSession;
                // The old primary is demoted and loses the primary-only handlers before anything
                // else changes. Its general handlers stay attached.
                currentPrimaryCompositeSession.SetPrimary(false);
                UnsubscribeFromPrimaryCompositeSessionEvents(currentPrimaryCompositeSession);
            }

            // Cached data access for the container is tied to the old primary, so it is dropped.
            pdaService.RemoveFromCache(Key);


            var compositeSessionController = GetCompositeSessionByIdentifier(compositeSessionInstanceIdentifier);
            if(compositeSessionController != null)
            {
                primaryCompositeSession = compositeSessionController;
                // The primary is the offset reference for the others, so its own manual offset is
                // zeroed.
                compositeSessionController.ManualOffset = ManualOffset.Zero;
                
                SubscribeToPrimaryCompositeSessionEvents(compositeSessionController);
                compositeSessionController.SetPrimary(true);
                // The new primary receives the container's color, number and alias.
                // UpdateContainerProperties sends later changes to it as well.
                compositeSessionController.UpdateContainerProperties(SetColor, SetNumber, Alias);
                compositeSessionController.SetVisible(true);
                panner.SetSession(compositeSessionController);
            }

            // Secondaries are re-offset from the new primary's start time, and the parameters are
            // rebuilt, before PrimaryCompositeSessionChanged is raised.
            RefreshSecondarySessionDefaultOffsets();
            RefreshParameters();
            PrimaryCompositeSessionChanged?.Invoke(this, new PrimaryCompositeSessionChangedEventArgs(oldPrimaryCompositeSession, compositeSessionController));

            // Runs last, so the new primary is moved to the front of the list and the order-change
            // event follows the primary change.
            EnsurePrimaryIsFirstCompositeSession();
        }

        public ICompositeContainerPdaAdapter CreateParameterDataAccess(IDictionary<CompositeSessionKey, string> parameterIdentifiers, string parameterIdentifierList)
        {
              return compositeSessionContainerAdapter.CreateParameterDataAccess(parameterIdentifiers, parameterIdentifierList);
        }

        /// <summary>
        /// Order of teardown: the adapter is disposed, the set color is handed back to the color
        /// provider, every controller is removed, then the remaining subscriptions are released.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            logger.Trace("Disposing composite composite session controller container: {0}", InstanceIdentifier);
            compositeSessionContainerAdapter.Dispose();
            containerColorProvider.ReleaseColor(SetColor);

            // Removing each controller raises the removing and removed events and disposes the
            // controller. Afterwards Reset clears the primary and resets the panner.
            RemoveAllSessions();

            disposables.Dispose();
            parameterGroupCache.Dispose();
            Parameters = new List<IParameterSet>();
            UnsubscribeFromEvents();
        }

        private IXAxisMappingInstance ActiveDisplayXAxisMappingInstance()
        {
            var display = activeDisplayManager.GetActiveDisplay();
            // Returns null when there is no active display, when it names no mapping, or when it
            // uses the "Time" mapping. Otherwise the mapping is found by exact name.
            if(!string.IsNullOrEmpty(display?.XAxisMappingName) && display.XAxisMappingName != "Time")
            { 
                var adapter = xAxisMappingsController.XAxisMappings.ToList().FirstOrDefault(x => x.Name == display.XAxisMappingName);
                if(adapter != null)
                {
                    return xAxisMappingsController.GetXAxisMappingInstanceFor(adapter, this);
                }
            }

            return null;
        }

        private ICompositeSessionControllerInternal AddCompositeSessionController(ICompositeSessionColorProvider compositeSessionColorProvider, CompositeSessionModel compositeSessionModel, int? newSessionIndex = null, ISessionSummary sessionSummary = null, Guid appendBatchIdentifier = default)
        {
            // The adapter is always created in Primary mode, whatever role the controller takes in
            // the container later.
            var session = compositeSessionContainerAdapter.CreateCompositeSessionAdapter(CompositeSessionMode.Primary);
            var compositeSessionController = compositeSessionControllerFactory.Create(session, InstanceIdentifier, compositeSessionColorProvider, compositeSessionModel, sessionSummary);
            // A non-empty batch identifier is copied onto the controller, which must support
            // IAppendLoadTarget.
            if (appendBatchIdentifier != Guid.Empty)
            {
                ((IAppendLoadTarget)compositeSessionController).AppendBatchIdentifier = appendBatchIdentifier;
            }

            lock(compositeSessionsLock)
            {
                var updatedSessions = compositeSessions.ToList();
                // With an index the controller is inserted at that position. Without one it is
                // added at the end.
                if(newSessionIndex.HasValue)
                {
                    updatedSessions.Insert(newSessionIndex.Value, compositeSessionController);
                }
                else
                {
                    updatedSessions.Add(compositeSessionController);
                }

                compositeSessions = updatedSessions;
            }

            // Runs after the controller is in the list, so the per-key AutoFit setters that
            // SyncAutoFit calls can find it.
            SyncAutoFit(compositeSessionController.Key);

            return compositeSessionController;
        }

        /// <summary>
        /// Takes the removed controller's parameter out of every merged parameter set. A set can be
        /// left with no parameters in it.
        /// </summary>
        private void CleanCompareSetParameters(ICompositeSessionController removedCompositeSessionController)
        {
            foreach(var parameterSet in Parameters)
            {
                var parameter =
                    parameterSet.Parameters.FirstOrDefault(p => p.CompositeSessionKey == removedCompositeSessionController.Key);
                if(parameter != null)
                {
                    parameterSet.Remove(parameter);
                }
            }
        }

        private void CreateIndexedCompositeSessions()
        {
            // Called from GetParameters while the lock is held. Each access to CompositeSessions
            // takes the lock again and copies the list.
            IndexedCompositeSessions.Clear();

            for(var i = 0; i < CompositeSessions.Count; i++)
            {
                IndexedCompositeSessions.Add(CompositeSessions[i].Key, i);
            }
        }

        /// <summary>
        /// The walk skips controllers flagged IsRemoving. The first remaining controller decides
        /// the outcome: a primary means the order is already right, and anything else means the
        /// primary must be moved. For example, [B, A(primary)] becomes [A, B], and an order-change
        /// event is raised.
        /// </summary>
        private void EnsurePrimaryIsFirstCompositeSession()
        {
            lock(compositeSessionsLock)
            {
                foreach(var compositeSession in compositeSessions)
                {
                    // Since there is a chance we're removing the composite session, we don't trust the order until we find the first composite session which isn't being removed.
                    if(compositeSession.IsRemoving)
                    {
                        continue;
                    }

                    if(!compositeSession.IsPrimary)
                    {
                        // The first composite session isn't a primary one, so need to fix it
                        break;
                    }

                    // The first composite session is the primary one, so nothing else to do
                    return;
                }

                var currentPrimary = primaryCompositeSession;
                // With no primary there is nothing to move, so the order is left as it is.
                if(currentPrimary == null)
                {
                    return;
                }

                var updatedSessions = compositeSessions.ToList();
                updatedSessions.Remove(currentPrimary);
                updatedSessions.Insert(0, currentPrimary);
                compositeSessions = updatedSessions;
            }

            NotifyCompositeSessionOrderChanged();
        }

        private ICompositeSessionControllerInternal GetCompositeSessionByIdentifier(CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            lock(compositeSessionsLock)
            {
                return compositeSessions.FirstOrDefault(s => s.InstanceIdentifier == compositeSessionInstanceIdentifier);
            }
        }

        private ICompositeSessionControllerInternal GetCompositeSessionByKey(CompositeSessionKey compositeSessionKey)
        {
            lock(compositeSessionsLock)
            {
                return compositeSessions.FirstOrDefault(s => s.Key == compositeSessionKey);
            }
        }

        /// <summary>
        /// Groups that share an Identifier are merged into the first group found with that
        /// Identifier, so that group object itself receives the others' contents. The timer records
        /// how long the merge takes.
        /// </summary>
        private IEnumerable<IParameterGroup> GetParameterGroups()
        {
            using(atlasMetrics.GetMetricTimer(MetricDefinitions.MergeParameterGroups))
            {
                var parameterGroupsByIdentifier = new Dictionary<string, IParameterGroup>();
                lock(compositeSessionsLock)
                {
                    foreach(var parameterGroup in compositeSessions.Where(s => s.ParameterGroups != null)
                                                         .SelectMany(validSession => validSession.ParameterGroups)
                                                         .ToList())
                    {
                        if(parameterGroupsByIdentifier.TryGetValue(parameterGroup.Identifier, out var storedParameterGroup))
                        {
                            storedParameterGroup.Merge(parameterGroup);
                        }
                        else
                        {
                            parameterGroupsByIdentifier.Add(parameterGroup.Identifier, parameterGroup);
                        }
                    }
                }

                return parameterGroupsByIdentifier.Values;
            }
        }

        private List<IParameterSet> GetParameters()
        {
            var parameterSetsbyDisplayName = new Dictionary<string, IParameterSet>();
            lock(compositeSessionsLock)
            {
                // If any one controller has no groups and no parameters, the result is an empty
                // list and the group cache is not refilled.
                if(compositeSessions.Any(cs => cs.ParameterGroups.Count == 0 && cs.Parameters.Count == 0))
                {
                    return new List<IParameterSet>();
                }

                // Must run before the loop, so IndexedCompositeSessions matches the list being
                // merged.
                CreateIndexedCompositeSessions();

                foreach(var compositeSession in compositeSessions)
                {
                    var s = (ICompositeSessionController)compositeSession;
                    var contextIdentifier = s.CompositeSessionContainerInstanceIdentifier.ToString();
                    foreach(var parameter in s.Parameters)
                    {
                        // One parameter set is made per parameter Identifier. For example,
                        // controllers A and B both with "P1" give one set holding both parameters.
                        // The set is created with the container instance identifier as its
                        // context.
                        if(!parameterSetsbyDisplayName.TryGetValue(parameter.Identifier, out var parameterSet))
                        {
                            parameterSet = new ParameterSet(parameter, contextIdentifier);
                            parameterSetsbyDisplayName[parameter.Identifier] = parameterSet;
                        }
                        else
                        {
                            parameterSet.Add(parameter);
                        }
                    }
                }
            }
            
           
            // Runs outside the lock. RefreshParameters assigns ParameterGroups before calling this
            // method, so the cache is filled with the freshly merged groups.
            parameterGroupCache.CacheParametersByGroup(parameterSetsbyDisplayName.Values, ParameterGroups);
            
            return parameterSetsbyDisplayName.Values.ToList();
        }

        private void HandleCompositeSessionControllerOffsetChanged(object sender, OffsetChangedEventArgs eventArgs)
        {
            // Listeners are notified before the model's offsets are updated, so during the event
            // the model still holds the previous values.
            CompositeSessionOffsetChanged?.Invoke(this, new CompositeSessionControllerEventArgs(eventArgs.CompositeSessionController, this));
            eventArgs.CompositeSessionController.CompositeSessionModel.Offset = eventArgs.CompositeSessionController.ManualOffset.Time;
            eventArgs.CompositeSessionController.CompositeSessionModel.GenericOffset = eventArgs.CompositeSessionController.ManualOffset.Generic;
        }

        private void HandleCompositeSessionControllerPrimarySessionChanged(object sender, PrimarySessionChangedEventArgs eventArgs)
        {
            if(PrimarySessionChanged != null)
            {
                PrimarySessionChanged?.Invoke(this, eventArgs);
            }
        }

        /// <summary>
        /// Handling the SessionAdded of a composite session - clears its cached data access, re-syncs AutoFit and refreshes the parameters
        /// </summary>
        private void HandleCompositeSessionControllerSessionAdded(object sender, SessionAddedEventArgs eventArgs)
        {
            // The sender is cast without a check. This handler is only attached to composite
            // session controllers in SubscribeToCompositeSessionControllerEvents.
            var compositeSessionController = (ICompositeSessionController) sender;

            // Ignored once the container holds no controllers.
            if (!HasAnyCompositeSessions)
                return;

            pdaService.RemoveFromCache(compositeSessionController.Key);
            SyncAutoFit(compositeSessionController.Key);
            RefreshParameters();
        }

        private void HandleCompositeSessionTimebaseChanged(object sender, TimebaseChangedEventArgs timebaseChangedEventArgs)
        {
            // The sender is not used here; the controller is taken from the event args.
            var compositeSessionController = timebaseChangedEventArgs.CompositeSession;
            // Primary changes are re-raised with the primary as sender. In whole-session mode they
            // also shift every secondary's timebase.
            if(compositeSessionController == PrimaryCompositeSession)
            {
                PrimaryCompositeSessionTimebaseChanged?.Invoke(PrimaryCompositeSession, timebaseChangedEventArgs);
                if(compositeSessionController.SessionCompareMode.IsWholeSessionMode())
                {
                    SetSecondarySessionWholeSessionCompareTimebases(timebaseChangedEventArgs.Timebase);
                }
            }
            else
            {
                // Secondary changes are re-raised with that controller as sender.
                SecondaryCompositeSessionTimebaseChanged?.Invoke(compositeSessionController, timebaseChangedEventArgs);
            }
        }

        /// <summary>
        /// Reapplies the configured AutoFit values to every controller in a snapshot, then drops
        /// the container's cached data access.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            logger.Trace("Application configuration saved, so re-syncing AutoFit settings for all composite sessions.");
            foreach(var controller in CompositeSessions)
            {
                SyncAutoFit(controller.Key);
            }

            pdaService.RemoveFromCache(Key);
        }

        private void HandleErrorDefinitionsChanged(object sender, EventArgs eventArgs)
        {
            // Senders that are not composite session controllers are ignored. For others the
            // container-level event carries only this container.
            if(!(sender is ICompositeSessionController))
            {
                return;
            }

            ErrorDefinitionsChanged?.Invoke(this, new CompositeSessionContainerControllerEventArgs(this));
        }

        private void HandleEventDefinitionsChanged(object sender, EventArgs eventArgs)
        {
            if(!(sender is ICompositeSessionController))
            {
                return;
            }

            EventDefinitionsChanged?.Invoke(this, new CompositeSessionContainerControllerEventArgs(this));
        }

        private void HandleNewDataArrived(object sender, NewDataArrivedEventArgs e)
        {
            // Adds this container to the controller, parameter identifier and session key taken
            // from the original event.
            if(!(sender is ICompositeSessionController compositeSessionController))
            {
                return;
            }

            CompositeSessionNewDataArrived?
                .Invoke(this, new CompositeSessionNewDataArrivedEventArgs(this, compositeSessionController, e.ParameterIdentifier, e.SessionKey));
        }

        /// <summary>
        /// A controller whose session is no longer available is not removed here. An unload request
        /// is queued on the session service, and the error is logged and sent on the signal bus.
        /// </summary>
        private void HandleNotAvailable(object sender, SessionNotAvailableEventArgs eventArgs)
        {
            if(!(sender is ICompositeSessionController itemToBeRemovedOnError))
            {
                return;
            }

            var sessionUnloadRequest = sessionUnloadRequestFactory.Create(InstanceIdentifier, Key, itemToBeRemovedOnError.InstanceIdentifier, itemToBeRemovedOnError.Key);

            sessionService.Value.QueueSessionUnloadRequest(sessionUnloadRequest);

            string message = string.Format(PlatformResources.SessionIsNoLongerAvailable, itemToBeRemovedOnError.Identifier, DisplayName);
            logger.Error(message);
            signalBus.SendErrorMessage(message);
        }

        private void HandlePannerStateChanged(object sender, PannerStateChangedEventArgs eventArgs)
        {
            PannerStateChanged?.Invoke(this, eventArgs);
        }

        private void HandleParametersChanged(object sender, EventArgs eventArgs)
        {
            if(!(sender is ICompositeSessionController compositeSessionController))
            {
                return;
            }

            // Drops the data access cached for that controller, rebuilds the merged parameters,
            // and only then notifies listeners, so they see the new Parameters.
            pdaService.RemoveFromCache(compositeSessionController.Key);
            
            RefreshParameters();

            ParametersChanged?.Invoke(this, new CompositeSessionControllerEventArgs(compositeSessionController, this));
        }

        /// <summary>
        /// This handler and the three after it are attached only to the primary, and are re-raised
        /// with the primary, not the sender, as source. They do nothing while there is no primary.
        /// </summary>
        private void HandlePrimaryCompositeSessionEventDataResultChanged(object sender, SessionEventsDataResultEventArgs sessionControllerEventArgs)
        {
            if(!HasPrimaryCompositeSession)
            {
                return;
            }
            PrimaryCompositeSessionEventDataResultChanged?.Invoke(PrimaryCompositeSession, sessionControllerEventArgs);
        }

        private void HandlePrimaryCompositeSessionIsReferenceCursorEnabledChanged(object sender, IsReferenceCursorEnabledChangedEventArgs sessionControllerEventArgs)
        {
            if(!HasPrimaryCompositeSession)
            {
                return;
            }
            PrimaryCompositeSessionIsReferenceCursorEnabledChanged?.Invoke(PrimaryCompositeSession, sessionControllerEventArgs);
        }

        private void HandlePrimaryCompositeSessionPointChanged(object sender, PointChangedEventArgs pointChangedEventArgs)
        {
            if(!HasPrimaryCompositeSession)
            {
                return;
            }
            PrimaryCompositeSessionPointChanged?.Invoke(PrimaryCompositeSession, pointChangedEventArgs);
        }

        private void HandlePrimaryCompositeSessionReferencePointChanged(object sender, PointChangedEventArgs pointChangedEventArgs)
        {
            if(!HasPrimaryCompositeSession)
            {
                return;
            }
            PrimaryCompositeSessionReferencePointChanged?.Invoke(PrimaryCompositeSession, pointChangedEventArgs);
        }

        /// <summary>
        /// Attached for every controller and again when a controller becomes primary, so it
        /// forwards StateChanged from any controller, with this container as sender.
        /// </summary>
        private void HandlePrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs eventArgs)
        {
            PrimaryCompositeSessionStateChanged?.Invoke(this, eventArgs);
        }

        private void HandleSessionCompareModeChanged(object sender, SessionCompareModeArgs eventArgs)
        {
            // Adds the instance identifier matching the key to the args before re-raising. If no
            // controller has that key, the args are passed on as received.
            lock(compositeSessionsLock)
            {
                var compositeSessionController = compositeSessions.FirstOrDefault(cs => cs.Key == eventArgs.CompositeSessionKey);
                if(compositeSessionController != null)
                {
                    eventArgs.CompositeSessionInstanceIdentifier = compositeSessionController.InstanceIdentifier;
                }
            }
            CompositeSessionCompareModeChanged?.Invoke(this, eventArgs);
        }

        private void InitialiseColor()
        {
            // A color stored in the model is restored. Otherwise the next color is taken from the
            // container color provider.
            var defaultColor = string.IsNullOrEmpty(CompositeSessionContainerModel.SetColor)
                                   ? containerColorProvider.TakeNextColor()
                                   : new AtlasColor(CompositeSessionContainerModel.SetColor);
            SetColor = defaultColor;
        }

        private void NotifyCompositeSessionAdded(ICompositeSessionController compositeSessionController)
        {
            logger.Trace("Added composite session controller: {0}, IsPrimary: {1}", compositeSessionController.InstanceIdentifier,
                         compositeSessionController.IsPrimary);
            var eventArgs = new CompositeSessionAddedEventArgs(InstanceIdentifier, compositeSessionController);
            CompositeSessionAdded?.Invoke(this, eventArgs);
        }

        private void NotifyCompositeSessionOrderChanged()
        {
            logger.Trace("Composite sessions order changed");
            CompositeSessionOrderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void NotifyCompositeSessionRemoved(ICompositeSessionController compositeSessionController)
        {
            logger.Trace("Removed composite session controller: {0}, IsPrimary: {1}", compositeSessionController.InstanceIdentifier,
                         compositeSessionController.IsPrimary);
            var eventArgs = new CompositeSessionRemovedEventArgs(InstanceIdentifier, compositeSessionController.InstanceIdentifier, compositeSessionController.Key);
            CompositeSessionRemoved?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// IsRemoving is set before listeners run, so EnsurePrimaryIsFirstCompositeSession ignores
        /// this controller from now on.
        /// </summary>
        private void NotifyCompositeSessionRemoving(ICompositeSessionController compositeSessionController)
        {
            logger.Trace("Removing composite session controller: {0}, IsPrimary: {1}", compositeSessionController.InstanceIdentifier,
                         compositeSessionController.IsPrimary);
            var eventArgs = new CompositeSessionRemovedEventArgs(InstanceIdentifier, compositeSessionController.InstanceIdentifier, compositeSessionController.Key);
            
            //This helps us avoid race conditions on removing
            compositeSessionController.IsRemoving = true;
            CompositeSessionRemoving?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Takes the identifier and key as values because the controller has already been disposed
        /// when this runs.
        /// </summary>
        private void NotifyCompositeSessionUnloaded(CompositeSessionIdentifier instanceIdentifier, CompositeSessionKey compositeSessionKey)
        {
            var eventArgs = new CompositeSessionRemovedEventArgs(InstanceIdentifier, instanceIdentifier, compositeSessionKey);
            CompositeSessionUnloaded?.Invoke(this, eventArgs);
        }

        private void NotifyCompositeSessionUnloading(ICompositeSessionController compositeSessionController)
        {
            var eventArgs = new CompositeSessionControllerEventArgs(compositeSessionController, this);
            CompositeSessionUnloading?.Invoke(this, eventArgs);
        }
        private void NotifySetParameterPropertiesToDefault(ICompositeSessionController compositeSessionController)
        {
            var eventArgs = new CompositeSessionControllerEventArgs(compositeSessionController, this);
            ParameterPropertiesSetToDefault?.Invoke(this, eventArgs);
        }
        private void NotifySetParameterPropertiesToPrimary(ICompositeSessionController compositeSessionController)
        {
            var eventArgs = new CompositeSessionControllerEventArgs(compositeSessionController, this);
            ParameterPropertiesSetToPrimary?.Invoke(this, eventArgs);
        }

        private void OnSetNumberChanged(int number) 
        {
            // Only a positive set number with an empty alias puts the resource alias back. Zero or
            // negative numbers leave the alias as it is.
            if(number > 0 && string.IsNullOrEmpty(Alias))
            {
                Alias = PlatformResources.SetAliasText;
            }
        }

        private void ReapplyCompositeSessionSettings(ICompositeSessionController compositeSession, CompositeSessionModel compositeSessionModel)
        {
            // Values stored in the saved model win over the controller's current ones. The per-key
            // setters write both the adapter and the controller model.
            if(compositeSession.AutoFitLaps != compositeSessionModel.CompareAutoFitLaps)
            {
                SetAutoFitLaps(compositeSession.Key, compositeSessionModel.CompareAutoFitLaps);
            }

            // The limits are compared with a tolerance of double.Epsilon, which in practice means
            // any difference at all triggers a reapply.
            if(Math.Abs(compositeSession.AutoFitLimit - compositeSessionModel.CompareAutoFitLapsLimit) > double.Epsilon)
            {
                SetAutoFitLimit(compositeSession.Key, compositeSessionModel.CompareAutoFitLapsLimit);
            }
        }

        private void RefreshCompositeSessionsModel()
        {
            lock(compositeSessionsLock)
            {
                // List position becomes the model Index. With two saved models and three
                // controllers, slots 0 and 1 are updated and reapplied, and the third model is
                // appended.
                for(int i = 0; i < compositeSessions.Count; i++)
                {
                    var compositeSession = compositeSessions[i];
                    compositeSession.CompositeSessionModel.Index = i;
                    if(i < CompositeSessionContainerModel.CompositeSessions.Count)
                    {
                        // The saved model is read before UpdateSession, so
                        // ReapplyCompositeSessionSettings compares against what was stored before
                        // this refresh.
                        var compositeSessionModel = CompositeSessionContainerModel.CompositeSessions[i];
                        CompositeSessionContainerModel.UpdateSession(compositeSession.CompositeSessionModel);
                        ReapplyCompositeSessionSettings(compositeSession, compositeSessionModel);
                    }
                    else
                    {
                        CompositeSessionContainerModel.AddCompositeSession(compositeSession.CompositeSessionModel);
                    }
                }
            }
        }

        private void RefreshParameters()
        {
            lock(compositeSessionsLock)
            {
                // Groups are assigned first because GetParameters caches the parameters by the
                // current ParameterGroups.
                ParameterGroups = GetParameterGroups();
                Parameters = GetParameters();
            }
        }

        private void RefreshPrimarySession(ICompositeSessionControllerInternal compositeSessionToBeRemoved)
        {
            // Does nothing unless the controller being removed is the primary.
            if (!compositeSessionToBeRemoved.IsPrimary)
            {
                return;
            }

            ICompositeSessionControllerInternal promotedSessionToPrimary;

            lock(compositeSessionsLock)
            {
                // The replacement is the first controller in list order that is not the one being
                // removed. When none is left, Reset clears the primary and the panner.
                promotedSessionToPrimary = compositeSessions.FirstOrDefault(a => !a.IsPrimary && a.InstanceIdentifier!= compositeSessionToBeRemoved.InstanceIdentifier);
            }


            if(promotedSessionToPrimary == null)
            {
                Reset();
                return;
            }
            // Enabled state is read before promotion, so a disabled controller that becomes
            // primary can be reported through CompositeSessionEnabledChanged afterwards.
            var wasDisabled = !promotedSessionToPrimary.Enabled;

            // The adapter is told about the promotion before SetPrimaryCompositeSession changes
            // the controller's role.
            compositeSessionContainerAdapter.PromoteSessionToPrimary(promotedSessionToPrimary.Key);

            SetPrimaryCompositeSession(promotedSessionToPrimary.InstanceIdentifier);

            lock(compositeSessionsLock)
            {
                // Offsets are set again here without the controller being removed.
                // SetPrimaryCompositeSession already offset all secondaries, including that one,
                // because it is still in the list.
                foreach(var compositeSessionController in compositeSessions.Where(cs => !cs.IsPrimary && cs.InstanceIdentifier != compositeSessionToBeRemoved.InstanceIdentifier))
                {
                    compositeSessionController.SetSessionOffset(promotedSessionToPrimary.StartTime);
                }
            }

            if(wasDisabled)
            {
                CompositeSessionEnabledChanged?.Invoke(this, new CompositeSessionControllerEventArgs(promotedSessionToPrimary, this));
            }
        }

        private void RefreshSecondarySessionDefaultOffsets()
        {
            lock(compositeSessionsLock)
            {
                // Does nothing while there is no primary. Otherwise every non-primary controller
                // is offset from the primary's start time.
                var primarySessionStartTime = primaryCompositeSession?.StartTime;
                if(!primarySessionStartTime.HasValue)
                {
                    return;
                }

                foreach(var compositeSession in compositeSessions.Where(s => !s.IsPrimary))
                {
                    compositeSession.SetSessionOffset(primarySessionStartTime.Value);
                }
            }
        }

        private void RemoveAllSessions()
        {
            lock(compositeSessionsLock)
            {
                logger.Trace("Removing all ({0}) composite sessions for container: {1}", compositeSessions.Count, InstanceIdentifier);
                // Walks backwards so each index still points at a controller after the one behind
                // it has been removed. Every removal goes through primary refresh, which promotes
                // the next controller until none is left.
                for(var i = compositeSessions.Count - 1; i >= 0; i--)
                {
                    RemoveCompositeSession(compositeSessions[i]);
                }
            }

            Reset();
        }

        private void RemoveCompositeSession(ICompositeSessionController compositeSessionController, bool refreshPrimary = true)
        {
            // Steps run in this order: mark and announce the removal, promote a replacement while
            // the controller is still listed, detach handlers, drop it from the adapter and the
            // list, clean the parameters and the container model, announce, dispose, and finally
            // announce the new order.
            NotifyCompositeSessionRemoving(compositeSessionController);
            var controller = (ICompositeSessionControllerInternal) compositeSessionController;
            if(refreshPrimary)
            {
                RefreshPrimarySession(controller);
            }

            UnsubscribeFromCompositeSessionControllerEvents(compositeSessionController);

            lock(compositeSessionsLock)
            {
                // The controller's own sessions are removed before the controller leaves the
                // container list.
                controller.RemoveAllSessions();
                RemoveCompositeSessionController(compositeSessionController);
            }

            CleanCompareSetParameters(compositeSessionController);

            // The saved model is matched by the Guid behind the controller's instance identifier.
            // If none matches, the container model is left unchanged.
            var compositeSessionModel =
                CompositeSessionContainerModel.CompositeSessions.FirstOrDefault(a => a.Guid.Equals((Guid)compositeSessionController.InstanceIdentifier));
            if(compositeSessionModel != null)
            {
                CompositeSessionContainerModel.RemoveCompositeSession(compositeSessionModel);
            }

            RefreshParameters();

            NotifyCompositeSessionRemoved(compositeSessionController);
            // Disposed only after CompositeSessionRemoved has run, so handlers can still read the
            // controller.
            compositeSessionController.Dispose();

            NotifyCompositeSessionOrderChanged();
        }

        private void RemoveCompositeSessionController(ICompositeSessionController compositeSessionController)
        {
            var compositeSessionKeyOfSoloSession = CompositeSessionKey.Empty;
            lock(compositeSessionsLock)
            {
                compositeSessionContainerAdapter.RemoveCompositeSession(compositeSessionController.Key);
                compositeSessions = compositeSessions.Where(cs => cs.InstanceIdentifier != compositeSessionController.InstanceIdentifier).ToList();

                // With exactly one controller left, its key is remembered. The compare-mode reset
                // then runs outside the lock.
                if(compositeSessions.Count == 1)
                {
                    //This is to clear out all calculateds from the dataresult.
                    compositeSessionKeyOfSoloSession = compositeSessions[0].Key;
                }
            }

            if(compositeSessionKeyOfSoloSession != CompositeSessionKey.Empty)
            {
                //When the number of Composite sessions goes down to one, we need to clear all calculateds.
                SetSessionCompareMode(compositeSessionKeyOfSoloSession, SessionCompareMode.None, SessionKey.Empty, 0);
            }
        }

        private void RemoveInErrorPdas(ICompositeSessionController compositeSession)
        {
            pdaService.RemoveInErrorPda(compositeSession.Key);
        }

        /// <summary>
        /// Demotes the primary, detaches the primary-only handlers and resets the panner. Its
        /// general controller handlers stay attached.
        /// </summary>
        private void Reset()
        {
            // We set primaryCompositeSession to null since it is no longer a valid base for the other controllers.
            var compositeSessionController = primaryCompositeSession;
            if(compositeSessionController != null)
            {
                compositeSessionController.SetPrimary(false);
                UnsubscribeFromPrimaryCompositeSessionEvents(compositeSessionController);
            }

            primaryCompositeSession = null;

            panner.Reset();
        }

        private void SetSecondarySessionWholeSessionCompareTimebases(IDataRange primarySessionTimebase)
        {
            // Runs for each secondary in a snapshot. The offset from the primary is converted
            // through the active display's axis mapping, which is looked up again on each pass.
            foreach(var compositeSessionController in CompositeSessions.Where(s => !s.IsPrimary))
            {
                var axisMapping = ActiveDisplayXAxisMappingInstance();
                var result = compositeSessionController.ToTimeOffset(axisMapping);
                // The primary's timebase, shifted by this offset, becomes the secondary's
                // timebase, and its cursor is placed at the centre of that range.
                var timeRange = primarySessionTimebase.AddOffset(compositeSessionController.OffsetFromPrimary(result));
                compositeSessionController.SetTimebase(timeRange, true);
                compositeSessionController.SetPoint(timeRange.Center, false);
            }
        }

        private void SetSetColor(AtlasColor color)
        {
            // Assigning an equal color does nothing. The old value is read before the field
            // changes, so the event receives both colors.
            if(setColor != color)
            {
                var oldValue = SetColor;

                setColor = color;
                CompositeSessionContainerModel.SetColor = color.Value;
                UpdateContainerProperties();
                SetColorChanged?.Invoke(this, new ValueChangedEventArgs<AtlasColor>(oldValue, color));
            }
        }

        private void SubscribeToCompositeSessionControllerEvents(ICompositeSessionController compositeSessionController)
        {
            logger.Trace("Subscribing to composite compositeSessionController controller events: {0}, IsPrimary: {1}"
                        ,compositeSessionController.InstanceIdentifier
                        ,compositeSessionController.IsPrimary);

            // Every controller in the container gets these handlers.
            // SubscribeToPrimaryCompositeSessionEvents adds the primary-only set on top.
            compositeSessionController.SessionAdded += HandleCompositeSessionControllerSessionAdded;
            compositeSessionController.ParametersChanged += HandleParametersChanged;
            compositeSessionController.NewDataArrived += HandleNewDataArrived;
            compositeSessionController.EventDefinitionsChanged += HandleEventDefinitionsChanged;
            compositeSessionController.ErrorDefinitionsChanged += HandleErrorDefinitionsChanged;
            compositeSessionController.StateChanged += HandlePrimaryCompositeSessionStateChanged;
            compositeSessionController.OffsetChanged += HandleCompositeSessionControllerOffsetChanged;
            compositeSessionController.TimebaseChanged += HandleCompositeSessionTimebaseChanged;

            compositeSessionController.PrimarySessionChanged += HandleCompositeSessionControllerPrimarySessionChanged;

            compositeSessionController.NotAvailable += HandleNotAvailable;

        }

        private void SubscribeToEvents()
        {
            // Container-level handlers: panner state, adapter compare-mode changes and
            // configuration saves. UnsubscribeFromEvents removes the same three.
            panner.StateChanged += HandlePannerStateChanged;

            compositeSessionContainerAdapter.SessionCompareModeChanged += HandleSessionCompareModeChanged;
            configurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        /// <summary>
        /// Must be paired with UnsubscribeFromPrimaryCompositeSessionEvents whenever the primary
        /// changes, or the old primary would keep forwarding point and cursor events.
        /// </summary>
        private void SubscribeToPrimaryCompositeSessionEvents(ICompositeSessionController compositeSessionController)
        {
            compositeSessionController.EventDataResultChanged += HandlePrimaryCompositeSessionEventDataResultChanged;
            compositeSessionController.PointChanged += HandlePrimaryCompositeSessionPointChanged;
            compositeSessionController.ReferencePointChanged += HandlePrimaryCompositeSessionReferencePointChanged;
            compositeSessionController.IsReferenceCursorEnabledChanged += HandlePrimaryCompositeSessionIsReferenceCursorEnabledChanged;
            compositeSessionController.StateChanged += HandlePrimaryCompositeSessionStateChanged;
        }

        /// <summary>
        /// Applies the AutoFit settings from the global configuration to the composite session.
        /// </summary>
        /// <param name="key">The key of composite session </param>
        private void SyncAutoFit(CompositeSessionKey key)
        {
            // Each setting is applied only when the configuration holds it. If both are missing,
            // nothing is changed but CompositeSessionAutoFitChanged is still raised.
            if(configurationService.TryGetBooleanValue(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryWorkbook, PlatformResources.ConfigurationAutoFitLaps, out var autoFitValue))
            {
                SetAutoFitLaps(key, autoFitValue);
            }

            if(configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryGeneral, PlatformResources.SettingsSubCategoryWorkbook, PlatformResources.ConfigurationAutoFitLimit, out var autoFitLimit))
            {
                SetAutoFitLimit(key, autoFitLimit);
            }

            CompositeSessionAutoFitChanged?.Invoke(this, new CompositeSessionAutoFitChangedEventArgs(key));
        }

        private bool TryGetCurrentGearIndex(ParameterValues samples, ref int startIndex)
        {
            // Needs at least two samples. Equal first samples start at index 0, different ones at
            // 1. For example, data [3, 3] gives 0 and [3, 4] gives 1. A block of one sample stops
            // the search.
            if(samples.SampleCount > 1)
            {
                startIndex = samples.Data[0].Equals(samples.Data[1]) ? 0 : 1;
                return true;
            }            
            
            return false;           
        }

        private bool TryGetNextGearShiftCursorPoint(ICompositeSessionController compositeSession, SampleDirection sampleDirection, out long point)
        {
            // Returns false with point 0 when no composite data access exists for this parameter
            // on the controller's key.
            var pda = pdaService.GetCompositePda(compositeSession.Key, "NGear:Chassis");
            if(pda == null)
            {
                point = 0;
                return false;
            }

            // Reading starts at the controller's current cursor, forwards or backwards depending
            // on the direction.
            pda.GoTo(compositeSession.Point);
            double currentGear = double.MaxValue;
            var finished = false;

            while(!finished)
            {
                var dataValues = sampleDirection == SampleDirection.Forward ? pda.GetNextSamples(1000) : pda.GetPreviousSamples(1000);

                if(dataValues != null && dataValues.SampleCount > 0)
                {      
                    int startIndex = 0; // needed for GetPoint

                    // Only the first block sets the reference gear. Scanning of that block starts
                    // one place after the reference sample.
                    if(currentGear.Equals(double.MaxValue))
                    {
                        if(TryGetCurrentGearIndex(dataValues, ref startIndex))
                        {
                            currentGear = dataValues.Data[startIndex];
                            startIndex++;
                        }
                        else
                        {
                            point = 0;
                            return false;
                        }
                    }

                    var sampleCount = Math.Min(1000, dataValues.SampleCount);
                    // A block with fewer than 1000 samples is the last one, so the loop ends after
                    // scanning it.
                    finished = sampleCount < 1000;

                    // The first sample whose value exists and differs from the reference gear
                    // gives the point. For example, forward data [2, 2, 2, 3] uses gear 2, scans
                    // from index 1 and stops at index 3.
                    for(var index = startIndex; index < sampleCount; index++)
                    {
                        if(dataValues.DataStatus[index].HasBitFlag(DataStatusType.ValueExists) && !dataValues.Data[index].Equals(currentGear))
                        {
                            point = dataValues.Timestamp.GetPoint(sampleDirection, index);
                            return true;
                        }
                    }
                }
                else
                {
                    point = 0;
                    return false;
                }
            }

            // Reached when the last block held no change of gear.
            point = 0;
            return false;

        }

        private void UnsubscribeFromCompositeSessionControllerEvents(ICompositeSessionController compositeSessionController)
        {
            logger.Trace("Unsubscribing from composite session controller events: {0}, IsPrimary: {1}"
                        ,compositeSessionController.InstanceIdentifier
                        ,compositeSessionController.IsPrimary);

            // Mirrors SubscribeToCompositeSessionControllerEvents. Primary-only handlers are
            // removed separately, in SetPrimaryCompositeSession and Reset.
            compositeSessionController.SessionAdded -= HandleCompositeSessionControllerSessionAdded;
            compositeSessionController.ParametersChanged -= HandleParametersChanged;
            compositeSessionController.NewDataArrived -= HandleNewDataArrived;
            compositeSessionController.EventDefinitionsChanged -= HandleEventDefinitionsChanged;
            compositeSessionController.ErrorDefinitionsChanged -= HandleErrorDefinitionsChanged;
            compositeSessionController.StateChanged -= HandlePrimaryCompositeSessionStateChanged;
            compositeSessionController.OffsetChanged -= HandleCompositeSessionControllerOffsetChanged;
            compositeSessionController.TimebaseChanged -= HandleCompositeSessionTimebaseChanged;

            compositeSessionController.PrimarySessionChanged -= HandleCompositeSessionControllerPrimarySessionChanged;
            compositeSessionController.NotAvailable -= HandleNotAvailable;
        }

        private void UnsubscribeFromEvents()
        {
            panner.StateChanged -= HandlePannerStateChanged;

            compositeSessionContainerAdapter.SessionCompareModeChanged -= HandleSessionCompareModeChanged;
            configurationService.ConfigurationSaved -= HandleConfigurationSaved;
        }

        /// <summary>
        /// Detaches the handlers added for the primary, including the second StateChanged handler
        /// that a controller gets when it becomes primary.
        /// </summary>
        private void UnsubscribeFromPrimaryCompositeSessionEvents(ICompositeSessionController compositeSessionController)
        {
            compositeSessionController.EventDataResultChanged -= HandlePrimaryCompositeSessionEventDataResultChanged;
            compositeSessionController.PointChanged -= HandlePrimaryCompositeSessionPointChanged;
            compositeSessionController.ReferencePointChanged -= HandlePrimaryCompositeSessionReferencePointChanged;
            compositeSessionController.IsReferenceCursorEnabledChanged -= HandlePrimaryCompositeSessionIsReferenceCursorEnabledChanged;
            compositeSessionController.StateChanged -= HandlePrimaryCompositeSessionStateChanged;
        }

        private void UpdateContainerProperties()
        {
            // Only the primary receives the container's color, number and alias. Secondaries are
            // not updated.
            primaryCompositeSession?.UpdateContainerProperties(SetColor, SetNumber, Alias);
        }


        #region Event Tracking
        private string GetEventTrackingDefinition()
        {
            configurationService.TryGetStringValue("Plugins", WaveformPluginDescription, ConfigurationEventTrackingDefinition, out string eventTrackingDefinition);

            // A missing or empty setting is returned as an empty string, never null.
            if(!string.IsNullOrEmpty(eventTrackingDefinition))
            {
                return eventTrackingDefinition;
            }

            return "";
        }

         
        private long GetNextEventPoint(long currentPoint, bool moveToPreviousPoint)
        {
            string eventTrackingDefinition = GetEventTrackingDefinition();

            var primaryComposite = primaryCompositeSession;
            if(primaryComposite == null)
            {
                return long.MaxValue;
            }

            // Backwards searches the range from the primary's start to the current point, forwards
            // from the current point to its end. The timestamp search is then run in the matching
            // direction on the filtered events.
            var events = eventService.Value.GetFilteredEventsForCompositeSession(primaryComposite.Key, moveToPreviousPoint ? primaryComposite.StartTime : currentPoint, moveToPreviousPoint ? currentPoint : primaryComposite.EndTime);

            if (!moveToPreviousPoint)
            {
                return events.GetNextTimestampForEvent(currentPoint, eventTrackingDefinition);           
            }
            else
            {
                return events.GetPreviousTimestampForEvent(currentPoint, eventTrackingDefinition);
            }
        }

        #endregion Event Tracking

        private string GetCompareModeSettingString()
        {
            // The output is not checked, so a missing setting returns null. LoadSession's switch
            // treats that as the default case.
            configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryData, PlatformResources.ParameterPropertiesCompareModeText, out string compareModeSettingValue);
            return compareModeSettingValue;
        }
    }
}
