/*
 * Ways to choose a timebase; Unknown is zero, and the later names are pinned to 6 to 12.
 */
namespace RENVINIX.Atlas.Api
{
  public enum TimebaseSource
  {
    Unknown,
    FastestInterval,
    ShortestInterval,
    MostRecentInterval,
    TimedIntervals,
    WholeSession,
    // Names other versions use.
    Across = 6,
    Entire = 7,
    Fastest = 8,
    Initial = 9,
    Last = 10,
    MouseAction = 11,
    Short = 12
  }
}
