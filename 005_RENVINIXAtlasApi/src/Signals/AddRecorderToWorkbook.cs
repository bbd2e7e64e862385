using RENVINIX.Atlas.Api.Core.Signals;
using RENVINIX.Atlas.Api.Recorders;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal to add a recorder to the current <see cref="Model.Workbook"/>.
    /// </summary>
    public sealed class AddRecorderToWorkbook : SignalBase<IRecorder>
    {
        /// <summary>
        /// The recorder is passed as the payload itself, with no wrapper or extra details.
        /// </summary>
        public AddRecorderToWorkbook(IRecorder data) : base(data)
        {
        }
    }
}
