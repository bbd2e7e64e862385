/*
 * Marker type strings: Custom is upper-case MARKER, LapTrigger is camel case.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownMarkerTypes
  {
    public const string Custom = "MARKER";
    public const string LapTrigger = "lapTrigger";
  }
}
