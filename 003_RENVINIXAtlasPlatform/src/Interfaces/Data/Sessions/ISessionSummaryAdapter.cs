using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Sessions
{
    /// <summary>
    /// Adapts a stored session summary for the platform, exposing its identity, laps, associates
    /// and properties.
    /// </summary>
    internal interface ISessionSummaryAdapter
    {
        /// <summary>
        /// Keys of associated sessions.
        /// </summary>
        IReadOnlyList<SessionKey> AssociateKeys { get; }
        /// <summary>
        /// Detail records for the associated sessions.
        /// </summary>
        IReadOnlyList<IExtendedAssociateDetail> ExtendedAssociates { get; }
        /// <summary>
        /// File path of a file session.
        /// </summary>
        string FileSessionPath { get; }
        /// <summary>
        /// Settable so the identity can be assigned after construction.
        /// </summary>
        string Identifier { get; set; }
        /// <summary>
        /// Settable so the key can be assigned after construction.
        /// </summary>
        SessionKey Key { get; set; }
        /// <summary>
        /// Laps recorded in the session.
        /// </summary>
        IReadOnlyList<ILap> Laps { get; }

        /// <summary>
        /// Properties of this session. May hold site-specific metadata that need
        /// to be synchronized with driven session properties, or may be set up by script
        /// to pass information between scripts.
        /// </summary>
        IDictionary<string, Object> Properties { get; }
        /// <summary>
        /// Removes the named property and reports whether it was present.
        /// </summary>
        bool RemoveValue(string propertyName);
        /// <summary>
        /// The underlying summary this adapter wraps.
        /// </summary>
        MESL.SqlRace.Domain.ISessionSummary SessionSummary { get; }
        /// <summary>
        /// Connection string of the store holding the session.
        /// </summary>
        string GetConnectionString();
        /// <summary>
        /// Adds the property, or overwrites the existing value.
        /// </summary>
        void AddOrUpdateProperty(string propertyName, object propertyValue);
        /// <summary>
        /// Number of recorded laps.
        /// </summary>
        int LapCount { get; }
        /// <summary>
        /// Version of the recorder that wrote the session.
        /// </summary>
        string VersionUsedToRecord { get; }
        /// <summary>
        /// When the session was recorded.
        /// </summary>
        DateTime TimeOfRecording { get; }
        /// <summary>
        /// Display text for the session state.
        /// </summary>
        string StateText { get; }
        /// <summary>
        /// The session state itself.
        /// </summary>
        SessionState State { get; }
        /// <summary>
        /// Session type label.
        /// </summary>
        string SessionType { get; }
        /// <summary>
        /// End of the session, in the same time units as StartTime.
        /// </summary>
        long EndTime { get; }
        /// <summary>
        /// Start of the session.
        /// </summary>
        long StartTime { get; }
    }
}
