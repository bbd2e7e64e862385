/*
 * Models a closed span of long values with an optional sampling frequency. The constructors
 * normalise the ends so Start never exceeds End. Center, Length, SampleCount and SampleInterval
 * are computed on each read. The query methods compare the span with other ranges, timestamps or
 * laps. Only Frequency can change after construction, and AddOffset and Subtract return new
 * instances rather than altering this one.
 */
using System;

namespace RENVINIX.Atlas.Api.Data
{
    using System;

    [Serializable]
    public class DataRange : IDataRange
    {
        /// <summary>
        /// Shared span from 0 to long.MaxValue, with Frequency left at 0.
        /// </summary>
        public static readonly DataRange Max = new DataRange(0, long.MaxValue);

        /// <summary>
        /// Reversed arguments are swapped, so new DataRange(10, 5) gets Start 5 and End 10.
        /// </summary>
        public DataRange(long start, long end)
        {
            if (start <= end)
            {
                this.Start = start;
                this.End = end;
            }
            else
            {
                this.Start = end;
                this.End = start;
            }
        }

        /// <summary>
        /// The sample count is applied after the chained constructor, so the setter divides by the
        /// final, normalised Length.
        /// </summary>
        public DataRange(long start, long end, int sampleCount)
            : this(start, end)
        {
            this.SampleCount = sampleCount;
        }

        /// <summary>
        /// Integer division truncates: Start 0 and End 5 give a Center of 2.
        /// </summary>
        public long Center => this.Start + ((this.End - this.Start) / 2);

        public long End { get; private set; }

        public double Frequency { get; set; }

        public long Length => this.End - this.Start;

        public int SampleCount
        {
            // Frequency counts samples per 1e9 length units: a Length of 2,000,000,000 at
            // Frequency 50 reads back as 100.
            get => (int)Math.Round(this.Length * (this.Frequency / 1e9));
            // Stores the frequency that makes the getter return the given value: setting 100 on a
            // Length of 2,000,000,000 gives Frequency 100 * 1e9 / 2e9 = 50.
            set => this.Frequency = (double)(ulong)(unchecked(value * 1000000000L)) / this.Length;
        }

        /// <summary>
        /// Uses integer division, and throws DivideByZeroException when SampleCount rounds to 0.
        /// </summary>
        public long SampleInterval => this.Length / this.SampleCount;

        public long Start { get; private set; }

        public IDataRange AddOffset(long value)
        {
            return new DataRange(this.Start + value, this.End + value);
        }

        /// <summary>
        ///     This function determines whether a given data range overlaps this data range.
        /// </summary>
        /// <returns>True if the ranges overlap, false otherwise.</returns>
        public bool CheckIsInRange(IDataRange dataRange)
        {
            if (dataRange == null)
            {
                return false;
            }

            // Both ends are inclusive, so [0,10] and [10,20] count as in range here, unlike with
            // Overlaps.
            return (dataRange.End >= this.Start) && 
                   (dataRange.Start <= this.End);
        }

        /// <summary>
        ///     This function determines whether a given timestamp falls within the testing data range.
        /// </summary>
        /// <returns>True if the timestamp is within the range, false otherwise.</returns>
        public bool CheckIsInRange(long timestamp)
        {
            return (timestamp >= this.Start) && 
                   (timestamp <= this.End);
        }

        public bool EndsAfter(IDataRange range)
        {
            return this.End > range.End;
        }

        public bool IsContainedWithin(long start, long end)
        {
            return (this.Start >= start) && (this.End <= end);
        }

        public bool IsEqualTo(IDataRange range)
        {
            if (range == null)
            {
                return false;
            }

            // The differences are whole numbers, so being below double.Epsilon means exactly zero.
            // The result therefore matches the (start, end) overload, and Frequency is ignored.
            return Math.Abs(range.Start - this.Start) < double.Epsilon &&
                   Math.Abs(range.End - this.End) < double.Epsilon;
        }

        public bool IsEqualTo(long start, long end)
        {
            return (this.Start == start) && (this.End == end);
        }

        public bool Overlaps(IDataRange compareRange)
        {
            // The comparisons are strict: ranges that only touch at an end, such as [0,10] and
            // [10,20], do not overlap.
            return this.Start < compareRange.End && this.End > compareRange.Start;
        }

        public bool Overlaps(ILap lap)
        {
            // A lap with no end time is treated as open-ended, so only its start limits the
            // overlap.
            if (lap.EndTime.HasValue)
            {
                return this.Start < lap.EndTime.Value && this.End > lap.StartTime;
            }
            return this.End > lap.StartTime;
        }

        public bool StartsBefore(IDataRange range)
        {
            return this.Start < range.Start;
        }

        /// <summary>
        /// Returns the parts of this range that knownRange does not cover: none, this instance
        /// unchanged, or one or two new ranges. The checks run in order, and each relies on the
        /// earlier ones having failed.
        /// </summary>
        public IDataRange[] Subtract(IDataRange knownRange)
        {
            if (knownRange == null)
            {
                return new IDataRange[] { this };
            }

            if (knownRange.Start <= this.Start && knownRange.End >= this.End)
            {
                return new IDataRange[] { };
            }

            // Also catches a range that only touches an end, which returns this unchanged.
            if (knownRange.End <= this.Start || knownRange.Start >= this.End)
            {
                return new IDataRange[] { this };
            }

            if (knownRange.Start <= this.Start && knownRange.End >= this.Start)
            {
                // For example, [0,100] minus [-10,30] gives [30,100]; the remaining piece starts
                // at knownRange.End itself.
                return new IDataRange[] { new DataRange(knownRange.End, this.End) };
            }

            if (knownRange.Start <= this.End && knownRange.End >= this.End)
            {
                // For example, [0,100] minus [60,150] gives [0,59].
                return new IDataRange[] { new DataRange(this.Start, knownRange.Start - 1) };
            }

            // Here the known range lies strictly inside: [0,100] minus [20,50] gives [0,19] and
            // [50,100].
            return new IDataRange[] { new DataRange(this.Start, knownRange.Start - 1), new DataRange(knownRange.End, this.End) };
        }

        public override bool Equals(object obj)
        {
            var other = obj as DataRange;
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Reaches the protected overload, which compares Start, End and Frequency. The
            // exact-type check makes a subclass instance unequal to a DataRange holding the same
            // values.
            return obj.GetType() == this.GetType() && this.Equals(other);
        }

        /// <summary>
        /// Hashes the same three members that equality compares, so equal ranges hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = this.End.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Start.GetHashCode();
                hashCode = (hashCode * 397) ^ this.Frequency.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(DataRange left, DataRange right)
        {
            // object.Equals handles null on either side before it calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(DataRange left, DataRange right)
        {
            return !Equals(left, right);
        }

        protected bool Equals(DataRange other)
        {
            return this.End == other.End && this.Start == other.Start && this.Frequency.Equals(other.Frequency);
        }
    }
}
