using RENVINIX.Atlas.Api.Data.Sessions;
using System;
using System.Globalization;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    /// <summary>
    /// Provides session source types.
    /// </summary>
    public class SessionSourceTypeProvider : ISessionSourceTypeProvider
    {
        /// <summary>
        /// Provides the session source type of a session.
        /// </summary>
        /// <param name="sessionSummary">The session whose source type is to be determined.</param>
        /// <returns>The source type of a session.</returns>
        public SessionSourceType Provide(ISessionSummary sessionSummary)
        {
            // With no connection string, only a path ending in "ssn" counts as a file session; the
            // check is case-insensitive, so "X.SSN" also matches.
            var connectionString = sessionSummary.ConnectionString;
            var filePath = sessionSummary.FileSessionPath;

            if (string.IsNullOrEmpty(connectionString))
            {
                if (!string.IsNullOrEmpty(filePath) && filePath.EndsWith(@"ssn", false, CultureInfo.InvariantCulture))
                {
                    return SessionSourceType.File;
                }
            }
            else if (!string.IsNullOrEmpty(filePath))
            {
                if (filePath.EndsWith(@"ssndb", false, CultureInfo.InvariantCulture))
                {
                    return SessionSourceType.Database;
                }
                else if (filePath.EndsWith(@"ssn2", false, CultureInfo.InvariantCulture))
                {
                    return SessionSourceType.DatabaseFile;
                }
            }
            else
            {
                return SessionSourceType.LiveAssociate;
            }

            // Reached for an empty path with no connection string, or for a path whose ending
            // matches none of the checks above.
            return SessionSourceType.Unknown;
        }
    }
}
