namespace RENVINIX.Atlas.Api
{
  /// <summary>
  /// Unknown is the zero value, so an unset source reads as Unknown.
  /// </summary>
  public enum TimebaseSource
  {
    Unknown,
    FastestInterval,
    ShortestInterval,
    MostRecentInterval,
    TimedIntervals,
    WholeSession
  }
}
