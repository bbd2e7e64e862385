/*
 * One axis tick, with its label, value and timestamp.
 */
namespace RENVINIX.Atlas.Api.AxisMapping
{
  public interface IAxisTick
  {
    string Label { get; }
    double Timestamp { get; }
    double Value { get; }
  }
}
