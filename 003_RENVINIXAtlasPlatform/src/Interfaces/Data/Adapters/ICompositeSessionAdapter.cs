using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Sessions;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Errors;
using RENVINIX.Atlas.Api.Data.ParameterDataAccess;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Search;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Responsible for communication between the Atlas Platform and the SqlRace platform in respect of composite sessions.
    /// A CompositeSessionAdapter is backed by a SqlRace CompositeSession.
    /// </summary>
    interface ICompositeSessionAdapter : IPdaAdapterProvider<ICompositePdaAdapter>, IKeyedEntity<CompositeSessionKey>, ISessionStateProvider, IDisposable
    {
        /// <summary>
        /// Raised when a lap beats the previous fastest lap in this composite session.
        /// </summary>
        event EventHandler<NewFastestLapEventArgs> NewFastestLap;
        /// <summary>
        /// The event arguments carry the key of this composite session.
        /// </summary>
        event EventHandler<IdentifierEventArgs<CompositeSessionKey>> LapCompleted;
        event EventHandler<SessionDetailChangedEventArgs> SessionDetailChanged;
        /// <summary>
        /// Raised when another session becomes primary; Laps reflects the primary session, so
        /// cached laps must be reloaded.
        /// </summary>
        event EventHandler<PrimarySessionChangedEventArgs> PrimarySessionChanged;

        /// <summary>
        /// Whether the fastest lap on this composite session will be automatically displayed on load.
        /// </summary>
        bool AutoFitLaps { get; }
        /// <summary>
        /// The limit, in milliseconds, to consider a lap as the fastest lap for display.
        /// </summary>
        double AutoFitLimit { get; }
        /// <summary>
        /// The Identifier of the lap that will be used for Lap Compare Mode.
        /// </summary>
        int CompareLapId { get; }
        /// <summary>
        /// The number of the leader lap that will be used for Lap Compare Mode.
        /// </summary>
        short CompareLapNumber { get; }
        /// <summary>
        /// The SessionKey of the lap that will be used for Lap Compare Mode.
        /// </summary>
        SessionKey CompareLapSessionKey { get; }
        /// <summary>
        /// Get or Set the current mode of displaying a composite session i.e. Master, Custom, Lap compare or Auto Fit Laps.
        /// </summary>
        CompositeSessionMode CompositeSessionMode { get; set; }
        /// <summary>
        /// Dictionary of conversions that any of the sessions in this composite session contain.
        /// </summary>
        IReadOnlyDictionary<string, IConversionAdapter> Conversions { get; }
        /// <summary>
        /// Current offset of this composite session.
        /// </summary>
        IPdaCurrentPositionAdapter CurrentOffset { get; }
        /// <summary>
        /// Whether this composite session is enabled. 
        /// Use this flag to turn off Composite Session data request execution. 
        /// This is to avoid synchronised axis range change events causing a data request to be made (towards a missing service i.e. in the case of providing for a missing OCS2010 server) when the user has selected a different session active for the same axis group.
        /// This can occur despite the composite session for the non-active session being disabled.
        /// The flag may also apply to other situations where a CompositeSession may be non-active (and/or disabled) for other reasons than OCS2010 not being loaded.
        /// </summary>
        bool Enabled { get; }
        /// <summary>
        /// Unique identifier of this composite session.
        /// GUID generated on creation as fragment_guid
        /// </summary>
        string Identifier { get; }
        /// <summary>
        /// Unique identifier (Container identifier and instance identifier) of this composite session.
        /// </summary>
        CompositeSessionIdentifier InstanceIdentifier { get; }
        /// <summary>
        /// List of laps for the primary session.
        /// </summary>
        IReadOnlyList<ILapAdapter> Laps { get; }
        /// <summary>
        /// List of markers (Tuples of marker and owning session Key) across all the sessions assigned to this composite session.
        /// </summary>
        IImmutableList<(IMarker Marker, SessionKey SessionKey)> Markers { get; } // all markers
        /// <summary>
        /// The mode for viewing laps across sessions (including only displaying laps when the master session is active).
        /// </summary>
        SessionCompareMode SessionCompareMode { get; }
        /// <summary>
        /// date the session started, available only for OCS sessions
        /// </summary>
        DateTime SessionEpochDate { get; }
        /// <summary>
        /// List of all sessions assigned to this composite session.
        /// </summary>
        IReadOnlyList<ISessionAdapter> Sessions { get; }
        /// <summary>
        /// Always the timestamp at which the composite session begins i.e. the start timestamp of the composite session master session.
        /// </summary>
        long StartTime { get; }
        /// <summary>
        /// Unique identifier of the team this composite session is in. 0 indicates a local file.
        /// </summary>
        uint TeamId { get; }
        /// <summary>
        /// Add a marker to a specific session in this composite session.
        /// </summary>
        /// <param name="marker"></param>
        /// <param name="sessionKey"></param>
        void AddOrUpdateMarker(IMarker marker, SessionKey sessionKey);
        /// <summary>
        /// Remove a marker from a specific sesion in this composite session.
        /// </summary>
        /// <param name="marker"></param>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        ISessionAdapter RemoveMarker(IMarker marker, SessionKey sessionKey);
        /// <summary>
        /// Get the fastest lap across all the sessions in this composite session. Corresponds to LAP_NUMBER_FASTEST_LAP.
        /// </summary>
        /// <returns></returns>
        ILapAdapter GetFastestLap();
        /// <summary>
        /// <para>
        /// Load a composite session with parameter data from one of the sessions in this composite session.
        /// <seealso cref="RENVINIX.Atlas.Platform.Interfaces.Data.Adapters.ISessionAdapter.LoadRemainingParameters"/>
        /// </para>
        /// </summary>
        /// <param name="sessionKey">Unique session key of the session in this composite session to load.</param>
        /// <param name="context"></param>
        /// <param name="parametersToLoad">List of parameters to load parameter data for the specified session.</param>
        /// <returns></returns>
        ISessionAdapter LoadSession(SessionKey sessionKey, ISessionLoadRequestContext context, IList<string> parametersToLoad);
        /// <summary>
        /// <para>
        /// Load a composite session without loading any parameters or parameter data in a ISessionAdapter.
        /// </para>
        /// </summary>
        /// <param name="sessionKey">Unique session key of the session in this composite session to load.</param>
        /// <param name="context"></param>
        /// <returns></returns>
        ISessionSummary LoadSessionSummary(SessionKey sessionKey, ISessionLoadRequestContext context);
        /// <summary>
        /// Returns whether the session given by the key became primary.
        /// </summary>
        bool PromoteToPrimary(SessionKey sessionKey);
        /// <summary>
        /// Takes the session given by the key out of this composite session.
        /// </summary>
        void RemoveSession(SessionKey sessionKey);
        /// <summary>
        /// Uses the master session's start time as the default offset for the sessions in the
        /// composite session.
        /// </summary>
        void SetDefaultSessionStartTimeOffset(long masterSessionStartTime);
        /// <summary>
        /// The offset can be given as a long or a double; CurrentOffset reads it back in either
        /// form.
        /// </summary>
        void SetOffsetValue(long value);
        void SetOffsetValue(double value);
    }
}
