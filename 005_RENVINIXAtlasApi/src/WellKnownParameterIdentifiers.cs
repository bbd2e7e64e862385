/*
 * The time-difference identifier is name, colon, application, giving TDiff:Internal.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownParameterIdentifiers
  {
    public const string TimeDiffIdentifier = TimeDiffParameterName + ":" + TimeDiffApplicationName;
    public const string TimeDiffParameterName = "TDiff";
    public const string TimeDiffApplicationName = "Internal";
  }
}
