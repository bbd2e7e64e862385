// Working replacement for the session-data library: the static core (licence members, settings, logging, metrics).
namespace MESL.SqlRace.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using MESL.SqlRace.Common;
    using MESL.SqlRace.Common.ConfigurationStore;
    using SELNEVO.Utilities;
    using SELNEVO.Utilities.Interfaces;

    public enum SQLRaceEventType
    {
        INFO,
        ERROR
    }

    public class SQLRaceEvent : EventArgs
    {
        public SQLRaceEvent(SQLRaceEventType sqlRaceEventType, string eventInfo)
        {
            this.SqlRaceEventType = sqlRaceEventType;
            this.EventInfo = eventInfo;
        }

        public SQLRaceEventType SqlRaceEventType { get; }

        public string EventInfo { get; }
    }

    public class CoreInitialisedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The library's entry point. Starting the library needs a licence server, which this replacement
    /// does not have: <see cref="Initialize"/> always refuses and the licence queries grant nothing.
    /// The session classes work when used directly.
    /// </summary>
    public static class Core
    {

        public static event EventHandler<CoreInitialisedEventArgs> CoreInitialized;

        public static event EventHandler<MESL.SqlRace.Domain.SQLRaceEvent> SQLRaceEvent;

        public static bool IsInitialized { get; private set; }

        public static string LicenceProgramName { get; set; }

        public static string LicenceOwnerName => null;

        public static bool ConfigurationProcessingMetricsEnabled { get; set; }

        public static bool MetricsEnabled { get; private set; }

        public static string MetricsConnectionString { get; private set; }

        public static IPEndPoint MetricsEndPoint { get; private set; }

        public static bool ServerStarted { get; private set; }

        public static IPEndPoint ServerEndPoint { get; private set; }

        /// <summary>Asks the licence server for a licence: there is none, so this always throws.</summary>
        public static void Initialize()
        {
            IsInitialized = false;
            var message = $"No licence is available for '{LicenceProgramName}'.";
            SQLRaceEvent?.Invoke(null, new MESL.SqlRace.Domain.SQLRaceEvent(SQLRaceEventType.ERROR, message));
            throw new LicenceException(message);
        }

        public static bool ValidateLicenceOption(string licenceOptionName) => false;

        public static IEnumerable<IConsortium> GetLicenceConsortiiums() => Enumerable.Empty<IConsortium>();

        public static void ConfigureMetrics(bool enableLogging, bool useExternalMetrics, IPEndPoint endPoint, string connectionString)
        {
            MetricsEnabled = enableLogging;
            MetricsEndPoint = useExternalMetrics ? endPoint : null;
            MetricsConnectionString = connectionString;
        }

        public static void TeardownMetrics()
        {
            MetricsEnabled = false;
            MetricsEndPoint = null;
            MetricsConnectionString = null;
        }

        public static void ConfigureServer(bool startServer, IPEndPoint serverEndPoint)
        {
            ServerStarted = startServer;
            ServerEndPoint = serverEndPoint;
        }

        public static void ConfigureServer(bool startServer, string serverDatabaseConnectionString, IPEndPoint serverEndPoint)
        {
            ConfigureServer(startServer, serverEndPoint);
        }

        public static void SetLoggingLevel(LogLevel level)
        {
            Log.Level = level;
        }

        /// <summary>Stores an application setting in the library settings file.</summary>
        public static void CreateOrUpdateAPISetting(string name, object value, SettingsType settingsType) => Store("api", name, value, settingsType);

        /// <summary>Stores a data access setting in the library settings file.</summary>
        public static void CreateOrUpdateRDASetting(string name, object value, SettingsType settingsType) => Store("rda", name, value, settingsType);

        public static bool TryGetAPISetting<T>(string name, out T value) => TryGet("api", name, out value);

        public static bool TryGetRDASetting<T>(string name, out T value) => TryGet("rda", name, out value);

        private static void Store(string section, string name, object value, SettingsType settingsType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A setting needs a name.", nameof(name));
            }

            var (type, text) = SessionStore.EncodeValue(value);
            LibrarySettings.Set(section, name, settingsType + "|" + type + "|" + text);
        }

        private static bool TryGet<T>(string section, string name, out T value)
        {
            value = default;
            var stored = name == null ? null : LibrarySettings.Get(section, name);
            if (stored == null)
            {
                return false;
            }

            var parts = stored.Split(new[] { '|' }, 3);
            var setting = (Value: SessionStore.DecodeValue(parts[1], parts.Length > 2 ? parts[2] : null), Type: parts[0]);
            if (setting.Value is T typed)
            {
                value = typed;
                return true;
            }

            try
            {
                value = (T)Convert.ChangeType(setting.Value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
