/*
 * Code-behind for a WPF window that loads its XAML layout and holds assignable ClosedAction and
 * LoadedAction callbacks for its interface.
 */
using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
  internal partial class InputLabelDialog : Window, IInputLabelDialog
  {
    public InputLabelDialog()
    {
      InitializeComponent();
    }

    public Action ClosedAction { get; set; }

    public Action LoadedAction { get; set; }
  }
}
