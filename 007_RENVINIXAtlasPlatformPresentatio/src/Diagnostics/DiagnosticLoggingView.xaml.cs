/*
 * Code-behind for the diagnostic logging view; it only loads its XAML and exposes the control
 * through IDiagnosticLoggingView.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Diagnostics
{
    /// <summary>
    /// Interaction logic for DiagnosticLoggingView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class DiagnosticLoggingView : UserControl, IDiagnosticLoggingView
    {
        public DiagnosticLoggingView()
        {
            InitializeComponent();
        }
    }
}
