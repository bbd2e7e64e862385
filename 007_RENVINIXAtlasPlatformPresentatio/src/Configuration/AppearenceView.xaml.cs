/*
 * Code-behind for the appearance settings user control: it builds its XAML content on construction
 * and exposes itself through IAppearenceView.
 */
using System.Windows.Controls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for AppearenceView.xaml
    /// </summary>
    public partial class AppearenceView
        :UserControl, IAppearenceView
    {
        public AppearenceView()
        {
            InitializeComponent();
        }
    }
}
