/*
 * Sampling modes. The first six take values 0 to 5 and carry Description text for display. The
 * later names are pinned to 6 to 14 without descriptions, so the two groups never share a value.
 */
using System.ComponentModel;

namespace RENVINIX.Atlas.Api
{
  public enum SampleMode
  {
    [Description("First Value")]
    FirstValue,
    [Description("Minimum")]
    Minimum,
    [Description("Maximum")]
    Maximum,
    [Description("Mean")]
    Mean,
    [Description("Minimum To Maximum")]
    MinimumToMaximum,
    [Description("Maximum To Minimum")]
    MaximumToMinimum,
    // Names other versions use.
    All = 6,
    MaximumInterpolated = 7,
    MaximumValue = 8,
    MinMaxAggregate = 9,
    MinMaxEnvelope = 10,
    MinimumInterpolated = 11,
    MinimumValue = 12,
    RelativeFast = 13,
    RelativeSlow = 14
  }
}
