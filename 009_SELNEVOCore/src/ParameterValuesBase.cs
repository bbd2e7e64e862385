/*
 * DataResultMode tells which arrays hold a point's samples. ParameterValuesBase adds a value array
 * and a parallel status array on top of the timestamps, and it tracks their capacity as MaxLength.
 * Alloc builds the shared timestamp and status arrays, and AllocData or AssignData then choose
 * Value mode.
 */
namespace SELNEVO.Core
{
    public enum DataResultMode
    {
        Unset,
        MinMax,
        Value,
        Mean,
        // Names other versions give: one sample per point, or a min and a max per point.
        SingleSample = Value,
        MultipleSamples = MinMax
    }

    public abstract class ParameterValuesBase : TimestampValuesBase
    {
        protected double[] data;
        protected DataStatusType[] dataStatus;

        public DataResultMode DataResultMode { get; protected set; }

        /// <summary>
        /// None of the alloc or assign methods here set this, so callers keep it apart from
        /// MaxLength.
        /// </summary>
        public int SampleCount { get; set; }

        public long MaxLength { get; protected set; }

        public double[] Data
        {
            get { return data; }
            protected set { data = value; }
        }

        public DataStatusType[] DataStatus
        {
            get { return dataStatus; }
            protected set { dataStatus = value; }
        }

        public void AllocData(int maxLength)
        {
            Alloc(maxLength);
            Data = new double[maxLength];
            DataResultMode = DataResultMode.Value;
        }

        /// <summary>
        /// Keeps the caller's arrays by reference, and maxLength is trusted rather than derived
        /// from their lengths.
        /// </summary>
        public void AssignData(int maxLength, double[] data, long[] timestamps, DataStatusType[] dataStatusType)
        {
            Timestamp = timestamps;
            DataStatus = dataStatusType;
            Data = data;
            MaxLength = maxLength;
            DataResultMode = DataResultMode.Value;
        }

        /// <summary>
        /// Leaves the data arrays and DataResultMode to the caller, which sets them right after.
        /// </summary>
        protected void Alloc(int maxLength)
        {
            AllocTimestamps(maxLength);
            DataStatus = new DataStatusType[maxLength];
            MaxLength = maxLength;
        }
    }
}
