/*
 * Holds the property key strings used on lap markers: lap id, lap number, trigger source and
 * count-for-fastest.
 */
namespace RENVINIX.Atlas.Platform.Data.Utilities;

internal static class WellKnownMarkerProperties
{
    internal const string LapMarkerLapId = "lapId";
    internal const string LapMarkerLapNumber = "lapNumber";
    internal const string LapMarkerTriggerSource = "triggerSource";
    internal const string LapMarkerCountForFastest = "countForFastest";
}
