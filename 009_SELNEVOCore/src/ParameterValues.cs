/*
 * Holds one parameter's sample arrays, either as one value per point or as a min/max pair per
 * point, with an optional first-value array. Timestamps and statuses come from the base classes.
 * The instance is reference counted: each Lock adds one, each Unlock subtracts one, and the Unlock
 * that reaches zero passes the instance to the release callback given at construction. Reset
 * clears every array and the count so the instance can be filled again.
 */
using System.Threading;

namespace SELNEVO.Core
{
    public class ParameterValues : ParameterValuesBase
    {
        private readonly System.Action<ParameterValues> releaseAction;
        private double[] dataFirst;
        private double[] dataMax;
        private double[] dataMin;
        private int refCount;

        /// <summary>
        /// The callback may be null, in which case reaching a count of zero does nothing.
        /// </summary>
        public ParameterValues(System.Action<ParameterValues> release)
        {
            this.releaseAction = release;     
        }

        public ParameterValues() : this(null)
        {
        }

        /// <summary>
        /// The first value of each point, beside the min/max pair.
        /// </summary>
        public double[] DataFirst
        {
            get { return dataFirst; }
            private set { dataFirst = value; }
        }

        public double[] DataMin
        {
            get { return dataMin; }
            private set { dataMin = value; }
        }

        public double[] DataMax
        {
            get { return dataMax; }
            private set { dataMax = value; }
        }

 

        /// <summary>
        /// Alloc sizes the timestamps and statuses and sets MaxLength. Data itself is left
        /// unallocated, because MinMax mode uses DataMin and DataMax instead.
        /// </summary>
        public void AllocDataMinMax(int maxLength)
        {
            Alloc(maxLength);
            DataMax = new double[maxLength];
            DataMin = new double[maxLength];
            DataResultMode = DataResultMode.MinMax;
        }

        /// <summary>
        /// Stores the given arrays by reference without copying them, and takes maxLength as given
        /// without checking it against their lengths.
        /// </summary>
        public void AssignDataMinMax(int maxLength, double[] dataMin, double[] dataMax, long[] timestamps,
            DataStatusType[] dataStatusType)
        {
            Timestamp = timestamps;
            DataStatus = dataStatusType;
            DataMin = dataMin;
            DataMax = dataMax;
            MaxLength = maxLength;
            DataResultMode = DataResultMode.MinMax;
        }
        /// <summary>
        /// Independent of DataResultMode, and unlike AssignDataFirst it leaves MaxLength unchanged.
        /// </summary>
        public void AllocDataFirst(int maxLength)
        {
            DataFirst = new double[maxLength];
        }

        public void AssignDataFirst(int maxLength, double[] dataFirst)
        {
            DataFirst = dataFirst;
            MaxLength = maxLength;
        }

        private  void Release()
        {
            releaseAction?.Invoke(this);
        }

        /// <summary>
        /// Only the call that takes the count from one to zero releases: after two Locks, the first
        /// Unlock returns early and the second invokes the callback.
        /// </summary>
        public  void Unlock()
        {
            if (Interlocked.Decrement(ref refCount) != 0)
                return;
            Release();
        }

        public  void Lock()
        {
            Interlocked.Increment( ref refCount);
        }

        /// <summary>
        /// Returns to the Unset mode with every array null, so any of the alloc or assign methods
        /// can follow.
        /// </summary>
        public void Reset()
        {
            refCount = 0;
            Data = null;
            DataMax = null;
            DataMin = null;
            DataFirst = null;
            Timestamp = null;
            TimestampValues = null;
            DataStatus = null;
            DataResultMode = DataResultMode.Unset;
            SampleCount = 0;
            MaxLength = 0;
        }

        /// <summary>
        /// Shrinking drops trailing entries, and growing pads with zeros, which is Missing for
        /// statuses. For example, going from 100 to 150 leaves entries 100 to 149 at 0 and Missing.
        /// Only the arrays for the current mode are resized, so in Mean or Unset mode the data
        /// arrays are untouched.
        /// </summary>
        public void Resize(int newLength)
        {
            System.Array.Resize( ref timestamp, newLength);
            System.Array.Resize(ref dataStatus , newLength);
            if(timestampValues !=null)
                System.Array.Resize(ref timestampValues , newLength);
            if (dataFirst != null)
                System.Array.Resize(ref dataFirst, newLength);
            if (DataResultMode == DataResultMode.Value)
                System.Array.Resize(ref data, newLength);
            else if (DataResultMode == Core.DataResultMode.MinMax)
            {
                System.Array.Resize(ref dataMin, newLength);
                System.Array.Resize(ref dataMax, newLength);
            }
            MaxLength = newLength;
        }
    }
}
