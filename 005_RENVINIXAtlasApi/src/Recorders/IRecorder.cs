/*
 * Recorder contract covering configuration, state and control. Settings travel as a string
 * dictionary through GetSettings and SetSettings, and SaveSettings persists them; the database
 * engine and data source are plain strings. Events report changed settings, loaded settings and
 * data-source status changes. Recording is driven by StartRecording and StopRecording, alongside
 * flags for auto and manual availability, and the persistence level is changed and checked through
 * the Add, Remove and Has methods.
 */
using System;
using System.Collections.Generic;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Data.DataSource;
using SELNEVO.Core;

namespace RENVINIX.Atlas.Api.Recorders
{
    public interface IRecorder
    {
        /// <summary>
        /// RecorderSettingChanged carries string values, and RecorderStatusChanged carries
        /// DataSourceState values.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<String>> RecorderSettingChanged;
        event EventHandler RecorderSettingsLoaded;
        event EventHandler<ValueChangedEventArgs<DataSourceState>> RecorderStatusChanged;

        bool AutoExportSessionsEnabled { get; set; }

        bool AutoRecordAvailable { get; }

        bool AutoRecordEnabled { get; set; }
        string DataSource { get; set; }
        string DbEngine { get; set; }
        /// <summary>
        /// DeleteRecordedSessionOnClose is settable, while DeleteSessionOnClose is read-only.
        /// </summary>
        bool DeleteRecordedSessionOnClose { get; set; }

        bool DeleteSessionOnClose { get; }

        bool Enabled { get; set; }
        string ExportFolder { get; set; }
        int Index { get; set; }

        /// <summary>
        /// Both the Guid identity and the Index are settable.
        /// </summary>
        Guid InstanceIdentifier { get; set; }

        bool IsIdle { get; }

        bool IsInitialised { get; }

        bool IsRecording { get; }

        bool ManualRecordAvailable { get; }

        String Name { get; set; }
        PersistenceLevel PersistenceLevel { get; }

        bool PromoteToPrimary { get; set; }

        AtlasColor RecorderColor { get; set; }

        RecorderState RecorderState { get; }

        string RegistrationId { get; set; }

        string SessionIdentifierText { get; set; }
        SessionKey SessionKey { get; }

        void AddPersistenceLevel(PersistenceLevel addPersistenceLevel);
        string GetConnectionIdentifierForRecorders();

        IDictionary<string, string> GetSettings();

        /// <summary>
        /// The connection string is read through this getter and produced through
        /// SetSQLRaceConnectionString, which takes no argument.
        /// </summary>
        string GetSQLRaceConnectionString();

        bool HasPersistenceLevel(PersistenceLevel checkPersistenceLevel);
        void Initialise();

        void RemovePersistenceLevel(PersistenceLevel removePersistenceLevel);

        void SaveSettings();

        void SetSettings(IDictionary<string, string> recorderSettings);

        void SetSQLRaceConnectionString();

        void StartRecording();

        void StopRecording();

        void StopRecordingAndDisableAutoRecord();

        bool ValidateConfiguration();
    }
}
