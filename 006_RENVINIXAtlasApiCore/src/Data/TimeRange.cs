using System;

namespace RENVINIX.Atlas.Api.Core.Data
{
    /// <summary>
    /// A range of time in nanoseconds, from <see cref="Start"/> to <see cref="End"/>.
    /// </summary>
    [Serializable]
    public struct TimeRange : IEquatable<TimeRange>
    {
        public TimeRange(long start, long end)
        {
            this.Start = start;
            this.End = end;
        }

        public long Start { get; }

        public long End { get; }

        public long Length => this.End - this.Start;

        public bool Equals(TimeRange other)
        {
            return this.Start == other.Start && this.End == other.End;
        }

        public override bool Equals(object obj)
        {
            return obj is TimeRange other && this.Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Start, this.End);
        }
    }
}
