/*
 * Registers the configuration window and a set of configuration pages at start-up. The constructor
 * only hands the view factory, view registry and configuration view register to the base
 * initialiser. Initialise registers the window directly on the view registry, pairing its resource
 * key with the window and view-model interfaces. It then passes each page through the base
 * RegisterConfigurationView helper with a resource key and a category path. All nine pages sit
 * under the General category, and Initialise returns Success with no failure path of its own.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    /// Initialiser registering the configuration window and views.
    /// </summary>
    internal sealed class ConfigurationViewRegistrationInitialiser : BaseViewRegistrationInitializer
    {
        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationViewRegistrationInitialiser"/> class.
        /// </summary>
        /// <param name="viewFactory">The view factory.</param>
        /// <param name="viewRegistry">The view registry.</param>
        /// <param name="configurationViewRegister">The configuration view register object.</param>
        public ConfigurationViewRegistrationInitialiser ( IViewFactory viewFactory, IViewRegistry viewRegistry,
                                                          IConfigurationViewRegister configurationViewRegister ) :
                base(viewFactory, viewRegistry, configurationViewRegister)
        {
        }

        #endregion

        #region IInitialise Members

        /// <summary>
        /// Initialises this instance.
        /// </summary>
        public override InitialisationResult Initialise ()
        {
            // NOTE: Register the Configuration Window view and configuration
            ViewRegistry.RegisterView(PresentationResources.ConfigurationWindow,
                                      typeof(Api.Presentation.Configuration.IConfigurationWindow),
                                      typeof(IConfigurationViewModel));

            // Register the Configuration Views
            RegisterConfigurationView<IGeneralWorkbookView, IGeneralWorkbookViewModel>
                (
                    PresentationResources.GeneralWorkbookView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryWorkbook
                );

            // Each page call names the page by a presentation resource key and files it under a
            // category and subcategory. The type arguments give the view interface first and its
            // view model second, the same order the window registration above uses.
            RegisterConfigurationView<IGeneralCrashReportsView, IGeneralCrashReportsViewModel>
                (
                    PresentationResources.GeneralCrashReportsView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryCrashReports
                );

            // Data page, also under General; only the view key, the type pair and the subcategory
            // resource set it apart from its neighbours.
            RegisterConfigurationView<IGeneralDataView, IGeneralDataViewModel>
                (
                    PresentationResources.GeneralDataView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryData
                );

            // Preview features page. Adding another page means adding another call like this with
            // its own key and subcategory, because nothing here loops over a list.
            RegisterConfigurationView<IGeneralPreviewFeaturesView, IGeneralPreviewFeaturesViewModel>
                (
                    PresentationResources.GeneralPreviewFeaturesView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryPreviewFeatures
                );

            // The identifiers here are spelled Appearence in the types, the resource key and the
            // subcategory, and each must match its declaration exactly.
            RegisterConfigurationView<IAppearenceView, IAppearenceViewModel>
                (
                    PresentationResources.GeneralAppearenceView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryAppearence
                );

            // Functions page under General; its view key resource is not General-prefixed like the
            // earlier ones, but the category is the same.
            RegisterConfigurationView<IFunctionsConfigurationView, IFunctionsConfigurationViewModel>
                (
                    PresentationResources.FunctionsConfigurationView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryFunctions
                );

            // Performance page under General, registered between the functions and text session
            // format pages.
            RegisterConfigurationView<IGeneralPerformanceView, IGeneralPerformanceViewModel>
                (
                    PresentationResources.GeneralPerformanceView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryPerformance
                );

            // Text session format page; its key is read from the GenaralTextSessionFormatView
            // resource, spelled as declared.
            RegisterConfigurationView<ITextSessionFormatView, ITextSessionFormatViewModel>
                (
                    PresentationResources.GenaralTextSessionFormatView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.ConfigurationSubCategoryTextSessionFormat
                );

            // Service connections page and the last registration. Unlike the others, its
            // subcategory resource carries the Settings prefix, while its category is still
            // General.
            RegisterConfigurationView<IServiceConnectionsConfigurationView, IServiceConnectionsConfigurationViewModel>
                (
                    PresentationResources.ServiceConnectionsConfigurationView,
                    PlatformResources.ConfigurationCategoryGeneral,
                    PlatformResources.SettingsSubCategoryServiceConnections
                );

            // Return success
            return InitialisationResult.Success;
        }

        #endregion
    }
}
