/*
 * What the UI needs from the generic x-axis. It adds to IRangeConsumer the current range bounds,
 * which are read-only here, unlike in IAxis, with only CustomGridSize settable. It also converts
 * between timestamps, axis values and fractions of the axis width, formats grid and cursor values,
 * and builds tick arrays. Two events, RangeChanged and RangeAndLengthChanged, are offered for
 * range changes.
 */
using System;
using RENVINIX.Atlas.Api.Data;
using RENVINIX.Atlas.Api.Data.Sessions;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  // This interface describes the main interactions the UI needs with the generic axis.  This excludes the charts for
  // now 
  public interface IGenericAxisAdapter : IRangeConsumer
  {
    event EventHandler RangeAndLengthChanged;
    event EventHandler RangeChanged;

    double AxisRangeEnd { get; }
    double AxisRangeLength { get; }
    double AxisRangeStart { get; }
    double CustomGridSize { get; set; }
    double CustomGridSizeInAxisUnits { get; }

    double ClampToNearestGridSize(double unitsPerGridCell);
    IQuantifiedValue ConvertValueToAppropriateViewingUnits(double value);
    double FractionOfAxisWidthToValue(double fractionOfWidth);
    string GetValueCursorFormatString();
    string GetValueCursorPosition(long point, short millisecondsFraction);
    double GetValueIntoLapOf(long timestamp);
    string FormatGridValue(double interval);
    IAxisTick[] GetAxisTicks(double interval, double offset, int additionalOffscreenTicks);
    double TimestampToValue(long timestamp);
    double GetValueFromRelativeMovement(ICompositeSessionController compositeSession, long startTimestamp, long elapsedTime);
    /// <summary>
    /// FractionOfAxisWidthToTimestamp and TimestampToFractionOfAxisWidth convert in opposite
    /// directions between a timestamp and a position across the axis width.
    /// </summary>
    long FractionOfAxisWidthToTimestamp(double fractionOfWidth);
    double TimestampToFractionOfAxisWidth(long timestamp);
    string GetAppropriateUnitOfMeasure(double value);
    long GetMinRangeAllowed();
  }
}
