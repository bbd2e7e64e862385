/*
 * Declares a service that opens, creates and closes WPF windows and views by registered name.
 * Extra constructor arguments are passed as Autofac Parameter values. It also lists or filters the
 * view models that are currently open.
 */
using Autofac.Core;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IViewService
  {
    /// <summary>
    /// Closes the open view models of the given type that match the predicate.
    /// </summary>
    void CloseOpenViewModels<TViewModel>(Predicate<TViewModel> filter) where TViewModel : class;
    IEnumerable<TViewModel> GetOpenViewModels<TViewModel>();
    Window OpenOrActivateWindow(string viewName, params Parameter[] parameters);
    Window OpenWindow(string viewName, params Parameter[] parameters);
    void OpenDialogWindow(string viewName, params Parameter[] parameters);
    void Register<TView, TViewModel>(string viewName) where TView : FrameworkElement where TViewModel : class;
    FrameworkElement CreateView(string viewName, params Parameter[] parameters);
    /// <summary>
    /// The bool chooses whether a view model is created with the view.
    /// </summary>
    FrameworkElement CreateView(string viewName, bool withViewModel, params Parameter[] parameters);
    T CreateViewModel<T>(string viewName, params Parameter[] parameters) where T : class;
  }
}
