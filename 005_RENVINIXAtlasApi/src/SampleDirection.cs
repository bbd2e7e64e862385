namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Next is the zero value and so the default direction.
  /// </summary>
  public enum SampleDirection
  {
    Next,
    Previous
  }
}
