// Stands in for the outside library SELNEVO.RTA.Model (SessionMarker): working replacement.
namespace SELNEVO.RTA.Model
{
    /// <summary>A marked stretch of a session, e.g. a lap. Times are in nanoseconds of the session's day.</summary>
    public sealed class SessionMarker
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public long? StartTime { get; set; }

        public long? EndTime { get; set; }
    }
}
