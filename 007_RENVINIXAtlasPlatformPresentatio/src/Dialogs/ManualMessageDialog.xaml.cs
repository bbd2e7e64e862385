/*
 * Code-behind for a message dialog window that loads its XAML layout on construction and holds
 * ClosedAction and LoadedAction callbacks for outside code to assign.
 */
using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal partial class ManualMessageDialog : Window, IManualMessageDialog
  {
    public ManualMessageDialog()
    {
      InitializeComponent();
    }

    public Action ClosedAction { get; set; }

    public Action LoadedAction { get; set; }
  }
}
