using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Model;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to save the current <see cref="Workbook"/>.
    /// </summary>
    public sealed class SaveWorkbook : SignalBase<SaveWorkbookPayload>
    {
        /// <summary>
        /// The payload carries the workbook, the target path and whether this is an auto-save.
        /// </summary>
        public SaveWorkbook(SaveWorkbookPayload data) : base(data)
        {
        }
    }
}
