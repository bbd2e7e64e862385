/*
 * Code-behind that loads the display properties XAML and exposes the control's own DataContext
 * through the IView interface.
 */
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    public partial class DefaultDisplayPropertiesView : UserControl, IDisplayPropertiesView, IPropertiesContainerAutoHidePopout
    {
        public DefaultDisplayPropertiesView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Forwards to the element's DataContext, so a value set through the interface drives the
        /// XAML bindings.
        /// </summary>
        object IView.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }
    }
}
