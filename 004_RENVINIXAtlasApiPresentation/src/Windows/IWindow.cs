/*
 * Declares a window abstraction over WPF. It exposes position, size, state, owner and dispatcher,
 * callbacks for load and close, and methods to show it modally or modelessly, activate it or close
 * it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Api.Presentation.Windows
{
  public interface IWindow : IView
  {
    event EventHandler Closed;
    /// <summary>
    /// ClosedAction and LoadedAction are settable delegates kept alongside the Closed event.
    /// </summary>
    Action ClosedAction { get; set; }
    Dispatcher Dispatcher { get; }
    double Height { get; set; }
    double Left { get; set; }
    Action LoadedAction { get; set; }
    Window Owner { get; set; }
    string Title { get; }
    double Top { get; set; }
    double Width { get; set; }
    WindowState WindowState { get; set; }
    bool Activate();
    void Close();
    void Show();
    /// <summary>
    /// Returns a nullable bool, in the same way as the WPF dialog result.
    /// </summary>
    bool? ShowDialog();
  }
}
