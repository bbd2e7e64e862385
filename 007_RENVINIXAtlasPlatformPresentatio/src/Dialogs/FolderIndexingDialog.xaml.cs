using System;
using System.ComponentModel;
using System.Windows;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Indexed folders manager. Like the database connections dialog it is one shared instance,
    /// so closing only hides it.
    /// </summary>
    internal partial class FolderIndexingDialog : Window, IFolderIndexingDialog
    {
        public FolderIndexingDialog()
        {
            InitializeComponent();
            Closing += HandleClosing;
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private void HandleClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
            ClosedAction?.Invoke();
        }
    }
}
