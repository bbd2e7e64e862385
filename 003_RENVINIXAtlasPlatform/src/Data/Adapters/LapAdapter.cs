/*
 * Wraps a Lap and copies most of its values into read-only properties at construction, so later
 * changes to the lap do not show through those properties. EndTime and LapId are read live from
 * the lap, and setting EndTime writes back to it. StartTime and IsFastestLap are settable copies
 * held by this adapter alone: changing them leaves the lap untouched.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Extensions;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    using Lap = MESL.SqlRace.Domain.Lap;
    /// <summary>
    /// Adapter for a UDP lap within MESL.SqlRace.Domain.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class LapAdapter: ILapAdapter
    {
        #region Fields

        /// <summary>
        /// Kept for the live EndTime and LapId accessors. Everything else is copied from it in the
        /// constructor.
        /// </summary>
        private readonly Lap lap;

        #endregion

        #region Constructors

        public LapAdapter(Lap lap)
        {
            this.lap = lap;
            // CountForFastestLap is exposed as IsSignificantLap. IsFastestLap itself is not taken
            // from the lap and starts as false.
            IsSignificantLap = lap.CountForFastestLap;
            // A lap without a lap time becomes 0 here rather than null.
            LapTime = lap.LapTime.GetValueOrDefault();
            Name = lap.Name;
            Number = lap.Number;
            // The initial StartTime only. Later assignments to StartTime change this adapter, not
            // the lap.
            StartTime = lap.StartTime;
            TriggerSource = lap.TriggerSource;
            SessionKey = lap.SessionKey;
            // The identifier is computed once. A later change to the lap does not refresh it.
            Identifier = lap.GetIdentifier();
        }

        #endregion

        #region ILapAdapter Members

        /// <inheritdoc />
        public long? EndTime
        {
            get => lap.EndTime;
            // Writes through, so the underlying lap sees every end time assigned via this adapter.
            set => lap.EndTime = value;
        }

        /// <inheritdoc />
        public string Identifier { get; }

        /// <inheritdoc />
        public bool IsFastestLap { get; set; }

        /// <inheritdoc />
        public bool IsSignificantLap { get; }

        /// <inheritdoc />
        public int LapId => lap.LapId;

        /// <inheritdoc />
        public long LapTime { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public short Number { get; }

        /// <inheritdoc />
        public SessionKey SessionKey { get; }

        /// <inheritdoc />
        public long StartTime { get; set; }

        /// <inheritdoc />
        public byte TriggerSource { get; }

        #endregion
    }
}
