using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Signal of <see cref="WantToSaveWorkbook"/> type notifies the current active <see cref="Model.Workbook"/> needs to be saved whether the user has confirmed to save the file or not.
    /// </summary>
    public sealed class WantToSaveWorkbook : SignalBase
    {
        /// <summary>
        /// Sent whether or not the user confirmed the save.
        /// </summary>
        public WantToSaveWorkbook()
        {

        }
    }
}
