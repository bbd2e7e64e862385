/*
 * Code-behind for a XAML user control that offers a SegmentWidth dependency property and exposes
 * the element's own DataContext through the IView interface.
 */
using System.Windows;
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.UserControls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.VerticalColorBar
{
    /// <summary>
    /// Interaction logic for ColorBarControl.xaml
    /// </summary>
    public partial class ColorBarControl : UserControl, IColorBarControl, IView
    {
        public ColorBarControl()
        {
            this.InitializeComponent();
        }

        public double SegmentWidth
        {
            get { return (double)this.GetValue(SegmentWidthProperty); }
            set { this.SetValue(SegmentWidthProperty, value); }
        }

        /// <summary>
        /// Registered with a default of 10.0, so the width applies until a style, binding or XAML
        /// attribute sets another value.
        /// </summary>
        public static readonly DependencyProperty SegmentWidthProperty =
            DependencyProperty.Register("SegmentWidth", typeof(double), typeof(ColorBarControl), new PropertyMetadata(10.0));

        /// <summary>
        /// The explicit implementation lets code that holds only an IView read and set the WPF
        /// DataContext, which child elements then inherit.
        /// </summary>
        object IView.DataContext
        {
            get { return this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
