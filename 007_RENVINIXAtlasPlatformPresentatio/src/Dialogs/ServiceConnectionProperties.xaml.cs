/*
 * A window that hides instead of closing, so it can be shown again, and reports each close through
 * ClosedAction.
 */
using System;
using System.Windows;
using System.ComponentModel;

using RENVINIX.Atlas.Api.Presentation.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  /// <summary>
  /// Helper dialog class
  /// </summary>
  internal partial class ServiceConnectionProperties : Window, IServiceConnectionProperties
  {
    public ServiceConnectionProperties()
    {
      InitializeComponent();
      Closing += HandleClosing;
    }

    public Action ClosedAction { get; set; }
    public Action LoadedAction { get; set; }

    private void HandleClosing(object sender, CancelEventArgs e)
    {
      // Cancelling the close keeps the window object alive for later reuse.
      e.Cancel = true;
      Hide();
      ClosedAction?.Invoke();
    }
  }
}
