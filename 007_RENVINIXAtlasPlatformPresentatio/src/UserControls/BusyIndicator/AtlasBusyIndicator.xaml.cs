/*
 * Code-behind for the busy indicator control; the constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.UserControls.BusyIndicator
{
    public partial class AtlasBusyIndicator : UserControl
    {
        public AtlasBusyIndicator()
        {
            this.InitializeComponent();
        }
    }
}
