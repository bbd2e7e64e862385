/*
 * Stands in for an axis mapping with no parameter inputs. Queries return 0, true, an empty string
 * or null, and ranges have zero length. The fill methods leave the supplied TimestampValuesBase
 * untouched, and nothing here raises the two events. Because HasParameterInputs is false,
 * GenericAxisAdapter takes its unmapped tick path with this mapping. Because CalculateGenericRange
 * returns a 0 to 0 range, an adapter driven by this mapping ends up with an AxisRangeLength of 0.
 */
using System;
using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Platform.AxisMapping
{
    internal class NullXAxisMappingInstance : IXAxisMappingInstance
    {
        public NullXAxisMappingInstance()
        {
            // Fixed at false, so callers that branch on parameter inputs take the no-input branch.
            HasParameterInputs = false;
        }

        /// <summary>
        /// Empty string, unlike MappingName, which is null.
        /// </summary>
        public string DisplayUnits => string.Empty;

        public bool HasParameterInputs { get; }

        public string MappingName => null;

        /// <summary>
        /// Ignores both bounds and always returns a zero-length range at 0.
        /// </summary>
        public IGenericDataRange CalculateGenericRange(long rangeStart, long rangeEnd)
        {
            return new GenericDataRange(0, 0);
        }

        public long CalculateTimeFromAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue)
        {
            return 0;
        }

        public long CalculateTimeFromValue(long lastStartTime, PanningDirection panningDirection, double actualValue)
        {
            return 0;
        }

        public long CalculateTimeFromValue(ICompositeSessionController compositeSessionController, long lastStartTime, PanningDirection panningDirection, double actualValue)
        {
            return 0;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp)
        {
            return 0;
        }

        public double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp)
        {
            return 0;
        }

        /// <summary>
        /// Creates a new null adapter on every call, so two calls never return the same instance.
        /// </summary>
        public IGenericAxisAdapter GetAxis()
        {
            return new NullGenericAxisAdapter();
        }

        /// <summary>
        /// Always one zero-length range, never an empty array, so a caller that sums or indexes the
        /// result gets 0.
        /// </summary>
        public IGenericDataRange[] GetGenericRangesForLapsInRange(long rangeStart, long rangeEnd)
        {
            return new IGenericDataRange[] { new GenericDataRange(0, 0) };
        }

        public double GetLapLength(ICompositeSessionController compositeSessionController, ILap lap)
        {
            return 0.0;
        }

        public double GetLapLength(ILap lap)
        {
            return 0;
        }

        public long GetLapStartValue(long timestamp)
        {
            return 0;
        }

        public double GetLapXAxisStartValue(int lapIndex)
        {
            return 0;
        }

        /// <summary>
        /// Leaves mappedTimestamps as the caller passed it; the same holds for the other three fill
        /// overloads.
        /// </summary>
        public void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
        }

        public void GetMappedTimestampsAndValuesInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
        }

        public void GetMappedTimestampsInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
        }

        public void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps)
        {
        }

        public double GetPanningRatio(ICompositeSessionController compositeSession, long timeIncrement, double panningRate)
        {
            return 0;
        }

        public double GetSessionStartingAbsoluteValue(ICompositeSessionController session)
        {
            return 0;
        }

        public double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime)
        {
            return 0;
        }

        public double GetValueIntoLapOf(long timestamp)
        {
            return 0;
        }

        public double GetValueIntoLapOf(ICompositeSessionController compositeSession, long timestamp)
        {
            return 0.0;
        }

        /// <summary>
        /// Returns true for any session, unlike the zero and empty answers elsewhere.
        /// </summary>
        public bool HasData(ICompositeSessionController compositeSessionController)
        {
            return true;
        }

        public long TimeFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange)
        {
            return 0;
        }

        public double ValueFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange)
        {
            return 0;
        }

        /// <summary>
        /// Declared for the interface; nothing in this class raises MappingFailed or
        /// MappingSetupComplete.
        /// </summary>
        public event EventHandler MappingFailed;

        public event EventHandler MappingSetupComplete;
    }
}
