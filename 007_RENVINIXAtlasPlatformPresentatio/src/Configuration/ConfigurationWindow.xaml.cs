/*
 * Hosts the configuration view and hides itself instead of closing, so the same instance can be
 * shown again. Once it has loaded, it hands itself to the view as ParentWindow.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using RENVINIX.Atlas.Api.Presentation.Configuration;
using RENVINIX.Atlas.Api.Presentation.Windows;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    [ExcludeFromCodeCoverage]
    internal partial class ConfigurationWindow: Window, IConfigurationWindow
    {
        public ConfigurationWindow()
        {
            InitializeComponent();
            Closing += HandleConfigurationWindowClosing;
            Loaded += (s, e) => { ConfigurationView.ParentWindow = this; };
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        private void HandleConfigurationWindowClosing(object sender, CancelEventArgs e)
        {
            // When no application window is active, the main window is activated, so focus has
            // somewhere to land once this one hides.
            if (Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) == null)
            {
                Application.Current.MainWindow.Activate();
            }

            // Cancelling the close keeps the window alive; ClosedAction then runs after the window
            // is hidden.
            e.Cancel = true;
            Owner?.Activate();
            Hide();

            ClosedAction?.Invoke();
        }
    }
}
