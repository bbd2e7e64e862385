/*
 * Registers the x-axis mapping views and a configuration default during start-up. Initialise adds
 * a configuration view and a plugin selector window, each paired with its view model. It then
 * records a default value under the same General category and x-axis mapping subcategory, and
 * reports success.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Configuration;
using RENVINIX.Atlas.Api.Presentation.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    ///     Used to initialise the XAxis Mapping Configuration View's.
    /// </summary>
    internal sealed class XAxisMappingViewRegistrationInitialiser : BaseViewRegistrationInitializer
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="viewFactory">View factory</param>
        /// <param name="viewRegistry">View registry</param>
        /// <param name="configurationViewRegister">Configuration view register</param>
        /// <param name="configurationService">Configuration service</param>
        public XAxisMappingViewRegistrationInitialiser(IViewFactory viewFactory, IViewRegistry viewRegistry, IConfigurationViewRegister configurationViewRegister, IConfigurationService configurationService)
            : base(viewFactory, viewRegistry, configurationViewRegister)
        {
            // The base constructor takes only the view factory, view registry and configuration
            // view register, so the configuration service is kept here for the default value set
            // in Initialise.
            this.configurationService = configurationService;
        }

        /// <summary>
        ///     Initialises the views.
        /// </summary>
        /// <returns>
        ///     Result of the initialisation
        /// </returns>
        public override InitialisationResult Initialise()
        {
            // This call uses the same category and subcategory pair as the default value
            // registered below.
            RegisterConfigurationView<IXAxisMappingsConfigurationView, IXAxisMappingsConfigurationViewModel>(PresentationResources.XAxisMappingConfigurationView, PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryXAxisMapping);

            // This uses the registry property exposed by the base class, not a field of this
            // class.
            ViewRegistry.RegisterView("XAxisMappingPluginsWindow", typeof(IXAxisMappingPluginSelectorWindow), typeof(IXAxisMappingPluginSelectorViewModel));
            configurationService.RegisterDefaultValue(PlatformResources.ConfigurationCategoryGeneral, PlatformResources.ConfigurationSubCategoryXAxisMapping, "Dummy", string.Empty, false);

            // Nothing above returns a result that is checked, so Success is always returned.
            return InitialisationResult.Success;
        }

        /// <summary>
        ///     Configuration service.
        /// </summary>
        private readonly IConfigurationService configurationService;
    }
}
