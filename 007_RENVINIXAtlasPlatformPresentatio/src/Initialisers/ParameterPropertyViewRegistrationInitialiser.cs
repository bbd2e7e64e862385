using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Initialisation;
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Initialisation;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Initialisers
{
    /// <summary>
    ///     Used to initialise the default parameter property view's.
    /// </summary>
    public sealed class ParameterPropertyViewRegistrationInitialiser : IViewRegistrationInitialiser
    {
        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="viewRegistry">View registry</param>
        public ParameterPropertyViewRegistrationInitialiser(IViewRegistry viewRegistry)
        {
            // Kept for Initialise, which does the registration. The constructor registers nothing.
            this.viewRegistry = viewRegistry;
        }

        /// <summary>
        ///     The priority of this initialisation.
        /// </summary>
        public Priority InitialisationPriority => Priority.Medium;

        /// <summary>
        ///     Text associated with initialsing the views.
        /// </summary>
        public string InitialisationText => PresentationResources.ViewRegistrationInitialiserText;

        /// <summary>
        ///     Initialises the views.
        /// </summary>
        /// <returns>
        ///     Result of the initialisation
        /// </returns>
        public InitialisationResult Initialise()
        {
            // The key is a literal rather than a resource string, so any code that resolves this
            // view must use exactly the same text. The view model type is closed over the default
            // properties view model.
            viewRegistry.RegisterView("DefaultParameterPropertiesView", typeof(ISelectedParameterPropertiesContainerView), typeof(ISelectedParameterPropertiesContainerViewModel<IDefaultParameterPropertiesViewModel>));

            // Always reports Success. A failed registration can only surface as an exception.
            return InitialisationResult.Success;
        }

        /// <summary>
        ///     View registry.
        /// </summary>
        private readonly IViewRegistry viewRegistry;
    }
}
