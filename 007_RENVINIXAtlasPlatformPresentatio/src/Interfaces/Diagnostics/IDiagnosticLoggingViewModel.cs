/*
 * Empty view-model interface giving the diagnostic logging page a type.
 */
using RENVINIX.Atlas.Api.Presentation.ViewModels;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics
{
    public interface IDiagnosticLoggingViewModel : IViewModel
    {
    }
}
