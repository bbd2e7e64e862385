/*
 * Code-behind for the general data settings control, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for GeneralDataView.xaml
    /// </summary>
    public partial class GeneralDataView : UserControl, IGeneralDataView
    {
        public GeneralDataView()
        {
            InitializeComponent();
        }

        #region IView members

        /// <summary>
        /// Explicit IView implementation forwarding to the control's DataContext, so a view model
        /// assigned through the interface drives the XAML bindings.
        /// </summary>
        object IView.DataContext { get => DataContext; set => DataContext = value; }

        #endregion IView members
    }
}
