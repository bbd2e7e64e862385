/*
 * Session state names as strings: historical, live, created and indexed.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownSessionState
  {
    public const string Historical = "Historical";
    public const string Live = "Live";
    public const string Created = "Created";
    public const string Indexed = "Indexed";
  }
}
