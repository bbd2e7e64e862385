// Working replacement for the session-data library: composite sessions, containers and their compare modes.
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MESL.SqlRace.Domain.Collections;
    using SELNEVO.Core;

    public class PdaCurrentPosition
    {
        public PdaCurrentPosition(long? value)
        {
            this.HasValue = value.HasValue;
            this.LongValue = value ?? 0;
            this.DoubleValue = value ?? 0;
        }

        public bool HasValue { get; }

        public long LongValue { get; }

        public double DoubleValue { get; }
    }

    public class CompareSessionMode
    {
        public CompareSessionMode(SessionCompareMode compareMode, Lap comparisonLap, SessionKey comparisonLapSessionKey)
        {
            this.CompareMode = compareMode;
            this.ComparisonLap = comparisonLap;
            this.ComparisonLapSessionKey = comparisonLapSessionKey;
        }

        public SessionCompareMode CompareMode { get; }

        public Lap ComparisonLap { get; }

        public SessionKey ComparisonLapSessionKey { get; }
    }

    /// <summary>
    /// Sessions shown as one: their data is merged on one time line, shifted by the composite's
    /// offset and, for a lap compare with auto-fit, stretched so the compared lap fits the reference lap.
    /// </summary>
    public class CompositeSession : IDisposable
    {
        private readonly object sync = new object();
        private readonly List<IClientSession> clientSessions = new List<IClientSession>();
        private long? offset;
        private (long Start, long End, long ReferenceStart, long ReferenceEnd)? fit;

        public CompositeSession(CompositeSessionKey key, string name, CompositeSessionMode mode)
        {
            this.Key = key;
            this.Name = name;
            this.Mode = mode;
            this.CompareSessionMode = new CompareSessionMode(SessionCompareMode.None, null, SessionKey.Empty);
        }

        public event EventHandler<LapEventArgs> NewFastestLap;

        public event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        public event EventHandler<SessionDetailChangedEventArgs> SessionDetailChangedEventOccurred;

        public event EventHandler<SessionNotAvailableEventArgs> SessionNotAvailableEventOccurred;

        public event EventHandler<CompositeSessionEventArgs> SessionAdded;

        internal event EventHandler OffsetChanged;

        public CompositeSessionKey Key { get; }

        public string Name { get; }

        public CompositeSessionMode Mode { get; set; }

        public bool Enabled { get; internal set; } = true;

        public bool AutoFitLaps { get; internal set; }

        /// <summary>The largest relative change of lap length that auto-fit stretches (0.1 = 10 %).</summary>
        public double AutoFitLimit { get; internal set; } = 0.1;

        public CompareSessionMode CompareSessionMode { get; internal set; }

        public IList<Session> Sessions
        {
            get
            {
                lock (this.sync)
                {
                    return this.clientSessions.Select(c => c.Session).ToList();
                }
            }
        }

        public Session PrimarySession => this.Sessions.FirstOrDefault();

        public DateTime SessionEpochDate => this.PrimarySession?.EpochDate ?? DateTime.MinValue;

        public SessionState State => this.PrimarySession?.State ?? SessionState.Unknown;

        /// <summary>The earliest data time on the composite's time line; long.MaxValue when it has none.</summary>
        public long StartTime
        {
            get
            {
                var starts = this.Sessions.Where(s => s.StartTime != long.MaxValue).Select(s => this.ToCompositeTime(s.StartTime)).ToList();
                return starts.Count == 0 ? long.MaxValue : starts.Min();
            }
        }

        /// <summary>The latest data time on the composite's time line; long.MinValue when it has none.</summary>
        public long EndTime
        {
            get
            {
                var ends = this.Sessions.Where(s => s.EndTime != long.MinValue).Select(s => this.ToCompositeTime(s.EndTime)).ToList();
                return ends.Count == 0 ? long.MinValue : ends.Max();
            }
        }

        public PdaCurrentPosition CurrentOffset => new PdaCurrentPosition(this.offset);

        public void Add(IClientSession clientSession)
        {
            lock (this.sync)
            {
                if (this.clientSessions.Any(c => c.Session.Key == clientSession.Session.Key))
                {
                    return;
                }

                this.clientSessions.Add(clientSession);
            }

            var session = clientSession.Session;
            session.NewFastestLap += this.OnNewFastestLap;
            session.SessionStatusChangedEventOccurred += this.OnSessionStatusChanged;
            session.SessionDetailChangedEventOccurred += this.OnSessionDetailChanged;
            session.SessionNotAvailableEventOccurred += this.OnSessionNotAvailable;
            this.SessionAdded?.Invoke(this, new CompositeSessionEventArgs(this.Key, session.Key));
        }

        public void Remove(SessionKey sessionKey)
        {
            IClientSession removed;
            lock (this.sync)
            {
                removed = this.clientSessions.FirstOrDefault(c => c.Session.Key == sessionKey);
                if (removed == null)
                {
                    return;
                }

                this.clientSessions.Remove(removed);
            }

            this.Detach(removed.Session);
        }

        /// <summary>Makes the session the composite's first; returns it, or null when the composite does not hold it.</summary>
        public Session PromoteToPrimary(SessionKey sessionKey)
        {
            lock (this.sync)
            {
                var client = this.clientSessions.FirstOrDefault(c => c.Session.Key == sessionKey);
                if (client == null)
                {
                    return null;
                }

                this.clientSessions.Remove(client);
                this.clientSessions.Insert(0, client);
                return client.Session;
            }
        }

        /// <summary>Shifts the composite so that its data starts where the master session starts.</summary>
        public void SetDefaultSessionStartTimeOffset(long masterSessionStartTime)
        {
            var start = this.Sessions.Where(s => s.StartTime != long.MaxValue).Select(s => s.StartTime).DefaultIfEmpty(long.MaxValue).Min();
            this.SetOffsetValue(start == long.MaxValue ? 0 : masterSessionStartTime - start);
        }

        public void SetOffsetValue(long value)
        {
            this.offset = value;
            this.OffsetChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetOffsetValue(double value) => this.SetOffsetValue((long)Math.Round(value));

        public ICompositeParameterDataAccess CreateParameterDataAccess(string identifier)
        {
            var sessions = this.Sessions;
            if (sessions.Count == 0)
            {
                return null;
            }

            foreach (var session in sessions)
            {
                session.LoadConfiguration();
            }

            return sessions.Any(s => s.GetParameterOrDefault(identifier) != null) ? new CompositeParameterDataAccess(this, identifier) : null;
        }

        /// <summary>Maps a session time onto the composite's time line.</summary>
        public long ToCompositeTime(long sessionTime)
        {
            var lapFit = this.fit;
            if (lapFit.HasValue && this.AutoFitLaps && sessionTime >= lapFit.Value.Start && sessionTime <= lapFit.Value.End)
            {
                var (start, end, referenceStart, referenceEnd) = lapFit.Value;
                return referenceStart + (long)Math.Round((sessionTime - start) * ((double)(referenceEnd - referenceStart) / (end - start)));
            }

            return sessionTime + (this.offset ?? 0);
        }

        /// <summary>Maps a time on the composite's time line back to a session time.</summary>
        public long ToSessionTime(long compositeTime)
        {
            var lapFit = this.fit;
            if (lapFit.HasValue && this.AutoFitLaps && compositeTime >= lapFit.Value.ReferenceStart && compositeTime <= lapFit.Value.ReferenceEnd)
            {
                var (start, end, referenceStart, referenceEnd) = lapFit.Value;
                return start + (long)Math.Round((compositeTime - referenceStart) * ((double)(end - start) / (referenceEnd - referenceStart)));
            }

            return compositeTime - (this.offset ?? 0);
        }

        /// <summary>Aligns the comparison lap on the reference lap: the offset moves its start there, and auto-fit stretches it when within the limit.</summary>
        internal void AlignLap(Lap lap, Lap referenceLap)
        {
            this.fit = null;
            if (lap == null || referenceLap == null)
            {
                return;
            }

            this.SetOffsetValue(referenceLap.StartTime - lap.StartTime);
            if (lap.LapTime > 0 && referenceLap.LapTime > 0)
            {
                var change = Math.Abs(1.0 - ((double)referenceLap.LapTime.Value / lap.LapTime.Value));
                if (change <= this.AutoFitLimit)
                {
                    this.fit = (lap.StartTime, lap.EndTime.Value, referenceLap.StartTime, referenceLap.EndTime.Value);
                }
            }
        }

        public Lap FindLap(SessionKey sessionKey, int? lapId)
        {
            var session = this.Sessions.FirstOrDefault(s => s.Key == sessionKey) ?? this.PrimarySession;
            if (session == null)
            {
                return null;
            }

            return lapId.HasValue && lapId.Value != 0
                ? session.LapCollection.FirstOrDefault(l => l.LapId == lapId.Value)
                : session.LapCollection.FastestLap;
        }

        public void Dispose()
        {
            List<IClientSession> sessions;
            lock (this.sync)
            {
                sessions = this.clientSessions.ToList();
                this.clientSessions.Clear();
            }

            foreach (var client in sessions)
            {
                this.Detach(client.Session);
            }
        }

        private void Detach(Session session)
        {
            session.NewFastestLap -= this.OnNewFastestLap;
            session.SessionStatusChangedEventOccurred -= this.OnSessionStatusChanged;
            session.SessionDetailChangedEventOccurred -= this.OnSessionDetailChanged;
            session.SessionNotAvailableEventOccurred -= this.OnSessionNotAvailable;
        }

        private void OnNewFastestLap(object sender, LapEventArgs e) => this.NewFastestLap?.Invoke(this, e);

        private void OnSessionStatusChanged(object sender, SessionStatusChangedEventArgs e) => this.SessionStatusChangedEventOccurred?.Invoke(this, e);

        private void OnSessionDetailChanged(object sender, SessionDetailChangedEventArgs e) => this.SessionDetailChangedEventOccurred?.Invoke(this, e);

        private void OnSessionNotAvailable(object sender, SessionNotAvailableEventArgs e) => this.SessionNotAvailableEventOccurred?.Invoke(this, e);
    }

    /// <summary>The composite sessions of one display: the first is the primary, the others are compared with it.</summary>
    public class CompositeSessionContainer : IDisposable
    {
        private readonly object sync = new object();
        private readonly List<CompositeSession> compositeSessions = new List<CompositeSession>();

        public CompositeSessionContainer(CompositeSessionContainerKey key, string name)
        {
            this.Key = key;
            this.Name = name;
        }

        public CompositeSessionContainerKey Key { get; }

        public string Name { get; }

        public IList<CompositeSession> CompositeSessions
        {
            get
            {
                lock (this.sync)
                {
                    return this.compositeSessions.ToList();
                }
            }
        }

        public CompositeSession PrimaryCompositeSession => this.CompositeSessions.FirstOrDefault();

        public void Add(CompositeSession compositeSession)
        {
            lock (this.sync)
            {
                if (this.compositeSessions.All(c => c.Key != compositeSession.Key))
                {
                    this.compositeSessions.Add(compositeSession);
                }
            }
        }

        public void Remove(CompositeSessionKey compositeSessionKey)
        {
            lock (this.sync)
            {
                this.compositeSessions.RemoveAll(c => c.Key == compositeSessionKey);
            }
        }

        public CompositeSession PromoteToPrimary(CompositeSessionKey compositeSessionKey)
        {
            lock (this.sync)
            {
                var composite = this.compositeSessions.FirstOrDefault(c => c.Key == compositeSessionKey);
                if (composite == null)
                {
                    return null;
                }

                this.compositeSessions.Remove(composite);
                this.compositeSessions.Insert(0, composite);
                return composite;
            }
        }

        public void SetAutoFitLaps(bool autoFit)
        {
            foreach (var composite in this.CompositeSessions)
            {
                composite.AutoFitLaps = autoFit;
            }
        }

        public void SetAutoFitLaps(CompositeSessionKey compositeSessionKey, bool autoFit) => this.Get(compositeSessionKey).AutoFitLaps = autoFit;

        public void SetAutoFitLimit(double autoFitLimit)
        {
            foreach (var composite in this.CompositeSessions)
            {
                composite.AutoFitLimit = autoFitLimit;
            }
        }

        public void SetAutoFitLimit(CompositeSessionKey compositeSessionKey, double autoFitLimit) => this.Get(compositeSessionKey).AutoFitLimit = autoFitLimit;

        public void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled) => this.Get(compositeSessionKey).Enabled = enabled;

        /// <summary>
        /// Sets how a composite session is compared with the primary: a lap mode (fastest, specific,
        /// summary aligned) lines the chosen lap up with the primary's lap of the same number, or its
        /// fastest; the other modes line the sessions up by their start times.
        /// </summary>
        public void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode compareMode, SessionKey sessionKey, int? lapId)
        {
            var composite = this.Get(compositeSessionKey);
            var lap = compareMode is SessionCompareMode.Fastest or SessionCompareMode.Specific or SessionCompareMode.SummaryAlignedLap or SessionCompareMode.Automatic
                ? composite.FindLap(sessionKey, compareMode == SessionCompareMode.Fastest ? null : lapId)
                : null;
            composite.CompareSessionMode = new CompareSessionMode(compareMode, lap, lap?.SessionKey ?? sessionKey);

            var primary = this.PrimaryCompositeSession;
            if (primary == null || ReferenceEquals(primary, composite))
            {
                return;
            }

            if (lap != null)
            {
                var reference = primary.PrimarySession?.LapCollection.FirstOrDefault(l => l.Number == lap.Number) ?? primary.PrimarySession?.LapCollection.FastestLap;
                if (reference != null)
                {
                    composite.AlignLap(lap, new Lap(primary.ToCompositeTime(reference.StartTime), reference.Number, reference.TriggerSource, reference.Name, reference.CountForFastestLap)
                    {
                        EndTime = reference.EndTime.HasValue ? primary.ToCompositeTime(reference.EndTime.Value) : null
                    });
                    return;
                }
            }

            composite.AlignLap(null, null);
            if (primary.StartTime != long.MaxValue)
            {
                composite.SetDefaultSessionStartTimeOffset(primary.StartTime);
            }
        }

        public ICompositeContainerParameterDataAccess CreateParameterDataAccess(IDictionary<CompositeSessionKey, string> parameterIdentifiers, string parameterIdentifierList)
        {
            var accesses = new List<(CompositeSessionKey Key, CompositeParameterDataAccess Access)>();
            foreach (var composite in this.CompositeSessions.Where(c => c.Enabled))
            {
                if (parameterIdentifiers.TryGetValue(composite.Key, out var identifier) &&
                    composite.CreateParameterDataAccess(identifier) is CompositeParameterDataAccess access)
                {
                    accesses.Add((composite.Key, access));
                }
            }

            return accesses.Count == 0 ? null : new CompositeContainerParameterDataAccess(accesses, parameterIdentifierList);
        }

        public void Dispose()
        {
            foreach (var composite in this.CompositeSessions)
            {
                composite.Dispose();
            }

            lock (this.sync)
            {
                this.compositeSessions.Clear();
            }
        }

        private CompositeSession Get(CompositeSessionKey key) =>
            this.CompositeSessions.FirstOrDefault(c => c.Key == key) ?? throw new ArgumentException($"The container holds no composite session {key}.");
    }
}
