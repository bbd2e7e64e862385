/*
 * Wraps one underlying CompositeSession and presents it through the ICompositeSessionAdapter API,
 * keeping a parallel list of per-session adapters alongside the sessions that the composite holds.
 * Sessions enter through LoadSession, which builds an adapter for the given load context and
 * attaches its client session to the composite. Sessions leave through RemoveSession, and
 * PromoteToPrimary reorders them. After each such change, SyncWithUnderlyingCompositeSession
 * rebuilds the lap and marker snapshots and raises state and primary-session events. Events from
 * the composite and from each session adapter are translated into API events, or they trigger the
 * same rebuilds. Two locks guard the shared state: sessionsLock for the adapter list and
 * markersLock for the marker snapshot, and where both are held, sessionsLock is always taken
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Diagnostics;
using RENVINIX.Atlas.Api.Exceptions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Platform.Data.Sessions;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using MESL.SqlRace.Domain;
using CompositeSessionMode = RENVINIX.Atlas.Api.Data.Sessions.CompositeSessionMode;
using ISessionSummary = RENVINIX.Atlas.Api.Data.Sessions.ISessionSummary;
using SessionCompareMode = RENVINIX.Atlas.Api.Data.Sessions.SessionCompareMode;
using SessionDetailChangedEventArgs = RENVINIX.Atlas.Api.Data.Sessions.SessionDetailChangedEventArgs;
using SessionNotAvailableEventArgs = RENVINIX.Atlas.Api.Data.Sessions.SessionNotAvailableEventArgs;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapts a single composite session: it owns the wrapped CompositeSession and disposes it, and
    /// it treats the composite as the source of truth for mode, times, primary session and offsets.
    /// </summary>
    [DebuggerDisplay("CompositeSessionAdapter - Key: {Key}, ID: {InstanceIdentifier}")]
    [ExcludeFromCodeCoverage]
    internal sealed class CompositeSessionAdapter : DisposableBase, ICompositeSessionAdapter
    {
        /// <summary>
        /// Passed through to each CompositePdaAdapter created by CreateParameterDataAccess.
        /// </summary>
        private readonly IAtlasMetrics atlasMetrics;
        private readonly CompositeSession compositeSession;
        private readonly IFileSessionManagerAdapter fileSessionManagerAdapter;
        private readonly ILogger logger;
        /// <summary>
        /// The per-session adapters in load order, guarded by sessionsLock. Index 0 is the one
        /// PromoteToPrimary moved to the front, and in linked mode RebuildMarkers reads markers
        /// from it.
        /// </summary>
        private readonly List<ISessionAdapter> sessionAdapters;
        private readonly ISessionManagerAdapter sessionManagerAdapter;
        /// <summary>
        /// Guards sessionAdapters. RebuildMarkers re-enters it from AddOrUpdateMarker and
        /// RemoveMarker, which already hold it, and that works because Monitor locks are reentrant
        /// for the owning thread.
        /// </summary>
        private readonly object sessionsLock;
        private readonly ISignalBus signalBus;
        private readonly ITimestampService timestampService;
        /// <summary>
        /// Guards only the markers reference, so readers of Markers never wait on sessionsLock.
        /// </summary>
        private readonly object markersLock = new object();


        /// <summary>
        /// Replaced wholesale by RebuildMarkers rather than edited in place, so a snapshot taken by
        /// the Markers getter is never mutated afterwards.
        /// </summary>
        private List<(IMarker, SessionKey)> markers = new List<(IMarker, SessionKey)>();

        public CompositeSessionAdapter(CompositeSession compositeSession, ILogger logger, IAtlasMetrics atlasMetrics,
            ISessionManagerAdapter sessionManagerAdapter, IFileSessionManagerAdapter fileSessionManagerAdapter, ISignalBus signalBus, ITimestampService timestampService)
        {
            // A fresh identifier per adapter instance, used in every trace and error message to
            // tell adapters apart.
            InstanceIdentifier = CompositeSessionIdentifier.NewIdentifier();

            Conversions = new Dictionary<string, IConversionAdapter>();
            Laps = new List<ILapAdapter>();

            sessionAdapters = new List<ISessionAdapter>();

            this.logger = logger;
            this.atlasMetrics = atlasMetrics;
            this.compositeSession = compositeSession;
            sessionsLock = new object();
            this.sessionManagerAdapter = sessionManagerAdapter;
            this.fileSessionManagerAdapter = fileSessionManagerAdapter;
            this.signalBus = signalBus;
            this.timestampService = timestampService;
            // Handlers are wired before anything else can touch the composite. SyncOffset then
            // fills CurrentOffset, which would otherwise stay null until the first SetOffsetValue.
            RegisterEventHandlers();
            SyncOffset();
        }

        public event EventHandler<IdentifierEventArgs<CompositeSessionKey>> LapCompleted;
        public event EventHandler<NewFastestLapEventArgs> NewFastestLap;
        public event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;
        public event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;
        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailable;
        public event EventHandler<SessionStateChangedEventArgs> SessionStateChanged;

        public bool AutoFitLaps => compositeSession.AutoFitLaps;
        public double AutoFitLimit => compositeSession.AutoFitLimit;

        /// <summary>
        /// Falls back to 0 when there is no compare mode or no comparison lap. CompareLapNumber and
        /// CompareLapSessionKey use the same fallback, with SessionKey.Empty for the key.
        /// </summary>
        public int CompareLapId => compositeSession.CompareSessionMode?.ComparisonLap?.LapId ?? 0;

        public short CompareLapNumber => compositeSession.CompareSessionMode?.ComparisonLap?.Number ?? 0;

        public SessionKey CompareLapSessionKey => compositeSession.CompareSessionMode?.ComparisonLapSessionKey ?? SessionKey.Empty;

        public CompositeSessionMode CompositeSessionMode
        {
            // Only ConcatenatedSectors reads as AppendedLaps; every other underlying mode reads as
            // LinkedLaps.
            get => compositeSession.Mode == MESL.SqlRace.Domain.CompositeSessionMode.ConcatenatedSectors
                ? CompositeSessionMode.AppendedLaps
                : CompositeSessionMode.LinkedLaps;
            set
            {
                // Returning early on an unchanged mode skips the lap and marker rebuilds below.
                if (CompositeSessionMode == value)
                {
                    return;
                }
                // LinkedLaps is written as LinkedSessions. Laps are rebuilt before markers because
                // both read the mode that was just written.
                compositeSession.Mode = value == CompositeSessionMode.AppendedLaps
                    ? MESL.SqlRace.Domain.CompositeSessionMode.ConcatenatedSectors
                    : MESL.SqlRace.Domain.CompositeSessionMode.LinkedSessions;
                RebuildLaps();
                RebuildMarkers();
            }
        }

        /// <summary>
        /// Replaced as a whole by ProcessConversions and ClearCollections, never edited, so a
        /// reader holds either the old dictionary or the new one.
        /// </summary>
        public IReadOnlyDictionary<string, IConversionAdapter> Conversions { get; private set; }

        public IPdaCurrentPositionAdapter CurrentOffset { get; private set; }

        public bool Enabled => compositeSession.Enabled;

        /// <summary>
        /// The composite uses long.MinValue as an unset end time; that value is reported as 0.
        /// StartTime does the same with long.MaxValue.
        /// </summary>
        public long EndTime => compositeSession.EndTime == long.MinValue ? 0 : compositeSession.EndTime;

        /// <summary>
        /// Empty string rather than null while the composite has no primary session.
        /// </summary>
        public string Identifier => compositeSession.PrimarySession == null ? string.Empty : compositeSession.PrimarySession.Identifier;

        public CompositeSessionIdentifier InstanceIdentifier { get; private set; }

        public CompositeSessionKey Key => compositeSession.Key;

        public IReadOnlyList<ILapAdapter> Laps { get; private set; }

        public IImmutableList<(IMarker Marker, SessionKey SessionKey)> Markers
        {
            get
            {
                lock (markersLock)
                {
                    // Copies the list while holding markersLock, so callers get a stable snapshot
                    // even if a rebuild swaps the list straight afterwards.
                    return markers.ToImmutableList();
                }
            }
        }

        /// <summary>
        /// A composite with no compare mode reports None.
        /// </summary>
        public SessionCompareMode SessionCompareMode => ConvertFromSqlRaceSessionCompareMode(compositeSession.CompareSessionMode?.CompareMode ?? MESL.SqlRace.Domain.SessionCompareMode.None);

        public DateTime SessionEpochDate => compositeSession.SessionEpochDate;

        public IReadOnlyList<ISessionAdapter> Sessions
        {
            get
            {
                lock (sessionsLock)
                {
                    // Returns a copy made under the lock, so callers can enumerate it while
                    // sessions are loaded or removed.
                    return sessionAdapters.ToList();
                }
            }
        }

        public long StartTime => compositeSession.StartTime == long.MaxValue ? 0 : compositeSession.StartTime;

        public uint TeamId => compositeSession.PrimarySession.TeamId;

        public Api.Data.Sessions.SessionState State => compositeSession.State.ToAtlasSessionState();

        public void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey)
        {
            lock (sessionsLock)
            {
                // When no adapter has the key, nothing is updated, but markers are still rebuilt
                // from the current adapters.
                sessionAdapters?.FirstOrDefault(s => s.Key == sessionKey)?.AddOrUpdateMarker(marker);
                RebuildMarkers();
            }
        }

        /// <summary>
        /// Returns the adapter that owned the key, or null when none matched. Laps are rebuilt only
        /// in the matched case, while markers are rebuilt either way.
        /// </summary>
        public ISessionAdapter RemoveMarker(IMarker marker, SessionKey sessionKey)
        {
            ISessionAdapter sessionAdapter;
            lock (sessionsLock)
            {
                sessionAdapter = sessionAdapters?.FirstOrDefault(s => s.Key == sessionKey);
                sessionAdapter?.RemoveMarker(marker);

                if(sessionAdapter != null)
                {
                    RebuildLaps();
                }

                RebuildMarkers();
            }

            return sessionAdapter;
        }

        public ILapAdapter GetFastestLap()
        {
            // Among the laps flagged as fastest, the one with the smallest LapTime wins. Returns
            // null when no lap is flagged.
            return Laps.Where(x => x.IsFastestLap).OrderBy(x => x.LapTime).FirstOrDefault();
        }

        /// <summary>
        /// Any load failure surfaces as LoadSessionException from LoadSessionAdapter, before the
        /// composite or the list is touched, so a failed load leaves both unchanged.
        /// </summary>
        public ISessionAdapter LoadSession(SessionKey sessionKey, ISessionLoadRequestContext context, IList<string> parametersToLoad)
        {
            ISessionAdapter sessionAdapter;
            lock (sessionsLock)
            {
                sessionAdapter = LoadSessionAdapter(sessionKey, context, parametersToLoad);
                sessionAdapter.AddClientSessionToCompositeSession(compositeSession);
                // The adapter must be in the list before SyncWithUnderlyingCompositeSession runs,
                // so that the rebuilt laps and markers include it.
                sessionAdapters.Add(sessionAdapter);
            }

            // Subscribed outside the lock, so lap, configuration and marker events from the new
            // adapter can now trigger rebuilds.
            RegisterSessionAdapterEventHandlers(sessionAdapter);
            logger.Trace("Composite Session Adapter {0}: received sessionAdapter {1}. Session Count: {2}", InstanceIdentifier,
                sessionAdapter.Key, compositeSession.Sessions.Count);

            SyncWithUnderlyingCompositeSession();

            return sessionAdapter;
        }

        /// <summary>
        /// Service contexts yield no summary (null). Any context type not handled here, including
        /// null, throws NotImplementedException.
        /// </summary>
        public ISessionSummary LoadSessionSummary(SessionKey sessionKey, ISessionLoadRequestContext context)
        {
            var serviceContext = context as ServiceSessionLoadRequestContext;
            if (serviceContext != null)
            {
                return null;
            }

            var databaseContext = context as DatabaseSessionLoadRequestContext;
            if (databaseContext != null)
            {
                return new RENVINIX.Atlas.Platform.Data.Sessions.SessionSummary(sessionManagerAdapter.FindSummaryBy(sessionKey, databaseContext.ConnectionString));
            }

            var fileContext = context as FileSessionLoadRequestContext;
            if (fileContext != null)
            {
                // Asks for the summary of just this one file, with an empty search expression, no
                // cancellation and a progress object that nothing here reads, then takes the first
                // result or null.
                return fileSessionManagerAdapter
                    .LoadSessionSummariesForFiles(new[] {fileContext.Path}, Api.Search.Expression.Empty, null,
                        default(CancellationToken), new ProgressSessionProcessingStatusUpdate())
                    .FirstOrDefault();
            }

            throw new NotImplementedException("Unhandled SessionLoadRequestContext");
        }

        public bool PromoteToPrimary(SessionKey sessionKey)
        {
            // The composite decides whether promotion is possible; on null nothing local changes
            // and false is returned.
            if (compositeSession.PromoteToPrimary(sessionKey) == null)
            {
                return false;
            }

            lock (sessionsLock)
            {
                var index = 0;
                // Moves the matching adapter to index 0 and stops straight after the change, so
                // the list is not enumerated once modified. Example: with [A, B, C] and C
                // promoted, the list becomes [C, A, B].
                while (index < sessionAdapters.Count)
                {
                    var session = sessionAdapters[index++];
                    if (session.Key == sessionKey)
                    {
                        sessionAdapters.Remove(session);
                        sessionAdapters.Insert(0, session);
                        break;
                    }
                }
            }
            // Rebuilds laps and markers for the new primary and raises SessionStateChanged and
            // PrimarySessionChanged.
            SyncWithUnderlyingCompositeSession();

            return true;
        }

        public void RemoveSession(SessionKey sessionKey)
        {
            // Removed from the composite first, then every local adapter with that key, so the
            // rebuild that follows sees both sides without it.
            compositeSession.Remove(sessionKey);

            lock (sessionsLock)
            {
                sessionAdapters.RemoveAll(s => s.Key == sessionKey);
            }

            SyncWithUnderlyingCompositeSession();
        }

        public void SetDefaultSessionStartTimeOffset(long masterSessionStartTime)
        {
            compositeSession.SetDefaultSessionStartTimeOffset(masterSessionStartTime);
        }

        public void SetOffsetValue(double value)
        {
            // Refreshes the CurrentOffset wrapper after the composite takes the new value. The
            // long overload below does the same.
            compositeSession.SetOffsetValue(value);
            SyncOffset();
        }

        public void SetOffsetValue(long value)
        {
            compositeSession.SetOffsetValue(value);
            SyncOffset();
        }

        public ICompositePdaAdapter CreateParameterDataAccess(string identifier)
        {
            try
            {
                var result = compositeSession.CreateParameterDataAccess(identifier);
                // A result that lacks the requested identifier is treated like no result, and the
                // caller gets null.
                if (result == null || result.ParameterIdentifier == null || !result.ParameterIdentifier.Contains(identifier))
                {
                    return null;
                }
                return new CompositePdaAdapter(result, atlasMetrics, logger, timestampService);
            }
            catch (FileSessionNotExistsException ex)
            {
                // Display statusbar message about missing file
                signalBus.SendStatusMessage($"The original ssn file is not found in the original path. Please restore it in {ex.FileName}",
                    StatusMessageState.Error);
                // A missing session file and a missing loader are reported on the status bar; any
                // other failure is only logged. Every failure path returns null instead of
                // throwing.
                return null;
            }
            catch (SessionLoaderNotExistsException ex)
            {
                signalBus.SendStatusMessage($"No loaders found for the specific file {ex.FileName}", StatusMessageState.Error);
                return null;
            }
            catch (Exception)
            {
                logger.Error("Composite Session Adapter: {0} Unable to create composite PDA for parameter: {1}", InstanceIdentifier, identifier);
                return null;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            logger.Trace("Disposing Composite Session Adapter: {0}", InstanceIdentifier);

            // Unsubscribing comes before clearing, so no handler can run a rebuild against emptied
            // collections. The composite is disposed last because this adapter owns it.
            UnregisterEventHandlers();
            UnregisterSessionAdapterEventHandlers();
            ClearCollections();
            compositeSession.Dispose();
        }

        private void ClearCollections()
        {
            // Laps and Conversions are given new empty instances, so references handed out earlier
            // still point to the old collections.
            Laps = new List<ILapAdapter>();
            Conversions = new Dictionary<string, IConversionAdapter>();

            lock (sessionsLock)
            {
                sessionAdapters.ClearAndTrimExcess();
            }
        }

        /// <summary>
        /// Maps the underlying compare mode onto the API enum by name, except SummaryAlignedLap,
        /// which becomes StartGridLaps. Any value not listed throws ArgumentException.
        /// </summary>
        private static SessionCompareMode ConvertFromSqlRaceSessionCompareMode(MESL.SqlRace.Domain.SessionCompareMode sessionCompareMode)
        {
            switch (sessionCompareMode)
            {
                case MESL.SqlRace.Domain.SessionCompareMode.Fastest:
                    return SessionCompareMode.Fastest;
                case MESL.SqlRace.Domain.SessionCompareMode.Specific:
                    return SessionCompareMode.Specific;
                case MESL.SqlRace.Domain.SessionCompareMode.Average:
                    return SessionCompareMode.Average;
                case MESL.SqlRace.Domain.SessionCompareMode.Automatic:
                    return SessionCompareMode.Automatic;
                case MESL.SqlRace.Domain.SessionCompareMode.None:
                    return SessionCompareMode.None;
                case MESL.SqlRace.Domain.SessionCompareMode.Overlay:
                    return SessionCompareMode.Overlay;
                case MESL.SqlRace.Domain.SessionCompareMode.Delta:
                    return SessionCompareMode.Delta;
                case MESL.SqlRace.Domain.SessionCompareMode.SummaryAlignedLap:
                    return SessionCompareMode.StartGridLaps;
            }

            throw new ArgumentException("An unsupported session compare mode is provided");
        }

        private void HandleCompositeSessionStateChanged(object sender, SessionStatusChangedEventArgs e)
        {
            // Reports the adapter's overall State together with the key of the session named in
            // the underlying event.
            SessionStateChanged?.Invoke(this, new SessionStateChangedEventArgs(State, e.SessionKey));
        }

        private void HandleNewFastestLap(object sender, MESL.SqlRace.Domain.Collections.LapEventArgs eventArgs)
        {
            // Wraps the underlying lap in a LapAdapter and then in a Lap, so that subscribers see
            // only API types.
            var lap = new Lap(new LapAdapter(eventArgs.Lap));
            logger.Trace("CompositeSessionAdapter: New Fastest Lap is: {0}", lap.Number);
            var e = new NewFastestLapEventArgs(eventArgs.SessionKey, lap);
            NewFastestLap?.Invoke(this, e);
        }

        private void HandleSessionAdapterConfigurationProcessed(object sender, IdentifierEventArgs<SessionIdentifier> e)
        {
            // Now we should have all the primary session conversions, so squirt them into the composite session.
            ProcessConversions();
        }

        /// <summary>
        /// Markers are rebuilt along with laps, and LapCompleted carries the composite's key rather
        /// than the key of the session that raised the event.
        /// </summary>
        private void HandleSessionAdapterLapChanged(object sender, ObjectEventArgs<ILapAdapter> eventArgs)
        {
            RebuildLaps();
            RebuildMarkers();
            logger.Trace("Composite Session Adapter {0}: received new completed lap. Lap count: {1}", InstanceIdentifier, Laps.Count);
            NotifyLapCompleted(compositeSession.Key);
        }

        private void HandleSessionDetailChanged(object sender, MESL.SqlRace.Domain.SessionDetailChangedEventArgs e)
        {
            // A null detail value stays null rather than becoming a string.
            SessionDetailChanged?.Invoke(this, new Api.Data.Sessions.SessionDetailChangedEventArgs(e.SessionKey, e.SessionDetailItem.Key, e.SessionDetailItem.Value?.ToString()));
        }

        private void HandleSessionNotAvailableOccurred(object sender, MESL.SqlRace.Domain.SessionNotAvailableEventArgs e)
        {
            SessionNotAvailable?.Invoke(this, new Api.Data.Sessions.SessionNotAvailableEventArgs(e.SessionKey));
        }

        /// <summary>
        /// Picks a loader by context type. Every exception, including the one for an unhandled
        /// context, is rethrown wrapped in LoadSessionException.
        /// </summary>
        private ISessionAdapter LoadSessionAdapter(SessionKey sessionKey, ISessionLoadRequestContext context, IList<string> parametersToLoad)
        {
            try
            {
                logger.Trace("Composite Session Adapter {0}: load session adapter. sessionKey:{1} connectionString:{2}", InstanceIdentifier,
                    sessionKey, context);

                var serviceContext = context as ServiceSessionLoadRequestContext;
                if (serviceContext != null)
                {
                    var loadTask =
                        sessionManagerAdapter.LoadServiceSessionAsync(serviceContext.Uri, serviceContext.WebSocketUri,
                            serviceContext.Identity, sessionKey, parametersToLoad, serviceContext.AssociateIdentities);
                    // Blocks on the asynchronous service load, and LoadSession calls this method
                    // while holding sessionsLock.
                    return loadTask.Result;
                }

                var databaseContext = context as DatabaseSessionLoadRequestContext;
                if (databaseContext != null)
                {
                    // Associate connection strings are used only when they are present and match
                    // the associate keys one to one. Example: two keys with two strings take the
                    // first overload, while two keys with one string drop the strings and take the
                    // second.
                    if (databaseContext.AssociateConnectionStrings != null && databaseContext.AssociateConnectionStrings.Count() ==
                        databaseContext.AssociateKeys.Count())
                    {
                        return sessionManagerAdapter.Load(sessionKey, databaseContext.ConnectionString, parametersToLoad,
                            databaseContext.AssociateKeys.ToList(), databaseContext.AssociateConnectionStrings.ToList());
                    }
                    return sessionManagerAdapter.Load(sessionKey, databaseContext.ConnectionString, parametersToLoad,
                        databaseContext.AssociateKeys.ToList());
                }

                var fileContext = context as FileSessionLoadRequestContext;
                if (fileContext != null)
                {
                    var clientSession = fileSessionManagerAdapter.Load(fileContext.Path, fileContext.AssociateSessionPaths);
                    if (clientSession == null)
                    {
                        // A null client session from the file loader is treated as a load failure.
                        throw new LoadSessionException($"File Session {fileContext.Path} cannot be loaded.");
                    }
                    return sessionManagerAdapter.CreateSessionAdapter(clientSession, parametersToLoad);
                }

                throw new NotImplementedException("Unhandled SessionLoadRequestContext");
            }
            catch (Exception ex)
            {
                throw new LoadSessionException(ex);
            }
        }
        private void NotifyLapCompleted(CompositeSessionKey compositeSessionKey)
        {
            LapCompleted?.Invoke(this, new IdentifierEventArgs<CompositeSessionKey>(compositeSessionKey));
        }

        /// <summary>
        /// Merges conversions with the primary session's adapter taking priority. Non-primary
        /// adapters then add only names not yet present, in list order.
        /// </summary>
        private void ProcessConversions()
        {
            // Add all the session adapter conversions to our list of conversions
            List<ISessionAdapter> sessionAdapterCopies;
            lock (sessionsLock)
            {
                sessionAdapterCopies = sessionAdapters.ToList();
            }
            var primarySession = compositeSession.PrimarySession;
            // The primary's adapter is found with IsAdapterFor rather than by list position.
            var primarySessionAdapter = primarySession != null ? sessionAdapterCopies.FirstOrDefault(session => session.IsAdapterFor(primarySession)) : null;
            IDictionary<string, IConversionAdapter> newConversions = new Dictionary<string, IConversionAdapter>(primarySessionAdapter?.Conversions.Count ?? 0);
            if (primarySessionAdapter != null)
            {
                foreach (var keyValuePair in primarySessionAdapter.Conversions)
                {
                    newConversions.Add(keyValuePair);
                }
                // The Where clause is evaluated lazily against the dictionary as it grows, so
                // duplicate names among non-primary adapters are also skipped and Add never
                // throws. Example: primary has X, while another adapter has X and Y, so the result
                // is X from the primary and Y from the other adapter.
                foreach (var keyValuePair in sessionAdapterCopies.Where(session => session.InstanceIdentifier != primarySessionAdapter.InstanceIdentifier)
                             .SelectMany(session => session.Conversions).Where(conversion => !newConversions.ContainsKey(conversion.Key)))
                {
                    newConversions.Add(keyValuePair);
                }
            }
            else
            {
                // With no primary adapter, the first adapter in list order that has a given name
                // supplies it.
                foreach(var keyValuePair in sessionAdapterCopies.SelectMany(session => session.Conversions).Where(conversion => !newConversions.ContainsKey(conversion.Key)))
                {
                    newConversions.Add(keyValuePair);
                }
            }

            // Wrapped read-only and published in one assignment.
            Conversions = new ReadOnlyDictionary<string, IConversionAdapter>(newConversions);
        }

        private void RebuildLaps()
        {
            List<ISessionAdapter> sessionAdapterCopies;
            lock (sessionsLock)
            {
                // Sessions listed as associates of another adapter are excluded, so only top-level
                // sessions contribute laps.
                var associatedKeys = sessionAdapters.SelectMany(x => x.Associates).ToHashSet();
                sessionAdapterCopies = sessionAdapters.Where(x => !associatedKeys.Contains(x.Key)).ToList();
            }

            if (CompositeSessionMode == CompositeSessionMode.AppendedLaps)
            {
                // In appended mode the laps come from AppendLaps over the remaining adapters.
                Laps = sessionAdapterCopies.AppendLaps();
                return;
            }

            var primarySession = compositeSession.PrimarySession;
            if (primarySession != null && sessionAdapterCopies.Any())
            {
                // In linked mode the laps are a copy of the primary session's adapter laps. The
                // result is empty when there is no primary session or no remaining adapter.
                Laps = sessionAdapterCopies.First(x => x.Key == primarySession.Key).Laps.ToList();
            }
            else
            {
                Laps = new List<ILapAdapter>();
            }
        }

        private void RebuildMarkers()
        {
            IEnumerable<(IMarker, SessionKey)> markerRebuildObtainedFromSessions;
            lock (sessionsLock)
            {
                // Unlike RebuildLaps, this uses every adapter, associates included. In linked mode
                // only the front adapter's markers are taken, each paired with that adapter's key.
                if (CompositeSessionMode == CompositeSessionMode.AppendedLaps)
                {
                    markerRebuildObtainedFromSessions = sessionAdapters.AppendMarkers();
                }
                else
                {
                    var firstSession = sessionAdapters.FirstOrDefault();
                    markerRebuildObtainedFromSessions = firstSession == null
                        ? Enumerable.Empty<(IMarker, SessionKey)>()
                        : firstSession.Markers.Select(s => (s, firstSession.Key));
                }
            }

            lock (markersLock)
            {
                // Materialized into a new list and swapped in under markersLock, which pairs with
                // the copy taken by the Markers getter.
                markers = markerRebuildObtainedFromSessions.ToList();
            }
        }

        /// <summary>
        /// The four subscriptions must stay in step with UnregisterEventHandlers, or a disposed
        /// adapter would keep receiving events.
        /// </summary>
        private void RegisterEventHandlers()
        {
            compositeSession.NewFastestLap += HandleNewFastestLap;
            compositeSession.SessionStatusChangedEventOccurred += HandleCompositeSessionStateChanged;
            compositeSession.SessionDetailChangedEventOccurred += HandleSessionDetailChanged;
            compositeSession.SessionNotAvailableEventOccurred += HandleSessionNotAvailableOccurred;
        }

        /// <summary>
        /// Every handler added here is removed again in UnregisterSessionAdapterEventHandlers
        /// during disposal.
        /// </summary>
        private void RegisterSessionAdapterEventHandlers(ISessionAdapter sessionAdapter)
        {
            sessionAdapter.LapChanged += HandleSessionAdapterLapChanged;
            sessionAdapter.ConfigurationProcessed += HandleSessionAdapterConfigurationProcessed;
            sessionAdapter.MarkerAdded += HandleSessionAdapterMarkerAdded;
        }

        private void SyncOffset()
        {
            // Takes a new wrapper of the composite's offset each time, rather than updating an
            // existing one.
            CurrentOffset = new PdaCurrentPositionAdapter(compositeSession.CurrentOffset);
        }

        /// <summary>
        /// Laps are rebuilt before markers. The state and primary-session events are raised only
        /// while a primary session exists, so removing the last session raises none.
        /// </summary>
        private void SyncWithUnderlyingCompositeSession()
        {
            RebuildLaps();
            RebuildMarkers();
            if (compositeSession.PrimarySession != null)
            {
                SessionStateChanged?.Invoke(this, new SessionStateChangedEventArgs(State, compositeSession.PrimarySession.Key));
                PrimarySessionChanged?.Invoke(this, new PrimarySessionChangedEventArgs(compositeSession.PrimarySession.Key));
            }
        }

        private void UnregisterEventHandlers()
        {
            compositeSession.NewFastestLap -= HandleNewFastestLap;
            compositeSession.SessionStatusChangedEventOccurred -= HandleCompositeSessionStateChanged;
            compositeSession.SessionDetailChangedEventOccurred -= HandleSessionDetailChanged;
            compositeSession.SessionNotAvailableEventOccurred -= HandleSessionNotAvailableOccurred;
        }

        private void UnregisterSessionAdapterEventHandlers()
        {
            List<ISessionAdapter> sessionAdapterCopies;
            lock (sessionsLock)
            {
                // Works on a copy, so handlers are detached without holding sessionsLock.
                sessionAdapterCopies = sessionAdapters.ToList();
            }
            foreach (var sessionAdapter in sessionAdapterCopies)
            {
                sessionAdapter.LapChanged -= HandleSessionAdapterLapChanged;
                sessionAdapter.ConfigurationProcessed -= HandleSessionAdapterConfigurationProcessed;
                sessionAdapter.MarkerAdded -= HandleSessionAdapterMarkerAdded;
            }
        }

        /// <summary>
        /// A new marker changes only the markers, so laps are left as they are.
        /// </summary>
        private void HandleSessionAdapterMarkerAdded(object sender, EventArgs e)
        {
            RebuildMarkers();
        }
    }
}
