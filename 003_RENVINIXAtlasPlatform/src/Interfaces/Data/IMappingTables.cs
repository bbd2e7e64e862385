/*
 * Maps between timestamps and x-axis values for composite sessions. Most operations come in pairs:
 * one overload takes an explicit ICompositeSessionController and the other takes none. Callers
 * convert ranges, laps, fractions of a range and panning movements, and can have mapped timestamps
 * written into a TimestampValuesBase they supply. MappingSetupComplete is the event this mapping
 * exposes when its setup completes.
 */
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;
using System;

namespace RENVINIX.Atlas.Platform.Interfaces.Data
{
    /// <summary>
    /// Maps timestamps to axis values (and back) for composite sessions.
    /// </summary>
    interface IMappingTables
    {
        event EventHandler MappingSetupComplete;

        IGenericDataRange CalculateGenericRange(long rangeStart, long rangeEnd);
        IGenericDataRange CalculateGenericRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd);
        /// <summary>
        /// The overload without a session names its last argument actualPosition, while the session
        /// overload below names it relativeMovement.
        /// </summary>
        long CalculateTimeFromValue(long lastStartTime, PanningDirection direction, double actualPosition);
        long CalculateTimeFromValue(ICompositeSessionController compositeSession, long lastStartTime, PanningDirection direction, double relativeMovement);
        double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController compositeSession, long timestamp);
        double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp);
        IGenericDataRange[] GetGenericRangesForLapsInRange(long rangeStart, long rangeEnd);
        IGenericDataRange[] GetGenericRangesForLapsInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd);
        double GetLapLength(ICompositeSessionController compositeSession, long timestamp);
        long GetLapStartValue(long timestamp);
        long GetLapStartValue(ICompositeSessionController compositeSession, long timestamp);
        /// <summary>
        /// Takes a lap index rather than a timestamp, unlike the other lap lookups here.
        /// </summary>
        double GetLapXAxisStart(ICompositeSessionController compositeSession, int lapIndex);
        /// <summary>
        /// Results are written into mappedTimestamps rather than returned; the sample count,
        /// desired value interval and direction flag are passed alongside the range.
        /// </summary>
        void GetMappedTimestampsAndValuesInRange(long rangeStart, long rangeEnd, int numberOfSamples, double desiredValuesInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
        void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double desiredValuesInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
        /// <summary>
        /// Takes the same inputs as GetMappedTimestampsAndValuesInRange and also fills
        /// mappedTimestamps instead of returning a value.
        /// </summary>
        void GetMappedTimestampsInRange(long rangeStart, long rangeEnd, int numberOfSamples, double desiredValuesInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
        void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double desiredValuesInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
        /// <summary>
        /// Returns an array of IMappingTable covering the given range of one composite session.
        /// </summary>
        IMappingTable[] GetMappingTableSlice(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd);
        double GetSessionStartingAbsoluteValue(ICompositeSessionController session);
        long GetTimeFromAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue);
        double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime);
        double GetValueIntoLapOf(ICompositeSessionController compositeSession, long timestamp);
        double GetValueIntoLapOf(long timestamp);
        bool HasData(ICompositeSessionController compositeSessionController);
        /// <summary>
        /// fractionOfRange is a double applied to the span from rangeStart to rangeEnd; this method
        /// returns a timestamp, while ValueFromFractionOfRange returns an axis value.
        /// </summary>
        long TimeFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange);
        long TimeFromFractionOfRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, double fractionOfRange);
        double ValueFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange);
        double ValueFromFractionOfRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, double fractionOfRange);
    }
}
