using System;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Properties;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Sessions
{
    internal class SessionReferenceService : ISessionReferenceService
    {
        private readonly IFileSystemProvider fileSystemProvider;

        public SessionReferenceService(IFileSystemProvider fileSystemProvider)
        {
            this.fileSystemProvider = fileSystemProvider;
        }

        /// <summary>
        /// Get a session reference string from a session object. A session reference string identifies a location on the timeline of a specific session. A session may be active or not active, may be already loaded or available in a file.
        /// </summary>
        public bool TryGetSessionReferenceString(ICompositeSessionController session, out string sessionReferenceString)
        {
            var sessionLocationElement = GetSessionLocationElementFromSessionSummary(session.SessionSummary);
            // No usable location means the session cannot be referenced, so the output is set to
            // empty and false is returned.
            if (sessionLocationElement.Equals(string.Empty))
            {
                sessionReferenceString = string.Empty;
                return false;
            }
            // Point and timebase are in nanoseconds; dividing by 1e9 and rounding to three places
            // gives seconds to the millisecond, e.g. a 2,500,000,000 ns gap gives 2.5.
            var secondsBefore = Math.Round((session.Point - session.Timebase.Start) / 1000000000.0, 3);
            var secondsAfter = Math.Round((session.Timebase.End - session.Point) / 1000000000.0, 3);

            // Format is "location, time, secondsBefore, secondsAfter". Invariant culture keeps the
            // decimal point a dot, since the parser splits on commas.
            sessionReferenceString = sessionLocationElement + ", " + session.Point.ToTimeString(3) + ", " + secondsBefore.ToString(CultureInfo.InvariantCulture) + ", " + secondsAfter.ToString(CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Get a session reference from a session reference string.
        /// </summary>
        public bool TryParseSessionReference(string sessionReferenceText, ISignalBus signalBus, out SessionReference sessionReference)
        {
            sessionReference = null;

            // Splits on every comma, so a location or time that itself contains a comma yields
            // more than four parts and is rejected.
            var splitted = sessionReferenceText.Split(',');
            // Check the number of elements
            if (splitted.Length != 4)
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidNumberOfElements);
                return false;
            }

            var cursorMarkerPoint = splitted[1].Trim();
            var secondsBefore = splitted[2].Trim();
            var secondsAfter = splitted[3].Trim();

            // Check the cursor point
            DateTime tod;
            if (!DateTime.TryParse(cursorMarkerPoint, CultureInfo.InvariantCulture, DateTimeStyles.None, out tod))
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidCursorPointElement);
                return false;
            }

            // Check the seconds before
            double secondsBeforeD;
            if (!double.TryParse(secondsBefore, NumberStyles.Any, CultureInfo.InvariantCulture, out secondsBeforeD))
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidSecondsBeforeElement);
                return false;
            }

            // Check the seconds after
            double secondsAfterD;
            if (!double.TryParse(secondsAfter, NumberStyles.Any, CultureInfo.InvariantCulture, out secondsAfterD))
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidSecondsAfterElement);
                return false;
            }

            // All times are made relative to midnight of the current day, so the reference keeps
            // only time of day; a date in the string is dropped by this subtraction.
            var dayStart = DateTime.Today.ToNanoseconds();
            var markerPoint = tod.ToNanoseconds() - dayStart;
            // Start and end come from the cursor time minus the seconds before and plus the
            // seconds after, e.g. 10:00:05 with 5 and 3 gives 10:00:00 to 10:00:08.
            var start = tod.AddSeconds(-1.0 * secondsBeforeD).ToNanoseconds() - dayStart;
            var end = tod.AddSeconds(secondsAfterD).ToNanoseconds() - dayStart;

            // The location is lower-cased before the file check and kept lower-cased in the
            // resulting reference.
            var filenameOrExperimentId = splitted[0].ToLower().Trim();
            // Window capture app scenario
            if (fileSystemProvider.FileExists(filenameOrExperimentId))
            {
                sessionReference = new SessionReference(SessionType.WindowCapture, sessionReferenceText, markerPoint, start, end, filenameOrExperimentId, Guid.Empty);
                return true;
            }

            // Live session playback scenario
            if (!filenameOrExperimentId.Contains("\\"))
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseFailed);
                return false;
            }

            // The text after the last backslash must be a GUID experiment id; the part before it
            // is the file path or server and database.
            if (!Guid.TryParse(filenameOrExperimentId.Substring(filenameOrExperimentId.LastIndexOf("\\", StringComparison.Ordinal) + 1), out var experimentID))
            {
                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidFileOrSessionIdentifier);
                return false;
            }

            var sessionPath = filenameOrExperimentId.Substring(0, filenameOrExperimentId.LastIndexOf("\\", StringComparison.Ordinal));
            // Open session scenario
            if (sessionPath.EndsWith(".ssn2", StringComparison.OrdinalIgnoreCase) || sessionPath.EndsWith(".ssndb", StringComparison.OrdinalIgnoreCase))
            {
                // This was a session stored in a file and opened up on desktop or in the cloud
                if (fileSystemProvider.FileExists(sessionPath))
                {
                    sessionReference = new SessionReference(SessionType.OpenSessionFile, sessionReferenceText, markerPoint, start, end, sessionPath, experimentID);
                    return true;
                }

                signalBus?.SendErrorMessage(Resources.SessionReferenceParseInvalidSsn2Location);
                return false;
            }

            // Live session
            sessionReference = new SessionReference(SessionType.DatabaseSession, sessionReferenceText, markerPoint, start, end, sessionPath, experimentID);
            return true;
        }

        /// <summary>
        /// Composes a location for a session. If this is a file session, then the file path is returned.
        /// If it is a session in a session file database, then return is something like:
        /// filepath\experimentid
        /// If it is a database session, then return is something like:
        /// server#database\experimentid
        /// server\experimentid (multi-database scenario)
        /// </summary>
        /// <param name="sessionSummary"></param>
        /// <returns></returns>
        private static string GetSessionLocationElementFromSessionSummary(ISessionSummary sessionSummary)
        {
            if (sessionSummary == null)
            {
                return string.Empty;
            }

            // A file session is referenced by its path alone, with no experiment id.
            if (sessionSummary.FileSessionPath != null && !sessionSummary.FileSessionPath.Equals(string.Empty))
            {
                return sessionSummary.FileSessionPath;
            }

            // it's not a file session then
            const string dataSourcePrefix = "Data Source=";
            const string serverPrefix = "server=";
            var connectionElements = sessionSummary.ConnectionString.Split(';');
            // A connection string whose second element is a Data Source ending in .ssn2 or .ssndb
            // gives "filepath\key".
            if (connectionElements.Length > 1 && connectionElements[1].StartsWith(dataSourcePrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (connectionElements[1].EndsWith(".ssn2", StringComparison.OrdinalIgnoreCase) || connectionElements[1].EndsWith(".ssndb", StringComparison.OrdinalIgnoreCase))
                {
                    return connectionElements[1].Substring(dataSourcePrefix.Length) + "\\" + sessionSummary.Key.ToString();
                }
            }

            if (connectionElements.Length != 0 && connectionElements[0].StartsWith(serverPrefix, StringComparison.OrdinalIgnoreCase))
            {
                if (connectionElements.Length > 1)
                {
                    if (connectionElements[1].StartsWith("database=", StringComparison.OrdinalIgnoreCase) || connectionElements[1].StartsWith("initial catalog=", StringComparison.OrdinalIgnoreCase))
                    {
                        // Produces "server#database\key"; the database name is everything after
                        // the first '=' in the second element.
                        return connectionElements[0].Substring(serverPrefix.Length) + "#" + connectionElements[1].Substring(connectionElements[1].IndexOf('=') + 1) + "\\" + sessionSummary.Key.ToString();
                    }
                }

                // With no database element, only "server\key" is produced.
                return connectionElements[0].Substring(serverPrefix.Length) + "\\" + sessionSummary.Key.ToString();
            }

            return string.Empty;
        }
    }
}
