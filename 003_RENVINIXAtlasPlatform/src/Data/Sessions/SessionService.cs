/*
 * Coordinates loading and unloading of sessions into composite session containers. It keeps one
 * task queue per container and runs at most one load or unload per container at a time, through
 * lazily built long-running workflows, and each completion callback advances that container's
 * queue. Most container and session events are forwarded straight to the session manager, while
 * display bindings, set colors and recorder mappings are kept here or delegated. Opening a
 * workbook runs on the task pool in a fixed order: containers with their colors, then recorder
 * mappings, then session load requests. Session references are resolved to a summary and a load
 * context before they join the same queues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Data.Signals;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Workflows;
using RENVINIX.Atlas.Platform.Properties;
using SELNEVO.Core;
using Resources = RENVINIX.Atlas.Api.Properties.Resources;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Shared state lives in concurrent dictionaries and queues, and dispatch from them goes
    /// through one lock. Workbook processing queues requests from the task pool while completion
    /// callbacks and direct callers touch the same queues.
    /// </summary>
    internal sealed class SessionService : ISessionService
    {
        /// <summary>
        /// Hands out set colors. A color is taken when a container is added, the old one is
        /// released when a container's color is replaced, and all of them are returned by Reset
        /// when a workbook closes.
        /// </summary>
        private readonly Api.ICompositeSessionContainerColorProvider colorProvider;
        /// <summary>
        /// Holds one ContainerQueues per container identifier. An entry is created on the first
        /// request for that container and is never removed in this class. The Empty identifier gets
        /// its own entry like any other.
        /// </summary>
        private readonly ConcurrentDictionary<CompositeSessionContainerIdentifier, ContainerQueues> requestQueueByCompositeSessionContainerIdentifier = new ConcurrentDictionary<CompositeSessionContainerIdentifier, ContainerQueues>();
        private readonly IConfigurationService configurationService;
        private readonly IDataConnectionController dataConnectionController;
        /// <summary>
        /// Maps a display scope's identity string to the container that scope shows. One container
        /// may back several scopes, and a stored controller can be null, which the trace calls
        /// allow for.
        /// </summary>
        private readonly ConcurrentDictionary<string, ICompositeSessionContainerController> displayContainerControllers;
        private readonly IFileSessionService fileSessionService;
        private readonly ISessionReferenceService sessionReferenceService;
        private readonly IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory;
        private readonly IFileSessionWatcherService fileSessionWatcherService;
        private readonly ILogger logger;
        private readonly IRecordersMappingManager recordersMappingManager;
        private readonly IRecordersService recordersService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly IServiceConnectionController serviceConnectionController;
        private readonly ISessionLoadActionStrategy sessionLoadActionStrategy;
        private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
        private readonly ISessionManager sessionManager;
        private readonly ISessionQueryService sessionQueryService;
        private readonly ISessionWorkflowFactory sessionWorkflowFactory;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// A single lock covers every container's dispatch. The check of ActiveTaskType and the
        /// dequeue in ProcessRequestQueue therefore happen as one step, even when a completion and
        /// a new request race on the same container.
        /// </summary>
        private readonly object processRequestQueueLock = new object();
        /// <summary>
        /// Built on the first access to Value. The fault and cancel handlers replace the Lazy with
        /// a fresh one, so the next dispatch creates a new workflow instead of reusing the cached
        /// one.
        /// </summary>
        private Lazy<ILongRunningWorkflow<IAsyncSessionLoadRequest>> sessionLoadWorkflow;
        private Lazy<ILongRunningWorkflow<IAsyncSessionUnloadRequest>> sessionUnloadWorkflow;
        /// <summary>
        /// Guard the signal-bus subscriptions made inside the workflow creators. Rebuilding a
        /// workflow after a fault therefore does not subscribe the handlers a second time.
        /// </summary>
        private bool subscribedToLoadFaultedSignal;
        private bool subscribedToUnloadFaultedSignal;

        /// <summary>
        /// Order matters here. The load action strategy receives this instance before
        /// fileSessionService, sessionReferenceService and the progress factory are assigned, so
        /// those fields are still null while the strategy is being created. The workflow Lazies are
        /// in place before any request can be queued, but neither workflow is built until its first
        /// dispatch.
        /// </summary>
        public SessionService(
            ILogger logger,
            Api.ICompositeSessionContainerColorProvider colorProvider,
            ISignalBus signalBus,
            IRecordersService recordersService,
            IRecordersMappingManager recordersMappingManager,
            ISessionManager sessionManager,
            IConfigurationService configurationService,
            ISessionWorkflowFactory sessionWorkflowFactory,
            ISessionLoadRequestFactory sessionLoadRequestFactory,
            ISchedulerProvider schedulerProvider,
            ISessionQueryService sessionQueryService,
            ISessionLoadActionStrategyFactory sessionLoadActionStrategyFactory,
            IDataConnectionController dataConnectionController,
            IServiceConnectionController serviceConnectionController,
            IFileSessionWatcherService fileSessionWatcherService,
            IFileSessionService fileSessionService,
            ISessionReferenceService sessionReferenceService,
            IProgressSessionProcessingStatusUpdateFactory progressSessionProcessingStatusUpdateFactory)
        {
            this.logger = logger;
            this.colorProvider = colorProvider;
            this.sessionWorkflowFactory = sessionWorkflowFactory;
            this.sessionLoadRequestFactory = sessionLoadRequestFactory;
            this.schedulerProvider = schedulerProvider;
            this.sessionQueryService = sessionQueryService;
            this.dataConnectionController = dataConnectionController;
            this.serviceConnectionController = serviceConnectionController;
            this.fileSessionWatcherService = fileSessionWatcherService;
            this.signalBus = signalBus;
            this.recordersService = recordersService;
            this.recordersMappingManager = recordersMappingManager;
            this.sessionManager = sessionManager;
            this.configurationService = configurationService;
            this.sessionLoadActionStrategy = sessionLoadActionStrategyFactory.Create(this);
            this.fileSessionService = fileSessionService;
            this.sessionReferenceService = sessionReferenceService;
            this.progressSessionProcessingStatusUpdateFactory = progressSessionProcessingStatusUpdateFactory;
            this.displayContainerControllers = new ConcurrentDictionary<string, ICompositeSessionContainerController>();
            // Only wraps the factory in a Lazy. The workflow and its fault and cancel
            // subscriptions appear on the first dispatch, not during construction.
            this.CreateSessionLoadWorkflowSingleton();
            this.CreateSessionUnloadWorkflowSingleton();
            this.RegisterDefaultSettings();
            // Closing a workbook resets the colors and clears recorder mappings, which undoes what
            // workbook processing claimed.
            this.signalBus.Subscribe<WorkbookClosed>(this.HandleWorkbookClosed);
        }

        /// <summary>
        /// Raised only from SetAllLoadedSessionsIsOnTimeLine. The service itself changes no
        /// container when this event fires.
        /// </summary>
        public event EventHandler AllCompositeSessionContainersSetToVisibleOnTimeline;
        /// <summary>
        /// Raised from ProcessSessionLoadWorkflowRequest when an append batch finds no target
        /// composite in its set. It carries the summary and the set number just before the request
        /// loses its Append flag.
        /// </summary>
        public event EventHandler<LoadSessionSummaryEventArgs> AppendTargetSessionProcessed;
        /// <summary>
        /// Raised by SetLoadedSessionCompositeSessionColor. This service does not change the color
        /// itself.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionColorChanged;
        /// <summary>
        /// Forwarding event: handlers are attached to and removed from the session manager
        /// directly. They are stored there and receive whatever sender the manager passes. Every
        /// event below that has add and remove blocks works the same way.
        /// </summary>
        public event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs> CompositeSessionContainerCollectionChanged
        {
            add
            {
                this.sessionManager.CompositeSessionContainerCollectionChanged += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionContainerCollectionChanged -= value;
            }
        }

        public event EventHandler<CompositeSessionContainerControllerEventArgs> CompositeSessionContainerEventDefinitionsChanged
        {
            add
            {
                this.sessionManager.CompositeSessionContainerEventDefinitionsChanged += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionContainerEventDefinitionsChanged -= value;
            }
        }

        /// <summary>
        /// Raised only by SetLoadedSessionIsOnTimeLine, with the container passed to it.
        /// </summary>
        public event EventHandler<CompositeSessionContainerControllerEventArgs> CompositeSessionContainerIsOnTimelineChanged;
        public event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>> CompositeSessionContainerRemoving
        {
            add
            {
                this.sessionManager.CompositeSessionContainerRemoving += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionContainerRemoving -= value;
            }
        }

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded
        {
            add
            {
                this.sessionManager.CompositeSessionLoaded += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionLoaded -= value;
            }
        }

        public event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived
        {
            add
            {
                this.sessionManager.CompositeSessionNewDataArrived += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionNewDataArrived -= value;
            }
        }

        /// <summary>
        /// Exposed under a composite session name but wired to the manager's container offset
        /// event.
        /// </summary>
        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionOffsetChanged
        {
            add
            {
                this.sessionManager.CompositeSessionContainerOffsetChanged += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionContainerOffsetChanged -= value;
            }
        }

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged
        {
            add
            {
                this.sessionManager.CompositeSessionParametersChanged += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionParametersChanged -= value;
            }
        }

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded
        {
            add
            {
                this.sessionManager.CompositeSessionUnloaded += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionUnloaded -= value;
            }
        }

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading
        {
            add
            {
                this.sessionManager.CompositeSessionUnloading += value;
            }
            remove
            {
                this.sessionManager.CompositeSessionUnloading -= value;
            }
        }

        public event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed
        {
            add
            {
                this.sessionManager.ConfigurationProcessed += value;
            }
            remove
            {
                this.sessionManager.ConfigurationProcessed -= value;
            }
        }

        /// <summary>
        /// Raised whenever a display binding is added, replaced or removed. The arguments carry the
        /// old controller (null on an add), the new one (null on a removal) and the scope.
        /// </summary>
        public event EventHandler<DisplayCompositeSessionContainerChangedEventArgs> DisplayCompositeSessionContainerChanged;
        public event EventHandler<SessionSummaryEventArgs> LiveSessionClosed
        {
            add
            {
                this.sessionManager.LiveSessionClosed += value;
            }
            remove
            {
                this.sessionManager.LiveSessionClosed -= value;
            }
        }

        public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated
        {
            add
            {
                this.sessionManager.LiveSessionCreated += value;
            }
            remove
            {
                this.sessionManager.LiveSessionCreated -= value;
            }
        }

        public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated
        {
            add
            {
                this.sessionManager.LiveSessionUpdated += value;
            }
            remove
            {
                this.sessionManager.LiveSessionUpdated -= value;
            }
        }

        /// <summary>
        /// Raised after an unload completes and its task leaves the container's active set. It
        /// carries the original unload request and fires even when the unload reported an
        /// exception.
        /// </summary>
        public event EventHandler<IdentifierEventArgs<ISessionUnloadRequest>> SessionRemoved;
        public event EventHandler SessionsCleared
        {
            add
            {
                this.sessionManager.SessionsCleared += value;
            }
            remove
            {
                this.sessionManager.SessionsCleared -= value;
            }
        }

        /// <summary>
        /// Comes from the session manager on each access. Every lookup in this class searches it
        /// again with LINQ rather than caching a result.
        /// </summary>
        public IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers
        {
            get
            {
                return this.sessionManager.CompositeSessionContainerControllers;
            }
        }

        /// <summary>
        /// Builds a default model and goes through TryAddCompositeSessionContainer. If a container
        /// already has the default model's set number, that existing container is returned instead
        /// of a new one.
        /// </summary>
        public ICompositeSessionContainerController AddCompositeSessionContainer()
        {
            CompositeSessionContainerModel model = new CompositeSessionContainerModel();
            return this.TryAddCompositeSessionContainer(model);
        }

        public bool CanConnectToDatabase(string connectionString)
        {
            return this.sessionManager.CanConnectToDatabase(connectionString);
        }

        /// <summary>
        /// Returns true for the Empty identifier, or when no display binding exists at all, without
        /// looking at any container state. Otherwise the identified container decides. An
        /// identifier that matches no container reports a busy status message and returns false.
        /// </summary>
        public bool CanLoadSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
        {
            // if it's the workbench or the workbench is empty then we can load or there are no sessions in the workbench we can always load.
            if (compositeSessionContainerInstanceIdentifier == CompositeSessionContainerIdentifier.Empty || !this.displayContainerControllers.Any())
            {
                return true;
            }

            ICompositeSessionContainerController container = this.CompositeSessionContainerControllers
                .FirstOrDefault(a => a.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));

            if (container != null)
            {
                // HasFlag tests the Empty bit of the current load state, so the container accepts
                // a load only while that bit is set.
                return container.CurrentState.HasFlag(SessionLoadState.Empty);
            }

            this.signalBus.SendStatusMessage("Unable to load session container is currently busy", StatusMessageState.Loading);
            return false;
        }

        /// <summary>
        /// Returns the first container that holds a composite session with this key, or null when
        /// none does.
        /// </summary>
        public ICompositeSessionContainerController GetCompositeSessionContainerController(CompositeSessionKey compositeSessionKey)
        {
            return this.CompositeSessionContainerControllers.FirstOrDefault(x => x.CompositeSessions.Any(y => y.Key == compositeSessionKey));
        }

        /// <summary>
        /// A null scope and an unbound scope both yield null, so callers cannot tell the two apart.
        /// </summary>
        public ICompositeSessionContainerController GetCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity)
        {
            if (scopeIdentity == null)
            {
                return null;
            }

            this.displayContainerControllers.TryGetValue(scopeIdentity.Identity, out ICompositeSessionContainerController container);
            return container;
        }

        public IList<string> GetSessionDetailItemNames(string connectionString)
        {
            // A connection string with the Transient: prefix, in any letter case, gets an empty
            // list without the session manager being asked. A null string throws from StartsWith.
            if (connectionString.StartsWith("Transient:", StringComparison.OrdinalIgnoreCase))
            {
                return new List<string>();
            }

            return this.sessionManager.GetSessionDataItemNames(connectionString);
        }

        public bool IsSessionInUse(SessionKey sessionKey)
        {
            // Searches every container, every composite in it and every session controller in
            // those, and stops at the first key match.
            return this.CompositeSessionContainerControllers.SelectMany(s => s.CompositeSessions).SelectMany(s => s.SessionControllers).Any(s => s.Key == sessionKey);
        }

        /// <summary>
        /// Works in two steps. The recorder mapping for this container and composite gives a
        /// recorder id, and that id is then looked up among the recorders of every recorder type.
        /// With no mapping, FirstOrDefault yields Guid.Empty and so false. A mapped recorder that
        /// no longer exists also gives false, through the null-coalescing fallback.
        /// </summary>
        public bool IsSessionLive(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            Guid recorderId = this.recordersMappingManager.GetMappings().Where(m => m.CompositeSessionContainerId == compositeSessionContainerInstanceIdentifier && m.CompositeSessionId == compositeSessionInstanceIdentifier).Select(m => m.RecorderId).FirstOrDefault();

            if (recorderId == Guid.Empty)
            {
                return false;
            }

            return this.recordersService.RecorderTypeControllers.SelectMany(c => c.Recorders).FirstOrDefault(r => r.InstanceIdentifier == recorderId)?.IsRecording ?? false;
        }

        /// <summary>
        /// The public entry uses the standard completion callback, which advances the container's
        /// queue when the workflow finishes.
        /// </summary>
        public bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> parameterIdentifiersToLoad)
        {
            return this.QueueSessionLoadRequest(sessionLoadRequest, parameterIdentifiersToLoad, this.SessionLoadOrUnloadRequestCompleted);
        }

        /// <summary>
        /// Unload requests skip the container limit and the validity check that loads go through.
        /// Each request gets a fresh task Guid. The pair of container id and task Guid is how the
        /// completion callback finds the request again.
        /// </summary>
        public bool QueueSessionUnloadRequest(ISessionUnloadRequest sessionUnloadRequest)
        {
            AsyncSessionUnloadRequest request = new AsyncSessionUnloadRequest(
                sessionUnloadRequest,
                this.SessionLoadOrUnloadRequestCompleted,
                new CompositeSessionContainerTaskIdentifier(sessionUnloadRequest.CompositeSessionContainerInstanceIdentifier, Guid.NewGuid()));

            ContainerQueues sessionActionQueue = this.GetOrCreateSessionActionQueue(sessionUnloadRequest.CompositeSessionContainerInstanceIdentifier);
            if (sessionActionQueue == null)
            {
                return false;
            }

            // Queued behind any pending work for the container. ProcessRequestQueue starts it at
            // once only if nothing is active; otherwise the next completion starts it.
            sessionActionQueue.Queue.Enqueue(new ContainerQueues.SessionTask(ContainerQueues.TaskType.Unloading, request));
            this.ProcessRequestQueue(sessionActionQueue);
            return true;
        }

        public async Task ReindexFolder(string folderPath, string connectionString, CancellationToken token)
        {
            await this.sessionManager.ReindexFolder(folderPath, connectionString, token);
        }

        /// <summary>
        /// Only the session manager is told. This class's queue entry and any display binding for
        /// the container stay as they are.
        /// </summary>
        public void RemoveCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            this.sessionManager.RemoveCompositeSessionContainer(compositeSessionContainerIdentifier);
        }

        /// <summary>
        /// A removal raises DisplayCompositeSessionContainerChanged with the old controller and a
        /// null new one, and an unbound scope does nothing. Unlike the lookup method, this one does
        /// not check for a null scope, so a null scope throws.
        /// </summary>
        public void RemoveCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity)
        {
            if (this.displayContainerControllers.TryRemove(scopeIdentity.Identity, out ICompositeSessionContainerController controller))
            {
                this.logger.Trace(
                    "Removed composite session container controller {0} from display: {1}",
                    controller?.InstanceIdentifier ?? CompositeSessionContainerIdentifier.Empty,
                    scopeIdentity.Identity);
                this.DisplayCompositeSessionContainerChanged?.Invoke(
                    this,
                    new DisplayCompositeSessionContainerChangedEventArgs(controller, null, scopeIdentity));
            }
        }

        /// <summary>
        /// Runs on the task pool, so the caller is not blocked. The order matters: what the last
        /// workbook left (mappings, live sessions) is cleared first, and containers must exist
        /// before recorder mappings attach to them and before sessions are queued into them.
        /// </summary>
        public void ScheduleBackgroundWorkbookProcessing(Workbook workbook, IList<string> parameterIdentifiersToLoad)
        {
            Scheduler.Schedule(this.schedulerProvider.TaskPool, () =>
                                                                {
                                                                    // Sent before any container is added. The three
                                                                    // steps then run in sequence in one action, so an
                                                                    // exception from the container or mapping step stops
                                                                    // the steps after it.
                                                                    this.signalBus.Send(new WorkbookModelProcessing());
                                                                    this.ProcessWorkbookCompositeSessionContainers(workbook);
                                                                    this.ProcessWorkbookRecorderMappings(workbook);
                                                                    this.ProcessWorkbookSessions(workbook, parameterIdentifiersToLoad);
                                                                });
        }

        /// <summary>
        /// Finds the container by display name with an exact, case-sensitive match, and does
        /// nothing when there is no match. Clipboard.SetText must run on an STA thread, so calls
        /// must come from one, such as the UI thread.
        /// </summary>
        public void SessionReferenceCopy(string setName)
        {
            ICompositeSessionContainerController controller = this.CompositeSessionContainerControllers.FirstOrDefault(s => s.DisplayName.Equals(setName));
            if (controller == null)
            {
                return;
            }

            ICompositeSessionController currentComposite = controller.PrimaryCompositeSession;
            // On success the reference text is copied and a completion status is shown. On failure
            // an error is shown, and the primary composite's file path and connection string are
            // logged.
            if (this.sessionReferenceService.TryGetSessionReferenceString(currentComposite, out string reference))
            {
                Clipboard.SetText(reference);
                this.signalBus.SendStatusMessage(Resources.SessionReferenceLoadSuccess, StatusMessageState.Complete);
            }
            else
            {
                this.signalBus.SendErrorMessage(Resources.SessionReferenceLoadFailed);
                this.logger.Error("Session Reference Copy: Unable to get Reference location from session session summary, filepath: " + currentComposite.SessionSummary.FileSessionPath + ", connection string: " + currentComposite.SessionSummary.ConnectionString);
            }
        }

        /// <summary>
        /// Resolves a reference to a session summary and load context by type (the parser's names:
        /// a window capture is a file, a database session a database, an open session file a
        /// SQLite connection). Database locations use "server#database", or just a server name,
        /// which takes the first matching connection. A LiveServer or open session file location
        /// matches on database name. A missing data source or session reports a message and queues
        /// nothing; an unknown type throws.
        /// </summary>
        public void SessionReferenceLoad(SessionReference sessionReference, CompositeSessionContainerIdentifier compositeSessionContainerControllerIdentifier)
        {
            ISessionSummary sessionSummary;
            ISessionLoadRequestContext context;
            ISessionLoadRequest request;
            if (sessionReference.SessionType == SessionType.File || sessionReference.SessionType == SessionType.WindowCapture)
            {
                List<string> files = new List<string> { sessionReference.SessionLocation };
                IProgressSessionProcessingStatusUpdate statusUpdate = this.progressSessionProcessingStatusUpdateFactory.Create();
                // Only the first summary is kept. A file that yields no summary leaves
                // sessionSummary null, and the check further down turns that into a status
                // message.
                sessionSummary = this.fileSessionService.LoadSessionSummariesForFiles(files, null, null, CancellationToken.None, statusUpdate).FirstOrDefault();
                context = new FileSessionLoadRequestContext(sessionReference.SessionLocation, null);
            }
            else if (sessionReference.SessionType == SessionType.Database || sessionReference.SessionType == SessionType.DatabaseSession)
            {
                string connection;
                string database;
                // The refresh runs before the search below, so the match uses the connection list
                // as it stands afterwards. The LiveServer branch searches without refreshing.
                this.dataConnectionController.Refresh();
                IDatabaseDataSource databaseConnection;
                if (sessionReference.SessionLocation.Contains("#"))
                {
                    // Splits at the first '#'. For example, "srv01#RunData" gives connection
                    // "srv01" and database "RunData", and "a#b#c" gives "a" and "b#c". Both parts
                    // must then match one connection, ignoring case.
                    connection = sessionReference.SessionLocation.Substring(0, sessionReference.SessionLocation.IndexOf("#", StringComparison.InvariantCultureIgnoreCase));
                    database = sessionReference.SessionLocation.Substring(sessionReference.SessionLocation.IndexOf("#", StringComparison.InvariantCultureIgnoreCase) + 1);

                    databaseConnection = this.dataConnectionController.DataConnections
                        .FirstOrDefault(c => c.Connection.ServerName.Equals(connection, StringComparison.InvariantCultureIgnoreCase) &&
                                             c.Connection.DatabaseName.Equals(database, StringComparison.InvariantCultureIgnoreCase));
                }
                else
                {
                    // Without a '#', only the server name is compared. If one server hosts two
                    // listed databases, the first connection in the list wins.
                    databaseConnection = this.dataConnectionController.DataConnections
                        .FirstOrDefault(c => c.Connection.ServerName.Equals(sessionReference.SessionLocation, StringComparison.InvariantCultureIgnoreCase));
                }

                if (databaseConnection == null)
                {
                    this.signalBus.SendErrorMessage(Resources.SessionReferenceLoadMissingDataSource);
                    return;
                }

                string fullConnection = databaseConnection.GetConnectionString();
                // The session key is built from the reference's key and looked up through the full
                // connection string. A null result means the session was not found there.
                sessionSummary = this.sessionQueryService.LoadSessionSummary(fullConnection, new SessionKey(sessionReference.SessionKey));
                context = new DatabaseSessionLoadRequestContext(fullConnection, null);
            }
            else if (sessionReference.SessionType == SessionType.LiveServer || sessionReference.SessionType == SessionType.OpenSessionFile)
            {
                // Matches by database name only; the server name is not compared.
                IDatabaseDataSource databaseConnection = this.dataConnectionController.DataConnections
                        .FirstOrDefault(c => c.Connection.DatabaseName.Equals(sessionReference.SessionLocation, StringComparison.InvariantCultureIgnoreCase));

                if (databaseConnection == null)
                {
                    this.signalBus.SendErrorMessage(Resources.SessionReferenceLoadMissingDataSource);
                    return;
                }

                string fullConnection = databaseConnection.GetConnectionString();
                sessionSummary = this.sessionQueryService.LoadSessionSummary(fullConnection, new SessionKey(sessionReference.SessionKey));
                context = new DatabaseSessionLoadRequestContext(fullConnection, null);
            }
            else
            {
                // Reached for any SessionType not listed above. It throws before anything is
                // queued or any message is sent.
                throw new InvalidOperationException("Unhandled SessionType " + sessionReference.SessionType);
            }

            if (sessionSummary == null)
            {
                this.logger.Error("Session Reference Load: Unable to find a session with the specified reference");
                this.signalBus.SendStatusMessage("Unable to find a session with the specified reference", StatusMessageState.Attention);
                return;
            }

            // The request names no composite, only the container, and uses the SessionReference
            // strategy. The reference is attached so the load path can carry it.
            request = this.sessionLoadRequestFactory.Create(compositeSessionContainerControllerIdentifier, CompositeSessionIdentifier.Empty, sessionSummary, context, SessionLoadStrategy.SessionReference);
            request.SessionReference = sessionReference;
            // The wrapped callback moves the primary composite to the reference point and timebase
            // on success, then runs the normal completion so the queue still advances. An empty
            // parameter list is passed. A false return means the container limit was reached or
            // the queue could not be fetched. A container identifier that fails validation throws
            // instead of returning false.
            if (!this.QueueSessionLoadRequest(request, new List<string>(), (ex, taskId) => this.SessionReferenceLoadCompleted(ex, taskId, sessionReference)))
            {
                this.logger.Error("Session Reference Load: Unable to queue session load request");
                this.signalBus.SendErrorMessage(Resources.SessionReferenceLoadFailed);
            }
        }

        public void SetAllLoadedSessionsIsOnTimeLine()
        {
            this.AllCompositeSessionContainersSetToVisibleOnTimeline?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Validation throws LoadSessionException for any nonempty identifier the manager does not
        /// know, so the manager is never called with one. The Empty identifier passes through
        /// unchanged. The primary-session and compare-mode setters below check the container the
        /// same way.
        /// </summary>
        public void SetCompositeSessionVisibility(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible)
        {
            this.ValidateReferencedSessionObjects(compositeSessionContainerInstanceIdentifier);
            this.sessionManager.SetCompositeSessionVisibility(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, isVisible);
        }

        /// <summary>
        /// The container is found by the composite's key. If no container holds that key, the event
        /// arguments carry a null container.
        /// </summary>
        public void SetLoadedSessionCompositeSessionColor(ICompositeSessionController compositeSessionController)
        {
            CompositeSessionControllerEventArgs args = new CompositeSessionControllerEventArgs(compositeSessionController, this.GetCompositeSessionContainerController(compositeSessionController.Key));
            this.CompositeSessionColorChanged?.Invoke(this, args);
        }

        public void SetLoadedSessionIsOnTimeLine(ICompositeSessionContainerController compositeSessionContainerController)
        {
            CompositeSessionContainerControllerEventArgs args = new CompositeSessionContainerControllerEventArgs(compositeSessionContainerController);
            this.CompositeSessionContainerIsOnTimelineChanged?.Invoke(this, args);
        }

        public void SetPrimaryCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            this.ValidateReferencedSessionObjects(compositeSessionContainerInstanceIdentifier);
            this.sessionManager.SetPrimaryCompositeSession(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier);
        }

        /// <summary>
        /// Only the container identifier is validated. The session key and compareLapId go to the
        /// manager as given.
        /// </summary>
        public void SetSessionCompareMode(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int compareLapId)
        {
            this.ValidateReferencedSessionObjects(compositeSessionContainerInstanceIdentifier);
            this.sessionManager.SetSessionCompareMode(compositeSessionContainerInstanceIdentifier, compositeSessionInstanceIdentifier, sessionCompareMode, sessionKey, compareLapId);
        }

        /// <summary>
        /// Containers are matched by set number, not by identifier. A new container gets the
        /// model's color if the provider can take it, or the next free color otherwise, and that
        /// color is written into the model before the manager creates the container. An existing
        /// container switches to the model's color only when the color differs and can be taken. If
        /// the take fails, the current color stays and nothing is reported.
        /// </summary>
        public ICompositeSessionContainerController TryAddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel = null)
        {
            CompositeSessionContainerModel model = compositeSessionContainerModel ?? new CompositeSessionContainerModel();

            ICompositeSessionContainerController controller = this.CompositeSessionContainerControllers.FirstOrDefault(c => c.SetNumber.Equals(model.SetNumber));

            if (controller == null)
            {
                if (!string.IsNullOrEmpty(model.SetColor))
                {
                    Api.Core.AtlasColor setColor = new Api.Core.AtlasColor(model.SetColor);

                    // When the take fails, the provider's next color replaces the one stored in
                    // the model.
                    if (!this.colorProvider.TryTakeColor(setColor))
                    {
                        model.SetColor = this.colorProvider.TakeNextColor().Value;
                    }
                }
                else
                {
                    model.SetColor = this.colorProvider.TakeNextColor().Value;
                }

                // The manager builds the controller from the model, which now carries its final
                // color.
                controller = this.sessionManager.AddCompositeSessionContainer(model);
            }
            else if (!string.IsNullOrEmpty(model.SetColor))
            {
                Api.Core.AtlasColor newColor = new Api.Core.AtlasColor(model.SetColor);

                if (controller.SetColor != newColor &&
                    this.colorProvider.TryTakeColor(newColor))
                {
                    // The old color is released only after the new one was taken. A failed switch
                    // therefore leaves the old color claimed.
                    this.colorProvider.ReleaseColor(controller.SetColor);
                    controller.SetColor = newColor;
                }
            }

            return controller;
        }

        /// <summary>
        /// After the unload, the next blocking full garbage collection also compacts the large
        /// object heap, once, and the runtime then sets the mode back to its default. No collection
        /// is started here.
        /// </summary>
        public void UnloadAllSessions()
        {
            this.sessionManager.UnloadAllSessions();
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
        }

        /// <summary>
        /// Adds a binding for a new scope, or swaps the controller of a bound one, and raises
        /// DisplayCompositeSessionContainerChanged in either case. TryUpdate succeeds only if the
        /// stored value is still the one just read. A concurrent change between the two calls, like
        /// a concurrent add that wins TryAdd, ends in the error log and false.
        /// </summary>
        public bool UpdateCompositeSessionContainerControllerForDisplay(IScopeIdentity scopeIdentity, ICompositeSessionContainerController controller)
        {
            if (this.displayContainerControllers.TryGetValue(scopeIdentity.Identity, out ICompositeSessionContainerController existing))
            {
                if (this.displayContainerControllers.TryUpdate(scopeIdentity.Identity, controller, existing))
                {
                    this.logger.Trace(
                        "Updated composite session container controller {0} for display: {1}",
                        controller?.InstanceIdentifier ?? CompositeSessionContainerIdentifier.Empty,
                        scopeIdentity.Identity);
                    this.DisplayCompositeSessionContainerChanged?.Invoke(
                        this,
                        new DisplayCompositeSessionContainerChangedEventArgs(existing, controller, scopeIdentity));
                    return true;
                }
            }
            else if (this.displayContainerControllers.TryAdd(scopeIdentity.Identity, controller))
            {
                this.logger.Trace(
                    "Added composite session container controller {0} to display: {1}",
                    controller?.InstanceIdentifier ?? CompositeSessionContainerIdentifier.Empty,
                    scopeIdentity.Identity);
                this.DisplayCompositeSessionContainerChanged?.Invoke(
                    this,
                    new DisplayCompositeSessionContainerChangedEventArgs(null, controller, scopeIdentity));
                return true;
            }

            this.logger.Error(
                "Failed to add composite session container controller {0} to display: {1}",
                controller?.InstanceIdentifier ?? CompositeSessionContainerIdentifier.Empty,
                scopeIdentity.Identity);
            return false;
        }

        /// <summary>
        /// The cap counts all containers. For example, with 21 containers the check passes and one
        /// more may be added; with 22 it fails and the compare-set limit status message is shown.
        /// Loads into an existing container skip this check through the private overload.
        /// </summary>
        public bool ValidateCompositeSessionContainerControllerLimit()
        {
            bool result = this.CompositeSessionContainerControllers.Count < 22;

            if (!result)
            {
                this.signalBus.SendStatusMessage(PlatformResources.StatusMessageMaximumCompareSetLimit, StatusMessageState.Complete);
            }

            return result;
        }

        /// <summary>
        /// Gets a session summary if an active session is owned by an active session controller in any session container
        /// </summary>
        /// <param name="sessionKey">the session key</param>
        /// <returns>returns a session summary or null if it does not exist in the session manager</returns>
        public ISessionSummary GetSessionSummary(SessionKey sessionKey)
        {
            // Searches only data sources that are both checked and enabled: databases first, then
            // services, then folders. It returns the first summary found.
            return GetSessionSummary(GetDataSourceAggregate(), sessionKey);
        }

        /// <summary>
        /// Sets up a load request to be queued with the session service
        /// </summary>
        /// <param name="sessionLoadRequest">The session load request</param>
        /// <param name="parameterIdentifiersToLoad">a list of identifiers for parameters to load</param>
        /// <param name="onComplete">an on completed action callback</param>
        /// <returns>True if the load request was queued</returns>
        private bool QueueSessionLoadRequest(ISessionLoadRequest sessionLoadRequest, IList<string> parameterIdentifiersToLoad, Action<Exception, object> onComplete)
        {
            // A load into a container that already exists never fails this check. Only a load that
            // would need a new container is held to the limit.
            if (!this.ValidateCompositeSessionContainerControllerLimit(sessionLoadRequest.CompositeSessionContainerInstanceIdentifier))
            {
                return false;
            }

            // When no container is named, the load action strategy processes the request first.
            // The identifier is read again on the lines that follow, so the task identifier, the
            // validation and the queue all use whatever value the request holds after the strategy
            // ran.
            if (sessionLoadRequest.CompositeSessionContainerInstanceIdentifier == CompositeSessionContainerIdentifier.Empty)
            {
                this.sessionLoadActionStrategy.ProcessSessionLoadAction(sessionLoadRequest);
            }

            IAsyncSessionLoadRequest asyncSessionLoadRequest = new AsyncSessionLoadRequest(sessionLoadRequest, onComplete, new CompositeSessionContainerTaskIdentifier(sessionLoadRequest.CompositeSessionContainerInstanceIdentifier, Guid.NewGuid()));

            // Throws LoadSessionException for an unknown nonempty container. This happens after
            // the limit check but before anything is queued.
            this.ValidateReferencedSessionObjects(sessionLoadRequest.CompositeSessionContainerInstanceIdentifier);

            // The parameter list is stored on the request itself and replaces whatever list it
            // carried.
            sessionLoadRequest.ParametersToLoad = parameterIdentifiersToLoad;
            ContainerQueues sessionActionQueue = this.GetOrCreateSessionActionQueue(sessionLoadRequest.CompositeSessionContainerInstanceIdentifier);
            if (sessionActionQueue == null)
            {
                return false;
            }

            sessionActionQueue.Queue.Enqueue(new ContainerQueues.SessionTask(ContainerQueues.TaskType.Loading, asyncSessionLoadRequest));
            this.ProcessRequestQueue(sessionActionQueue);
            return true;
        }

        /// <summary>
        /// Uses TryAdd and then a second TryGetValue. If another thread adds the entry between the
        /// calls, TryAdd returns false and the second lookup still returns that thread's queue, so
        /// both callers share one queue. Null is returned, after logging, only if the second lookup
        /// finds nothing.
        /// </summary>
        private ContainerQueues GetOrCreateSessionActionQueue(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            if (!this.requestQueueByCompositeSessionContainerIdentifier.TryGetValue(compositeSessionContainerIdentifier, out ContainerQueues sessionActionQueue))
            {
                this.requestQueueByCompositeSessionContainerIdentifier.TryAdd(compositeSessionContainerIdentifier, new ContainerQueues());
            }

            if (!this.requestQueueByCompositeSessionContainerIdentifier.TryGetValue(compositeSessionContainerIdentifier, out sessionActionQueue))
            {
                this.logger.Error($"Failed to get session request queue for the second time for composite session container {compositeSessionContainerIdentifier}");
                return null;
            }

            return sessionActionQueue;
        }

        /// <summary>
        /// Runs inside Lazy.Value. The first creation subscribes to both the faulted and the
        /// cancelled signals, and creations after a rebuild reuse those subscriptions.
        /// </summary>
        private ILongRunningWorkflow<IAsyncSessionLoadRequest> CreateSessionLoadWorkflow()
        {
            ILongRunningWorkflow<IAsyncSessionLoadRequest> workflow = this.sessionWorkflowFactory.CreateSessionLoadWorkflow();
            if (!this.subscribedToLoadFaultedSignal)
            {
                this.signalBus.Subscribe<SessionLoadWorkflowFaulted>(this.HandleSessionLoadWorkflowFaulted);
                this.signalBus.Subscribe<SessionLoadCancelled>(this.HandleSessionLoadCancelled);
                this.subscribedToLoadFaultedSignal = true;
            }

            return workflow;
        }

        /// <summary>
        /// Replacing the Lazy discards the cached workflow. In the default Lazy mode only one
        /// thread runs the factory, so concurrent first dispatches share one workflow.
        /// </summary>
        private void CreateSessionLoadWorkflowSingleton()
        {
            this.sessionLoadWorkflow = new Lazy<ILongRunningWorkflow<IAsyncSessionLoadRequest>>(this.CreateSessionLoadWorkflow);
        }

        /// <summary>
        /// The unload counterpart subscribes once to the unload faulted signal. Unlike loads, no
        /// cancel signal rebuilds it.
        /// </summary>
        private ILongRunningWorkflow<IAsyncSessionUnloadRequest> CreateSessionUnloadWorkflow()
        {
            ILongRunningWorkflow<IAsyncSessionUnloadRequest> workflow = this.sessionWorkflowFactory.CreateSessionUnloadWorkflow();
            if (!this.subscribedToUnloadFaultedSignal)
            {
                this.signalBus.Subscribe<SessionUnloadWorkflowFaulted>(this.HandleSessionUnloadWorkflowFaulted);
                this.subscribedToUnloadFaultedSignal = true;
            }

            return workflow;
        }

        private void CreateSessionUnloadWorkflowSingleton()
        {
            this.sessionUnloadWorkflow = new Lazy<ILongRunningWorkflow<IAsyncSessionUnloadRequest>>(this.CreateSessionUnloadWorkflow);
        }

        /// <summary>
        /// Matches by the model's set number, so a model whose container was never added yields
        /// null.
        /// </summary>
        private ICompositeSessionContainerController GetCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel)
        {
            return this.sessionManager.CompositeSessionContainerControllers
                                      .FirstOrDefault(c => c.CompositeSessionContainerModel.SetNumber == compositeSessionContainerModel.SetNumber);
        }

        /// <summary>
        /// With showOnlyActive, which is the default, a source counts only when it is both checked
        /// and enabled; false returns every source. The order is databases, then services, then
        /// folders. The sequence is lazy, so the filters run when it is enumerated.
        /// </summary>
        private IEnumerable<IDataSource> GetDataSourceAggregate(bool showOnlyActive = true)
        {
            IEnumerable<IDatabaseDataSource> databaseSources = this.dataConnectionController.DataConnections
                .Where(a => !showOnlyActive || (a.IsChecked && a.IsEnabled));
            IEnumerable<IServiceDataSource> serviceSources = this.serviceConnectionController.ServiceConnections
                .Where(a => !showOnlyActive || (a.IsChecked && a.IsEnabled));
            IEnumerable<IFolderDataSource> fileSources = this.fileSessionWatcherService.FolderConnections
                .Where(a => !showOnlyActive || (a.IsChecked && a.IsEnabled));

            return databaseSources.Concat<IDataSource>(serviceSources).Concat(fileSources);
        }

        /// <summary>
        /// Collects recorder ids from the application's multi-instance recorder settings, reading
        /// one settings list per registered recorder type.
        /// </summary>
        private IEnumerable<Guid> GetRecorderIdsFromConfiguration()
        {
            List<Guid> result = new List<Guid>();
            foreach (IRecorderRegistration registration in this.recordersService.GetRegistrations())
            {
                result.AddRange(this.GetRecorderIdsFromRecorderyTypeId(registration.Id));
            }
            return result;
        }

        /// <summary>
        /// Settings are looked up by the type id's default Guid text. Entries that do not parse as
        /// a Guid are skipped, and a missing setting gives an empty list.
        /// </summary>
        private IEnumerable<Guid> GetRecorderIdsFromRecorderyTypeId(Guid recorderTypeId)
        {
            List<Guid> result = new List<Guid>();
            if (this.configurationService.TryGetMultiInstanceSettings(PlatformResources.SettingsCategoryApplication, Resources.SettingsSubCategoryRecorders, recorderTypeId.ToString(), out IList<string> recorderConfigurations))
            {
                foreach (string recorderConfiguration in recorderConfigurations)
                {
                    if (Guid.TryParse(recorderConfiguration, out Guid id))
                    {
                        result.Add(id);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Asks each source in turn and stops at the first non-null summary, so an earlier source
        /// wins when two hold the same key. If no source has it, the result is null.
        /// </summary>
        private static ISessionSummary GetSessionSummary(IEnumerable<IDataSource> dataSources, SessionKey sessionKey)
        {
            foreach (IDataSource source in dataSources)
            {
                ISessionSummary summary = source.GetSessionSummary(sessionKey);
                if (summary != null)
                {
                    return summary;
                }
            }
            return null;
        }

        /// <summary>
        /// Each setting Id in the Recorders section becomes a Guid. new Guid throws FormatException
        /// on text that is not a Guid, whereas the configuration path uses TryParse and skips such
        /// text. A workbook with no sections, or no Recorders section, gives an empty list.
        /// </summary>
        private IList<Guid> GetWorkbookRecorderIds(Workbook workbook)
        {
            IList<Guid> recorderIds = new List<Guid>();
            if (workbook.Sections != null && workbook.Sections.TryGetValue("Recorders", out WorkbookSection section))
            {
                foreach (WorkbookSettings recorderSetting in section.Settings)
                {
                    recorderIds.Add(new Guid(recorderSetting.Id));
                }
            }

            return recorderIds;
        }

        /// <summary>
        /// A cancelled load rebuilds the load workflow, the same as a fault does.
        /// </summary>
        private void HandleSessionLoadCancelled(SessionLoadCancelled sessionLoadCancelled)
        {
            this.CreateSessionLoadWorkflowSingleton();
        }

        private void HandleSessionLoadWorkflowFaulted(SessionLoadWorkflowFaulted sessionLoadWorkflowFaulted)
        {
            this.CreateSessionLoadWorkflowSingleton();
        }

        private void HandleSessionUnloadWorkflowFaulted(SessionUnloadWorkflowFaulted sessionUnloadWorkflowFaulted)
        {
            this.CreateSessionUnloadWorkflowSingleton();
        }

        /// <summary>
        /// Undoes the color claims and recorder mappings made by workbook processing. Containers,
        /// queues and display bindings are not touched here.
        /// </summary>
        private void HandleWorkbookClosed(WorkbookClosed obj)
        {
            this.colorProvider.Reset();
            this.recordersMappingManager.DeleteMappings();
        }

        /// <summary>
        /// Starts at most one task per container. It returns if an unload or load is still active,
        /// or if the queue is empty. Otherwise it dequeues the head, records it as active under its
        /// task Guid and hands it to the matching workflow, all under the shared lock. The
        /// completion callback removes the active entry and calls back into this method, and that
        /// call is what starts any later task in the queue.
        /// </summary>
        private void ProcessRequestQueue(ContainerQueues containerQueues)
        {
            lock (this.processRequestQueueLock)
            {
                if (containerQueues.ActiveTaskType != ContainerQueues.TaskType.None)
                {
                    return;
                }

                if (!containerQueues.Queue.TryDequeue(out ContainerQueues.SessionTask task))
                {
                    return;
                }

                switch (task.Type)
                {
                    case ContainerQueues.TaskType.Loading:
                        IAsyncSessionLoadRequest loadRequest = (IAsyncSessionLoadRequest)task.Request;
                        // The task is recorded as active before dispatch. The lock is reentrant,
                        // so a workflow that completes on this thread can call back into this
                        // method and find the entry it must remove.
                        containerQueues.ActiveLoadTasks.TryAdd(loadRequest.ContainerTaskIdentifier.TaskIdentifier, loadRequest);
                        this.ProcessSessionLoadWorkflowRequest(loadRequest);
                        return;
                    case ContainerQueues.TaskType.Unloading:
                        IAsyncSessionUnloadRequest unloadRequest = (IAsyncSessionUnloadRequest)task.Request;
                        containerQueues.ActiveUnloadTasks.TryAdd(unloadRequest.ContainerTaskIdentifier.TaskIdentifier, unloadRequest);
                        this.sessionUnloadWorkflow.Value.ProcessRequest(unloadRequest);
                        return;
                    default:
                        // Reached only for TaskType.None, which no caller in this class enqueues.
                        throw new NotImplementedException($"Unhandled {nameof(ContainerQueues.TaskType)} {task.Type}");
                }
            }
        }

        /// <summary>
        /// Append batches are resolved here, at dispatch, after earlier tasks for the container
        /// have finished. The branch applies to an append request with a batch id and no composite
        /// named; it searches the set for a composite with the same batch id. If one is found, the
        /// request targets that composite. If none is found, AppendTargetSessionProcessed fires and
        /// the Append flag is cleared. A missing set is logged and the request is not passed to the
        /// workflow.
        /// </summary>
        private void ProcessSessionLoadWorkflowRequest(IAsyncSessionLoadRequest request)
        {
            var workflowRequest = request.Request;
            if (workflowRequest.LoadStrategy.HasFlag(SessionLoadStrategy.Append) && workflowRequest.AppendBatchIdentifier != Guid.Empty
                && workflowRequest.CompositeSessionInstanceIdentifier == CompositeSessionIdentifier.Empty)
            {
                var currentSetIdentifier = workflowRequest.CompositeSessionContainerInstanceIdentifier;
                var currentSetController = this.CompositeSessionContainerControllers.FirstOrDefault(s => s.InstanceIdentifier == currentSetIdentifier);
                if (currentSetController == null)
                {
                    this.logger.Error("Attempt to Process SessionLoadWorkflow Request to a Set that does not exist " + currentSetIdentifier);
                    return;
                }
                var appendTargetSessionInSet = currentSetController.CompositeSessions.OfType<IAppendLoadTarget>()
                                                                          .FirstOrDefault(s => s.AppendBatchIdentifier == workflowRequest.AppendBatchIdentifier);

                if (appendTargetSessionInSet == null)
                {
                    this.AppendTargetSessionProcessed?.Invoke(this, new LoadSessionSummaryEventArgs(workflowRequest.SessionSummary, currentSetController.SetNumber));
                    // Clears only the Append bit, so the other strategy flags stay. For example, a
                    // request that had Append and Background set keeps Background.
                    workflowRequest.LoadStrategy &= ~SessionLoadStrategy.Append;
                }
                else
                {
                    workflowRequest.CompositeSessionInstanceIdentifier = ((ICompositeSessionController)appendTargetSessionInSet).InstanceIdentifier;
                }
            }

            // Every request that reaches this point, whether it was retargeted or lost its Append
            // flag, goes to the current load workflow. The workflow is created here on first use.
            this.sessionLoadWorkflow.Value.ProcessRequest(request);
        }

        /// <summary>
        /// Adds the containers in ascending set number. Each color is settled first, so the manager
        /// receives the model with its final color.
        /// </summary>
        private void ProcessWorkbookCompositeSessionContainers(Workbook workbook)
        {
            foreach(CompositeSessionContainerModel container in workbook.CompositeSessionContainerModels.OrderBy(s => s.SetNumber))
            {
                this.SetWorkbookSessionSetColor(container);
                this.sessionManager.AddCompositeSessionContainer(container);
            }
        }

        /// <summary>
        /// Merges the recorder ids known to the application configuration with those listed in the
        /// workbook. Mappings that point at any other recorder are logged and removed from the
        /// workbook model itself, and the rest are registered under the container's Guid. Example:
        /// configuration lists A, the workbook lists B, and a container maps A and C. C is removed,
        /// A is added, and one error message is sent after all containers are done.
        /// </summary>
        private void ProcessWorkbookRecorderMappings(Workbook workbook)
        {
            bool atLeastOneRecorderFailedToLoad = false;
            var globalEnabledRecorderIds = this.GetRecorderIdsFromConfiguration().ToList();
            var workbookRecorderIds = this.GetWorkbookRecorderIds(workbook).ToList();
            var recorderIds = globalEnabledRecorderIds.Union(workbookRecorderIds);

            foreach (CompositeSessionContainerModel compositeSessionContainer in workbook.CompositeSessionContainerModels)
            {
                // Copied to a list so that the removals below do not change the sequence being
                // iterated.
                List<RecorderMappingModel> recordersWithMissingRecorderType = compositeSessionContainer.RecorderMappings.Where(m => recorderIds.All(id => id != m.RecorderId)).ToList();
                atLeastOneRecorderFailedToLoad = atLeastOneRecorderFailedToLoad || recordersWithMissingRecorderType.Any();
                foreach (RecorderMappingModel recorderWithMissingRecorderType in recordersWithMissingRecorderType)
                {
                    this.logger.Error(string.Format(PlatformResources.RecorderIsNotFoundForSessionLogErrorMessage, recorderWithMissingRecorderType.RecorderId, compositeSessionContainer.Alias));
                    compositeSessionContainer.RecorderMappings.Remove(recorderWithMissingRecorderType);
                }

                CompositeSessionContainerIdentifier containerId = new CompositeSessionContainerIdentifier(compositeSessionContainer.Guid);

                foreach (RecorderMappingModel mapping in compositeSessionContainer.RecorderMappings)
                {
                    this.recordersMappingManager.AddMapping(containerId, mapping);
                }
            }

            if (atLeastOneRecorderFailedToLoad)
            {
                this.signalBus.SendErrorMessage(PlatformResources.UnableToLoadRecorderErrorMessage);
            }
        }

        /// <summary>
        /// Only containers with no recorder mapping get sessions queued. A container is also
        /// skipped when the load-sessions setting is off or missing, when its model has no
        /// sessions, or when one of its composites is already loading. Sessions are queued by
        /// composite index and then by session index. An error on one session or container is
        /// logged and the rest go on. The finally block always clears IsLoading and sends the ready
        /// status and both workbook signals.
        /// </summary>
        private void ProcessWorkbookSessions(Workbook workbook, IList<string> parameterIdentifiersToLoad)
        {
            //Save Session guids to send an outbound Broker Signal for toast notification
            var loadingSessions = new List<Guid>();

            try
            {
                // A missing value leaves loadSessions false, so no session is queued; only an
                // information line is logged.
                if (!this.configurationService.TryGetBooleanValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryWorkbook, PlatformResources.ConfigurationLoadSessionsWithWorkbooksEnabled, out bool loadSessions))
                {
                    this.logger.Information("Load Sessions Value not found in configuration file.");
                }

                // if there are no sessions, just get outta here.
                if (!workbook.CompositeSessionContainerModels.Any())
                {
                    // The finally block still runs, so the ready status and both workbook signals
                    // are sent even for a workbook with no containers.
                    return;
                }

                workbook.State |= WorkbookState.IsLoading;
                // Iterate through the container models in ascending order
                foreach (CompositeSessionContainerModel compositeSessionContainerModel in workbook.CompositeSessionContainerModels.OrderBy(a => a.SetNumber))
                {
                    this.logger.Information("Processing workbook container: Alias='{0}' SetNumber={1}", compositeSessionContainerModel.Alias, compositeSessionContainerModel.SetNumber);
                    // hasSessions comes from the workbook model, not from the manager's container.
                    bool hasSessions = compositeSessionContainerModel.CompositeSessions.Any();
                    try
                    {
                        if (compositeSessionContainerModel.RecorderMappings.Count == 0)
                        {
                            ICompositeSessionContainerController sessionContainerController = this.GetCompositeSessionContainer(compositeSessionContainerModel);

                            // When loading is on and the model has sessions, a container missing
                            // from the manager makes this line throw. The catch below logs that as
                            // a container error and moves on to the next container.
                            if (!loadSessions || !hasSessions || sessionContainerController.CompositeSessions.Any(x => x.State == SessionState.Loading))
                            {
                                continue;
                            }

                            //all snapshot sessions processed
                            foreach (var compositeSessionModel in compositeSessionContainerModel.CompositeSessions.OrderBy(a => a.Index))
                            {
                                this.logger.Information("Processing workbook composite session: Identify='{0}' Index={1}", compositeSessionModel.Identity, compositeSessionModel.Index);
                                foreach (SessionModel sessionModel in compositeSessionModel.Sessions.OrderBy(a => a.Index))
                                {
                                    try
                                    {
                                        this.logger.Information("Processing workbook session: Key='{0}' Index={1} ConnectionString={2}", sessionModel.Key, sessionModel.Index, sessionModel.ConnectionString);

                                        // The summary is fetched through the connection string
                                        // saved in the workbook. A null result skips just this
                                        // session, with an attention message.
                                        ISessionSummary sessionSummary = this.sessionQueryService.LoadSessionSummary(sessionModel.ConnectionString, new SessionKey(sessionModel.Key));
                                        if (sessionSummary == null)
                                        {
                                            this.logger.Error("Failed to load session summary");
                                            this.signalBus.SendStatusMessage("Session " + sessionModel.Name + " could not be loaded with the workbook.", StatusMessageState.Attention);
                                            continue;
                                        }
                                        this.signalBus.SendStatusMessage(string.Format(PlatformResources.LoadingWorkbookSessionMessage, sessionSummary.Identifier), StatusMessageState.Loading);

                                        ISessionLoadRequestContext sessionLoadRequestContext;
                                        // A summary with a non-null FileSessionPath entry is
                                        // reloaded from that file. Otherwise it is reloaded
                                        // through the saved connection string.
                                        if (sessionSummary.TryGetValue("FileSessionPath", out object filePath) && filePath != null)
                                        {
                                            sessionLoadRequestContext = new FileSessionLoadRequestContext(filePath.ToString());
                                        }
                                        else
                                        {
                                            sessionLoadRequestContext = new DatabaseSessionLoadRequestContext(sessionModel.ConnectionString);
                                        }

                                        // The index decides the strategy. The session at index 0
                                        // starts the composite as a Background load, and each
                                        // later one, such as index 1 or 2, is marked Append. All
                                        // of them carry the composite identifier taken from the
                                        // model's Guid.
                                        ISessionLoadRequest sessionLoadRequest = this.sessionLoadRequestFactory.Create(
                                            sessionContainerController.InstanceIdentifier,
                                            (CompositeSessionIdentifier)compositeSessionModel.Guid,
                                            sessionSummary,
                                            sessionLoadRequestContext,
                                            sessionModel.Index > 0 ? SessionLoadStrategy.Append : SessionLoadStrategy.Background);

                                        sessionLoadRequest.CompositeSessionContainerModel = compositeSessionContainerModel;
                                        sessionLoadRequest.CompositeSessionModel = compositeSessionModel;
                                        sessionLoadRequest.SessionModel = sessionModel;

                                        this.logger.Information("Loading workbook session: Key:{0} Name{1}", sessionModel.Key, sessionModel.Name);
                                        this.QueueSessionLoadRequest(sessionLoadRequest, parameterIdentifiersToLoad);
                                        loadingSessions.Add(sessionLoadRequest.SessionModel.InstanceIdentifier);

                                        // Logged once the request is queued. The load itself runs
                                        // later, through the container's queue and the load
                                        // workflow.
                                        this.logger.Information("Loaded workbook session: Key='{0}'", sessionModel.Key);
                                    }
                                    catch (Exception exception)
                                    {
                                        this.logger.Error("ProcessWorkbookSessions error loading session:{0}", exception);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        this.logger.Error("ProcessWorkbookSessions error creating container:{0}", exception);
                    }
                }
            }
            finally
            {
                // Also runs on the early return, where the flag was never set; clearing a bit that
                // is not set changes nothing.
                workbook.State &= ~WorkbookState.IsLoading;

                this.signalBus.SendStatusMessageReady();
                this.signalBus.Send(new WorkbookSessionsLoaded());
                this.signalBus.Send(new WorkbookSessionsQueuedForLoading(loadingSessions));
            }
        }

        /// <summary>
        /// Both overloads write their default under the General category and the Workbook
        /// subcategory.
        /// </summary>
        private void RegisterDefaultSetting(string setting, bool value)
        {
            this.configurationService.RegisterDefaultValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryWorkbook,
                setting,
                value);
        }

        private void RegisterDefaultSetting(string setting, int value)
        {
            this.configurationService.RegisterDefaultValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryWorkbook,
                setting,
                value);
        }

        /// <summary>
        /// Registers the workbook defaults: sessions are not loaded with workbooks unless
        /// configured, lap auto-fit is on, and the auto-fit limit is 5.
        /// </summary>
        private void RegisterDefaultSettings()
        {
            this.RegisterDefaultSetting(PlatformResources.ConfigurationLoadSessionsWithWorkbooksEnabled, false);
            this.RegisterDefaultSetting(PlatformResources.ConfigurationAutoFitLaps, true);
            this.RegisterDefaultSetting(PlatformResources.ConfigurationAutoFitLimit, 5);
        }

        /// <summary>
        /// Runs when a reference load finishes. On success, and with the container still present,
        /// the primary composite is moved to the reference point and to the reference timebase
        /// start and end. In every case the normal completion then runs, so the queue advances.
        /// </summary>
        private void SessionReferenceLoadCompleted(Exception ex, object taskIdentifier, SessionReference reference)
        {
            CompositeSessionContainerTaskIdentifier identifier = (CompositeSessionContainerTaskIdentifier)taskIdentifier;
            ICompositeSessionContainerController controller = this.CompositeSessionContainerControllers.FirstOrDefault(s => s.InstanceIdentifier == identifier.CompositeSessionContainerIdentifier);
            if (controller != null && reference != null && ex == null)
            {
                ICompositeSessionController compositeController = controller.PrimaryCompositeSession;
                compositeController.SetPoint(reference.ReferencePoint, false);
                compositeController.SetTimebase(reference.ReferenceTimeBaseStart, reference.ReferenceTimeBaseEnd, true);
            }
            this.SessionLoadOrUnloadRequestCompleted(ex, taskIdentifier);
        }

        /// <summary>
        /// Shared completion for loads and unloads. An exception is only logged, and the task is
        /// retired anyway. Every dispatched request must end with this call, because the call to
        /// ProcessRequestQueue at the end is what starts the next task for that container.
        /// </summary>
        private void SessionLoadOrUnloadRequestCompleted(Exception ex, object taskIdentifier)
        {
            if (ex != null)
            {
                this.logger.Error("Error occurred processing session load or unload request.", ex);
            }

            // The cast holds because every request built in this class carries a
            // CompositeSessionContainerTaskIdentifier. If the container has no queue entry, the
            // call ends here.
            CompositeSessionContainerTaskIdentifier identifier = (CompositeSessionContainerTaskIdentifier)taskIdentifier;
            if (!this.requestQueueByCompositeSessionContainerIdentifier.TryGetValue(identifier.CompositeSessionContainerIdentifier, out ContainerQueues containerQueues))
            {
                return;
            }

            if (containerQueues.ActiveUnloadTasks.TryRemove(identifier.TaskIdentifier, out IAsyncSessionUnloadRequest asyncSessionUnloadRequest))
            {
                this.SessionRemoved?.Invoke(this, new IdentifierEventArgs<ISessionUnloadRequest>(asyncSessionUnloadRequest.Request));
            }
            else
            {
                // A task id found in neither set is ignored, and the queue still gets its chance
                // to advance.
                containerQueues.ActiveLoadTasks.TryRemove(identifier.TaskIdentifier, out IAsyncSessionLoadRequest _);
            }

            this.ProcessRequestQueue(containerQueues);
        }

        /// <summary>
        /// Settles the model's color before its container is added. A stored color is claimed only
        /// when no current container has this set number, and it falls back to the next color if
        /// the take fails. When a container with that set number already exists, the stored color
        /// is left unclaimed and unchanged.
        /// </summary>
        private void SetWorkbookSessionSetColor(CompositeSessionContainerModel compositeSessionContainerModel)
        {
            // Return early.
            if (compositeSessionContainerModel == null)
            {
                return;
            }

            Api.Core.AtlasColor setColor;

            // No color stored in the model, so take one.
            if (string.IsNullOrEmpty(compositeSessionContainerModel.SetColor))
            {
                // Get a new color as the default starting model
                setColor = this.colorProvider.TakeNextColor();

                // Store that value in the model then we're done here.
                compositeSessionContainerModel.SetColor = setColor.ToString();
                return;
            }

            // Only claim the stored color when no existing container has this set number.
            if (this.CompositeSessionContainerControllers.All(a => a.SetNumber != compositeSessionContainerModel.SetNumber))
            {
                // Attempt to create one from the provided hex string
                setColor = new Api.Core.AtlasColor(compositeSessionContainerModel.SetColor);

                // If the color is already in use then fetch the next color
                if (!this.colorProvider.TryTakeColor(setColor))
                {
                    setColor = this.colorProvider.TakeNextColor();

                    // And store the new value.
                    compositeSessionContainerModel.SetColor = setColor.ToString();
                }
            }
        }

        private bool ValidateCompositeSessionContainerControllerLimit(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            // if there is an existing controller for the container identifier, don't worry about
            // it because we don't plan on adding an extra one
            if (this.sessionManager.CompositeSessionContainerControllers.Any(x => x.InstanceIdentifier == compositeSessionContainerIdentifier))
            {
                return true;
            }

            // Otherwise make sure we can add another one
            return this.ValidateCompositeSessionContainerControllerLimit();
        }

        /// <summary>
        /// The Empty identifier is always accepted. Any other identifier must be known to the
        /// session manager, or LoadSessionException is thrown with the identifier in its message.
        /// </summary>
        private void ValidateReferencedSessionObjects(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
        {
            if (compositeSessionContainerInstanceIdentifier != CompositeSessionContainerIdentifier.Empty &&
                !this.sessionManager.IsValidCompositeSessionContainer(compositeSessionContainerInstanceIdentifier))
            {
                throw new LoadSessionException(
                    $"{PlatformResources.ExceptionTextCompositeSessionContainerInstanceIdInvalid} {compositeSessionContainerInstanceIdentifier}");
            }
        }

        /// <summary>
        /// Per-container state: pending tasks in arrival order, and the tasks now running, split by
        /// kind and keyed by task Guid.
        /// </summary>
        private sealed class ContainerQueues
        {
            public ConcurrentQueue<SessionTask> Queue { get; } = new ConcurrentQueue<SessionTask>();
            public ConcurrentDictionary<Guid, IAsyncSessionLoadRequest> ActiveLoadTasks { get; } = new ConcurrentDictionary<Guid, IAsyncSessionLoadRequest>();
            public ConcurrentDictionary<Guid, IAsyncSessionUnloadRequest> ActiveUnloadTasks { get; } = new ConcurrentDictionary<Guid, IAsyncSessionUnloadRequest>();

            /// <summary>
            /// Computed from the active sets rather than stored. An active unload wins over an
            /// active load, and two empty sets mean idle. ProcessRequestQueue only checks whether
            /// the value is None.
            /// </summary>
            public TaskType ActiveTaskType
            {
                get
                {
                    if (ActiveUnloadTasks.Any())
                    {
                        return TaskType.Unloading;
                    }
                    else if (ActiveLoadTasks.Any())
                    {
                        return TaskType.Loading;
                    }

                    return TaskType.None;
                }
            }

            public enum TaskType
            {
                None = 0,
                Loading = 1,
                Unloading = 2
            }

            /// <summary>
            /// Pairs a request with its kind. The constructor rejects anything that is neither
            /// request interface, but it does not compare the kind with the request. Callers must
            /// pass the matching kind, because ProcessRequestQueue casts Request according to Type.
            /// </summary>
            public class SessionTask
            {
                public SessionTask(TaskType type, object request)
                {
                    if(!(request is IAsyncSessionLoadRequest) && !(request is IAsyncSessionUnloadRequest))
                    {
                        throw new ArgumentException("Must be an " + nameof(IAsyncSessionLoadRequest) + " or a " + nameof(IAsyncSessionUnloadRequest), nameof(request));
                    }
                    this.Type = type;
                    this.Request = request;
                }

                public TaskType Type { get; }
                public object Request { get; }
            }
        }
    }
}
