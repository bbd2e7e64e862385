/*
 * Combines the session controllers loaded into one composite session and presents them as a single
 * session. It keeps one shared timebase window, cursor point, reference point, lap list, parameter
 * set, event set and error set for all of them. LoadSession has the composite adapter load a
 * session, wraps it in a controller from the factory, adds it to a list guarded by
 * sessionControllersLock and subscribes to its events. Those events drive parameter
 * re-initialisation, event-definition and error refreshes, and event-data queries posted through a
 * 100 ms throttle. Every timebase change passes through GetValidRange before TimebaseChanged fires
 * and event data is requested again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.Errors.Interfaces;
using RENVINIX.Atlas.Api.Data.Events;
using RENVINIX.Atlas.Api.Data.Events.Interfaces;
using RENVINIX.Atlas.Api.Data.Panning;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using PrimarySessionChangedEventArgs = RENVINIX.Atlas.Api.Data.Sessions.PrimarySessionChangedEventArgs;
using RENVINIX.Atlas.Api.Data.Zoom;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data;
using RENVINIX.Atlas.Platform.Data.Events;
using RENVINIX.Atlas.Platform.Data.Parameters;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Parameters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.ObjectPool;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Controllers
{
  /// <summary>
  /// Serves as the composite controller and as an append-load target. Most session-level values,
  /// such as times, state, mode, markers and compare settings, are read straight from the composite
  /// adapter rather than stored here.
  /// </summary>
  internal class CompositeSessionController :
    DisposableBase,
    ICompositeSessionControllerInternal,
    IAppendLoadTarget
  {
    /// <summary>
    /// 100,000 ns, which is 0.1 ms. GetValidRange uses it as the minimum width when State is not
    /// None, and as the width of the fallback range it builds when no Timebase exists yet.
    /// </summary>
    private const long MinTimebaseRangeHistoricNs = 100000L;
    /// <summary>
    /// 10,000,000 ns, which is 10 ms. GetValidRange uses it as the minimum width when State is
    /// None. CalculateZoomTimebase refuses any zoom-in that would go below it.
    /// </summary>
    private const long MinTimebaseRangeLiveNs = 10000000L;
    private const double MouseZoomMultiplier = 0.8;
    /// <summary>
    /// Because this value is below 1, CalculateZoomTimebase takes its second branch. Zooming in
    /// multiplies the window length by 0.8 and zooming out divides by it: a 10 s window becomes 8 s
    /// or 12.5 s.
    /// </summary>
    private const double StepZoomMultiplier = 0.8;

    private readonly ICompositeSessionAdapter compositeSessionAdapter;
    private readonly IAtlasMetrics atlasMetrics;
    private readonly ILogger logger;
    private readonly ISignalBus signalBus;
    private readonly ISessionControllerFactory sessionControllerFactory;
    /// <summary>
    /// Guarded by sessionControllersLock. Order matters: PromoteSessionToPrimary moves a controller
    /// to index 0, and GetParameters keeps the first parameter seen for each identifier in this
    /// order.
    /// </summary>
    private readonly List<ISessionController> sessionControllers;
    private readonly ISessionLoadResultFactory sessionLoadResultFactory;
    private readonly ICompositeSessionColorProvider compositeSessionColorProvider;
    private readonly IDataRangeFactory dataRangeFactory;
    private readonly IParameterGroupCache<IParameter> parameterGroupCache;
    private readonly ISessionStateMonitor<ICompositeSessionAdapter> sessionStateMonitor;
    private readonly ITimebaseInteractionAssistant timebaseInteractionAssistant;
    /// <summary>
    /// Created in the constructor with DoRefreshEventData as its callback and a 100 ms interval.
    /// RefreshEventData posts to it instead of querying directly.
    /// </summary>
    private readonly IInvalidateThrottle<IEventDataRequest> eventDataRequestThrottle;
    /// <summary>
    /// Hands out EventDataResult objects sized by the event count passed to GetItem. Results that
    /// leave the EventDataResult property are released.
    /// </summary>
    private readonly IItemCache<IEventDataResult> eventDataResultCache;
    private readonly CompositeDisposable signalSubscriptions;

    private AtlasColor color;
    private IEventDataResult eventDataResult;
    private bool isReferenceCursorEnabled;
    private ManualOffset manualOffset;
    private IReadOnlyList<IParameter> parameters;
    /// <summary>
    /// The Parameters setter keeps this in step with parameters. GetParameterByIdentifier also adds
    /// entries found by its fallback search, so it can hold keys that are not in Parameters.
    /// </summary>
    private IDictionary<string, IParameter> parametersByIdentifier;
    private long referencePoint;
    private string setAlias;
    private AtlasColor setColor;
    private int setNumber;
    /// <summary>
    /// The visible time window in nanoseconds. It is null until the first SetTimebase call, and the
    /// private Timebase setter is the only place that writes it.
    /// </summary>
    private IDataRange timebase;

    public CompositeSessionController(ICompositeSessionAdapter compositeSessionAdapter,
                                      IAtlasMetrics atlasMetrics,
                                      ILogger logger,
                                      ISignalBus signalBus,
                                      ISessionControllerFactory sessionControllerFactory,
                                      ISessionLoadResultFactory sessionLoadResultFactory,
                                      CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
                                      IParameterGroupCacheFactory parameterGroupCacheFactory,
                                      ICompositeSessionColorProvider compositeSessionColorProvider,
                                      IInvalidateThrottleFactory invalidateThrottleFactory,
                                      IItemCacheFactory itemCacheFactory,
                                      ISessionStateMonitorFactory sessionStateMonitorFactory,
                                      IDataRangeFactory dataRangeFactory,
                                      ITimebaseInteractionAssistant timebaseInteractionAssistant,
                                      CompositeSessionModel compositeSessionModel = null,
                                      ISessionSummary sessionSummary = null)
    {
      this.compositeSessionAdapter = compositeSessionAdapter;
      this.atlasMetrics = atlasMetrics;
      this.logger = logger;
      this.signalBus = signalBus;
      this.sessionControllerFactory = sessionControllerFactory;
      this.sessionLoadResultFactory = sessionLoadResultFactory;
      this.compositeSessionColorProvider = compositeSessionColorProvider;
      this.CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
      this.dataRangeFactory = dataRangeFactory;
      this.timebaseInteractionAssistant = timebaseInteractionAssistant;
      this.SessionSummary = sessionSummary;

      // Collections start empty rather than null so that the getters and the lap and event queries
      // work before any session is loaded.
      this.Laps = new List<ILap>();
      this.Events = new IEventData[0];
      this.Errors = ImmutableList<ErrorData>.Empty;
      this.ErrorDefinitions = ImmutableList<IErrorDefinition>.Empty;
      this.EventDefinitions = new List<IEventDefinition>();
      this.sessionControllers = new List<ISessionController>();
      this.Parameters = new List<IParameter>();
      this.ParameterGroups = new List<IParameterGroup>();
      this.signalSubscriptions = new CompositeDisposable();
      this.ZoomHistory = new List<ZoomItem>();
      this.CompositeSessionModel = compositeSessionModel ?? new CompositeSessionModel();
      // Must follow the model assignment above, because the identifier is built from the model's
      // Guid.
      this.InstanceIdentifier = new CompositeSessionIdentifier(this.CompositeSessionModel.Guid);
      // Runs the Color setter, so the provider and CompositeSessionModel have to be assigned
      // before this call. The setter also writes the chosen color back into the model as a string.
      this.InitialiseColor();
      this.parameterGroupCache = parameterGroupCacheFactory.Create<IParameter>();
      this.sessionStateMonitor = sessionStateMonitorFactory.Create<ICompositeSessionAdapter>(this.compositeSessionAdapter);

      this.eventDataRequestThrottle = invalidateThrottleFactory.Create<IEventDataRequest>(this.DoRefreshEventData, TimeSpan.FromMilliseconds(100));

      this.eventDataResultCache =
        itemCacheFactory.Create<IEventDataResult>(maxItems => new EventDataResult(maxItems));

      // Subscriptions come last so that no handler can run against a half-built controller.
      this.SubscribeToCompositeSessionAdapterEvents();
      this.SubscribeToSessionStateMonitorEvents();
      this.SubscribeToSignals();
    }

    public event EventHandler<ColorChangedEventArgs> ColorPropertyChanged;
    public event EventHandler EndTimeChanged;
    public event EventHandler ErrorDefinitionsChanged;
    public event EventHandler ErrorsSynchronized;
    public event EventHandler<SessionEventDataEventArgs> EventDataAdded;
    public event EventHandler<SessionEventsDataResultEventArgs> EventDataResultChanged;
    public event EventHandler EventDefinitionsChanged;
    public event EventHandler EventsSynchronized;
    public event EventHandler<IsReferenceCursorEnabledChangedEventArgs> IsReferenceCursorEnabledChanged;
    public event EventHandler<IsVisibleChangedEventArgs> IsVisibleChanged;
    public event EventHandler LapsRebuilt;
    public event EventHandler MarkerAdded;
    public event EventHandler<NewDataArrivedEventArgs> NewDataArrived;
    public event EventHandler<NewFastestLapEventArgs> NewFastestLap;
    public event EventHandler<SessionNotAvailableEventArgs> NotAvailable;
    public event EventHandler<OffsetChangedEventArgs> OffsetChanged;
    public event EventHandler ParametersChanged;
    public event EventHandler<PointChangedEventArgs> PointChanged;
    public event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;
    public event EventHandler<PointChangedEventArgs> ReferencePointChanged;
    public event EventHandler<SessionAddedEventArgs> SessionAdded;
    public event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;
    public event EventHandler<SessionRemovedEventArgs> SessionRemoved;
    public event EventHandler<ShowParameterGroupEventArgs> ShowFunctionsChanged;
    public event EventHandler<ShowParameterGroupEventArgs> ShowSlowRowParametersChanged;
    public event EventHandler<ShowParameterGroupEventArgs> ShowVirtualParametersChanged;
    public event EventHandler StartTimeChanged;
    public event EventHandler<SessionStateChangedEventArgs> StateChanged;
    public event EventHandler<TimebaseChangedEventArgs> TimebaseChanged;

    Guid IAppendLoadTarget.AppendBatchIdentifier { get; set; }

    public bool AutoFitLaps
    {
      get { return this.compositeSessionAdapter.AutoFitLaps; }
    }

    public double AutoFitLimit
    {
      get { return this.compositeSessionAdapter.AutoFitLimit; }
    }

    public uint TeamId
    {
      get { return this.compositeSessionAdapter.TeamId; }
    }

    public bool CanUndoZoom
    {
      // ZoomHistory is never trimmed here, so undo stays possible until SetPrimary(false) clears
      // it.
      get { return this.ZoomHistory.Any(); }
    }

    public AtlasColor Color
    {
      get { return this.color; }
      // The old color is handed back to the provider and the new one claimed before the model
      // string is updated and ColorPropertyChanged fires. Assigning the same color does nothing.
      set
      {
        if (this.color != value)
        {
          var oldColor = this.color;
          this.color = value;

          this.compositeSessionColorProvider.ReleaseColor(oldColor);
          this.compositeSessionColorProvider.TryTakeColor(value);

          this.CompositeSessionModel.Color = value.ToString();

          this.NotifyColorChanged();
        }
      }
    }

    public SessionKey CompareLapSessionKey => this.compositeSessionAdapter.CompareLapSessionKey;

    public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }
    public CompositeSessionMode CompositeSessionMode
    {
      get => this.compositeSessionAdapter.CompositeSessionMode;
      // The mode decides which controllers' events GetFilterEventData counts: only the first in
      // Single mode, all of them otherwise. The laps come from the adapter, so both are rebuilt
      // before the mode-changed signal goes out.
      set
      {
        if (this.compositeSessionAdapter.CompositeSessionMode == value)
        {
          return;
        }
        this.compositeSessionAdapter.CompositeSessionMode = value;
        this.RebuildLaps();
        this.RefreshEventData(this.Timebase);

        this.SignalCompositeSessionModeChanged();
      }
    }
    
    public CompositeSessionModel CompositeSessionModel { get; }

    public long DefaultOffset { get; private set; }

    public bool Enabled
    {
      get { return this.compositeSessionAdapter.Enabled; }
    }

    public long EndTime
    {
      get { return ((ISessionStateProvider) this.compositeSessionAdapter).EndTime; }
    }

    public IImmutableList<IErrorDefinition> ErrorDefinitions { get; private set; }

    public IImmutableList<ErrorData> Errors { get; private set; }

    public bool ErrorsSynchronizing
    {
      get { 
        // SessionControllers takes the same lock again. Monitor locks are re-entrant for the same
        // thread, so the nested call does not block.
        lock (this.sessionControllersLock)
        {
          return
            this.SessionControllers.Any(eachSession => eachSession.ErrorsSynchronizing);
        }
      }
    }

    public IEventDataResult EventDataResult
    {
      get { return this.eventDataResult; }
      // The previous result is released before it is replaced, so listeners must not keep using an
      // old result after EventDataResultChanged. Assigning null releases the current result and
      // raises the event with null.
      private set
      {
        if (this.eventDataResult == value)
        {
          return;
        }

        this.eventDataResult?.Release();

        this.eventDataResult = value;

        var eventArgs = new SessionEventsDataResultEventArgs(this, this.eventDataResult);

        this.EventDataResultChanged?.Invoke(this, eventArgs);
      }
    }

    public IReadOnlyList<IEventDefinition> EventDefinitions { get; private set; }

    public IReadOnlyCollection<IEventData> Events { get; private set; }

    public string Identifier
    {
      get { return this.compositeSessionAdapter.Identifier; }
    }

    public CompositeSessionIdentifier InstanceIdentifier { get; }

    /// <summary>
    /// True once at least one session has been loaded. FilterEventData, GetFilterEventData,
    /// UpdateErrorData and UpdateErrorDefinitions all return early while it is false.
    /// </summary>
    public bool IsAvailable
    {
      get
      {
        lock (this.sessionControllersLock)
        {
          return this.sessionControllers.Any();
        }
      }
    }

    public bool IsDisposed => base.IsDisposed;

    public bool IsPrimary { get; private set; }

    public bool IsReferenceCursorEnabled
    {
      get { return this.isReferenceCursorEnabled; }
      // Enabling the cursor snaps ReferencePoint to the current Point, which can raise
      // ReferencePointChanged before IsReferenceCursorEnabledChanged. Disabling it leaves
      // ReferencePoint where it was.
      set
      {
        if (this.isReferenceCursorEnabled == value)
        {
          return;
        }
        this.isReferenceCursorEnabled = value;
        if (value)
        {
          this.ReferencePoint = this.Point;
        }
        this.IsReferenceCursorEnabledChanged?.Invoke(this, new IsReferenceCursorEnabledChangedEventArgs(this));
      }
    }

    public bool IsRemoving { get; set; }

    public bool IsVisible { get; private set; }

    public CompositeSessionKey Key
    {
      get { return this.compositeSessionAdapter.Key; }
    }

    public IReadOnlyList<ILap> Laps { get; private set; }

    public ManualOffset ManualOffset
    {
      get { return this.manualOffset; }
      // Only the offset's Time is pushed to the adapter. The whole ManualOffset value is kept here
      // for comparison and for readers of the getter.
      set
      {
        if (this.ManualOffset == value)
        {
          return;
        }
        this.manualOffset = value;

        this.compositeSessionAdapter.SetOffsetValue(value.Time);

        this.OffsetChanged?.Invoke(this,
            new OffsetChangedEventArgs(this));
      }
    }

    public IImmutableList<(IMarker, SessionKey)> Markers => this.compositeSessionAdapter.Markers;

    public IReadOnlyList<IParameterGroup> ParameterGroups { get; private set; }

    public IReadOnlyList<IParameter> Parameters
    {
      get { return this.parameters; }
      // ToDictionary throws on a duplicate Identifier. GetParameters removes duplicates before the
      // list arrives here. A null value, as set during disposal, clears the dictionary too.
      private set
      {
        this.parameters = value;
        this.parametersByIdentifier = this.parameters?.ToDictionary(p => p.Identifier);
      }
    }

    public long Point { get; private set; }

    public bool RainbowModeEnabled
    {
      // Stored in the composite model under the property's own name, so the setting travels with
      // the model. TraceVisibility below works the same way but defaults to true.
      get { return this.CompositeSessionModel.GetValue<bool>(nameof(this.RainbowModeEnabled)); }
      set { this.CompositeSessionModel.SetValue(nameof(this.RainbowModeEnabled), value); }
    }

    public long ReferencePoint
    {
      get { return this.referencePoint; }
      private set
      {
        if (this.referencePoint == value)
        {
          return;
        }
        this.referencePoint = value;
        this.ReferencePointChanged?.Invoke(this,
            new PointChangedEventArgs(this.referencePoint));
      }
    }

    public int CompareLapId
    {
      get { return this.compositeSessionAdapter.CompareLapId; }
    }

    public short CompareLapNumber
    {
      get { return this.compositeSessionAdapter.CompareLapNumber; }
    }

    public SessionCompareMode SessionCompareMode
    {
      get { return this.compositeSessionAdapter.SessionCompareMode; }
    }

    /// <summary>
    /// Returns a copy taken under the lock, so callers can enumerate it while sessions are added or
    /// removed. Each read allocates a new list, and two reads can differ.
    /// </summary>
    public IReadOnlyList<ISessionController> SessionControllers
    {
      get
      {
        lock (this.sessionControllersLock)
        {
          return sessionControllers.ToList();
        }
      }
    }

    public DateTime SessionEpochDate => this.compositeSessionAdapter.SessionEpochDate;

    public ISessionSummary SessionSummary { get; }

    public string SetAlias
    {
      get { return this.setAlias; }
      set
      {
        if (this.setAlias != value)
        {
          this.setAlias = value;
        }
      }
    }
    public AtlasColor SetColor
    {
      get { return this.setColor; }
      set
      {
        if (this.setColor != value)
        {
          this.setColor = value;
        }
      }
    }
    public int SetNumber
    {
      get { return this.setNumber; }
      set
      {
        if (this.setNumber != value)
        {
          this.setNumber = value;
        }
      }
    }

    public long StartTime
    {
      get { return this.compositeSessionAdapter.StartTime; }
    }

    public SessionState State
    {
      get { return ((ISessionStateProvider) this.compositeSessionAdapter).State; }
    }

    /// <summary>
    /// Setting a value equal to the current one is skipped only when State is not None. In State
    /// None the same range is stored again and the events fire again.
    /// </summary>
    public IDataRange Timebase
    {
      get { return this.timebase; }
      private set
      {
        if (this.State != SessionState.None && this.timebase != null && this.timebase.Equals(value))
        {
          return;
        }

        // A TimebaseRange signal is sent only when both the old and the new range exist and their
        // lengths differ, so panning at a fixed width sends nothing.
        if (this.timebase != null && value != null && this.timebase.Length != value.Length)
        {
          this.signalBus.Send(new TimebaseRange(value.Length));
        }

        this.timebase = value;

        // A null range is stored but raises no event and posts no event-data refresh.
        if (this.timebase != null)
        {
          this.TimebaseChanged?.Invoke(this, new TimebaseChangedEventArgs(this.timebase, this));

          RefreshEventData(this.timebase);
        }
      }
    }

    public bool TraceVisibility {
      get { return this.CompositeSessionModel.GetValue(nameof(this.TraceVisibility), true); }
      set { this.CompositeSessionModel.SetValue(nameof(this.TraceVisibility), value); }
    }

    public void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey)
    {
      this.compositeSessionAdapter.AddOrUpdateMarker(marker, sessionKey);
    }

    public void RemoveMarker(IMarker marker, SessionKey sessionKey)
    {
      this.compositeSessionAdapter.RemoveMarker(marker, sessionKey);
    }

    public IList<ZoomItem> ZoomHistory { get; }

    public IDataRange CalculateZoomTimebase(bool isMouseZoom, bool isPanning, bool zoomIn)
    {
      // Needs a non-null Timebase.
      return this.CalculateZoomTimebase(this.Timebase.Start, this.Timebase.End, false /* Mouse zooms are handled directly. */, isPanning, zoomIn);
    }

    /// <summary>
    /// Example: window 0 to 1,000,000,000 ns with Point at 250,000,000, zooming in without panning.
    /// The ratio is 0.25 and the new length is 800,000,000, so the new window is 50,000,000 to
    /// 850,000,000 and Point keeps its quarter position. An empty or reversed window returns null.
    /// </summary>
    public IDataRange CalculateZoomTimebase(long timebaseStart, long timebaseEnd, bool isMouseZoom, bool isPanning, bool zoomIn)
    {
      var length = timebaseEnd - timebaseStart; //current length (ns)
      if (length <= 0)
      {
        return null;
      }

      var zoomMultiplier = 0.8d;

      if (!isMouseZoom)
      {
        zoomMultiplier = StepZoomMultiplier;
      }

      double newLength;
      if (zoomMultiplier > 1d)
      {
        newLength = length * zoomMultiplier;
        if (zoomIn)
        {
          newLength = length / zoomMultiplier;
        }
      }
      else
      {
        newLength = length / zoomMultiplier;
        if (zoomIn)
        {
          newLength = length * zoomMultiplier;
        }
      }

      //don't allow zoom less than 10 milliseconds
      if (zoomIn && newLength < MinTimebaseRangeLiveNs)
      {
        // Returns a new range with the same bounds, so a zoom-in at the 10 ms floor leaves the
        // window unchanged.
        return this.dataRangeFactory.Create(timebaseStart, timebaseEnd);
      }

      double start;
      double end;

      if (isPanning)
      {
        // When panning left or right the end edge stays fixed and only the start moves.
        var panStart = (double)timebaseEnd - newLength;
        return this.dataRangeFactory.Create(
            (long) panStart, timebaseEnd);
      }
      else
      {
        // calculate distance of current point from fixed timebase edge
        var indexRatio = (double)(this.Point - timebaseStart) / length;
        // Point keeps the same fraction of the window before and after the zoom, so zooming is
        // centred on the cursor rather than on the middle of the window.
        start = this.Point - indexRatio * newLength;
        end = this.Point + (1 - indexRatio) * newLength;

        // account for session limits
        if (start < StartTime)
        {
          // Shifts the whole window right by the overshoot instead of shrinking it. That shift can
          // push the end past EndTime, which the next check catches.
          var toFix = StartTime - start;
          start = StartTime;
          end += toFix;
        }
        if (end > EndTime)
        {
          var toFix = end - EndTime;
          end = EndTime;
          start -= toFix;

          // if this moves it before the session start, reset to the session start, as it can't go any lower
          if (start < StartTime)
          {
            start = StartTime;
          }
        }
      }

      return this.dataRangeFactory.Create((long)start, (long)end);
    }

    /// <summary>
    /// Runs the query on the thread pool. It skips the IsPrimary check that FilterEventData applies
    /// and does not store its result in EventDataResult, so that setter's Release does not apply to
    /// it. It returns null when no session is loaded.
    /// </summary>
    public Task<IEventDataResult> GetEventDataAsync(IDataRange range)
    {
      if (range == null)
      {
        throw new ArgumentNullException("range");
      }

      return Task.Run(() => this.GetFilterEventData(new EventDataRequest(this.Key, range)));
    }
    /// <summary>
    /// If more than one lap carries IsFastest, the one with the smallest LapTime wins. It returns
    /// null when no lap is flagged.
    /// </summary>
    public ILap GetFastestLap()
    {
      return this.Laps?
          .Where(x => x.IsFastest)
          .OrderBy(x => x.LapTime)
          .FirstOrDefault();
    }
    public ILap GetLap(int lapId, SessionKey sessionKey)
    {
      return this.Laps.FirstOrDefault(x => x.LapId == lapId && x.SessionKey == sessionKey);
    }
    public ILap GetLap(string lapIdentifier)
    {
      return this.Laps.FirstOrDefault(x => x.Identifier.Equals(lapIdentifier));
    }
    /// <summary>
    /// Returns the first lap in Laps order with that Number.
    /// </summary>
    public ILap GetLap(short lap)
    {
      return Laps?.Where(x => x.Number == lap).FirstOrDefault();
    }
    /// <summary>
    /// If no lap lies under the point, which happens only when there are no laps, the whole session
    /// range is returned instead.
    /// </summary>
    public IDataRange GetLapRangeUnderCurrentPoint()
    {
      var lap = this.GetLapUnderCurrentPoint();

      return lap != null ? this.dataRangeFactory.Create(lap.StartTime, lap.EndTime.GetValueOrDefault()) : this.dataRangeFactory.Create(this.StartTime, this.EndTime);
    }

    public IDataRange GetLapRangeUnderPoint(long timestamp)
    {
      var lap = this.GetLapUnderPoint(timestamp);

      return lap != null ? this.dataRangeFactory.Create(lap.StartTime, lap.EndTime.GetValueOrDefault()) : this.dataRangeFactory.Create(this.StartTime, this.EndTime);
    }
    public IEnumerable<ILap> GetLapsForCurrentTimebase()
    {
      return this.GetLapsInRange(this.Timebase);
    }

    /// <summary>
    /// An open lap, one whose EndTime is null, is given range.End as its end for the check, so a
    /// lap still in progress can be returned.
    /// </summary>
    public IEnumerable<ILap> GetLapsInRange(IDataRange range)
    {
      var list = new List<ILap>();
      var length = this.Laps.Count;
      if (this.Laps.Count == 0)
      {
        return list;
      }
      var index = 0;
      while (index < length)
      {
        var lap = this.Laps[index++];
        if (range.CheckIsInRange(new DataRange(lap.StartTime, lap.EndTime ?? range.End)))
        {
          list.Add(lap);
        }
      }
      return list;
    }
    public ILap GetLapUnderCurrentPoint()
    {
      return this.GetLapUnderPoint(this.Point);
    }
    /// <summary>
    /// Binary search over lapsInOrder. For example, with laps [0,100) and [100,200): timestamp 150
    /// finds the second lap, timestamp 250 gets insertion point 2 and so falls through to the last
    /// lap, and timestamp -5 gets insertion point 0 and returns the first lap.
    /// </summary>
    public ILap GetLapUnderPoint(long timestamp)
    {
      // Copied to a local because RebuildLaps swaps in a new list rather than changing the old
      // one. The search and the loop therefore work on one consistent list.
      var laps = this.lapsInOrder;
      var lapCount = laps.Count;
      if (lapCount == 0)
      {
        return null;
      }
      var index = laps.BinarySearch(new OrderedLap(timestamp), OrderedLap.FindComparer);
      if (index < 0)
      {
        //The item was not found, so start from the insertion point
        index = ~index;
      }
      // Returns the first lap, from the insertion point on, whose end is after the timestamp. A
      // timestamp that falls in a gap between laps therefore resolves to the following lap.
      while (index < lapCount)
      {
        var lap = laps[index++];
        if (timestamp < lap.EndTime)
        {
          return lap.Lap;
        }
        if (timestamp < lap.StartTime)
        {
          break;
        }
      }
      // If we were past the end of the list, return the last item.
      return laps[lapCount - 1].Lap;
    }
    /// <summary>
    /// Looks in the dictionary first. On a miss it asks every controller from last to first without
    /// stopping, so the earliest controller that knows the identifier wins. Whatever is found,
    /// including null, is stored under the requested identifier, so a later call returns it without
    /// asking the controllers again.
    /// </summary>
    public IParameter GetParameterByIdentifier(string identifier)
    {
      if (this.parametersByIdentifier.TryGetValue(identifier, out var parameter))
      {
        return parameter;
      }

      // Fall back to searching the session controllers.

      var sessionControllers = this.SessionControllers;

      for (var i = sessionControllers.Count - 1; i >= 0; i--)
      {
        var candidate = sessionControllers[i].GetParameter(identifier);
        if (candidate == null)
        {
          continue;
        }

        parameter = candidate;

        // A controller may resolve the name to an identifier that differs from the one requested.
        // A warning is logged, but the result is still stored under the requested key.
        if (!string.Equals(parameter.Identifier, identifier, StringComparison.Ordinal))
        {
          this.logger.Warning($"Resolve without AppName mapping {identifier} to {parameter.Identifier}");
        }
      }

      this.parametersByIdentifier[identifier] = parameter;

      return parameter;
    }
    public string GetParameterWithoutConsiderAppId(string name)
    {
      // The application part after ':' is ignored on both sides; the first identifier whose name
      // part matches is returned, or null.
      var baseName = name?.Split(':')[0];
      return this.parametersByIdentifier.Keys.FirstOrDefault(identifier => string.Equals(identifier.Split(':')[0], baseName, StringComparison.Ordinal));
    }
    /// <summary>
    /// Returns the live key collection, which includes identifiers added by
    /// GetParameterByIdentifier's fallback.
    /// </summary>
    public IEnumerable<string> GetParameterIdentifiers()
    {
      return this.parametersByIdentifier.Keys;
    }

    public IList<IParameter> GetParametersForGroup(string groupIdentifier)
    {
      return this.parameterGroupCache.GetParametersForGroup(groupIdentifier);
    }
    public IDataRange GetReferenceDataRange()
    {
      return this.dataRangeFactory.Create(this.Point, this.ReferencePoint);
    }
    public IDataRange GetSessionRange()
    {
      return this.dataRangeFactory.Create(this.StartTime, this.EndTime);
    }

    /// <summary>
    /// Clamps a requested window in one of two ways. When State is None, the end is capped at
    /// EndTime and the start slides left to keep the requested width. Otherwise both ends are
    /// clamped to the session. If the result is too narrow, the current Timebase is kept, or a 0.1
    /// ms range is built when none exists.
    /// </summary>
    public IDataRange GetValidRange(long start, long end, bool checkMaximumZoom = true)
    {
      //Old sessions with no data are all empty laps which causes timebase to not work properly
      if (start > end)
      {
        (start, end) = (end, start);
      }

      // Example with State None: EndTime 1,000 s and a request for 990 s to 1,010 s give 980 s to
      // 1,000 s. The width is kept by moving the start, not by cutting the end.
      if (this.State == SessionState.None)
      {
        //Makes sure that end never goes past this.EndTime
        var endResult = Math.Min(end, this.EndTime);
        //If start goes beyond the live zoom limit, adjusts the timebase start accordingly
        var startResult = endResult - (end - start);

        // 3,600,000,000,000 ns is one hour, so the start may go back at most one hour before
        // StartTime. SetPoint passes false here to remove this limit.
        if (checkMaximumZoom && startResult < StartTime - 3600000000000L)
        {
          startResult = StartTime - 3600000000000L;
        }

        if (endResult - startResult < MinTimebaseRangeLiveNs)
        {
          return Timebase ?? dataRangeFactory.Create(Math.Max(endResult - MinTimebaseRangeHistoricNs, StartTime), endResult);
        }

        return this.dataRangeFactory.Create(startResult, endResult);
      }
      else
      {
        //Makes sure that end never goes past this.EndTime
        var endResult = Math.Min(end, this.EndTime);
        var startResult = Math.Max(start, StartTime);

        // Example: with StartTime 0, a request from -5 s to 0.00005 s clamps to 0 to 50,000 ns.
        // That is below 100,000 ns, so the current Timebase is returned unchanged.
        if (endResult - startResult < MinTimebaseRangeHistoricNs)
        {
          return Timebase ?? dataRangeFactory.Create(Math.Max(endResult - MinTimebaseRangeHistoricNs, StartTime), endResult);
        }

        return this.dataRangeFactory.Create(startResult, endResult);
      }
    }

    /// <summary>
    /// Groups with the same identifier are merged into the first one seen, which Merge changes in
    /// place. ParameterGroups is assigned before Parameters because GetParameters caches parameters
    /// against the new groups.
    /// </summary>
    public void InitializeParameters()
    {
      var groupMap = new Dictionary<string, IParameterGroup>();

      foreach (var parameterGroup in this.SessionControllers.SelectMany(s => s.ParameterGroups))
      {
        if (groupMap.TryGetValue(parameterGroup.Identifier, out var existingGroup))
        {
          existingGroup.Merge(parameterGroup);
        }
        else
        {
          groupMap.Add(parameterGroup.Identifier, parameterGroup);
        }
      }

      this.ParameterGroups = groupMap.Values.ToList();
      this.Parameters = this.GetParameters().Where(p => !IsRemovedFunction(p)).ToList();
    }

    public void MoveToNextLap()
    {
      // Does nothing when there are no laps or when the window already reaches into the last lap's
      // span, since there is no further lap to move to.
      if (this.TimebaseIncludesAnyPartOfLastLap())
      {
        return;
      }

      var currentLap = this.GetLapUnderCurrentPoint();
      if (currentLap == null)
      {
        return;
      }

      var nextLap = this.GetNextLap(currentLap);
      if (nextLap == null)
      {
        return;
      }

      if (currentLap.EndTime == null)
      {
        return;
      }

      var start = Point;
      long nextStart;
      long nextEnd;
      long nextPoint;

      // The window shows exactly the current lap, so the next whole lap is shown. The point is
      // placed at the same fraction of the next lap's LapTime that PositionAsRatio gives for it in
      // the current lap.
      if (this.Timebase.IsEqualTo(currentLap.StartTime, currentLap.EndTime.Value))
      {
        nextStart = nextLap.StartTime;
        nextEnd = nextLap.EndTime.GetValueOrDefault();
        var currentPosition = currentLap.PositionAsRatio(start);
        nextPoint = ((long)(nextLap.LapTime.GetValueOrDefault() * currentPosition)) + nextLap.StartTime;
      }
      else
      {
        // Otherwise the window keeps its width. For example, if PositionAsRatio gives 0.2 for the
        // window start and the next lap starts at 100 s with a LapTime of 110 s, the window starts
        // at 122 s. A point halfway through a 20 s window lands at 132 s.
        var currentTimebase = this.Timebase;
        var timebaseLapPosition = currentLap.PositionAsRatio(currentTimebase.Start);
        nextStart = ((long)(nextLap.LapTime * timebaseLapPosition)) + nextLap.StartTime;
        nextEnd = nextStart + this.Timebase.Length;

        //If point is not inside the timebase, the movetoNextLap won't work as it won't apply any zoom
        var pointRatio = (double)(start - this.Timebase.Start) / this.Timebase.Length;
        nextPoint = (long)((nextEnd - nextStart) * pointRatio) + nextStart;

      }

      // The timebase is set before the point, so SetPoint finds the new point inside the window
      // and does not move it again.
      this.SetTimebase(nextStart, nextEnd);
      this.SetPoint(nextPoint);
    }
    public void MoveToPreviousLap()
    {
      // Does nothing when there are no laps or when the window starts before the first lap ends.
      // Otherwise it mirrors MoveToNextLap, using GetPreviousLap.
      if (TimebaseIncludesAnyPartOfFirstLap())
      {
        return;
      }
      var currentLap = this.GetLapUnderCurrentPoint();
      if (currentLap == null)
      {
        return;
      }
      var previousLap = this.GetPreviousLap(currentLap);
      if (previousLap == null)
      {
        return;
      }

      if (currentLap.EndTime == null)
      {
        return;
      }

      var start = Point;
      long previousStart;
      long previousEnd;
      long previousPoint;

      if (this.Timebase.IsEqualTo(currentLap.StartTime, currentLap.EndTime.Value))
      {
        previousStart = previousLap.StartTime;
        previousEnd = previousLap.EndTime.GetValueOrDefault();
        var currentPosition = currentLap.PositionAsRatio(start);
        previousPoint = ((long)(previousLap.LapTime.GetValueOrDefault() * currentPosition)) + previousLap.StartTime;
      }
      else
      {
        var currentTimebase = this.Timebase;
        var timebaseLapPosition = currentLap.PositionAsRatio(currentTimebase.Start);
        previousStart = ((long)(previousLap.LapTime * timebaseLapPosition)) + previousLap.StartTime;
        previousEnd = previousStart + this.Timebase.Length;

        //If point is not inside the timebase, the movetoNextLap won't work as it won't apply any zoom
        var pointRatio = (double)(start - this.Timebase.Start) / this.Timebase.Length;
        previousPoint = (long)((previousEnd - previousStart) * pointRatio) + previousStart;
      }

      this.SetTimebase(previousStart, previousEnd);
      this.SetPoint(previousPoint);
    }
    /// <summary>
    /// Keeps the window width and moves it to the session edge. GetValidRange still clamps the
    /// result, and the point goes to the edge.
    /// </summary>
    public void MoveToSessionEnd()
    {
      this.SetTimebase(this.EndTime - this.Timebase.Length, this.EndTime);
      this.SetPoint(this.EndTime);
    }
    public void MoveToSessionStart()
    {
      this.SetTimebase(this.StartTime, this.StartTime + this.Timebase.Length);
      this.SetPoint(this.StartTime);
    }

    public void NotifyShowFunctionsChanged(bool showFunctions)
    {
      this.ShowFunctionsChanged?.Invoke(this, new ShowParameterGroupEventArgs(showFunctions));
    }

    public void NotifyShowSlowRowParametersChanged(bool showSlowRowParameters)
    {
      this.ShowSlowRowParametersChanged?.Invoke(this, new ShowParameterGroupEventArgs(showSlowRowParameters));
    }

    public void NotifyShowVirtualParametersChanged(bool showVirtualParameters)
    {
      this.ShowVirtualParametersChanged?.Invoke(this, new ShowParameterGroupEventArgs(showVirtualParameters));
    }
    /// <summary>
    /// Does nothing unless the adapter accepts the promotion. Under the lock, both the controller
    /// list and the model's session list move the promoted session to index 0, so the two orders
    /// stay alike. PrimarySessionChanged is raised after the lock is released.
    /// </summary>
    public void PromoteSessionToPrimary(SessionKey sessionKey)
    {
      if (!this.compositeSessionAdapter.PromoteToPrimary(sessionKey))
      {
        return;
      }

      lock (this.sessionControllersLock)
      {
        // reorder the session controllers
        var sessionController = this.sessionControllers.First(x => x.Key == sessionKey);
        this.sessionControllers.Remove(sessionController);
        this.sessionControllers.Insert(0, sessionController);

        var sessionModel = this.CompositeSessionModel.Sessions.First(x => x.Key == (Guid)sessionKey);
        this.CompositeSessionModel.Sessions.Remove(sessionModel);
        this.CompositeSessionModel.Sessions.Insert(0, sessionModel);
      }

      this.NotifyPrimarySessionChanged(sessionKey);
    }

    /// <summary>
    /// Writes the field directly, not through the Color setter, so no ColorPropertyChanged fires
    /// and the model keeps its stored color string.
    /// </summary>
    public void ReleaseColor()
    {
      this.compositeSessionColorProvider.ReleaseColor(this.color);
      this.color = default(AtlasColor);
    }
    /// <summary>
    /// forceRefresh raises PointChanged even when the point is unchanged. A point outside the
    /// window moves the window first. When State is not None it is centred on the point; for
    /// example, window 0 to 10 s and point 25 s give 20 to 30 s. In State None the point becomes
    /// the right edge, without the one-hour limit.
    /// </summary>
    public void SetPoint(long newPoint, bool forceRefresh = false)
    {
      if (this.Point == newPoint && !forceRefresh)
      {
        return;
      }

      if (this.Timebase != null && !this.Timebase.CheckIsInRange(newPoint))
      {
        //Zoom out when the point is outside the timebase.
        //Don't check the maximum zoom at this point as we want to be able to go wherever the point is set.
        if (this.State != SessionState.None)
        {
          this.SetTimebase(newPoint - this.Timebase.Length / 2, newPoint + this.Timebase.Length / 2);
        }
        else
        {
          this.SetTimebase(newPoint - Timebase.Length, newPoint, false);
        }
      }

      this.Point = newPoint;

      this.PointChanged?.Invoke(this, new PointChangedEventArgs(this.Point));
    }
    /// <summary>
    /// Always centres the window on the point, even if it is already visible, and always raises
    /// PointChanged. It needs a non-null Timebase.
    /// </summary>
    public void SetPointForGearShift(long point)
    {
      this.SetTimebase(point - this.Timebase.Length / 2, point + this.Timebase.Length / 2);
      this.Point = point;

      this.PointChanged?.Invoke(this, new PointChangedEventArgs(this.Point));
    }
    public void SetReferencePoint(long newReferencePoint)
    {
      this.ReferencePoint = newReferencePoint;
    }
    /// <summary>
    /// Example: a session starting 5 s after the primary session gets a DefaultOffset of +5 s.
    /// SetPrimary(true) resets it to 0.
    /// </summary>
    public void SetSessionOffset(long primarySessionStartTime)
    {
      this.DefaultOffset = this.StartTime - primarySessionStartTime;
    }
    /// <summary>
    /// Every timebase change goes through this method, so all requested windows pass the
    /// GetValidRange rules.
    /// </summary>
    public void SetTimebase(long start, long end, bool checkLiveMaximumZoom = true)
    {
      this.Timebase = this.GetValidRange(start, end, checkLiveMaximumZoom);
    }
    public void SetTimebase(IDataRange newTimebase, bool checkLiveMaximumZoom = true)
    {
      this.SetTimebase(newTimebase.Start, newTimebase.End, checkLiveMaximumZoom);
    }
    /// <summary>
    /// An open lap cannot define a window, so the call is ignored.
    /// </summary>
    public void SetTimebase(ILap lap)
    {
      if (lap.EndTime == null)
      {
        return;
      }

      this.SetTimebase(lap.StartTime, lap.EndTime.Value);
    }
    public void SetTimebaseToAllLaps()
    {
      this.SetTimebase(this.StartTime, this.EndTime);
    }
    /// <summary>
    /// Shows the fastest lap with the point at mid-lap. A lap with no LapTime puts the point at its
    /// start. Returns false when no lap is flagged as fastest.
    /// </summary>
    public bool SetTimebaseToFastestLap()
    {
      var fastestLap = this.GetFastestLap();
      if (fastestLap != null)
      {
        this.SetTimebase(fastestLap);
        this.SetPoint(fastestLap.StartTime + fastestLap.LapTime.GetValueOrDefault() / 2);
        return true;
      }
      return false;
    }
    public void SetTimebaseToFirstLap()
    {
      var firstLap = Laps.FirstOrDefault();
      if (firstLap != null)
      {
        SetTimebase(firstLap);
        SetPoint(firstLap.StartTime + firstLap.LapTime.GetValueOrDefault() / 2);
      }
    }
    public void SetTimeBaseToLap(int lapNumber)
    {
      var lap = this.GetLap((short)lapNumber);
      if (lap != null)
      {
        this.SetTimebase(lap);
        this.SetPoint(lap.StartTime + lap.LapTime.GetValueOrDefault() / 2);
      }
    }
    public void SetTimeBaseToLapId(int lapId, SessionKey sessionKey)
    {
      var lap = GetLap(lapId, sessionKey);
      if (lap != null)
      {
        this.SetTimebase(lap);
        this.SetPoint(lap.StartTime + lap.LapTime.GetValueOrDefault() / 2);
      }
    }
    /// <summary>
    /// Needs both laps to exist, the end lap to be closed, and the start lap to begin before the
    /// end lap ends. The point goes to the middle of the combined span.
    /// </summary>
    public void SetTimeBaseToLaps(int startLapId, SessionKey startLapSessionKey, int endLapId, SessionKey endLapSessionKey)
    {
      var firstLap = this.GetLap(startLapId, startLapSessionKey);
      var secondLap = this.GetLap(endLapId, endLapSessionKey);

      // Assure that the laps are valid.
      if (firstLap != null && secondLap?.EndTime != null && firstLap.StartTime < secondLap.EndTime)
      {
        this.SetTimebase(firstLap.StartTime, secondLap.EndTime.Value);
        this.SetPoint(firstLap.StartTime + (secondLap.EndTime.Value - firstLap.StartTime) / 2);
      }
    }
    /// <summary>
    /// The window spans from the earliest start to the latest end of the closed laps that
    /// IsSignificantLap selects. Open laps are skipped.
    /// </summary>
    public void SetTimebaseToTimedLaps()
    {
      var lapList = this.GetTimedLaps().ToList();
      if (!lapList.Any())
      {
        this.SetTimebaseToAllLaps();
      }
      var timebaseStart = long.MaxValue;
      var timebaseEnd = long.MinValue;
      foreach (var lap in lapList)
      {
        if (lap.EndTime != null)
        {
          timebaseStart = Math.Min(timebaseStart, lap.StartTime);
          timebaseEnd = Math.Max(timebaseEnd, lap.EndTime.Value);
        }
      }
      this.SetTimebase(timebaseStart, timebaseEnd);
    }
    public void ZoomIn(PanningState panningState)
    {
      // Needs a non-null Timebase with a positive length; otherwise CalculateZoomTimebase has no
      // range to return.
      var zoomInRange = this.GetZoomInRange(panningState);

      this.SetTimebase(zoomInRange.Start, zoomInRange.End);
      // Forces PointChanged even though the point has not moved, so listeners redraw against the
      // new window.
      this.SetPoint(Point, forceRefresh: true);
    }

    public void ZoomOut(PanningState panningState)
    {
      var zoomOutRange = GetZoomOutRange(panningState);

      this.SetTimebase(zoomOutRange.Start, zoomOutRange.End);
      this.SetPoint(Point, forceRefresh: true);
    }

    public void LoadRemainingParameters(SessionKey sessionKey)
    {
      // Reads the list without taking the lock. Does nothing when no controller has that key.
      this.sessionControllers.FirstOrDefault(s => s.Key == sessionKey)?.LoadRemainingParameters();
    }

    /// <summary>
    /// Start and end times are captured before the load so that growth caused by the new session
    /// can be reported afterwards. A model with Index set to the current count is created when none
    /// is given. SessionAdded is raised separately through NotifySessionAdded.
    /// </summary>
    public ISessionLoadResultInternal LoadSession(SessionKey sessionKey, ISessionLoadRequestContext context, IList<string> parametersToLoad, SessionModel sessionModel = null, ISessionSummary sessionSummary = null)
    {
      var endTime = this.EndTime;
      var startTime = this.StartTime;

      var sessionLoadResult = this.sessionLoadResultFactory.Create(context);
      sessionLoadResult.CompositeSessionController = this;
      sessionLoadResult.CompositeSessionAdapter = this.compositeSessionAdapter;
      sessionLoadResult.SessionAdapter = this.compositeSessionAdapter.LoadSession(sessionKey, context, parametersToLoad);

      var sessionModelToUse = sessionModel ?? new SessionModel()
      {
        Key = (Guid)sessionLoadResult.SessionAdapter.Key,
        Index = this.SessionControllers.Count,
        ConnectionString = sessionLoadResult.SessionAdapter.ConnectionString,
        Name = sessionLoadResult.SessionAdapter.Name
      };

      this.RefreshSessionSummaryProperties(sessionSummary, context);

      var sessionController = this.sessionControllerFactory
          .Create(sessionLoadResult.SessionAdapter,
                  this.CompositeSessionContainerInstanceIdentifier,
                  this.InstanceIdentifier,
                  sessionModelToUse,
                  sessionSummary);
      sessionLoadResult.SessionController = sessionController;

      // The controller is added to the list and the model and subscribed while the lock is held,
      // so no reader sees a listed controller whose events are not yet handled.
      lock (this.sessionControllersLock)
      {
        this.sessionControllers.Add(sessionController);
        this.AddSessionControllerToModel(sessionController.SessionModel);

        this.SubscribeToSessionControllerEvents(sessionController);
      }

      if (this.EndTime != endTime)
      {
        this.EndTimeChanged?.Invoke(this, EventArgs.Empty);
      }

      if (this.StartTime != startTime)
      {
        this.StartTimeChanged?.Invoke(this, EventArgs.Empty);
      }

      return sessionLoadResult;
    }

    public void NotifySessionAdded(ISessionController sessionController)
    {
      this.SessionAdded?.Invoke(this, new SessionAddedEventArgs(sessionController));
    }

    /// <summary>
    /// Enumerates a copy, so removing entries inside the loop is allowed. No SessionRemoved event
    /// is raised for these removals.
    /// </summary>
    public void RemoveAllSessions()
    {
      foreach (var sessions in this.SessionControllers)
      {
        this.RemoveSession(sessions.InstanceIdentifier, false);
      }
    }

    /// <summary>
    /// The lookup and removal happen under the lock. The rest runs outside it, because the
    /// refreshes below read SessionControllers themselves. An unknown identifier logs an error and
    /// does nothing more.
    /// </summary>
    public void RemoveSession(SessionIdentifier sessionInstanceIdentifier, bool isNotifyRequired = true)
    {
      ISessionController sessionController;
      lock (this.sessionControllersLock)
      {
        sessionController =
            this.sessionControllers.FirstOrDefault(m => m.InstanceIdentifier.Equals(sessionInstanceIdentifier));
        if (sessionController == null)
        {
          this.logger.Error($"Cannot find session with Instance Identifier {sessionInstanceIdentifier}");
          return;
        }

        this.sessionControllers.Remove(sessionController);
      }
      this.UnsubscribeFromSessionControllerEvents(sessionController);

      this.compositeSessionAdapter.RemoveSession(sessionController.Key);

      var sessionsCollection = this.CompositeSessionModel.Sessions;
      var sessionModel = sessionsCollection.FirstOrDefault(a => a.Key.Equals((Guid)sessionController.Key));

      if (sessionModel != null)
      {
        sessionsCollection.Remove(sessionModel);
      }

      // The controller is disposed before the refreshes, which then rebuild definitions, event
      // data, parameters and errors from the sessions that remain. The error refreshes do nothing
      // unless this composite is primary and still has a session.
      sessionController.Dispose();
      this.RefreshEventDefinitions();
      this.RefreshEventData(this.Timebase);

      this.InitializeParameters();
      this.ParametersChanged?.Invoke(this, EventArgs.Empty);

      this.UpdateErrorDefinitions();
      this.UpdateErrorData();

      if (isNotifyRequired)
      {
        this.NotifySessionRemoved(sessionController);
      }
    }
    /// <summary>
    /// Becoming primary resets DefaultOffset and rebuilds errors. Losing primary status clears the
    /// zoom history, so CanUndoZoom becomes false.
    /// </summary>
    public void SetPrimary(bool isPrimary)
    {
      if (this.IsPrimary == isPrimary)
      {
        // no change, so ignore the request
        return;
      }

      this.IsPrimary = isPrimary;
      if (isPrimary)
      {
        this.DefaultOffset = 0;
        this.UpdateErrorData();
      }
      else
      {
        this.ZoomHistory.Clear();
      }
    }
    /// <summary>
    /// Hiding the primary composite is refused without an event.
    /// </summary>
    public void SetVisible(bool isVisible)
    {
      if (this.IsVisible == isVisible)
      {
        // no change, so ignore the request
        return;
      }
      if (this.IsPrimary && !isVisible)
      {
        // can't make primary invisible
        return;
      }
      this.IsVisible = isVisible;
      this.NotifyIsVisibleChanged();
    }
    /// <summary>
    /// The controller syncs and the parameters are rebuilt under one lock hold, so no session can
    /// be added or removed between them. ParametersChanged is not raised here.
    /// </summary>
    public void SyncData(ISessionController sessionController)
    {
      lock (this.sessionControllersLock)
      {
        sessionController.SyncData();
        this.InitializeParameters();
      }
    }
    /// <summary>
    /// Only re-raises PrimarySessionChanged for the key, so that listeners reload markers.
    /// </summary>
    public void SyncMarkers(SessionKey sessionKey)
    {
      this.NotifyPrimarySessionChanged(sessionKey);
    }

    /// <summary>
    /// A primary composite takes the container's color and alias. Any other composite gets a fixed
    /// color and an empty alias. Both keep the container number.
    /// </summary>
    public void UpdateContainerProperties(AtlasColor containerColor, int containerNumber, string containerAlias)
    {
      if (this.IsPrimary)
      {
        this.SetColor = containerColor;
        this.SetNumber = containerNumber;
        this.SetAlias = containerAlias;
      }
      else
      {
        this.SetColor = new AtlasColor(0, 255, 255, 255);
        this.SetNumber = containerNumber;
        this.SetAlias = string.Empty;
      }
    }

    public ICompositePdaAdapter CreateParameterDataAccess(string identifier)
    {
      return this.compositeSessionAdapter.CreateParameterDataAccess(identifier);
    }

    /// <summary>
    /// Only posts the request. The query runs later in DoRefreshEventData.
    /// </summary>
    public void RefreshEventData(IDataRange range)
    {
      this.eventDataRequestThrottle.Post(new EventDataRequest(this.Key, range));
    }

    protected override void OnDisposeManagedResources()
    {
      this.logger.Trace($"Disposing Composite Session Controller: {this.InstanceIdentifier}");

      // The color goes back to the provider only when the model has no recorder color set.
      if (!CompositeSessionModel.IsRecorderColorSet)
      {
        compositeSessionColorProvider.ReleaseColor(this.Color);
      }

      this.UnsubscribeFromCompositeSessionAdapterEvents();
      this.UnsubscribeFromSessionStateMonitorEvents();

      this.compositeSessionAdapter.Dispose();
      this.eventDataRequestThrottle.Dispose();

      this.sessionStateMonitor.Dispose();
      this.parameterGroupCache.Dispose();
      // Disposing the CompositeDisposable disposes both signal-bus subscriptions, so no
      // FunctionRemoved or FunctionBuilt callback runs after this point.
      this.signalSubscriptions.Dispose();

      this.Parameters = null;
      this.ParameterGroups = null;
      this.parametersByIdentifier = null;

      // Each child is unsubscribed before it is disposed, so nothing it raises while disposing
      // reaches this controller.
      lock (this.sessionControllersLock)
      {
        foreach (var session in this.sessionControllers)
        {
          this.UnsubscribeFromSessionControllerEvents(session);
          session.Dispose();
        }

        this.sessionControllers.Clear();
      }
    }

    /// <summary>
    /// A model session with the same Key is not added twice. Only a real addition sends
    /// WorkbookDirty.
    /// </summary>
    private void AddSessionControllerToModel(SessionModel sessionModel)
    {
      var sessionsCollection = this.CompositeSessionModel.Sessions;
      if (sessionsCollection.Any() && sessionsCollection.Any(a => a.Key.Equals(sessionModel.Key)))
      {
        return;
      }
      sessionsCollection.Add(sessionModel);

      //Mark the workbook as dirty so that the user is prompted to save when appropriate
      this.signalBus.Send(new WorkbookDirty());
    }

    private IDataRange CalculateZoomTimebase(PanningState panningState, bool zoomIn)
    {
      // Left or right panning fixes the window's end edge. Any other state zooms around Point.
      var isPanning = panningState == PanningState.Right || panningState == PanningState.Left;

      return this.CalculateZoomTimebase(false /* Mouse zooms are handled directly. */, isPanning, zoomIn);
    }

    /// <summary>
    /// Runs as the throttle's callback. The assignment releases the previous result and raises
    /// EventDataResultChanged. It stores null when this composite is not primary or has no session.
    /// </summary>
    private void DoRefreshEventData(IEventDataRequest request)
    {
      this.EventDataResult = FilterEventData(new EventDataRequest(Key, new DataRange(request.Start, request.End)));
    }

    private IEventDataResult FilterEventData(IEventDataRequest request)
    {
      if (!IsPrimary || !IsAvailable)
      {
        return null;
      }

      return this.GetFilterEventData(request);
    }

    /// <summary>
    /// Fills result.Data from each controller in turn and stops once MaxLength entries are written.
    /// Both bounds are exclusive: with a range of 10 s to 20 s, an event at 10 s is skipped and one
    /// at 15 s is kept. The return value is the number of entries written.
    /// </summary>
    private int GetEventsForMultipleSessions(IEventDataResult result, long start, long end)
    {
      var index = 0;
      var length = this.SessionControllers.Count;
      for (var sessionIndex = 0; sessionIndex < length; sessionIndex++)
      {
        using (var enumerator = this.SessionControllers[sessionIndex].Events.GetEnumerator())
        {
          while (enumerator.MoveNext() && index < result.MaxLength)
          {
            var item = enumerator.Current;
            if (item == null)
            {
              continue;
            }
            if (item.Timestamp <= start || item.Timestamp >= end)
            {
              continue;
            }
            result.Data[index] = item;
            index++;
          }
        }
      }

      if (index > 0)
      {
        // Events becomes a read-only wrapper over result.Data itself, not a copy of the filled
        // part, so readers should take the count from the result's Length.
        Events = Array.AsReadOnly(result.Data);
      }

      return index;
    }
    /// <summary>
    /// Same filtering as GetEventsForMultipleSessions but for one controller. GetFilterEventData
    /// passes the first controller when the mode is Single.
    /// </summary>
    private int GetEventsForSingleSession(ISessionController session, IEventDataResult result, long start, long end)
    {
      var index = 0;
      using (var enumerator = session.Events.GetEnumerator())
      {
        while (enumerator.MoveNext() && index < result.MaxLength)
        {
          var item = enumerator.Current;
          if (item == null)
          {
            continue;
          }

          if (item.Timestamp <= start || item.Timestamp >= end)
          {
            continue;
          }

          result.Data[index] = item;
          index++;
        }

        if (index > 0)
        {
          Events = Array.AsReadOnly(result.Data);
        }
      }
      return index;
    }

    /// <summary>
    /// Sizes a pooled result by the total event count of the sessions considered, then fills it.
    /// Example: in a non-Single mode with sessions of 30 and 50 events, an 80-item result is taken;
    /// if 12 events fall inside the range, Length becomes 12. The whole query is timed by the
    /// round-trip metric.
    /// </summary>
    private IEventDataResult GetFilterEventData(IEventDataRequest request)
    {
      if (!IsAvailable)
      {
        return null;
      }

      var start = request.Start;
      var end = request.End;

      var resultCount = 0;

      IEventDataResult result;
      using (this.atlasMetrics.GetMetricTimer(MetricDefinitions.GetEventDataRoundTripTime))
      {
        ISessionController session = null;
        var length = 0;
        if (CompositeSessionMode == CompositeSessionMode.Single)
        {
          session = SessionControllers.FirstOrDefault();
          if (session?.Events != null)
          {
            length = session.Events.Count; ;
          }
        }
        else
        {
          foreach (var eachSession in SessionControllers)
          {
            session = eachSession;
            if (session?.Events != null)
            {
              length += session.Events.Count;
            }
          }
        }

        result = eventDataResultCache.GetItem(length);
        result.Request = request;

        resultCount = (CompositeSessionMode == CompositeSessionMode.Single) ?
          GetEventsForSingleSession(session, result, start, end) :
          GetEventsForMultipleSessions(result, start, end);
        ((EventDataResult)result).Length = resultCount;
      }

      return result;
    }

    /// <summary>
    /// Searches Laps in its stored order for the first lap starting at or after the given lap's
    /// end. It returns null when the given lap is open.
    /// </summary>
    private ILap GetNextLap(ILap lap)
    {
      return this.Laps.FirstOrDefault(x => x.StartTime >= lap.EndTime.GetValueOrDefault() && lap.EndTime != null);
    }

    /// <summary>
    /// Keeps the first parameter seen for each identifier, in controller order. Every parameter,
    /// duplicates included, is stamped with this composite's Key. The ParametersAdded signal
    /// carries all the kept parameters, before InitializeParameters drops removed functions.
    /// </summary>
    private IEnumerable<IParameter> GetParameters()
    {
      var result = new Dictionary<string, IParameter>(1 << 14 /* some large, non-default capacity */);
      foreach (var eachParameter in this.SessionControllers.SelectMany(a => a.Parameters))
      {
        if (!result.TryGetValue(eachParameter.Identifier, out _))
        {
          result[eachParameter.Identifier] = eachParameter;
        }

        eachParameter.CompositeSessionKey = Key;
        eachParameter.SessionIdentifier = eachParameter.SessionIdentifier;
      }

      this.parameterGroupCache.CacheParametersByGroup(result.Values, this.ParameterGroups);

      this.signalBus.Send(new ParametersAdded(result.Values.ToList()));

      return result.Values;
    }

    /// <summary>
    /// The last lap in Laps order that is closed and ends at or before the given lap's start.
    /// </summary>
    private ILap GetPreviousLap(ILap lap)
    {
      return this.Laps.LastOrDefault(x => x.EndTime != null && x.EndTime.GetValueOrDefault() <= lap.StartTime);
    }

    private IEnumerable<ILap> GetTimedLaps()
    {
      return this.Laps.Where(lap => lap.IsSignificantLap);
    }

    private IDataRange GetZoomInRange(PanningState panningState)
    {
      return this.CalculateZoomTimebase(panningState, true);
    }

    private IDataRange GetZoomOutRange(PanningState panningState)
    {
      return this.CalculateZoomTimebase(panningState, false);
    }

    private void HandleEndTimeChanged(object sender, EventArgs e)
    {
      this.EndTimeChanged?.Invoke(this, EventArgs.Empty);
    }

    private void HandleErrorDefinitionsChanged(object sender, EventArgs e)
    {
      this.UpdateErrorDefinitions();
    }

    private void HandleErrorsSynchronized(object sender, EventArgs e)
    {
      this.UpdateErrorData();
    }

    /// <summary>
    /// Only events raised by a session controller with a non-null value are forwarded, wrapped
    /// together with that controller.
    /// </summary>
    private void HandleEventDataAdded(object sender, ObjectEventArgs<IEventData> e)
    {
      if (!(sender is ISessionController sessionController))
      {
        return;
      }

      if (e.Value == null)
      {
        return;
      }

      this.EventDataAdded?.Invoke(this, new SessionEventDataEventArgs(sessionController, e.Value));
    }

    private void HandleMarkerAdded(object sender, EventArgs e)
    {
      this.MarkerAdded?.Invoke(this, e);
    }

    /// <summary>
    /// Ignored until a timebase exists, since the refresh needs a range.
    /// </summary>
    private void HandleEventDataChanged(object sender, EventArgs e)
    {
      if (this.Timebase != null)
      {
        this.RefreshEventData(this.Timebase);
      }
    }

    private void HandleEventDefinitionsChanged(object sender, EventArgs e)
    {
      this.RefreshEventDefinitions();
    }

    /// <summary>
    /// Queries right away over the whole composite session range rather than the current window,
    /// bypassing the throttle. The result replaces EventDataResult before EventsSynchronized is
    /// raised.
    /// </summary>
    private void HandleEventSynchronized(object sender, EventArgs e)
    {
      this.EventDataResult = this.FilterEventData(new EventDataRequest(
                                                      this.Key,
                                                      new DataRange(
                                                          this.compositeSessionAdapter.StartTime,
                                                          this.compositeSessionAdapter.EndTime)));
      this.EventsSynchronized?.Invoke(this, EventArgs.Empty);
    }

    private void HandleLapCompleted(object sender, IdentifierEventArgs<CompositeSessionKey> e)
    {
      this.RebuildLaps();
    }
    private void HandleNewDataArrived(object sender, NewDataArrivedEventArgs e)
    {
      if (!(sender is ISessionController))
      {
        return;
      }

      this.NewDataArrived?.Invoke(this, e);
    }

    private void HandleNewFastestLap(object sender, NewFastestLapEventArgs e)
    {
      // The lap list is updated before NewFastestLap is forwarded, so handlers see the new flag.
      this.Laps.UpdateFastestLap(e.Lap);

      this.NewFastestLap?.Invoke(this, e);
    }

    private void HandleNotAvailable(object sender, SessionNotAvailableEventArgs eventArgs)
    {
      this.NotAvailable?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// Also called by the FunctionRemoved signal with this controller as sender.
    /// </summary>
    private void HandleParametersChanged(object sender, EventArgs e)
    {
      this.InitializeParameters();

      this.ParametersChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Changing the primary session can change the laps and the session bounds. If the current
    /// window now reaches outside them, the assistant resets the timebase as a mouse action.
    /// </summary>
    private void HandlePrimarySessionChanged(object sender, EventArgs e)
    {
      this.RebuildLaps();

      if (this.Timebase != null)
      {
        if (this.Timebase.Start < this.StartTime || this.Timebase.End > this.EndTime)
        {
          this.timebaseInteractionAssistant.SetTimebase(this,
                                                        TimebaseSource.MouseAction);
        }
      }
    }

    private void HandleSessionDetailChanged(object sender, SessionDetailChangedEventArgs e)
    {
        this.SessionDetailChanged?.Invoke(this, e);
    }

    private void HandleStateChanged(object sender, SessionStateChangedEventArgs eventArgs)
    {
      this.StateChanged?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// A stored model color is reused unless it is empty or matches the default color strings.
    /// Otherwise the provider supplies the next color.
    /// </summary>
    private void InitialiseColor()
    {
      this.Color = !string.IsNullOrEmpty(this.CompositeSessionModel.Color) &&
                   this.CompositeSessionModel.Color != AtlasColor.Default.ToString() &&
                   this.CompositeSessionModel.Color != default(AtlasColor).ToString() ?
          new AtlasColor(this.CompositeSessionModel.Color) :
          this.compositeSessionColorProvider.TakeNextColor();
    }

    /// <summary>
    /// Only function parameters are filtered, matched by Name against the names collected from
    /// FunctionRemoved signals.
    /// </summary>
    private bool IsRemovedFunction(IParameter parameter)
    {
      return parameter.IsFunction && this.removedFunctions.Contains(parameter.Name);
    }

    private void NotifyColorChanged()
    {
      this.logger.Trace(
          $"Color changed for composite session controller: {this.InstanceIdentifier}, IsPrimary: {this.IsPrimary}, Color: {this.Color}");
      this.ColorPropertyChanged?.Invoke(this, new ColorChangedEventArgs(this.Color));
    }

    private void NotifyIsVisibleChanged()
    {
      this.logger.Trace(
          $"IsVisible changed for composite session controller: {InstanceIdentifier}, IsPrimary: {this.IsPrimary}, IsVisible: {this.IsVisible}");
      this.IsVisibleChanged?.Invoke(this, new IsVisibleChangedEventArgs(this.IsVisible));
    }

    private void NotifyPrimarySessionChanged(SessionKey sessionKey)
    {
      this.PrimarySessionChanged?.Invoke(this, new PrimarySessionChangedEventArgs(this, sessionKey));
    }
    private void NotifySessionRemoved(ISessionController sessionController)
    {
      this.SessionRemoved?.Invoke(this, new SessionRemovedEventArgs(sessionController));
    }
    /// <summary>
    /// Taken only by RebuildLaps. Readers do not lock; they rely on Laps and lapsInOrder being
    /// replaced by new lists rather than changed.
    /// </summary>
    private readonly object lapsLock = new object();
    /// <summary>
    /// Sorted by start time and then end time, so that GetLapUnderPoint can binary-search it.
    /// </summary>
    private List<OrderedLap> lapsInOrder = new List<OrderedLap>();

    /// <summary>
    /// FunctionRemoved adds a name and FunctionBuilt removes it again.
    /// </summary>
    private readonly HashSet<string> removedFunctions = new HashSet<string>();
    /// <summary>
    /// Guards sessionControllers. It is also held while parameters are synced and while event
    /// definitions and errors are flattened.
    /// </summary>
    readonly object sessionControllersLock = new object();

    /// <summary>
    /// Rebuilds the laps from the adapter's non-null lap adapters. If the new list is SequenceEqual
    /// to the current Laps, nothing is replaced and no event fires. Otherwise a sorted copy is
    /// built for lookups, and LapsRebuilt is raised after the lock is released.
    /// </summary>
    private void RebuildLaps()
    {
      lock (this.lapsLock)
      {
        var newCompositeLaps =
            this.compositeSessionAdapter.Laps.Where(lapAdapter => lapAdapter != null)
                .Select(lapAdapter => new Lap(lapAdapter))
                .ToList();

        if (newCompositeLaps.SequenceEqual(this.Laps))
        {
          return;
        }

        var newLapsInOrder = new List<OrderedLap>(newCompositeLaps.Count);
        newLapsInOrder.AddRange(newCompositeLaps.Select(l => new OrderedLap(l)));
        newLapsInOrder.Sort(OrderedLap.SortComparer);

        this.Laps = newCompositeLaps;
        this.lapsInOrder = newLapsInOrder;
      }
      this.LapsRebuilt?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A controller with null EventDefinitions adds nothing. EventDefinitionsChanged fires on every
    /// call, even when the list is unchanged.
    /// </summary>
    private void RefreshEventDefinitions()
    {
      lock (this.sessionControllersLock)
      {
        this.EventDefinitions = this.SessionControllers.SelectMany(eachSession =>
        {
          var eventDefinitions = eachSession.EventDefinitions;
          return eventDefinitions ?? Enumerable.Empty<IEventDefinition>();
        }).ToList().AsReadOnly();
      }

      this.EventDefinitionsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Properties are refreshed only when a summary was given, the adapter returns a newer version,
    /// and that version has at least as many properties, so a reload never replaces a fuller set.
    /// </summary>
    private void RefreshSessionSummaryProperties(ISessionSummary sessionSummary, ISessionLoadRequestContext context)
    {
      if (sessionSummary == null)
      {
        return;
      }

      var latestVersion = this.compositeSessionAdapter.LoadSessionSummary(sessionSummary.Key, context);
      if (latestVersion == null)
      {
        return;
      }

      if (latestVersion.Properties.Count() < sessionSummary.Properties.Count())
      {
        return;
      }

      sessionSummary.RefreshProperties(latestVersion);
    }

    private void SignalCompositeSessionModeChanged()
    {
      var details = new CompositeSessionModeChangedDetails()
      {
        CompositeSessionContainerInstanceIdentifier = this.CompositeSessionContainerInstanceIdentifier,
        CompositeSessionController = this
      };

      this.signalBus.Send<CompositeSessionModeChanged>(new CompositeSessionModeChanged(details));
    }

    private void SubscribeToCompositeSessionAdapterEvents()
    {
      this.compositeSessionAdapter.LapCompleted += this.HandleLapCompleted;
      this.compositeSessionAdapter.NewFastestLap += this.HandleNewFastestLap;
      this.compositeSessionAdapter.PrimarySessionChanged += this.HandlePrimarySessionChanged;
      this.compositeSessionAdapter.SessionDetailChanged += this.HandleSessionDetailChanged;
    }

    /// <summary>
    /// Must stay in step with UnsubscribeFromSessionControllerEvents. Any handler added here but
    /// not removed there keeps this controller attached to a removed or disposed session.
    /// </summary>
    private void SubscribeToSessionControllerEvents(ISessionController sessionController)
    {
      sessionController.ParametersChanged += this.HandleParametersChanged;
      sessionController.EventDefinitionsChanged += this.HandleEventDefinitionsChanged;
      sessionController.EventDataAdded += this.HandleEventDataAdded;
      sessionController.MarkerAdded += this.HandleMarkerAdded;
      sessionController.NewDataArrived += this.HandleNewDataArrived;
      sessionController.EventDataChanged += this.HandleEventDataChanged;
      sessionController.EventsSynchronized += this.HandleEventSynchronized;
      sessionController.ErrorDefinitionsChanged += this.HandleErrorDefinitionsChanged;
      sessionController.ErrorsSynchronized += this.HandleErrorsSynchronized;
    }

    private void SubscribeToSessionStateMonitorEvents()
    {
      this.sessionStateMonitor.StateChanged += this.HandleStateChanged;
      this.sessionStateMonitor.EndTimeChanged += this.HandleEndTimeChanged;
      this.sessionStateMonitor.NotAvailable += this.HandleNotAvailable;
    }

    /// <summary>
    /// A removed function's name is remembered and the parameters are rebuilt at once. A rebuilt
    /// function only leaves the set; the parameters are not rebuilt here.
    /// </summary>
    private void SubscribeToSignals()
    {
      this.signalSubscriptions.Add(
          this.signalBus.Subscribe<FunctionRemoved>(removed =>
                                                    {
                                                      this.removedFunctions.Add(removed.FunctionDefinition.Name);
                                                      this.HandleParametersChanged(this, EventArgs.Empty);
                                                    }));

      this.signalSubscriptions.Add(
          this.signalBus.Subscribe<FunctionBuilt>(built =>
                                                  {
                                                    this.removedFunctions.Remove(built.FunctionDefinition.Name);
                                                  }));
    }

    /// <summary>
    /// True when there are no laps, which blocks MoveToPreviousLap. If the first lap is open, its
    /// EndTime is null and the lifted comparison gives false.
    /// </summary>
    private bool TimebaseIncludesAnyPartOfFirstLap()
    {
      return !this.Laps.Any() || this.Timebase.Start < this.Laps.First().EndTime;
    }

    /// <summary>
    /// True when there are no laps or when the window end is past the last lap's start, which
    /// blocks MoveToNextLap.
    /// </summary>
    private bool TimebaseIncludesAnyPartOfLastLap()
    {
      return !this.Laps.Any() || this.Timebase.End > this.Laps.Last().StartTime;
    }

    private void UnsubscribeFromCompositeSessionAdapterEvents()
    {
      this.compositeSessionAdapter.LapCompleted -= this.HandleLapCompleted;
      this.compositeSessionAdapter.NewFastestLap -= this.HandleNewFastestLap;
      this.compositeSessionAdapter.PrimarySessionChanged -= this.HandlePrimarySessionChanged;
      this.compositeSessionAdapter.SessionDetailChanged -= this.HandleSessionDetailChanged;
    }

    private void UnsubscribeFromSessionControllerEvents(ISessionController sessionController)
    {
      sessionController.ParametersChanged -= this.HandleParametersChanged;
      sessionController.EventDefinitionsChanged -= this.HandleEventDefinitionsChanged;
      sessionController.EventDataAdded -= this.HandleEventDataAdded;
      sessionController.MarkerAdded -= this.HandleMarkerAdded;
      sessionController.NewDataArrived -= this.HandleNewDataArrived;
      sessionController.EventDataChanged -= this.HandleEventDataChanged;
      sessionController.EventsSynchronized -= this.HandleEventSynchronized;
      sessionController.ErrorDefinitionsChanged -= this.HandleErrorDefinitionsChanged;
      sessionController.ErrorsSynchronized -= this.HandleErrorsSynchronized;
    }

    private void UnsubscribeFromSessionStateMonitorEvents()
    {
      this.sessionStateMonitor.StateChanged -= this.HandleStateChanged;
      this.sessionStateMonitor.EndTimeChanged -= this.HandleEndTimeChanged;
      this.sessionStateMonitor.NotAvailable -= this.HandleNotAvailable;
    }
    /// <summary>
    /// Errors are collected only for the primary composite with at least one session. Otherwise the
    /// previous list stays and no event fires.
    /// </summary>
    private void UpdateErrorData()
    {
      if (!this.IsPrimary || !this.IsAvailable)
      {
        return;
      }

      lock (this.sessionControllersLock)
      {
        this.Errors = this.SessionControllers.SelectMany(eachSession => eachSession.Errors).ToImmutableList();
      }

      this.ErrorsSynchronized?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Uses the same primary and availability gate as UpdateErrorData, and flattens every
    /// controller's error definitions in list order.
    /// </summary>
    private void UpdateErrorDefinitions()
    {
      if (!this.IsPrimary || !this.IsAvailable)
      {
        return;
      }

      lock (this.sessionControllersLock)
      {
        this.ErrorDefinitions =
          this.SessionControllers.SelectMany(eachSession => eachSession.ErrorDefinitions).ToImmutableList();
      }

      this.ErrorDefinitionsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Represents temporary lap information ordered by <see cref="ILap.StartTime"/> and <see cref="ILap.EndTime"/> for
    /// performance optimisations
    /// </summary>
    private struct OrderedLap
    {
      /// <summary>
      /// Apply the order via StartTime ascending, then EndTime ascending
      /// </summary>
      public static readonly IComparer<OrderedLap> SortComparer = new LapStartTimeInAscendingOrder();
      /// <summary>
      /// The lap's EndTime (If lap is null, it is similar to StartTime)
      /// </summary>
      public readonly long EndTime;
      /// <summary>
      /// The reference to the lap object (if null, equal to the timestamp)
      /// </summary>
      public readonly ILap Lap;
      /// <summary>
      /// The lap's StartTime (If lap is null, it is similar to StartTime)
      /// </summary>
      public readonly long StartTime;

      /// <summary>
      /// Builds a search probe: with Lap null it takes the x.Lap == null branch of FindComparer,
      /// and its start and end are both the timestamp.
      /// </summary>
      public OrderedLap(long timestamp)
      {
        this.Lap = null;
        this.StartTime = timestamp;
        this.EndTime = timestamp;
      }

      /// <summary>
      /// An open lap gets EndTime equal to StartTime, so it covers no span in the search. A
      /// timestamp after its start sorts after it.
      /// </summary>
      public OrderedLap(ILap lap)
      {
        this.Lap = lap;
        this.StartTime = lap.StartTime;
        this.EndTime = lap.EndTime ?? lap.StartTime;
      }

      /// <summary>
      /// Finds the one lap (assumes) within the timestamp (so lap.End > x && lap.Start < x)
      /// </summary>
      public static readonly IComparer<OrderedLap> FindComparer = new IsContainedWithinLap();

      #region Private classes

      private sealed class IsContainedWithinLap : IComparer<OrderedLap>
      {
        /// <summary>
        /// List.BinarySearch passes the list element as x and the probe as y. The result is -1 when
        /// the probe is at or after the lap's end, 1 when it is before the lap's start, and 0 when
        /// the lap contains it.
        /// </summary>
        public int Compare(OrderedLap x, OrderedLap y)
        {
          if (x.Lap == null)
          {
            if (x.StartTime < y.StartTime)
            {
              return -1;
            }

            return x.StartTime >= y.EndTime ? 1 : 0;
          }

          if (y.StartTime >= x.EndTime)
          {
            return -1;
          }

          if (y.StartTime < x.StartTime)
          {
            return 1;
          }

          return 0;
        }
      }

      private sealed class LapStartTimeInAscendingOrder : IComparer<OrderedLap>
      {
        /// <summary>
        /// Laps with the same start are ordered by end, so a zero-length open lap sorts ahead of a
        /// closed lap that starts at the same time.
        /// </summary>
        public int Compare(OrderedLap x, OrderedLap y)
        {
          var result = x.StartTime.CompareTo(y.StartTime);
          if (result == 0)
          {
            result = x.EndTime.CompareTo(y.EndTime);
          }

          return result;
        }
      }
      #endregion
    }
  }
}
