/*
 * Builds the range function that mapping tables use to fetch x-axis mapping output for one
 * composite session over a time range.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using System;
using System.Linq;

namespace RENVINIX.Atlas.Platform.Data.AxisMapping.OutputOverRange
{
    internal class AxisMappingOutputOverRangeFuncFactory : IAxisMappingOutputOverRangeFuncFactory
    {
        public Func<long, long, XAxisMappingOutputResult> Create(ICompositeSessionContainerController compositeSessionContainerController, IXAxisMappingAdapter xAxisMapping, CompositeSessionKey compositeSessionKey)
        {
            // The session is looked up once, when the function is built; if no session has the
            // key, every call returns InvalidParameters with empty output, even if such a session
            // appears later.
            ICompositeSessionController compositeSession = compositeSessionContainerController.CompositeSessions.FirstOrDefault(s => s.Key == compositeSessionKey);

            return (long startTime, long endTime) =>
            {
                if (compositeSession == null)
                {
                    return new XAxisMappingOutputResult(XAxisMappingOutputResultCode.InvalidParameters, new XAxisMappingOutput());
                }

                // Uses the first lap with start at or before startTime and end at or after
                // endTime, so position-based mapping applies only when one lap covers the whole
                // range and is outbound or in the pit lane.
                ILap lap = compositeSession.Laps.FirstOrDefault(s => s.StartTime <= startTime && s.EndTime >= endTime);
                bool usePositionBasedMapping = lap != null && (lap.IsOutbound || lap.IsPitLane);

                // Don't include the last timestamp because it might be split between two laps.
                return xAxisMapping.XAxisMappedDataSource.GetXAxisMappingOutputOverRange(compositeSessionKey, startTime, endTime - 1, !usePositionBasedMapping);
            };
        }
    }
}
