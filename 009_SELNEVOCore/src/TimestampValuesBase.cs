/*
 * Holds a timestamp array and an optional parallel array of double timestamp values. The Alloc
 * methods create new zero-filled arrays of the given size. The Assign methods store the caller's
 * arrays by reference.
 */
namespace SELNEVO.Core
{
    public class TimestampValuesBase
    {
        protected long[] timestamp;
        protected double[] timestampValues;

        public long[] Timestamp
        {
            get { return timestamp; }
            protected set { timestamp = value; }
        }

        public double[] TimestampValues
        {
            get { return timestampValues; }
            protected set { timestampValues = value; }
        }

        public void AllocTimestampAndValues(int maxSize)
        {
            Timestamp = new long[maxSize];
            TimestampValues = new double[maxSize];
        }

        /// <summary>
        /// Leaves TimestampValues as it was, so an earlier array of a different length can remain
        /// beside the new timestamps.
        /// </summary>
        public void AllocTimestamps(int maxSize)
        {
            Timestamp = new long[maxSize];
        }

        /// <summary>
        /// Leaves TimestampValues unchanged.
        /// </summary>
        public void AssignTimestamps(long[] timestamps)
        {
            Timestamp = timestamps;
        }

        public void AssignTimestampsAndValues(long[] timestamps, double[] timestampValues)
        {
            Timestamp = timestamps;
            TimestampValues = timestampValues;
        }

        public void AllocTimestampValues(int maxSize)
        {
            TimestampValues = new double[maxSize];
        }
    }
}
