namespace RENVINIX.Atlas.Api.AxisMapping
{
  /// <summary>
  /// Left is the zero value and so the default direction.
  /// </summary>
  public enum PanningDirection
  {
    Left,
    Right,
    // Names other versions use.
    Forward = 2
  }
}
