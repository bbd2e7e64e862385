using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Interfaces.Data.Adapters
{
    /// <summary>
    /// Adapter over a single lap containing key information about the lap.
    /// </summary>
    interface ILapAdapter
    {
        /// <summary>
        /// Null while the lap has no end, for example while it is still in progress.
        /// </summary>
        long? EndTime { get; set; }
        /// <summary>
        /// A string identifier, kept apart from the numeric LapId taken from the database.
        /// </summary>
        string Identifier { get; }
        /// <summary>
        /// Settable, so a newer fastest lap can clear this flag on the lap that held it.
        /// </summary>
        bool IsFastestLap { get; set; }
        /// <summary>
        /// Corresponds to LAP_NUMBER_FASTEST_LAP
        /// </summary>
        bool IsSignificantLap { get; }
        /// <summary>
        /// Identifier (primary key) in the session (database) of the row in the Laps table which this adapter represents.
        /// </summary>
        int LapId { get; }
        /// <summary>
        /// Duration of this lap in milliseconds.
        /// </summary>
        long LapTime { get; }
        /// <summary>
        /// Name (absolute index) of this lap.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Index of this lap relative to the session in which it is found.
        /// </summary>
        short Number { get; }
        /// <summary>
        /// Unique identifier of the session in which this lap is found.
        /// </summary>
        SessionKey SessionKey { get; }
        /// <summary>
        /// Settable, unlike most members, so lap bounds can be changed after the adapter is
        /// created.
        /// </summary>
        long StartTime { get; set; }
        /// <summary>
        /// Source that triggered the lap, held as a raw byte.
        /// </summary>
        byte TriggerSource { get; }
    }
}
