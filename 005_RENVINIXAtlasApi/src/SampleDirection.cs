namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Next is the zero value and so the default direction.
  /// </summary>
  public enum SampleDirection
  {
    Next,
    Previous,
    // Names other versions use: After and Forward are Next, Backward is Previous.
    After = Next,
    Backward = Previous,
    Center = 4,
    Forward = Next
  }
}
