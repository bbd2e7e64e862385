using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Colour bar editor; its data context is the ColorBarDialogViewModel.
    /// </summary>
    internal partial class ColorBarDialog : Window, IColorBarDialog
    {
        public ColorBarDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }
    }
}
