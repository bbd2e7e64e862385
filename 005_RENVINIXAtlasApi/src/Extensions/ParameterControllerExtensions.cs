/*
 * Reads nearby samples from a parameter controller and keeps only those whose status carries the
 * valid-data flag. The timestamp lookup scans up to three returned samples, while the value
 * lookups go through a two-sample request that checks only the first sample.
 */
using System;
using System.Linq;
using RENVINIX.Atlas.Api.Data.Parameters;
using RENVINIX.Atlas.Api.Data.Request;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Extensions;

public static class ParameterControllerExtensions
{
    public static long TryGetNextSampleTimestamp(this IParameterController parameterController, SampleDirection sampleDirection,
        bool isLive)
    {
        // Asks for three samples but scans no more than were returned; if none is valid,
        // long.MaxValue is the not-found result, so callers must compare against it because no
        // bool is returned.
        ISampleDataResult sampleDataResult = parameterController.GetSample(sampleDirection, isLive, 3);

        if (sampleDataResult is not null && sampleDataResult.Result.Data.Length > 0)
        {
            int count = Math.Min(3, sampleDataResult.Result.Data.Length);
            for (int i = 0; i < count; i++)
            {
                var dataStatusType = sampleDataResult.Result.DataStatus[i];
                if (dataStatusType.HasBitFlag(DataStatusType.OCS_DATA_VALID))
                {
                    return sampleDataResult.Result.Timestamp[i];
                }
            }
        }

        return long.MaxValue;
    }

    public static bool TryGetSampleDataValue(this IParameterController parameterController, SampleDirection sampleDirection,
        long currentPoint, bool isLive, out double value)
    {
        bool result = false;
        // Point stays set to currentPoint after the call, whether or not a value is found.
        parameterController.Point = currentPoint;
        var sampleDataResult = TryGetSampleInDataRequestRange(parameterController, sampleDirection, isLive);

        if (sampleDataResult?.Result is not null && sampleDataResult.Result.Data.Length > 0)
        {
            value = sampleDataResult.Result.Data[0];
            result = true;
        }
        else
        {
            // value is zero when nothing valid is found; the bool result is what tells the cases
            // apart.
            value = default;
        }

        return result;
    }

    public static ISampleDataResult? TryGetSampleInDataRequestRange(this IParameterController parameterController,
        SampleDirection sampleDirection, bool isLive)
    {
        // Two samples are requested but only the first one's status decides: a valid first sample
        // returns the whole result, and anything else gives null.
        var sample = parameterController.GetSample(sampleDirection, isLive, 2);

        if (sample is not null && sample.Result.Data.Length > 0 &&
            sample.Result.DataStatus[0].HasBitFlag(DataStatusType.OCS_DATA_VALID))
        {
            return sample;
        }

        return null;
    }
}
