/*
 * Keeps one distance timestamp buffer for each composite session key, built from primary
 * timestamps, a compare lap and an offset, which can then be read back or removed.
 */
using RENVINIX.Atlas.Api.Data;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data.Request.Pipelines;

internal interface IDistanceTimestampsBufferManager
{
    DistanceTimestampBufferInfo AddOrUpdateBuffer(CompositeSessionKey sessionKey, long[] primaryTimestamps, ILap compareLap, double offset);

    bool TryGetBuffer(CompositeSessionKey compositeSessionKey, out DistanceTimestampBufferInfo distanceTimestampBufferInfo);

    void Remove(CompositeSessionKey compositeSessionKey);
}
