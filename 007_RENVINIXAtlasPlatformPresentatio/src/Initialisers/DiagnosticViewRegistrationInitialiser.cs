/*
 * Adds the diagnostic logging and metrics views to configuration, both under the Diagnostics
 * category, with the Logging and Metrics sub-categories. The constructor only hands the view
 * factory, view registry and configuration view register to BaseViewRegistrationInitializer. Its
 * RegisterConfigurationView pairs a view interface with its view model interface under a name
 * resource.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;
using RENVINIX.Atlas.Platform.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    internal sealed class DiagnosticViewRegistrationInitialiser : BaseViewRegistrationInitializer
    {
        public DiagnosticViewRegistrationInitialiser( IViewFactory viewFactory, IViewRegistry viewRegistry,
            IConfigurationViewRegister configurationViewRegister )
            : base( viewFactory, viewRegistry, configurationViewRegister )
        {
        }

        /// <summary>
        /// The two registrations run in order, and Success follows unless one of them throws.
        /// </summary>
        public override InitialisationResult Initialise()
        {
            RegisterConfigurationView<IDiagnosticLoggingView, IDiagnosticLoggingViewModel>( PresentationResources.DiagnosticLoggingView,
                PlatformResources.ConfigurationCategoryDiagnostics, PlatformResources.ConfigurationSubCategoryLogging );

            RegisterConfigurationView<IDiagnosticMetricsView, IDiagnosticMetricsViewModel>( PresentationResources.DiagnosticMetricsView,
                PlatformResources.ConfigurationCategoryDiagnostics, PlatformResources.ConfigurationSubCategoryMetrics );

            return InitialisationResult.Success;
        }
    }
}
