/*
 * Manages a named metrics logging session behind a connection string. Sessions are started by name
 * and stopped with an optional close. Data and event entries each carry a name, description,
 * category and converted value, and IsEnabled reports whether logging is on.
 */
namespace RENVINIX.Atlas.Platform.Interfaces.Diagnostics
{
    using System;
    using MESL.SqlRace.Domain;
    using PRIDETIX.SqlRace.RTA;

    internal interface ISqlRaceMetricsSession : IDisposable
    {
        string ConnectionString { get; }

        bool IsEnabled { get; }

        void CloseSession(string sessionName);

        void LogData(string name, string description, string category, string units, double convertedValue);

        void LogEvent(string name, string description, string category, double convertedValue, string additional);

        void ResetMetricsDatabase(string connectionString);

        void StartLogging(string sessionName);

        void StopLogging(bool closeSession);
    }
}
