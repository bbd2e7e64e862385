/*
 * Wraps the underlying session manager for the platform: it loads database and service sessions
 * into session adapters, creates and tracks composite session containers, and turns the manager's
 * live-session events into LiveSessionCreated, LiveSessionUpdated and LiveSessionClosed
 * notifications. InitialiseSessionManager must run before any member that dereferences
 * sessionManager, or those calls throw a NullReferenceException. A live session reported as
 * created gets a SessionStore in liveSessions plus lap, start-time, status, telemetry and
 * throttled configuration handlers, and loses the store and those handlers when it turns
 * historical. Composite containers are held both in a concurrent dictionary of adapters and in a
 * locked list of containers. Workbook model processing and disposal both dispose the container
 * adapters and detach the live-session handlers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Errors;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.RTA;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using MESL.SqlRace.Domain;
using MESL.SqlRace.Domain.Collections;
using MESL.SqlRace.Domain.Exceptions;
using MESL.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.RTA;
using SELNEVO.Core;
using SessionManager = MESL.SqlRace.Domain.SessionManager;
using SessionState = MESL.SqlRace.Domain.SessionState;
using SessionCompareMode = RENVINIX.Atlas.Api.Data.Sessions.SessionCompareMode;
using ISessionSummary = RENVINIX.Atlas.Api.Data.Sessions.ISessionSummary;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
  internal sealed class SessionManagerAdapter : DisposableBase, ISessionManagerAdapter
  {
    /// <summary>
    /// Sampling window, in milliseconds, for a live session's ConfigurationProcessed events: at
    /// most the latest event in each 250 ms window reaches
    /// HandleSessionSummaryConfigurationProcessed.
    /// </summary>
    private const int ConfigurationProcessedThrottling = 250;

    private readonly IAtlasMetrics atlasMetrics;

    /// <summary>
    /// Adapters keyed by container key; CreateCompositeSessionContainer adds to this and to
    /// compositeSessionContainers together, and the lookup methods read only this dictionary.
    /// </summary>
    private readonly ConcurrentDictionary<CompositeSessionContainerKey, ICompositeSessionContainerAdapter>
      compositeSessionContainerAdapters;

    /// <summary>
    /// Container objects backing the adapters; guarded by compositeSessionContainersLock because
    /// List is not thread-safe.
    /// </summary>
    private readonly IList<CompositeSessionContainer> compositeSessionContainers;
    private readonly object compositeSessionContainersLock = new object();
    /// <summary>
    /// Sessions registered by HandleSessionCreated; at clear time, the identifier-changed handler
    /// is detached from the non-live ones.
    /// </summary>
    private readonly IList<SessionBase> createdSessions = new List<SessionBase>();
    private readonly IErrorDataConverter errorDataConverter;
    private readonly IFileSessionManagerAdapter fileSessionManagerAdapter;
    private readonly IInvalidateThrottleFactory invalidateThrottleFactory;
    /// <summary>
    /// Live sessions being tracked, keyed by session key; an entry exists from HandleSessionCreated
    /// until the session is reported closed, and its presence gates every live notification.
    /// </summary>
    private readonly ConcurrentDictionary<SessionKey, SessionStore> liveSessions;
    private readonly ILogger logger;
    private readonly IParameterAdapterFactory parameterAdapterFactory;
    private readonly IRTASessionManagerProvider rtaProvider;
    private readonly ISchedulerProvider schedulerProvider;
    /// <summary>
    /// Serialises CreateSessionAdapter so only one session configuration loads at a time, whether
    /// the session came from the database or a service.
    /// </summary>
    private readonly object sessionAdapterCreationLock = new object();
    private readonly ISignalBus signalBus;
    private readonly ITimestampService timestampService;
    /// <summary>
    /// Holds only the most recently created subscription; each session's own subscription is kept
    /// in its SessionStore, which is what gets disposed.
    /// </summary>
    private IDisposable configurationProcessedSubscription;
    private SessionManager sessionManager;

    public SessionManagerAdapter(ILogger logger,
                                 ISignalBus signalBus,
                                 IAtlasMetrics atlasMetrics,
                                 IErrorDataConverter errorDataConverter,
                                 IInvalidateThrottleFactory invalidateThrottleFactory,
                                 IFileSessionManagerAdapter fileSessionManagerAdapter,
                                 ITimestampService timestampService,
                                 ISchedulerProvider schedulerProvider,
                                 IParameterAdapterFactory parameterAdapterFactory,
                                 IRTASessionManagerProvider rtaProvider)
    {
      InstanceIdentifier = Guid.NewGuid();
      this.logger = logger;
      this.signalBus = signalBus;
      this.atlasMetrics = atlasMetrics;
      this.errorDataConverter = errorDataConverter;
      this.invalidateThrottleFactory = invalidateThrottleFactory;
      this.fileSessionManagerAdapter = fileSessionManagerAdapter;
      this.timestampService = timestampService;
      this.parameterAdapterFactory = parameterAdapterFactory;
      this.rtaProvider = rtaProvider;
      this.schedulerProvider = schedulerProvider;
      compositeSessionContainers = new List<CompositeSessionContainer>();
      compositeSessionContainerAdapters = new ConcurrentDictionary<CompositeSessionContainerKey, ICompositeSessionContainerAdapter>();
      liveSessions = new ConcurrentDictionary<SessionKey, SessionStore>();

      // Any WorkbookModelProcessing signal clears all containers and live tracking, through
      // HandleWorkbookModelProcessing.
      signalBus.Subscribe<WorkbookModelProcessing>(HandleWorkbookModelProcessing);
    }

    public bool IsInitialised { get; private set; }

    /// <summary>
    /// Connection strings starting with "Transient" (any case) report true without asking the
    /// session manager; all others need an initialised manager.
    /// </summary>
    public bool CanConnectToDatabase(string connectionString)
    {
      if (connectionString.StartsWith("Transient", StringComparison.OrdinalIgnoreCase))
        return true;

      return sessionManager.IsAvailable(connectionString);
    }

    /// <summary>
    /// Returns the live concurrent dictionary itself, not a copy, so callers see later additions
    /// and removals.
    /// </summary>
    public IDictionary<CompositeSessionContainerKey, ICompositeSessionContainerAdapter> CompositeSessionContainers
    {
      get { return compositeSessionContainerAdapters; }
    }

    public event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed;

    public void CloseSession(IClientSession clientSession)
    {
      sessionManager.Close(clientSession);
    }

    /// <summary>
    /// Each call makes a new container with a fresh key and an empty name, so keys never collide;
    /// the adapter gets this instance back so it can call into the session manager adapter.
    /// </summary>
    public ICompositeSessionContainerAdapter CreateCompositeSessionContainer()
    {
      var compositeSessionContainer = new CompositeSessionContainer(CompositeSessionContainerKey.NewKey(), string.Empty);
      var compositeSessionContainerAdapter = new CompositeSessionContainerAdapter(compositeSessionContainer, logger, atlasMetrics,
                                                                                  this, fileSessionManagerAdapter, signalBus, timestampService);
      compositeSessionContainerAdapters.TryAdd(compositeSessionContainer.Key, compositeSessionContainerAdapter);
      lock (compositeSessionContainersLock)
      {
        compositeSessionContainers.Add(compositeSessionContainer);
      }
      logger.Trace($"Session Manager Adapter: created composite session container {compositeSessionContainer.Key}");
      return compositeSessionContainerAdapter;
    }

    /// <summary>
    /// Loads the session configuration under the creation lock, timing it with the
    /// configuration-load metric, then builds the adapter. Any failure is logged and rethrown as
    /// LoadSessionException; both load paths wrap that again, so their callers receive a
    /// LoadSessionException whose inner exception is this one.
    /// </summary>
    public ISessionAdapter CreateSessionAdapter(IClientSession clientSession, IList<string> parametersToLoad)
    {
      var session = clientSession.Session;
      lock (sessionAdapterCreationLock)
      {
        try
        {
          logger.Trace($"Loading configuration for session {session.Identifier}");
          using (atlasMetrics.GetMetricTimer(MetricDefinitions.SessionConfigurationLoadTime))
            session.LoadConfiguration();
          return new SessionAdapter(clientSession, logger, atlasMetrics, invalidateThrottleFactory, errorDataConverter, parametersToLoad, parameterAdapterFactory);
        }
        catch (Exception exception)
        {
          logger.Error(exception.Message);
          throw new LoadSessionException("Error loading session", exception);
        }
      }
    }

    /// <summary>
    /// Returns null when the manager finds no summary for the key in that database;
    /// CreateSessionSummary and GetActiveAssociateSessions rely on that null.
    /// </summary>
    public ISessionSummaryAdapter FindSummaryBy(SessionKey key, string connectionString)
    {
      var session = sessionManager.FindSummaryBy(key, connectionString);
      if (session == null)
        return null;
      return new SessionSummaryAdapter(session);
    }

    /// <summary>
    /// Returns null for an unknown key rather than throwing.
    /// </summary>
    public ICompositeSessionContainerAdapter GetCompositeContainer(CompositeSessionContainerKey compositeSessionContainerKey)
    {
      if (!compositeSessionContainerAdapters.TryGetValue(compositeSessionContainerKey, out var compositeSessionContainerAdapter))
        return null;
      return compositeSessionContainerAdapter;
    }

    /// <summary>
    /// Only a SqlRaceTimeoutException is translated, into FilterTimeoutException; other exceptions
    /// pass through unchanged.
    /// </summary>
    public IReadOnlyDictionary<string, List<string>> GetSessionDataItemNamesAndValues(string connectionString)
    {
      try
      {
        return sessionManager.GetItemNamesAndValues(connectionString);
      }
      catch (SqlRaceTimeoutException exception)
      {
        throw new FilterTimeoutException("Session attribute query timed out", exception);
      }
    }

    public IList<string> GetSessionDataItems(string connectionString)
    {
      return sessionManager.GetSessionDataItemNames(connectionString);
    }

    public Guid InstanceIdentifier { get; private set; }

    public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated;

    public event EventHandler<SessionSummaryEventArgs> LiveSessionClosed;

    public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated;

    /// <summary>
    /// Idempotent: a second call finds the manager already created and changes nothing, so the
    /// event handler is attached once.
    /// </summary>
    public void InitialiseSessionManager()
    {
      if (sessionManager == null)
      {
        sessionManager = SessionManager.CreateSessionManager();
        sessionManager.SessionEventOccurred += HandleSessionEventOccurred;
        IsInitialised = true;
      }
    }

    /// <summary>
    /// Delegates to LoadSession, which picks the manager overload from which associate arguments
    /// are given.
    /// </summary>
    public ISessionAdapter Load(SessionKey sessionKey, string connectionString, IList<string> parametersToLoad, IReadOnlyList<SessionKey> associateKeys = null, IReadOnlyList<string> associateConnectionStrings = null)
    {
      return LoadSession(sessionKey, connectionString, parametersToLoad, associateKeys, associateConnectionStrings);
    }

    /// <summary>
    /// Returns a client session wrapper without loading configuration or building a session
    /// adapter.
    /// </summary>
    public IClientSessionAdapter Load(SessionKey key, string connectionString)
    {
      var session = sessionManager.Load(key, connectionString);
      return new ClientSessionAdapter(session);
    }

    /// <summary>
    /// Opens a session from a service endpoint rather than a connection string. A null or empty
    /// associate list opens just the one session; otherwise the associates are opened with it. The
    /// adapter is only built after WaitForConfiguration completes; any failure becomes a
    /// LoadSessionException.
    /// </summary>
    public async Task<ISessionAdapter> LoadServiceSessionAsync(Uri baseUri, Uri optionalWebSocketUri, string identity, SessionKey sessionKey, IList<string> parametersToLoad, IReadOnlyList<string> associateIdentities = null)
    {
      try
      {
        logger.Trace($"Session Manager Adapter: Loading service session: key={sessionKey} uri={baseUri}, webSocketUri={optionalWebSocketUri}, identity={identity}");

        var rtaSessionManager = rtaProvider.GetSessionManager(baseUri, optionalWebSocketUri);

        IRTAClientSession rtaClientSession;
        if (associateIdentities == null || associateIdentities.Count == 0)
          rtaClientSession = await rtaSessionManager.OpenSessionAsync(sessionKey, identity);
        else
          rtaClientSession = await rtaSessionManager.OpenSessionsAsync(sessionKey, identity, associateIdentities);

        rtaClientSession.ResolveParametersAsync(parametersToLoad);
        await rtaClientSession.WaitForConfiguration();
        logger.Trace($"Session Manager Adapter: service session loaded");
        return CreateSessionAdapter(rtaClientSession, parametersToLoad);
      }
      catch (Exception exception)
      {
        throw new LoadSessionException(exception);
      }
    }

    /// <summary>
    /// Unknown container keys are ignored silently, with nothing logged.
    /// </summary>
    public void PromoteSessionToPrimary(CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionKey compositeSessionkey)
    {
      if (!compositeSessionContainerAdapters.TryGetValue(compositeSessionContainerKey, out var compositeSessionContainerAdapter))
        return;
      compositeSessionContainerAdapter.PromoteSessionToPrimary(compositeSessionkey);
      logger.Trace($"Session Manager Adapter: promoted composite session {compositeSessionkey} for composite container {compositeSessionContainerKey}");
    }

    public async Task ReindexFolder(string folderPath, string connectionString, System.Threading.CancellationToken token)
    {
      await sessionManager.ReindexFolder(folderPath, connectionString, token);
    }

    /// <summary>
    /// Removes the container from both collections under the lock and disposes the container
    /// object; an unknown key returns without change.
    /// </summary>
    public void RemoveCompositeSessionContainer(CompositeSessionContainerKey compositeSessionContainerKey)
    {
      lock (compositeSessionContainersLock)
      {
        var compositeSessionContainer = compositeSessionContainers.FirstOrDefault(a => a.Key.Equals(compositeSessionContainerKey));
        if (compositeSessionContainer == null)
          return;

        compositeSessionContainers.Remove(compositeSessionContainer);
        compositeSessionContainerAdapters.TryRemove(compositeSessionContainerKey, out _);
        compositeSessionContainer.Dispose();
        logger.Trace($"Session Manager Adapter: removed composite session container adapter {compositeSessionContainerKey}");
      }
    }

    /// <summary>
    /// Unknown container keys are ignored silently; otherwise the adapter applies the compare mode,
    /// with compareLapId naming a lap in the session given by sessionKey.
    /// </summary>
    public void SetSessionCompareMode(CompositeSessionContainerKey compositeSessionContainerKey, CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode,
                                      SessionKey sessionKey, int compareLapId)
    {
      if (!compositeSessionContainerAdapters.TryGetValue(compositeSessionContainerKey, out var compositeSessionContainerAdapter))
        return;
      compositeSessionContainerAdapter.SetSessionCompareMode(compositeSessionKey, sessionCompareMode, sessionKey, compareLapId);
      logger.Trace($"Session Manager Adapter: set session compare mode to {sessionCompareMode} for composite session {compositeSessionKey}, compare lap id: {compareLapId} present in session:{sessionKey}");
    }

    /// <summary>
    /// Exports through the manager's custom-time export with the given filters and wraps the
    /// returned stream in an adapter.
    /// </summary>
    public IFragmentedMemoryStreamAdapter ExportSession(string connectionString,
                                                        SessionKey sessionKey,
                                                        string filePath,
                                                        IReadOnlyList<string> parametersToExport,
                                                        IReadOnlyList<int> lapsToExport,
                                                        long? customStartTime,
                                                        long? customEndTime,
                                                        bool exportEvents,
                                                        bool exportErrors,
                                                        bool exportMarkers,
                                                        bool exportSessionConstants,
                                                        uint consortiumId,
                                                        string sessionIdentifier,
                                                        Action<int> progress)
    {
      return new FragmentedMemoryStreamAdapter(sessionManager.ExportSessionWithCustomTime(connectionString, sessionKey, filePath, parametersToExport, lapsToExport,
       customStartTime, customEndTime, exportEvents, exportErrors, exportMarkers, exportSessionConstants, consortiumId, sessionIdentifier, progress));
    }

    public IFragmentedMemoryStreamAdapter ExportSession(SessionKey sessionKey, string connectionString)
    {
      return new FragmentedMemoryStreamAdapter(sessionManager.ExportSession(sessionKey, connectionString));
    }

    /// <summary>
    /// Returns the key the manager reports for the imported session; progress is handed to the
    /// manager unchanged.
    /// </summary>
    public SessionKey ImportSession(string connectionString, System.IO.Stream importStream, SessionKey key, Action<int> progress)
    {
      return sessionManager.ImportSession(connectionString, importStream, key, progress);
    }

    /// <summary>
    /// Loads every extended associate of the master into a session adapter, with no parameter list.
    /// Duplicate associate keys make Dictionary.Add throw an ArgumentException.
    /// </summary>
    public IDictionary<SessionKey, ISessionAdapter> GetActiveAssociateSessions(Session master)
    {
      IDictionary<SessionKey, ISessionAdapter> sessions = new Dictionary<SessionKey, ISessionAdapter>();

      foreach (ExtendedAssociate associate in master.ExtendedAssociates)
      {
        // Tries the master's connection string first; only when no summary is found there is the
        // file-specific string rewritten.
        string updatedConnectionString = master.ConnectionString;
        var session = FindSummaryBy(associate.SessionKey, updatedConnectionString);
        if (session == null)
        {
          // Builds the associate file suffix, e.g. group "G" and version 7 turn ".ssn2;" in the
          // master string into ".G.007.ssn2;", padding the version to three digits. If the master
          // string has no ".ssn2;", Replace leaves it unchanged.
          string subsituteString = string.Concat('.', associate.AssociateGroup, ".", associate.Version.ToString("D3"), ".ssn2;");
          updatedConnectionString = master.ConnectionString.Replace(".ssn2;", subsituteString);
        }

        var sessionAdapter = Load(associate.SessionKey, updatedConnectionString, null);
        sessions.Add(associate.SessionKey, sessionAdapter);
      }

      return sessions;
    }

    /// <summary>
    /// Static call on the manager type, so it works before InitialiseSessionManager has run.
    /// </summary>
    public string GetDatabaseVersion(string connectionString)
    {
      return SessionManager.GetDatabaseVersion(connectionString);
    }

    /// <summary>
    /// Returns the selected parameters that the master session holds but none of its associate-only
    /// sessions hold. For example, selected A, B, C with master holding A and B and an associate
    /// holding B gives A. A null master gives an empty list.
    /// </summary>
    public List<string> GetMasterSessionOnlyParams(IReadOnlyList<string> selectedParams, Session masterSession)
    {
      List<string> coreParams = new List<string>();
      if (masterSession == null)
        return coreParams;
      HashSet<string> sessionParams = new HashSet<string>(masterSession.Parameters.Select(p => p.Identifier));

      // Without associates, the result keeps the order of selectedParams and any duplicates in it.
      foreach (var param in selectedParams)
      {
        if (sessionParams.Contains(param))
        {
          coreParams.Add(param);
        }
      }
      // Loads every associate session through GetActiveAssociateSessions, so this can be costly.
      IDictionary<SessionKey, ISessionAdapter> associateSessions = GetActiveAssociateSessions(masterSession);
      if (associateSessions.Count > 0)
      {
        // An associate counts as associate-only when its identifier contains the master's
        // identifier but differs from it; a session with the master's exact identifier is not used
        // to remove parameters.
        var associateOnlySessions = associateSessions.Where(x => x.Value.Identifier.Contains(masterSession.Identifier)
                                                                 && !x.Value.Identifier.Equals(masterSession.Identifier));
        HashSet<string> associateOnlyParams = new HashSet<string>(coreParams);
        foreach (var associate in associateOnlySessions)
        {
          foreach (var param in associate.Value.Parameters)
          {
            associateOnlyParams.Remove(param.Identifier);
          }
        }
        // Built from a HashSet, so duplicates collapse and the order is not guaranteed to match
        // selectedParams.
        coreParams = associateOnlyParams.ToList();
      }
      return coreParams;
    }

    /// <summary>
    /// Clears containers and live tracking before detaching from the manager's event.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
      ClearAllSessionsAndUnsubscribeFromEvents();
      // The session manager is null when InitialiseSessionManager never ran (the licence refused).
      sessionManager?.SessionEventOccurred -= HandleSessionEventOccurred;
    }

    /// <summary>
    /// Order matters: container adapters go first, then live-session handlers are detached while
    /// liveSessions still holds the stores, and only then is the dictionary emptied.
    /// </summary>
    private void ClearAllSessionsAndUnsubscribeFromEvents()
    {
      ClearSessions();

      foreach (var session in liveSessions)
        UnsubscribeFromEvents(session.Value);

      // Only non-live created sessions lose their identifier-changed handler here, and
      // createdSessions is not emptied.
      foreach (var session in createdSessions.Where(s => s.State != SessionState.Live))
        session.SessionIdentifierChangedEventOccurred -= HandleSessionIdentifierChangedEventOccurred;

      liveSessions.Clear();
    }

    /// <summary>
    /// Iterates a snapshot array so removing entries does not disturb the enumeration; the adapter
    /// in each entry is disposed, and the container list is left unchanged.
    /// </summary>
    private void ClearSessions()
    {
      logger.Trace($"Disposing Session Manager Adapter: {InstanceIdentifier}");
      foreach (var compositeSessionContainer in CompositeSessionContainers.ToArray())
      {
        compositeSessionContainerAdapters.TryRemove(compositeSessionContainer.Key, out _);
        compositeSessionContainer.Value.Dispose();
      }
    }

    /// <summary>
    /// Returns null when the manager has no summary for the session; both notify paths then skip
    /// raising their event.
    /// </summary>
    private ISessionSummary CreateSessionSummary(SessionBase session)
    {
      var sessionSummaryAdapter = FindSummaryBy(session.Key, session.ConnectionString);
      if (sessionSummaryAdapter == null)
        return null;
      return new Sessions.SessionSummary(sessionSummaryAdapter);
    }

    private void HandleConfigurationProcessed(SessionKey sessionKey)
    {
      ConfigurationProcessed?.Invoke(this, new IdentifierEventArgs<SessionKey>(sessionKey));
    }

    /// <summary>
    /// Acts only on a session that is historical and still in liveSessions; a session already
    /// reported closed by a status change has no store and is ignored.
    /// </summary>
    private void HandleSessionClosed(Session session)
    {
      if (session.State != SessionState.Historical)
        return;

      if (!liveSessions.TryGetValue(session.Key, out var sessionStore))
        return;

      NotifyLiveSessionClosed(session);
      createdSessions.Remove(session);
    }

    /// <summary>
    /// A failed session is logged and reported as a warning status message and never tracked. A
    /// duplicate key makes TryAdd fail, so handlers are attached once per key.
    /// </summary>
    private void HandleSessionCreated(SessionBase session)
    {
      if (session.State == SessionState.Failed)
      {
        logger.Error($"Unable to load live session: {session.Identifier}, State = {session.State}");
        signalBus.SendStatusMessage(PlatformResources.StatusMessageLiveSessionNotInServer, StatusMessageState.Warning);
        return;
      }

      var sessionStore = new SessionStore(session);
      if (!liveSessions.TryAdd(session.Key, sessionStore))
        return;

      createdSessions.Add(session);

      // Turns ConfigurationProcessed into an observable, keeps the latest event per sampling
      // window and hands it to the task pool scheduler, so the handler does not run on the thread
      // that raised the event.
      configurationProcessedSubscription = Observable.FromEventPattern<SessionEventArgs>(
                                                                       h => session.ConfigurationProcessed += h,
                                                                       h => session.ConfigurationProcessed -= h)
                                                     .Select(x => x.EventArgs)
                                                     .Sample(TimeSpan.FromMilliseconds(ConfigurationProcessedThrottling))
                                                     .ObserveOn(schedulerProvider.TaskPool)
                                                     .Subscribe(HandleSessionSummaryConfigurationProcessed);
      sessionStore.ConfigurationProcessedSubscription = configurationProcessedSubscription;
      session.LapStarted += HandleSessionSummaryLapStarted;
      session.LapCompleted += HandleSessionSummaryLapCompleted;
      session.SessionStartTimeChanged += HandleSessionSummarySessionStartTimeChanged;
      session.SessionStatusChangedEventOccurred += HandleSessionStatusChangedEventOccurred;
      session.SessionIdentifierChangedEventOccurred += HandleSessionIdentifierChangedEventOccurred;
      session.TelemetryStarted += HandleTelemetryStarted;

      // First notification for the session; if its summary is found this raises
      // LiveSessionCreated, otherwise the next valid event does.
      NotifyLiveSessionUpdatedIfValid(session.Key, LiveSessionSummaryReason.Initialised);
    }

    /// <summary>
    /// Session-created and session-closed events carry the session in EventDetails under "Session";
    /// configuration-processed events are re-raised as ConfigurationProcessed with the key; other
    /// event types are ignored.
    /// </summary>
    private void HandleSessionEventOccurred(object sender, SessionEventArgs eventArgs)
    {
      switch (eventArgs.EventType)
      {
        case SessionEventType.SessionCreated:
          var sessionCreated = (Session)eventArgs.EventDetails["Session"];
          HandleSessionCreated(sessionCreated);
          break;
        case SessionEventType.SessionClosed:
          var sessionClosed = (Session)eventArgs.EventDetails["Session"];
          HandleSessionClosed(sessionClosed);
          break;
        case SessionEventType.ConfigurationProcessed:
          HandleConfigurationProcessed(eventArgs.SessionKey);
          break;
      }
    }

    /// <summary>
    /// Forwards identifier changes onto the signal bus; this handler stays attached after a live
    /// session closes, since UnsubscribeFromEvents does not remove it.
    /// </summary>
    private void HandleSessionIdentifierChangedEventOccurred(object sender, SessionIdentifierChangedEventArgs eventArgs)
    {
      signalBus.Send(new SessionIdentifierChanged(eventArgs.SessionKey, eventArgs.Identifier));
    }

    /// <summary>
    /// Only a change to Historical for a tracked session counts as closing it.
    /// </summary>
    private void HandleSessionStatusChangedEventOccurred(object sender, SessionStatusChangedEventArgs eventArgs)
    {
      if (eventArgs.SessionState != SessionState.Historical)
        return;

      if (!liveSessions.TryGetValue(eventArgs.SessionKey, out var sessionStore))
        return;

      NotifyLiveSessionClosed(sessionStore.Session);
    }

    private void HandleSessionSummaryConfigurationProcessed(SessionEventArgs sessionEventArgs)
    {
      NotifyLiveSessionUpdatedIfValid(sessionEventArgs.SessionKey, LiveSessionSummaryReason.ConfigurationUpdated);
    }

    private void HandleSessionSummaryLapCompleted(object sender, LapEventArgs lapEventArgs)
    {
      NotifyLiveSessionUpdatedIfValid(lapEventArgs.SessionKey, LiveSessionSummaryReason.LapCompleted);
    }

    private void HandleSessionSummaryLapStarted(object sender, LapEventArgs lapEventArgs)
    {
      NotifyLiveSessionUpdatedIfValid(lapEventArgs.SessionKey, LiveSessionSummaryReason.LapStarted);
    }

    private void HandleSessionSummarySessionStartTimeChanged(object sender, SessionStartTimeChangedEventArgs sessionStartTimeChangedEventArgs)
    {
      // A start-time change is reported with the SessionOpened reason.
      NotifyLiveSessionUpdatedIfValid(((SessionBase)sender).Key, LiveSessionSummaryReason.SessionOpened);
    }

    /// <summary>
    /// The session key is cast to Guid for the TelemetryStarted signal; untracked sessions raise
    /// neither the signal nor an update.
    /// </summary>
    private void HandleTelemetryStarted(object sender, EventArgs eventArgs)
    {
      var session = (SessionBase)sender;
      if (!liveSessions.TryGetValue(session.Key, out _))
        return;
      signalBus.Send(new TelemetryStarted((Guid)session.Key));
      NotifyLiveSessionUpdatedIfValid(session.Key, LiveSessionSummaryReason.TelemetryUpdated);
    }

    /// <summary>
    /// The signal payload is not used; any workbook model processing resets containers and live
    /// tracking.
    /// </summary>
    private void HandleWorkbookModelProcessing(WorkbookModelProcessing obj)
    {
      ClearAllSessionsAndUnsubscribeFromEvents();
    }

    /// <summary>
    /// Three cases: associates with connection strings are paired into associate keys via
    /// GetAssociateKeys; associates alone go to the manager as keys; no associates loads the single
    /// session, and any associate connection strings are then ignored.
    /// </summary>
    private ISessionAdapter LoadSession(SessionKey sessionKey, string connectionString, IList<string> parametersToLoad, IReadOnlyList<SessionKey> associates = null, IReadOnlyList<string> associatesConnectionStrings = null)
    {
      try
      {
        logger.Trace($"Session Manager Adapter: Loading session: key={sessionKey} connectionString={connectionString}");

        IClientSession clientSession = associates != null
          ? associatesConnectionStrings != null
            ? sessionManager.Load(sessionKey, connectionString, associates.GetAssociateKeys(associatesConnectionStrings))
            : sessionManager.Load(sessionKey, connectionString, associates)
          : sessionManager.Load(sessionKey, connectionString);
        logger.Trace($"Session Manager Adapter: session loaded");
        return CreateSessionAdapter(clientSession, parametersToLoad);
      }
      catch (Exception exception)
      {
        throw new LoadSessionException(exception);
      }
    }

    /// <summary>
    /// Handlers are detached and the store removed before the summary lookup, so even when no
    /// summary is found and no event is raised, the session is no longer tracked. The event sender
    /// is the underlying session manager, not this adapter.
    /// </summary>
    private void NotifyLiveSessionClosed(SessionBase session)
    {
      UnsubscribeFromLiveSessionEvents(session.Key);

      var sessionSummary = CreateSessionSummary(session);
      if (sessionSummary == null)
        return;

      LiveSessionClosed?.Invoke(sessionManager, new SessionSummaryEventArgs(sessionSummary));
    }

    /// <summary>
    /// Returns silently for untracked keys or a missing summary. Otherwise it copies start time,
    /// end time and a Lap per lap into the summary. The first successful call for a store raises
    /// LiveSessionCreated and sets IsCreated, and later calls raise LiveSessionUpdated.
    /// </summary>
    private void NotifyLiveSessionUpdatedIfValid(SessionKey sessionKey, LiveSessionSummaryReason reason)
    {
      if (!liveSessions.TryGetValue(sessionKey, out var sessionStore))
        return;

      var session = sessionStore.Session;

      var sessionSummary = CreateSessionSummary(session);
      if (sessionSummary == null)
        return;

      var lapAdapters = session.LapCollection.Select(l =>
        {
          var lapAdapter = new LapAdapter(l);
          var lap = new Lap(lapAdapter);
          return lap;
        })
                               .ToList();

      sessionSummary.UpdateLiveSessionDetails(session.StartTime, session.EndTime, lapAdapters);

      var sessionSummaryEventArgs = new LiveSessionSummaryEventArgs(sessionSummary, reason);
      if (sessionStore.IsCreated)
      {
        LiveSessionUpdated?.Invoke(sessionManager, sessionSummaryEventArgs);
      }
      else
      {
        sessionStore.IsCreated = true;
        LiveSessionCreated?.Invoke(sessionManager, sessionSummaryEventArgs);
      }
    }

    /// <summary>
    /// Disposing the stored subscription stops the sampled configuration stream; the
    /// identifier-changed handler is not detached here.
    /// </summary>
    private void UnsubscribeFromEvents(SessionStore sessionStore)
    {
      var session = sessionStore.Session;

      sessionStore.ConfigurationProcessedSubscription?.Dispose();
      session.LapStarted -= HandleSessionSummaryLapStarted;
      session.LapCompleted -= HandleSessionSummaryLapCompleted;
      session.SessionStartTimeChanged -= HandleSessionSummarySessionStartTimeChanged;
      session.SessionStatusChangedEventOccurred -= HandleSessionStatusChangedEventOccurred;
      session.TelemetryStarted -= HandleTelemetryStarted;
    }

    /// <summary>
    /// TryRemove makes this a no-op for a key already removed, so a session reported closed through
    /// both a status change and a close event is unsubscribed once.
    /// </summary>
    private void UnsubscribeFromLiveSessionEvents(SessionKey sessionKey)
    {
      if (!liveSessions.TryRemove(sessionKey, out var sessionStore))
        return;
      UnsubscribeFromEvents(sessionStore);
    }

    /// <summary>
    /// Per-session tracking state: the session, its configuration subscription, and whether
    /// LiveSessionCreated has been raised for it.
    /// </summary>
    private sealed class SessionStore
    {
      #region Constructors

      public SessionStore(SessionBase session)
      {
        Session = session;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Set once by NotifyLiveSessionUpdatedIfValid and never reset, so LiveSessionCreated fires
      /// at most once per store.
      /// </summary>
      public bool IsCreated { get; set; }

      public IDisposable ConfigurationProcessedSubscription { get; set; }

      public SessionBase Session { get; }

      #endregion
    }
  }
}
