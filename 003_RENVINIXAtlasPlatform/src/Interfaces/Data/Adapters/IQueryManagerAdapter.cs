using RENVINIX.Atlas.Api.Search;
using RENVINIX.Atlas.Platform.Interfaces.Data.Sessions;
using SELNEVO.Core;
using System.Collections.Generic;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Provides query mechanisms for searching sessions by database connection inforation. Adapter over Query Manager domain logic.
    /// </summary>
    interface IQueryManagerAdapter
    {
        /// <summary>
        /// Every overload needs a connection string; the others narrow the results by limit and
        /// expression, by keys or by folder.
        /// </summary>
        IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString);

        IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, int resultLimit, Expression expression);

        IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, IEnumerable<SessionKey> keys);

        /// <summary>
        /// Loads the summary of one session.
        /// </summary>
        ISessionSummaryAdapter LoadSessionSummary(string connectionString, SessionKey sessionKey);

        /// <summary>
        /// processSubfolders makes the folder search include subfolders.
        /// </summary>
        IList<ISessionSummaryAdapter> LoadSessionSummaries(string connectionString, string folder, bool processSubfolders);
    }
}
