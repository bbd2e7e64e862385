using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to save the current <see cref="Model.Workbook"/> with a new name.
    /// </summary>
    public sealed class SaveWorkbookAs : SignalBase
    {
        /// <summary>
        /// Carries no payload; the receiver asks for the new name.
        /// </summary>
        public SaveWorkbookAs()
        {

        }
    }
}
