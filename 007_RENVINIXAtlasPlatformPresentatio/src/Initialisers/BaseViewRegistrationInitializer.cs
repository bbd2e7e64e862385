/*
 * Base class for initialisers that register views, holding the view factory, view registry and
 * configuration view register for subclasses. It supplies a default Low priority and text, which
 * subclasses may override. RegisterConfigurationView does the three-step registration.
 */
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
	internal abstract class BaseViewRegistrationInitializer : IViewRegistrationInitialiser
	{
		protected readonly IConfigurationViewRegister ConfigurationViewRegister;
		protected readonly IViewFactory ViewFactory;
		protected readonly IViewRegistry ViewRegistry;

		protected BaseViewRegistrationInitializer(IViewFactory viewFactory, IViewRegistry viewRegistry, IConfigurationViewRegister configurationViewRegister)
		{
			ViewFactory = viewFactory;
			ViewRegistry = viewRegistry;
			ConfigurationViewRegister = configurationViewRegister;
		}

		public virtual Priority InitialisationPriority
		{
			get { return Priority.Low; }
		}
		public virtual string InitialisationText
		{
			get { return PresentationResources.ViewRegistrationInitialiserText; }
		}

		public abstract InitialisationResult Initialise();

		internal void RegisterConfigurationView<TV, TVM>(string viewName, string category, string subCategory) where TV : class, IView
		{
			// The name is mapped to its view and view model types first, because the next line
			// asks the factory to create a view by that same name.
			ViewRegistry.RegisterView(viewName, typeof(TV), typeof(TVM));
			var view = ViewFactory.CreateView<TV>(viewName, null);
			// The instance created here, once per call, is the object the configuration register
			// files under category and subCategory.
			ConfigurationViewRegister.RegisterView(category, subCategory, view);
		}
	}
}
