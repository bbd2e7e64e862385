/*
 * Empty view interface giving the diagnostic logging page a type.
 */
using RENVINIX.Atlas.Api.Presentation.Views;

namespace RENVINIX.Atlas.Platform.Presentation.Wpf.Interfaces.Diagnostics
{
    public interface IDiagnosticLoggingView : IView
    {
    }
}
