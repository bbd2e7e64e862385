/*
 * Owns the live set of composite session container controllers and routes session loading and
 * unloading to them. Containers are built by a factory around adapters from the session manager
 * adapter and given a set number from the provider. They are hooked up so their events are
 * re-raised here, and later torn down by one removal path that releases the number, detaches
 * handlers, deletes recorder mappings and disposes the controller. The container list is never
 * edited in place: adds and removes swap in a new list under a lock, so code enumerating an
 * earlier list keeps a stable snapshot. A WorkbookClosed signal removes every container.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Data.Workflows;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Model;
using RENVINIX.Atlas.Api.Recorders;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Platform.Data.Workflows;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;

#endregion

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal sealed class SessionManager : ISessionManager
    {
        #region Fields

        /// <summary>
        /// Supplies the timer that measures each container load in LoadSession.
        /// </summary>
        private readonly IAtlasMetrics atlasMetrics;
        private readonly ICompositeSessionContainerControllerFactory compositeSessionContainerControllerFactory;
        /// <summary>
        /// Guards the swap of the container list together with taking or releasing its set number,
        /// so two concurrent adds cannot both copy the same old list and lose one container.
        /// </summary>
        private readonly object compositeSessionContainerControllerLock = new object();
        private readonly ILogger logger;
        private readonly ISchedulerProvider schedulerProvider;
        /// <summary>
        /// Backs container creation and removal, the database queries, the live-session events,
        /// primary promotion and compare mode; containers are addressed in it by their Key, not by
        /// instance identifier.
        /// </summary>
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        /// <summary>
        /// Hands out set numbers; each one taken in AddCompositeSessionContainer is released in
        /// RemoveCompositeSessionContainer.
        /// </summary>
        private readonly ISetNumberProvider setNumberProvider;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Consulted before an emptied container is removed in UnloadSession, and told to delete a
        /// container's mappings when the container is removed.
        /// </summary>
        private readonly IRecordersMappingManager recordersMappingManager;
        #endregion

        #region Constructors

        public SessionManager(ILogger logger,
            ICompositeSessionContainerControllerFactory compositeSessionContainerControllerFactory,
            ISessionManagerAdapter sessionManagerAdapter, ISetNumberProvider setNumberProvider,
            IAtlasMetrics atlasMetrics, ISchedulerProvider schedulerProvider, ISignalBus signalBus,
            IRecordersMappingManager recordersMappingManager)
        {
            this.logger = logger;
            this.setNumberProvider = setNumberProvider;
            this.atlasMetrics = atlasMetrics;
            this.schedulerProvider = schedulerProvider;
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.signalBus = signalBus;
            this.recordersMappingManager = recordersMappingManager;

            // Must start as a non-null empty list, since AddCompositeSessionContainer copies the
            // current list and reads its Count for the new Index.
            CompositeSessionContainerControllers = new List<ICompositeSessionContainerController>();
            this.compositeSessionContainerControllerFactory = compositeSessionContainerControllerFactory;

            // Closing a workbook removes every container, through HandleWorkbookClosed.
            signalBus.Subscribe<WorkbookClosed>(HandleWorkbookClosed);
        }

        #endregion

        /// <summary>
        /// Apart from CompositeSessionContainerRemoving and SessionsCleared, the plain events here
        /// are raised only by the private handlers, which re-raise a registered container's event
        /// with this manager as sender.
        /// </summary>
        public event EventHandler<ContainerCompositeSessionCollectionChangedEventArgs>
            CompositeSessionContainerCollectionChanged;

        public event EventHandler<CompositeSessionContainerControllerEventArgs>
            CompositeSessionContainerErrorDefinitionsChanged;

        public event EventHandler<CompositeSessionContainerControllerEventArgs>
            CompositeSessionContainerEventDefinitionsChanged;

        public event EventHandler<CompositeSessionControllerEventArgs>
            CompositeSessionContainerOffsetChanged;

        public event EventHandler<IdentifierEventArgs<CompositeSessionContainerIdentifier>>
            CompositeSessionContainerRemoving;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        public event EventHandler<CompositeSessionNewDataArrivedEventArgs> CompositeSessionNewDataArrived;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionParametersChanged;

        public event EventHandler<SessionStateChangedEventArgs> CompositeSessionStateChanged;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        /// <summary>
        /// Subscribers are attached straight to the adapter's event, so this class never raises it
        /// and the adapter decides sender and timing; the three live-session events below work the
        /// same way.
        /// </summary>
        public event EventHandler<IdentifierEventArgs<SessionKey>> ConfigurationProcessed
        {
            add => sessionManagerAdapter.ConfigurationProcessed += value;
            remove => sessionManagerAdapter.ConfigurationProcessed -= value;
        }

        public event EventHandler<SessionSummaryEventArgs> LiveSessionClosed
        {
            add => sessionManagerAdapter.LiveSessionClosed += value;
            remove => sessionManagerAdapter.LiveSessionClosed -= value;
        }

        public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionCreated
        {
            add => sessionManagerAdapter.LiveSessionCreated += value;
            remove => sessionManagerAdapter.LiveSessionCreated -= value;
        }

        public event EventHandler<LiveSessionSummaryEventArgs> LiveSessionUpdated
        {
            add => sessionManagerAdapter.LiveSessionUpdated += value;
            remove => sessionManagerAdapter.LiveSessionUpdated -= value;
        }

        /// <summary>
        /// Raised once at the end of UnloadAllSessions, after every container has been removed.
        /// </summary>
        public event EventHandler SessionsCleared;

        #region Properties

        /// <summary>
        /// Each add or remove assigns a new list instead of changing the old one, so a caller
        /// holding the previous collection can keep enumerating it while containers change.
        /// </summary>
        public IReadOnlyCollection<ICompositeSessionContainerController> CompositeSessionContainerControllers
        {
            get;
            private set;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null when the set number provider yields a negative number; LoadSession and the
        /// private lookup treat that null as a failed lookup.
        /// </summary>
        public ICompositeSessionContainerController
            AddCompositeSessionContainer(CompositeSessionContainerModel compositeSessionContainerModel)
        {
            ICompositeSessionContainerController compositeSessionContainerController;

            lock (compositeSessionContainerControllerLock)
            {
                var compositeSessionContainerAdapter = sessionManagerAdapter.CreateCompositeSessionContainer();

                // A null model and a model with SetNumber 0 both mean no number was chosen and
                // call TakeNextSetNumber; a model with SetNumber 3 claims 3 through TakeSetNumber
                // and keeps 3 as the container's number.
                int setNumber = compositeSessionContainerModel?.SetNumber ?? 0;

                if (setNumber == 0)
                {
                    setNumber = setNumberProvider.TakeNextSetNumber();
                }
                else
                {
                    setNumberProvider.TakeSetNumber(setNumber);
                }

                // A negative number ends the call with null before any controller is made or
                // listed, and no added signal is sent.
                if (setNumber < 0)
                {
                    return null;
                }

                compositeSessionContainerController
                    = compositeSessionContainerControllerFactory
                        .Create(compositeSessionContainerAdapter, compositeSessionContainerModel);
                compositeSessionContainerController.SetNumber = setNumber;
                // Index is the count before the add, a zero-based position: with two containers
                // already listed the new one gets 2. Nothing in this class changes it afterwards.
                compositeSessionContainerController.CompositeSessionContainerModel.Index = CompositeSessionContainerControllers.Count;

                // Handlers are attached before the container joins the list, so any event it
                // raises once listed is already forwarded.
                RegisterEventHandlersForContainer(compositeSessionContainerController);

                // Copies the old list plus the new controller and swaps the copy in, rather than
                // adding to the existing list.
                CompositeSessionContainerControllers = new List<ICompositeSessionContainerController>(CompositeSessionContainerControllers)
                {
                    compositeSessionContainerController
                };
            }

            // The signal goes out after the lock is released, with the container already in the
            // list, so a subscriber that looks it up by identifier finds it.
            signalBus.Send(new CompositeSessionContainerAdded(
                new CompositeSessionContainerControllerEventArgs(compositeSessionContainerController)));

            return compositeSessionContainerController;
        }

        /// <summary>
        /// These database queries are passed straight to the adapter with the same connection
        /// string.
        /// </summary>
        public bool CanConnectToDatabase(string connectionString)
            => sessionManagerAdapter.CanConnectToDatabase(connectionString);

        public IList<string> GetSessionDataItemNames(string connectionString)
            => sessionManagerAdapter.GetSessionDataItems(connectionString);

        public IReadOnlyDictionary<string, List<string>>
            GetSessionDataItemNamesAndValues(string connectionString)
            => sessionManagerAdapter.GetSessionDataItemNamesAndValues(connectionString);

        /// <summary>
        /// True only when the container is listed and holds a composite session with the given
        /// instance identifier.
        /// </summary>
        public bool IsValidCompositeSession(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            // Checking the container first also keeps the lookup below away from its branch that
            // creates a new container for the Empty identifier, because an Empty identifier fails
            // this check unless a listed container carries it.
            if (!IsValidCompositeSessionContainer(compositeSessionContainerInstanceIdentifier))
            {
                return false;
            }

            var compositeSessionContainerController =
                GetCompositeSessionContainerController(compositeSessionContainerInstanceIdentifier);

            return compositeSessionContainerController.CompositeSessions.Any(a =>
                a.InstanceIdentifier.Equals(compositeSessionInstanceIdentifier));
        }

        /// <summary>
        /// Matches by instance identifier only; set number and alias play no part.
        /// </summary>
        public bool IsValidCompositeSessionContainer(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
            => CompositeSessionContainerControllers.Any(m => m.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));

        /// <summary>
        /// Never throws for a failed load: any exception is caught and returned in a result marked
        /// Failed, together with whatever container had been resolved by then.
        /// </summary>
        public ISessionLoadResult LoadSession(ISessionLoadRequest request)
        {
            ISessionLoadResult session;

            ICompositeSessionContainerController compositeSessionContainerController = null;
            try
            {
                // A model's SetNumber takes priority over the request's container identifier; when
                // a listed container has that number it is reused, and its Alias is overwritten
                // from the model.
                if (request.CompositeSessionContainerModel != null)
                {
                    // find the composite session container from the Container Model first
                    compositeSessionContainerController = CompositeSessionContainerControllers.FirstOrDefault(
                        c => c.SetNumber.Equals(
                            request.CompositeSessionContainerModel.SetNumber));

                    if (compositeSessionContainerController is not null)
                    {
                        compositeSessionContainerController.Alias = request.CompositeSessionContainerModel.Alias;
                    }
                }

                // Falls back to the identifier: an Empty identifier makes a new container from the
                // request's model, and an unknown identifier yields null.
                compositeSessionContainerController = compositeSessionContainerController ??
                    GetCompositeSessionContainerController(request.CompositeSessionContainerInstanceIdentifier,
                        request.CompositeSessionContainerModel);

                // Null means the identifier matched nothing or a new container could not get a set
                // number; the result is Failed with a LoadSessionException and carries no
                // container.
                if (compositeSessionContainerController is null)
                {
                    logger.Error(
                        "Could not find or create composite session container for session load request: CompositeSessionContainerInstanceIdentifier={0}, Alias={1}",
                        request.CompositeSessionContainerInstanceIdentifier, request.CompositeSessionContainerModel == null ? string.Empty : request.CompositeSessionContainerModel.Alias);

                    return new SessionLoadResult(request)
                    {
                        Exception = new LoadSessionException("Could not find or create composite session container for session load request"), SessionLoadState = SessionLoadState.Failed
                    };
                }

                // The remove and load calls below go through the internal interface; a controller
                // not implementing it makes this cast throw, and the catch turns that into a
                // Failed result.
                var sessionManager = (ICompositeSessionContainerControllerInternal)compositeSessionContainerController;

                // Batch compare overwrite empties the container even when ClearContainer is false,
                // so the load starts from a container with no composite sessions.
                if (request.ClearContainer || request.LoadStrategy.HasFlag(SessionLoadStrategy.UseBatchCompareOverwrite))
                {
                    logger.Trace("Clearing container {0} before loading session for request Id {1}",
                        compositeSessionContainerController.InstanceIdentifier, request.InstanceIdentifier);

                    foreach (var s in compositeSessionContainerController.CompositeSessions)
                    {
                        sessionManager.RemoveCompositeSession(s.InstanceIdentifier);
                    }
                }

                int? compositeSessionIndex = default;

                // Replacing keeps the old session's place: with composite sessions A, B, C and the
                // request naming B, index 1 is passed to the load below; a request naming none of
                // them gives -1, which is turned back into null so no position is passed.
                if (request.LoadStrategy.HasFlag(SessionLoadStrategy.ReplaceCompositeSession))
                {
                    compositeSessionIndex = sessionManager.CompositeSessions.ToList().FindIndex(s => s.InstanceIdentifier == request.CompositeSessionInstanceIdentifier);
                    if(compositeSessionIndex == -1)
                    {
                        compositeSessionIndex = default;
                    }
                    else
                    {
                        // The cleared signal is sent only when the composite session was actually
                        // found.
                        signalBus.Send(new RENVINIX.Atlas.Api.Signals.CompositeSessionCleared(request.CompositeSessionContainerInstanceIdentifier, request.CompositeSessionInstanceIdentifier));
                    }

                    // The removal runs whether or not the session was found; its flag is true
                    // unless UseBatchComparePromote is set, which is also one of the flags that
                    // makes the promotion step after the load run.
                    var justReplaceDataInSession = !request.LoadStrategy.HasFlag(SessionLoadStrategy.UseBatchComparePromote);
                    sessionManager.RemoveCompositeSession(request.CompositeSessionInstanceIdentifier, justReplaceDataInSession);
                }

                // The timer is disposed at the end of this block, so it measures only the
                // container's load, not the promotion or the background parameter load that
                // follow.
                using (atlasMetrics.GetMetricTimer(MetricDefinitions.SessionLoadTime))
                {
                    // The summary's key wins over request.SessionKey whenever a summary is
                    // supplied; the same choice is made again for the background parameter load
                    // below.
                    session = sessionManager.LoadSession(
                    request.CompositeSessionInstanceIdentifier,
                    request.SessionSummary?.Key ?? request.SessionKey,
                    request.Context,
                    request.ParametersToLoad,
                    request.CompositeSessionModel,
                    request.SessionModel,
                    request.SessionSummary,
                    compositeSessionIndex,
                    request.AppendBatchIdentifier);
                }

                // Promotion runs after the load, because it needs the identifier of the composite
                // session controller that the load produced. Recorder loads ask for it as
                // MarkAsPrimary or PromoteToPrimary.
                if ((request.LoadStrategy & (SessionLoadStrategy.UseBatchComparePromote | SessionLoadStrategy.MarkAsPrimary | SessionLoadStrategy.PromoteToPrimary)) != 0)
                {
                    // If the loaded composite session is not found in the container,
                    // SetPrimaryCompositeSession only logs and returns, and the load still reports
                    // success; a null controller on the result throws here and the catch reports
                    // Failed.
                    SetPrimaryCompositeSession(compositeSessionContainerController.InstanceIdentifier,
                                   session.CompositeSessionController.InstanceIdentifier);
                }

                // The remaining parameters load on the task pool after this method returns; an
                // exception there is outside this try block and does not change the returned
                // state.
                if (session.CompositeSessionController is ICompositeSessionControllerInternal compositeSessionController)
                {
                    schedulerProvider.TaskPool.Schedule(() => compositeSessionController.LoadRemainingParameters(request.SessionSummary?.Key ?? request.SessionKey));
                }

                // Success is recorded only after every step above completed without throwing.
                session.SessionLoadState = SessionLoadState.Successful;
            }
            catch (Exception ex)
            {
                // GetBaseException follows the chain of inner exceptions, so a failure wrapped by
                // other exceptions is logged and returned as the innermost one.
                var exception = ex.GetBaseException();
                logger.Error($"LoadSession failed with exception", exception);

                // The container is kept on the result even when the failure came after it was
                // resolved or newly created, so the caller can see which container was involved.
                session = new SessionLoadResult(request)
                {
                    Exception = exception,
                    SessionLoadState = SessionLoadState.Failed,
                    CompositeSessionContainerController = compositeSessionContainerController
                };
            }

            return session;
        }

        /// <summary>
        /// Awaits the adapter's reindex, so cancellation and errors surface to the caller through
        /// this task.
        /// </summary>
        public async Task ReindexFolder(string folderPath, string connectionString, CancellationToken token)
            => await sessionManagerAdapter.ReindexFolder(folderPath, connectionString, token);

        /// <summary>
        /// Looks the container up and sends it through the single removal path; an unknown
        /// identifier is logged and ignored.
        /// </summary>
        public void RemoveCompositeSessionContainer(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier)
        {
            var compositeSessionContainerController =
                GetCompositeSessionContainerController(compositeSessionContainerInstanceIdentifier);

            if (compositeSessionContainerController == null)
            {
                logger.Error("Cannot find composite session container controller for key {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            RemoveCompositeSessionContainer(compositeSessionContainerController);
        }

        /// <summary>
        /// Visibility is applied by the container itself; an unknown container is logged and the
        /// call does nothing.
        /// </summary>
        public void SetCompositeSessionVisibility(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, bool isVisible)
        {
            var currentContainerForKey = CompositeSessionContainerControllers.FirstOrDefault(m =>
                m.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));

            if (currentContainerForKey == null)
            {
                logger.Error("Cannot find composite session container controller for instance identifier {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            ((ICompositeSessionContainerControllerInternal)currentContainerForKey).SetCompositeSessionVisibility(
                compositeSessionInstanceIdentifier, isVisible);
        }

        /// <summary>
        /// Promotion happens in three steps in this order: a disabled composite session is enabled
        /// first, then the adapter promotes it by container and session key, then the container
        /// records it as primary. An identifier that is not found logs an error and returns before
        /// any step.
        /// </summary>
        public void SetPrimaryCompositeSession(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier)
        {
            var currentContainerForKey = CompositeSessionContainerControllers.FirstOrDefault(m =>
                m.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));

            if (currentContainerForKey == null)
            {
                logger.Error("Cannot find composite session container controller for instance identifier {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            var compositeSessionController = currentContainerForKey.CompositeSessions.FirstOrDefault(m => m.InstanceIdentifier.Equals(compositeSessionInstanceIdentifier));

            if (compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller for instance identifier {0}",
                    compositeSessionInstanceIdentifier);
                return;
            }

            if (!compositeSessionController.Enabled)
            {
                currentContainerForKey.SetEnabled(compositeSessionController.Key, true);
            }

            sessionManagerAdapter.PromoteSessionToPrimary(currentContainerForKey.Key, compositeSessionController.Key);

            ((ICompositeSessionContainerControllerInternal)currentContainerForKey).SetPrimaryCompositeSession(
                compositeSessionInstanceIdentifier);
        }

        /// <summary>
        /// Only the adapter receives the compare mode, addressed by container and composite session
        /// keys; the controllers themselves are not told here. A missing container or composite
        /// session is logged and ignored.
        /// </summary>
        public void SetSessionCompareMode(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionCompareMode sessionCompareMode,
            SessionKey sessionKey, int compareLapId)
        {
            var currentContainerForKey = CompositeSessionContainerControllers.FirstOrDefault(m =>
                m.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));

            if (currentContainerForKey == null)
            {
                logger.Error("Cannot find composite session container controller for instance identifier {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            var compositeSessionController = currentContainerForKey.CompositeSessions.FirstOrDefault(m => m.InstanceIdentifier.Equals(compositeSessionInstanceIdentifier));

            if (compositeSessionController == null)
            {
                logger.Error("Cannot find composite session controller for instance identifier {0}",
                    compositeSessionInstanceIdentifier);
                return;
            }

            sessionManagerAdapter.SetSessionCompareMode(currentContainerForKey.Key, compositeSessionController.Key,
                sessionCompareMode, sessionKey, compareLapId);
        }

        /// <summary>
        /// The outer loop walks the list as it was when the loop began: each removal assigns a new
        /// list to the property, so the list being enumerated is not changed underneath it.
        /// </summary>
        public void UnloadAllSessions()
        {
            foreach (var csContainer in CompositeSessionContainerControllers)
            {
                foreach (var composite in csContainer.CompositeSessions)
                {
                    var internalCompositeManager =
                        (ICompositeSessionControllerInternal)composite;
                    internalCompositeManager.RemoveAllSessions();

                    var csManager =
                        (ICompositeSessionContainerControllerInternal)
                        csContainer;

                    // A composite session is removed from its container only when clearing left it
                    // with no session controllers; the container itself is removed below in either
                    // case.
                    if (!internalCompositeManager.SessionControllers.Any())
                        csManager.RemoveCompositeSession(
                            composite.InstanceIdentifier);
                }

                // Removal also releases the set number, drops recorder mappings and disposes the
                // controller.
                RemoveCompositeSessionContainer(csContainer);
            }

            // Raised even when there was no container to unload.
            SessionsCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Removes a whole composite session, re-enables the container's primary if other composite
        /// sessions remain, and may then remove the emptied container.
        /// </summary>
        public void UnloadSession(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier,
            bool unloadEmptyCompositeSessionContainer)
        {
            var currentContainerForKey =
                GetCompositeSessionContainerController(compositeSessionContainerInstanceIdentifier);

            if (currentContainerForKey == null)
            {
                logger.Error(
                    "Cannot find composite session container controller for key {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            var compositeSessionContainerManager =
                (ICompositeSessionContainerControllerInternal)
                currentContainerForKey;

            compositeSessionContainerManager.RemoveCompositeSession(
                compositeSessionInstanceIdentifier);

            // When composite sessions remain, a ToggleGlobalSessionEnabled signal marks the
            // container's primary composite session as enabled.
            if (compositeSessionContainerManager.CompositeSessions.Any())
                signalBus.Send(new ToggleGlobalSessionEnabled(
                    new ToggleGlobalSessionEnabledDetails
                    {
                        CompositeSessionContainerInstanceIdentifier = compositeSessionContainerManager.PrimaryCompositeSession.CompositeSessionContainerInstanceIdentifier,
                        CompositeSessionKey = compositeSessionContainerManager.PrimaryCompositeSession.Key,
                        IsEnabled = true
                    }));

            // An emptied container is removed only when asked, when at least one other container
            // exists, and when no recorder mapping points at it: with two containers, emptying one
            // removes it, while a sole container is kept even when empty.
            if (unloadEmptyCompositeSessionContainer
                && !compositeSessionContainerManager.CompositeSessions.Any()
                && CompositeSessionContainerControllers.Count > 1)
            {
                // A mapped container is left in place and the method returns after an information
                // message.
                if (recordersMappingManager.GetMappings().Any(r => r.CompositeSessionContainerId == compositeSessionContainerInstanceIdentifier))
                {
                    logger.Information("Composite session container {0} cannot be removed as there are currently recorders mapped to it.", compositeSessionContainerInstanceIdentifier);
                    return;
                }
                RemoveCompositeSessionContainer(currentContainerForKey);
            }
        }

        /// <summary>
        /// Removes one session from a composite session, drops the composite session once it is no
        /// longer available, and may then remove the emptied container.
        /// </summary>
        public void UnloadSession(
            CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier,
            bool unloadEmptyCompositeSessionContainer)
        {
            var currentContainerForKey =
                GetCompositeSessionContainerController(compositeSessionContainerInstanceIdentifier);

            if (currentContainerForKey == null)
            {
                logger.Error(
                    "Cannot find composite session container controller for Instance Identifier {0}",
                    compositeSessionContainerInstanceIdentifier);
                return;
            }

            var compositeSessionController = currentContainerForKey.CompositeSessions.FirstOrDefault(
                m => m.InstanceIdentifier.Equals(
                    compositeSessionInstanceIdentifier));

            if (compositeSessionController == null)
            {
                logger.Error(
                    "Cannot find composite session controller for Instance Identifier {0}",
                    compositeSessionInstanceIdentifier);
                return;
            }

            var compositeSessionManager =
                (ICompositeSessionControllerInternal)
                compositeSessionController;

            compositeSessionManager.RemoveSession(
                sessionInstanceIdentifier);

            var compositeSessionContainerManager =
                (ICompositeSessionContainerControllerInternal)
                currentContainerForKey;

            // IsAvailable decides the removal here, not an empty session list as in
            // UnloadAllSessions.
            if (!compositeSessionManager.IsAvailable)
            {
                compositeSessionContainerManager.RemoveCompositeSession(
                    compositeSessionInstanceIdentifier);
            }

            // Unlike the overload above, this check neither keeps the last container nor looks at
            // recorder mappings; the removal path deletes any mappings for it.
            if (unloadEmptyCompositeSessionContainer
                && !compositeSessionContainerManager
                .CompositeSessions.Any())
            {
                RemoveCompositeSessionContainer(currentContainerForKey);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The Empty identifier means create: a new container is added from the given model, which
        /// is null when no set number could be had. Any other identifier is a plain lookup, null
        /// when no listed container matches.
        /// </summary>
        private ICompositeSessionContainerController GetCompositeSessionContainerController(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionContainerModel compositeSessionContainerModel = null)
        {
            if (compositeSessionContainerInstanceIdentifier == CompositeSessionContainerIdentifier.Empty)
            {
                return AddCompositeSessionContainer(compositeSessionContainerModel);
            }

            return CompositeSessionContainerControllers.FirstOrDefault(m =>
                m.InstanceIdentifier.Equals(compositeSessionContainerInstanceIdentifier));
        }

        /// <summary>
        /// The handlers from here to HandleWorkbookClosed re-raise a container's event on the
        /// matching event of this manager, with this manager as sender instead of the container;
        /// this one and HandleCompositeSessionRemoved both map onto
        /// CompositeSessionContainerCollectionChanged with an added or removed state.
        /// </summary>
        private void HandleCompositeSessionAdded(object sender, CompositeSessionAddedEventArgs e)
            => CompositeSessionContainerCollectionChanged?.Invoke(this,
                new ContainerCompositeSessionCollectionChangedEventArgs(
                    e.CompositeSessionContainerInstanceIdentifier,
                    e.CompositeSessionController.InstanceIdentifier,
                    SessionCollectionChangedState.SessionAdded));

        private void HandleCompositeSessionContainerCompositeSessionOffsetChanged(object sender,
                       CompositeSessionControllerEventArgs e)
        {
            CompositeSessionContainerOffsetChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The event is passed on only when the composite session is still held by a listed
        /// container, so a load finishing for a composite session or container already removed is
        /// dropped.
        /// </summary>
        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs eventArgs)
        {
            if (CompositeSessionContainerControllers.SelectMany(x => x.CompositeSessions).ToList().Any(a => a.InstanceIdentifier.Equals(eventArgs.CompositeSessionController.InstanceIdentifier)))
            {
                CompositeSessionLoaded?.Invoke(this, eventArgs);
            }
        }

        private void HandleCompositeSessionNewDataArrivedNewDataArrived(object sender,
            CompositeSessionNewDataArrivedEventArgs e)
        {
            CompositeSessionNewDataArrived?.Invoke(this, e);
        }

        private void HandleCompositeSessionRemoved(object sender,
            CompositeSessionRemovedEventArgs e)
            => CompositeSessionContainerCollectionChanged?.Invoke(this,
                new ContainerCompositeSessionCollectionChangedEventArgs(
                    e.CompositeSessionContainerInstanceIdentifier,
                    e.CompositeSessionInstanceIdentifier,
                    SessionCollectionChangedState.SessionRemoved));

        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs eventArgs)
        {
            CompositeSessionUnloaded?.Invoke(this, eventArgs);
        }

        private void HandleCompositeSessionUnloading(object sender, CompositeSessionControllerEventArgs eventArgs)
        {
            CompositeSessionUnloading?.Invoke(this, eventArgs);
        }

        private void HandleContainerErrorDefinitionsChanged(object sender,
                                               CompositeSessionContainerControllerEventArgs eventArgs)
        {
            CompositeSessionContainerErrorDefinitionsChanged?.Invoke(this, eventArgs);
        }

        private void HandleContainerEventDefinitionsChanged(object sender,
                                               CompositeSessionContainerControllerEventArgs eventArgs)
        {
            CompositeSessionContainerEventDefinitionsChanged?.Invoke(this, eventArgs);
        }

        private void HandleContainerParametersChanged(object sender, CompositeSessionControllerEventArgs eventArgs)
        {
            CompositeSessionParametersChanged?.Invoke(this, eventArgs);
        }

        private void HandlePrimaryCompositeSessionStateChanged(object sender, SessionStateChangedEventArgs eventArgs)
        {
            CompositeSessionStateChanged?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Identifiers are copied into a new list first; each removal looks its container up by an
        /// identifier taken from the list, so every listed container is found and removed.
        /// </summary>
        private void HandleWorkbookClosed(WorkbookClosed obj)
        {
            foreach (var identifier in CompositeSessionContainerControllers.Select(a => a.InstanceIdentifier).ToList())
            {
                RemoveCompositeSessionContainer(identifier);
            }
        }

        /// <summary>
        /// Every handler attached here has a matching detach in
        /// UnregisterEventHandlersForContainer; one added here but not there would leave the
        /// manager subscribed to a removed controller.
        /// </summary>
        private void RegisterEventHandlersForContainer(
            ICompositeSessionContainerController compositeSessionContainerController)
        {
            compositeSessionContainerController.CompositeSessionLoaded += HandleCompositeSessionLoaded;
            compositeSessionContainerController.CompositeSessionUnloading +=
                HandleCompositeSessionUnloading;
            compositeSessionContainerController.CompositeSessionUnloaded +=
                HandleCompositeSessionUnloaded;
            compositeSessionContainerController.ParametersChanged += HandleContainerParametersChanged;
            compositeSessionContainerController.CompositeSessionNewDataArrived +=
                HandleCompositeSessionNewDataArrivedNewDataArrived;
            compositeSessionContainerController.EventDefinitionsChanged +=
                HandleContainerEventDefinitionsChanged;
            compositeSessionContainerController.ErrorDefinitionsChanged +=
                HandleContainerErrorDefinitionsChanged;
            compositeSessionContainerController.PrimaryCompositeSessionStateChanged +=
                HandlePrimaryCompositeSessionStateChanged;
            compositeSessionContainerController.CompositeSessionOffsetChanged +=
                HandleCompositeSessionContainerCompositeSessionOffsetChanged;
            compositeSessionContainerController.CompositeSessionAdded += HandleCompositeSessionAdded;
            compositeSessionContainerController.CompositeSessionRemoved +=
                HandleCompositeSessionRemoved;
        }

        /// <summary>
        /// The one removal path for containers; every public removal and the workbook-closed
        /// handler end here.
        /// </summary>
        private void RemoveCompositeSessionContainer(
                   ICompositeSessionContainerController compositeSessionContainerController)
        {
            // Removing is raised first, while the container is still listed and not yet disposed,
            // so handlers can still query it.
            CompositeSessionContainerRemoving?.Invoke(this,
                new IdentifierEventArgs<CompositeSessionContainerIdentifier>(
                    compositeSessionContainerController.InstanceIdentifier));

            lock (compositeSessionContainerControllerLock)
            {
                // Filters the container out by instance identifier and releases its set number
                // under the same lock, so a concurrent add cannot claim the number before the list
                // has dropped its holder.
                CompositeSessionContainerControllers = CompositeSessionContainerControllers
                             .Where(pc => pc.InstanceIdentifier !=
                                         compositeSessionContainerController.InstanceIdentifier)
                             .ToList();
                setNumberProvider.ReleaseSetNumber(compositeSessionContainerController.SetNumber);
            }

            // Identifier, set number and alias are read before Dispose, so the removed signal does
            // not need to touch the disposed controller.
            CompositeSessionContainerIdentifier removedIdentifier = compositeSessionContainerController.InstanceIdentifier;
            int removedSetNumber = compositeSessionContainerController.SetNumber;
            string removedAlias = compositeSessionContainerController.Alias;

            // Handlers are detached before the adapter teardown and Dispose, so events the
            // container raises while being torn down are not re-raised by this manager.
            UnregisterEventHandlersForContainer(compositeSessionContainerController);

            // The adapter is told by Key, while recorder mappings are deleted by instance
            // identifier.
            sessionManagerAdapter.RemoveCompositeSessionContainer(compositeSessionContainerController.Key);
            recordersMappingManager.DeleteMappings(compositeSessionContainerController.InstanceIdentifier);

            compositeSessionContainerController.Dispose();

            // Sent last, after the controller is disposed and no longer listed.
            signalBus.Send(new CompositeSessionContainerRemoved(
                new CompositeSessionContainerControllerRemovedEventArgs(
                    removedIdentifier,
                    removedSetNumber,
                    removedAlias)));
        }

        /// <summary>
        /// Must detach exactly the handlers RegisterEventHandlersForContainer attached.
        /// </summary>
        private void UnregisterEventHandlersForContainer(ICompositeSessionContainerController compositeSessionContainerController)
        {
            compositeSessionContainerController.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
            compositeSessionContainerController.CompositeSessionUnloading -=
                HandleCompositeSessionUnloading;
            compositeSessionContainerController.CompositeSessionUnloaded -=
                HandleCompositeSessionUnloaded;
            compositeSessionContainerController.ParametersChanged -= HandleContainerParametersChanged;
            compositeSessionContainerController.CompositeSessionNewDataArrived -=
                HandleCompositeSessionNewDataArrivedNewDataArrived;
            compositeSessionContainerController.EventDefinitionsChanged -=
                HandleContainerEventDefinitionsChanged;
            compositeSessionContainerController.ErrorDefinitionsChanged -=
                HandleContainerErrorDefinitionsChanged;
            compositeSessionContainerController.PrimaryCompositeSessionStateChanged -=
                HandlePrimaryCompositeSessionStateChanged;
            compositeSessionContainerController.CompositeSessionOffsetChanged -=
                HandleCompositeSessionContainerCompositeSessionOffsetChanged;
            compositeSessionContainerController.CompositeSessionAdded -= HandleCompositeSessionAdded;
            compositeSessionContainerController.CompositeSessionRemoved -=
                HandleCompositeSessionRemoved;
        }

        #endregion
    }
}
