/*
 * Maps times and time ranges from the primary session onto a secondary compare session through an
 * x-axis mapping instance. Each conversion turns a time into an absolute axis value, adds the
 * secondary session's generic offset, and turns the sum back into a secondary-session time.
 * Whole-session compare mode maps the range ends directly. Lap compare mode maps positions inside
 * each primary lap onto the one chosen compare lap, rescaled by the auto-fit helper when the lap
 * lengths are close. When a container, session or lap lookup fails, the primary range comes back
 * unchanged, so every call yields at least one range.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using RENVINIX.Atlas.Api.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.Data
{
    internal sealed class GenericXAxisConversionService : IGenericXAxisConversionService
    {
        private readonly IAutoFitHelper autoFitHelper;
        private readonly ILogger logger;
        private readonly ISessionService sessionService;

        public GenericXAxisConversionService(IAutoFitHelper autoFitHelper, ILogger logger, ISessionService sessionService)
        {
            this.autoFitHelper = autoFitHelper;
            this.logger = logger;
            this.sessionService = sessionService;
        }

        /// <summary>
        /// Returns secondary-session ranges for a primary-session range. In lap mode with several
        /// primary laps, the list holds one range per primary lap found in the range; in every
        /// other case it holds a single range.
        /// </summary>
        public IReadOnlyList<IDataRange> ConvertPrimarySessionRangeToSecondarySessionRanges(IDataRange primaryDataRange, CompositeSessionKey sessionKey, IXAxisMappingInstance xAxisMappingInstance)
        {
            var dataRanges = new List<IDataRange>();

            var compositeSessionContainer = sessionService.GetCompositeSessionContainerController(sessionKey);

            // Each failed lookup below falls back to the unchanged primary range, so the caller
            // still gets a usable list rather than an empty one.
            if (compositeSessionContainer == null)
            {
                logger.Error($"Unable to find CompositeSessionContainer for Session {sessionKey} when getting secondary session data range for statistics request.");
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            var primarySession = compositeSessionContainer.PrimaryCompositeSession;

            if (primarySession == null)
            {
                logger.Error($"Unable to find primary session in CompositeSessionContainer for Session {sessionKey} when getting secondary session data range for statistics request.");
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            var primaryCompositeSessionKey = compositeSessionContainer.PrimaryCompositeSession.Key;

            // in this case we just passed in the primary session key so don't need to calculate any ranges
            if (primaryCompositeSessionKey.Equals(sessionKey))
            {
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            var compareSession = compositeSessionContainer.GetCompositeSession(sessionKey);

            if (compareSession == null)
            {
                logger.Error($"Unable to find CompositeSession for Session {sessionKey} in CompositeSessionContainer when getting secondary session data range for statistics request.");
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            // xAxisOffset here is used to shift the secondary session onto the primary along the Generic axis.
            var xAxisOffset = compareSession.ToGenericOffset(xAxisMappingInstance);

            // Whole-session mode needs no laps: start and end are converted independently with the
            // offset computed above.
            if (compareSession.SessionCompareMode.IsWholeSessionMode())
            {
                dataRanges.Add(ConvertWholeSessionPrimaryRangeToSecondarySessionRange(xAxisMappingInstance, primaryDataRange, compareSession, xAxisOffset));
                return dataRanges;
            }

            // The compare lap comes from the session's own CompareLapId and CompareLapSessionKey.
            // When it cannot be found, the primary range is returned without an error being
            // logged.
            var compareLap = compareSession.GetLap(compareSession.CompareLapId, compareSession.CompareLapSessionKey);

            if (compareLap == null)
            {
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            var primaryLaps = primarySession.GetLapsInRange(primaryDataRange).ToList();
            if (primaryLaps.Count == 0)
            {
                logger.Error($"No laps returned on Primary Session {primarySession.Identifier} for time range {primaryDataRange.Start} - {primaryDataRange.End}");
                dataRanges.Add(primaryDataRange);
                return dataRanges;
            }

            var firstPrimaryLap = primaryLaps.First();
            var lapCount = primaryLaps.Count;

            // With one lap, the whole range maps inside it. With several, the first lap
            // contributes the part from the range start to its end, interior laps each contribute
            // the whole compare lap, and the last lap contributes from its start to the range end.
            // For example, a range covering primary laps 3 to 6 gives four ranges: the mapped tail
            // of lap 3, the full compare lap twice, and the mapped head of lap 6.
            switch (lapCount)
            {
                case 1:
                    dataRanges.Add(ConvertPrimaryRangeToCompareLapRange(xAxisMappingInstance, compareSession, firstPrimaryLap, compareLap, primaryDataRange, xAxisOffset));
                    return dataRanges;

                default:
                    // An open first lap with no EndTime is closed at the primary session's end
                    // time.
                    dataRanges.Add(ConvertPrimaryRangeToCompareLapRange(xAxisMappingInstance, compareSession, firstPrimaryLap, compareLap, new DataRange(primaryDataRange.Start, firstPrimaryLap.EndTime ?? primarySession.EndTime), xAxisOffset));
                    // Interior laps are covered completely, so they all map to the same full
                    // compare-lap range; an open compare lap ends at the compare session's end
                    // time.
                    var compareLapRange = new DataRange(compareLap.StartTime, compareLap.EndTime ?? compareSession.EndTime);
                    // Runs lapCount - 2 times, so two primary laps add no interior range.
                    for (var i = 1; i < lapCount - 1; i++)
                    {
                        dataRanges.Add(compareLapRange);
                    }
                    var lastPrimarySessionLap = primaryLaps.Last();
                    dataRanges.Add(ConvertPrimaryRangeToCompareLapRange(xAxisMappingInstance, compareSession, lastPrimarySessionLap, compareLap, new DataRange(lastPrimarySessionLap.StartTime, primaryDataRange.End), xAxisOffset));
                    break;
            }

            return dataRanges;
        }

        /// <summary>
        /// Computes the secondary session's generic offset, then delegates to the overload that
        /// takes it.
        /// </summary>
        public long ConvertPrimarySessionTimeToSecondarySessionTime(ICompositeSessionController secondarySession, long primarySessionTime, IXAxisMappingInstance xAxisMappingInstance)
        {
            var genericOffset = secondarySession.ToGenericOffset(xAxisMappingInstance);
            return ConvertPrimarySessionTimeToSecondarySessionTime(secondarySession, primarySessionTime, xAxisMappingInstance, genericOffset);
        }

        public long ConvertPrimarySessionTimeToSecondarySessionTime(ICompositeSessionController secondarySession, long primarySessionTime, IXAxisMappingInstance xAxisMappingInstance, double genericOffset)
        {
            // Lap mode is only reported, with the current stack trace; the whole-session
            // conversion below still runs and returns a time.
            if (secondarySession.SessionCompareMode.IsLapMode())
            {
                logger.Error("ConvertPrimarySessionTimeToSecondarySessionTime called for a secondary session in lap compare mode.\r\n "
                    + Environment.StackTrace);
            }

            var absoluteAxisValue = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(primarySessionTime);
            // For example, an axis value of 1200 at the primary time and an offset of -50 give
            // 1150, which is converted to a secondary-session time.
            return xAxisMappingInstance.CalculateTimeFromAbsoluteValue(secondarySession, absoluteAxisValue + genericOffset);
        }

        private IDataRange ConvertPrimaryRangeToCompareLapRange(IXAxisMappingInstance xAxisMappingInstance, ICompositeSessionController secondarySession, ILap primaryLap, ILap compareLap, IDataRange primaryRange, double genericOffset)
        {
            // An empty range short-circuits to (0, 0) rather than a mapped position.
            if (primaryRange.Length == 0)
            {
                return new DataRange(0, 0);
            }

            var primaryLapLength = xAxisMappingInstance.GetLapLength(primaryLap);
            var compareLapLength = xAxisMappingInstance.GetLapLength(secondarySession, compareLap);
            var startLapOffset = xAxisMappingInstance.GetValueIntoLapOf(primaryRange.Start);
            // A range ending exactly at the primary lap's EndTime takes the full lap length as its
            // end offset. An open lap never matches, so the lap-relative lookup is used instead.
            var endLapOffset = primaryRange.End == primaryLap.EndTime ? primaryLapLength : xAxisMappingInstance.GetValueIntoLapOf(primaryRange.End);

            if (secondarySession.AutoFitLaps)
            {
                // Auto-fit applies only when the helper's percentage difference between the two
                // lap lengths is within the session's AutoFitLimit; otherwise the offsets stay
                // unscaled.
                if (autoFitHelper.CalculatePercentageDifference(primaryLapLength, compareLapLength) <= secondarySession.AutoFitLimit)
                {
                    startLapOffset = autoFitHelper.AutoFitValue(startLapOffset, primaryLapLength,
                        compareLapLength);
                    endLapOffset = autoFitHelper.AutoFitValue(endLapOffset, primaryLapLength, compareLapLength);
                }
            }

            var compareStartLapAbsoluteAxisPosition = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(secondarySession, compareLap.StartTime);
            // Lap-relative offsets are anchored at the compare lap's start on the axis. For
            // example, a lap start at axis 5000, an offset of 300 and a generic offset of 20 give
            // 5320 before conversion to a time.
            var transformedStartAxisValueIntoCompareSession = compareStartLapAbsoluteAxisPosition + startLapOffset + genericOffset;
            var transformedEndAxisValueIntoCompareSession = compareStartLapAbsoluteAxisPosition + endLapOffset + genericOffset;

            var transformedStartSessionTime = xAxisMappingInstance.CalculateTimeFromAbsoluteValue(secondarySession, transformedStartAxisValueIntoCompareSession);
            var transformedEndSessionTime = xAxisMappingInstance.CalculateTimeFromAbsoluteValue(secondarySession, transformedEndAxisValueIntoCompareSession);

            return new DataRange(transformedStartSessionTime, transformedEndSessionTime);
        }

        private IDataRange ConvertWholeSessionPrimaryRangeToSecondarySessionRange(IXAxisMappingInstance xAxisMappingInstance, IDataRange primaryDataRange, ICompositeSessionController secondarySession, double genericOffset)
        {
            var genericStartTime = ConvertPrimarySessionTimeToSecondarySessionTime(secondarySession, primaryDataRange.Start, xAxisMappingInstance, genericOffset);
            var genericEndTime = ConvertPrimarySessionTimeToSecondarySessionTime(secondarySession, primaryDataRange.End, xAxisMappingInstance, genericOffset);

            return new DataRange(genericStartTime, genericEndTime);
        }
    }
}
