/*
 * Backs the preview features settings page with a single flag, read from and written to the
 * General category's preview-features subcategory with a final write argument of false.
 */
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using Api;

    internal sealed class GeneralPreviewFeaturesViewModel : ConfigurationViewModelBase, IGeneralPreviewFeaturesViewModel
    {
        #region Private fields

        private bool newVideoDisplayEnabled;

        #endregion Private fields

        #region Constructor

        public GeneralPreviewFeaturesViewModel(IConfigurationService configurationService) : base(configurationService)
        {
            Initialise();
        }

        #endregion Constructor

        #region GeneralPreviewFeaturesViewModel Members

        public bool NewVideoDisplayEnabled
        {
            get => newVideoDisplayEnabled;
            set
            {
                // The flag is written only when SetProperty reports a change.
                if (SetProperty(ref newVideoDisplayEnabled, value))
                {
                    WriteValue(PlatformResources.ConfigurationNewVideoDisplayEnabled, value);
                }
            }
        }

        #endregion GeneralPreviewFeaturesViewModel Members

        #region ConfigurationViewModelBase members

        protected override void LoadConfiguration()
        {
            // Reads directly into the backing field and then hands that same value to the setter,
            // so SetProperty receives a value already matching the field it would update.
            ConfigurationService.TryGetBooleanValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPreviewFeatures,
                PlatformResources.ConfigurationNewVideoDisplayEnabled, out newVideoDisplayEnabled);
            NewVideoDisplayEnabled = newVideoDisplayEnabled;
        }

        #endregion ConfigurationViewModelBase members

        #region Private members

        private void WriteValue(string settingName, bool value)
        {
            // Boolean write for the preview-features subcategory; it is called only from the
            // setter.
            ConfigurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryPreviewFeatures,
                settingName, value, false);
        }

        #endregion Private members
    }
}
