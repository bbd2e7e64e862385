/*
 * Code-behind for the service connection dialog window.
 */
using System;
using System.ComponentModel;
using System.Windows;
using RENVINIX.Atlas.Api.Data.DataSource;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    internal partial class ServiceConnectionDialog : Window, IServiceConnectionDialog
    {
        public ServiceConnectionDialog()
        {
            InitializeComponent();
            this.Closing += this.HandleClosing;
        }

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        private void HandleClosing(object sender, CancelEventArgs e)
        {
            // Closing is always cancelled and the window is hidden instead, so the same instance
            // stays alive and can be shown again. The dismissal is reported through ClosedAction.
            e.Cancel = true;
            this.Hide();
            this.ClosedAction?.Invoke();
        }
    }
}
