using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when a Workbook has been modified or is new.
    /// </summary>
    public sealed class WorkbookDirty : SignalBase
    {
    }
}
