/*
 * Joins the lap's session key and lap id with an underscore to form a string identifier.
 */
using MESL.SqlRace.Domain;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class SqlRaceLapExtensions
    {
        public static string GetIdentifier(this Lap lap)
        {
            return $"{lap.SessionKey}_{lap.LapId}";
        }
    }
}
