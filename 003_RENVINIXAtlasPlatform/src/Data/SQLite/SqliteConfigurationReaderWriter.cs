/*
 * Forwards SQLite configuration reads, writes and change events to the SqlRace domain
 * reader/writer. It fetches that object only when the core initialiser raises CoreInitialised, so
 * until then the field is null. Every getter, setter and event subscription therefore needs core
 * initialisation to have happened first. Event add and remove pass handlers straight through, so a
 * handler is attached to whichever domain object is held at the time it subscribes.
 */
namespace RENVINIX.Atlas.Platform.Data.SQLite
{
    using System;
    using Api.Data.SQLite;
    using Interfaces.Initialisation;
    using MESDatabase = MESL.SqlRace.Domain.Database;

    internal class SqliteConfigurationReaderWriter : ISqliteConfigurationReaderWriter
    {
        /// <summary>
        /// Set only by the CoreInitialised handler in the constructor, and null before that event
        /// fires.
        /// </summary>
        private MESDatabase.ISqliteConfigurationReaderWriter sqliteConfigurationServiceReaderWriter;

        public SqliteConfigurationReaderWriter(ISqlRaceCoreInitialiserWrapper sqlRaceCoreInitialiser)
        {
            sqlRaceCoreInitialiser.CoreInitialised +=
                (o, e) =>
                {
                    // Each CoreInitialised event fetches the object again from the static accessor
                    // and replaces the stored reference.
                    sqliteConfigurationServiceReaderWriter =
                        MESDatabase.SqliteConfigurationReaderWriter.GetSqliteConfigurationReaderWriter();
                };
        }

        public event EventHandler DeleteSessionOnCloseChanged
        {
            // Handlers go onto the domain object directly, so this type keeps no handler list of
            // its own.
            add => sqliteConfigurationServiceReaderWriter.DeleteSessionOnCloseChanged += value;
            remove => sqliteConfigurationServiceReaderWriter.DeleteSessionOnCloseChanged -= value;
        }

        public event EventHandler LiveSessionCachePathChanged
        {
            add => sqliteConfigurationServiceReaderWriter.LiveSessionCachePathChanged += value;
            remove => sqliteConfigurationServiceReaderWriter.LiveSessionCachePathChanged -= value;
        }

        public bool GetDeleteSessionOnClose()
        {
            return sqliteConfigurationServiceReaderWriter.GetDeleteSessionOnClose();
        }

        public string GetLiveSessionCachePath()
        {
            return sqliteConfigurationServiceReaderWriter.GetLiveSessionCachePath();
        }

        public void SetDeleteSessionOnClose(bool deleteRecordedSessionOnClose)
        {
            sqliteConfigurationServiceReaderWriter.SetDeleteSessionOnClose(deleteRecordedSessionOnClose);
        }

        public void SetLiveSessionCachePath(string newPath)
        {
            sqliteConfigurationServiceReaderWriter.SetLiveSessionCachePath(newPath);
        }
    }
}
