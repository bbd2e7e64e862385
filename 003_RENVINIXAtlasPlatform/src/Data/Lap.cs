/*
 * Wraps a lap adapter as an ILap. SyncWithLap copies the name, number, start time and flags once
 * at construction, while EndTime, Identifier, LapId and SessionKey are read from the adapter on
 * each access. The lap-kind flags come from case-insensitive substring checks on the name.
 * Equality and hashing cover end time, name, number, start time and session key.
 */
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Platform.Interfaces.Data.Adapters;
using System;
using System.Diagnostics.CodeAnalysis;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data
{
    internal class Lap : ILap
    {
        private const string InboundLapText = "in";
        private const string OutboundLapText = "out";
        private const string PitLaneText = "pit";

        private readonly ILapAdapter lapAdapter;
        private bool isFastest;
        /// <summary>
        /// Holds whether the name is non-empty; it gates the name checks, so a null name never
        /// reaches Contains.
        /// </summary>
        private bool isValid;

        public Lap(ILapAdapter lapAdapter)
        {
            this.lapAdapter = lapAdapter;

            SyncWithLap();
        }

        public event EventHandler<IsFastestChangedEventArgs> IsFastestChanged;

        public long? EndTime => lapAdapter.EndTime;

        public string Identifier => lapAdapter.Identifier;

        public bool IsFastest
        {
            get => isFastest;
            set
            {
                if (isFastest == value)
                {
                    return;
                }

                isFastest = value;
                IsFastestChanged?.Invoke(this, new IsFastestChangedEventArgs(isFastest));
            }
        }
        
        public bool IsInbound { get; private set; }

        public bool IsOutbound { get; private set; }

        public bool IsSignificantLap { get; private set; }

        public int LapId => lapAdapter.LapId;

        /// <summary>
        /// Null while the lap has no end time, since nullable subtraction propagates null.
        /// </summary>
        public long? LapTime => EndTime - StartTime;

        public string Name { get; private set; }

        public short Number { get; private set; }

        public SessionKey SessionKey => lapAdapter.SessionKey;

        public long StartTime { get; private set; }

        public TriggerSource TriggerSource { get; private set; }
        public bool IsPitLane { get; private set; }

        /// <inheritdoc />
        public string GetLapName(bool isFastestLap)
        {
            // Removes every trailing 'f', so "12f" becomes "12". For the fastest lap, an 'f' is
            // appended only if missing: "12" becomes "12f" and "12f" stays as it is.
            if (!isFastestLap)
            {
                return Name.TrimEnd('f');
            }

            return Name.EndsWith("f", StringComparison.Ordinal) ? Name : $"{Name}f";
        }

        public bool Equals(Lap other)
        {
            // Identifier and LapId are not compared, so two laps with the same times, name, number
            // and session key are equal even when their identifiers differ.
            return EndTime == other.EndTime && string.Equals(Name, other.Name) && Number == other.Number && StartTime == other.StartTime && SessionKey == other.SessionKey;
        }

        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The exact runtime type must match, so a derived instance never equals a Lap here.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Lap)obj);
        }

        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
        public override int GetHashCode()
        {
            // Combines the same fields as Equals with the multiplier 397; unchecked lets the
            // product wrap on overflow.
            unchecked
            {
                var hashCode = EndTime.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Number.GetHashCode();
                hashCode = (hashCode * 397) ^ StartTime.GetHashCode();
                hashCode = (hashCode * 397) ^ SessionKey.GetHashCode();
                return hashCode;
            }
        }

        private void SyncWithLap()
        {
            Name = lapAdapter.Name;
            isValid = !string.IsNullOrEmpty(Name);
            Number = lapAdapter.Number;
            StartTime = lapAdapter.StartTime;
            var lapNameLowerCase = Name?.ToLowerInvariant();
            // Substring matches are broad: a name such as "Pit In" sets both IsInbound and
            // IsPitLane.
            IsInbound = isValid && lapNameLowerCase.Contains(InboundLapText);
            IsOutbound = isValid && lapNameLowerCase.Contains(OutboundLapText);
            IsPitLane = isValid && lapNameLowerCase.Contains(PitLaneText);
            IsFastest = lapAdapter.IsFastestLap;
            IsSignificantLap = lapAdapter.IsSignificantLap;
            TriggerSource = (TriggerSource)lapAdapter.TriggerSource;
        }
    }
}
