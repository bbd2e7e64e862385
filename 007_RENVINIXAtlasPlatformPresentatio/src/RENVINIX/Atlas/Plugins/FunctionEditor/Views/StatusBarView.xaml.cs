/*
 * Code-behind for the function editor's status bar view, which only builds its content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Plugins.FunctionEditor.Views
{
    /// <summary>
    /// Interaction logic for StatusBarView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class StatusBarView : UserControl
    {
        public StatusBarView()
        {
            // Loads the XAML-defined content; without it the control stays empty.
            InitializeComponent();
        }
    }
}
