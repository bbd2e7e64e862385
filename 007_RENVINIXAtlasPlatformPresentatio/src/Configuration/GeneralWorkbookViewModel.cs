/*
 * Exposes the General/Workbook settings to a configuration page and writes every change straight
 * back through ConfigurationService. Each property setter stores its backing field, writes the
 * value under General/Workbook, then raises a change notification, with no check for an unchanged
 * value. LoadConfiguration reads each stored setting into its field and then, for most of them,
 * assigns it through the property, so loading also writes the read value back and notifies the
 * view. Empty folder paths are replaced by defaults built from IAtlasEnvironmentInfoProvider, and
 * the two select commands let a folder browser dialog overwrite those paths.
 */
using System.IO;
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// The view model for the General "Workbook" configuration.
    /// </summary>
    internal sealed class GeneralWorkbookViewModel : ConfigurationViewModelBase, IGeneralWorkbookViewModel
    {
        #region Constants

        /// <summary>
        /// Appended to MyDocumentsAtlasRootFolder by GetDefaultWorkbookFolderPath to form the
        /// fallback workbook folder.
        /// </summary>
        private const string DefaultWorkbookFolderName = "Workbooks";

        #endregion

        #region Fields

        /// <summary>
        /// Supplies the roots for both default folders that LoadConfiguration fills in when the
        /// stored paths are empty.
        /// </summary>
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        /// <summary>
        /// Shows the folder browser for the two select commands.
        /// </summary>
        private readonly IDialogProvider dialogProvider;
        private bool autoFitLaps;
        private int autoFitLimit;
        private int autoSaveInterval;
        private bool isOpenLastWorkbookWhenStartingAtlas;
        private bool loadSessionsWithWorkbooks;
        private int recentWorkbookMaxCount;
        /// <summary>
        /// Persisted as the enum's ToString() text rather than as a number; LoadConfiguration maps
        /// that text back.
        /// </summary>
        private RecorderLocation recorderLocation;
        private bool workbookFolderEnabled;
        private string workbookFolderPath;
        private bool workbookBackupsEnabled;
        private string workbookBackupsFolderPath;
        private int workbookBackupsNumber;
        private bool removeSetWithLastSession;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new <see cref="GeneralWorkbookViewModel"/>.
        /// </summary>
        public GeneralWorkbookViewModel(IConfigurationService configurationService, IDialogProvider dialogProvider, IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider) : base(configurationService)
        {
            // The providers and commands are set before Initialise() so they are already in place
            // for whatever it runs; LoadConfiguration, for instance, needs
            // atlasEnvironmentInfoProvider to build default folder paths.
            this.dialogProvider = dialogProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;

            // Both commands are parameterless DelegateCommands bound to the private selection
            // methods below.
            SelectWorkbookFolderPathCommand = new DelegateCommand(SelectWorkbookFolderPath);
            SelectWorkbookBackupsPathCommand = new DelegateCommand(SelectWorkbookBackupsPath);

            Initialise();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets whether the auto-fit is enabled with Waveform Timeline Pane
        /// </summary>
        public bool AutoFitLaps
        {
            get
            {
                return autoFitLaps;
            }

            set
            {
                autoFitLaps = value;
                WriteValue(PlatformResources.ConfigurationAutoFitLaps, value);
                NotifyPropertyChanged(nameof(AutoFitLaps));
            }
        }

        /// <summary>
        /// Gets or sets the auto-fit limit with Waveform Timeline Pane.
        /// </summary>
        public int AutoFitLimit
        {
            get
            {
                return autoFitLimit;
            }

            set
            {
                autoFitLimit = value;
                WriteValue(PlatformResources.ConfigurationAutoFitLimit, value);
                NotifyPropertyChanged(nameof(AutoFitLimit));
            }
        }

        /// <summary>
        /// Gets or sets the automatic saving interval.
        /// </summary>
        public int AutoSaveInterval
        {
            get
            {
                return autoSaveInterval;
            }

            set
            {
                autoSaveInterval = value;
                WriteValue(PlatformResources.ConfigurationAutosaveInterval, value);
                NotifyPropertyChanged(nameof(AutoSaveInterval));
            }
        }

        /// <summary>
        /// Gets or sets whether to open the last opened Workbook when starting Atlas.
        /// </summary>
        public bool IsOpenLastWorkbookWhenStartingAtlas
        {
            get
            {
                return isOpenLastWorkbookWhenStartingAtlas;
            }

            set
            {
                isOpenLastWorkbookWhenStartingAtlas = value;
                WriteValue(PlatformResources.ConfigurationOpenLastWorkbookWhenStartingAtlasEnabled, value);
                NotifyPropertyChanged(nameof(IsOpenLastWorkbookWhenStartingAtlas));
            }
        }

        /// <summary>
        /// Gets or sets the recorder location.
        /// </summary>
        public RecorderLocation RecorderLocation
        {
            get
            {
                return recorderLocation;
            }

            set
            {
                recorderLocation = value;
                // Written as the enum member's name, which is the form LoadConfiguration compares
                // against when reading it back.
                WriteValue(PlatformResources.ConfigurationRecorderLocation, value.ToString());
                NotifyPropertyChanged(nameof(RecorderLocation));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to load sessions that have workbooks with the same name upon opening a workbook.
        /// </summary>
        public bool LoadSessionsWithWorkbooks
        {
            get
            {
                return loadSessionsWithWorkbooks;
            }

            set
            {
                loadSessionsWithWorkbooks = value;
                WriteValue(PlatformResources.ConfigurationLoadSessionsWithWorkbooksEnabled, value);
                NotifyPropertyChanged(nameof(LoadSessionsWithWorkbooks));
            }
        }


        /// <summary>
        /// Gets or sets the maximum count of recently opened workbooks. These workbooks will be listed in the file menu and on the workbook configuration page.
        /// </summary>
        public int RecentWorkbookMaxCount
        {
            get
            {
                return recentWorkbookMaxCount;
            }

            set
            {
                recentWorkbookMaxCount = value;
                WriteValue(PlatformResources.ConfigurationRecentWorkbookMaxCount, value);
                NotifyPropertyChanged(nameof(RecentWorkbookMaxCount));
            }
        }

        /// <summary>
        /// Gets or sets whether to remove all sessions of a session set when the last session gets removed.
        /// </summary>
        public bool RemoveSetWithLastSession
        {
            get
            {
                return removeSetWithLastSession;
            }

            set
            {
                removeSetWithLastSession = value;
                // Calls ConfigurationService directly rather than a WriteValue overload, so this
                // one setting is written with true as the final argument where every other setter
                // here passes false.
                ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRemoveSetWithLastSession, removeSetWithLastSession, true);
                NotifyPropertyChanged(nameof(RemoveSetWithLastSession));
            }
        }

        /// <summary>
        /// Opens a folder browser and, on a non-empty result, replaces WorkbookFolderPath through
        /// its setter.
        /// </summary>
        public ICommand SelectWorkbookFolderPathCommand { get; }

        /// <summary>
        /// Opens a folder browser and, on a non-empty result, replaces WorkbookBackupsFolderPath
        /// through its setter.
        /// </summary>
        public ICommand SelectWorkbookBackupsPathCommand { get; }

        public bool WorkbookFolderEnabled
        {
            get
            {
                return workbookFolderEnabled;
            }
            set
            {
                workbookFolderEnabled = value;
                WriteValue(PlatformResources.ConfigurationWorkbookFolderEnabled, value);
                NotifyPropertyChanged(nameof(WorkbookFolderEnabled));
            }
        }

        public string WorkbookFolderPath
        {
            get
            {
                return workbookFolderPath;
            }
            set
            {
                workbookFolderPath = value;
                // Also reached from LoadConfiguration after an empty stored path has been swapped
                // for the default, so the default is persisted on load.
                WriteValue(PlatformResources.ConfigurationWorkbookPath, value);
                NotifyPropertyChanged(nameof(WorkbookFolderPath));
            }
        }

        public bool WorkbookBackupsEnabled
        {
            get
            {
                return workbookBackupsEnabled;
            }

            set
            {
                workbookBackupsEnabled = value;
                WriteValue(PlatformResources.ConfigurationWorkbookBackupsEnabled, value);
                NotifyPropertyChanged(nameof(WorkbookBackupsEnabled));
            }
        }

        public string WorkbookBackupsFolderPath
        {
            get
            {
                return workbookBackupsFolderPath;
            }

            set
            {
                workbookBackupsFolderPath = value;
                WriteValue(PlatformResources.ConfigurationWorkbookBackupsFolderPath, value);
                NotifyPropertyChanged(nameof(WorkbookBackupsFolderPath));
            }
        }

        public int WorkbookBackupsNumber
        {
            get
            {
                return workbookBackupsNumber;
            }

            set
            {
                workbookBackupsNumber = value;
                WriteValue(PlatformResources.ConfigurationWorkbookBackupsNumber, value);
                NotifyPropertyChanged(nameof(WorkbookBackupsNumber));
            }
        }

        #endregion

        #region Methods

        #region ConfigurationViewModelBase Implementation

        /// <summary>
        /// Holds the logic for loading each property of the configuration.
        /// </summary>
        protected override void LoadConfiguration()
        {
            // Each line reads one setting into its backing field through the out parameter and
            // then assigns the field to its own property; the setter writes the same value
            // straight back to General/Workbook and notifies the view. If a Try call does not find
            // the setting, the field keeps whatever the call leaves in it, and that value is
            // written back as well.
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutosaveInterval, out autoSaveInterval); AutoSaveInterval = autoSaveInterval;
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRecentWorkbookMaxCount, out recentWorkbookMaxCount); RecentWorkbookMaxCount = recentWorkbookMaxCount;
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationLoadSessionsWithWorkbooksEnabled, out loadSessionsWithWorkbooks); LoadSessionsWithWorkbooks = loadSessionsWithWorkbooks;
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationOpenLastWorkbookWhenStartingAtlasEnabled, out isOpenLastWorkbookWhenStartingAtlas); IsOpenLastWorkbookWhenStartingAtlas = isOpenLastWorkbookWhenStartingAtlas;
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutoFitLaps, out autoFitLaps); AutoFitLaps = autoFitLaps;
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationAutoFitLimit, out autoFitLimit);AutoFitLimit = autoFitLimit;
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationWorkbookFolderEnabled, out workbookFolderEnabled); WorkbookFolderEnabled = workbookFolderEnabled;
            // Path values are only read into their fields here; their properties are set further
            // down, after empty values have been replaced by defaults.
            ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationWorkbookPath, out workbookFolderPath);
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationWorkbookBackupsEnabled, out workbookBackupsEnabled); WorkbookBackupsEnabled = workbookBackupsEnabled;
            ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationWorkbookBackupsFolderPath, out workbookBackupsFolderPath);
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationWorkbookBackupsNumber, out workbookBackupsNumber); WorkbookBackupsNumber = workbookBackupsNumber;
            // Only the field is assigned for this setting, so loading it neither writes it back
            // nor raises a notification.
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRemoveSetWithLastSession, out removeSetWithLastSession);

            // Any text other than the exact name of RecorderLocation.Workbook, including a missing
            // or null value, selects Local; for example "Workbook" gives Workbook while "workbook"
            // or "" gives Local. The setter then writes the chosen value back as text.
            ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, PlatformResources.ConfigurationRecorderLocation, out string locationString);
            RecorderLocation = locationString == RecorderLocation.Workbook.ToString() ? RecorderLocation.Workbook : RecorderLocation.Local;

            // A null or empty stored path falls back to MyDocumentsAtlasRootFolder plus
            // "Workbooks"; a non-empty path is kept as is, without checking that the folder
            // exists.
            if (string.IsNullOrEmpty(workbookFolderPath))
            {
                workbookFolderPath = GetDefaultWorkbookFolderPath();
            }
            WorkbookFolderPath = workbookFolderPath;

            // The backups folder falls back to the provider's WorkbooksBackupFolderPath as given,
            // with no folder name appended.
            if (string.IsNullOrEmpty(workbookBackupsFolderPath))
            {
                workbookBackupsFolderPath = atlasEnvironmentInfoProvider.WorkbooksBackupFolderPath;
            }
            WorkbookBackupsFolderPath = workbookBackupsFolderPath;
        }

        #endregion

        /// <summary>
        /// Joins with Path.Combine, so a root such as D:\Docs\Atlas gives D:\Docs\Atlas\Workbooks.
        /// </summary>
        private string GetDefaultWorkbookFolderPath()
        {
            return Path.Combine(atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder, DefaultWorkbookFolderName);
        }

        /// <summary>
        /// Starts the dialog at the current workbook folder only while WorkbookFolderEnabled is
        /// true; otherwise it passes null and leaves the starting folder to the dialog provider. A
        /// null or empty result leaves WorkbookFolderPath untouched, while any other result goes
        /// through the setter and is written immediately.
        /// </summary>
        private void SelectWorkbookFolderPath()
        {
            string initialDirectory = null;

            if (workbookFolderEnabled)
            {
                initialDirectory = workbookFolderPath;
            }

            string folderPath = dialogProvider.ShowFolderBrowserDialog(initialDirectory);

            if (!string.IsNullOrEmpty(folderPath))
            {
                WorkbookFolderPath = folderPath;
            }
        }

        /// <summary>
        /// Same flow as SelectWorkbookFolderPath, but keyed on WorkbookBackupsEnabled and writing
        /// WorkbookBackupsFolderPath.
        /// </summary>
        private void SelectWorkbookBackupsPath()
        {
            string initialDirectory = null;

            if (workbookBackupsEnabled)
            {
                initialDirectory = workbookBackupsFolderPath;
            }

            string folderPath = dialogProvider.ShowFolderBrowserDialog(initialDirectory);

            if (!string.IsNullOrEmpty(folderPath))
            {
                WorkbookBackupsFolderPath = folderPath;
            }
        }

        /// <summary>
        /// Writes the General/Workbook setting.
        /// </summary>
        /// <param name="settingName">The name of the setting to write.</param>
        /// <param name="value">The value to write.</param>
        private void WriteValue(string settingName, int value)
        {
            // Every int setting is written under General/Workbook with false as the final
            // argument; the bool and string overloads below do the same for their types.
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, settingName, value, false);
        }

        /// <summary>
        /// Writes the General/Workbook setting.
        /// </summary>
        /// <param name="settingName">The name of the setting to write.</param>
        /// <param name="value">The value to write.</param>
        private void WriteValue(string settingName, bool value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, settingName, value, false);
        }

        /// <summary>
        /// Writes the General/Workbook setting.
        /// </summary>
        /// <param name="settingName">The name of the setting to write.</param>
        /// <param name="value">The value to write.</param>
        private void WriteValue(string settingName, string value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationWorkbook, settingName, value, false);
        }

        #endregion
    }
}
