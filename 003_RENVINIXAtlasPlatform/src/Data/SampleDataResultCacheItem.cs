/*
 * Holds one sample value with its status and the time it was cached; the private setters mean that
 * nothing outside the class can change the three values after construction.
 */
using System;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data
{
    internal class SampleDataResultCacheItem
    {
        public SampleDataResultCacheItem(double dataValue, DataStatusType dataStatus, DateTime cacheTime)
        {
            this.DataValue = dataValue;
            this.DataStatus = dataStatus;
            this.CacheTime = cacheTime;
        }

        public DateTime CacheTime { get; private set; }

        public DataStatusType DataStatus { get; private set; }

        public double DataValue { get; private set; }
    }
}
