/*
 * WPF code-behind for the view named in the plugin attribute; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace RENVINIX.Atlas.Plugins.Tutorials.HelloConsole.Views
{
    /// <summary>
    /// Interaction logic for HelloConsoleDisplayView.xaml
    /// </summary>
    public partial class HelloConsoleDisplayView : UserControl
    {
        public HelloConsoleDisplayView()
        {
            // Builds the controls declared in the XAML, so without this call the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
