/*
 * Exposes the diagnostic logging settings for editing and keeps them in step with the
 * configuration store under the Diagnostics/Logging section. Each property setter writes its value
 * back through WriteValue. The two level setters also pass the new level to the application logger
 * or the SqlRace log manager, so a change takes effect at once. LoadConfiguration reads every
 * setting and assigns it through these same setters, so loading also rewrites the store and
 * applies both levels. The folder command lets the user pick the log folder in a dialog.
 */
using System.Windows.Input;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Core.Diagnostics;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Data.Adapters;
using RENVINIX.Atlas.Platform.Diagnostics;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Diagnostics
{
    internal sealed class DiagnosticLoggingViewModel :
        ConfigurationViewModelBase,
        IDiagnosticLoggingViewModel
    {
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISqlRaceLogManager sqlRaceLogManager;

        /// <summary>
        /// Backing fields for the bound properties; they are filled only through the property
        /// setters, never written directly.
        /// </summary>
        private int archiveAboveSize;
        private string logFileFolderPath;
        private LogLevel loggingLevel;
        private SqlRaceLoggingLevel sqlRaceLoggingLevel;
        private int maxArchiveFiles;

        public DiagnosticLoggingViewModel(IConfigurationService configurationService,
                                          IDialogProvider dialogProvider, 
                                          IFileSystemProvider fileSystemProvider,
                                          ILogger logger,
                                          ISqlRaceLogManager sqlRaceLogManager) : base(configurationService)
        {
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
            this.sqlRaceLogManager = sqlRaceLogManager;
            // The command calls SelectLogFolderPath with no parameter and no can-execute check.
            SelectLogfilePathCommand = new DelegateCommand(SelectLogFolderPath);

            // Called only after every field and the command are assigned, so whatever it reaches
            // finds its collaborators in place.
            Initialise();
        }

        public int ArchiveAboveSize
        {
            get { return archiveAboveSize; }
            // Writes and notifies on every assignment, even when the value is unchanged; the same
            // holds for LogFileFolderPath, LoggingLevel and MaxArchiveFiles.
            set
            {
                archiveAboveSize = value;
                WriteValue(PlatformResources.ConfigurationArchiveAboveSize, value);
                NotifyPropertyChanged(nameof(ArchiveAboveSize));
            }
        }

        public string LogFileFolderPath
        {
            get { return logFileFolderPath; }
            set
            {
                logFileFolderPath = value;
                WriteValue(PlatformResources.ConfigurationLogFolderPath, value);
                NotifyPropertyChanged(nameof(LogFileFolderPath));
            }
        }

        public LogLevel LoggingLevel
        {
            get { return loggingLevel; }
            set
            {
                loggingLevel = value;
                // The enum is stored as its integer value, which LoadConfiguration casts back to
                // LogLevel when it reads it.
                WriteValue(PlatformResources.ConfigurationLoggingLevel, (int)value);
                // Applies the level to the running logger straight away, not only on the next
                // start.
                logger.SetLogLevel(value);
                NotifyPropertyChanged(nameof(LoggingLevel));
            }
        }

        public SqlRaceLoggingLevel SqlRaceLoggingLevel
        {
            get { return sqlRaceLoggingLevel; }
            set
            {
                // Unlike the other setters, this one skips the store write and the log manager
                // call when SetProperty reports no change.
                if (!SetProperty(ref sqlRaceLoggingLevel, value))
                    return;

                WriteValue(PlatformResources.ConfigurationLoggingLevelSqlRace, (int)value);
                sqlRaceLogManager.SetLoggingLevel(value);
            }
        }

        public int MaxArchiveFiles
        {
            get { return maxArchiveFiles; }
            set
            {
                maxArchiveFiles = value;
                WriteValue(PlatformResources.ConfigurationMaxArchiveFiles, value);
                NotifyPropertyChanged(nameof(MaxArchiveFiles));
            }
        }

        public ICommand SelectLogfilePathCommand { get; private set; }

        protected override void LoadConfiguration()
        {
            // Logging
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, 
                                                  PlatformResources.ConfigurationLogging, 
                                                  PlatformResources.ConfigurationLoggingLevel, 
                                                  out int logLevel);
            // Assigning through the property also writes the value back to the store and calls
            // logger.SetLogLevel.
            LoggingLevel = (LogLevel)logLevel;

            // Log File Folder Path
            ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationDiagnostics, 
                                                   PlatformResources.ConfigurationLogging, 
                                                   PlatformResources.ConfigurationLogFolderPath, 
                                                   out string logFolderPath);
            LogFileFolderPath = logFolderPath;

            // Log file length retention
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, 
                                                  PlatformResources.ConfigurationLogging,
                                                  PlatformResources.ConfigurationMaxArchiveFiles, 
                                                  out int count);
            MaxArchiveFiles = count;

            // Log archive file size
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, 
                                                  PlatformResources.ConfigurationLogging,
                                                  PlatformResources.ConfigurationArchiveAboveSize, 
                                                  out int aboveSize);
            ArchiveAboveSize = aboveSize;

            // SqlRace file log level
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationDiagnostics, 
                                                  PlatformResources.ConfigurationLogging,
                                                  PlatformResources.ConfigurationLoggingLevelSqlRace, 
                                                  out int aSqlRaceLevel);
            // Runs last and, through the setter, reaches sqlRaceLogManager only if the loaded
            // level differs from the current field value.
            SqlRaceLoggingLevel = (SqlRaceLoggingLevel) aSqlRaceLevel;
        }

        private void SelectLogFolderPath()
        {
            // The dialog opens at the directory part of the current path, e.g. "C:\Logs\App" gives
            // "C:\Logs".
            var folderPath = dialogProvider.ShowFolderBrowserDialog(fileSystemProvider.GetDirectoryName(LogFileFolderPath), null, null, true);
            // A null or empty result, as when the dialog is cancelled, leaves the path as it is;
            // any other result is saved and notified through the setter.
            if (!string.IsNullOrEmpty(folderPath))
                LogFileFolderPath = folderPath;
        }

        /// <summary>
        /// Both overloads write under the same section and group that LoadConfiguration reads, so a
        /// stored value is read back under the same key.
        /// </summary>
        private void WriteValue(string settingName, int value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationDiagnostics,
                                            PlatformResources.ConfigurationLogging,
                                            settingName,
                                            value);
        }

        private void WriteValue(string settingName, string value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationDiagnostics,
                                            PlatformResources.ConfigurationLogging,
                                            settingName,
                                            value);
        }
    }
}
