/*
 * Code-behind for a WPF user control whose content comes from its XAML through
 * InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    [ExcludeFromCodeCoverage]
    public partial class XAxisMappingConfigurationControl : UserControl
    {
        public XAxisMappingConfigurationControl()
        {
            InitializeComponent();
        }
    }
}
