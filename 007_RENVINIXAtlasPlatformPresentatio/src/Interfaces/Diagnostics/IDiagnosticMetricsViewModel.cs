using RENVINIX.Atlas.Api.Presentation;
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics
{
    /// <summary>
    /// Raises IsValidChanged, so the configuration window can stop a save while the page is invalid.
    /// </summary>
    public interface IDiagnosticMetricsViewModel : IViewModel, IRaisesIsValidChanged
    {
    }
}
