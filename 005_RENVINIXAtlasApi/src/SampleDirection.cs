namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Next is the zero value and so the default direction.
  /// </summary>
  public enum SampleDirection
  {
    Next,
    Previous,
    // Names other versions use.
    After = 2,
    Backward = 3,
    Center = 4,
    Forward = 5
  }
}
