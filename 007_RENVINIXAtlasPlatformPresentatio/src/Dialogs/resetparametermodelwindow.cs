/*
 * Code-behind for the reset dialog window. When closing, it lets the view model veto the close;
 * otherwise it hands focus back to the owner, hides itself and reports through ClosedAction. When
 * loaded, it activates itself and calls LoadedAction.
 */
using System;
using System.Windows;
using RENVINIX.Atlas.Api.Extensions;
using RENVINIX.Atlas.Api.Presentation.Commands;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Dialogs;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Properties;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Dialogs
{
    /// <summary>
    /// Interaction logic for Dialog View.
    /// </summary>
    public partial class ResetParameterModelWindow : IResetParameterModelWindow
    {
        #region Fields

        private IResetParameterModelViewModel viewModel;

        #endregion

        #region Constructors

        public ResetParameterModelWindow()
        {
            // Handlers are attached before InitializeComponent, so a DataContext set while the
            // XAML loads is still captured.
            Loaded += OnLoaded;
            Closing += OnClosing;
            DataContextChanged += OnDataContextChanged;
            InitializeComponent();
        }

        #endregion

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The assignment sets e.Cancel to the view model's answer, or to false when no view
            // model is cached. The same value decides whether to stop here.
            if ((e.Cancel = viewModel?.OnClosing() ?? false))
            {
                return;
            }

            // Activating Owner first hands focus back to it as this window goes away.
            Owner?.Activate();
            Hide();
            ClosedAction?.Invoke();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any DataContext that is not an IResetParameterModelViewModel leaves this null, so
            // closing falls through without a veto.
            viewModel = e.NewValue as IResetParameterModelViewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            Activate();
            LoadedAction?.Invoke();
        }

        #region IResetParameterModelWindow Members

        public Action ClosedAction { get; set; }
        public Action LoadedAction { get; set; }

        #endregion
    }
}
