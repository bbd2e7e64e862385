namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// A time format string and the number of fraction-of-second digits it shows.
  /// </summary>
  public class ValueFormat
  {
    public ValueFormat(string format, int millisecondsFraction)
    {
      Format = format;
      MillisecondsFraction = millisecondsFraction;
    }

    public string Format { get; }
    public int MillisecondsFraction { get; }
  }
}
