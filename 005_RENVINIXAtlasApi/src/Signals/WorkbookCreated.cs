using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when a Workbook is created.
    /// </summary>
    public sealed class WorkbookCreated : SignalBase
    {
    }
}
