/*
 * Dialog window that is hidden rather than destroyed when closed, so one instance can be shown
 * again; ClosedAction is invoked after hiding.
 */
using System;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using System.ComponentModel;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  /// <summary>
  /// Interaction logic for FolderIndexingProperties.xaml
  /// </summary>
  internal partial class FolderIndexingProperties : IFolderIndexingProperties
  {
    public Action ClosedAction { get; set; }

    public Action LoadedAction { get; set; }

    public FolderIndexingProperties()
    {
      this.InitializeComponent();
      this.Closing += this.HandleClosing;
    }

    private void HandleClosing(object sender, CancelEventArgs e)
    {
      // Without cancelling, the window would be closed for good and could not be shown again.
      e.Cancel = true;

      this.Hide();
      if (this.ClosedAction != null)
        this.ClosedAction();
    }
  }
}
