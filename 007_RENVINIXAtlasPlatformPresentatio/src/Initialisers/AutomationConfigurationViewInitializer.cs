/*
 * Registers the automation configuration view so it appears under the General category, in the
 * automation service sub-category.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;
using RENVINIX.Atlas.Platform.Properties;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal sealed class AutomationConfigurationViewInitializer : BaseViewRegistrationInitializer
	{
		public AutomationConfigurationViewInitializer(IViewFactory viewFactory, IViewRegistry viewRegistry, IConfigurationViewRegister configurationViewRegister) : 
			base(viewFactory, viewRegistry, configurationViewRegister)
		{
		}
		public override InitialisationResult Initialise()
		{
			// The view and view model types are mapped under the AutomationConfigurationView name.
			// One instance is created at once and added to the configuration register.
			RegisterConfigurationView<IAutomationConfigurationView, IAutomationConfigurationViewModel>(
				PresentationResources.AutomationConfigurationView,
				category: PlatformResources.ConfigurationCategoryGeneral,
				subCategory: PlatformResources.ConfigurationSubCategoryAutomationService);

			return InitialisationResult.Success;
		}
	}
}
