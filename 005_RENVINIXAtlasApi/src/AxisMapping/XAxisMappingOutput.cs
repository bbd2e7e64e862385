using System;

namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// The mapped x-axis values at their timestamps, and the last raw value the mapping read. A new
  /// output holds no samples.
  /// </summary>
  public class XAxisMappingOutput
  {
    public long[] Timestamps { get; set; } = Array.Empty<long>();
    public double[] Values { get; set; } = Array.Empty<double>();
    public double LastRawValue { get; set; }
  }
}
