/*
 * Session type strings for a standard session and a file session.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownSessionTypes
  {
    public const string Session = "Session";
    public const string FileSession = "FileSession";
  }
}
