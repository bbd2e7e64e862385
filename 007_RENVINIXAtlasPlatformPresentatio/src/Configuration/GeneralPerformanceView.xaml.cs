/*
 * Code-behind for the general performance settings control; it loads its XAML and is excluded from
 * code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    [ExcludeFromCodeCoverage]
    internal partial class GeneralPerformanceView : UserControl, IGeneralPerformanceView
    {
        public GeneralPerformanceView()
        {
            InitializeComponent();
        }

        #region IView members

        /// <summary>
        /// Forwards the interface's DataContext to the control's own, so the assigned view model
        /// backs the bindings.
        /// </summary>
        object IView.DataContext { get => DataContext; set => DataContext = value; }

        #endregion IView members
    }
}
