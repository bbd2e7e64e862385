/*
 * Code-behind for the session details print option user control. It loads the control's XAML and
 * exposes the control as an IView.
 */
using System.Windows.Controls;
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.PrintOptions
{
    /// <summary>
    /// Interaction logic for SessionDetailsPrintOptionView.xaml
    /// </summary>
    public partial class SessionDetailsPrintOptionView : UserControl, IView
    {
        public SessionDetailsPrintOptionView()
        {
            InitializeComponent();
        }
    }
}
