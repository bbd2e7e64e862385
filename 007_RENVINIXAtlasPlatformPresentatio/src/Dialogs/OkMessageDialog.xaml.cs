using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Message box with an OK button; shown modal or modeless by the dialog provider.
    /// </summary>
    internal partial class OkMessageDialog : Window, IOkMessageDialog
    {
        public OkMessageDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }
    }
}
