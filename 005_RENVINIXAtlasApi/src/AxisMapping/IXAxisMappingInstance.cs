using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// Most queries come in pairs. One overload takes an explicit composite session, and the other
  /// uses the session the controller configured the instance for.
  /// </summary>
  public interface IXAxisMappingInstance
  {
    /// <summary>
    /// Raised when the instance has finished setting up for its session.
    /// </summary>
    event EventHandler MappingSetupComplete;

    string DisplayUnits { get; }
    // returns true if the axis mapping expects input data from the PDA
    bool HasParameterInputs { get; }
    string MappingName { get; }

    IGenericDataRange CalculateGenericRange(long rangeStart, long rangeEnd);
    long CalculateTimeFromAbsoluteValue(ICompositeSessionController session, double axisAbsoluteValue);
    /// <summary>
    /// lastStartTime and the panning direction set the point from which the value is walked to find
    /// a time.
    /// </summary>
    long CalculateTimeFromValue(long lastStartTime, PanningDirection panningDirection, double actualValue);
    long CalculateTimeFromValue(ICompositeSessionController compositeSessionController, long lastStartTime, PanningDirection panningDirection, double actualValue);

    // This returns the value (e.g distance or time in seconds) into the entire session at the given timestamp
    // Useful for things like the time delta or the cursor readout
    double GetAbsoluteAxisValueIntoSessionAtTimestamp(ICompositeSessionController session, long timestamp);
    double GetAbsoluteAxisValueIntoSessionAtTimestamp(long timestamp);
    IGenericAxisAdapter GetAxis();
    IGenericDataRange[] GetGenericRangesForLapsInRange(long rangeStart, long rangeEnd);

    // This will return a value in the mappings axis units e.g. meters in distance mode.
    double GetLapLength(ICompositeSessionController compositeSessionController, ILap lap);
    double GetLapLength(ILap lap);

    // This will return a value in the mappings axis units e.g. meters (this could be a value from the PDA) at the start of the Lap within
    // which the given timestamp occurs, this is generally used for the legend.
    long GetLapStartValue(long timestamp);

    // This will return a value in the mappings axis units e.g. meters from the PDA at the 'reset point' e.g. the x (meters) 
    // point returned would be 0 meters even if the lap did not start at 0 meters, used for the x axis.
    double GetLapXAxisStartValue(int lapIndex);

    /// This function will calculate a list of timestamps to be displayed on the x axis for the
    /// given range at the given number of samples.  It also takes in an interval and direction,
    /// which specifies if the display should be time, distance or whatever the axis is being
    /// mapped to going left to right, or if we should calculate the timestamps going right to left.
    void GetMappedTimestampsAndValuesInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
    /// <summary>
    /// Results are written into the supplied mappedTimestamps object rather than returned, and the
    /// caller supplies and owns that object.
    /// </summary>
    void GetMappedTimestampsAndValuesInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
    void GetMappedTimestampsInRange(long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);
    void GetMappedTimestampsInRange(ICompositeSessionController compositeSession, long rangeStart, long rangeEnd, int numberOfSamples, double axisInterval, bool calculateLeftToRight, TimestampValuesBase mappedTimestamps);

    /// <summary>
    /// Converts a time increment and a panning rate into an axis movement ratio for the session.
    /// </summary>
    double GetPanningRatio(ICompositeSessionController compositeSession, long timeIncrement, double panningRate);

    // This will return a value in the mappings axis units e.g. meters from the PDA at the start of the session
    double GetSessionStartingAbsoluteValue(ICompositeSessionController session);

    // This will return a value into the session in the mappings axis units e.g. meters into the session
    double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime);

    // This will return a value in the mappings axis units e.g. meters (this could be a value from the PDA) into the start of the Lap within
    double GetValueIntoLapOf(long timestamp);
    double GetValueIntoLapOf(ICompositeSessionController compositeSession, long timestamp);

    /// <summary>
    /// Check this before querying a session that may have no mapped data.
    /// </summary>
    bool HasData(ICompositeSessionController compositeSessionController);

    /// <summary>
    /// Both bounds are timestamps and the fraction picks a point between them. One method returns
    /// that point as a time, the other as an axis value.
    /// </summary>
    long TimeFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange);
    double ValueFromFractionOfRange(long rangeStart, long rangeEnd, double fractionOfRange);
  }
}
