/*
 * Code-behind for the general workbook settings control; it loads its XAML and is excluded from
 * code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for GeneralWorkbookView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class GeneralWorkbookView : UserControl, IGeneralWorkbookView
    {
        public GeneralWorkbookView()
        {
            InitializeComponent();
        }

        #region IView members

        /// <summary>
        /// Forwards IView.DataContext to the control's own DataContext so a view model set through
        /// the interface drives the XAML bindings.
        /// </summary>
        object IView.DataContext { get => DataContext; set => DataContext = value; }

        #endregion IView members
    }
}
