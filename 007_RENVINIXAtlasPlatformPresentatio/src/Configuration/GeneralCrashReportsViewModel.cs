/*
 * Backs the crash-report settings page: a folder path, a report limit and a watchdog TCP port,
 * each kept in a field and persisted under the General configuration category's crash-reports
 * subcategory. Every setter stores the field, writes the value to the configuration service and
 * raises a change notification, with no check for an unchanged value. LoadConfiguration fills each
 * field from the service and falls back to the environment provider's folder or a fixed port when
 * a stored value is missing. It then assigns through the setters, so the resolved values are
 * written back. The browse command opens a folder dialog and routes a chosen folder through the
 * same setter.
 */
using System;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;
using System.Windows.Input;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using Api;

    internal sealed class GeneralCrashReportsViewModel : ConfigurationViewModelBase, IGeneralCrashReportsViewModel
    {
        #region Private fields

        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;

        private string crashReportsFolderPath;
        private int crashReportsLimit;
        private int watchdogTcpPortNumber;
        
        #endregion Private fields

        #region Constructor

        public GeneralCrashReportsViewModel(IConfigurationService configurationService,
            IDialogProvider dialogProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider)
            : base(configurationService)
        {
            // Dependencies and the command are set before Initialise so that they are in place for
            // any loading it triggers, including the fallback folder lookup.
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.dialogProvider = dialogProvider;
            SelectCrashReportsPathCommand = new DelegateCommand(SelectCrashReportsFolderPath);

            Initialise();
        }

        #endregion Constructor

        #region GeneralCrashReportsViewModel Members

        public string CrashReportsFolderPath
        {
            get => crashReportsFolderPath;
            set
            {
                crashReportsFolderPath = value;
                WriteValue(PlatformResources.ConfigurationCrashReportsFolderPath, value);
                NotifyPropertyChanged();
            }
        }
        
        public int CrashReportsLimit
        {
            get => crashReportsLimit;
            set
            {
                crashReportsLimit = value;
                WriteValue(PlatformResources.ConfigurationCrashReportsLimit, value);
                NotifyPropertyChanged();
            }
        }
        
        public ICommand SelectCrashReportsPathCommand { get; }
        
        public int WatchdogTcpPortNumber
        {
            get => watchdogTcpPortNumber;
            set
            {
                watchdogTcpPortNumber = value;
                WriteValue(PlatformResources.ConfigurationCrashReportsWatchdogTcpPort, value);
                NotifyPropertyChanged();
            }
        }
        
        #endregion GeneralCrashReportsViewModel Members

        #region ConfigurationViewModelBase members

        protected override void LoadConfiguration()
        {
            ConfigurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsFolderPath, out crashReportsFolderPath);

            // A missing or empty stored path falls back to the folder reported by the environment
            // info provider.
            if (String.IsNullOrEmpty(crashReportsFolderPath))
            {
                crashReportsFolderPath = atlasEnvironmentInfoProvider.CrashReportsFolderPath;
            }
            // Assigning through the setter persists the resolved path, so a fallback taken from
            // the environment provider becomes the stored value.
            CrashReportsFolderPath = crashReportsFolderPath;
            
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsLimit, out crashReportsLimit);
            // The setter has no change check, so loading always writes the limit back and raises a
            // notification, even when the value is unchanged.
            CrashReportsLimit = crashReportsLimit;
            
            ConfigurationService.TryGetInt32Value(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsWatchdogTcpPort, out watchdogTcpPortNumber);
            // A stored port of zero or below is replaced by 9857: a read that leaves 0 gives 9857,
            // while 4000 is kept. The getter returns the field just filled by the read, so this
            // compares and keeps the stored value.
            WatchdogTcpPortNumber = watchdogTcpPortNumber > 0 ? WatchdogTcpPortNumber : 9857;
        }

        #endregion ConfigurationViewModelBase members

        #region Private members
        
        private void SelectCrashReportsFolderPath()
        {
            var selectedFolder = dialogProvider.ShowFolderBrowserDialog(crashReportsFolderPath);
            // A null or empty result from the dialog leaves the current path untouched and writes
            // nothing.
            if (!String.IsNullOrEmpty(selectedFolder))
            {
                CrashReportsFolderPath = selectedFolder;
            }
        }
        
        /// <summary>
        /// Both overloads write into the crash-reports subcategory with a final argument of false,
        /// whereas the performance settings pass true.
        /// </summary>
        private void WriteValue(string settingName, int value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryCrashReports, 
                settingName, value, false);
        }

        private void WriteValue(string settingName, string value)
        {
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryCrashReports, 
                settingName, value, false);
        }
        
        #endregion Private members
    }
}
