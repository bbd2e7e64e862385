using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when the workbook has sessions loaded.
    /// </summary>
    public sealed class WorkbookSessionsLoaded : SignalBase
    {
    }
}
