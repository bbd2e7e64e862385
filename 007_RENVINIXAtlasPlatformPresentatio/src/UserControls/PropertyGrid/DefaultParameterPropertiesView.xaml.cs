/*
 * Code-behind that loads the parameter properties XAML and exposes the control's DataContext and
 * visibility through the view interfaces.
 */
using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.Views;
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    internal partial class DefaultParameterPropertiesView : UserControl, ISelectedParameterPropertiesContainerView, IPropertiesContainerAutoHidePopout
    {
        public DefaultParameterPropertiesView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reports WPF's IsVisible, which is true only while the control and all its ancestors are
        /// shown and it sits in a visual tree.
        /// </summary>
        bool ISelectedParameterPropertiesContainerView.IsVisible => this.IsVisible;

        object IView.DataContext
        {
            get => this.DataContext;
            set => this.DataContext = value;
        }
    }
}
