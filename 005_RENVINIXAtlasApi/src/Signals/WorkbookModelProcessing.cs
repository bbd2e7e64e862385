using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when Workbook model is being processed.
    /// </summary>
    public sealed class WorkbookModelProcessing : SignalBase
    {
    }
}
