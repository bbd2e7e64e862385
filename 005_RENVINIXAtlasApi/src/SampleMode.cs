using System.ComponentModel;

namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// The Description attributes hold the display text, so renaming a member leaves its shown label
  /// unchanged.
  /// </summary>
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
  }
}
