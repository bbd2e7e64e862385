using RENVINIX.Atlas.Api.Core.Signals;

namespace RENVINIX.Atlas.Api.Signals
{
    /// <summary>
    /// Notifies that a workbook has been closed. Effectively sent after the User has been asked if the workbook is closing.
    /// The user has been prompted that the workbook was closing but also whether or not the outstanding changes to be saved
    /// </summary>
    public sealed class WorkbookClosed : SignalBase
    {
        /// <summary>
        /// Sent after the user has been asked about closing and about saving changes.
        /// </summary>
        public WorkbookClosed()
        {

        }
    }
}
