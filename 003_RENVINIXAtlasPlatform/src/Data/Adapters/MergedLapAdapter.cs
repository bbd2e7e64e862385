/*
 * Decorates another ILapAdapter for a lap built from merged laps. It keeps its own StartTime and
 * LapTime and recomputes LapTime as EndTime minus StartTime whenever either value changes while
 * EndTime has a value. EndTime and IsFastestLap read and write the wrapped adapter. The identity
 * members (Identifier, LapId, Number, SessionKey, TriggerSource and IsSignificantLap) are read
 * straight from it. Name drops one trailing "f" from the wrapped name.
 */
using System;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using SELNEVO.Core;
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Data.Adapters
{
    /// <summary>
    /// Adapter that represents a lap made from merging multiple laps from the same session.
    /// </summary>
    internal sealed class MergedLapAdapter: ILapAdapter
    {
        private readonly ILapAdapter lapAdapter;
        /// <summary>
        /// A private copy of the start time. Assigning StartTime here never changes the wrapped
        /// adapter's StartTime.
        /// </summary>
        private long startTime;

        #region Constructors

        public MergedLapAdapter(ILapAdapter lapAdapter)
        {
            this.lapAdapter = lapAdapter;
            startTime = lapAdapter.StartTime;
            // With a start of 1000 and an end of 5000, LapTime is 4000. With no end time, the
            // wrapped adapter's LapTime is used as is.
            LapTime = lapAdapter.EndTime.HasValue ? lapAdapter.EndTime.Value - lapAdapter.StartTime : lapAdapter.LapTime;

            string name = lapAdapter.Name;
            // An ordinal, case-sensitive check: "12f" becomes "12", while "12F" and "12" are kept
            // unchanged. A null name throws here because EndsWith is called on it.
            Name = name.EndsWith("f", StringComparison.Ordinal) ? name.Remove(name.Length - 1) : name;

            // Goes through the setter, so the wrapped adapter's IsFastestLap is cleared as well.
            IsFastestLap = false;
        }

        #endregion

        #region ILapAdapter Members

        /// <inheritdoc />
        public long? EndTime
        {
            get => lapAdapter.EndTime;
            set
            {
                // The new end time is written to the wrapped adapter, then used to refresh
                // LapTime.
                lapAdapter.EndTime = value;
                // Assigning null stores null below but keeps the previous LapTime.
                if (value.HasValue)
                {
                    LapTime = value.Value - StartTime;
                }
            }
        }

        /// <inheritdoc />
        public string Identifier => lapAdapter.Identifier;

        /// <inheritdoc />
        public bool IsFastestLap
        {
            get => lapAdapter.IsFastestLap;
            set => lapAdapter.IsFastestLap = value;
        }

        /// <inheritdoc />
        public bool IsSignificantLap => lapAdapter.IsSignificantLap;

        /// <inheritdoc />
        public int LapId => lapAdapter.LapId;

        /// <inheritdoc />
        public long LapTime { get; private set; }

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public short Number => lapAdapter.Number;

        /// <inheritdoc />
        public SessionKey SessionKey => lapAdapter.SessionKey;

        /// <inheritdoc />
        public long StartTime
        {
            get => startTime;
            set
            {
                startTime = value;
                // With StartTime set to 2000 and EndTime 5000, LapTime becomes 3000. Without an
                // end time, LapTime keeps its last value.
                if (EndTime.HasValue)
                {
                    LapTime = EndTime.Value - StartTime;
                }
            }
        }

        /// <inheritdoc />
        public byte TriggerSource => lapAdapter.TriggerSource;

        #endregion
    }
}
