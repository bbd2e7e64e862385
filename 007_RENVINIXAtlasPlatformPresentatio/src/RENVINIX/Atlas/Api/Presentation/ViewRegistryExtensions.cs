/*
 * Extension methods that map a view name to a view type and a view-model type through
 * IViewRegistry.RegisterView. The display and parameter helpers fix the view to a default
 * properties view, so callers choose only the view model and the name.
 */
using RENVINIX.Atlas.Api.Presentation.ParameterProperties;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid;

namespace RENVINIX.Atlas.Api.Presentation
{
    public static class ViewRegistryExtensions
    {
        public static void RegisterDisplayPropertiesViewModel<TViewModel>(this IViewRegistry viewRegistry, string displayPropertiesViewName)
            where TViewModel : DisplayPropertiesViewModelBase
        {
            viewRegistry.RegisterView(displayPropertiesViewName, typeof(DefaultDisplayPropertiesView), typeof(TViewModel));
        }

        public static void RegisterParameterPropertiesViewModel<TViewModel>(this IViewRegistry viewRegistry, string parameterPropertiesViewName)
            where TViewModel : RENVINIX.Atlas.Platform.Presentation.Wpf.ParameterProperties.SelectedParameterPropertiesViewModel
        {
            // The registered view model is the container interface closed over TViewModel, not
            // TViewModel itself, so the default view binds to that container.
            viewRegistry.RegisterView(parameterPropertiesViewName, typeof(DefaultParameterPropertiesView), typeof(ISelectedParameterPropertiesContainerViewModel<TViewModel>));
        }

        /// <summary>
        /// The class constraints only rule out value types; nothing checks that TView is really a
        /// view.
        /// </summary>
        public static void Register<TView, TViewModel>(this IViewRegistry viewRegistry, string viewName)
            where TView: class
            where TViewModel: class
        {
            viewRegistry.RegisterView(viewName, typeof(TView), typeof(TViewModel));
        }
    }
}
