using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Client.Platform.Sessions
{
    /// <summary>
    /// Summary of a session
    /// </summary>
    public interface ISessionSummary
    {
        /// <summary>
        /// Connecion to the server
        /// </summary>
        string ConnectionString { get; }

        /// <summary>
        /// End time of the session
        /// </summary>
        long EndTime { get; }

        /// <summary>
        /// Path to the file
        /// </summary>
        string FileSessionPath { get; }

        /// <summary>
        /// Identifier of the session
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Items from the session summary
        /// </summary>
        IDictionary<string, object> Items { get; }

        /// <summary>
        /// Key of the session
        /// </summary>
        SessionKey Key { get; }

        /// <summary>
        /// Lap count of the session
        /// </summary>
        int LapCount { get; }

        /// <summary>
        /// Type of the session.  Either Server or Local
        /// </summary>
        string SessionType { get; }

        /// <summary>
        /// Start time of the session
        /// </summary>
        long StartTime { get; }
    }
}
