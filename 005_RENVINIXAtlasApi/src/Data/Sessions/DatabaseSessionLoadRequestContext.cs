using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Data.Sessions
{
    /// <summary>
    /// Provides a session load request context of type Database.
    /// </summary>
    public sealed class DatabaseSessionLoadRequestContext : ISessionLoadRequestContext
    {
        /// <summary>
        /// Initializes the context.
        /// </summary>
        /// <param name="connectionString">The connection string used to load a hardware session db file.</param>        
        /// <param name="associateSessionKeys">The session keys of non console sessions associated to the context.</param>
        public DatabaseSessionLoadRequestContext(string connectionString,
                                                 IEnumerable<SessionKey> associateSessionKeys = null)
        {
            ConnectionString = connectionString;
            // A null key list becomes an empty sequence, so this constructor never leaves
            // AssociateKeys null. AssociateConnectionStrings is not set here and stays null.
            AssociateKeys = associateSessionKeys ?? Enumerable.Empty<SessionKey>();
        }

        /// <summary>
        /// Initializes the context that loads in session summary info.
        /// </summary>
        /// <param name="sessionSummaryConnectionString">The session summary table in one database file.</param>
        /// <param name="associateSessionConnectionStrings">The db file sources.</param>
        /// <param name="sessionKeys">The session keys of associate sessions.</param>
        public DatabaseSessionLoadRequestContext(string sessionSummaryConnectionString,
                                                 IEnumerable<string> associateSessionConnectionStrings,
                                                 IEnumerable<SessionKey> sessionKeys)
        {
            ConnectionString = sessionSummaryConnectionString;

            // If either associate argument is null, both associate properties are left unset and
            // stay null, even when the other argument was supplied.
            if (associateSessionConnectionStrings == null || sessionKeys == null)
            {
                return;
            }

            // Both sequences are kept as given, without copying, so later changes to the caller's
            // collections show through when they are enumerated.
            AssociateKeys = sessionKeys;
            AssociateConnectionStrings = associateSessionConnectionStrings;
        }

        /// <summary>
        /// The associate session connection strings accociated with this request.
        /// </summary>
        public IEnumerable<string> AssociateConnectionStrings { get; }

        /// <summary>
        /// The connection string of the database file of the primary session.
        /// </summary>
        public string ConnectionString { get; }

        /// <summary>
        /// The session keys of non console sessions associated to the context.
        /// </summary>
        public IEnumerable<SessionKey> AssociateKeys { get; }
    }
}
