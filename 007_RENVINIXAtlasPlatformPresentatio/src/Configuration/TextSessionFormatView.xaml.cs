/*
 * Code-behind that only loads the XAML of a view marked as ITextSessionFormatView, adding no
 * behaviour beyond the UserControl it derives from.
 */
using RENVINIX.Atlas.Api.Presentation.Views;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

    /// <summary>
    /// Interaction logic for TextSessionFormatView.xaml
    /// </summary>
    public partial class TextSessionFormatView : UserControl, ITextSessionFormatView
    {
        public TextSessionFormatView()
        {
            this.InitializeComponent();
        }
    }
}
