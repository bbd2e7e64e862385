/*
 * Declares a factory that creates a view by name, optionally with a supplied view model and an
 * owner window.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IViewFactory
  {
    /// <summary>
    /// The owner defaults to null, so callers may pass only the view name.
    /// </summary>
    T CreateView<T>(string viewName, IWindow owner = null) where T : class, IView;
    T CreateView<T>(string viewName, IViewModel viewModel, IWindow owner = null) where T : class, IView;
  }
}
