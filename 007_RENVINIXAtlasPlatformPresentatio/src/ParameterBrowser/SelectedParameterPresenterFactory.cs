/*
 * Builds the selected-parameter presenter for one display scope. The registry lookup picks the
 * view and view-model types. Autofac resolves them, or the default pair where a type is missing.
 * The view model then loads its parameters, the view gets it as its data context, and both are
 * returned in an info object with the add-parameters flag.
 */
using Autofac;
using RENVINIX.Atlas.Api.Core;
using RENVINIX.Atlas.Api.Presentation.ParameterBrowser;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.ParameterBrowser;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterBrowser
{
    /// <summary>
    /// Creates the presenter of the selected parameters for a display: the view and view model
    /// registered for its display type, or the default presenter when none is registered. The
    /// view model is given the display's parameters and set as the view's data context.
    /// </summary>
    internal sealed class SelectedParameterPresenterFactory : ISelectedParameterPresenterFactory
    {
        private readonly IComponentContext componentContext;
        private readonly ISelectedParameterPresenterRegistry registry;

        public SelectedParameterPresenterFactory(IComponentContext componentContext, ISelectedParameterPresenterRegistry registry)
        {
            this.componentContext = componentContext;
            this.registry = registry;
        }

        public ISelectedParameterPresenterInstanceInfo Create(IScopeIdentity scopeIdentity)
        {
            // A null registration means none exists for this scope, and every choice below falls
            // back to its default.
            var registration = this.registry.Get(scopeIdentity);
            // The view and the view model are chosen independently, so a registration with only a
            // ViewType still gets the default view model. A resolved type that does not implement
            // the interface fails at the cast.
            var view = registration?.ViewType != null
                ? (ISelectedParameterPresenterView)this.componentContext.Resolve(registration.ViewType)
                : this.componentContext.Resolve<IDefaultSelectedParameterPresenterView>();
            var viewModel = registration?.ViewModelType != null
                ? (ISelectedParameterPresenterViewModel)this.componentContext.Resolve(registration.ViewModelType)
                : this.componentContext.Resolve<IDefaultSelectedParameterPresenterViewModel>();

            // The parameters are loaded before the view model becomes the data context, so the
            // view's bindings first see a filled list.
            viewModel.SetParameters(scopeIdentity);
            view.DataContext = viewModel;

            // With no registration, adding parameters to the display is allowed.
            return new SelectedParameterPresenterInstanceInfo(registration?.CanAddParametersToDisplay ?? true)
            {
                View = view,
                ViewModel = viewModel
            };
        }

        /// <summary>
        /// View and ViewModel have setters only for the object initialiser in Create; callers see
        /// them through the interface.
        /// </summary>
        private sealed class SelectedParameterPresenterInstanceInfo : ISelectedParameterPresenterInstanceInfo
        {
            public SelectedParameterPresenterInstanceInfo(bool canAddParametersToDisplay)
            {
                this.CanAddParametersToDisplay = canAddParametersToDisplay;
            }

            public bool CanAddParametersToDisplay { get; }

            public ISelectedParameterPresenterView View { get; set; }

            public ISelectedParameterPresenterViewModel ViewModel { get; set; }
        }
    }
}
