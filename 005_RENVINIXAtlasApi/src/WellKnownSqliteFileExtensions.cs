/*
 * SQLite session file extensions, each including its leading dot.
 */
namespace RENVINIX.Atlas.Api
{
  public static class WellKnownSqliteFileExtensions
  {
    public const string Ssn2 = ".ssn2";
    public const string Ssndb = ".ssndb";
  }
}
