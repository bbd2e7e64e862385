/*
 * Contract for one axis: a start and end that can both be set, a derived length, a custom grid
 * size, and methods that turn raw values into formatted labels, units, grid steps and cursor
 * readouts.
 */
namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IAxis
  {
    double AxisRangeEnd { get; set; }
    double AxisRangeLength { get; }
    double AxisRangeStart { get; set; }
    double CustomGridSize { get; set; }
    double CustomGridSizeInAxisUnits { get; }

    ValueFormat ValueFormat { get; }

    double ClampToNearestGridSize(double unitsPerGridCell);
    double ConvertValueToAppropriateViewingUnits(double value);
    string FormatAxisValue(double value);
    string FormatGridValue(double interval);
    double FractionOfWidthToValue(double fractionOfWidth);
    long GetMinRangeAllowed();
    string GetUnitOfMeasure(double value);
    string GetValueCursorFormatString();
    // rangeStart is ignored in time mode
    string GetValueCursorPosition(double value, long timestamp, long rangeStart, short millisecondsFraction);
  }
}
