/*
 * Wraps a domain composite session container: it creates composite sessions with one adapter each
 * and keeps those adapters in a list snapshot that is replaced under a lock instead of being
 * edited. Settings calls go to the container or to the matching adapter, and the keyed Set methods
 * log failures at trace level rather than throwing. Start time offsets follow the primary
 * composite session through two event paths: SessionAdded on each composite session created here,
 * and LiveSessionUpdated from the session manager when a live session ends. Disposal clears the
 * list, detaches both handlers and disposes the container.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using Core = RENVINIX.Atlas.Api.Core.Diagnostics;
using ICompositeContainerParameterDataAccess = MESL.SqlRace.Domain.ICompositeContainerParameterDataAccess;
using CompositeContainer = MESL.SqlRace.Domain.CompositeSessionContainer;
using CompositeMode = RENVINIX.Atlas.Api.Data.Sessions.CompositeSessionMode;
using CompositeSession = MESL.SqlRace.Domain.CompositeSession;
using CompositeSessionMode = MESL.SqlRace.Domain.CompositeSessionMode;
using FileSessionNotExistsException = MESL.SqlRace.Domain.FileSessionNotExistsException;
using SessionCompareMode = RENVINIX.Atlas.Api.Data.Sessions.SessionCompareMode;
using SessionLoaderNotExistsException = MESL.SqlRace.Domain.SessionLoaderNotExistsException;
using CompositeSessionContainerKey = SELNEVO.Core.CompositeSessionContainerKey;
using CompositeSessionContainerIdentifier = RENVINIX.Atlas.Api.Core.Sessions.CompositeSessionContainerIdentifier;
using CompositeSessionKey = SELNEVO.Core.CompositeSessionKey;
using CompositeSessionEventArgs = MESL.SqlRace.Domain.CompositeSessionEventArgs;
using StatusMessageState = RENVINIX.Atlas.Api.Status.StatusMessageState;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    [ExcludeFromCodeCoverage]
    internal sealed class CompositeSessionContainerAdapter :
        DisposableBase,
        ICompositeSessionContainerAdapter
    {
        private readonly IAtlasMetrics atlasMetrics;
        /// <summary>
        /// Guards reads and replacements of compositeSessionAdapters. C# locks are reentrant, so
        /// the getter can run while the lock is already held, as it does inside
        /// CreateCompositeSessionAdapter.
        /// </summary>
        private readonly object compositeSessionAdaptersLock = new object();
        private readonly CompositeContainer compositeSessionContainer;
        private readonly IFileSessionManagerAdapter fileSessionManagerAdapter;
        private readonly Core.ILogger logger;
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        private readonly ISignalBus signalBus;
        private readonly ITimestampService timestampService;
        /// <summary>
        /// Holds the current snapshot. The code here never edits a list in place; it swaps in a new
        /// one, so a caller enumerating an earlier snapshot is not disturbed by later adds or
        /// removes.
        /// </summary>
        private IReadOnlyCollection<ICompositeSessionAdapter> compositeSessionAdapters;

        public CompositeSessionContainerAdapter(
            CompositeContainer compositeSessionContainer,
            Core.ILogger logger,
            IAtlasMetrics atlasMetrics,
            ISessionManagerAdapter sessionManagerAdapter,
            IFileSessionManagerAdapter fileSessionManagerAdapter,
            ISignalBus signalBus,
            ITimestampService timestampService)
        {
            // A fresh identifier for each instance, included in the log messages to tell container
            // adapters apart.
            this.InstanceIdentifier = CompositeSessionContainerIdentifier.NewIdentifier();
            this.logger = logger;
            this.atlasMetrics = atlasMetrics;
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.fileSessionManagerAdapter = fileSessionManagerAdapter;
            this.signalBus = signalBus;
            this.timestampService = timestampService;
            this.compositeSessionContainer = compositeSessionContainer;

            // Starts empty so lookups and event handlers have a list to search before the first
            // composite session is created.
            this.CompositeSessionAdapters = new List<ICompositeSessionAdapter>();

            // Detached again in UnsubscribeFromEvents during disposal.
            this.sessionManagerAdapter.LiveSessionUpdated += this.HandleLiveSessionUpdated;
        }

        /// <summary>
        /// Raised by SetSessionCompareMode only after the container has accepted the new mode.
        /// </summary>
        public event EventHandler<SessionCompareModeArgs> SessionCompareModeChanged;

        /// <summary>
        /// The getter returns the snapshot reference under the lock. The setter takes no lock
        /// itself; the replacements in CreateCompositeSessionAdapter and RemoveCompositeSession
        /// wrap it in the lock.
        /// </summary>
        public IReadOnlyCollection<ICompositeSessionAdapter> CompositeSessionAdapters
        {
            get
            {
                lock (this.compositeSessionAdaptersLock)
                {
                    return this.compositeSessionAdapters;
                }
            }

            private set => this.compositeSessionAdapters = value;
        }

        public CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        /// <summary>
        /// Forwards the wrapped container's key, which SetSessionCompareMode also reports in its
        /// event.
        /// </summary>
        public CompositeSessionContainerKey Key => this.compositeSessionContainer.Key;

        /// <summary>
        /// The steps run in order: create and wrap the session, attach SessionAdded, add the
        /// session to the container, and only then append the adapter. A key lookup therefore finds
        /// the adapter only once the container already holds its session.
        /// </summary>
        public ICompositeSessionAdapter CreateCompositeSessionAdapter(
            CompositeMode compositeSessionMode)
        {
            CompositeSession compositeSession = CreateCompositeSession(compositeSessionMode);

            ICompositeSessionAdapter compositeSessionAdapter = new CompositeSessionAdapter(
                compositeSession,
                this.logger,
                this.atlasMetrics,
                this.sessionManagerAdapter,
                this.fileSessionManagerAdapter,
                this.signalBus,
                this.timestampService);

            // From here on, each session added to this composite session gets its start time
            // offset aligned with the primary composite session through HandleSessionAdded.
            compositeSession.SessionAdded += this.HandleSessionAdded;

            this.compositeSessionContainer.Add(compositeSession);

            lock (this.compositeSessionAdaptersLock)
            {
                // The initializer copies the current adapters and appends the new one; for
                // example, a snapshot of two becomes a new list of three. Readers holding the old
                // list keep it intact.
                this.CompositeSessionAdapters = new List<ICompositeSessionAdapter>(this.CompositeSessionAdapters)
                {
                    compositeSessionAdapter
                };
            }

            return compositeSessionAdapter;
        }

        /// <summary>
        /// Returns null after sending an error status message in three cases: the container reports
        /// a missing session file, reports a missing loader, or returns no data access. Other
        /// exceptions propagate to the caller. On success the result is wrapped in a
        /// CompositeContainerPdaAdapter.
        /// </summary>
        public ICompositeContainerPdaAdapter CreateParameterDataAccess(
            IDictionary<CompositeSessionKey, string> parameterIdentifiers,
            string parameterIdentifierList)
        {
            this.logger.Trace(
                "Composite Session Container Adapter: {0} Creating Pda: {1}",
                this.InstanceIdentifier,
                parameterIdentifiers);

            ICompositeContainerParameterDataAccess compositeContainerParameterDataAccess;
            try
            {
                compositeContainerParameterDataAccess =
                    this.compositeSessionContainer.CreateParameterDataAccess(
                        parameterIdentifiers,
                        parameterIdentifierList);
            }
            catch (FileSessionNotExistsException fileException)
            {
                this.signalBus.SendStatusMessage(
                    $"The original ssn file is not found in the original path. Please restore it in {fileException.FileName}",
                    StatusMessageState.Error);
                return null;
            }
            catch (SessionLoaderNotExistsException loaderException)
            {
                this.signalBus.SendStatusMessage(
                    $"No loaders found for the specific file {loaderException.FileName}",
                    StatusMessageState.Error);
                return null;
            }

            // A null result without an exception gets a generic message, so callers still see the
            // same null-on-failure contract.
            if (compositeContainerParameterDataAccess == null)
            {
                this.signalBus.SendStatusMessage(
                    "Failed to create PDA.",
                    StatusMessageState.Error);
                return null;
            }

            this.logger.Trace(
                "Composite Session Container Adapter: {0} Created Pda: {1}",
                this.InstanceIdentifier,
                parameterIdentifiers);
            return new CompositeContainerPdaAdapter(compositeContainerParameterDataAccess, this.logger);
        }

        /// <summary>
        /// Exceptions are not caught here, so the trace is written only if PromoteToPrimary returns
        /// normally. The adapter snapshot is not reordered.
        /// </summary>
        public void PromoteSessionToPrimary(CompositeSessionKey compositeSessionKey)
        {
            this.compositeSessionContainer.PromoteToPrimary(compositeSessionKey);
            this.logger.Trace(
                "Composite Session Container Adapter: {0} Promoted composite sessionAdapter: {1}",
                this.InstanceIdentifier,
                compositeSessionKey);
        }

        /// <summary>
        /// The container removal comes first and always runs. The adapter list changes only if an
        /// adapter with that key exists; otherwise it keeps its current snapshot.
        /// </summary>
        public void RemoveCompositeSession(CompositeSessionKey compositeSessionKey)
        {
            this.compositeSessionContainer.Remove(compositeSessionKey);
            ICompositeSessionAdapter compositeSessionAdapter = this.GetCompositeSessionAdapter(compositeSessionKey);

            if (compositeSessionAdapter != null)
            {
                // A copy of the snapshot is edited and then swapped in, so enumerations of the old
                // list stay valid.
                var newCompositeSessionAdapters = this.CompositeSessionAdapters.ToList();
                newCompositeSessionAdapters.Remove(compositeSessionAdapter);

                lock (this.compositeSessionAdaptersLock)
                {
                    this.CompositeSessionAdapters = newCompositeSessionAdapters;
                }
            }
        }

        /// <summary>
        /// Applies to the whole container; unlike the keyed overload, exceptions propagate to the
        /// caller.
        /// </summary>
        public void SetAutoFitLaps(bool autoFit)
        {
            this.compositeSessionContainer.SetAutoFitLaps(autoFit);
        }

        /// <summary>
        /// In the keyed overload, any exception from the container is written to the trace log and
        /// not rethrown.
        /// </summary>
        public void SetAutoFitLaps(CompositeSessionKey compositeSessionKey, bool autoFit)
        {
            try
            {
                this.compositeSessionContainer.SetAutoFitLaps(compositeSessionKey, autoFit);
            }
            catch (Exception e)
            {
                // The exception text is passed as the message, with the identifier and key
                // following as format arguments.
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// Applies to the whole container; exceptions are not caught here.
        /// </summary>
        public void SetAutoFitLimit(double autoFitLimit)
        {
            this.compositeSessionContainer.SetAutoFitLimit(autoFitLimit);
        }

        /// <summary>
        /// Handled like the keyed SetAutoFitLaps: failures are traced, not rethrown.
        /// </summary>
        public void SetAutoFitLimit(CompositeSessionKey compositeSessionKey, double autoFitLimit)
        {
            try
            {
                this.compositeSessionContainer.SetAutoFitLimit(compositeSessionKey, autoFitLimit);
            }
            catch (Exception e)
            {
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// Failures are traced, not rethrown, so the caller gets no signal if the container rejects
        /// the change.
        /// </summary>
        public void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled)
        {
            try
            {
                this.compositeSessionContainer.SetEnabled(compositeSessionKey, enabled);
            }
            catch (Exception e)
            {
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// The adapter is looked up in this class's snapshot, not in the container. A key whose
        /// adapter was removed, or never created here, gets an error log and no change.
        /// </summary>
        public void SetOffsetValue(CompositeSessionKey compositeSessionKey, long value)
        {
            try
            {
                ICompositeSessionAdapter compositeSessionAdapter = this.GetCompositeSessionAdapter(compositeSessionKey);
                if (compositeSessionAdapter == null)
                {
                    this.logger.Error(
                        "Composite Session Container Adapter: {0} Unable to set offset value for composite sessionAdapter key: {1}",
                        this.InstanceIdentifier,
                        compositeSessionKey);
                    return;
                }

                compositeSessionAdapter.SetOffsetValue(value);

                this.logger.Trace(
                    "Composite Session Container Adapter: {0} Set offset value for composite sessionAdapter: {1}",
                    this.InstanceIdentifier,
                    compositeSessionAdapter.InstanceIdentifier);
            }
            catch (Exception e)
            {
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// Follows the same flow as the long overload, passing the double to the adapter's double
        /// overload.
        /// </summary>
        public void SetOffsetValue(CompositeSessionKey compositeSessionKey, double value)
        {
            try
            {
                ICompositeSessionAdapter compositeSessionAdapter = this.GetCompositeSessionAdapter(compositeSessionKey);
                if (compositeSessionAdapter == null)
                {
                    this.logger.Error(
                        "Composite Session Container Adapter: {0} Unable to set offset value for composite sessionAdapter key: {1}",
                        this.InstanceIdentifier,
                        compositeSessionKey);
                    return;
                }

                compositeSessionAdapter.SetOffsetValue(value);

                this.logger.Trace(
                    "Composite Session Container Adapter: {0} Set offset value for composite sessionAdapter: {1}",
                    this.InstanceIdentifier,
                    compositeSessionAdapter.InstanceIdentifier);
            }
            catch (Exception e)
            {
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// The mode is converted first, so an unsupported value raises ArgumentException before the
        /// container is touched. That exception is caught below and only traced, and no event is
        /// raised. lapId, null by default, goes both to the container and to the event.
        /// </summary>
        public void SetSessionCompareMode(
            CompositeSessionKey compositeSessionKey,
            SessionCompareMode sessionCompareMode,
            SELNEVO.Core.SessionKey sessionKey,
            int? lapId = default)
        {
            try
            {
                this.compositeSessionContainer.SetSessionCompareMode(
                    compositeSessionKey,
                    ConvertToSqlRaceSessionCompareMode(sessionCompareMode),
                    sessionKey,
                    lapId);

                this.logger.Trace(
                    "Composite Session Container Adapter: {0} Switched sessionAdapter compare mode to {1}.",
                    this.InstanceIdentifier,
                    sessionCompareMode);

                // Raised only after the container call and the trace have succeeded. The event
                // carries the container key as well as the composite session key.
                this.NotifySessionCompareModeChanged(this.compositeSessionContainer.Key, compositeSessionKey, sessionCompareMode, lapId);
            }
            catch (Exception e)
            {
                this.logger.Trace(e.ToString(), this.InstanceIdentifier, compositeSessionKey);
            }
        }

        /// <summary>
        /// The snapshot is emptied first, so a live-session handler that runs during disposal finds
        /// no adapters and returns. UnsubscribeFromEvents reads the container's sessions, so it
        /// runs before the container is disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.CompositeSessionAdapters = new List<ICompositeSessionAdapter>();
            this.UnsubscribeFromEvents();
            this.compositeSessionContainer.Dispose();
            this.logger.Trace(
                "Composite Session Container Adapter {0}: Disposed",
                this.InstanceIdentifier);
        }

        /// <summary>
        /// Maps the API compare mode to the SqlRace one; StartGridLaps becomes SummaryAlignedLap.
        /// Any value without a SqlRace counterpart throws ArgumentException.
        /// </summary>
        private static MESL.SqlRace.Domain.SessionCompareMode ConvertToSqlRaceSessionCompareMode(
            SessionCompareMode sessionCompareMode)
        {
            switch (sessionCompareMode)
            {
                case SessionCompareMode.Delta:
                    return MESL.SqlRace.Domain.SessionCompareMode.Delta;
                case SessionCompareMode.Overlay:
                    return MESL.SqlRace.Domain.SessionCompareMode.Overlay;
                case SessionCompareMode.None:
                    return MESL.SqlRace.Domain.SessionCompareMode.None;
                case SessionCompareMode.StartGridLaps:
                    return MESL.SqlRace.Domain.SessionCompareMode.SummaryAlignedLap;
                case SessionCompareMode.Fastest:
                    return MESL.SqlRace.Domain.SessionCompareMode.Fastest;
                case SessionCompareMode.Specific:
                    return MESL.SqlRace.Domain.SessionCompareMode.Specific;
                case SessionCompareMode.Average:
                    return MESL.SqlRace.Domain.SessionCompareMode.Average;
                case SessionCompareMode.Automatic:
                    return MESL.SqlRace.Domain.SessionCompareMode.Automatic;
                default:
                    throw new ArgumentException($"An unsupported session compare mode is provided");
            }
        }

        /// <summary>
        /// Only MultiSession maps to MultiSession; every other API mode becomes MultiLap. Each call
        /// creates a new key and an empty name.
        /// </summary>
        private static CompositeSession CreateCompositeSession(CompositeMode compositeSessionMode)
        {
            var mode = compositeSessionMode == CompositeMode.MultiSession
                ? CompositeSessionMode.MultiSession
                : CompositeSessionMode.MultiLap;
            return new CompositeSession(CompositeSessionKey.NewKey(), string.Empty, mode);
        }

        /// <summary>
        /// Searches the current snapshot linearly by key and returns the first match, or null if
        /// none matches.
        /// </summary>
        private ICompositeSessionAdapter GetCompositeSessionAdapter(CompositeSessionKey compositeSessionKey)
        {
            return this.CompositeSessionAdapters.FirstOrDefault(
                m => m.Key.Equals(compositeSessionKey));
        }

        /// <summary>
        /// Handles only live sessions that have ended. It finds the first adapter whose sessions
        /// include the ended one. If that adapter is the primary, every other adapter is reset to
        /// the primary's start time; otherwise only the owning adapter is. For example, with A
        /// primary and B and C secondary, a session ending in A resets B and C, while one ending in
        /// B resets B alone.
        /// </summary>
        private void HandleLiveSessionUpdated(object sender, LiveSessionSummaryEventArgs e)
        {
            if (e.Reason != LiveSessionSummaryReason.SessionEnded)
            {
                return;
            }

            ICompositeSessionAdapter compositeSession = this.CompositeSessionAdapters.FirstOrDefault(
                c => c.Sessions.Any(s => s.Key == e.SessionSummary.Key));
            if (compositeSession == null)
            {
                return;
            }

            var isPrimary = compositeSession.Key == this.compositeSessionContainer.PrimaryCompositeSession.Key;
            var valueToSet = this.compositeSessionContainer.PrimaryCompositeSession.StartTime;

            if (isPrimary)
            {
                foreach (ICompositeSessionAdapter compositeSessionAdapter in this.CompositeSessionAdapters)
                {
                    // The reference comparison skips the primary's own adapter, so it is never
                    // offset from itself.
                    if (compositeSessionAdapter != compositeSession)
                    {
                        compositeSessionAdapter.SetDefaultSessionStartTimeOffset(valueToSet);
                    }
                }
            }
            else
            {
                compositeSession.SetDefaultSessionStartTimeOffset(valueToSet);
            }
        }

        /// <summary>
        /// CreateCompositeSessionAdapter attaches this handler only to CompositeSession instances,
        /// which is what makes the cast hold.
        /// </summary>
        private void HandleSessionAdded(object sender, CompositeSessionEventArgs eventArgs)
        {
            this.SetDefaultSessionStartTimeOffset((CompositeSession)sender);
        }

        /// <summary>
        /// The null-conditional invoke makes no call when there are no subscribers.
        /// </summary>
        private void NotifySessionCompareModeChanged(CompositeSessionContainerKey compositeSessionContainerkey, CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, int? lapId)
        {
            this.SessionCompareModeChanged?.Invoke(this, new SessionCompareModeArgs(compositeSessionContainerkey, compositeSessionKey, sessionCompareMode, lapId));
        }

        /// <summary>
        /// Does nothing before any primary exists or when the session is itself the primary.
        /// Otherwise the session's default offset becomes the primary's start time.
        /// </summary>
        private void SetDefaultSessionStartTimeOffset(CompositeSession compositeSession)
        {
            if (this.compositeSessionContainer.PrimaryCompositeSession == null)
            {
                return;
            }

            if (this.compositeSessionContainer.PrimaryCompositeSession.Key == compositeSession.Key)
            {
                return;
            }

            compositeSession.SetDefaultSessionStartTimeOffset(
                this.compositeSessionContainer.PrimaryCompositeSession.StartTime);
        }

        /// <summary>
        /// Detaches SessionAdded only from sessions the container still holds, then detaches the
        /// live-session handler attached in the constructor.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            foreach (var compositeSession in this.compositeSessionContainer.CompositeSessions)
            {
                compositeSession.SessionAdded -= this.HandleSessionAdded;
            }

            this.sessionManagerAdapter.LiveSessionUpdated -= this.HandleLiveSessionUpdated;
        }
    }
}
