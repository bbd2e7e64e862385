namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// A range between a start and an end timestamp.
    /// </summary>
    interface ITimeRange
    {
        /// <summary>
        /// Both times are timestamps on the same scale as session start times.
        /// </summary>
        long EndTime { get; }
        long StartTime { get; }

        /// <summary>
        /// Tells whether this range falls inside the given bounds.
        /// </summary>
        bool IsWithin(long startTime, long endTime);
    }
}
