/*
 * Declares a registry of view registrations looked up by name, plus a host window that can be
 * registered and read back.
 */
using RENVINIX.Atlas.Api.Presentation.Windows;
using System;

namespace RENVINIX.Atlas.Api.Presentation.Views
{
  public interface IViewRegistry
  {
    IWindow GetHostWindow();
    IViewRegistration GetRegistration(string viewName);
    void RegisterHostWindow(IWindow window);
    /// <summary>
    /// Returns the registration it creates for the given name and types.
    /// </summary>
    IViewRegistration RegisterView(string viewName, Type viewType, Type viewModelType);
    void SetHostWindowOn(IWindow window);
  }
}
