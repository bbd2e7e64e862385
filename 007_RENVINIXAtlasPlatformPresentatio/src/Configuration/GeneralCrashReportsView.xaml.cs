using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Configuration;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Configuration;

/// <summary>
///     Defines the <see cref="GeneralCrashReportsView" />.
/// </summary>
[ExcludeFromCodeCoverage]
internal partial class GeneralCrashReportsView : UserControl, IGeneralCrashReportsView
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="GeneralCrashReportsView" /> class.
    /// </summary>
    public GeneralCrashReportsView()
    {
        InitializeComponent();
    }
}
