/*
 * Dialog window for picking an x-axis mapping plug-in. Its data context is taken as the selector
 * view model. An OK click or a double-click closes the dialog, and the result is true only when a
 * registration is selected.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

using RENVINIX.Atlas.Api.AxisMapping;
using RENVINIX.Atlas.Api.Presentation.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal partial class XAxisMappingPluginSelectorWindow : AtlasDialogWindow, IXAxisMappingPluginSelectorWindow
    {
        private IXAxisMappingPluginSelectorViewModel viewModel;

        public XAxisMappingPluginSelectorWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This reads through viewModel, so it needs a data context to have been set first.
        /// </summary>
        public IXAxisMappingRegistration SelectedXAxisMappingRegistration => viewModel.SelectedRegistration;

        private void CloseDialogOnSelection()
        {
            var selectionMade = SelectedXAxisMappingRegistration != null;

            // Assigning DialogResult closes the modal window whether the value is true or false.
            // Clicking OK with nothing selected therefore ends the dialog with false.
            DialogResult = selectionMade;
        }

        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            viewModel = (IXAxisMappingPluginSelectorViewModel)e.NewValue;
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CloseDialogOnSelection();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            CloseDialogOnSelection();
        }
    }
}
