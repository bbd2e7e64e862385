/*
 * Code-behind for the diagnostic metrics view; it only loads its XAML and exposes the control
 * through IDiagnosticMetricsView.
 */
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Diagnostics
{
    /// <summary>
    /// Interaction logic for DiagnosticMetricsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class DiagnosticMetricsView : UserControl, IDiagnosticMetricsView
    {
        public DiagnosticMetricsView()
        {
            InitializeComponent();
        }
    }
}
