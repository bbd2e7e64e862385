/*
 * Backs the general data settings page with two values kept in different stores: the
 * resolve-without-application-name flag as a SQL Race application setting, and the session compare
 * mode as a string in the General configuration category's data subcategory. LoadConfiguration
 * reads both straight into their fields, so loading writes nothing back, while each setter
 * persists only when the value really changes. After the initial load the model listens for SQL
 * Race initialisation, then re-reads the flag and announces it. It detaches that handler when its
 * managed resources are disposed.
 */
using System;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using Api;

    internal sealed class GeneralDataViewModel : ConfigurationViewModelBase, IGeneralDataViewModel
    {
        #region Private const fields

        private const bool DefaultResolveWithoutAppNameEnabled = false;

        #endregion Private const fields

        #region Private fields

        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;
        
        /// <summary>
        /// A second reference to the same service the base class holds; the compare-mode read and
        /// write go through this one.
        /// </summary>
        private readonly IConfigurationService configurationService;

        private bool resolveWithoutAppNameEnabled;
        private CompareModeSettings sessionCompareModeSettings;
        /// <summary>
        /// Fallback compare mode used when no stored text exists or the text does not parse.
        /// </summary>
        private CompareModeSettings defaultCompareModeSettings = CompareModeSettings.Silent;

        #endregion Private fields


        #region GeneralDataViewModel

        public GeneralDataViewModel(IConfigurationService configurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService)
            : base(configurationService)
        {
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;
            
            this.configurationService = configurationService;

            Initialise();
            // Subscribed only after Initialise, and removed in OnDisposeManagedResources so the
            // service's event no longer holds a reference to this model through the handler.
            this.sqlRaceConfigurationService.SQLRaceInitialized += HandleSQLRaceInitialized;
         }

        #endregion GeneralDataViewModel

        #region GeneralDataViewModel Properties

        /// <summary>
        /// Should sessions be resolved to their Test Path on session open if
        /// the Session does not have an Application Name?
        /// </summary>
        public bool ResolveWithoutAppNameEnabled
        {
            get => resolveWithoutAppNameEnabled;
            set
            {
                if (resolveWithoutAppNameEnabled == value)
                {
                    return;
                }

                resolveWithoutAppNameEnabled = value;
                WriteResolveWithoutAppNameEnabled();
                NotifyPropertyChanged();
            }
        }
        
        /// <summary>
        /// The compare mode setting used when a session is compared.
        /// </summary>
        public CompareModeSettings SessionCompareModeSettings
        {
            get => sessionCompareModeSettings;
            set
            {
                // SetProperty returning false means the value did not change, so nothing is
                // written.
                if(!SetProperty(ref sessionCompareModeSettings, value))
                {
                    return;
                }

                WriteSelectedCompareModeSettings();
            }
        }
        #endregion GeneralDataViewModel Properties

        #region ConfigurationViewModelBase Members

        /// <summary>
        /// The base implementation is not called, so no defaults are registered from here.
        /// </summary>
        protected override void InitialiseDefaults()
        {
        // No defaults to initialise here.
        }
        
        protected override void LoadConfiguration()
        {
            ReadResolveWithoutAppNameEnabled();
            ReadSelectedCompareModeSettings();
        }

        protected override void OnDisposeManagedResources()
        {
            sqlRaceConfigurationService.SQLRaceInitialized -= HandleSQLRaceInitialized;
            base.OnDisposeManagedResources();
        }

        #endregion ConfigurationViewModelBase Members

        #region Private Members

        private void HandleSQLRaceInitialized(object sender, EventArgs e)
        {
            // Updates the field directly, bypassing the setter, so the re-read value is not
            // written back; the explicit notification then refreshes bindings.
            ReadResolveWithoutAppNameEnabled();
            NotifyPropertyChanged(nameof(ResolveWithoutAppNameEnabled));
        }

        private void ReadResolveWithoutAppNameEnabled()
        {
            if(!sqlRaceConfigurationService.TryGetApplicationSetting(PlatformResources.SqlRaceConfigurationResolveWithoutAppNameEnabled, out resolveWithoutAppNameEnabled))
            {
                // A setting that cannot be read leaves the flag at false.
                resolveWithoutAppNameEnabled = DefaultResolveWithoutAppNameEnabled;
            }
        }

        private void WriteResolveWithoutAppNameEnabled()
        {
            sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(PlatformResources.SqlRaceConfigurationResolveWithoutAppNameEnabled, resolveWithoutAppNameEnabled);
        }
        
        private void ReadSelectedCompareModeSettings()
        {
            // Either a missing key or unparsable text selects the fallback; parsing ignores case,
            // so stored text "silent" reads as Silent.
            if (!configurationService.TryGetStringValue(PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryData, PlatformResources.ParameterPropertiesCompareModeText, out var value)
                    || !(Enum.TryParse(value, true, out sessionCompareModeSettings)))
            {
                sessionCompareModeSettings = defaultCompareModeSettings;
            }
        }

        private void WriteSelectedCompareModeSettings()
        {
            // Stores the enum's name rather than its number, which the case-insensitive parse in
            // ReadSelectedCompareModeSettings reads back.
            configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryData,
                PlatformResources.ParameterPropertiesCompareModeText, sessionCompareModeSettings.ToString(), true);
        }

        #endregion Private Members
    }
}
