/*
 * Lists SQL Race logging levels, from Trace through Error, plus Off.
 */
namespace RENVINIX.Atlas.Platform.Data.Adapters;

public enum SqlRaceLoggingLevel
{
    Trace,
    Debug,
    Info,
    Warn,
    Error,
    Off
}
