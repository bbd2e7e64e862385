using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Emitted when the <see cref="WorkbookState"/> has been updated.
    /// </summary>
    public sealed class WorkbookStateChanged : SignalBase<WorkbookState>
    {
        /// <summary>
        /// Carries the new workbook state as its payload.
        /// </summary>
        public WorkbookStateChanged(WorkbookState data)
            : base(data)
        {
        }
    }
}
