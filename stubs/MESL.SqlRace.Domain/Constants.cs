// Working replacement for the session-data library: names the library gives to markers and query fields.
namespace MESL.SqlRace.Domain.Constants
{
    public static class MarkerTypes
    {
        /// <summary>The marker type of the markers that stand for laps.</summary>
        public const string LapTrigger = "lapTrigger";

        /// <summary>The marker type of markers added while a session is shown and not stored.</summary>
        public const string Transient = "transient";
    }

    /// <summary>Summary fields that queries can filter and sort by, besides session items.</summary>
    public static class QueryFields
    {
        public const string Identifier = "Identifier";
        public const string SessionGuid = "SessionGUID";
        public const string SessionKey = "SessionKey";
        public const string LapCount = "LapCount";
        public const string SessionStartDateTime = "SessionStartDateTime";
        public const string TimeOfRecording = "TimeOfRecording";
        public const string SessionType = "SessionType";
        public const string State = "State";
        public const string StartTime = "StartTime";
        public const string EndTime = "EndTime";
        public const string FileSessionPath = "FileSessionPath";
    }
}
