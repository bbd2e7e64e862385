/*
 * Holds the settings, events and signals shared by recorders, and leaves recording itself to
 * subclasses through abstract members such as StartRecording, IsBusy and ShutdownRecording.
 * Settings arrive as string pairs in SetSettings, which fills the connection fields and then asks
 * the subclass to build its connection string, falling back to an older stored identifier when the
 * engine or source is blank. Property setters report changes through RecorderSettingChanged, while
 * state changes and initialisation go out as signals on the SignalBus. After
 * SubscribeToLiveSessionUpdateEvent records the active session key, the close of that session can
 * start a one-off background export of a SQLite data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Core.System;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Properties;
using RENVINIX.Atlas.Api.Signals;
using RENVINIX.Atlas.Api.Signals.Messages;
using RENVINIX.Atlas.Api.Status;
using RENVINIX.Atlas.Api.Data.Sessions;
using SELNEVO.Core;

using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Recorders
{
    /// <summary>
    /// Subclasses set IsInitialised and RecorderState and call the protected Notify methods; the
    /// base class owns the session service subscriptions and removes them on dispose.
    /// </summary>
    [Serializable]
    public abstract class RecorderBase : DisposableBase, IRecorder
    {
        protected const string AutoExportSessionsEnabledKey = "AutoExportSessionsEnabled";
        protected const string AutoRecordEnabledKey = "AutoRecordEnabled";
        protected const string SessionDetailsKey = "SessionDetails";
        protected const string SessionDetailsSourceKey = "SessionDetailsSource";
        protected const string PromoteToPrimaryKey = "PromoteToPrimary";
        protected const string DeleteSessionOnCloseKey = "DeleteSessionOnClose";
        protected const string RecorderColorKey = "RecorderColor";
        private const string DataSourceKey = "DataSource";
        private const string DbEngineKey = "DbEngine";
        private const string ExportsFolder = "Exports";
        /// <summary>
        /// Upper bound used by ExportSession when waiting for a stop in progress to finish; once it
        /// passes, the export is abandoned and only logged.
        /// </summary>
        private const int SessionExportWaitTimeoutSeconds = 30;
        private readonly ICompositeSessionColorProvider compositeSessionColorProvider;
        private readonly ILogger logger;
        private readonly IRecorderConfigurationService recorderConfigurationService;
        private readonly ISessionExportService sessionExportService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        protected readonly ISignalBus SignalBus;
        private bool isInitialised;
        private string? name;
        private bool promoteToPrimary;
        /// <summary>
        /// Starts as AtlasColor.Default, which the setter never takes from or returns to the
        /// composite color provider.
        /// </summary>
        private AtlasColor recorderColor;
        /// <summary>
        /// Session key captured when live-session events are subscribed; only the close of this
        /// session starts an export, and it is reset to SessionKey.Empty once an export is
        /// scheduled.
        /// </summary>
        private SessionKey sessionKeyToExport;

        protected RecorderBase(
            ILogger logger,
            IRecorderBaseDependencies recorderBaseDependencies)
        {
            this.logger = logger;
            this.sessionService = recorderBaseDependencies.SessionService;
            this.SignalBus = recorderBaseDependencies.SignalBus;
            this.compositeSessionColorProvider = recorderBaseDependencies.CompositeSessionColorProvider;
            this.recorderConfigurationService = recorderBaseDependencies.RecorderConfigurationService;
            this.sessionExportService = recorderBaseDependencies.SessionExportService;
            this.schedulerProvider = recorderBaseDependencies.SchedulerProvider;

            // Each instance gets a fresh identifier; Index stays at Int32.MaxValue until
            // SetSettings or a caller assigns one.
            this.InstanceIdentifier = Guid.NewGuid();
            this.Index = Int32.MaxValue;
            this.recorderColor = AtlasColor.Default;
        }

        public event EventHandler<ValueChangedEventArgs<string?>>? RecorderSettingChanged;

        public event EventHandler? RecorderSettingsLoaded;

        public event EventHandler<ValueChangedEventArgs<DataSourceState>>? RecorderStatusChanged;

        public abstract bool AutoRecordAvailable { get; }

        public abstract bool AutoRecordEnabled { get; set; }

        public bool AutoExportSessionsEnabled { get; set; }

        public string? DataSource { get; set; }

        /// <summary>
        /// Whether to delete the recorded session when it is closed.
        /// </summary>
        public bool DeleteRecordedSessionOnClose { get; set; }

        /// <summary>
        /// Whether to delete the session from this recorder when the session is closed.
        /// </summary>
        public bool DeleteSessionOnClose { get; protected set; }

        public string? DbEngine { get; set; }

        /// <summary>
        /// Whether the recorder is enabled or disabled.
        /// </summary>
        public abstract bool Enabled { get; set; }

        public string? ExportFolder { get; set; }

        /// <summary>
        /// The index of the Recorder instance.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// A unique identifier for the Recorder instance.  This value is generated when the recorder is loaded or created.
        /// </summary>
        public Guid InstanceIdentifier { get; set; }

        /// <summary>
        /// Whether this recorder has been initialised for use.
        /// </summary>
        public bool IsInitialised
        {
            get { return this.isInitialised; }
            protected set
            {
                // Equal values return early, so RecorderInitialised is sent only on a real change,
                // and that includes changing back to false.
                if (this.isInitialised == value) { return; }

                this.isInitialised = value;

                this.NotifyRecorderInitialised();
            }
        }

        /// <summary>
        /// Returns whether this recorder is currently idle (not recording or attempting to record).
        /// </summary>
        public abstract bool IsIdle { get; }

        /// <summary>
        /// Returns whether this recorder is currently recording.
        /// </summary>
        public abstract bool IsRecording { get; }

        /// <summary>
        /// Whether manual record is currently available.
        /// </summary>
        public abstract bool ManualRecordAvailable { get; }

        /// <summary>
        /// The name for the recorder as displayed to the user.
        /// </summary>
        public string? Name
        {
            get => this.name;
            set
            {
                // Skipping equal names keeps RecorderSettingChanged from firing for a no-op
                // assignment; the event carries the text Name.
                if (this.name == value) { return; }

                this.name = value;

                this.NotifyRecorderSettingChanged(nameof(Name));
            }
        }

        public PersistenceLevel PersistenceLevel { get; private set; }

        public bool PromoteToPrimary
        {
            get { return this.promoteToPrimary; }
            set
            {
                if (this.promoteToPrimary == value) { return; }

                this.promoteToPrimary = value;

                this.NotifyRecorderSettingChanged(PromoteToPrimaryKey);
            }
        }

        public AtlasColor RecorderColor
        {
            get { return this.recorderColor; }
            set
            {
                if (this.recorderColor == value) { return; }

                // The old color goes back to the provider only if it is neither AtlasColor.Default
                // nor the type's default value; for example, changing from Default to red releases
                // nothing and takes red, and changing red to blue releases red and then takes
                // blue.
                if(this.recorderColor != AtlasColor.Default && this.recorderColor != default(AtlasColor))
                {
                    this.compositeSessionColorProvider.ReleaseColor(this.recorderColor);
                }

                this.recorderColor = value;

                // A new value of Default is only stored, not taken, so setting Default frees the
                // old color without claiming another.
                if (this.recorderColor != AtlasColor.Default)
                {
                    this.compositeSessionColorProvider.TryTakeColor(this.recorderColor);
                }

                this.NotifyRecorderSettingChanged(RecorderColorKey);
            }
        }

        /// <summary>
        /// The current state of the recorder.
        /// </summary>
        public RecorderState RecorderState { get; protected set; }

        /// <summary>
        /// The recorder id.
        /// </summary>
        public string? RegistrationId { get; set; }

        /// <summary>
        /// Returns the session identifier text.
        /// </summary>
        public abstract string? SessionIdentifierText { get; set; }

        /// <summary>
        /// The key of the active session, or SessionKey.Empty.
        /// </summary>
        public abstract SessionKey SessionKey { get; }

        public void AddPersistenceLevel(PersistenceLevel addPersistenceLevel)
        {
            // PersistenceLevel is combined as bit flags: adding B to A gives A|B, and adding a
            // level already present changes nothing.
            this.PersistenceLevel |= addPersistenceLevel;
        }

        public string? GetConnectionIdentifierForRecorders()
        {
            return this.recorderConfigurationService.GetConnectionIdentifierForRecorders(this.DbEngine, this.DataSource);
        }

        public string? GetSQLRaceConnectionString()
        {
            return this.recorderConfigurationService.GetConnectionString(this.DbEngine, this.DataSource);
        }

        /// <summary>
        /// Returns a dictionary of setting key/value pairs.
        /// </summary>
        /// <returns>A dictionary of setting key/value pairs.</returns>
        public abstract IDictionary<string, string> GetSettings();

        public bool HasPersistenceLevel(PersistenceLevel checkPersistenceLevel)
        {
            // True only when every bit of the argument is set: with A|B stored, A gives true but
            // A|C gives false because C is missing.
            return (this.PersistenceLevel & checkPersistenceLevel) == checkPersistenceLevel;
        }

        /// <summary>
        /// Initialises any long running aspects of the recorder.
        /// </summary>
        public abstract void Initialise();

        public void RemovePersistenceLevel(PersistenceLevel removePersistenceLevel)
        {
            // Clears just the bits of the argument and keeps the rest; removing a level that is
            // not set leaves the value unchanged.
            this.PersistenceLevel = (PersistenceLevel)(this.PersistenceLevel & ~removePersistenceLevel);
        }

        /// <summary>
        /// Sets the SqlRace connection string using the "as is" data passed in.
        /// </summary>
        public abstract void SetSQLRaceConnectionString();

        public void SaveSettings()
        {
            // No settings are written here; the method only raises RecorderSettingChanged with the
            // name SaveSettings.
            this.NotifyRecorderSettingChanged(nameof(SaveSettings));
        }

        public virtual void SetSettings(IDictionary<string, string> recorderSettings)
        {
            // A missing Index key keeps the current value, while unparseable text such as abc sets
            // Index to 0.
            if (recorderSettings.TryGetValue(nameof(Index), out var indexText))
            {
                this.Index = Int32.TryParse(indexText, out var index)
                    ? index
                    : default;
            }

            if (recorderSettings.TryGetValue(nameof(Name), out var name))
            {
                this.Name = name;
            }

            if (recorderSettings.ContainsKey(DeleteSessionOnCloseKey))
            {
                // TryParse leaves false on failure, so a present but invalid value such as yes
                // turns the flag off.
                Boolean.TryParse(recorderSettings[DeleteSessionOnCloseKey], out var deleteRecordedSessionOnClose);
                this.DeleteRecordedSessionOnClose = deleteRecordedSessionOnClose;
            }

            if (recorderSettings.ContainsKey(AutoExportSessionsEnabledKey))
            {
                Boolean.TryParse(recorderSettings[AutoExportSessionsEnabledKey], out var autoExportSessionsEnabled);
                this.AutoExportSessionsEnabled = autoExportSessionsEnabled;
            }

            if (recorderSettings.TryGetValue(nameof(ExportFolder), out var exportFolder))
            {
                this.ExportFolder = exportFolder;
            }

            // DataSource is only read when DbEngine is present, and the connection string is only
            // built when both keys exist.
            if (recorderSettings.TryGetValue(DbEngineKey, out var dbEngine))
            {
                this.DbEngine = dbEngine;

                if (recorderSettings.TryGetValue(DataSourceKey, out var dataSource))
                {
                    this.DataSource = dataSource;

                    // A present but empty engine or source falls back to the older stored
                    // identifier; this branch returns before RecorderSettingsLoaded is raised.
                    if (String.IsNullOrEmpty(this.DbEngine) || String.IsNullOrEmpty(this.DataSource))
                    {
                        GetConnectionStringFromOldSetting();
                        return;
                    }
                    else
                    {
                        // Reached only when both DbEngine and DataSource hold non-empty text.
                        this.SetSQLRaceConnectionString();
                    }
                }
            }

            // Raised after all recognised keys are applied, including when no connection keys are
            // present at all.
            this.RecorderSettingsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Starts recorder.
        /// </summary>
        public abstract void StartRecording();

        /// <summary>
        /// Stops recorder, waits for shut down.
        /// </summary>
        public virtual void StopRecording()
        {
            // Only the update handler is detached; LiveSessionClosed stays subscribed, so the
            // close of the recorded session can still start an auto-export.
            this.sessionService.LiveSessionUpdated -= HandleLiveSessionUpdated;
        }

        public void StopRecordingAndDisableAutoRecord()
        {
            // When not recording nothing changes, including AutoRecordEnabled; otherwise auto
            // record is turned off before the stop is requested.
            if (this.IsRecording)
            {
                this.AutoRecordEnabled = false;
                this.StopRecording();
            }
        }

        /// <summary>
        /// Validate all values on recorder.  Return true if all fields are valid.
        /// </summary>
        /// <returns>Returns whether all fields are valid.</returns>
        public abstract bool ValidateConfiguration();

        /// <summary>
        /// Stop recorder without waiting for shut down.
        /// </summary>
        protected abstract void ForceStopRecorder();

        protected abstract bool IsBusy();

        protected abstract bool IsRecordStopInProgress();

        /// <summary>
        /// Shutdown recording.
        /// </summary>
        /// <param name="timeout">The maximum time to wait for the recorder to shut down, in milliseconds.</param>
        /// <returns>Whether the recorder successfully shut down within the specified time limit.</returns>
        protected abstract bool ShutdownRecording(int timeout);

        protected override void OnDisposeManagedResources()
        {
            // Both session service handlers are removed so a disposed recorder no longer reacts to
            // live session events; removing a handler that was never added is a no-op for events.
            this.sessionService.LiveSessionUpdated -= HandleLiveSessionUpdated;
            this.sessionService.LiveSessionClosed -= OnLiveSessionClosed;
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a property setter that calls
        /// without arguments reports its own property name.
        /// </summary>
        protected void NotifyRecorderSettingChanged([System.Runtime.CompilerServices.CallerMemberName] string settingName = "")
        {
            this.RecorderSettingChanged?.Invoke(this, new ValueChangedEventArgs<string?>(settingName));
        }

        protected void NotifyRecorderStateChanged(RecorderState previousRecorderState, RecorderState currentRecorderState)
        {
            this.SignalBus.Send(new RecorderStateChanged(this, previousRecorderState, currentRecorderState));
        }

        protected void NotifyRecorderStatusChanged(DataSourceState dataSourceState)
        {
            // Reports the same state as both the old and the new value, for callers that have no
            // previous state.
            this.NotifyRecorderStatusChanged(dataSourceState, dataSourceState);
        }

        protected void NotifyRecorderStatusChanged(DataSourceState oldDataSourceState, DataSourceState newDataSourceState)
        {
            this.RecorderStatusChanged?.Invoke(this, new ValueChangedEventArgs<DataSourceState>(oldDataSourceState, newDataSourceState));
        }

        protected bool StopAndWait(int timeoutSeconds)
        {
            // The stop is requested without waiting, then IsBusy is polled every 500 ms; the
            // result is false if the recorder is still busy after timeoutSeconds, e.g. 10 gives at
            // most about 20 polls, and the polling task keeps running after the wait gives up.
            this.ForceStopRecorder();

            return Task.Run(async () =>
            {
                while (this.IsBusy())
                {
                    await Task.Delay(500);
                }

            }).Wait(new TimeSpan(0, 0, timeoutSeconds));
        }

        protected void SubscribeToLiveSessionUpdateEvent()
        {
            this.logger.Trace("RecorderBase.SubscribeToLiveSessionUpdateEvent RecorderName={0} InstanceIdentifier={1}", this.Name, this.InstanceIdentifier);

            // Removing before adding keeps repeated calls from registering the handler twice,
            // which would run it twice per event.
            this.sessionService.LiveSessionUpdated -= HandleLiveSessionUpdated;
            this.sessionService.LiveSessionUpdated += HandleLiveSessionUpdated;

            this.sessionService.LiveSessionClosed -= OnLiveSessionClosed;
            // The key is captured between removal and re-adding so the close handler compares
            // against the session active at this call.
            this.sessionKeyToExport = this.SessionKey;
            this.sessionService.LiveSessionClosed += OnLiveSessionClosed;
        }

        private void ExportSession(SessionKey sessionKey)
        {
            // Waits for any stop in progress, polling every 100 ms for up to 30 seconds; on
            // timeout it logs an error and skips the export.
            if (!WaitForStopRecordingToComplete(timeoutSeconds: SessionExportWaitTimeoutSeconds))
            {
                this.logger.Error($"Unable to export session {sessionKey}, timed out after waiting {SessionExportWaitTimeoutSeconds} seconds for recorder to stop");
                return;
            }

            string? exportDirectory = null;
            // ExportFolder wins when set; otherwise the export goes to an Exports folder beside
            // the data source, e.g. C:\data\run.db gives C:\data\Exports.
            if (!String.IsNullOrEmpty(this.ExportFolder))
            {
                exportDirectory = this.ExportFolder;
            }
            else
            {
                var directory = Path.GetDirectoryName(this.DataSource);
                if (directory != null)
                {
                    exportDirectory = Path.Combine(directory, ExportsFolder);
                }
            }

            // When no directory can be derived, for example from a null DataSource, nothing is
            // exported and no status message is sent.
            if (!String.IsNullOrEmpty(exportDirectory))
            {
                this.SignalBus.SendStatusMessage($"Started exporting session {sessionKey} to {exportDirectory}", StatusMessageState.Normal);

                try
                {
                    // Only SQLite recorders auto-export, so the data source file is exported as an
                    // SQLite source. The completion message is sent only when progress reports
                    // exactly 100.
                    this.sessionExportService.Export(
                        sessionKey: sessionKey,
                        identifier: this.SessionIdentifierText,
                        isSqlite: true,
                        connectionString: this.DataSource,
                        targetDir: exportDirectory,
                        progressCallback: i =>
                        {
                            if (i == 100)
                            {
                                this.SignalBus.SendStatusMessage($"Completed exporting session {sessionKey} to {exportDirectory}", StatusMessageState.Normal);
                            }
                        });
                }
                catch (Exception ex)
                {
                    // Export failures are logged and not rethrown, since this runs as a scheduled
                    // background action with no caller to receive them.
                    this.logger.Error($"Unable to export session {sessionKey} to {exportDirectory}", ex);
                }
            }
        }

        private void GetConnectionStringFromOldSetting()
        {
            try
            {
                // The fallback applies only when the configuration service reports an older
                // identifier; any exception is logged and not rethrown.
                if (this.recorderConfigurationService.TryGetOldConnectionIdentifier(out var dbEngine, out var dataSource))
                {
                    this.DbEngine = dbEngine;
                    this.DataSource = dataSource;
                    this.SetSQLRaceConnectionString();
                }
            }
            catch (Exception ex)
            {
                this.logger.Error("Unable to set default connection string", ex);
            }
        }

        private void HandleLiveSessionUpdated(object? sender, LiveSessionSummaryEventArgs eventArgs)
        {
            // Only traces the live session key next to this recorder's key; it changes no state.
            this.logger.Trace("RecorderBase.HandleLiveSessionUpdated liveSessionKey={0} recorderSessionKey={1}",
                eventArgs.SessionSummary.Key, this.SessionKey);
        }

        private void NotifyRecorderInitialised()
        {
            this.SignalBus.Send(new RecorderInitialised(this));
        }

        private bool WaitForStopRecordingToComplete(int timeoutSeconds)
        {
            return Task.Run(async () =>
            {
                // Polls every 100 ms until the subclass reports no stop in progress; Wait returns
                // false once the timeout passes.
                while (this.IsRecordStopInProgress())
                {
                    await Task.Delay(100);
                }

            }).Wait(new TimeSpan(0, 0, timeoutSeconds));
        }

        private void OnLiveSessionClosed(object? sender, SessionSummaryEventArgs e)
        {
            this.StartExport(e.SessionSummary.Key);
        }

        private void StartExport(SessionKey sessionSummaryKey)
        {
            // Closures of any session other than the captured one are ignored.
            if (sessionSummaryKey != this.sessionKeyToExport)
            {
                return;
            }

            // Non-SQLite engines and disabled auto-export leave the subscription and the captured
            // key in place, so a later close of the same session is checked again.
            if(this.DbEngine != Resources.SQLiteDbEngineFriendlyName || this.AutoExportSessionsEnabled == false)
            {
                return;
            }

            // Unsubscribing here makes the export run at most once per subscription.
            this.sessionService.LiveSessionClosed -= OnLiveSessionClosed;

            // The key is copied before the field is reset below, because the scheduled action runs
            // later on the task pool and would otherwise read SessionKey.Empty.
            var sessionKeyToExportCapture = this.sessionKeyToExport;
            // Scheduling on the task pool keeps the wait of up to 30 seconds and the export off
            // the thread that raised LiveSessionClosed.
            Scheduler.Schedule(this.schedulerProvider.TaskPool, () =>
            {
                this.ExportSession(sessionKeyToExportCapture);
            });

            this.sessionKeyToExport = SessionKey.Empty;
        }
    }
}
