using System;
using System.Windows;
using System.Windows.Input;
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Displays;
using RENVINIX.Atlas.Api.Presentation.ViewModels;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Print preview window; printing goes through the print behaviour on the previewed display.
    /// </summary>
    internal partial class PrintDialog : Window, IPrintDialog
    {
        public PrintDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        /// <summary>
        /// The previewed display is shown in a view of its own, made as the dock site makes it.
        /// </summary>
        private void HandlePrintTargetChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var view = e.NewValue is IDisplayViewModel viewModel ? ServiceLocator.Resolve<IDisplayFactory>().CreateDisplay(viewModel.Key) : null;
            if (view is FrameworkElement element)
            {
                element.DataContext = e.NewValue;
            }

            PrintTarget.Content = view;
        }

        /// <summary>
        /// With the preview skipped the print starts at once, and the window closes after it.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            LoadedAction?.Invoke();
            if (DataContext is IPrintDialogViewModel { SkipPrintPreview: true })
            {
                ApplicationCommands.Print.Execute(null, PrintTarget);
                Close();
            }
        }
    }
}
