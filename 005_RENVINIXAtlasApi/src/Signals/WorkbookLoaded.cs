using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when a Workbook is loaded.
    /// </summary>
    public sealed class WorkbookLoaded : SignalBase<Workbook>
    {
        /// <summary>
        /// Carries the workbook that finished loading as the signal payload.
        /// </summary>
        public WorkbookLoaded(Workbook data)
            : base(data)
        {
        }
    }
}
