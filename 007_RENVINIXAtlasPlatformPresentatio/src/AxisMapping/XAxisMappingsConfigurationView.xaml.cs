/*
 * Code-behind for the WPF user control that implements IXAxisMappingsConfigurationView. Its
 * content comes from XAML through InitializeComponent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

using RENVINIX.Atlas.Api.Presentation.AxisMapping;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.AxisMapping
{
    [ExcludeFromCodeCoverage]
    internal partial class XAxisMappingsConfigurationView : UserControl, IXAxisMappingsConfigurationView
    {
        public XAxisMappingsConfigurationView()
        {
            InitializeComponent();
        }
    }
}
