/*
 * Converts between the platform's SqlRaceLoggingLevel, raw integers and the library's LogLevel.
 * The six levels handled each map to the LogLevel of the same name. Any other value throws
 * ArgumentException instead of falling back to a default.
 */
using System;
using LogLevel = MESL.SqlRace.Common.LogLevel;
using RENVINIX.Atlas.Platform.Data.Adapters;

namespace RENVINIX.Atlas.Platform.Extensions
{
    internal static class SqlRaceLoggingLevelExtensions
    {
        public static LogLevel ToLogLevel(this SqlRaceLoggingLevel level)
        {
            switch (level)
            {
                case SqlRaceLoggingLevel.Trace:
                    return LogLevel.Trace;
                case SqlRaceLoggingLevel.Debug:
                    return LogLevel.Debug;
                case SqlRaceLoggingLevel.Info:
                    return LogLevel.Info;
                case SqlRaceLoggingLevel.Warn:
                    return LogLevel.Warn;
                case SqlRaceLoggingLevel.Error:
                    return LogLevel.Error;
                case SqlRaceLoggingLevel.Off:
                    return LogLevel.Off;
                default:
                    throw new ArgumentException("Unsupported log level: " + level);
            }
        }

        public static SqlRaceLoggingLevel ToSqlRaceLoggingLevel(this int value)
        {
            // Enum.IsDefined rejects integers that match no declared member. A plain cast would
            // accept such a value, so the check makes it throw instead.
            if (Enum.IsDefined(typeof(SqlRaceLoggingLevel), value))
            {
                return (SqlRaceLoggingLevel) value;
            }

            throw new ArgumentException($"Invalid value for {nameof(SqlRaceLoggingLevel)}: {value}");
        }
    }
}
