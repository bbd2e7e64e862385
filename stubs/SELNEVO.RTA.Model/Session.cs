// Stands in for the outside library SELNEVO.RTA.Model (Session): working replacement.
namespace SELNEVO.RTA.Model
{
    using System;
    using System.Collections.Generic;

    /// <summary>A session as the remote session service describes it.</summary>
    public sealed class Session
    {
        /// <summary>The service's unique name for the session.</summary>
        public string Identity { get; set; }

        /// <summary>The session's display name.</summary>
        public string Identifier { get; set; }

        public SessionState State { get; set; }

        /// <summary>Named session details (driver, car, event and so on).</summary>
        public IDictionary<string, object> Details { get; set; } = new Dictionary<string, object>();

        /// <summary>Marker lists by kind, e.g. "Laps".</summary>
        public IDictionary<string, IList<SessionMarker>> Markers { get; set; } = new Dictionary<string, IList<SessionMarker>>();

        /// <summary>Identities of other versions of this session.</summary>
        public IList<string> Alternates { get; set; } = new List<string>();

        /// <summary>Identities of the sessions associated with this one.</summary>
        public IList<string> Children { get; set; } = new List<string>();

        public string Group { get; set; }

        public string Type { get; set; }

        public string Version { get; set; }

        /// <summary>When the session was recorded.</summary>
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>Time of day of the first data, from midnight of the session's day.</summary>
        public TimeSpan? StartTimestamp { get; set; }

        /// <summary>Time of day of the last data, from midnight of the session's day.</summary>
        public TimeSpan? EndTimestamp { get; set; }
    }
}
