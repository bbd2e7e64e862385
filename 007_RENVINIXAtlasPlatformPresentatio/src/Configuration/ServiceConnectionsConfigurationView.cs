using System.Diagnostics.CodeAnalysis;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration
{
    /// <summary>
    /// Interaction logic for the service connections configuration view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ServiceConnectionsConfigurationView : IServiceConnectionsConfigurationView
    {
        /// <summary>
        /// Layout and bindings are defined in the accompanying XAML.
        /// </summary>
        public ServiceConnectionsConfigurationView()
        {
            InitializeComponent();
        }
    }
}
