/*
 * Keeps one reusable buffer record per composite session key. Each record holds primary
 * timestamps, a compare lap, an offset and a list of mapped timestamp infos. AddOrUpdateBuffer
 * either resets the stored record in place or creates and stores a new one, and returns that
 * instance for callers to fill. TryGetBuffer and Remove look records up and drop them by the same
 * key.
 */
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines
{
    internal class DistanceTimestampBufferInfo
    {
        public DistanceTimestampBufferInfo(long[] primaryTimestamps, ILap compareLap, double offset)
        {
            PrimaryTimestamps = primaryTimestamps;
            MappedTimestampInfos = new List<SlaveMappedTimestampInfo>();
            CompareLap = compareLap;
            Offset = offset;
        }

        public ILap CompareLap { get; set; }
        public IList<SlaveMappedTimestampInfo> MappedTimestampInfos { get; set; }
        public double Offset { get; set; }

        public long[] PrimaryTimestamps { get; set; }

        /// <summary>
        /// Reuses this instance and its list instead of allocating. Clearing MappedTimestampInfos
        /// keeps entries mapped against the previous primary timestamps from mixing with the new
        /// ones.
        /// </summary>
        public void Reset(long[] primaryTimestamps, ILap compareLap, double offset)
        {
            PrimaryTimestamps = primaryTimestamps;
            MappedTimestampInfos.Clear();
            CompareLap = compareLap;
            Offset = offset;
        }
    }

    internal class DistanceTimestampsBufferManager : IDistanceTimestampsBufferManager
    {
        /// <summary>
        /// A dictionary, so there is at most one buffer per session key.
        /// </summary>
        private readonly Dictionary<CompositeSessionKey, DistanceTimestampBufferInfo> distanceTimestampsBuffer = new Dictionary<CompositeSessionKey, DistanceTimestampBufferInfo>();

        public DistanceTimestampBufferInfo AddOrUpdateBuffer(CompositeSessionKey sessionKey, long[] primaryTimestamps, ILap compareLap, double offset)
        {
            DistanceTimestampBufferInfo bufferInformation;
            // An existing entry is reset in place. Any reference handed out earlier for this key
            // now sees the new arguments and an empty mapped list.
            if (distanceTimestampsBuffer.ContainsKey(sessionKey))
            {
                bufferInformation = distanceTimestampsBuffer[sessionKey];
                bufferInformation.Reset(primaryTimestamps, compareLap, offset);
            }
            else
            {
                bufferInformation = new DistanceTimestampBufferInfo(primaryTimestamps, compareLap, offset);
                distanceTimestampsBuffer.Add(sessionKey, bufferInformation);
            }

            return bufferInformation;
        }

        public void Remove(CompositeSessionKey compositeSessionKey)
        {
            // Removing a key that is not present does nothing, and the false result is ignored.
            distanceTimestampsBuffer.Remove(compositeSessionKey);
        }

        public bool TryGetBuffer(CompositeSessionKey compositeSessionKey, out DistanceTimestampBufferInfo distanceTimestampBufferInfo)
        {
            // Returns false and a null buffer when the key has no entry.
            return distanceTimestampsBuffer.TryGetValue(compositeSessionKey, out distanceTimestampBufferInfo);
        }
    }
}
