using System;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Folder picker window around the folder browser control.
    /// </summary>
    internal partial class FolderBrowserDialog : Window, IFolderBrowserDialog
    {
        public FolderBrowserDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }
    }
}
