// Working replacement for the session-data library: common helpers (logging, memory streams).
namespace MESL.SqlRace.Common
{
    using System;
    using System.Diagnostics;
    using System.IO;

    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Off
    }

    /// <summary>The library's log: writes to the trace listeners at or above the configured level.</summary>
    public static class Log
    {
        public static LogLevel Level { get; set; } = LogLevel.Warn;

        public static void Write(LogLevel level, Exception exception, string message)
        {
            if (level < Level || Level == LogLevel.Off)
            {
                return;
            }

            Trace.WriteLine($"[{level}] {message}{(exception == null ? string.Empty : ": " + exception)}");
        }

        public static void Warn(Exception exception, string message) => Write(LogLevel.Warn, exception, message);

        public static void Warn(string message) => Write(LogLevel.Warn, null, message);

        public static void Error(Exception exception, string message) => Write(LogLevel.Error, exception, message);

        public static void Info(string message) => Write(LogLevel.Info, null, message);
    }

    /// <summary>A memory stream holding an exported session.</summary>
    public class FragmentedMemoryStream : MemoryStream
    {
        public FragmentedMemoryStream()
        {
        }

        public FragmentedMemoryStream(byte[] buffer)
        {
            this.Write(buffer, 0, buffer.Length);
            this.Position = 0;
        }
    }
}

namespace MESL.SqlRace.Common.ConfigurationStore
{
    public enum SettingsType
    {
        SystemBool,
        UserBool,
        SystemInt,
        SystemLong,
        SystemDouble,
        SystemDateTime,
        SystemString
    }
}
