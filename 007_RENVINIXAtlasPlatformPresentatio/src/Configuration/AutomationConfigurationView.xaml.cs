/*
 * Code-behind for the automation configuration user control; it only builds its XAML content, and
 * it is excluded from code coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    [ExcludeFromCodeCoverage]
    internal partial class AutomationConfigurationView
        : UserControl, IAutomationConfigurationView
    {
        public AutomationConfigurationView()
        {
            InitializeComponent();
        }
    }
}
