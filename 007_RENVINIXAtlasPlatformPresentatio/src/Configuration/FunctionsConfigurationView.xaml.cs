using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;

/// <summary>
/// Defines the <see cref="FunctionsConfigurationView" />.
/// </summary>
[ExcludeFromCodeCoverage]
public partial class FunctionsConfigurationView : UserControl, IFunctionsConfigurationView
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FunctionsConfigurationView"/> class.
    /// </summary>
    public FunctionsConfigurationView()
    {
        InitializeComponent();
    }
}
