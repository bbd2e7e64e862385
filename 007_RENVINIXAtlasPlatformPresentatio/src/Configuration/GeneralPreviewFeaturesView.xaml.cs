/*
 * Code-behind for the preview features settings control, which only loads its XAML.
 */
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;


namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for GeneralPreviewFeaturesView.xaml
    /// </summary>
    public partial class GeneralPreviewFeaturesView : UserControl, IGeneralPreviewFeaturesView
    {
        public GeneralPreviewFeaturesView()
        {
            InitializeComponent();
        }

        #region IView members

        /// <summary>
        /// Explicit IView implementation that forwards to the control's DataContext, so the view
        /// model set through the interface backs the bindings.
        /// </summary>
        object IView.DataContext { get => DataContext; set => DataContext = value; }

        #endregion IView members
    }
}
