/*
 * Builds the content shown inside an envelope view. It looks up the view and view-model types
 * recorded under the envelope's key, resolves both, and links the envelope and letter view-models
 * to each other. It then adds a properties view bound to the letter. RegisterTypes fills the view
 * registry that CreateContent reads, so a plugin's types must be registered before its envelope is
 * shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Client.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace RENVINIX.Atlas.Client.Presentation.Factories
{
    internal sealed class LetterDisplayFactory : ILetterDisplayFactory
    {
        /// <summary>
        /// Turns an envelope key such as "Trace" into the properties view name
        /// "Trace.DisplayProperties".
        /// </summary>
        private const string DisplayPropertiesFormatter = "{0}.DisplayProperties";
        private readonly IComponentResolver componentResolver;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private readonly IViewRegistry viewRegistry;

        public LetterDisplayFactory(IComponentResolver componentResolver, IViewRegistry viewRegistry, IDisplayPropertiesController displayPropertiesController)
        {
            this.componentResolver = componentResolver;
            this.viewRegistry = viewRegistry;
            this.displayPropertiesController = displayPropertiesController;
        }

        public UserControl CreateContent(DisplayEnvelopeViewModel envelopeViewModel)
        {
            var viewRegistration = this.viewRegistry.GetRegistration(envelopeViewModel.Key);
            // If the view is not a UserControl, nothing is linked or registered and null is
            // returned.
            if (this.componentResolver.Resolve(viewRegistration.ViewType) is not UserControl view)
            {
                return null;
            }

            // as gives null when the view-model is not a DisplayPluginViewModel. The view then
            // gets a null DataContext, SetLetter receives null, and the ?. below skips
            // SetEnvelope.
            var letterViewModel = this.componentResolver.Resolve(viewRegistration.ViewModelType) as DisplayPluginViewModel;

            view.DataContext = letterViewModel;
            envelopeViewModel.SetLetter(letterViewModel);
            letterViewModel?.SetEnvelope(envelopeViewModel);

            this.SetupDisplayPropertyView(envelopeViewModel, letterViewModel);

            return view;
        }

        public void RegisterTypes(string viewName, Type viewType, Type viewModeType)
        {
            this.viewRegistry.RegisterView(viewName, viewType, viewModeType);
        }

        /// <summary>
        /// Each call creates a fresh DefaultDisplayPropertiesView bound to the letter view-model.
        /// The name it is added under in the controller is also stored on the envelope.
        /// </summary>
        private void SetupDisplayPropertyView(IDisplayViewModel envelopeViewModel, DisplayPluginViewModel letterViewModel)
        {
            var view = new DefaultDisplayPropertiesView
            {
                DataContext = letterViewModel
            };
            var viewName = string.Format(DisplayPropertiesFormatter, envelopeViewModel.Key);
            envelopeViewModel.DisplayPropertiesViewName = viewName;
            this.displayPropertiesController.AddDisplayProperties(viewName, view);
        }
    }
}
